/*
 * Loads a fixed-width text file of code pairs into the database through the shared Etat.BaseEtab
 * connection. EnregistrerDGF first makes sure the target table exists via CreerTableHppHadDGFHRAD,
 * outside any transaction. It then reads every line, collects distinct pairs of 20-character
 * fields, inserts one row per pair, empties the archive table, copies data into it, and commits.
 * All inserts and both archive steps share one transaction, so a failure at any point rolls all of
 * them back and surfaces as a GallanexException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using Gallanex.SERVICE;
using Gallanex.DAL;
using Gallanex.COMMON;

namespace Gallanex.SERVICE
{
    public class HppSrvHAD
    {
        #region Méthodes publiques

        public void EnregistrerDGF(string fileName)
        {
            // The key is the first 20 characters, a semicolon, then the next 20; the value is the
            // second field alone. A line of 20 A's, 20 B's and some extra text gives key A…;B… and
            // value B…, and anything past character 40 is ignored.
            Dictionary<string, string> lstHashMedicalInformationUnit = new Dictionary<string, string>();
            string LigneEnCours = string.Empty;
            StreamReader sr = null;

            try
            {
                // A missing file is not an error: nothing is created, inserted or committed, and
                // the method returns normally.
                if (File.Exists(fileName))
                {
                    // Création de la table si elle n'existe pas.
                    CreerTableHppHadDGFHRAD();

                    // Démarrer transaction.
                    Etat.BaseEtab.DemarrerTransaction();

                    sr = new StreamReader(fileName);
                    while ((LigneEnCours = sr.ReadLine()) != null)
                    {
                        // One short line, an empty line included, aborts the whole load; the
                        // exception is caught below, which rolls back and wraps it a second time.
                        if (LigneEnCours.Length >= 40)
                        {
                            // Pour éviter les doublons intra-fichier, on utilise un dictionnaire.
                            string Codes = LigneEnCours.Substring(0, 20) + ";" + LigneEnCours.Substring(20, 20);
                            // Exact repeats of both fields are skipped silently; the same first
                            // code with a different second code still gives two rows.
                            if (!lstHashMedicalInformationUnit.ContainsKey(Codes))
                                lstHashMedicalInformationUnit.Add(Codes, LigneEnCours.Substring(20, 20));
                        }
                        else
                        {
                            throw new GallanexException("FICHIER DGF ERRONE (ancienne version du logiciel?):" + LigneEnCours + " !", new StackFrame().GetMethod().Name);
                        }
                    }

                    // Liste des unites médicales à analyser
                    string Requete = "";
                    foreach (string UM in lstHashMedicalInformationUnit.Keys)
                    {

                        // The placeholder in the insert template is replaced by one quoted value
                        // pair; single quotes are doubled so a code like O'X stays one SQL
                        // literal.
                        Requete = CS_C_Requetes.C_INSERT_INTO_TABLE_DGF_A_ANALYSER.Replace(CS_C_Requetes.C_SERVICE_HPP_HAD_DGF, "('" + UM.Substring(0, 20).Replace("'", "''") + "','" + lstHashMedicalInformationUnit[UM].Replace("'", "''") + "')");
                        if (!Etat.BaseEtab.Insertion(Requete))
                        {
                            throw new Exception(string.Format(Gallanex.COMMON.i_LibelleMessages.ERREUR_INSERTION_TABLE, CS_C_Requetes.C_INSERT_INTO_TABLE_DGF_A_ANALYSER));
                        }
                    }

                    // Si présent, la table d'archivage est nettoyée.
                    if (Etat.BaseEtab.VerificationTableExist(i_Table.C_TABLE_SERVICE_HPP_HAD_DGF))
                    {
                        if (!Etat.BaseEtab.ExecuterRequete(CS_C_Requetes.C_DELETE_FROM_TABLE_ARCHIVAGE))
                        {
                            throw new Exception(string.Format(Gallanex.COMMON.i_LibelleMessages.ERREUR_INSERTION_TABLE, CS_C_Requetes.C_DELETE_FROM_TABLE_ARCHIVAGE));
                        }
                    }

                    // Si présent, les données sont archivées.
                    if (Etat.BaseEtab.VerificationTableExist(i_Table.C_TABLE_SERVICE_HPP_HAD_DGF))
                    {
                        if (!Etat.BaseEtab.ExecuterRequete(CS_C_Requetes.C_INSERT_INTO_ARCHIVES_SELECT_FROM_TABLE_DGF))
                        {
                            throw new Exception(string.Format(Gallanex.COMMON.i_LibelleMessages.ERREUR_INSERTION_TABLE, CS_C_Requetes.C_INSERT_INTO_ARCHIVES_SELECT_FROM_TABLE_DGF));
                        }
                    }

                    // Valider transaction.
                    Etat.BaseEtab.ValiderTransaction();
                }
            }
            catch (Exception x)
            {
                Etat.BaseEtab.AnnulerTransaction();
                // StackFrame here resolves to the current method, so its name is passed as the
                // error's context.
                throw new GallanexException(x, new StackFrame().GetMethod().Name);
            }
            finally
            {
                if (sr != null) sr.Close();
            }
        }

        #endregion // Méthodes publiques

        #region Methodes privées

        private void CreerTableHppHadDGFHRAD()
        {
            try
            {
                if (!Etat.BaseEtab.VerificationTableExist(i_Table.C_TABLE_SERVICE_HPP_HAD_DGF))
                {
                    if (!Etat.BaseEtab.CreationNouvelleTable(CS_C_Requetes.C_TABLE_DGF_HROAD))
                    {
                        throw new Exception(string.Format(Gallanex.COMMON.i_LibelleMessages.ERR_CREATION_TABLE, i_Table.C_TABLE_SERVICE_HPP_HAD_DGF));
                    }
                }
            }
            catch (Exception x) { throw new GallanexException(x, new StackFrame().GetMethod().Name); }
        }

        #endregion // Methodes privées
    }
}
