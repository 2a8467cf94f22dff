// Stand-in for AutoUpdaterDotNET.AutoUpdater (the package is not served). Start(url) reads the appcast
// at that address (<item><version/><url/><changelog/><mandatory/></item>) in the background and tells
// the user when it lists a newer version than the running program's. It downloads and installs nothing;
// an appcast that cannot be read is ignored, as the updater does when it reports no errors.
using System;
using System.Diagnostics;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        public static IWebProxy Proxy;
        public static bool RunUpdateAsAdmin = true;
        public static Size? UpdateFormSize;
        public static bool Mandatory;

        public static void Start(string appCast)
        {
            Version installed = (Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly()).GetName().Version;
            SynchronizationContext ui = SynchronizationContext.Current;
            Task.Run(() =>
            {
                try
                {
                    string xml;
                    using (var client = new WebClient())
                    {
                        if (Proxy != null)
                            client.Proxy = Proxy;
                        xml = client.DownloadString(appCast);
                    }
                    var doc = new XmlDocument();
                    doc.LoadXml(xml);
                    XmlNode item = doc.SelectSingleNode("//item");
                    Version listed = new Version(item["version"].InnerText.Trim());
                    if (listed <= installed)
                        return;
                    string text = string.Format("Une nouvelle version ({0}) est disponible ; version installée : {1}.\r\n{2}{3}",
                        listed, installed, item["url"]?.InnerText, Mandatory ? "\r\nCette mise à jour est obligatoire." : "");
                    if (ui != null)
                        ui.Post(_ => MessageBox.Show(text, "Mise à jour disponible"), null);
                    else
                        MessageBox.Show(text, "Mise à jour disponible");
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("AutoUpdater: " + ex.Message);
                }
            });
        }
    }
}
