/*
 * Asks e-PMSI for the archive signature of an establishment and period, then searches a backup
 * folder for the matching validated archive and returns its path. ChargerInfoPMSI turns the string
 * parameters into a ParamInfoPMSI and builds a GetInfoPMSI from it. RecupereFichierValiderEPmsi
 * uses that signature to configure an Archive search. Search errors are translated into
 * user-facing French messages. All failures leave as GallanexInfoException or GallanexException
 * titled with ERREUR_VALID_FROM_EPMSI.
 */
using System;
using System.Runtime.CompilerServices;
using Quatevia.ePMSI.ePmsiInfo;
using Gallanex.COMMON;
using Gallanex.DAO;
using Gallanex.DOMAINE;
using Gallanex.IDAO;
using Gallanex.IDOMAINE;
using Gallanex.Properties;

namespace Gallanex.SERVICE
{
    public class ImporterSrv
    {
        public string RepTrav { get; set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetInfoPMSI ChargerInfoPMSI(string finess, string annee, string periode, string statut, EnumParamEpmsi.ChampPMSI champ )
        {
            ParamInfoPMSI oInfoPmsi = new ParamInfoPMSI();
            // Convert.ToInt32 throws if annee or periode is not numeric, for example "2023a". A
            // null string converts to 0.
            oInfoPmsi.Annee = Convert.ToInt32(annee);
            oInfoPmsi.Finess = finess;
            oInfoPmsi.Periode = Convert.ToInt32(periode);
            oInfoPmsi.ChampDuPMSI = champ;

            // The status comparison ignores case, so "prive" and "Prive" both match. A status
            // other than PRIVE or ETR leaves StatutEtablissement at its default. A null statut
            // throws at ToUpper.
            if (statut.ToUpper() == "PRIVE")
                oInfoPmsi.StatutEtablissement = EnumParamEpmsi.StatutEtab.EnumPrive;

            if (statut.ToUpper() == "ETR")
                oInfoPmsi.StatutEtablissement = EnumParamEpmsi.StatutEtab.EnumSSR;

            return new GetInfoPMSI(oInfoPmsi);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string RecupereFichierValiderEPmsi(string finess, string annee, string periode, string statut, string dossiersauvegarde, EnumParamEpmsi.ChampPMSI champ)
        {
            Archive oArchive = null;
            string file = null;

            try
            {
                // The signature read below is derived from this GetInfoPMSI object.
                GetInfoPMSI oInfoPmsi = ChargerInfoPMSI(finess, annee, periode, statut, champ);

                string errLib = "Finess = " + finess + Environment.NewLine +
                           "Periode = " + periode + Environment.NewLine +
                           "Statut = " + statut + Environment.NewLine;

                string archiveLib = finess + Environment.NewLine + annee + Environment.NewLine + periode;

                // An empty signature stops the search before any archive is opened. The outer
                // GallanexInfoException handler then adds the window title if it is missing.
                if (string.IsNullOrEmpty(oInfoPmsi.SignatureArchive))
                    throw new GallanexInfoException("Impossible de charger des information PMSI" + Environment.NewLine + errLib);

                oArchive = new Archive();
                oArchive.ExtensionsFiltrees = new string[] {  "ZIP", "EXE", "ZIP2", "ZIPS" };
                oArchive.DossierSauvegarde = dossiersauvegarde;
                // The temporary folder sits under the default working directory, with any trailing
                // backslash removed first. For example, "C:\trav\" becomes "C:\trav\golem".
                oArchive.RepertoireTmp = Etat.RepTravailDefaut.TrimEnd('\\') + "\\golem";

                try
                {
                    file = oArchive.SearchBackUpFile(finess, annee, periode, oInfoPmsi.SignatureArchive);
                }
                catch (EPmsiInfoException epex)
                {
                    string message = epex.Message;

                    // Each known e-PMSI error code is replaced by a message aimed at the user.
                    // ArchiveIntrouvable repeats the finess, year and period in the message, one
                    // per line. ArchiveInvalide and SignatureInvalide share one message, and any
                    // other code keeps the original text.
                    switch (epex.CodeErreur)
                    {
                        case EPmsiInfoException.CodErreur.DossierSauvegardeInexistant:
                            message = "Le dossier de sauvegarde des archives est introuvable ou inaccessible.";
                            break;
                        case EPmsiInfoException.CodErreur.ArchiveIntrouvable:
                            message = "Aucune archive correspondant à " + archiveLib + " n'a été trouvée dans le dossier de sauvegarde. Vérifiez la présence de l'archive " + archiveLib + " avant de relancer l'import.";
                            break;
                        case EPmsiInfoException.CodErreur.ArchiveInvalide:
                        case EPmsiInfoException.CodErreur.SignatureInvalide:
                            message = "L'archive trouvée dans le dossier de sauvegarde ne correspond pas à l'archive validée sur e-PMSI.";
                            break;
                        default:
                            message = epex.Message;
                            break;
                    }

                    throw new GallanexException(message, Gallanex.Properties.Resources.ERREUR_VALID_FROM_EPMSI);
                }
                catch (Exception exRecherche)
                {
                    // Any other search failure is wrapped the same way, keeping only its message.
                    throw new GallanexException(exRecherche.Message, Gallanex.Properties.Resources.ERREUR_VALID_FROM_EPMSI);
                }

                // A search that returns null or an empty path without throwing is still treated as
                // a missing archive.
                if (string.IsNullOrEmpty(file))
                    throw new Exception(Gallanex.Properties.Resources.ARCHIVE_INTROUVABLE);

                return file;
            }
            catch (GallanexInfoException aiex)
            {
                // A title that is already set is kept. Only an empty title is filled in.
                if(string.IsNullOrEmpty(aiex.TitreFenetre))
                    aiex.TitreFenetre = Gallanex.Properties.Resources.ERREUR_VALID_FROM_EPMSI;

                throw aiex;
            }
            catch (Exception ex)
            {
                throw new GallanexException(ex, Gallanex.Properties.Resources.ERREUR_VALID_FROM_EPMSI);
            }
        }
    }
}
