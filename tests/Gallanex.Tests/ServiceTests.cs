using System;
using System.Linq;
using System.Threading.Tasks;
using Gallanex;
using Quatevia.Security.Cryptography;
using Xunit;
using static Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi;

// The calls the login window makes to the service, against the stand-in.
public class ServiceTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so this resets ConnexionInfos.Url every time and
    /// undoes the unreachable address the status test leaves behind.
    /// </summary>
    public ServiceTests()
    {
        Service.Use();
    }

    [Fact]
    public async Task Sign_in_refused_throws_the_service_message()
    {
        var ex = await Assert.ThrowsAsync<Exception>(() => new ConnexionSrv().Authentifier("demo", "wrong"));
        Assert.Equal("Identifiant ou mot de passe incorrect", ex.Message);
    }

    [Fact]
    public void Status_check_logs_success_refusal_and_an_unreachable_service()
    {
        Assert.Contains("Authentification reussie", Tools.CheckConnection("demo", SecurityUtilsQuatevia.EncryptString_RSA("demo2024")));
        Assert.Contains("Authentification refusée", Tools.CheckConnection("demo", SecurityUtilsQuatevia.EncryptString_RSA("wrong")));

        // Nothing is expected to answer on loopback port 9, so the check has to report an unknown
        // error instead of an authentication outcome.
        ConnexionInfos.Url = "http://127.0.0.1:9/";
        string log = Tools.CheckConnection("demo", SecurityUtilsQuatevia.EncryptString_RSA("demo2024"));
        Assert.Contains("Erreur Inconnue", log);
        // The progress line "Envoi des données d'authentification" also contains the word, so it
        // is removed before checking that neither outcome was logged.
        Assert.DoesNotContain("Authentification", log.Replace("Envoi des données d'authentification", ""));
    }

    [Fact]
    public async Task Profile_list_keeps_active_entries_sorted_by_finess()
    {
        Assert.True(await new ConnexionSrv().GetProfils("demo", "demo2024"));

        // The third profile has no active FINESS and is dropped; ended FINESS and care fields are left out.
        Assert.Equal(new[] { "310000001", "690000012" }, Profils.LstProfils.Select(p => p.Finess));
        Assert.Equal(new[] { "CLINIQUE DES PINS", "CENTRE HOSPITALIER DU RHONE" }, Profils.LstProfils.Select(p => p.RaisonSociale));
        Assert.Equal(new[] { Statuts.OQN }, Profils.LstProfils[0].LstStatuts.ToArray());
        Assert.Equal(new[] { ChampPMSI.MCO, ChampPMSI.SSR }, Profils.LstProfils[0].LstChamps.ToArray());
        Assert.Equal(new[] { Statuts.DGF }, Profils.LstProfils[1].LstStatuts.ToArray());
        Assert.Equal(new[] { ChampPMSI.MCO, ChampPMSI.HAD }, Profils.LstProfils[1].LstChamps.ToArray());
    }

    [Fact]
    public async Task Profile_list_refused_throws_the_service_line_and_leaves_the_list_empty()
    {
        // A good call fills the list first, so an empty list afterwards shows that the refused
        // call cleared it, not that it was never filled.
        Assert.True(await new ConnexionSrv().GetProfils("demo", "demo2024"));

        var ex = await Assert.ThrowsAsync<Exception>(() => new ConnexionSrv().GetProfils("demo", "wrong"));
        Assert.EndsWith("Identifiant ou mot de passe incorrect", ex.Message);
        Assert.Empty(Profils.LstProfils);
    }
}
