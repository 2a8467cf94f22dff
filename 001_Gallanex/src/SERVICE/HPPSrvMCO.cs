/*
 * Loads a fixed-width text file into the ARCHIVE.HPP_MCOV12 table inside one database transaction.
 * Each line is split into two 20-character parts, and each distinct pair becomes one inserted row.
 * After the inserts, two UPDATE statements rewrite the Etablissement and Entité_Juridique codes
 * using the mappings stored in GallanexEnrichis. The table is checked and created before the
 * transaction starts. Any failure rolls back the transaction and is rethrown as a
 * GallanexException, and the reader is closed in every case.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using Gallanex.COMMON;
using Gallanex.DOMAINE;
using Gallanex.Properties;

namespace Gallanex.SERVICE
{
    public class HppSrvMCO
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enregistrer(string fileName)
        {
            // Keys are the first 20 characters, an underscore, then characters 20 to 39; the value
            // holds characters 20 to 39 alone. Because the key covers both parts, one MOISEXE
            // paired with two different MOISROBASE values gives two rows, and only exact repeats
            // of the pair are dropped.
            Dictionary< string, string> DicoUM = new Dictionary<string, string>();

            string _sLigne = string.Empty;
            StreamReader _myReader = null;

            try
            {
                // If the file is missing, nothing happens: there is no table check, no transaction
                // and no exception.
                if (File.Exists(fileName))
                {
                    // This runs before DemarrerTransaction, so any table it creates is not part of
                    // the transaction that a later failure rolls back.
                    VerifierTable();

                    Etat.BaseEtab.DemarrerTransaction();

                    _myReader = new StreamReader(fileName);

                    while ((_sLigne = _myReader.ReadLine()) != null)
                    {
                        // Characters after position 40 are ignored. A shorter line, including an
                        // empty one, aborts the whole import. No row has been inserted at that
                        // point, because inserts only start after the whole file has been read.
                        if (_sLigne.Length >= 40)
                        {
                            // Example: a line whose first 20 characters are all "A" and whose next
                            // 20 are all "B" gives the key "AAAA…A_BBBB…B" and the value "BBBB…B".
                            // A second identical line is skipped.
                            string _sKey = _sLigne.Substring(0, 20) + "_" +  _sLigne.Substring(20, 20);
                            if (DicoUM.ContainsKey(_sKey) == false)
                                DicoUM.Add(_sKey, _sLigne.Substring(20, 20));
                        }
                        else
                            throw new GallanexException(Resources.ERREUR_FICHIER_LIBELLE + _sLigne + Resources.ERREUR_FICHIER_NON_CONFORME, new StackFrame().GetMethod().Name);
                    }

                    string _sSql = "";
                    // Rows are inserted in the dictionary's key order. Padding spaces inside each
                    // 20-character field are kept.
                    foreach (string key in DicoUM.Keys)
                    {
                        // Single quotes are doubled before each value is spliced into the SQL
                        // literal. For example, O'B becomes 'O''B'.
                        _sSql = @"INSERT INTO [ARCHIVE].[HPP_MCOV12] (MOISEXE, MOISROBASE) VALUES (#code_moi#, #code_moir#)"
                            .Replace(@"#code_moi#", "'" + key.Substring(0, 20).Replace("'", "''") + "'")
                            .Replace(@"#code_moir#", "'" + DicoUM[key].Replace("'", "''") + "'");

                        // The error message shows the SQL template with its placeholders, not the
                        // statement that actually failed.
                        if (!Etat.BaseEtab.Insertion(_sSql))
                            throw new Exception(string.Format(Resources.ERREUR_INSERTION_TABLE, @"INSERT INTO [ARCHIVE].[HPP_MCOV12] (MOISEXE, MOISROBASE) VALUES (#code_moi#, #code_moir#)"));
                    }

                    // Establishment codes found in GallanexEnrichis as "hpp_<code>" with valeur 'oui'
                    // are swapped for their val; e.g. source "hpp_123" maps rows whose
                    // Etablissement is "123".
                    if (Etat.BaseEtab.VerificationTableExist("ARCHIVE.HPP_MCOV12"))
                        if (!Etat.BaseEtab.ExecuterRequete(@"UPDATE [ARCHIVE].[HPP_MCOV12] 
                            SET Etablissement = SEQ_TMP.finess_et_tmp
                            FROM ARCHIVE.HPP_MCOV12 A 
                            INNER JOIN
                            (SELECT replace(source,'hpp_','') as finess_cst, val as finess_et_tmp FROM [dbo].[GallanexEnrichis] WHERE valeur = 'oui') SEQ_TMP
                            ON A.Etablissement = SEQ_TMP.finess_cst;"))
                            throw new Exception(string.Format(Resources.ERREUR_INSERTION_TABLE, @"UPDATE [ARCHIVE].[HPP_MCOV12] 
                            SET Etablissement = SEQ_TMP.finess_et_tmp
                            FROM ARCHIVE.HPP_MCOV12 A 
                            INNER JOIN
                            (SELECT replace(source,'hpp_','') as finess_cst, val as finess_et_tmp FROM [dbo].[GallanexEnrichis] WHERE valeur = 'oui') SEQ_TMP
                            ON A.Etablissement = SEQ_TMP.finess_cst;"));

                    // This applies the same GallanexEnrichis mapping as the previous statement,
                    // but matches and rewrites Entité_Juridique instead of Etablissement.
                    if (Etat.BaseEtab.VerificationTableExist("ARCHIVE.HPP_MCOV12"))
                        if (!Etat.BaseEtab.ExecuterRequete(@"UPDATE [ARCHIVE].[HPP_MCOV12] 
                            SET Entité_Juridique = SEQ_TMP.finess_ej_tmp
                            FROM ARCHIVE.HPP_MCOV12 A 
                            INNER JOIN
                            (SELECT replace(source,'hpp_','') as finess_cst, val as finess_ej_tmp FROM [dbo].[GallanexEnrichis] WHERE valeur = 'oui') SEQ_TMP
                            ON A.Entité_Juridique = SEQ_TMP.finess_cst;"))
                            throw new Exception(string.Format(Resources.ERREUR_INSERTION_TABLE, @"UPDATE [ARCHIVE].[HPP_MCOV12] 
                            SET Entité_Juridique = SEQ_TMP.finess_ej_tmp
                            FROM ARCHIVE.HPP_MCOV12 A 
                            INNER JOIN
                            (SELECT replace(source,'hpp_','') as finess_cst, val as finess_ej_tmp FROM [dbo].[GallanexEnrichis] WHERE valeur = 'oui') SEQ_TMP
                            ON A.Entité_Juridique = SEQ_TMP.finess_cst;"));

                    // The commit happens only after all inserts and both updates succeed. Any
                    // exception before this point goes to the rollback in the catch block.
                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception ex)
            {
                Etat.BaseEtab.AnnulerTransaction();
                throw new GallanexException(ex, Resources.ERR_MODF_INSERT);
            }
            finally
            {
                if (_myReader != null)
                    _myReader.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void VerifierTable()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist("ARCHIVE.HPP_MCOV12"))
                    if (!Etat.BaseEtab.CreationNouvelleTable("HPP_MCOV12"))
                        throw new Exception(string.Format(Resources.ERR_CREATION_TABLE, "ARCHIVE.HPP_MCOV12"));
            }
            catch (Exception ex)
            {
                // Failures are wrapped using the name of the current method as the second
                // argument.
                throw new GallanexException(ex, new StackFrame().GetMethod().Name);
            }
        }
    }
}
