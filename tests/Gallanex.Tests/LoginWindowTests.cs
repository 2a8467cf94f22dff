/*
 * Drives the login window FrmConnexion and the connection parameters dialog FrmParamConnexion
 * through their controls and handlers, each body running inside OnUi. The helpers come from
 * Service: Field fetches a named control, Call runs a named handler, and Until waits for a
 * condition. The constructor runs before each test, pointing the client at the test service and
 * saving a fresh default configuration, so every dialog starts without a proxy. The saved
 * identifier and the http_proxy variable are put back once the tests that change them are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Gallanex;
using Gallanex.Properties;
using Xunit;
using static Service;

// The login window and its connection parameters dialog, as the user drives them (under Xvfb).
public class LoginWindowTests
{
    public LoginWindowTests()
    {
        // xUnit builds a new instance for each test, so this setup runs before every one.
        Service.Use();
        // A default configuration is saved here, which is why the parameters dialog first opens
        // unticked with an empty port.
        new EPOPClientConfiguration().SaveToFile();
    }

    [Fact]
    public void Preparation_restores_the_identifier_picks_production_and_loads_the_pictures() => OnUi(() =>
    {
        // A saved identifier must reappear in the identification box.
        Settings.Default.userID = "demo";
        using (var frm = new FrmConnexion())
        {
            frm.Show();

            Assert.Equal("demo", Field<TextBox>(frm, "txtIdentification").Text);
            Assert.Equal(TypeEnv.PROD, ConnexionInfos.EnvPmsi);
            Assert.Equal(EnvironnementUrl.PRODUCTION, ConnexionInfos.Url);
            Assert.False(Field<GroupBox>(frm, "groupBoxListeProfil").Visible);
            Assert.NotNull(Field<PictureBox>(frm, "pictureBoxVoirMdp").Image);
            Assert.Equal('*', Field<TextBox>(frm, "txtPassword").PasswordChar);
        }
        // Cleared so the saved identifier does not reach other tests.
        Settings.Default.userID = "";
    });

    [Fact]
    public void Sign_in_hides_the_login_window_opens_the_main_window_and_ends_with_it() => OnUi(() =>
    {
        using (var frm = new FrmConnexion())
        {
            frm.Show();
            // No radio ticked: the sign-in keeps the test service's address.
            Field<RadioButton>(frm, "RadProd").Checked = false;
            // Points the address back at the test service after the radio change.
            Service.Use();
            Field<TextBox>(frm, "txtIdentification").Text = "demo";
            Field<TextBox>(frm, "txtPassword").Text = "demo2024";
            bool hidden = false;
            // A set, so a main window seen on more than one tick is counted once.
            var mains = new HashSet<FrmGallanex>();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            // Every 100 ms this records each open main window, notes whether the login window is
            // hidden at that moment, then closes the main window so the sign-in can finish.
            timer.Tick += (s, e) =>
            {
                foreach (var open in Application.OpenForms.OfType<FrmGallanex>().ToList())
                {
                    mains.Add(open);
                    hidden = !frm.Visible;
                    open.Close();
                }
            };
            timer.Start();

            // A second click while the first sign-in runs starts no second one.
            Call(frm, "btCheckIdentification_Click");
            Call(frm, "btCheckIdentification_Click");
            // The login window is disposed once the main window it opened has closed.
            Until(() => frm.IsDisposed);
            timer.Stop();

            Assert.Single(mains);
            Assert.True(hidden);
            Assert.True(frm.IsDisposed);
            // The identifier is saved, and the saved password differs from the typed one.
            Assert.Equal("demo", Settings.Default.userID);
            Assert.NotEqual("demo2024", Settings.Default.pwd);
        }
    });

    [Fact]
    public void Field_checks_flag_each_empty_field() => OnUi(() =>
    {
        using (var frm = new FrmConnexion())
        {
            var id = Field<TextBox>(frm, "txtIdentification");
            var pwd = Field<TextBox>(frm, "txtPassword");
            var errors = Field<ErrorProvider>(frm, "errorProvider");

            // Spaces alone count as empty, and the password box is empty too.
            id.Text = "  ";
            Assert.False(frm.ControlerSaisie());
            Assert.Equal("Nom d'identification requis !", errors.GetError(id));
            Assert.Equal("Mot de passe requis !", errors.GetError(pwd));

            id.Text = "demo";
            pwd.Text = "demo2024";
            Assert.True(frm.ControlerSaisie());
            // A valid entry clears both errors.
            Assert.Equal("", errors.GetError(id) + errors.GetError(pwd));

            // The status check stops at the first empty field: no request, no password error.
            id.Text = "";
            errors.Clear();
            Call(frm, "buttonStatutService_Click");
            Assert.Equal("Nom d'identification requis !", errors.GetError(id));
            Assert.Equal("", errors.GetError(pwd));
        }
    });

    [Fact]
    public void Eye_picture_shows_then_hides_the_password() => OnUi(() =>
    {
        using (var frm = new FrmConnexion())
        {
            frm.Show();
            var pwd = Field<TextBox>(frm, "txtPassword");

            // The first click clears PasswordChar so the text shows, and the second restores '*'.
            Call(frm, "pictureBoxVoirMdp_Click");
            Assert.Equal('\0', pwd.PasswordChar);
            Call(frm, "pictureBoxVoirMdp_Click");
            Assert.Equal('*', pwd.PasswordChar);
        }
    });

    [Fact]
    public void Environment_radios_select_the_service_address() => OnUi(() =>
    {
        using (var frm = new FrmConnexion())
        {
            frm.Show();

            // Each radio rewrites ConnexionInfos.Url as soon as it is ticked.
            Field<RadioButton>(frm, "RadValid").Checked = true;
            Assert.Equal(EnvironnementUrl.VALID, ConnexionInfos.Url);
            Field<RadioButton>(frm, "RadDevel").Checked = true;
            Assert.Equal(EnvironnementUrl.DEVEL, ConnexionInfos.Url);
            Field<RadioButton>(frm, "RadProd").Checked = true;
            Assert.Equal(EnvironnementUrl.PRODUCTION, ConnexionInfos.Url);
        }
    });

    [Fact]
    public void Parameters_dialog_saves_the_proxy_reopens_with_it_and_hands_it_to_the_service_calls() => OnUi(() =>
    {
        using (var dlg = new FrmParamConnexion())
        {
            dlg.Show();
            Assert.False(Field<CheckBox>(dlg, "cb_autoconnexion").Checked);
            Assert.Equal("", Field<TextBox>(dlg, "tb_port").Text);

            Field<CheckBox>(dlg, "cb_autoconnexion").Checked = true;
            Field<TextBox>(dlg, "tb_url").Text = "proxy.test";
            Field<TextBox>(dlg, "tb_port").Text = "3128";
            // FromScreen copies the controls into the configuration and ToFile then saves it; the
            // second dialog only sees what the file holds.
            dlg.ConfigurationFromScreen();
            dlg.ConfigurationToFile();
        }
        using (var again = new FrmParamConnexion())
        {
            again.Show();
            Assert.True(Field<CheckBox>(again, "cb_autoconnexion").Checked);
            Assert.Equal("proxy.test", Field<TextBox>(again, "tb_url").Text);
            Assert.Equal("3128", Field<TextBox>(again, "tb_port").Text);
        }
        // The saved host and port come back as the proxy used for service calls.
        var (proxy, found) = Tools.GetDruidesProxy();
        Assert.True(found);
        Assert.Equal(new Uri("http://proxy.test:3128/"), proxy.Address);
    });

    [Fact]
    public void Parameters_dialog_checks_host_and_port_only_when_the_proxy_is_ticked() => OnUi(() =>
    {
        using (var dlg = new FrmParamConnexion())
        {
            var proxy = Field<CheckBox>(dlg, "cb_autoconnexion");
            var host = Field<TextBox>(dlg, "tb_url");
            var port = Field<TextBox>(dlg, "tb_port");

            proxy.Checked = true;
            port.Text = "3128";
            // A ticked proxy with a port but no host is refused.
            Assert.Throws<Exception>(() => dlg.ConfigurationFromScreen());
            host.Text = "proxy.test";
            // 0, 65536 and an empty port are refused while 65535 is accepted, so ports run from 1
            // to 65535.
            foreach (string bad in new[] { "0", "65536", "" })
            {
                port.Text = bad;
                Assert.Throws<Exception>(() => dlg.ConfigurationFromScreen());
            }
            port.Text = "65535";
            dlg.ConfigurationFromScreen();
            Assert.Equal(65535, dlg.Configuration.ProxyPort);

            proxy.Checked = false;
            // Unticked, the port is not checked: "abc" passes, and the configuration holds no
            // proxy and port 0.
            port.Text = "abc";
            dlg.ConfigurationFromScreen();
            Assert.False(dlg.Configuration.UseProxy);
            Assert.Equal(0, dlg.Configuration.ProxyPort);
        }
    });

    [Fact]
    public void Parameters_dialog_detects_the_system_proxy() => OnUi(() =>
    {
        // Detection runs against the service address set next, and http_proxy supplies the system
        // proxy it should find.
        Environment.SetEnvironmentVariable("http_proxy", "http://proxy.system:8080/");
        ConnexionInfos.Url = "http://service.test/";
        try
        {
            using (var dlg = new FrmParamConnexion())
            {
                Call(dlg, "btn_DetectProxy_Click");
                Assert.True(Field<CheckBox>(dlg, "cb_autoconnexion").Checked);
                Assert.Equal("proxy.system", Field<TextBox>(dlg, "tb_url").Text);
                Assert.Equal("8080", Field<TextBox>(dlg, "tb_port").Text);
            }
        }
        finally
        {
            // Removed in finally so a failing assert cannot leave the proxy set for other tests.
            Environment.SetEnvironmentVariable("http_proxy", null);
        }
    });
}
