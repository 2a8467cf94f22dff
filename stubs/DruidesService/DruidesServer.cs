// Stand-in for the remote PMSI web service: a small HTTP server on 127.0.0.1 that answers the client's
// requests from its data file (users, passwords, profiles, correspondances, appcast, e-PMSI information). The texts the client
// hides (paths, form keys, reply markers, labels) are built by the same placeholder rule: SecurityAes.nEYuiU46dk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DruidesService
{
    public class DruidesServer
    {
        private readonly Data data;
        private HttpListener listener;

        public string Url { get; private set; }

        public DruidesServer(string dataFile)
        {
            data = JsonConvert.DeserializeObject<Data>(File.ReadAllText(dataFile));
        }

        public void Start(int port)
        {
            Url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            listener.BeginGetContext(OnRequest, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        private void OnRequest(IAsyncResult ar)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = listener.EndGetContext(ar);
                listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }
            int status = 200;
            string body, type = "text/plain; charset=utf-8";
            try
            {
                string path = ctx.Request.Url.AbsolutePath;
                string last = path.Substring(path.LastIndexOf('/') + 1);
                var form = ctx.Request.HttpMethod == "POST" ? Form(ctx.Request) : new Dictionary<string, string>();
                if (ctx.Request.HttpMethod == "POST" && path == "/api/auth/login")
                    body = CheckLogin(form);
                else if (ctx.Request.HttpMethod == "POST" && last == H(17770) && Value(form, H(17654)) == H(17670))
                    body = SignIn(form);
                else if (ctx.Request.HttpMethod == "POST" && last == H(41066) && Value(form, H(17654)) == H(40992) && Value(form, H(41046)) == H(41058))
                    body = Profiles(form);
                else if (ctx.Request.HttpMethod == "GET" && path.EndsWith("/api/correspondances/true"))
                {
                    body = new JObject(new JProperty("correspondances", data.Correspondances)).ToString();
                    type = "application/json; charset=utf-8";
                }
                else if (ctx.Request.HttpMethod == "GET" && path == "/epmsi/infos")
                {
                    var q = ctx.Request.QueryString;
                    InfoPmsi info = data.InfosPmsi.FirstOrDefault(i => i.Finess == q["finess"] && i.Annee.ToString() == q["annee"] && i.Periode.ToString() == q["periode"] && i.Champ == q["champ"]);
                    status = info == null ? 404 : 200;
                    body = info == null ? "Not found" : new JObject(new JProperty("FLUX_PMSI", info.FluxPmsi), new JProperty("SIGNATURE_ARCHIVE", info.SignatureArchive)).ToString();
                    type = "application/json; charset=utf-8";
                }
                else if (ctx.Request.HttpMethod == "GET" && path == "/update/appcast.xml")
                {
                    body = AppCast();
                    type = "application/xml; charset=utf-8";
                }
                else
                {
                    status = 404;
                    body = "Not found";
                }
            }
            catch (Exception ex)
            {
                status = 500;
                body = ex.Message;
            }
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " -> " + status);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private static string H(int id)
        {
            return SecurityAes.nEYuiU46dk(id);
        }

        // Status check: "1\n<message>" for a known login with its RSA-encrypted password, "0" otherwise.
        private string CheckLogin(Dictionary<string, string> form)
        {
            User user = Find(Value(form, "username"), Value(form, "password"));
            return Value(form, "application") == "GALLANEX" && user != null ? "1\nUtilisateur " + user.Login + " reconnu" : "0";
        }

        // Sign-in with the plain password: success marker, or error marker and the refusal message.
        private string SignIn(Dictionary<string, string> form)
        {
            return Find(Value(form, H(17706)), Value(form, H(17714))) != null ? H(17820) : H(17812) + "\nIdentifiant ou mot de passe incorrect";
        }

        // Profile list of the user (plain or RSA-encrypted password), dated entries active when they have no end date.
        private string Profiles(Dictionary<string, string> form)
        {
            User user = Find(Value(form, H(17706)), Value(form, H(17714)));
            if (user == null)
                return "Identifiant ou mot de passe incorrect";
            var labels = new Dictionary<string, string>
            {
                ["DGF"] = H(41274), ["OQN"] = H(41284), ["MCO"] = H(0), ["SSR"] = H(20), ["HAD"] = H(30), ["PSY"] = H(41294),
            };
            JArray Items(List<Entry> entries) => new JArray(entries.Select(e => new JObject(
                new JProperty("label", labels.ContainsKey(e.Label) ? labels[e.Label] : e.Label),
                new JProperty("endDate", e.EndDate ?? H(41262)))));
            return new JArray(user.Profils.Select(p => new JObject(
                new JProperty("raisonSociale", p.RaisonSociale),
                new JProperty("finessPmsiList", Items(p.Finess)),
                new JProperty("statutList", Items(p.Statuts)),
                new JProperty("champList", Items(p.Champs))))).ToString();
        }

        private string AppCast()
        {
            return new XDocument(new XElement("item",
                new XElement("version", data.AppCast.Version),
                new XElement("url", data.AppCast.Url),
                new XElement("changelog", data.AppCast.Changelog),
                new XElement("mandatory", data.AppCast.Mandatory))).ToString();
        }

        private User Find(string login, string password)
        {
            User user = data.Users.FirstOrDefault(u => u.Login == login);
            if (user == null || password == null)
                return null;
            return password == user.Password || Decrypt(password) == user.Password ? user : null;
        }

        private string Decrypt(string cipher)
        {
            try
            {
                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.FromXmlString(data.RsaPrivateKey);
                    return Encoding.UTF8.GetString(rsa.Decrypt(Convert.FromBase64String(cipher), true));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static Dictionary<string, string> Form(HttpListenerRequest request)
        {
            string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = new Dictionary<string, string>();
            foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Decode(kv[0])] = kv.Length > 1 ? Decode(kv[1]) : "";
            }
            return form;
        }

        private static string Decode(string s)
        {
            return Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        private static string Value(Dictionary<string, string> form, string key)
        {
            return form.TryGetValue(key, out string v) ? v : null;
        }

#pragma warning disable 0649 // filled from the data file
        private class Data
        {
            public string RsaPrivateKey;
            public List<User> Users;
            public JArray Correspondances;
            public AppCastEntry AppCast;
            public List<InfoPmsi> InfosPmsi;
        }

        private class InfoPmsi
        {
            public string Finess;
            public int Annee;
            public int Periode;
            public string Champ;
            public string FluxPmsi;
            public string SignatureArchive;
        }

        private class User
        {
            public string Login;
            public string Password;
            public List<Profile> Profils;
        }

        private class Profile
        {
            public string RaisonSociale;
            public List<Entry> Finess;
            public List<Entry> Statuts;
            public List<Entry> Champs;
        }

        private class Entry
        {
            public string Label;
            public string EndDate;
        }

        private class AppCastEntry
        {
            public string Version;
            public string Url;
            public string Changelog;
            public bool Mandatory;
        }
#pragma warning restore 0649
    }
}
