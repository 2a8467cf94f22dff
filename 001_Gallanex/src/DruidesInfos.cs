/*
 * Holds application-wide settings as static members that any code in the process reads and writes
 * directly, so every value is shared, with no instance state, checks or initialization. Until
 * assigned, strings are null, flags false and counts zero.
 */
using System.Windows.Forms;
using System.Data.SQLite;
using Quatevia.Outils.ZipLib;

namespace Gallanex
{
    public class DruidesInfos
    {
        public static string FinessPmsi { get; set; }
        public static string Annee { get; set; }
        public static string Periode { get; set; }
        public static string PeriodeForM0 { get; set; }
        public static string AnneePeriode { get; set; }
        public static string PeriodeLibelle { get; set; }
        public static string BaseUrl { get; set; }
        public static bool ModeHorsLigne { get; set; }
        /// <summary>
        /// Both counts start at zero; nothing here copies the default into the current value.
        /// </summary>
        public static int NbErrAgregMaxDefaut { get; set; }
        public static int NbErrAgregMax { get; set; }
        public static string UrlTelechargementVersion { get; set; }
        /// <summary>
        /// Each directory has a default, a current value and a per-Finess variant, all independent
        /// and null until set.
        /// </summary>
        public static string RepTravailDefault { get; set; }
        public static string RepTravail { get; set; }
        public static string RepTravailFiness { get; set; }
        public static string RepSauvegardeDefaut { get; set; }
        public static string RepSauvegarde { get; set; }
        public static string RepSauvegardeFiness { get; set; }
        public static string RepLogDefaut { get; set; }
        public static string RepLog { get; set; }
        public static string RepLogFiness { get; set; }
        public static string RepTelechargeDefaut { get; set; }
        public static string RepTelecharge { get; set; }
        public static bool DemandTelecharge { get; set; }
        public static string RepBddDefaut { get; set; }
        public static string RepBdd { get; set; }
        public static string RepBddUser { get; set; }
        /// <summary>
        /// A public field rather than a property, starting false and shared by all callers.
        /// </summary>
        public static bool TokenControleEnCours;
     }
}
