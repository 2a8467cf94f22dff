/*
 * Loads, edits and saves the client's connection and proxy settings as one "name=value" line per
 * property in a single file. Each constructor fills the properties from that file through
 * LoadFromFile, and SaveToFile writes all nine back in the form LoadFromFile reads.
 * ChargerAvecProxySystem replaces the proxy fields with the system's choice in memory only, so
 * SaveToFile must follow for the change to last.
 */
using System;
using System.IO;
using System.Net;

namespace Gallanex
{
    /// <summary>
    /// Connection (proxy) settings of the client, kept as "name=value" lines in a file of the settings
    /// folder. Both constructors read the file; a missing file means a direct connection, no proxy.
    /// </summary>
    public class EPOPClientConfiguration
    {
        private const string NomFichier = "EPOPClient.config";
        /// <summary>
        /// The folder holding the settings file, fixed by the constructor and combined with
        /// NomFichier by Chemin.
        /// </summary>
        private readonly string dossier;

        public bool DirectConnect { get; set; } = true;
        public string EpopServerIP { get; set; } = "";
        public int EpopServerPort { get; set; }
        public bool UseProxy { get; set; }
        public string ProxyHost { get; set; } = "";
        public int ProxyPort { get; set; }
        public bool UseProxyAutentification { get; set; }
        public string ProxyUser { get; set; } = "";
        public string ProxyPassword { get; set; } = "";

        /// <summary>
        /// The folder Tools.GetDruidesProxy reads, so the dialog and the updater share one file.
        /// </summary>
        public EPOPClientConfiguration()
            : this(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SAE-INFO Editions SA\SousSystemeEPOP")
        {
        }

        public EPOPClientConfiguration(string dossier)
        {
            this.dossier = dossier;
            LoadFromFile();
        }

        private string Chemin
        {
            get { return Path.Combine(dossier, NomFichier); }
        }

        public void LoadFromFile()
        {
            // With no file, the properties keep their initial values.
            if (!File.Exists(Chemin))
                return;
            foreach (string ligne in File.ReadAllLines(Chemin))
            {
                // The split is at the first '=', so a value may itself contain '='; a line with no
                // '=' is skipped.
                int i = ligne.IndexOf('=');
                if (i < 0)
                    continue;
                string valeur = ligne.Substring(i + 1);
                // An unknown name is ignored, and a name that appears twice keeps its last value.
                // A bad boolean or number makes bool.Parse or int.Parse throw, which also makes
                // the constructor throw.
                switch (ligne.Substring(0, i))
                {
                    case "DirectConnect": DirectConnect = bool.Parse(valeur); break;
                    case "EpopServerIP": EpopServerIP = valeur; break;
                    case "EpopServerPort": EpopServerPort = int.Parse(valeur); break;
                    case "UseProxy": UseProxy = bool.Parse(valeur); break;
                    case "ProxyHost": ProxyHost = valeur; break;
                    case "ProxyPort": ProxyPort = int.Parse(valeur); break;
                    case "UseProxyAutentification": UseProxyAutentification = bool.Parse(valeur); break;
                    case "ProxyUser": ProxyUser = valeur; break;
                    case "ProxyPassword": ProxyPassword = valeur; break;
                }
            }
        }

        public void SaveToFile()
        {
            // Creates the folder on the first save; an existing folder is left as it is.
            Directory.CreateDirectory(dossier);
            // Booleans are written as "True" or "False", which bool.Parse reads back.
            File.WriteAllLines(Chemin, new[]
            {
                "DirectConnect=" + DirectConnect,
                "EpopServerIP=" + EpopServerIP,
                "EpopServerPort=" + EpopServerPort,
                "UseProxy=" + UseProxy,
                "ProxyHost=" + ProxyHost,
                "ProxyPort=" + ProxyPort,
                "UseProxyAutentification=" + UseProxyAutentification,
                "ProxyUser=" + ProxyUser,
                "ProxyPassword=" + ProxyPassword,
            });
        }

        /// <summary>
        /// Takes the proxy the system uses for the service's address; none means a direct connection.
        /// </summary>
        public void ChargerAvecProxySystem()
        {
            Uri service = new Uri(ConnexionInfos.Url);
            // GetProxy returns the service's own address when the system sends it directly, hence
            // the comparison on the next line. For example, a system proxy on port 8080 gives
            // UseProxy true, its host and ProxyPort 8080.
            Uri proxy = WebRequest.GetSystemWebProxy().GetProxy(service);
            UseProxy = proxy != service;
            ProxyHost = UseProxy ? proxy.Host : "";
            ProxyPort = UseProxy ? proxy.Port : 0;
            // The system proxy gives no credentials, so authentication is switched off and the
            // stored user and password are cleared.
            UseProxyAutentification = false;
            ProxyUser = "";
            ProxyPassword = "";
        }
    }
}
