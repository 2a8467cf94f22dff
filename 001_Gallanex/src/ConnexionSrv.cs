/*
 * Talks to a remote server over HTTPS to check a login and password and to build the list of
 * profiles the user may work with. Authentifier posts form fields and reads a line-based reply,
 * then either returns true or throws with the server's message or a fixed one. GetProfils either
 * posts the same credentials to get a JSON profile list or, in offline mode, decrypts a stored
 * copy held in the _user field. It then turns each entry into a Profil, filters and sorts the
 * results, and puts them in Profils.LstProfils. Both methods set the shared AES key in
 * SecurityUtilsQuatevia and force TLS 1.2 before any request.
 */
using Quatevia.ControlFinessv40;
using Quatevia.ePMSI.ePmsiInfo;
using Quatevia.Security.Cryptography;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Gallanex
{
    public class ConnexionSrv
    {
        /// <summary>
        /// Only read by GetProfils in offline mode, which needs it non-null and uses its encrypted
        /// ProfilsJSon.
        /// </summary>
        private Users _user;
        /// <summary>
        /// Same key source as in UserSrv; GetProfils both stores it in SecurityUtilsQuatevia and
        /// passes it explicitly to DecryptString_AES.
        /// </summary>
        private string AesKey
        {
            get { return SecurityAes.nEYuiU46dk(1332); }
        }
        /// <summary>
        /// Returns true when the server accepts the credentials and never returns false: HTTP
        /// errors, rejections and unexpected replies all surface as exceptions, so callers must
        /// catch them.
        /// </summary>
        public async Task<bool> Authentifier(string login, string mdp)
        {
            try
            {
                // The shared AES key must be set before any Encrypt or Decrypt call through
                // SecurityUtilsQuatevia.
                SecurityUtilsQuatevia.AesKeyString = AesKey;
                // The URL-encoded body holds a fixed field pair from the SecurityAes table,
                // followed by the login and password under their field names.
                var data = new FormUrlEncodedContent(new Dictionary<string, string>
                              {
                                  { SecurityAes.nEYuiU46dk(17654), SecurityAes.nEYuiU46dk(17670) },
                                  { SecurityAes.nEYuiU46dk(17706), login},
                                  { SecurityAes.nEYuiU46dk(17714), mdp},
                              });

                // ServicePointManager is process-wide, so this setting also applies to every later
                // connection made through it.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                using (HttpClient httpClient = Utils.GetConnectionInfos())
                {
                    // The limit is 50 seconds; a slower server makes SendAsync throw instead of
                    // waiting.
                    httpClient.Timeout = new TimeSpan(0, 0, 50);
                    httpClient.BaseAddress = new Uri(ConnexionInfos.Url);
                    using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, SecurityAes.nEYuiU46dk(17770)))
                    {
                        request.Version = HttpVersion.Version11;
                        request.Content = data;
                        using (HttpResponseMessage response = await httpClient.SendAsync(request, CancellationToken.None).ConfigureAwait(false))
                        {
                            // A non-2xx status throws HttpRequestException here, before the body
                            // is read.
                            response.EnsureSuccessStatusCode();
                            // The reply is line-based: the first line is a status marker, and on
                            // error the second line carries the message.
                            var lines = (await response.Content.ReadAsStringAsync()).Split('\n');
                            if (lines.Count() > 0)
                            {
                                string firstLine = lines[0];
                                // When the first line equals the string from 17812, the second
                                // line's text becomes the exception message.
                                if (firstLine == SecurityAes.nEYuiU46dk(17812))
                                {
                                    throw new Exception(lines[1]);
                                }
                                else if (firstLine == SecurityAes.nEYuiU46dk(17820))
                                {
                                    return await Task.FromResult(true);
                                }
                                else
                                {
                                    // Any first line other than the two known markers is treated
                                    // as an unexpected reply and gets a fixed message.
                                    throw new Exception(SecurityAes.nEYuiU46dk(18080));
                                }
                            }
                            else
                            {
                                throw new Exception(SecurityAes.nEYuiU46dk(18080));
                            }
                        }
                    }
                }
            }
            catch (HttpRequestException httpRequestEx)
            {
                throw httpRequestEx;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Rebuilds Profils.LstProfils from the server or from the stored copy, then returns true
        /// or throws; login and mdp are only used online.
        /// </summary>
        public async Task<bool> GetProfils(string login, string mdp)
        {
            try
            {
                var encodings = new UTF8Encoding(false);
                // The list is cleared first, so a failure before the loop below leaves it empty
                // rather than holding the previous profiles.
                Profils.LstProfils = new List<Profil>();
                List<ProfilIpeJson> lstProfilIpeJson = null;
                UserSrv oUserSrv = new UserSrv();
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                SecurityUtilsQuatevia.AesKeyString = AesKey;

                using (HttpClient httpClient = Utils.GetConnectionInfos())
                {
                    // DruidesInfos.ModeHorsLigne picks the source: false fetches from the server,
                    // and true decrypts _user.ProfilsJSon.
                    if (DruidesInfos.ModeHorsLigne == false)
                    {
                        //On récup sur le serveur
                        httpClient.BaseAddress = new Uri(ConnexionInfos.Url);
                        // Unlike Authentifier, no timeout is set, so this call waits however long
                        // the server takes.
                        httpClient.Timeout = Timeout.InfiniteTimeSpan;

                        // Uses the same credential fields as Authentifier, plus an extra fixed
                        // pair and a different value for the first field.
                        var data = new Dictionary<string, string>()
                        {
                            [SecurityAes.nEYuiU46dk(17654)] = SecurityAes.nEYuiU46dk(40992),
                            [SecurityAes.nEYuiU46dk(41046)] = SecurityAes.nEYuiU46dk(41058),
                            [SecurityAes.nEYuiU46dk(17706)] = login,
                            [SecurityAes.nEYuiU46dk(17714)] = mdp
                        };
                        using (var response = await httpClient.PostAsync(SecurityAes.nEYuiU46dk(41066), new FormUrlEncodedContent(data)).ConfigureAwait(false))
                        {
                            // The status code is not checked, so an error body falls through to
                            // JSON parsing and is judged in the catch below.
                            string strRes = await response.Content.ReadAsStringAsync();
                            try
                            {
                                // Any throw in this block, most likely from DeserializeObject on a
                                // non-JSON body, goes to the catch; oUser gets the encrypted
                                // login, the encrypted SHA-256 of the password and the encrypted
                                // raw reply.
                                Users oUser = new Users();
                                oUser.User = SecurityUtilsQuatevia.EncryptString_AES(login);
                                oUser.Password = SecurityUtilsQuatevia.EncryptString_AES(SecurityUtilsQuatevia.HashString_SHA256(mdp));
                                oUser.ProfilsJSon = SecurityUtilsQuatevia.EncryptString_AES(strRes);
                                lstProfilIpeJson = JsonConvert.DeserializeObject<List<ProfilIpeJson>>(strRes.ToString());
                            }
                            catch (Exception ex)
                            {
                                // A body that starts with neither of the two prefixes is reported
                                // with a fixed prefix plus its first line; otherwise the parse
                                // exception itself is rethrown.
                                if (!strRes.StartsWith(SecurityAes.nEYuiU46dk(41110)) && !strRes.StartsWith(SecurityAes.nEYuiU46dk(41116)))
                                {
                                    throw new Exception(SecurityAes.nEYuiU46dk(41122) + strRes.Split('\n')[0]);
                                }
                                else
                                {
                                    throw ex;
                                }
                            }
                        }
                    }
                    else
                    {
                        //On récup localement
                        List<Users> lstUsers = new List<Users>();
                        try
                        {
                            // With no stored user there is nothing to read offline, so a fixed
                            // message is thrown, and the catch below rethrows it unchanged because
                            // _user is null.
                            if (_user != null)
                            {
                                lstProfilIpeJson = JsonConvert.DeserializeObject<List<ProfilIpeJson>>(SecurityUtilsQuatevia.DecryptString_AES(_user.ProfilsJSon, AesKey));
                            }
                            else
                            {
                                throw new Exception(SecurityAes.nEYuiU46dk(41196));
                            }
                        }
                        catch (Exception ex)
                        {
                            // If decrypting or parsing the stored data fails and its text starts
                            // with the first prefix but not the second, the error is reported with
                            // the same fixed message used for a missing user.
                            if (_user != null && _user.ProfilsJSon.StartsWith(SecurityAes.nEYuiU46dk(41110)) && !_user.ProfilsJSon.StartsWith(SecurityAes.nEYuiU46dk(41116)))
                            {
                                throw new Exception(SecurityAes.nEYuiU46dk(41196));
                            }
                            else
                            {
                                throw ex;
                            }
                        }
                    }
                    // Each entry becomes a Profil; only list items whose endDate equals the fixed
                    // marker from 41262 count as current.
                    foreach (var profil in lstProfilIpeJson)
                    {
                        Profil oProfil = new Profil();
                        oProfil.RaisonSociale = profil.raisonSociale;
                        foreach (var finPmsi in profil.finessPmsiList)
                        {
                            // If several current finess entries exist, the last one wins.
                            if (finPmsi.endDate == SecurityAes.nEYuiU46dk(41262)) oProfil.Finess = finPmsi.label;//On prend le finess actif
                        }
                        foreach (var statut in profil.statutList)
                        {
                            // Labels are lowercased with the current culture before being compared
                            // to the fixed status names, and each status is tested independently.
                            if (statut.endDate == SecurityAes.nEYuiU46dk(41262) && statut.label.ToLower() == SecurityAes.nEYuiU46dk(41274)) oProfil.LstStatuts.Add(Statuts.DGF);
                            if (statut.endDate == SecurityAes.nEYuiU46dk(41262) && statut.label.ToLower() == SecurityAes.nEYuiU46dk(41284)) oProfil.LstStatuts.Add(Statuts.OQN);
                        }
                        foreach (var champ in profil.champList)
                        {
                            if(champ.endDate == SecurityAes.nEYuiU46dk(41262))
                            {
                                if (champ.label.ToLower() == SecurityAes.nEYuiU46dk(0)) oProfil.LstChamps.Add(EnumParamEpmsi.ChampPMSI.MCO);
                                // Either of two labels maps to SSR.
                                if (champ.label.ToLower() == SecurityAes.nEYuiU46dk(20) || champ.label.ToLower() == SecurityAes.nEYuiU46dk(10)) oProfil.LstChamps.Add(EnumParamEpmsi.ChampPMSI.SSR);
                                if (champ.label.ToLower() == SecurityAes.nEYuiU46dk(30)) oProfil.LstChamps.Add(EnumParamEpmsi.ChampPMSI.HAD);
                            }
                            // This check sits outside the block above but uses the same endDate
                            // test, so PSY follows the same current-only rule.
                            if (champ.endDate == SecurityAes.nEYuiU46dk(41262) && champ.label.ToLower() == SecurityAes.nEYuiU46dk(41294)) oProfil.LstChamps.Add(EnumParamEpmsi.ChampPMSI.PSY);
                        }
                        // Profiles without a current finess are dropped, which also keeps Finess
                        // non-empty for the sort below.
                        if (!string.IsNullOrEmpty(oProfil.Finess))//Si on n'a pas de finess on ne prend pas
                            Profils.LstProfils.Add(oProfil);
                    }
                    // Finess values are ordered as culture-sensitive text, not as numbers, so "10"
                    // sorts before "9".
                    Profils.LstProfils.Sort((a, b) => a.Finess.CompareTo(b.Finess));
                    return await Task.FromResult(true);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
