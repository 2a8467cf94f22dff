// Stand-in for Quatevia.ePMSI.ePmsiInfo.GetInfoPMSI (the maker's e-PMSI client library is not available).
// The constructor asks the e-PMSI information service (Url: app.config "InfosPMSIUrl", the local stand-in
// stubs/DruidesService) for the FINESS, year, period, care field and status given:
//   GET <InfosPMSIUrl>?finess=..&annee=..&periode=..&champ=..&statut=..  ->  JSON object of strings, 404 when none.
// InfosPMSI holds the answer's fields (null for a missing key), or is null when the service has none.
using System.Collections;
using System.Configuration;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Quatevia.ePMSI.ePmsiInfo
{
    public class GetInfoPMSI
    {
        public static string Url { get; set; } = ConfigurationManager.AppSettings["InfosPMSIUrl"];

        public Hashtable InfosPMSI { get; private set; }

        public string SignatureArchive
        {
            get { return InfosPMSI?["SIGNATURE_ARCHIVE"] as string; }
        }

        public GetInfoPMSI(ParamInfoPMSI param)
        {
            string url = string.Format("{0}?finess={1}&annee={2}&periode={3}&champ={4}&statut={5}",
                Url, WebUtility.UrlEncode(param.Finess), param.Annee,
                param.Periode, param.ChampDuPMSI, param.StatutEtablissement);
            try
            {
                using (var response = WebRequest.Create(url).GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    InfosPMSI = new Hashtable(JsonConvert.DeserializeObject<Dictionary<string, string>>(reader.ReadToEnd()));
            }
            catch (WebException ex) when ((ex.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.NotFound)
            {
                ex.Response.Close();
                InfosPMSI = null;
            }
        }
    }
}
