/*
 * Loads a frame file into a database table through Etat.BaseEtab, with separate DGF and OQN
 * layouts. Each Enregistrer method skips everything when the file does not exist. Otherwise it
 * creates the table if missing, opens a transaction, reads the file with a field Format through
 * InsertionParFichierParFormat and commits. On any failure it rolls back and wraps the error in
 * GallanexException, and the reader is closed in finally.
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
    public class TraSrvHAD
    {
        /// <summary>
        /// Four string fields chaining from 0 to 33: 0+20=20, 20+5=25, 25+4=29, 29+4=33, each entry
        /// starting where the previous one ends. Nothing is done, not even table creation, when the
        /// file does not exist.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnregistrerDGF(string fileName)
        {
            StreamReader fichier = null;
            try
            {
                if (File.Exists(fileName))
                {
                    // Runs before DemarrerTransaction, outside the begin/commit pair that
                    // surrounds the insertion.
                    this.CreerTableTrames();

                    Etat.BaseEtab.DemarrerTransaction();

                    // Opened only after the transaction starts; finally closes it on every path
                    // once it is non-null.
                    fichier = new StreamReader(fileName);
                    Format format = new Format();
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x654C), 0, 20, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x6568), 20, 5, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x6592), 25, 4, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x65BE), 29, 4, DbType.String));

                    // InsertionParFichierParFormat signals failure by returning false; the check
                    // turns that into an exception so the catch rolls back the whole file.
                    if (!Etat.BaseEtab.InsertionParFichierParFormat(Gallanex.COMMON.Obsfucation.String.Get(0x65F2), fichier, format))
                    {
                        throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x65F2)));
                    }

                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception e)
            {
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(e, Gallanex.COMMON.Obsfucation.String.Get(0x6790));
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
        /// Checks the same table string as CreerTableTramesOQN with a different creation string, so
        /// the first path to run decides the table's layout and the other skips creation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerTableTrames()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x67D8)))
                {
                    if (!Etat.BaseEtab.CreationNouvelleTable(Gallanex.COMMON.Obsfucation.String.Get(0x67E2)))
                    {
                        throw new Exception(String.Format(Gallanex.Properties.Resources.ERR_CREATION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x67D8)));
                    }
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        #region Traitement des trames OQN
        /// <summary>
        /// Six string fields chaining from 0 to 36 (0+9=9, 9+9=18, 18+5=23, 23+5=28, 28+4=32,
        /// 32+4=36). The third and fourth use the same name keys as the first two OQN status fields
        /// in StaSrvHAD. The last two use the same keys as the last two fields of EnregistrerDGF
        /// here, each placed later in the line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnregistrerOQN(string fileName)
        {
            StreamReader fichier = null;
            try
            {
                if (File.Exists(fileName))
                {
                    this.CreerTableTramesOQN();

                    Etat.BaseEtab.DemarrerTransaction();

                    fichier = new StreamReader(fileName);
                    Format format = new Format();
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x69FC), 0, 9, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x6A12), 9, 9, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x60F4), 18, 5, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x611E), 23, 5, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x6592), 28, 4, DbType.String));
                    format.ChampFormat.Add(new ChampFormat(Gallanex.COMMON.Obsfucation.String.Get(0x65BE), 32, 4, DbType.String));

                    // Rows go to a different target string than the DGF path, while the table
                    // ensured just before is the one both paths check.
                    if (!Etat.BaseEtab.InsertionParFichierParFormat(Gallanex.COMMON.Obsfucation.String.Get(0x6A2A), fichier, format))
                    {
                        throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x6A2A)));
                    }

                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception e)
            {
                Etat.BaseEtab.AnnulerTransaction();
                // Same fixed message as the DGF path, so the caller sees no difference between the
                // two on failure.
                throw new GallanexException(e, Gallanex.COMMON.Obsfucation.String.Get(0x6790));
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
        private void CreerTableTramesOQN()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x67D8)))
                {
                    if (!Etat.BaseEtab.CreationNouvelleTable(Gallanex.COMMON.Obsfucation.String.Get(0x6C4A)))
                    {
                        throw new Exception(String.Format(Gallanex.Properties.Resources.ERR_CREATION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x67D8)));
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
