/*
 * Loads an MCO STA text file into the STA table of the local database, one row per line.
 * Enregistrer does nothing when the file is absent. Otherwise it creates STA if it is missing,
 * opens a transaction, inserts each line, and commits only after the last one, so one bad line
 * rolls back the whole file.
 */
namespace Gallanex.SERVICE
{
    using Gallanex.BASE_LOCALE;
    using Gallanex.COMMON;
    using System;
    using System.Diagnostics;
    using System.IO;

    public class StaSrvMCO
    {
        /// <summary>
        /// ENREGISTREMENT EN BASE
        /// </summary>
        /// <param name="fileName"></param>
        public void Enregistrer(string fileName)
        {
            StreamReader r = null;

            try
            {
                if (File.Exists(fileName))
                {
                    // Vérification existance base
                    CreateTables();

                    // Démarrage de la transaction
                    Etat.BaseEtab.DemarrerTransaction();

                    // Each line is split on Files.PIPE. Field 0 gives the ten characters starting
                    // at index 9 as NumIndexRSA (for example 'XXXXXXXXX0000000123' gives
                    // '0000000123'), and field 2 gives the signature. A blank line, a field 0
                    // shorter than 19 characters, or fewer than three fields throws and aborts the
                    // load.
                    r = new StreamReader(fileName);
                    string line;

                    while ((line = r.ReadLine()) != null)
                    {
                        string fullRequest;
                        string[] lineSplit = line.Split(Files.PIPE);

                        // Values are inlined as quoted literals with single quotes doubled,
                        // replacing the placeholders named by Messages.ID_NUMINDEXRSA and
                        // Messages.ID_SIGNATURESTA.
                        fullRequest = Requetes.INSERTION_STA_MCO.Replace(Messages.ID_NUMINDEXRSA, "'" + lineSplit[0].Substring(9, 10).Replace("'", "''") + "'").
                            Replace(Messages.ID_SIGNATURESTA, "'" + lineSplit[2].Replace("'", "''") + "'");

                        if (!Etat.BaseEtab.Insertion(fullRequest))
                        {
                            // The message quotes the template, not the filled statement.
                            throw new Exception(string.Format(Messages.ERREUR_INSERTION_TABLE, Requetes.INSERTION_STA_MCO));
                        }
                    }

                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception ex)
            {
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(ex, Messages.ERR_MAJ_BASE_LOCALE);
            }
            finally
            {
                if (r != null)
                {
                    r.Close();
                }
            }
        }

        /// <summary>
        /// Création des tables
        /// </summary>
        private void CreateTables()
        {
            try
            {
                // Only creates STA when it is missing; existing rows are kept, so this method
                // appends to whatever an earlier load left.
                if (!Etat.BaseEtab.VerificationTableExist(Requetes.TABLE_STA) && !Etat.BaseEtab.CreationNouvelleTable(Requetes.CREATION_TABLE_STA_MCO))
                {
                    throw new Exception(string.Format(Messages.ERR_CREATION_TABLE, Requetes.TABLE_STA));
                }
            }
            catch (Exception ex)
            {
                throw new GallanexException(ex, new StackFrame().GetMethod().Name);
            }
        }
    }
}
