/*
 * Holds process-wide static state: the working year, product name and version strings, and paths
 * built from the executable's folder and the user's roaming application-data folder.
 * CheminApplication is set when the type first loads. The name, version and title fields stay null
 * until InitialiserApplication runs, so it must be called before they are read.
 */
using System.Reflection;
using System.IO;
using Gallanex.COMMON;
using Quatevia.Outils.ParamRep.Common.COMMON;
using Quatevia.Outils.ParamRep.Client.Common;

namespace Gallanex.SERVICE
{
	public static class Etat
	{
		#region Variables
		
		public static string          Annee                 ;

		public static bool            ModifEnCours          ;
		/// <summary>
		/// Static initializers run in textual order, so this field must stay above
		/// CheminApplication, which reads it; if the two were swapped, the type initializer would
		/// fail.
		/// </summary>
		private static FileInfo       fiAssemblyLocation    = new FileInfo(System.Windows.Forms.Application.ExecutablePath);
		public  static string         CheminApplication     = fiAssemblyLocation.DirectoryName + "\\";
        public  static string         VersionProduit        ;
        public  static string         VersionCourteProduit  ;
        public  static string         NomProduit            ;
        public  static string         TitreProduit          ;
        public  static System.DateTime DateVersion          ;
        public  static System.Drawing.Icon IconeApplication ;
     
		#endregion // Variables

        #region Propriétés

        public static string RepTravailDefaut
        {
        	get
        	{
        		return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\sae-info\";
        	} // Get
        }
        public static string NomBDD
        {
            get
            {
                return RepTravailDefaut.TrimEnd('\\') + @"\Gallanex_P2PMSI.db";
            } // Get
        }

        #endregion // Propriétés

        #region Méthodes publiques
        
        public static void InitialiserApplication(int anneeEnCours)
		{
            // la version de l'application
			Annee = anneeEnCours.ToString();
			NomProduit = "Gallanex";
			VersionProduit = Assembly.GetEntryAssembly().GetName().Version.ToString();
            VersionCourteProduit = VersionProduit.Substring(0, VersionProduit.LastIndexOf("."));
            TitreProduit = NomProduit+ " - " + VersionProduit;
		}

        #endregion // Méthodes publiques

    }
}
