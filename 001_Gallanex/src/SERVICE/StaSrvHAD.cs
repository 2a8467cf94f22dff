/*
 * Loads a status file into a database table through Etat.BaseEtab, with one path for DGF data and
 * one for OQN data. Each Enregistrer method does nothing when the file is absent. Otherwise it
 * ensures the table exists, starts a transaction, opens the file and describes its fields in a
 * Format. It passes both to InsertionParFichierParFormat, commits on success and rolls back on any
 * exception, and the reader is closed in finally.
 */
using Gallanex;
using Gallanex.COMMON;
using Gallanex.DOMAINE;
using Gallanex.IDOMAINE;
using System;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

namespace Gallanex.SERVICE
{
    public class StaSrvHAD
    {
        /// <summary>
        /// The four ChampFormat entries chain end to end: 19+4=23 and 23+4=27 give the next starts,
        /// and 27+33=60 ends the last. Between the first entry (9+5=14) and the second (19) there
        /// is a jump of five, which EnregistrerOQN fills with an entry at 14,5. Every field is
        /// typed as a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnregistrerDGF(string fileName)
        {
            StreamReader fichier = null;
            try
            {
                // A missing file is not an error: the method returns without creating the table or
                // opening a transaction.
                if (File.Exists(fileName))
                {
                    this.CreerTableStatuts();

                    Etat.BaseEtab.DemarrerTransaction();

                    // Opened after DemarrerTransaction. If the constructor throws, the catch rolls
                    // back, and finally sees null and closes nothing.
                    fichier = new StreamReader(fileName);
                    Format format = new Format();
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5CB8), 9, 5, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5CE8), 19, 4, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5D0E), 23, 4, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5D30), 27, 33, DbType.String));

                    // A false result becomes an exception so the catch rolls back every row
                    // inserted from this file.
                    if (!Etat.BaseEtab.InsertionParFichierParFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5D4C), fichier, format))
                    {
                        throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x5D4C)));
                    }

                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception e)
            {
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(e,Gallanex.COMMON.Obsfucation.String.Get(0x5EC6));
            }
            finally
            {
                if (fichier != null)
                {
                    fichier.Close();
                }
            }
        }

        /// <summary>
        /// Checks the same table string as CreerTableStatutsOQN but creates with a different
        /// definition, so whichever path runs first fixes the table's layout and the other skips
        /// creation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerTableStatuts()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x5F0E)))
                {
                    if (!Etat.BaseEtab.CreationNouvelleTable(Gallanex.COMMON.Obsfucation.String.Get(0x5F18)))
                    {
                        throw new Exception(String.Format(Gallanex.Properties.Resources.ERR_CREATION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x5F0E)));
                    }
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        #region Traitement des statuts OQN
        /// <summary>
        /// Same flow as EnregistrerDGF with five string fields chaining from 9 to 60 (9+5=14,
        /// 14+5=19, 19+4=23, 23+4=27, 27+33=60). The last two reuse the DGF name keys, and the rows
        /// go to a different target string than the DGF path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnregistrerOQN(string fileName)
        {
            StreamReader fichier = null;
            try
            {
                if (File.Exists(fileName))
                {
                    this.CreerTableStatutsOQN();

                    Etat.BaseEtab.DemarrerTransaction();

                    fichier = new StreamReader(fileName);
                    Format format = new Format();
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x60F4), 9, 5, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x611E), 14, 5, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x614A), 19, 4, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5D0E), 23, 4, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x5D30), 27, 33, DbType.String));

                    if (!Etat.BaseEtab.InsertionParFichierParFormat(Gallanex.COMMON.Obsfucation.String.Get(0x6164), fichier, format))
                    {
                        throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x6164)));
                    }

                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception e)
            {
                Etat.BaseEtab.AnnulerTransaction();
                // Wrapped with the same fixed message as the DGF path, so the message alone does
                // not tell which path failed.
                throw new GallanexException(e, Gallanex.COMMON.Obsfucation.String.Get(0x5EC6));
            }
            finally
            {
                if (fichier != null)
                {
                    fichier.Close();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerTableStatutsOQN()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x5F0E)))
                {
                    if (!Etat.BaseEtab.CreationNouvelleTable(Gallanex.COMMON.Obsfucation.String.Get(0x631E)))
                    {
                        throw new Exception(String.Format(Gallanex.Properties.Resources.ERR_CREATION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x5F0E)));
                    }
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }
        #endregion
    }
}
