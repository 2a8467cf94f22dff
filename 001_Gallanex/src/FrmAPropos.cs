/*
 * Sets up an About dialog: the constructor builds the controls, then replaces the window title,
 * product label and version label with values read from assembly metadata and inserted into
 * resource format strings. The product name is read from the executing assembly's product
 * attribute, while the title name and version are read from the entry assembly. Clicking the link
 * label starts a process on a resource string.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Gallanex
{
    public class FrmAPropos : Form
    {
        private IContainer components;

        private Label lblTitre;

        private Label lblProduct;

        private PictureBox picLogo;

        private Button btnFermer;

        private Label lblContact;

        private LinkLabel lblMail;

        private Label lblCopyright;

        private GroupBox grpEntete;

        public static string Product
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetAttributeValue<AssemblyProductAttribute>((AssemblyProductAttribute a) => a.Product);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FrmAPropos()
        {
            // InitializeComponent must run first, because it creates the labels and gives them
            // placeholder texts that the next three lines overwrite.
            InitializeComponent();
            Text = string.Format(Resources.my.Resources.FrmAPro_Form1_Load_Text, NomLogiciel);
            lblProduct.Text = Product;
            lblTitre.Text = string.Format(Resources.my.Resources.FrmApropos_lblTitre, AssemblyVersion);
        }

        public string NomLogiciel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Every occurrence of one resource string in the entry assembly's name is replaced
                // by another resource string.
                return Assembly.GetEntryAssembly().GetName().Name.Replace(Resources.my.Resources.Construction_Gallanex, Resources.my.Resources.Empty);
            }
        }

        public string AssemblyVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetAttributeValue<T>(Func<T, string> f) where T : Attribute
        {
            // Reads T from the executing assembly, which may differ from the entry assembly that
            // the other properties use.
            return f((T)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(T)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lblMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(Resources.my.Resources.OutilsQUATEVIA_quatevia_sae_fr);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only when Dispose is called explicitly and the
            // container exists.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(FrmAPropos));
            lblTitre = new System.Windows.Forms.Label();
            lblProduct = new System.Windows.Forms.Label();
            picLogo = new System.Windows.Forms.PictureBox();
            btnFermer = new System.Windows.Forms.Button();
            lblContact = new System.Windows.Forms.Label();
            lblMail = new System.Windows.Forms.LinkLabel();
            lblCopyright = new System.Windows.Forms.Label();
            grpEntete = new System.Windows.Forms.GroupBox();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            grpEntete.SuspendLayout();
            SuspendLayout();
            lblTitre.AutoSize = true;
            lblTitre.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 9.75f, System.Drawing.FontStyle.Bold);
            lblTitre.Location = new System.Drawing.Point(178, 83);
            lblTitre.Name = Resources.my.Resources.lblTitre;
            lblTitre.Size = new System.Drawing.Size(54, 17);
            lblTitre.TabIndex = 50;
            lblTitre.Text = Resources.my.Resources.Version_;
            lblProduct.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 9.75f, System.Drawing.FontStyle.Bold);
            lblProduct.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            lblProduct.Location = new System.Drawing.Point(178, 22);
            lblProduct.Name = Resources.my.Resources.lblProduct;
            lblProduct.Size = new System.Drawing.Size(260, 52);
            lblProduct.TabIndex = 49;
            lblProduct.Text = Resources.my.Resources.label3;
            picLogo.Image = (System.Drawing.Image)componentResourceManager.GetObject(Resources.my.Resources.picQuatevia_Image);
            picLogo.Location = new System.Drawing.Point(25, 22);
            picLogo.Name = Resources.my.Resources.picQuatevia;
            picLogo.Size = new System.Drawing.Size(124, 96);
            picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            picLogo.TabIndex = 48;
            picLogo.TabStop = false;
            btnFermer.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnFermer.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnFermer.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 8.25f);
            btnFermer.Location = new System.Drawing.Point(194, 237);
            btnFermer.Name = Resources.my.Resources.btnFermer;
            btnFermer.Size = new System.Drawing.Size(75, 23);
            btnFermer.TabIndex = 51;
            btnFermer.Text = Resources.my.Resources.Fermer;
            lblContact.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 8.25f);
            lblContact.Location = new System.Drawing.Point(43, 163);
            lblContact.Name = Resources.my.Resources.lblContact;
            lblContact.Size = new System.Drawing.Size(373, 19);
            lblContact.TabIndex = 54;
            lblContact.Text = Resources.my.Resources.ypsINVEAccueil2;
            lblMail.AutoSize = true;
            lblMail.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 8.25f);
            lblMail.Location = new System.Drawing.Point(189, 180);
            lblMail.Name = Resources.my.Resources.lblMail;
            lblMail.Size = new System.Drawing.Size(175, 13);
            lblMail.TabIndex = 55;
            lblMail.TabStop = true;
            lblMail.Text = Resources.my.Resources.mailQuatevia;
            lblMail.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(lblMail_LinkClicked);
            lblCopyright.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 8.25f, System.Drawing.FontStyle.Italic);
            lblCopyright.Location = new System.Drawing.Point(18, 60);
            lblCopyright.Name = Resources.my.Resources.lblCopyright;
            lblCopyright.Size = new System.Drawing.Size(395, 18);
            lblCopyright.TabIndex = 56;
            lblCopyright.Text = Resources.my.Resources.ypsINVEAccueil1;
            grpEntete.Controls.Add(lblCopyright);
            grpEntete.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 8.25f);
            grpEntete.Location = new System.Drawing.Point(25, 139);
            grpEntete.Name = Resources.my.Resources.grpEntete;
            grpEntete.Size = new System.Drawing.Size(419, 92);
            grpEntete.TabIndex = 57;
            grpEntete.TabStop = false;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(468, 288);
            base.Controls.Add(lblContact);
            base.Controls.Add(lblMail);
            base.Controls.Add(btnFermer);
            base.Controls.Add(lblTitre);
            base.Controls.Add(lblProduct);
            base.Controls.Add(picLogo);
            base.Controls.Add(grpEntete);
            base.Font = new System.Drawing.Font(Resources.my.Resources.PMSIIsis_MedecineSSR, 8.25f);
            base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject(Resources.my.Resources.FrmAPropos_QUATEVIA_Icon);
            base.Name = Resources.my.Resources.FrmAPropos;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = Resources.my.Resources.text_6;
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            grpEntete.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
