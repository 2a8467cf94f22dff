using System;
using System.Drawing;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using AutoUpdaterDotNET;
using Newtonsoft.Json;



namespace Gallanex {
    /// <summary>
    /// Formulaire de connexion à PMSI
    /// </summary>
    public partial class FrmConnexion : Form
    {
        /// <summary>
        /// True while the password is shown in clear. It is toggled by the eye picture.
        /// </summary>
        private bool m_bPwdVisible = false;   // mot de passe en clair
        private bool m_bVerifInitial = false;    // vérification initiale en cours
        private bool m_bDejaLoad = false;    // formulaire déjà load

        private System.Text.Encoding m_encoding;
        private ConnexionSrv connexionSrv;
        //===============================================================================================================================================
        /// <summary>
        /// Constructeur
        /// </summary>
        public FrmConnexion() {
           
           InitializeComponent();
            m_encoding = System.Text.Encoding.UTF8;
            connexionSrv = new ConnexionSrv();
        }

        //===============================================================================================================================================
        /// <summary>
        /// vérifie que la saisie est bonne
        /// </summary>
        /// <returns>boolean sur la cheine de saisie true valide false invalide</returns>
        public bool ControlerSaisie() {
            bool bRet = true;
            errorProvider.Clear();
            // The single & does not short-circuit, so ControlerID and ControlerPwd both always run
            // and both fields get their error icon in one pass. With && an empty identifier would
            // hide the password error.
            bRet = bRet & ControlerID() & ControlerPwd();
            return bRet;
        }

        public class ComboBoxItem<T> {
            public string Finess;
            public string RaisonSociale;
            public T Value;

            public ComboBoxItem(string finess, string raisonsociale, T value) {
                Finess = finess;
                RaisonSociale = raisonsociale;
                Value = value;
            }

            public override string ToString() {
                // A null RaisonSociale is shown as empty. For example, Finess "123" with no name
                // gives "123 ", with a trailing space.
                string raisonsociale = RaisonSociale == null ? string.Empty : RaisonSociale;
                return Finess + " " + raisonsociale;
            }
        }

        public async Task<bool> ControlerConnexion() {
            errorProvider.Clear();

            try {
                return await connexionSrv.Authentifier(txtIdentification.Text, txtPassword.Text);
             }
            catch (HttpRequestException httpRequestException) {
                // The inner exception message is appended because the outer HttpRequestException
                // message often carries little detail. The same text is shown in the box and on
                // both fields.
                string errormessage = "Erreur de connexion au service : \r\n " + httpRequestException.Message;
                if (httpRequestException.InnerException != null) {
                    errormessage += "\r\nDetail Inner : " + httpRequestException.InnerException.Message;
                }
                MessageBox.Show(errormessage, "Erreur Service", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                errorProvider.SetError(txtIdentification, errormessage);
                errorProvider.SetError(txtPassword, errormessage);
                return false;
            } catch (Exception e) {
                MessageBox.Show(e.Message, "Erreur Service", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                errorProvider.SetError(txtIdentification, e.Message);
                errorProvider.SetError(txtPassword, e.Message);
                return false;
            }
        }

        /// <summary>
        ///  récupérer les profils à partir du protail Druide
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RecupererProfils() {
            errorProvider.Clear();

            try {
                bool ok = await connexionSrv.GetProfils(txtIdentification.Text, txtPassword.Text);

                // Awaiting Task.FromResult gives back ok unchanged. The method returns the
                // GetProfils result, or false after showing the error.
                return await Task.FromResult(ok);
            } 
            catch (Exception e) {
                MessageBox.Show(e.Message, "Erreur Service", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                errorProvider.SetError(txtIdentification, e.Message);
                errorProvider.SetError(txtPassword, e.Message);
                return await Task.FromResult(false);
            }
        }
        //===============================================================================================================================================
        /// <summary>
        /// Controle de saisie de l'identifiant
        /// </summary>
        /// <returns>boolean sur la chaine de l'identifiant</returns>
        private bool ControlerID() {
            // Trim makes a whitespace-only identifier count as empty. The untrimmed Text is still
            // what gets sent to the service.
            if (txtIdentification.Text.Trim() == string.Empty) {
                errorProvider.SetError(txtIdentification, "Nom d'identification requis !");
                return false;
            } else {
                // Setting an empty message removes the error icon for this field.
                errorProvider.SetError(txtIdentification, "");
                return true;
            }
        }


        //===============================================================================================================================================
        /// <summary>
        /// Controle de saisie du mot de passe
        /// </summary>
        /// <returns>boolean sur la chaine du mot de passe</returns>
        private bool ControlerPwd() {
            if (txtPassword.Text.Trim() == string.Empty) {
                errorProvider.SetError(txtPassword, "Mot de passe requis !");
                return false;
            } else {
                errorProvider.SetError(txtPassword, "");
                return true;
            }
        }
        //===============================================================================================================================================
        /// <summary>
        /// Controller le formulairee load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FrmConnexion_Load(object sender, EventArgs e) {
 
            // The proxy is given to the updater only when ready is true. Otherwise AutoUpdater
            // keeps its own default.
            var (systemProxy, ready) = Tools.GetDruidesProxy();

            if (ready) {
                AutoUpdater.Proxy = systemProxy;
            }

            AutoUpdater.RunUpdateAsAdmin = false;
            AutoUpdater.UpdateFormSize = new Size(1000, 700);
            // Mandatory makes the update form impossible to skip when an update is found. The
            // updater starts before the fields are filled.
            AutoUpdater.Mandatory = true;
            AutoUpdater.Start(Tools.DruidesUpdateURL);
     
            txtIdentification.Text = Properties.Settings.Default.userID;
            txtPassword.Text = "";

            // When a saved identifier is restored, focus goes straight to the password field.
            if (!string.IsNullOrEmpty(txtIdentification.Text)) {
                txtPassword.Select();
            }

            // This is an exact string comparison with the configured path. Any other value,
            // including a missing key, selects Valid.
            if (System.Configuration.ConfigurationManager.AppSettings["CommandLocation"] == @".\Command\") {
                RadProd.Checked = true;
                ConnexionInfos.EnvPmsi = TypeEnv.PROD;
            } else {
                RadValid.Checked = true;
                ConnexionInfos.EnvPmsi = TypeEnv.VALID;
            }        

            // The group is hidden by default and shown again only for DRUIDES logins further down.
            groupBoxListeProfil.Visible = false;

            pictureBoxVoirMdp.Image = Properties.Resources.ShowPwd;
            txtPassword.PasswordChar = '*';

            toolTipConnexion.SetToolTip(btnSupprimerInfoConnexion, "Réinitialisation des informations de connexion.");
            toolTipConnexion.SetToolTip(btCheckIdentification, "Contrôle complet de la connexion PMSIFacile2, avec les services DRUIDES PMSI.");
            toolTipConnexion.SetToolTip(pictureBoxVoirMdp, "Afficher le mot de passe en clair.");
           

            string loginwindows = System.Security.Principal.WindowsIdentity.GetCurrent().Name.ToUpper();

            // This block runs after the CommandLocation block and sets EnvPmsi again, so the
            // Windows login decides the final environment. Only accounts whose upper-cased name
            // starts with DRUIDES see the environment group and start on Devel. All others are
            // forced back to Prod.
            if (loginwindows.StartsWith(@"DRUIDES")) {
                RadDevel.Checked = true;
                ConnexionInfos.EnvPmsi = TypeEnv.DEVEL;
                groupBoxListeProfil.Visible = true;
            } else {
                RadProd.Checked = true;
                ConnexionInfos.EnvPmsi = TypeEnv.PROD;
                groupBoxListeProfil.Visible = false;
            }

        }


        //===============================================================================================================================================
        /// <summary>
        /// Radio button controle de l'environnement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadProd_CheckedChanged(object sender, EventArgs e) {
            ConnexionInfos.EnvPmsi = TypeEnv.PROD;
        }


        //===============================================================================================================================================
        /// <summary>
        /// Radio button controle de l'environnement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadValid_CheckedChanged(object sender, EventArgs e) {
            ConnexionInfos.EnvPmsi = TypeEnv.VALID;
        }

        //===============================================================================================================================================
        /// <summary>
        /// Radio button controle de l'environnement
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadDevel_CheckedChanged(object sender, EventArgs e) {
            ConnexionInfos.EnvPmsi = TypeEnv.DEVEL;
        }

        //===============================================================================================================================================
        /// <summary>
        /// Controle de l'événement sur identifiant possible de soumettre avec la touche clavier entrer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtIdentification_KeyPress(object sender, KeyPressEventArgs e) {
            // Enter submits from the identifier field only when no check is running. This prevents
            // a second concurrent sign-in.
            if (e.KeyChar == Convert.ToChar(Keys.Return) && m_bVerifInitial == false) {
                btCheckIdentification_Click(sender, e);
            }
        }
        //===============================================================================================================================================
        /// <summary>
        /// Controle de l'événement sur pwd possible de soumettre avec la touche clavier entrer
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_KeyPress(object sender, KeyPressEventArgs e) {
            // Same rule as the identifier field: Enter starts a sign-in only if none is already
            // running.
            if (e.KeyChar == Convert.ToChar(Keys.Return) && m_bVerifInitial == false) {
                btCheckIdentification_Click(sender, e);
            }
        }

        //===============================================================================================================================================
        /// <summary>
        /// Affichage du mot de passe en clair
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pictureBoxVoirMdp_Click(object sender, EventArgs e) {
            m_bPwdVisible = !m_bPwdVisible;
            if (m_bPwdVisible) {
                // PasswordChar 0 turns masking off, so the password shows in clear.
                txtPassword.PasswordChar = (char)0;
                toolTipConnexion.SetToolTip(pictureBoxVoirMdp, "Masquer le contenu du mot de passe.");
            } else {
                txtPassword.PasswordChar = '*';
                toolTipConnexion.SetToolTip(pictureBoxVoirMdp, "Afficher le mot de passe en clair.");
            }

        }

        //===============================================================================================================================================
        /// <summary>
        /// Controle l'etat du formulaire pour modifier l'image active et desactive
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtPassword_EnabledChanged(object sender, EventArgs e) {
            // The show-password picture follows the enabled state of the password field, so it is
            // hidden whenever the field cannot be edited.
            pictureBoxVoirMdp.Visible = txtPassword.Enabled;
        }

        //===============================================================================================================================================
        /// <summary>
        /// Contrôle de la connexion aux services avec l'identifiant et le mot de passe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonStatutService_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
                // Unlike ControlerSaisie, && short-circuits here. When the identifier is empty,
                // only its error is shown and the password is not checked.
                if (ControlerID() && ControlerPwd())
                {
         
                    // The password is encrypted before it is passed to CheckConnection. The result
                    // text is shown with the host as the caption.
                    MessageBox.Show(Tools.CheckConnection( txtIdentification.Text,  Quatevia.Security.Cryptography.SecurityUtilsQuatevia.EncryptString_RSA(txtPassword.Text)), Tools.DruidesHost);
                }
            Cursor.Current = Cursors.Default;

        }

        //===============================================================================================================================================
        /// <summary>
        /// Soumettre les informations de connexion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btCheckIdentification_Click(object sender, EventArgs e) {
            // This flag blocks the Enter key handlers and a second click while a sign-in is in
            // progress. The finally block clears it on every path, including when the main window
            // closes or an exception is thrown.
            if (m_bVerifInitial) return;
            m_bVerifInitial = true;
            errorProvider.Clear();

            try {
                // The environment is read again from the radio buttons at submit time. EnvPmsi
                // therefore matches the visible choice even if a CheckedChanged event set it to
                // another value earlier.
                if (RadProd.Checked) {
                    ConnexionInfos.EnvPmsi = TypeEnv.PROD;
                } else if (RadValid.Checked) {
                    ConnexionInfos.EnvPmsi = TypeEnv.VALID;
                } else if (RadDevel.Checked) {
                    ConnexionInfos.EnvPmsi = TypeEnv.DEVEL;
                }

                var envconsole = System.Environment.OSVersion;
                string systemenv = envconsole.VersionString + "  Version :  " + versionwindows(envconsole);


                if (ControlerSaisie()) {

                    Application.UseWaitCursor = true;

                    // ControlerConnexion catches every exception and returns false. Because of
                    // that, the next line always runs and the wait cursor is always reset.
                    bool result = await ControlerConnexion();
                    Application.UseWaitCursor = false;
                    if (result) {

                        // The login form is hidden, not closed, before the main window opens.
                        // Closing it here would end the application if this is the main form.
                        // Close runs only after the modal FrmGallanex dialog returns.
                        Hide();
                        // Donner dans les settings UserID PWD
                        Properties.Settings.Default.userID = txtIdentification.Text;
                        // Only the RSA-encrypted password goes into the settings. The identifier
                        // is stored as typed.
                        Properties.Settings.Default.pwd = Quatevia.Security.Cryptography.SecurityUtilsQuatevia.EncryptString_RSA(txtPassword.Text);

                        FrmGallanex frmalice = new FrmGallanex();
                        frmalice.ShowDialog();
                        
            
                        Close();
                    }                        
                }
            } finally {
                m_bVerifInitial = false;
            }
        }

        /// <summary>
        ///  trouve la version de poste windows génèrique à adapter
        /// </summary>
        /// <param name="osVersion"></param>
        /// <returns></returns>
        private string versionwindows(OperatingSystem osVersion) {

            // Only major and minor are compared. For example, 10.0 covers Windows 10, Windows 11
            // and the listed servers. The version reported by Environment.OSVersion on .NET
            // Framework depends on the application manifest.
            string osinfos = osVersion.Version.Major + "." + osVersion.Version.Minor;

            switch (osinfos) {
                case "10.0" : return "Microsoft Windows 11/10/Server 2019/Server 2016";
                case "6.3" : return "Microsoft Windows 8.1 Pro/Enterprise Edition";
                case "6.2" : return "Microsoft Windows 8";
                case "6.1" : return "Microsoft Windows 7";
                case "6.0" : return "Microsoft Windows Vista 32 et 64bits";
                case "5.2" : return "Microsoft Windows Server 2003";
                case "5.1" : return "Microsoft Windows NT 5.1";
                case "5.0" : return "Microsoft Windows NT 5.0";

                // Any pair not listed, such as 6.4, gives "OS Unknown".
                default : return "OS Unknown";
            }
        }

        //===============================================================================================================================================
        /// <summary>
        /// Supprimer les informations de connexion par défaut
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSupprimerInfoConnexion_Click(object sender, EventArgs e) {
            // Efface les informations de configuration
            DruidesInfos.FinessPmsi = string.Empty;
            // Clearing the stored encoded credentials and profiles makes the next sign-in start
            // from scratch.
            ConnexionInfos.EncodeLoginPwd = string.Empty;
            Profils.LstProfils.Clear();

            txtIdentification.Text = string.Empty;
            txtPassword.Text = string.Empty;
            panelConnexion.Enabled = true;

            // The button disables itself after one use. Nothing in this form enables it again.
            btnSupprimerInfoConnexion.Enabled = false;
        }

        //===============================================================================================================================================
        /// <summary>
        /// va à la form parametre
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void linkLabelParametre_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            FrmParamConnexion paramconnexion = new FrmParamConnexion();
            // envoyer les parametres vers le formulaire parametre FrmParamConnexion
            paramconnexion.login = txtIdentification.Text;
            // The password is passed to the parameter form as typed, not encrypted.
            paramconnexion.pwd = txtPassword.Text;
            paramconnexion.ShowDialog();
            paramconnexion.Dispose();
        }
    }
}
