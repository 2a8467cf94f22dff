/*
 * Builds and reads back HAD result rows through the shared database handle Etat.BaseEtab. The two
 * Enregistrer methods first make sure the result table exists, then run their insertion inside a
 * transaction that is committed on success and rolled back on any exception. The DGF path also
 * runs a follow-up statement when a second table is present. The Recuperer methods check that
 * tables exist, run a selection and pass the raw rows, each a List<object>, to a matching
 * Transformation method. That method maps columns by position into ResultHAD_DGF,
 * ResultHAD_DGF_HPP or ResultHAD_OQN objects, and failures leave as a GallanexException wrapping
 * the cause.
 */
using Gallanex;
using Gallanex.COMMON;
using Gallanex.DOMAINE;
using Gallanex.IDOMAINE;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Gallanex.SERVICE
{
    /// <summary>
    /// Has no fields of its own; every method works through Etat.BaseEtab, so separate instances
    /// act on the same database object.
    /// </summary>
    public class ResultSrvHAD
    {
        /// <summary>
        /// Order matters: the table is created first, then the insertion and the optional update
        /// both run between DemarrerTransaction and ValiderTransaction. Because they share one
        /// transaction, a failing update also undoes the insertion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnregistrerHAD_DGF()
        {
            StreamReader fichier = null;
            try
            {
                // Called before DemarrerTransaction, so table creation sits outside the
                // begin/commit pair around the insertion.
                this.CreerTableResultHAD_DGF();

                Etat.BaseEtab.DemarrerTransaction();

                // Insertion reports failure by returning false rather than throwing; turning that
                // into an exception sends control to the catch, which rolls back.
                if (!Etat.BaseEtab.Insertion(Gallanex.COMMON.Obsfucation.String.Get(0x4BAC)))
                {
                    throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x4BAC)));
                }

                // Mise à jour sur les segment HAD DGF
                if (Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x4892)))
                {
                    // Runs only when the table checked just above exists; otherwise the insertion
                    // alone is committed. A false result throws and rolls back the insertion made
                    // earlier in this transaction as well.
                    if (!Etat.BaseEtab.ExecuterRequete(Gallanex.COMMON.Obsfucation.String.Get(0x4F72)))
                    {
                        throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x4F72)));
                    }
                }


                // Reached only when every step returned true; commits the insertion and, if it
                // ran, the update together.
                Etat.BaseEtab.ValiderTransaction();
            }
            catch (Exception e)
            {
                // Undoes what the transaction has done so far. The rethrow carries a fixed message
                // fetched by String.Get instead of the method name used by the helpers.
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(e, Gallanex.COMMON.Obsfucation.String.Get(0x504E));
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
        /// Creates the result table only when VerificationTableExist reports it missing, so
        /// repeated calls leave an existing table and its rows untouched. NoInlining keeps this
        /// method as its own stack frame, so new StackFrame().GetMethod().Name in the catch reports
        /// this method and not a caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerTableResultHAD_DGF()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x509C)))
                {
                    // The existence check uses one string and the creation another, and the error
                    // message names the checked one. CreerTableResultHAD_OQN checks the same
                    // string but creates with a different one, so whichever of the two runs first
                    // decides the table's layout.
                    if (!Etat.BaseEtab.CreationNouvelleTable(Gallanex.COMMON.Obsfucation.String.Get(0x50AC)))
                    {
                        throw new Exception(String.Format(Gallanex.Properties.Resources.ERR_CREATION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x509C)));
                    }
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Needs both the result table and the table that gates the update in EnregistrerHAD_DGF.
        /// Returns null when either is missing and an empty list when both exist but the selection
        /// has no rows, so callers must handle both outcomes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_DGF_HPP> RecupererResultHAD_HPP()
        {
            try
            {

                if (Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x509C)) && Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x4892)) && Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x4892)))
                {
                    return TransformationEnListObjetHAD_HPP(Etat.BaseEtab.Selection(Gallanex.COMMON.Obsfucation.String.Get(0x5360)));
                }
                return null;
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Maps each row by position, from column 0 to SignatureSTA through column 6 to
        /// NumAdminSejour, so the selection must return at least seven columns in that order. One
        /// bad row stops the whole conversion and no partial list is returned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_DGF_HPP> TransformationEnListObjetHAD_HPP(List<List<object>> list)
        {
            List<ResultHAD_DGF_HPP> listResult = new List<ResultHAD_DGF_HPP>();
            try
            {
                foreach (List<object> maListLigne in list)
                {
                    ResultHAD_DGF_HPP result = new ResultHAD_DGF_HPP();
                    // If the first column is null, ToString throws NullReferenceException, which
                    // the catch wraps like any other error. Later columns go through
                    // Convert.ToString, which turns null into an empty string.
                    string testVerif = maListLigne[0].ToString();
                    // Minimum length of 24 characters for the first column: a 23-character value
                    // throws, a 24-character one passes.
                    if (testVerif.Length < 24)
                    {
                        // Thrown inside the try, so the catch below wraps this exception once more
                        // in a second GallanexException.
                        throw new GallanexException(Gallanex.COMMON.Obsfucation.String.Get(0x472A) + testVerif + Gallanex.COMMON.Obsfucation.String.Get(0x547C), new System.Diagnostics.StackFrame().GetMethod().Name);
                    }
                    result.SignatureSTA = Convert.ToString(maListLigne[0]);
                    result.TestQual = Convert.ToString(maListLigne[1]);
                    result.NumSejourHAD = Convert.ToString(maListLigne[2]);
                    result.NumSequentielSejour = Convert.ToString(maListLigne[3]);
                    result.NumSequenceNormalise = Convert.ToString(maListLigne[4]);
                    result.NumSousSequenceNormalise = Convert.ToString(maListLigne[5]);
                    // Index 6 is read only for the HPP rows; a row with six columns throws
                    // ArgumentOutOfRangeException and fails the whole call.
                    result.NumAdminSejour = Convert.ToString(maListLigne[6]);
                    listResult.Add(result);
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
            return listResult;
        }

        /// <summary>
        /// Null when the result table is missing; otherwise the rows of the selection converted by
        /// TransformationEnListObjetHAD.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_DGF> RecupererResultHAD_DGF()
        {
            try
            {

                if (Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x509C)))
                {
                    return TransformationEnListObjetHAD(Etat.BaseEtab.Selection(Gallanex.COMMON.Obsfucation.String.Get(0x54A4)));
                }
                return null;
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Same table check and converter as RecupererResultHAD_DGF with a different selection
        /// string. RecupererResultHAD_OQN runs this same selection through the OQN converter
        /// instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_DGF> RecupererResultHAD_OQNOLD()
        {
            try
            {

                if (Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x509C)))
                {
                    return TransformationEnListObjetHAD(Etat.BaseEtab.Selection(Gallanex.COMMON.Obsfucation.String.Get(0x55A0)));
                }
                return null;
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Same rules as TransformationEnListObjetHAD_HPP but stops at column 5, so six columns per
        /// row are enough and any further column is ignored. A null list makes the foreach throw,
        /// which the catch wraps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_DGF> TransformationEnListObjetHAD(List<List<object>> list)
        {
            List<ResultHAD_DGF> listResult = new List<ResultHAD_DGF>();
            try
            {
                foreach (List<object> maListLigne in list)
                {
                    ResultHAD_DGF result = new ResultHAD_DGF();
                    string testVerif = maListLigne[0].ToString();
                    if (testVerif.Length < 24)
                    {
                        throw new GallanexException(Gallanex.COMMON.Obsfucation.String.Get(0x472A) + testVerif + Gallanex.COMMON.Obsfucation.String.Get(0x547C), new System.Diagnostics.StackFrame().GetMethod().Name);
                    }
                    result.SignatureSTA = Convert.ToString(maListLigne[0]);
                    result.TestQual = Convert.ToString(maListLigne[1]);
                    result.NumSejourHAD = Convert.ToString(maListLigne[2]);
                    result.NumSequentielSejour = Convert.ToString(maListLigne[3]);
                    result.NumSequenceNormalise = Convert.ToString(maListLigne[4]);
                    result.NumSousSequenceNormalise = Convert.ToString(maListLigne[5]);
                    listResult.Add(result);
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
            return listResult;
        }

        #region Traitement des resultats OQN
        /// <summary>
        /// Same create, begin, insert, commit sequence as EnregistrerHAD_DGF without the follow-up
        /// update, and the same fixed message on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void EnregistrerHAD_OQN()
        {
            StreamReader file = null;
            try
            {
                CreerTableResultHAD_OQN();
                Etat.BaseEtab.DemarrerTransaction();

                if (!Etat.BaseEtab.Insertion(Gallanex.COMMON.Obsfucation.String.Get(0x5684)))
                {
                    throw new Exception(string.Format(Gallanex.Properties.Resources.ERREUR_INSERTION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x5684)));
                }

                Etat.BaseEtab.ValiderTransaction();
            }
            catch (Exception e)
            {
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(e, Gallanex.COMMON.Obsfucation.String.Get(0x504E));
            }
            finally
            {
                if (file != null)
                {
                    file.Close();
                }
            }
        }

        /// <summary>
        /// Checks the same table string as CreerTableResultHAD_DGF, so when the DGF path has
        /// already created that table, this creation string is not used.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreerTableResultHAD_OQN()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x509C)))
                {
                    if (!Etat.BaseEtab.CreationNouvelleTable(Gallanex.COMMON.Obsfucation.String.Get(0x5A70)))
                    {
                        throw new Exception(String.Format(Gallanex.Properties.Resources.ERR_CREATION_TABLE, Gallanex.COMMON.Obsfucation.String.Get(0x509C)));
                    }
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Uses the same selection string as RecupererResultHAD_OQNOLD, but
        /// TransformationEnListObjetHAD_OQN puts columns 2 and 3 into NumEntree and NumFacture
        /// instead of the two stay numbers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_OQN> RecupererResultHAD_OQN()
        {
            try
            {
                if (Etat.BaseEtab.VerificationTableExist(Gallanex.COMMON.Obsfucation.String.Get(0x509C)))
                {
                    return TransformationEnListObjetHAD_OQN(Etat.BaseEtab.Selection(Gallanex.COMMON.Obsfucation.String.Get(0x55A0)));
                }
                return null;
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
        }

        /// <summary>
        /// Reads six positional columns as TransformationEnListObjetHAD does, keeps the
        /// 24-character minimum on column 0 and fails the whole call on any bad row.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<ResultHAD_OQN> TransformationEnListObjetHAD_OQN(List<List<object>> list)
        {
            List<ResultHAD_OQN> listResult = new List<ResultHAD_OQN>();
            try
            {
                foreach (List<object> maListLigne in list)
                {
                    ResultHAD_OQN result = new ResultHAD_OQN();
                    string testVerif = maListLigne[0].ToString();
                    if (testVerif.Length < 24)
                    {
                        throw new GallanexException(Gallanex.COMMON.Obsfucation.String.Get(0x472A) + testVerif + Gallanex.COMMON.Obsfucation.String.Get(0x547C), new System.Diagnostics.StackFrame().GetMethod().Name);
                    }
                    result.SignatureSTA = Convert.ToString(maListLigne[0]);
                    result.TestQual = Convert.ToString(maListLigne[1]);
                    result.NumEntree = Convert.ToString(maListLigne[2]);
                    result.NumFacture = Convert.ToString(maListLigne[3]);
                    result.NumSequenceNormalise = Convert.ToString(maListLigne[4]);
                    result.NumSousSequenceNormalise = Convert.ToString(maListLigne[5]);
                    listResult.Add(result);
                }
            }
            catch (Exception e)
            {
                throw new GallanexException(e, new System.Diagnostics.StackFrame().GetMethod().Name);
            }
            return listResult;
        }
        #endregion
    }
}
