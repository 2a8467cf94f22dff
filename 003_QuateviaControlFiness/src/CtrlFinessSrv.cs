/*
 * Loads an encrypted, semicolon-separated reference file of establishment records into memory when
 * the object is built, then answers lookups against it. The constructor calls
 * ChargementReferentielFiness, which reads and decrypts the whole file. For each line it checks
 * for a delimiter, splits the line, cleans each field with FormaterLigne and maps the fields to a
 * CtrlFiness according to the field count (11, 13, 14 or 15), rejecting empty mandatory columns
 * through ValiderNotNullColumn. The resulting list is the class's only state and is read by the
 * three public query methods. RechListFinessParCol filters on one chosen column, while ExistFiness
 * and ExistFinessAnnee test whether a PMSI/establishment pair is flagged for a field of activity,
 * the latter also matching the year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Quatevia.Outils.Crypto;

namespace Quatevia.ControlFiness
{
    /// <summary>
    /// Service métier de Controle des Finess.
    /// </summary>
    public class CtrlFinessSrv
    {
        /// <summary>
        /// Parsed reference rows in file order; it stays null until the first row is added during
        /// loading, so an empty decrypted file leaves it null and the query methods then fail,
        /// because a LINQ query over a null source throws and that error is rewrapped.
        /// </summary>
        private List<CtrlFiness> _LstFinessReferentiel;

        /// <summary>
        /// Obtenir la liste des FiNess contenu dans le référentiel.
        /// </summary>
        public List<CtrlFiness> LstFinessReferentiel
        {
            // Returns the internal list itself, not a copy, so a caller that adds or removes rows
            // changes what every later query sees.
            get { return _LstFinessReferentiel; }
        }

        #region Constructeurs
        /// <summary>
        /// Charger le referentiels Finess et récupérer la liste des finess.
        /// </summary>
        /// <param name="nomCheminRefFiness">Chemin, nom du référentiel finess.</param>
        public CtrlFinessSrv(string nomCheminRefFiness)
        {
            try
            {
                // Loading runs inside the constructor, so a file that cannot be read, decrypted or
                // parsed makes construction throw and no instance is returned.
                ChargementReferentielFiness(nomCheminRefFiness); // chargement du referentiel.
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        /// <summary>
        /// Recuperer la liste des finess avec un critére particulier en fonction de la colonne.
        /// </summary>
        /// <param name="nomColonne">Colonne dans laquelle sera chercher le critere de recherche.</param>
        /// <param name="valeur">le critere de recherche.</param>
        /// <returns>La liste des CtrlFiness contenant tous les finess qui correspondent au critee choisi.</returns>
        public List<CtrlFiness> RechListFinessParCol(NomColonne nomColonne, string valeur)
        {
            // Stays null when nomColonne matches none of the cases below, so the caller gets null
            // rather than an empty list for an unhandled column.
            List<CtrlFiness> lstRech = null;
            IEnumerable<CtrlFiness> selection = null;
            
            // Each case only builds a deferred query; the filtering itself runs at ToList below,
            // still inside this try, so errors raised while filtering are caught here.
            try
            {
                // Each case compares one CtrlFiness property to valeur with ordinal,
                // case-sensitive string equality; for example valeur "2023" with NomColonne.annee
                // keeps only rows whose Annee is exactly "2023", and a stored "2023 " would not
                // match.
                switch (nomColonne)
                {
                    case NomColonne.finessPmsi :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.Finesspmsi == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.noFinessJur :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.NoFinessJur == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.noFinessEta :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.NoFinessEta == valeur
                                    select ref_finess;
                        break;
                    }
                    // Name matching is exact: no trimming and no case folding, so a search must
                    // reproduce the stored text character for character.
                    case NomColonne.CorporateName :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.RaiSocEt == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.Acute :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.McoActivity == valeur
                                    select ref_finess;
                        break;
                    }
                    // For 11-field rows McoAce was forced to "0" at load, so searching AcuteAce
                    // with "0" returns every 11-field row plus any 13, 14 or 15-field row whose
                    // ACE column holds "0".
                    case NomColonne.AcuteAce :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.McoAce == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.Rehabilitation :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.RehabilitationCare == valeur
                                    select ref_finess;
                        break;
                    }
                    // HadCare comes from column 8 for 13 and 14-field rows and from column 9 for
                    // 15-field rows, so the same value may sit at different positions in the file.
                    case NomColonne.HomeCare :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.HadCare == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.Psychiatry :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.PsychiatryCare == valeur
                                    select ref_finess;
                        break;
                    }
                    // As with ACE, Mco_Smur is "0" for every 11-field row, whatever the file
                    // holds.
                    case NomColonne.mco_smur :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.Mco_Smur == valeur
                                    select ref_finess;
                        break;
                    }
                    // McoUrgency carries a file value only for 15-field rows; rows loaded from 11,
                    // 13 or 14 fields all hold "0".
                    case NomColonne.Emergency :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.McoUrgency == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.idRes :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.IdRes == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.niveau :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.Niveau == valeur
                                    select ref_finess;
                        break;
                    }
                    case NomColonne.annee :
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.Annee == valeur
                                    select ref_finess;
                        break;
                    }
                    // 13-field rows always get an empty TypeEtab, so searching with an empty
                    // string returns them together with 14 and 15-field rows whose type column was
                    // empty.
                    case NomColonne.type_etab:
                    {
                        selection = from ref_finess in _LstFinessReferentiel
                                    where ref_finess.TypeEtab == valeur
                                    select ref_finess;
                        break;
                    }
                }
                if (selection != null)
                {
                    // ToList materialises the result here; the returned list is new, but its
                    // CtrlFiness items are the same objects held in the reference list.
                    lstRech = selection.ToList();
                }
            }
            catch (Exception ex)
            {
                // Only the message of the original error is carried into the new exception; the
                // original exception is not attached as InnerException.
                throw new Exception("Erreur dans la recherche sur les finess : " + ex.Message + "\n");
            }
            // Null for an unhandled column, an empty list when nothing matches, otherwise the
            // matching rows in file order.
            return lstRech;
        }

        /// <summary>
        /// Dire si le couple Finess pmsi et Finess employeur
        /// exite dans le référentiel Finess.
        /// </summary>
        /// <param name="finessPmsi">Finess rencontrer dans la colonne FINESSGEO au niveau des fichiers VEN/ERR/GHM.</param>
        /// <param name="noFinessEta">No Finess Etablissement (Finess Employeur) que l'on renommera noFinessJur dans le RSS.</param>
        /// <param name="champ">Champ PMSI concerné : les valeurs possibles sont MCO, SSR, HAD, PSY .</param>
        /// <returns>Vrai si pas de problème sur les Finess, Faux au bout de la 1ére erreur rencontré ...</returns>
        public bool ExistFiness(string finessPmsi, string noFinessEta, Champ champ)
        {
            // Defaults to false, which is also the result for a Champ value that has no case
            // below.
            bool res = false;
            try
            {
                IEnumerable<CtrlFiness> selection = null; //declaration et initialisation à null
                res = false;

                // Each case needs three matches at once: Finesspmsi equal to finessPmsi,
                // NoFinessEta equal to noFinessEta, and the chosen field's activity flag equal to
                // its constant from CtrlFConstantes; for example a row whose McoActivity equals
                // MCO_VALEUR passes Champ.Acute but fails Champ.Rehabilitation unless its
                // RehabilitationCare also equals SSR_VALEUR.
                switch (champ)
                {
                    case Champ.Acute:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.McoActivity == CtrlFConstantes.MCO_VALEUR
                                        select ref_finess;
                            break;
                        }
                    case Champ.Rehabilitation:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.RehabilitationCare == CtrlFConstantes.SSR_VALEUR
                                        select ref_finess;
                            break;
                        }
                    case Champ.HomeCare:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.HadCare == CtrlFConstantes.HAD_VALEUR
                                        select ref_finess;
                            break;
                        }
                    case Champ.Psychiatry:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.PsychiatryCare == CtrlFConstantes.PSY_VALEUR
                                        select ref_finess;
                            break;
                        }
                    // For 11-field rows McoAce, Mco_Smur and McoUrgency were set to "0" at load,
                    // so the checks on AcuteAce, mco_smur and Emergency succeed for such rows only
                    // if the matching constant is "0".
                    case Champ.AcuteAce:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.McoAce == CtrlFConstantes.MCO_ACE_VALEUR
                                        select ref_finess;
                            break;
                        }
                    case Champ.mco_smur:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.Mco_Smur == CtrlFConstantes.MCO_SMUR_VALEUR
                                        select ref_finess;
                            break;
                        }
                    case Champ.Emergency:
                        {
                            selection = from ref_finess in _LstFinessReferentiel
                                        where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.McoUrgency == CtrlFConstantes.MCO_URG_VALEUR
                                        select ref_finess;
                            break;
                        }
                }

                // si null, alors le couple Finess/Champ n'existe pas.
                if ((selection != null) && ((selection.Count() != 0)))
                {
                    // Reached when at least one row matches; duplicate rows in the file do not
                    // change the result.
                    res = true; // couple trouvé dans le referentiel.
                }

            }
            catch (Exception ex)
            {
                // Rewraps any failure, such as a null reference list, with this prefix; only the
                // original message is kept.
                throw new Exception("Erreur dans la verification d'existance des finess dans le référentiel : " + ex.Message + "\n");
            }

            return res;
        }

        /// <summary>
        /// Dire si le couple Finess pmsi et Finess jur et la cohérence de l'annee PMSI existe dans le référentiel.
        /// </summary>
        /// <param name="finessPmsi">Finess rencontrer dans la colonne FINESSGEO au niveau des fichiers VEN/ERR/GHM.</param>
        /// <param name="noFinessEta">No Finess Etablissement (Finess Employeur) que l'on renommera noFinessJur dans le RSS.</param>
        /// <param name="champ">Champ PMSI concerné : les valeurs possibles sont MCO, SSR, HAD, PSY .</param>
        /// <param name="sannee">Année PMSI : On sait que lorsque l'on remplit les tables, on le fait pour une année donnée.</param>
        /// <returns>Vrai si pas de problème sur les Finess, Faux au bout de la 1ére erreur rencontré ...</returns>
        public bool ExistFinessAnnee(string finessPmsi, string noFinessEta, Champ champ, string sannee)
        {
            // Same three-way match as ExistFiness plus an exact string match on Annee; false is
            // returned for an unhandled Champ.
            bool res = false;
            try
            {
                IEnumerable<CtrlFiness> selection = null;
                // Reads through the LstFinessReferentiel property, which returns the same list as
                // the field used by the other methods.
                switch (champ)
                {
                    case Champ.Acute:

                        // Annee is compared as text, so sannee "2023" matches only a stored
                        // "2023"; "23" or " 2023" would not.
                        selection = from ref_finess in LstFinessReferentiel
                                    where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.McoActivity == CtrlFConstantes.MCO_VALEUR
                                            && ref_finess.Annee == sannee
                                    select ref_finess;
                        break;
                    case Champ.Rehabilitation:

                        selection = from ref_finess in LstFinessReferentiel
                                    where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.RehabilitationCare == CtrlFConstantes.SSR_VALEUR
                                            && ref_finess.Annee == sannee
                                    select ref_finess;
                        break;
                    case Champ.HomeCare:

                        selection = from ref_finess in LstFinessReferentiel
                                    where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.HadCare == CtrlFConstantes.HAD_VALEUR
                                            && ref_finess.Annee == sannee
                                    select ref_finess;
                        break;
                    case Champ.Psychiatry:

                        selection = from ref_finess in LstFinessReferentiel
                                    where ref_finess.Finesspmsi == finessPmsi
                                            && ref_finess.NoFinessEta == noFinessEta
                                            && ref_finess.PsychiatryCare == CtrlFConstantes.PSY_VALEUR
                                            && ref_finess.Annee == sannee
                                    select ref_finess;
                        break;
                    case Champ.AcuteAce:
                        selection =
                                  from ref_finess in LstFinessReferentiel
                                  where ref_finess.Finesspmsi == finessPmsi
                                      && ref_finess.NoFinessEta == noFinessEta
                                      && ref_finess.McoAce == CtrlFConstantes.MCO_ACE_VALEUR
                                      && ref_finess.Annee == sannee
                                  select ref_finess;
                        break;
                    case Champ.mco_smur:
                        selection =
                                  from ref_finess in LstFinessReferentiel
                                  where ref_finess.Finesspmsi == finessPmsi
                                      && ref_finess.NoFinessEta == noFinessEta
                                      && ref_finess.Mco_Smur == CtrlFConstantes.MCO_SMUR_VALEUR
                                      && ref_finess.Annee == sannee
                                  select ref_finess;
                        break;
                    case Champ.Emergency:
                        selection =
                                  from ref_finess in LstFinessReferentiel
                                  where ref_finess.Finesspmsi == finessPmsi
                                      && ref_finess.NoFinessEta == noFinessEta
                                      && ref_finess.McoUrgency == CtrlFConstantes.MCO_URG_VALEUR
                                      && ref_finess.Annee == sannee
                                  select ref_finess;
                        break;

                }

                // Count() enumerates the whole filtered sequence; one or more matching rows yields
                // true.
                if ((selection != null) && (selection.Count() != 0))
                {
                    res = true;
                }

                // The return sits inside the try, so a failure while counting reaches the catch
                // and is rewrapped with the year-specific message.
                return res;

            }
            catch (Exception ex)
            {
                throw new Exception("Erreur dans la verification d'existance des finess dans le référentiel pour l\'année" + ex.Message + "\n");

            }

        }

        #region méthodes privées

        /// <summary>
        /// Charger le referentiels Finess.
        /// </summary>
        /// <param name="nomCheminRefFiness">Chemin, nom du référentiel finess.</param>
        private void ChargementReferentielFiness(string nomCheminRefFiness)
        {
            String line;
            
            // Both readers are declared outside the try so the finally block can close them
            // whichever step fails.
            StreamReader sr = null;
            StringReader reader = null;
            // Reassigned on every line, so each Add below stores a distinct object.
            CtrlFiness rowData = null;
            int nbFiness;
            string[] strFinessParEss;
            try
            {
                line = string.Empty;

                // lecture du fichier.
                RijndaelSimple Crypto = new RijndaelSimple();
                // The whole file is read at once with the system default encoding, because the
                // decryption call below works on the complete text rather than line by line.
                sr = new StreamReader(nomCheminRefFiness, System.Text.Encoding.Default);
                String content = sr.ReadToEnd();//Lit le fichier en entier
                // Closed as soon as the text is in memory; the finally block closes it again,
                // which has no further effect on a reader that is already closed.
                sr.Close();

                //Decrypt
                reader = new StringReader((string) Crypto.decrypterChaine("CLE_DECHIFFREMENT_REFERENTIEL", content));

                //Lit le fichier ligne par ligne
                while ((line = reader.ReadLine()) != null) 
                {
                    // A line without the delimiter stops the whole load with C_MSG_DELIMITEUR; no
                    // line is skipped, so one bad line rejects the file.
                    if (!ValiderDelimiteurLigne(line))
                    {
                        throw new Exception(CtrlFConstantes.C_MSG_DELIMITEUR);
                    }
                    // Empty fields are kept by Split, so "A;;B" gives three fields with an empty
                    // middle one, which the emptiness checks below can catch.
                    strFinessParEss = line.Split(';');
                    // Cleans every field in place, removing quotes, tabs and line breaks before
                    // the count and values are read; the rebuilt text is written back into line.
                    FormaterLigne(ref strFinessParEss, ref line);

                    // Mise en memoire des Finess dans la classes CtrlFiness
                    nbFiness = strFinessParEss.Count();
                    // The field count selects the layout: 11 fields have no ACE, SMUR or emergency
                    // columns; 13 and 14 insert ACE and SMUR after MCO (14 also adds a type); 15
                    // also inserts emergency after SMUR and ends with a type. For example
                    // "P;J;E;N;1;1;0;0;0;0;R;2;2021" has 13 fields, so column 4 goes to
                    // McoActivity, 5 to McoAce, 6 to Mco_Smur and 12 is checked as the year.
                    switch (nbFiness)
                    {
                        // In this layout columns 3 and 10 are not checked for emptiness; every
                        // other column from 0 to 9 must be non-empty.
                        case 11:
                            if (!ValiderNotNullColumn(strFinessParEss[0]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_FIN_PMSI_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[1]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_JUR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[2]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_ETA_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[4]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_MCO_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[5]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_SSR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[6]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_HAD_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[7]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_PSY_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[8]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_ID_RES_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[9]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NIVEAU_VIDE);
                            }

                            // The 11-argument constructor receives all fields in file order.
                            rowData = new CtrlFiness(strFinessParEss[0],
                                                     strFinessParEss[1], //Finess jur
                                                     strFinessParEss[2],
                                                     strFinessParEss[3],
                                                     strFinessParEss[4],
                                                     strFinessParEss[5],
                                                     strFinessParEss[6],
                                                     strFinessParEss[7],
                                                     strFinessParEss[8],
                                                     strFinessParEss[9],
                                                     strFinessParEss[10]
                                                    );
                            // This layout has no ACE, SMUR or emergency columns, so they are set
                            // to "0", the value that RechListFinessParCol and ExistFiness then
                            // compare against.
                            rowData.McoAce = "0";
                            rowData.Mco_Smur = "0";
                            rowData.McoUrgency = "0";
                            break;

                        // 13 and 14 fields share one layout; the 14th field, when present, holds
                        // the establishment type.
                        case 13:
                        case 14:
                            // Column 3 is the only one of the first 13 columns not checked for
                            // emptiness.
                            if (!ValiderNotNullColumn(strFinessParEss[0]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_FIN_PMSI_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[1]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_JUR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[2]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_ETA_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[4]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_MCO_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[5]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_MCO_ACE_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[6]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_SMUR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[7]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_SSR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[8]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_HAD_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[9]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_PSY_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[10]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_ID_RES_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[11]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NIVEAU_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[12]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_ANNEE_VIDE);
                            }

                            // This constructor takes only columns 0 to 3 and the result id, level
                            // and year columns (10, 11, 12); the activity flags are filled through
                            // properties below.
                            rowData = new CtrlFiness(strFinessParEss[0],
                                                     strFinessParEss[1], //Finess jur
                                                     strFinessParEss[2],
                                                     strFinessParEss[3],
                                                     strFinessParEss[10],
                                                     strFinessParEss[11],
                                                     strFinessParEss[12])
                                                     ;
                            // completer les attribu de la classe CtrlFinessEtab
                            rowData.McoActivity = strFinessParEss[4];
                            rowData.McoAce = strFinessParEss[5];
                            rowData.Mco_Smur = strFinessParEss[6];
                            // No emergency column exists before the 15-field layout, so it is
                            // fixed to "0".
                            rowData.McoUrgency = "0";
                            rowData.RehabilitationCare = strFinessParEss[7];
                            rowData.HadCare = strFinessParEss[8];
                            rowData.PsychiatryCare = strFinessParEss[9];
                            // TypeEtab comes from column 13 only when the line has 14 fields and
                            // that field is non-empty; otherwise it is an empty string, so a
                            // 13-field row always has an empty type.
                            rowData.TypeEtab = ((nbFiness == 14 && ValiderNotNullColumn(strFinessParEss[13])) ? strFinessParEss[13] : string.Empty);
                            break;

                        // Fifteen fields insert the emergency flag at column 7, which shifts SSR,
                        // HAD, PSY, result id, level and year one place to the right compared with
                        // the 13-field layout.
                        case 15:
                            if (!ValiderNotNullColumn(strFinessParEss[0]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_FIN_PMSI_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[1]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_JUR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[2]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NO_FIN_ETA_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[4]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_MCO_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[5]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_MCO_ACE_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[6]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_SMUR_VIDE);
                            }
                            // les urgences ne sont obligatoires qu'après 2022
                            if (!ValiderNotNullColumn(strFinessParEss[7]) && Convert.ToInt32(strFinessParEss[13]) > 2022)
                            {
                                // Reached when column 7 is empty and the year in column 13 is
                                // above 2022; thanks to the && short-circuit the year is converted
                                // only when column 7 is empty. For example, year 2023 with no
                                // emergency value fails the load, while 2022 loads with an empty
                                // McoUrgency.
                                throw new Exception(CtrlFConstantes.C_MSG_URG_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[8]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_SSR_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[9]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_HAD_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[10]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_PSY_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[11]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_ID_RES_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[12]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_NIVEAU_VIDE);
                            }
                            if (!ValiderNotNullColumn(strFinessParEss[13]))
                            {
                                throw new Exception(CtrlFConstantes.C_MSG_ANNEE_VIDE);
                            }

                            // The year column 13 has already been checked as non-empty here, while
                            // column 14 may be empty.
                            rowData = new CtrlFiness(strFinessParEss[0],
                                                     strFinessParEss[1], //Finess jur
                                                     strFinessParEss[2],
                                                     strFinessParEss[3],
                                                     strFinessParEss[11],
                                                     strFinessParEss[12],
                                                     strFinessParEss[13]);
                            rowData.McoActivity = strFinessParEss[4];
                            rowData.McoAce = strFinessParEss[5];
                            rowData.Mco_Smur = strFinessParEss[6];
                            rowData.McoUrgency = strFinessParEss[7];
                            rowData.RehabilitationCare = strFinessParEss[8];
                            rowData.HadCare = strFinessParEss[9];
                            rowData.PsychiatryCare = strFinessParEss[10];
                            // Column 14 gives the type when non-empty, otherwise an empty string.
                            rowData.TypeEtab = (ValiderNotNullColumn(strFinessParEss[14]) ? strFinessParEss[14] : string.Empty);
                            break;

                        default:
                            // Any other column count matches no layout and fails the load.
                            throw new Exception(CtrlFConstantes.C_MSG_DELIMITEUR);
                    }

                    // The list is created lazily on the first parsed row, so it stays null if the
                    // decrypted text has no lines.
                    if (_LstFinessReferentiel == null) // test sur l'initialisation de la liste.
                    {
                        _LstFinessReferentiel = new List<CtrlFiness>();
                    }
                    // Rows are appended in file order with no duplicate check, so repeated lines
                    // produce repeated entries.
                    _LstFinessReferentiel.Add(rowData);
                }
            }
            catch (Exception ex)
            {
                // Any error, including the C_MSG_* validation messages thrown above, reaches the
                // caller with this prefix; messages already prefixed by the helper methods end up
                // carrying both prefixes.
                throw new Exception("Erreur dans le chargement du référentiel des finess : " + ex.Message + "\n");
            }
            finally
            {
                // Runs whether loading succeeds or not, releasing the file handle if reading
                // failed before the explicit Close above.
                if (sr != null)
                    sr.Close();
                if (reader != null)
                    reader.Close();
            }
        } // end fct ChargementReferentielFiness

        /// <summary>
        /// Methode permettant de nettoyer les colonnes de l'enregistrement Ligne et de reconstruire la ligne.
        /// </summary>
        /// <param name="Ligne">Tableau de chaine de caractère dont chaque colonne est nettoyée.</param>
        /// <param name="ligneReconstruite">Ligne reconstruite avec le délimiteur.</param>
        private void FormaterLigne(ref string[] Ligne, ref string ligneReconstruite)
        {
                
             try
             {
                 // Changes are made to the array elements, so the caller's strFinessParEss already
                 // holds the cleaned fields when this method returns.
                 for (int j = 0; j < Ligne.Length; j++)
                 {
                     // verifier si le champ contient " alors on l'enleve
                     int pos = Ligne[j].IndexOf('\"');
                     // Removes every double quote one at a time, searching again after each
                     // removal because the positions shift; the field "\"12\"" becomes "12".
                     while (pos >= 0)
                     {
                         Ligne[j] = Ligne[j].Remove(pos, 1);
                         pos = Ligne[j].IndexOf('\"');
                     }

                     // Same loop for tab characters; spaces are left untouched, so padded values
                     // keep their spaces.
                     pos = Ligne[j].IndexOf('\t');
                     while (pos >= 0)
                     {
                         Ligne[j] = Ligne[j].Remove(pos, 1);
                         pos = Ligne[j].IndexOf('\t');
                     }

                     //verifier s'il ya un saut de ligne alors on l'enleve
                     pos = Ligne[j].IndexOf(CtrlFConstantes.SAUT_DE_LIGNE);
                     // Same removal loop for the SAUT_DE_LIGNE constant, so a field holding a line
                     // break is joined back into one value.
                     while (pos >= 0)
                     {
                         Ligne[j] = Ligne[j].Remove(pos, 1);
                         pos = Ligne[j].IndexOf(CtrlFConstantes.SAUT_DE_LIGNE);
                     }
                 }
                 // Starts from null; in C# concatenating null with a string gives that string, so
                 // nothing precedes the first field.
                 ligneReconstruite = null;

                 // Appends each cleaned field followed by CAR_DELIMITEUR, leaving one delimiter
                 // too many at the end.
                 foreach (var str in Ligne)
                 {
                     //ajout du caractére convient pour construire le RSS au final
                     ligneReconstruite += str + CtrlFConstantes.CAR_DELIMITEUR;
                 }
                 // Drops the last character, the trailing delimiter; for fields A and B with a
                 // one-character delimiter ";" the loop builds "A;B;" and this step leaves "A;B".
                 ligneReconstruite = ligneReconstruite.Remove(ligneReconstruite.Length - 1, 1);
            }
            catch (Exception ex)
            {
                // Wraps any failure with the loading prefix; ChargementReferentielFiness wraps it
                // once more.
                throw new Exception("Erreur chargement Referentiel : " + ex.Message + "\n");
            }
        }

        /// <summary>
        /// Valider la colonne courante si celle ci comporte une valeur significative
        /// valeur différente du code Vide ou Null.
        /// </summary>
        /// <param name="columnValue">Valeur de la colonne courante.</param>
        /// <returns>True si la valeur a été validé.</returns>
        private bool ValiderNotNullColumn(string columnValue)
        {
            // True unless the value is null or empty; a field made only of spaces counts as
            // filled, since FormaterLigne does not trim spaces.
            bool res = true;
            try
            {
                if (String.IsNullOrEmpty(columnValue))
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Erreur chargement Referentiel : " + ex.Message + "\n");
            }
            return res;


        } // end validerNotNullColumn

        /// <summary>
        /// Valider que la ligne du référentiel comporte au moins un délimiteur.
        /// </summary>
        /// <param name="pLigne">Ligne lue dans le référentiel finess</param>
        /// <returns>Vrai sur succes sinon Faux</returns>
        private bool ValiderDelimiteurLigne(string pLigne)
        {
            // True as soon as CAR_DELIMITEUR occurs anywhere in the line; an empty line therefore
            // fails and stops the whole load.
            bool res = true;
            try
            {
                if (pLigne.IndexOf(CtrlFConstantes.CAR_DELIMITEUR) < 0)
                {
                    res = false;
                }
            }
            catch (Exception ex)
            {
                // Only the message of the original error is kept in the rethrown exception.
                throw new Exception("Erreur chargement Referentiel : " + ex.Message + "\n");
            }
            return res;


        } // end validerDelimiteurLigne
        #endregion // méthodes privées

    }
}
