/*
 * Rebuilds the local RESULT table for the MCO field and reads it back as ResultMCO objects.
 * EnregistrerMCO first makes sure RESULT exists and is empty. Then, in one transaction on
 * Etat.BaseEtab, it empties the table again and fills it from the VALO, STA and TRA join, rolling
 * back and throwing a GallanexException if anything fails. RecupererResultMCO selects the rows,
 * and TransformationEnListObjetMCO maps each positional row to a ResultMCO. VALO, STA and TRA must
 * be filled before EnregistrerMCO runs, since it only copies from them.
 */
namespace Gallanex.SERVICE
{
    using Gallanex.BASE_LOCALE;
    using Gallanex.COMMON;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;

    public class ResultSrvMCO
    {
        /// <summary>
        /// Enregistrement des fichiers RESULT
        /// </summary>
        public void EnregistrerMCO()
        {
            StreamReader r = null;

            try
            {
                // Runs before DemarrerTransaction, so its create or truncate happens outside the
                // transaction opened below.
                CreateTables();

                Etat.BaseEtab.DemarrerTransaction();

                // vidage table result
                if (Etat.BaseEtab.VerificationTableExist(Requetes.TABLE_RESULT) && !Etat.BaseEtab.ExecuterRequete(Requetes.VIDAGE_TABLE_RESULT_MCO))
                {
                    throw new Exception(string.Format(Messages.ERREUR_INSERTION_TABLE, Requetes.VIDAGE_TABLE_RESULT_MCO));
                }

                // insertion table result
                if (!Etat.BaseEtab.Insertion(Requetes.INSERT_TABLE_RESULT_MCO))
                {
                    throw new Exception(string.Format(Messages.ERREUR_INSERTION_TABLE, Requetes.INSERT_TABLE_RESULT_MCO));
                }

                // Commits only after both the delete and the insert succeed; either failure throws
                // into the catch block.
                Etat.BaseEtab.ValiderTransaction();
            }
            catch (Exception ex)
            {
                // Rolls back, then wraps the original exception with ERR_MAJ_BASE_LOCALE.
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
                // Creates RESULT with the MCO schema when it is missing. An existing RESULT is
                // emptied instead, whatever schema it has, since only its name is checked.
                if (!Etat.BaseEtab.VerificationTableExist(Requetes.TABLE_RESULT))
                {
                    // création table
                    if (!Etat.BaseEtab.CreationNouvelleTable(Requetes.CREATION_TABLE_RESULT_MCO))
                    {
                        throw new Exception(string.Format(Messages.ERR_CREATION_TABLE, Requetes.TABLE_RESULT));
                    }
                }
                else
                {
                    // Vidage de la table
                    if (!Etat.BaseEtab.TruncateTable(Requetes.VIDAGE_TABLE_RESULT_MCO))
                    {
                        throw new Exception(string.Format(Messages.ERR_VIDAGE_TABLE, Requetes.TABLE_RESULT));
                    }
                }
            }
            catch (Exception ex)
            {
                throw new GallanexException(ex, new StackFrame().GetMethod().Name);
            }
        }

        public List<ResultMCO> RecupererResultMCO()
        {
            try
            {
                // Returns null when RESULT does not exist and an empty list when it exists with no
                // rows, so callers must handle both.
                if (Etat.BaseEtab.VerificationTableExist(Requetes.TABLE_RESULT))
                {
                    return TransformationEnListObjetMCO(Etat.BaseEtab.Selection(Requetes.SELECT_RESULT_MCO));
                }

                return null;
            }
            catch (Exception ex)
            {
                throw new GallanexException(ex, new StackFrame().GetMethod().Name);
            }
        }

        public List<ResultMCO> TransformationEnListObjetMCO(List<List<object>> list)
        {
            List<ResultMCO> t = new List<ResultMCO>();

            try
            {
                // An empty list gives an empty result; a null list throws NullReferenceException,
                // which is wrapped below.
                foreach (List<object> l in list)
                {
                    ResultMCO result = new ResultMCO();
                    string signatureSta = l[0].ToString();

                    // A signature shorter than 24 characters stops the whole conversion, and no
                    // partial list is returned.
                    if (signatureSta.Length < 24)
                    {
                        throw new GallanexException("SignatureSta : '" + signatureSta + "' a une longueur inférieure à 24", new StackFrame().GetMethod().Name);
                    }

                    // Positions follow the column order of SELECT_RESULT_MCO. Convert.ToString
                    // turns null or DBNull into an empty string.
                    result.SignatureSTA = Convert.ToString(l[0]);
                    result.TestQual = Convert.ToString(l[1]);
                    result.NumIndexRSA = Convert.ToString(l[2]);
                    result.NumRSS = Convert.ToString(l[3]);
                    result.NumAdminSejour = Convert.ToString(l[4]);
                    t.Add(result);
                }
            }
            catch (Exception ex)
            {
                throw new GallanexException(ex, new StackFrame().GetMethod().Name);
            }

            return t;
        }
    }
}
