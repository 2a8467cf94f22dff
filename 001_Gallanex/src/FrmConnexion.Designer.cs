namespace Gallanex {
    partial class FrmConnexion {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmConnexion));
            this.panelConnexion = new System.Windows.Forms.Panel();
            this.buttonStatutService = new System.Windows.Forms.Button();
            this.pictureBoxVoirMdp = new System.Windows.Forms.PictureBox();
            this.linkLabelParametre = new System.Windows.Forms.LinkLabel();
            this.labelIdentification = new System.Windows.Forms.Label();
            this.labelMotDePasse = new System.Windows.Forms.Label();
            this.btCheckIdentification = new System.Windows.Forms.Button();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.txtIdentification = new System.Windows.Forms.TextBox();
            this.labelSousTitre = new System.Windows.Forms.Label();
            this.labelTitre = new System.Windows.Forms.Label();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.groupBoxListeProfil = new System.Windows.Forms.GroupBox();
            this.RadDevel = new System.Windows.Forms.RadioButton();
            this.RadValid = new System.Windows.Forms.RadioButton();
            this.RadProd = new System.Windows.Forms.RadioButton();
            this.toolTipConnexion = new System.Windows.Forms.ToolTip(this.components);
            this.btnSupprimerInfoConnexion = new System.Windows.Forms.Button();
            this.panelConnexion.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVoirMdp)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.groupBoxListeProfil.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelConnexion
            // 
            this.panelConnexion.BackColor = System.Drawing.Color.FromArgb(239, 240, 255);
            this.panelConnexion.Controls.Add(this.buttonStatutService);
            this.panelConnexion.Controls.Add(this.pictureBoxVoirMdp);
            this.panelConnexion.Controls.Add(this.linkLabelParametre);
            this.panelConnexion.Controls.Add(this.labelIdentification);
            this.panelConnexion.Controls.Add(this.labelMotDePasse);
            this.panelConnexion.Controls.Add(this.btCheckIdentification);
            this.panelConnexion.Controls.Add(this.txtPassword);
            this.panelConnexion.Controls.Add(this.txtIdentification);
            this.panelConnexion.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.panelConnexion.Location = new System.Drawing.Point(4, 59);
            this.panelConnexion.Name = "panelConnexion";
            this.panelConnexion.Size = new System.Drawing.Size(546, 168);
            this.panelConnexion.TabIndex = 0;
            // 
            // buttonStatutService
            // 
            this.buttonStatutService.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.buttonStatutService.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.buttonStatutService.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonStatutService.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonStatutService.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.buttonStatutService.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonStatutService.ImageIndex = 2;
            this.buttonStatutService.Location = new System.Drawing.Point(100, 118);
            this.buttonStatutService.Name = "buttonStatutService";
            this.buttonStatutService.Size = new System.Drawing.Size(146, 35);
            this.buttonStatutService.TabIndex = 30;
            this.buttonStatutService.Text = "Statut service";
            this.buttonStatutService.UseCompatibleTextRendering = true;
            this.buttonStatutService.UseVisualStyleBackColor = false;
            this.buttonStatutService.Click += new System.EventHandler(this.buttonStatutService_Click);
            // 
            // pictureBoxVoirMdp
            // 
            this.pictureBoxVoirMdp.Image = global::Gallanex.Properties.Resources.ShowPwd;
            this.pictureBoxVoirMdp.Location = new System.Drawing.Point(422, 54);
            this.pictureBoxVoirMdp.Name = "pictureBoxVoirMdp";
            this.pictureBoxVoirMdp.Size = new System.Drawing.Size(33, 21);
            this.pictureBoxVoirMdp.TabIndex = 27;
            this.pictureBoxVoirMdp.TabStop = false;
            this.pictureBoxVoirMdp.Click += new System.EventHandler(this.pictureBoxVoirMdp_Click);
            // 
            // linkLabelParametre
            // 
            this.linkLabelParametre.AutoSize = true;
            this.linkLabelParametre.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelParametre.Location = new System.Drawing.Point(97, 93);
            this.linkLabelParametre.Name = "linkLabelParametre";
            this.linkLabelParametre.Size = new System.Drawing.Size(149, 15);
            this.linkLabelParametre.TabIndex = 19;
            this.linkLabelParametre.TabStop = true;
            this.linkLabelParametre.Text = "Paramètres de connexion";
            this.linkLabelParametre.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabelParametre.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelParametre_LinkClicked);
            // 
            // labelIdentification
            // 
            this.labelIdentification.AutoSize = true;
            this.labelIdentification.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelIdentification.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.labelIdentification.Location = new System.Drawing.Point(71, 14);
            this.labelIdentification.Name = "labelIdentification";
            this.labelIdentification.Size = new System.Drawing.Size(119, 19);
            this.labelIdentification.TabIndex = 16;
            this.labelIdentification.Text = "Identifiant :";
            // 
            // labelMotDePasse
            // 
            this.labelMotDePasse.AutoSize = true;
            this.labelMotDePasse.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMotDePasse.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.labelMotDePasse.Location = new System.Drawing.Point(71, 54);
            this.labelMotDePasse.Name = "labelMotDePasse";
            this.labelMotDePasse.Size = new System.Drawing.Size(140, 19);
            this.labelMotDePasse.TabIndex = 15;
            this.labelMotDePasse.Text = "Mot de passe :";
            // 
            // btCheckIdentification
            // 
            this.btCheckIdentification.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btCheckIdentification.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btCheckIdentification.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btCheckIdentification.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btCheckIdentification.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.btCheckIdentification.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btCheckIdentification.ImageIndex = 2;
            this.btCheckIdentification.Location = new System.Drawing.Point(305, 118);
            this.btCheckIdentification.Name = "btCheckIdentification";
            this.btCheckIdentification.Size = new System.Drawing.Size(146, 35);
            this.btCheckIdentification.TabIndex = 4;
            this.btCheckIdentification.Text = "Connexion";
            this.btCheckIdentification.UseCompatibleTextRendering = true;
            this.btCheckIdentification.UseVisualStyleBackColor = false;
            this.btCheckIdentification.Click += new System.EventHandler(this.btCheckIdentification_Click);
            // 
            // txtPassword
            // 
            this.txtPassword.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.txtPassword.Location = new System.Drawing.Point(245, 53);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new System.Drawing.Size(211, 23);
            this.txtPassword.TabIndex = 3;
            this.txtPassword.EnabledChanged += new System.EventHandler(this.txtPassword_EnabledChanged);
            this.txtPassword.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtPassword_KeyPress);
            // 
            // txtIdentification
            // 
            this.txtIdentification.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.txtIdentification.Location = new System.Drawing.Point(245, 13);
            this.txtIdentification.Name = "txtIdentification";
            this.txtIdentification.Size = new System.Drawing.Size(211, 23);
            this.txtIdentification.TabIndex = 2;
            this.txtIdentification.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIdentification_KeyPress);
            // 
            // labelSousTitre
            // 
            this.labelSousTitre.BackColor = System.Drawing.Color.FromArgb(180, 144, 128);
            this.labelSousTitre.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelSousTitre.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.labelSousTitre.Location = new System.Drawing.Point(4, 39);
            this.labelSousTitre.Name = "labelSousTitre";
            this.labelSousTitre.Size = new System.Drawing.Size(546, 22);
            this.labelSousTitre.TabIndex = 12;
            this.labelSousTitre.Text = "Connexion aux services PMSI";
            this.labelSousTitre.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelTitre
            // 
            this.labelTitre.BackColor = System.Drawing.Color.FromArgb(180, 144, 128);
            this.labelTitre.Font = new System.Drawing.Font("Segoe UI", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitre.ForeColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.labelTitre.Location = new System.Drawing.Point(4, 5);
            this.labelTitre.Name = "labelTitre";
            this.labelTitre.Size = new System.Drawing.Size(546, 31);
            this.labelTitre.TabIndex = 11;
            this.labelTitre.Text = "GALLANEX";
            this.labelTitre.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // groupBoxListeProfil
            // 
            this.groupBoxListeProfil.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.groupBoxListeProfil.Controls.Add(this.RadDevel);
            this.groupBoxListeProfil.Controls.Add(this.RadValid);
            this.groupBoxListeProfil.Controls.Add(this.RadProd);
            this.groupBoxListeProfil.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.groupBoxListeProfil.Location = new System.Drawing.Point(4, 229);
            this.groupBoxListeProfil.Name = "groupBoxListeProfil";
            this.groupBoxListeProfil.Size = new System.Drawing.Size(169, 42);
            this.groupBoxListeProfil.TabIndex = 20;
            this.groupBoxListeProfil.TabStop = false;
            this.groupBoxListeProfil.Text = "Environnement";
            // 
            // RadDevel
            // 
            this.RadDevel.AutoSize = true;
            this.RadDevel.Location = new System.Drawing.Point(110, 16);
            this.RadDevel.Name = "RadDevel";
            this.RadDevel.Size = new System.Drawing.Size(54, 19);
            this.RadDevel.TabIndex = 2;
            this.RadDevel.Text = "Devel";
            this.RadDevel.UseVisualStyleBackColor = true;
            this.RadDevel.CheckedChanged += new System.EventHandler(this.RadDevel_CheckedChanged);
            // 
            // RadValid
            // 
            this.RadValid.AutoSize = true;
            this.RadValid.Location = new System.Drawing.Point(56, 16);
            this.RadValid.Name = "RadValid";
            this.RadValid.Size = new System.Drawing.Size(50, 19);
            this.RadValid.TabIndex = 1;
            this.RadValid.Text = "Valid";
            this.RadValid.UseVisualStyleBackColor = true;
            this.RadValid.CheckedChanged += new System.EventHandler(this.RadValid_CheckedChanged);
            // 
            // RadProd
            // 
            this.RadProd.AutoSize = true;
            this.RadProd.Checked = true;
            this.RadProd.Location = new System.Drawing.Point(6, 16);
            this.RadProd.Name = "RadProd";
            this.RadProd.Size = new System.Drawing.Size(50, 19);
            this.RadProd.TabIndex = 0;
            this.RadProd.TabStop = true;
            this.RadProd.Text = "Prod";
            this.RadProd.UseVisualStyleBackColor = true;
            this.RadProd.CheckedChanged += new System.EventHandler(this.RadProd_CheckedChanged);
            // 
            // btnSupprimerInfoConnexion
            // 
            this.btnSupprimerInfoConnexion.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSupprimerInfoConnexion.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.btnSupprimerInfoConnexion.Enabled = false;
            this.btnSupprimerInfoConnexion.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.btnSupprimerInfoConnexion.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSupprimerInfoConnexion.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSupprimerInfoConnexion.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.btnSupprimerInfoConnexion.Image = ((System.Drawing.Image)(resources.GetObject("btnSupprimerInfoConnexion.Image")));
            this.btnSupprimerInfoConnexion.Location = new System.Drawing.Point(510, 233);
            this.btnSupprimerInfoConnexion.Margin = new System.Windows.Forms.Padding(4);
            this.btnSupprimerInfoConnexion.Name = "btnSupprimerInfoConnexion";
            this.btnSupprimerInfoConnexion.Size = new System.Drawing.Size(39, 33);
            this.btnSupprimerInfoConnexion.TabIndex = 25;
            this.btnSupprimerInfoConnexion.UseCompatibleTextRendering = true;
            this.btnSupprimerInfoConnexion.UseVisualStyleBackColor = false;
            this.btnSupprimerInfoConnexion.Click += new System.EventHandler(this.btnSupprimerInfoConnexion_Click);
            // 
            // FrmConnexion
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(255, 255, 255);
            this.ClientSize = new System.Drawing.Size(554, 276);
            this.Controls.Add(this.btnSupprimerInfoConnexion);
            this.Controls.Add(this.groupBoxListeProfil);
            this.Controls.Add(this.panelConnexion);
            this.Controls.Add(this.labelSousTitre);
            this.Controls.Add(this.labelTitre);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(95, 88, 112);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrmConnexion";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Connexion";
            this.Load += new System.EventHandler(this.FrmConnexion_Load);
            this.panelConnexion.ResumeLayout(false);
            this.panelConnexion.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxVoirMdp)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.groupBoxListeProfil.ResumeLayout(false);
            this.groupBoxListeProfil.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Panel panelConnexion;
        private System.Windows.Forms.Label labelSousTitre;
        private System.Windows.Forms.Label labelTitre;
        private System.Windows.Forms.Label labelMotDePasse;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.TextBox txtIdentification;
        private System.Windows.Forms.Button btCheckIdentification;
        private System.Windows.Forms.Label labelIdentification;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.LinkLabel linkLabelParametre;
        private System.Windows.Forms.GroupBox groupBoxListeProfil;
        private System.Windows.Forms.RadioButton RadDevel;
        private System.Windows.Forms.RadioButton RadValid;
        private System.Windows.Forms.RadioButton RadProd;
        private System.Windows.Forms.Button btnSupprimerInfoConnexion;
        private System.Windows.Forms.ToolTip toolTipConnexion;
        private System.Windows.Forms.PictureBox pictureBoxVoirMdp;
        private System.Windows.Forms.Button buttonStatutService;
    }
}
