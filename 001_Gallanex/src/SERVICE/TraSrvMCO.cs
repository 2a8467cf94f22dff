/*
 * Loads a summary file into the TRA_SRV table. When the file exists, the table is created if it is
 * absent, a transaction is opened on Etat.BaseEtab, and the whole stream is handed to
 * InsertionParFichierParFormat with a three-column format. Any failure rolls the transaction back
 * and is rethrown wrapped in a GallanexException, and the reader is closed in every case.
 */
using System;
using System.Reflection;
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
    public class TraSrvMCO
    {
        /// <summary>
        /// A missing file makes this return without doing anything. CreerOuViderTableau runs before
        /// DemarrerTransaction, so table creation takes place outside the transaction that the
        /// insert uses.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enregistrer(string fileName)
        {
            // Declared outside the try so the finally block can close it whichever step fails.
            StreamReader streamReader = null;
            try
            {
                if (File.Exists(fileName))
                {
                    // vérifier que le tableau résumé exite déja
                    this.CreerOuViderTableau();
                    // demarrage de la transaction
                    Etat.BaseEtab.DemarrerTransaction();
                    // ouverture du fichier en lecture
                    streamReader = new StreamReader(fileName);
                    // instanciaiton d'un objet format
                    DOMAINE.Format formatFichier = new DOMAINE.Format();
                    // Each field pairs a TRA_SRV column name with two integers and a DbType; one
                    // Format instance is built and passed once for the whole stream.
                    formatFichier.ChampFormat.Add(new DOMAINE.ChampFormat("Type_Fichier", 00, 10, DbType.String, null, null));
                    formatFichier.ChampFormat.Add(new DOMAINE.ChampFormat("NomTable", 10, 20, DbType.String, null, null));
                    formatFichier.ChampFormat.Add(new DOMAINE.ChampFormat("NombreType2", 40, 20, DbType.String, null, null));
                    if (!Etat.BaseEtab.InsertionParFichierParFormat("TRA_SRV", streamReader, formatFichier))
                    {
                        // A false return from the insert is turned into an exception so the catch
                        // below rolls the transaction back.
                        throw new Exception(string.Format(RES.RESS.ERREUR_INSERTION_TABLE, "TRA_SRV"));
                    }
                    // validation de la transaction
                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception ex)
            {
                // annulation de la transaction
                Etat.BaseEtab.AnnulerTransaction();
                // The fixed key string is attached to the wrapped exception for this operation.
                throw new COMMON.GallanexException(ex,"TraSerSsr_Tra_Act_Enregistrer_");
            }
            finally
            {
                if (streamReader != null) streamReader.Close();
            }
        }

        /// <summary>
        /// NoInlining keeps this method in its own stack frame, so StackFrame().GetMethod().Name in
        /// the catch reports this method rather than its caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerOuViderTableau()
        {
            try
            {
                // si la table n'existe pas on la créé
                if (!Etat.BaseEtab.VerificationTableExist("TRA_SRV"))
                {
                    // When the table already exists it is left as it is, rows included.
                    if (!Etat.BaseEtab.CreationNouvelleTable(TABLE.TableExport.TAB_TraSto))
                    {
                        throw new Exception(string.Format(RES.RESS.ERR_CREATION_TABLE, "TRA_SRV"));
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
