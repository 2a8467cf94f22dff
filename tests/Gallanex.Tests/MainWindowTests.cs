/*
 * Drives the main window FrmGallanex, the archive dialog FrmArchive and the lookups behind them
 * against the test service. It covers the finess and correspondance lists, a failed profile fetch,
 * archive folder checks and the e-PMSI information request. SignedIn sets up a session, and with
 * "wrong" the profile fetch fails. Until waits for lists filled after Show, and Boxes collects the
 * message box texts an action shows. A WinForms timer reads and closes a dialog opened by a click
 * that returns only once that dialog is closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Gallanex;
using Gallanex.Properties;
using Gallanex.SERVICE;
using DruidesService;
using Newtonsoft.Json.Linq;
using Quatevia.Securite.Util;
using Xunit;
using static Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi;
using static Service;

// The main window and what it opens: the archive-folder dialog (FrmArchive) and its e-PMSI lookup.
public class MainWindowTests
{
    /// <summary>
    /// The roaming application data folder, the base of the default archive folders.
    /// </summary>
    static string AppData => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

    [Fact]
    public void Main_window_lists_the_finess_and_correspondances_and_opens_the_archive_dialog_for_the_pair() => OnUi(() =>
    {
        SignedIn();
        using (var main = new FrmGallanex())
        {
            main.Show();
            var finess = Field<ComboBox>(main, "cbFiness");
            var correspondances = Field<ComboBox>(main, "cbCorrespondance");
            // The lists fill after Show, so the test waits for them.
            Until(() => correspondances.Items.Count > 0);

            Assert.Equal(new[] { "310000001 CLINIQUE DES PINS", "690000012 CENTRE HOSPITALIER DU RHONE" }, finess.Items.Cast<object>().Select(i => i.ToString()));
            Assert.Equal(new[] { "HAD - Transmission annuelle", "MCO - Transmission annuelle" }, correspondances.Items.Cast<Correspondance>().Select(c => c.Libelle));

            // The second finess and the second correspondance: 690000012 with MCO.
            finess.SelectedIndex = 1;
            correspondances.SelectedIndex = 1;
            string title = null;
            // Polls every 100 ms for the archive dialog; once its destination label is set, it
            // reads the title and label, then closes the dialog.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var archive = Application.OpenForms.OfType<FrmArchive>().FirstOrDefault();
                if (archive != null && Field<Label>(archive, "RepDestination").Text.StartsWith("Sauvegarde"))
                {
                    title = archive.Text + " / " + Field<Label>(archive, "RepDestination").Text;
                    archive.Close();
                }
            };
            timer.Start();
            // The click returns only after the dialog is closed, so the timer must already be
            // running.
            Call(main, "btnArchive_Click");
            timer.Stop();

            // The label joins field, status, period and year (MCOGeneral122024) and names the
            // chosen finess.
            Assert.Equal(StringExt.strTitre + "MCO - Transmission annuelle ) / Sauvegarde des infos MCOGeneral122024 pour FINESS IPE 690000012", title);
        }
    });

    [Fact]
    public void Main_window_shows_a_failed_profile_fetch() => OnUi(() =>
    {
        SignedIn("wrong");
        using (var main = new FrmGallanex())
        {
            var correspondances = Field<ComboBox>(main, "cbCorrespondance");
            var boxes = Boxes(() =>
            {
                main.Show();
                Until(() => correspondances.Items.Count > 0);
            });

            // One error box appears and no finess is listed, while the correspondances still load.
            Assert.Equal(new[] { "Erreur Service" }, boxes);
            Assert.Empty(Field<ComboBox>(main, "cbFiness").Items);
        }
    });

    [Fact]
    public void Archive_dialog_refuses_a_folder_without_the_anondone_file_then_keeps_the_folder() => OnUi(() =>
    {
        SignedIn();
        var mco = Tools.GetCorrespondanceByNom("mco_psi_04");
        // A folder under XDG_DATA_HOME, saved as the MCO/DGF archive folder before the dialog
        // opens.
        string folder = Path.Combine(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), "archive");
        Directory.CreateDirectory(folder);
        Settings.Default.RepSauvAnonymiserMCODGF = folder;
        using (var dlg = new FrmArchive(mco, mco.Periode, "690000012", "690000012", StatutEtab.General))
        {
            dlg.Show();
            Until(() => Field<Label>(dlg, "RepDestination").Text.StartsWith("Sauvegarde"));
            // Unticked, so the dialog uses the saved folder, shown in lblchemin.
            Field<CheckBox>(dlg, "pathArchive").Checked = false;
            Assert.Equal(folder, Field<TextBox>(dlg, "lblchemin").Text);

            // The folder holds no .anondone file yet, so an error box shows and the dialog stays
            // open.
            Assert.Equal(new[] { "ERREUR" }, Boxes(() => Call(dlg, "btnArchiver_Click")));
            Assert.False(dlg.IsDisposed);

            // A lookup that fails is told, not dropped.
            string infos = Quatevia.ePMSI.ePmsiInfo.GetInfoPMSI.Url;
            // An address where the lookup fails; the previous URL is restored right after.
            Quatevia.ePMSI.ePmsiInfo.GetInfoPMSI.Url = "http://127.0.0.1:9/epmsi/infos";
            Assert.Equal(new[] { "ERREUR" }, Boxes(() => Call(dlg, "btnArchiver_Click")));
            Quatevia.ePMSI.ePmsiInfo.GetInfoPMSI.Url = infos;

            // The expected name is finess, year, period and field, then T2A.anondone.
            File.WriteAllText(folder + "\\690000012_2024_12_MCO_T2A.anondone", "");
            // The setting is blanked so the next asserts show that the successful archive writes
            // it.
            Settings.Default.RepSauvAnonymiserMCODGF = "";
            // No box appears, the dialog closes, and the folder is saved both as the MCO/DGF
            // folder and as pathArchive.
            Assert.Empty(Boxes(() => Call(dlg, "btnArchiver_Click")));
            Assert.True(dlg.IsDisposed);
            Assert.Equal(folder, Settings.Default.RepSauvAnonymiserMCODGF);
            Assert.Equal(folder, Settings.Default.pathArchive);
        }
    });

    [Fact]
    public void Archive_dialog_keeps_the_profiles_of_its_care_field_and_defaults_to_the_folder_of_field_and_status() => OnUi(() =>
    {
        SignedIn();
        var mco = Tools.GetCorrespondanceByNom("mco_psi_04");
        var had = Tools.GetCorrespondanceByNom("had_psi_04");
        // Field and status pick the default folder (MCO or HAD, then DGF for General and OQN for
        // EnumPrive), and HAD keeps only 690000012's profile.
        var cases = new[]
        {
            (mco, StatutEtab.General, @"\Gallanex\MCOAnonymiser\DGF\", new[] { "310000001", "690000012" }),
            (mco, StatutEtab.EnumPrive, @"\Gallanex\MCOAnonymiser\OQN\", new[] { "310000001", "690000012" }),
            (had, StatutEtab.General, @"\Gallanex\HADAnonymiser\DGF\", new[] { "690000012" }),
            (had, StatutEtab.EnumPrive, @"\Gallanex\HADANonymiser\OQN\", new[] { "690000012" }),
        };
        foreach (var (correspondance, statut, folder, finess) in cases)
        {
            using (var dlg = new FrmArchive(correspondance, 12, "690000012", "690000012", statut))
            {
                dlg.Show();
                Until(() => Field<Label>(dlg, "RepDestination").Text.StartsWith("Sauvegarde"));

                Assert.Equal(AppData + folder, Field<TextBox>(dlg, "lblchemin").Text);
                // Profiles keep only the finess that hold the dialog's field.
                Assert.Equal(finess, Profils.LstProfils.Select(p => p.Finess));
                // The archive is missing from the default folder: the warning names the folder and the file.
                Assert.Contains(AppData + folder + " avec le fichier 690000012_2024_12_" + correspondance.Champ + "_T2A.zip", Field<Label>(dlg, "label1").Text);
            }
        }
    });

    [Fact]
    public void Importer_asks_the_e_pmsi_information_for_its_arguments()
    {
        Service.Use();
        var importer = new ImporterSrv();

        // FLUX_PMSI is finess, year, period and field, each followed by an underscore.
        Assert.Equal("690000012_2024_12_HAD_", importer.ChargerInfoPMSI("690000012", "2024", "12", "General", ChampPMSI.HAD).InfosPMSI["FLUX_PMSI"]);
        Assert.Equal("310000001_2024_12_MCO_", importer.ChargerInfoPMSI("310000001", "2024", "12", "PRIVE", ChampPMSI.MCO).InfosPMSI["FLUX_PMSI"]);
        // There is no information for 2023, so InfosPMSI is null.
        Assert.Null(importer.ChargerInfoPMSI("690000012", "2023", "12", "General", ChampPMSI.HAD).InfosPMSI);
        // A period that is not a number throws FormatException.
        Assert.Throws<FormatException>(() => importer.ChargerInfoPMSI("690000012", "2024", "T4", "General", ChampPMSI.HAD));
    }

    [Fact]
    public void Correspondances_are_found_by_name_code_and_year_period()
    {
        Service.Use();

        Assert.Equal(ChampPMSI.MCO, Tools.GetCorrespondanceByNom("mco_psi_04").Champ);
        Assert.Equal(ChampPMSI.HAD, Tools.GetCorrespondanceByCode("HAD").Champ);
        Assert.Equal("MCO - Transmission annuelle", Tools.GetLibelleCorrespondanceByNom("mco_psi_04"));
        // An unknown name comes back as its own label.
        Assert.Equal("inconnu", Tools.GetLibelleCorrespondanceByNom("inconnu"));
        Assert.NotNull(Tools.GetCorrespondanceByNomAnneePeriode("had_psi_04", "2024", "12"));
        // The default data holds no 2023 entry for had_psi_04.
        Assert.Null(Tools.GetCorrespondanceByNomAnneePeriode("had_psi_04", "2023", "12"));
        Assert.Null(Tools.GetCorrespondanceByCode("SSR"));

        // A service that lists one name for several years: each year is found.
        var data = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "druides-data.json")));
        var older = data["correspondances"][1].DeepClone();
        older["anneedonnees"] = 2023;
        ((JArray)data["correspondances"]).Add(older);
        string file = Path.GetTempFileName();
        File.WriteAllText(file, data.ToString());
        var server = new DruidesServer(file);
        server.Start(FreePort());
        string url = Tools.CorrespondancesUrl;
        // Lookups go to the new server until finally restores the URL and stops the server.
        Tools.CorrespondancesUrl = server.Url + "api/correspondances/true";
        try
        {
            // Both years under the same name are found.
            Assert.Equal(2023, Tools.GetCorrespondanceByNomAnneePeriode("had_psi_04", "2023", "12").Annee);
            Assert.Equal(2024, Tools.GetCorrespondanceByNomAnneePeriode("had_psi_04", "2024", "12").Annee);
        }
        finally
        {
            Tools.CorrespondancesUrl = url;
            server.Stop();
        }
    }
}
