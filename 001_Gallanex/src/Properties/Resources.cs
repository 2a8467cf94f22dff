using System.Drawing;
using System.Globalization;
using System.Resources;

namespace Gallanex.Properties
{
    /// <summary>
    /// Resources of the client, read from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Gallanex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The "show password" eye picture (a blank placeholder).
        /// </summary>
        internal static Bitmap ShowPwd
        {
            get { return (Bitmap)ResourceManager.GetObject("ShowPwd", Culture); }
        }

        /// <summary>
        /// Title of the windows that report an e-PMSI archive error.
        /// </summary>
        internal static string ERREUR_VALID_FROM_EPMSI
        {
            get { return ResourceManager.GetString("ERREUR_VALID_FROM_EPMSI", Culture); }
        }

        /// <summary>
        /// Message when no validated archive is found.
        /// </summary>
        internal static string ARCHIVE_INTROUVABLE
        {
            get { return ResourceManager.GetString("ARCHIVE_INTROUVABLE", Culture); }
        }
    }
}
