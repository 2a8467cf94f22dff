/*
 * Imports a valuation file for one establishment into VALO_SRV inside a single transaction. The
 * table is created or truncated, the first line is read as a header, and the rest of the stream is
 * fed to InsertionParFichierParFormatParFiness with the finess value until the reader reaches its
 * end. A false return or any exception rolls the transaction back and surfaces as a
 * GallanexException, and the reader is always closed in the finally block.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Data.SQLite;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Gallanex.SERVICE
{
    public class ValoSrvMCO
    {
        /// <summary>
        /// A missing file returns without touching the table. The transaction starts before
        /// CreerOuVider here, so the table setup shares the transaction with the inserts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enregistrer(string fileName, string finess)
        {
            StreamReader streamReader = null;
            try
            {
                if (File.Exists(fileName))
                {
                    // demarrage de la transaction
                    Etat.BaseEtab.DemarrerTransaction();

                    // si la table n'existe pas on la créé
                    this.CreerOuVider();
                    // ouverture du fichier en lecture
                    streamReader = new StreamReader(fileName, Encoding.Default);

                    // récupération de l'entete de fichier
                    string enreg = streamReader.ReadLine();

                    // parcours des ligne du fichier
                    while (!streamReader.EndOfStream)
                    {
                        // The header line has already been consumed above, so it is never passed
                        // to the insert. The insert call repeats until the reader reports end of
                        // stream, and a new Format is built on each pass.
                        DOMAINE.Format formatFichier = new DOMAINE.Format();
                        formatFichier.ChampFormat.Add(new DOMAINE.ChampFormat("Pseudonyme", 00, 33, DbType.String, null, null));
                        formatFichier.ChampFormat.Add(new DOMAINE.ChampFormat("Indicateurs_valorisation", 2, 0, DbType.String, null, null));
                        // finess is passed to the insert along with the reader. A false return
                        // becomes an exception, so the catch rolls back every row inserted so far.
                        if (!Etat.BaseEtab.InsertionParFichierParFormatParFiness("VALO_SRV", finess, streamReader, formatFichier))
                        {
                            throw new Exception(string.Format(RES.RESS.ERREUR_INSERTION_TABLE, "VALO_SRV"));
                        }
                    }
                    // The commit is reached only after the whole stream has been processed without
                    // a failed insert, so a partly read file commits nothing.
                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception ex)
            {
                // annulation de la transaction
                Etat.BaseEtab.AnnulerTransaction();
                // The fixed key string is attached to the wrapped exception for this import.
                throw new COMMON.GallanexException(ex,"ValoSerSsr_Tra_Act_Enregistrer_");
            }
            finally
            {
                if (streamReader != null) streamReader.Close();
            }
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so the catch reports its name
        /// through StackFrame rather than the caller's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerOuVider()
        {
            try
            {
                // si la table n'existe pas on la créé
                if (!Etat.BaseEtab.VerificationTableExist("VALO_SRV"))
                {
                    // A freshly created table needs no truncation. The else branch empties only a
                    // table that already existed.
                    if (!Etat.BaseEtab.CreationNouvelleTable(TABLE.TableExport.TAB_ValoSrv))
                    {
                        throw new Exception(string.Format(RES.RESS.ERR_CREATION_TABLE, "VALO_SRV"));
                    }
                }
                else
                {
                    // Truncation runs inside the transaction, so a later rollback restores the old
                    // rows.
                    if (!Etat.BaseEtab.TruncateTable(TABLE.TableExport.NOM_TAB_VALO_SRV))
                    {
                        throw new Exception(string.Format(RES.RESS.ERR_VIDAGE_TABLE, "VALO_SRV"));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new COMMON.GallanexException(ex,new StackFrame().GetMethod().Name);
            }
        }
    }
}
