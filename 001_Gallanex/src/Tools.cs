/*
 * Reads a list of correspondances from a web service as JSON and answers lookups on it, checks a
 * user's login against the configured service, and works out which proxy to use. Every lookup
 * reads CorrespondanceCompletes, which calls the service anew, so each lookup costs a blocking
 * network round trip and sees the latest list. CheckConnection and GetDruidesProxy make the same
 * proxy choice: explicit settings from EPOPClientConfiguration when it enables a proxy, otherwise
 * the system proxy for a fixed test address, or a direct connection when none applies.
 * CheckConnection reports its outcome as log text, not as a flag.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using System.IO;
using System.Net.Security;

namespace Gallanex
{
    public class Tools
    {
        #region ENUM
        
        public enum ListeCorrespondances
        {
            mco_psi_04,
        }

        #endregion //ENUM

        #region PROPRIETES
                /// <summary>
                /// No caching: each read runs GetCorrespondanceCompletes, so a caller looping over
                /// it repeats the web request every time.
                /// </summary>
                public static Hashtable CorrespondanceCompletes
        {
            get
            {
                return GetCorrespondanceCompletes();
            }
        }

        /// <summary>
        /// Address of the correspondances list: app.config's CorrespondancesUrl, else the service's.
        /// </summary>
        public static string CorrespondancesUrl { get; set; } =
            System.Configuration.ConfigurationManager.AppSettings["CorrespondancesUrl"] ?? "http://alicev2.serv-ed2.dravirio.eu/api/correspondances/true";

        /// <summary>
        /// Address of the update appcast, from app.config.
        /// </summary>
        public static string DruidesUpdateURL
        {
            // AppSettings yields null when the key is absent.
            get { return System.Configuration.ConfigurationManager.AppSettings["DruidesUpdateURL"]; }
        }

        /// <summary>
        /// Host of the service in use (caption of the status check box).
        /// </summary>
        public static string DruidesHost
        {
            // Throws if ConnexionInfos.Url is not an absolute URI; scheme, port and path are
            // dropped, so only the host name is shown.
            get { return new Uri(ConnexionInfos.Url).Host; }
        }

        #endregion // PROPRIETES

        #region Methodes public
        
        /// <summary>
        /// Every call issues a new blocking request with no timeout, since Timeout is -1, and
        /// builds a fresh table; nothing here caches the result. Entries are keyed by Nom, year
        /// and period, so one Nom may come back for several years or periods.
        /// </summary>
        public static Hashtable GetCorrespondanceCompletes()
        {
            //... chemin, creation de l'objet request - lancement du service web
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(CorrespondancesUrl);
            req.Timeout = System.Threading.Timeout.Infinite;

            // déserialisation du contenu de la webrequest
            Correspondances corresp;
            // The body is read to the end inside the using, before the response is disposed.
            using (WebResponse reponse = req.GetResponse())
                corresp = JsonConvert.DeserializeObject<Correspondances>(new StreamReader(reponse.GetResponseStream()).ReadToEnd());

            // création de la table de hashage
            Hashtable result = new Hashtable();
            // Hashtable.Add throws on a repeated key, so two entries with the same Nom, year and
            // period make the whole call fail; e.g. Nom X, year 2020, period 3 gives key X|2020|3.
            foreach (Correspondance _c in corresp.correspondances)
                result.Add(_c.Nom + "|" + _c.Annee + "|" + _c.Periode, _c);

            return result;
        }

        /// <summary>
        /// Linear scan over the table. Hashtable order is unspecified, so when one Nom exists for
        /// several years or periods, any of them may be returned. Returns null when no Nom matches.
        /// </summary>
        public static Correspondance GetCorrespondanceByNom(string Nom)
        {
            foreach (DictionaryEntry _c in CorrespondanceCompletes)
            {
                if (((Correspondance)_c.Value).Nom == Nom)
                    return (Correspondance)_c.Value;
            }
            return null;
        }

        /// <summary>
        /// Falls back to the given name itself, so callers always get text to display, even for an
        /// unknown Nom.
        /// </summary>
        public static string GetLibelleCorrespondanceByNom(string Nom)
        {
            foreach (DictionaryEntry _c in CorrespondanceCompletes)
            {
                if (((Correspondance)_c.Value).Nom == Nom)
                    return (((Correspondance)_c.Value).Libelle);
            }
            return Nom;
        }

        /// <summary>
        /// Year and period are compared as text after ToString, so the caller's strings must match
        /// that form exactly, with no padding or spaces.
        /// </summary>
        public static Correspondance GetCorrespondanceByNomAnneePeriode(string Nom, string annee, string periode)
        {
            foreach (DictionaryEntry _c in CorrespondanceCompletes)
            {
                if (((Correspondance)_c.Value).Nom == Nom)
                {
                    if (((Correspondance)_c.Value).Annee.ToString() == annee)
                    {
                        if (((Correspondance)_c.Value).Periode.ToString() == periode)
                            return (Correspondance)_c.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Exact, case-sensitive match on Code; returns the first hit in the table's unspecified
        /// order, or null if none.
        /// </summary>
        public static Correspondance GetCorrespondanceByCode(string Code)
        {
            foreach (DictionaryEntry _c in CorrespondanceCompletes)
            {
                if (((Correspondance)_c.Value).Code == Code)
                    return (Correspondance)_c.Value;
            }
            return null;
        }

        public static string CheckConnection(string id, string mdp)
        {
            // Created by one of the branches below and disposed in the finally block whatever the
            // outcome.
            HttpClient httpClient = null;
            var logMessage      = new StringBuilder();
            try
            {
                logMessage.AppendLine("Lecture du fichier de configuration");
                // Built with the parameterless constructor; GetDruidesProxy passes an explicit
                // folder under the roaming application data instead.
                EPOPClientConfiguration laconfiguration = new EPOPClientConfiguration();

                if (laconfiguration.UseProxy)
                {
                    logMessage.AppendLine("Utilisation de la configuration Epop");  
                    logMessage.AppendLine("Paramètres de configuration Epop:");
                    // Only host, port and the authentication flag are logged; the proxy user and
                    // password are not written to the log.
                    logMessage.AppendLine(String.Format("|ProxyHost:{0}|ProxyPort:{1}|UseProxyAutentification:{2}|", laconfiguration.ProxyHost, laconfiguration.ProxyPort, laconfiguration.UseProxyAutentification));
          
                    UriBuilder proxyUri = new UriBuilder(laconfiguration.ProxyHost);
                    proxyUri.Port = laconfiguration.ProxyPort;

                    if (laconfiguration.UseProxyAutentification)
                    {
                        NetworkCredential proxyNC = new NetworkCredential(laconfiguration.ProxyUser, laconfiguration.ProxyPassword);
                        // The true argument turns on BypassProxyOnLocal, so local addresses skip
                        // the proxy, and the credentials are sent to the proxy, not to the
                        // service.
                        httpClient = new HttpClient(
                            new HttpClientHandler()
                            {
                                UseProxy = true,
                                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                                Proxy = new WebProxy(proxyUri.Uri, true, null, proxyNC)
                            }
                        );
                    }
                    
                    else
                        httpClient = new HttpClient(
                            new HttpClientHandler()
                            {
                                UseProxy = true,
                                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                                Proxy = new WebProxy(proxyUri.Uri)
                            }
                        );
                }
                else
                {
                    logMessage.AppendLine("Utilisation de la configuration système");
                    logMessage.AppendLine("Utilisation de la configuration Système");
                    
                    // GetProxy returns the destination itself when no proxy applies to it, hence
                    // the equality test against the same Uri. The test address is fixed and
                    // independent of ConnexionInfos.Url.
                    var proxyTestUri = new Uri("http://alicev2.serv-ed2.dravirio.eu/api");
                    var proxyDefault = WebRequest.GetSystemWebProxy().GetProxy(proxyTestUri);
                    if (proxyDefault == proxyTestUri)
                    {
                        logMessage.AppendLine("Pas de configuration proxy trouvée");
                        httpClient = new HttpClient();
                    }
                    else
                    {
                        logMessage.AppendLine("Utilisation de la configuration Proxy du système:" + Newtonsoft.Json.JsonConvert.SerializeObject(proxyDefault));
                        // The default credentials of the logged-on Windows user are offered to the
                        // system proxy.
                        httpClient = new HttpClient(
                           new HttpClientHandler()
                           {
                               UseProxy = true,
                               AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                               Proxy = new WebProxy(proxyDefault)
                               {
                                   UseDefaultCredentials = true
                               }
                           }
                        );
                    }
                }

                logMessage.AppendLine("");
                logMessage.AppendLine("Envoi des données d'authentification");
                try
                {               
                    // The form is sent URL-encoded with the fixed application name and the given
                    // user name and password.
                    var formContent = new FormUrlEncodedContent(new Dictionary<string, string>()
                                                                {
                                                                    { "application", "GALLANEX"},
                                                                    { "username", id },
                                                                    { "password", mdp }
                                                                });
                 
                    // Both are static process-wide settings: TLS 1.2 only, and the certificate
                    // callback below, stay in force for requests made elsewhere after this call.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.ServerCertificateValidationCallback = ValidateCertificate;
                    
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/vnd.gallanex.v1"));

                    httpClient.Timeout = new TimeSpan(0, 0, 50);
                    // The relative path in the request below is resolved against this base. Its
                    // leading slash replaces any path in ConnexionInfos.Url, so a base ending in
                    // /app still posts to /api/auth/login at the host root.
                    httpClient.BaseAddress = new Uri(ConnexionInfos.Url);
                    
                    using (var request = new HttpRequestMessage(HttpMethod.Post, "/api/auth/login"))
                    {
                        request.Version = System.Net.HttpVersion.Version11;
                        request.Content = formContent;

                        // .Result blocks until the reply arrives; a failure surfaces as an
                        // AggregateException, and its message is what the catch below logs.
                        using (var response = httpClient.SendAsync(request, System.Threading.CancellationToken.None).Result)
                        {
                             // A non-success status throws, which the catch below turns into log
                             // text; the method still returns normally.
                             response.EnsureSuccessStatusCode();
                            var lines = response.Content.ReadAsStringAsync().Result.Split('\n');
                            if (lines.Count() > 0)
                            {
                                // Only the exact first line counts: a body "1\r\nWelcome" gives
                                // "1\r" and falls to the default case. A lone "1" with no second
                                // line makes lines[1] throw, which is logged as an unknown error
                                // after the success line.
                                switch (lines[0])
                                {
                                    case "1":
                                        logMessage.AppendLine("Authentification reussie");
                                        logMessage.AppendLine("Message:" + lines[1]);
                                        break;
                                    case "0":
                                        logMessage.AppendLine("Authentification refusée");
                                        break;
                                    default:
                                        logMessage.AppendLine("Erreur Inconnue, contacter l'assistance");
                                        logMessage.AppendLine("Message:" + lines[0]);
                                        throw new Exception("Erreur de connexion, contacter l'assistance");
                                }
                            }
                            else
                            {
                                throw new Exception("Erreur de connexion, contacter l'assistance");
                            }
                        }
                    } 
                }
                catch(Exception x)
                {
                    // Every failure of the request phase ends up in the log, and the method
                    // returns that log instead of throwing.
                    logMessage.AppendLine("Erreur Inconnue, contacter l'assistance");
                    logMessage.AppendLine("Message:" + x.Message);
                }
                return logMessage.ToString();
                
                
            }
            catch(Exception xgen)
            {
                // Reached only for failures while reading the configuration or building the
                // client; the whole log plus the stack trace becomes the message of a plain
                // Exception.
                logMessage.AppendLine(xgen.Message);
                logMessage.AppendLine(xgen.StackTrace);
                throw new Exception(logMessage.ToString());
            }
            finally
            {
                if (httpClient != null)
                    httpClient.Dispose();
            }
        }
        
        #endregion //Methodes public

        #region Methodes privées

        /// <summary>
        /// Any policy error, such as a host-name mismatch alone or an untrusted chain, returns
        /// false and aborts the TLS handshake.
        /// </summary>
        private static bool ValidateCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslpolicyerrors)
        {
            // On continue si le certificat est valide (chemin Ok et validité Ok)
            return sslpolicyerrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Permet de récupérer les informations proxy à injecter dans Gallanex en fonction du DLL.config du MonitoringEPOP
        /// </summary>
        /// <returns></returns>
        public static (WebProxy, bool) GetDruidesProxy()
        {
            // Tuple de info return
            bool found = false;
            // Returns (null, false) when no proxy applies, meaning a direct connection; found is
            // true whenever a proxy object is returned.
            WebProxy proxy = null;

            try
            {
                EPOPClientConfiguration config = new EPOPClientConfiguration(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\SAE-INFO Editions SA\SousSystemeEPOP");
                // on récupère les "Proxy"
                if (config.UseProxy)
                {
                    found         = true;
                    // UriBuilder treats a host given without a scheme as http, and the port is
                    // then replaced by ProxyPort.
                    UriBuilder proxyUri = new UriBuilder(config.ProxyHost);
                    proxyUri.Port       = config.ProxyPort;

                    if (config.UseProxyAutentification)
                    {
                        NetworkCredential proxyNc   = new NetworkCredential(config.ProxyUser, config.ProxyPassword);
                        // BypassProxyOnLocal is on here too, as in CheckConnection.
                        proxy                       = new WebProxy(proxyUri.Uri, true, null, proxyNc);
                    }
                    else
                        proxy = new WebProxy(proxyUri.Uri);
                }

                else
                {
                    var proxyTestUri = new Uri("http://alicev2.serv-ed2.dravirio.eu/api");
                    var proxyDefault = WebRequest.GetSystemWebProxy().GetProxy(proxyTestUri);
                    if (proxyDefault == proxyTestUri)
                    {
                        found = false;
                        proxy = null;
                    }
                    else
                    {
                        found = true;
                        // Same fixed test address and equality check as in CheckConnection.
                        proxy = new WebProxy(proxyDefault) { UseDefaultCredentials = true };
                    }
                    
                }

                return (proxy, found);
            }
            catch (Exception x)
            {
                // The original exception type is lost; only its message and stack trace survive,
                // as text.
                throw new Exception(x.Message + "\n" + x.StackTrace);
            }
        }

        #endregion //Methodes privees
    }
}
