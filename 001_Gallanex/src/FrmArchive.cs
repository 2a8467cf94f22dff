/*
 * Lets the user choose the folder that holds anonymised export files for one field, status, period
 * and year, checks that the expected files are there, and stores that folder in user settings.
 * Loading fetches import profiles through ConnexionSrv and trims the shared Profils list in place
 * to those listing Correspondance.Champ. It then sets the heading and fills lblchemin from the
 * pathArchive checkbox through SelectDefaultDirectoryArchive. The load warning and the save button
 * both read the folder from lblchemin and the FLUX_PMSI value from ImporterSrv.ChargerInfoPMSI.
 * Load and save both read Correspondance, which only the parameterised constructor sets.
 */
#pragma warning disable 1591

using Gallanex.SERVICE;
using Quatevia.ePMSI;
using Quatevia.ePMSI.ePmsiInfo;
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Reflection;
using static Quatevia.ePMSI.ePmsiInfo.EnumParamEpmsi;
using static Gallanex.SERVICE.RcvSrv;
using Quatevia.ePMSI.RestClient.Infos;
using System.Net;

namespace Gallanex
{
    /// <summary>
    /// Formulaire archive.
    /// </summary>
    public class FrmArchive : System.Windows.Forms.Form
    {
        private readonly ImporterSrv importerSrv = new ImporterSrv();
        /// <summary>
        /// Created in both constructors and used only by RecupererProfils.
        /// </summary>
        private ConnexionSrv ConnexionSrv;
        /// <summary>
        /// Used as the key for every ChargerInfoPMSI lookup, whatever the perimeter.
        /// </summary>
        private string finessIPE;
        /// <summary>
        /// Read only for the heading, when Correspondance.PerimetreSPDS is false.
        /// </summary>
        private string finessGEO;
        private Correspondance Correspondance;
        private int periode;
        private EnumParamEpmsi.StatutEtab statut;
        #region "COMPOSANTS"
        /// <summary>
        /// Pairs a FINESS code and raison sociale with a typed payload. ToString gives "code -
        /// name", e.g. Finess "123" with a null RaisonSociale gives "123 - ".
        /// </summary>
        public class ComboBoxItem<T>
        {
            public string Finess;
            public string RaisonSociale;
            public T Value;

            public ComboBoxItem(string finess, string raisonsociale, T value)
            {
                Finess = finess;
                RaisonSociale = raisonsociale;
                Value = value;
            }

            public override string ToString()
            {
                var raisonsociale = RaisonSociale == null ? string.Empty : RaisonSociale;
                return Finess + " - " + raisonsociale;
            }
        }
        #endregion "COMPOSANTS"

        /// <summary>
        /// Leaves Correspondance null, and FrmArchive_Load reads it.
        /// </summary>
        public FrmArchive()
            : base()
        {
            // Requis pour la prise en charge du Concepteur Windows Forms
            InitializeComponent();
            ConnexionSrv =  new ConnexionSrv();
        }

        /// <summary>
        /// Stores the context before InitializeComponent. The Load event fires only once the form
        /// is shown, so these fields are set by then.
        /// </summary>
        public FrmArchive(Correspondance corresp,
                          int _periode,
                          string _finessIPE,
                          string _finessGEO,
                          StatutEtab _statut)
            : base()
        {
            this.Correspondance = corresp;
            this.finessIPE = _finessIPE;
            this.finessGEO = _finessGEO;
            this.statut = _statut;
            this.periode = _periode;

            // Requis pour la prise en charge du Concepteur Windows Forms
            InitializeComponent();
            ConnexionSrv = new ConnexionSrv();
        }

        #region "EVENTS"
        private async void FrmArchive_Load(object sender, EventArgs e)
        {
            // ServicePointManager is process-wide, so this also applies to every later connection
            // in the application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.Text = Quatevia.Securite.Util.StringExt.strTitre + Correspondance.Libelle + " )";

            AffecterLibelle();
            
            // A false result, including one after an exception caught in RecupererProfils, skips
            // the filtering but still sets up the folder and heading.
            if (await RecupererProfils())
            {

                //ne garde uniquement les champs de correspondance
                for (int i = Profils.LstProfils.Count - 1; i >= 0; i--)
                {
                    // The loop runs from the end so that RemoveAt(i) only shifts entries already
                    // visited. With three profiles, removing index 2 leaves indexes 0 and 1
                    // unchanged.
                    bool exist = false;

                    foreach (EnumParamEpmsi.ChampPMSI item in Profils.LstProfils[i].LstChamps)
                    {
                        if (item == this.Correspondance.Champ)
                            exist = true;
                    }
                    // A profile is kept as soon as any entry in its LstChamps equals
                    // Correspondance.Champ.
                    if (!exist)
                        Profils.LstProfils.RemoveAt(i);
                }
                //aucun profil pour le champ et le statut
                if (Profils.LstProfils == null || Profils.LstProfils.Count == 0)
                {
                    // Returning here skips the folder default and heading, so lblchemin stays
                    // empty and the labels keep their designer text.
                    System.Windows.Forms.Application.UseWaitCursor = false;
                    MessageBox.Show("Aucun profil dʼimportation disponible");
                    return;
                }
            }

            // Applies the designer's checked state. The handler ignores sender and e, so nulls are
            // accepted.
            pathArchive_CheckedChanged(null, null);

            RepDestination.Text = "";
            // Champ, statut, periode and Annee are joined with no separator. The enums print by
            // name.
            if (Correspondance.PerimetreSPDS)
                RepDestination.Text = string.Format("Sauvegarde des infos {0}{1}{2}{3} pour FINESS IPE {4}",
                    Correspondance.Champ,
                    this.statut,
                    this.periode,
                    Correspondance.Annee,
                    finessIPE);
            else
                RepDestination.Text = string.Format("Sauvegarde des infos {0}{1}{2}{3} pour FINESS Géo {4}",
                    Correspondance.Champ,
                    this.statut,
                    this.periode,
                    Correspondance.Annee,
                    finessGEO);

            

            var importerSrv = new ImporterSrv();

            // If the lookup or the dictionary access throws, the exception is swallowed and label1
            // keeps its text.
            try
            {
                var info = importerSrv.ChargerInfoPMSI(finessIPE,
                                                    Correspondance.Annee.ToString(),
                                                    periode.ToString(),
                                                    statut.ToString(),
                                                    Correspondance.Champ);
                if (info.InfosPMSI != null)
                {
                    // The file name is the folder, a backslash, the FLUX_PMSI value and "T2A.zip".
                    // For example, folder C:\x with value F1 gives C:\x\F1T2A.zip.
                    if (!File.Exists(lblchemin.Text + "\\" + info.InfosPMSI["FLUX_PMSI"]?.ToString()+ "T2A.zip"))
                    {
                        label1.Text = string.Format("!!Les données ont déjà fait l'objet d'une anonymisation le {0} -pour restituer la version non anonymisée, vous devez alimenter le répertoire {1} avec le fichier {2} fourni en sortie de votre requêteur SAS!!", info.InfosPMSI["FLUX_PMSI"], lblchemin.Text, info.InfosPMSI["FLUX_PMSI"] + "T2A.zip");
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion "EVENTS"

        #region "Fonctions métier"
        /// <summary>
        /// Builds "title - version x.y.z.w" from the assembly title attribute and the assembly
        /// version.
        /// </summary>
        public string RenvoiTitreFenetre()
        {
            Assembly assembly = GetType().Assembly;
            string strAppli = GetAssemblyAttribute<AssemblyTitleAttribute>(t => t.Title);
            string strVersion = assembly.GetName().Version.ToString();
            return strAppli + " - version " + strVersion;
        }

        /// <summary>
        /// Passes the assembly's attribute of type T to the selector. If the attribute is absent,
        /// the selector receives null.
        /// </summary>
        private static string GetAssemblyAttribute<T>(Func<T, string> value) where T : Attribute
        {
            return value.Invoke((T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T)));
        }

        /// <summary>
        /// Recuperer les profils
        /// </summary>
        public async Task <bool> RecupererProfils()
        {
            try
            {
                 // The result comes from ConnexionSrv.GetProfils using the user ID and password
                 // stored in settings.
                 return await Task.FromResult(await ConnexionSrv.GetProfils(Properties.Settings.Default.userID, Properties.Settings.Default.pwd));
            }
            catch(Exception ex)
            { MessageBox.Show(ex.Message, "ERREUR", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                // The error is shown first, and the returned false makes FrmArchive_Load skip
                // profile filtering.
                return await Task.FromResult(false);
            }
        }
        #endregion "Fonctions Métier"

        #region "Fonctions"
        private void FrmArchive_FormClosing(object sender, FormClosingEventArgs e)
        {
            LibererRessources();
        }

        private void AffecterLibelle()
        {

        }

        private void LibererRessources()
        {

        }

        #endregion "Fonctions"

        /// <summary>
        /// When checked, a fixed folder under the roaming AppData is used and browsing is disabled.
        /// When unchecked, the saved per-field folder is used and the browse button and text box
        /// become editable. Each toggle overwrites whatever was typed in lblchemin.
        /// </summary>
        private void pathArchive_CheckedChanged(object sender, EventArgs e)
        {
            btnRepertoire.Enabled = !pathArchive.Checked;
            lblchemin.Enabled = btnRepertoire.Enabled;

            SelectDefaultDirectoryArchive();
        }        
        
        /// <summary>
        /// Only OK replaces the path, so cancelling keeps the current text.
        /// </summary>
        private void btnRepertoire_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog(this) == DialogResult.OK)
            {
                lblchemin.Text= folderBrowserDialog1.SelectedPath;
            }
        }

        /// <summary>
        /// Reloads the info, then requires an existing folder and, in it, the .anondone marker
        /// file. The first file check fails only when both the zip and the marker are missing. A
        /// folder holding only the zip passes that check and stops at the second, with the
        /// .anondone message.
        /// </summary>
        private void btnArchiver_Click(object sender, EventArgs e)
        {
            var importerSrv = new ImporterSrv();
            try
            {
                var iInfo = importerSrv.ChargerInfoPMSI(finessIPE,
                                                  Correspondance.Annee.ToString(),
                                                  periode.ToString(),
                                                  statut.ToString(),
                                                  Correspondance.Champ);
                if (iInfo.InfosPMSI != null)
                {
                    if (!System.IO.Directory.Exists(lblchemin.Text))
                    {
                        MessageBox.Show("Chemin de sauvegarde " + lblchemin.Text + " invalide", "ERREUR");
                        return;
                    }

                    if (!File.Exists(lblchemin.Text + "\\" + iInfo.InfosPMSI["FLUX_PMSI"]?.ToString() + "T2A.zip") && !File.Exists(lblchemin.Text + "\\" + iInfo.InfosPMSI["FLUX_PMSI"]?.ToString() + "T2A.anondone"))
                    {
                        MessageBox.Show("Le fichier " + lblchemin.Text + "\\" + iInfo.InfosPMSI["FLUX_PMSI"]?.ToString() + "T2A.zip n'existe pas", "ERREUR");
                        return;
                    }

                    if (!File.Exists(lblchemin.Text + "\\" + iInfo.InfosPMSI["FLUX_PMSI"]?.ToString() + "T2A.anondone"))
                    {
                        MessageBox.Show("Le fichier " + lblchemin.Text + "\\" + iInfo.InfosPMSI["FLUX_PMSI"]?.ToString() + "T2A.anondone n'existe pas", "ERREUR");
                        return;
                    }

                    //Sauvegarde du repertoire en cours
                    Properties.Settings.Default.pathArchive = lblchemin.Text;

                    if (Correspondance.Champ == ChampPMSI.HAD)
                    {
                        if (statut == StatutEtab.General)
                            Properties.Settings.Default.RepSauvAnonymiserHADDGF = lblchemin.Text;
                        else
                            Properties.Settings.Default.RepSauvAnonymiserHADOQN = lblchemin.Text;
                    }
                    else if (Correspondance.Champ == ChampPMSI.MCO)
                    {
                        if (statut == StatutEtab.General)
                            Properties.Settings.Default.RepSauvAnonymiserMCODGF = lblchemin.Text;
                        else
                            Properties.Settings.Default.RepSauvAnonymiserMCOOQN = lblchemin.Text;
                    }

                    // Settings are saved before Close, which then raises FormClosing.
                    Properties.Settings.Default.Save();
                    this.Close();
                }
                else
                {
                    // Reached when the lookup returns no InfosPMSI for this period and year.
                    MessageBox.Show("pas d'informations trouvées pour la période " + periode.ToString() + " en " + Correspondance.Annee.ToString(), "ERREUR");
                }
            }
            catch (Exception ex)
            {
                // Any exception from the lookup or the settings save is shown, and the form stays
                // open.
                MessageBox.Show(ex.Message, "ERREUR");
            }
        }

        /// <summary>
        /// Sélectionne le repertoire des fichiers anonymisés
        /// </summary>
        protected void SelectDefaultDirectoryArchive()
        {
            // Picks one of four folders from Champ, from whether statut is General (any other
            // status takes the OQN branch) and from the checkbox. A field other than HAD or MCO
            // leaves lblchemin unchanged.
            if (Correspondance.Champ == ChampPMSI.HAD)
            {
                if (statut == StatutEtab.General)
                {
                    if (pathArchive.Checked)
                    {
                        lblchemin.Text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gallanex\HADAnonymiser\DGF\";
                    }
                    else
                    {
                        lblchemin.Text = Properties.Settings.Default.RepSauvAnonymiserHADDGF;
                    }
                }
                else
                {
                    if (pathArchive.Checked)
                    {
                        lblchemin.Text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gallanex\HADANonymiser\OQN\";
                    }
                    else
                    {
                        lblchemin.Text = Properties.Settings.Default.RepSauvAnonymiserHADOQN;
                    }
                }
            }
            else if (Correspondance.Champ == ChampPMSI.MCO)
            {
                if (statut == StatutEtab.General)
                {
                    if (pathArchive.Checked)
                    {
                        lblchemin.Text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gallanex\MCOAnonymiser\DGF\";
                    }
                    else
                    {
                        lblchemin.Text = Properties.Settings.Default.RepSauvAnonymiserMCODGF;
                    }
                }
                else
                {
                    if (pathArchive.Checked)
                    {
                        lblchemin.Text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Gallanex\MCOAnonymiser\OQN\";
                    }
                    else
                    {
                        lblchemin.Text = Properties.Settings.Default.RepSauvAnonymiserMCOOQN;
                    }
                }
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Disposes the designer container only on explicit disposal, then lets the base form
        /// release its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmArchive));
            this.btnArchiver = new System.Windows.Forms.Button();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnRepertoire = new System.Windows.Forms.Button();
            this.lblchemin = new System.Windows.Forms.TextBox();
            this.pathArchive = new System.Windows.Forms.CheckBox();
            this.RepDestination = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnArchiver
            // 
            this.btnArchiver.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnArchiver.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnArchiver.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.btnArchiver.ForeColor = System.Drawing.Color.Black;
            this.btnArchiver.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnArchiver.Location = new System.Drawing.Point(652, 159);
            this.btnArchiver.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.btnArchiver.Name = "btnArchiver";
            this.btnArchiver.Size = new System.Drawing.Size(128, 30);
            this.btnArchiver.TabIndex = 23;
            this.btnArchiver.Text = "Enregistrer";
            this.btnArchiver.UseVisualStyleBackColor = true;
            this.btnArchiver.Click += new System.EventHandler(this.btnArchiver_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.RepDestination);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(784, 144);
            this.panel1.TabIndex = 34;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.FromArgb(180, 144, 128);
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.label1.Location = new System.Drawing.Point(0, 29);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(784, 29);
            this.label1.TabIndex = 38;
            this.label1.Text = "Chemin des fichiers anonymisés";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.btnRepertoire);
            this.groupBox1.Controls.Add(this.lblchemin);
            this.groupBox1.Controls.Add(this.pathArchive);
            this.groupBox1.Location = new System.Drawing.Point(4, 63);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(768, 78);
            this.groupBox1.TabIndex = 37;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Destination";
            // 
            // btnRepertoire
            // 
            this.btnRepertoire.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRepertoire.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnRepertoire.Image = ((System.Drawing.Image)(resources.GetObject("btnRepertoire.Image")));
            this.btnRepertoire.Location = new System.Drawing.Point(736, 37);
            this.btnRepertoire.Name = "btnRepertoire";
            this.btnRepertoire.Size = new System.Drawing.Size(26, 29);
            this.btnRepertoire.TabIndex = 14;
            this.btnRepertoire.UseVisualStyleBackColor = true;
            this.btnRepertoire.Click += new System.EventHandler(this.btnRepertoire_Click);
            // 
            // lblchemin
            // 
            this.lblchemin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblchemin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblchemin.Location = new System.Drawing.Point(0, 41);
            this.lblchemin.Name = "lblchemin";
            this.lblchemin.Size = new System.Drawing.Size(734, 25);
            this.lblchemin.TabIndex = 13;
            // 
            // pathArchive
            // 
            this.pathArchive.AutoSize = true;
            this.pathArchive.Checked = true;
            this.pathArchive.CheckState = System.Windows.Forms.CheckState.Checked;
            this.pathArchive.ForeColor = System.Drawing.Color.Black;
            this.pathArchive.Location = new System.Drawing.Point(6, 20);
            this.pathArchive.Name = "pathArchive";
            this.pathArchive.Size = new System.Drawing.Size(309, 21);
            this.pathArchive.TabIndex = 12;
            this.pathArchive.Text = "Sauvegarder en local dans mes documents";
            this.pathArchive.UseVisualStyleBackColor = true;
            this.pathArchive.CheckedChanged += new System.EventHandler(this.pathArchive_CheckedChanged);
            // 
            // RepDestination
            // 
            this.RepDestination.BackColor = System.Drawing.Color.FromArgb(180, 144, 128);
            this.RepDestination.Dock = System.Windows.Forms.DockStyle.Top;
            this.RepDestination.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.RepDestination.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.RepDestination.Location = new System.Drawing.Point(0, 0);
            this.RepDestination.Name = "RepDestination";
            this.RepDestination.Size = new System.Drawing.Size(784, 29);
            this.RepDestination.TabIndex = 14;
            this.RepDestination.Text = "Chemin des fichiers anonymisés";
            this.RepDestination.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FrmArchive
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(784, 197);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnArchiver);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.Name = "FrmArchive";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Anonymisation de fichiers PMSI - Gestion des envois nationaux";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FrmArchive_FormClosing);
            this.Load += new System.EventHandler(this.FrmArchive_Load);
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        #region Variables locales
        /// <summary>
        /// Disposed in Dispose when it is not null.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnArchiver;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label RepDestination;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button btnRepertoire;
        /// <summary>
        /// Its text is the folder read by the load warning, by the save checks and by the settings
        /// written on save.
        /// </summary>
        private System.Windows.Forms.TextBox lblchemin;
        /// <summary>
        /// Starts checked from the designer, so the first load selects the AppData folder.
        /// </summary>
        private System.Windows.Forms.CheckBox pathArchive;
        /// <summary>
        /// Keeps its designer text unless the load warning replaces it with the message about the
        /// missing zip.
        /// </summary>
        private System.Windows.Forms.Label label1;
        #endregion

    }
}
