/*
 * A Windows Forms dialog that edits the proxy settings held in an EPOPClientConfiguration. When
 * the form loads, it reads the configuration from file and copies it into the controls. OK copies
 * the controls back into the configuration, checking the host and port first, and then saves to
 * file. The two checkboxes decide which fields can be edited. The detect button fills the controls
 * from the system proxy without changing the held configuration.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Quatevia.Security.Cryptography;

namespace Gallanex
{
	public class FrmParamConnexion : Form
	{
		private ConnexionSrv _connexionSrv;
		/// <summary>
		/// Outside design mode the constructor creates this, and the Configuration property can
		/// replace it. It is null while DesignMode is true, so the Load, OK and screen methods need
		/// a runtime instance.
		/// </summary>
		private EPOPClientConfiguration config;
		private string _login;
		private string _pwd;
		private System.ComponentModel.IContainer components;
		private Panel pnl_conn;
		private Label lbl_infoParametres;
		private Label lbl_autentification;
		private Button button_Annuler;
		private Button button_Ok;
		private ErrorProvider errorProvider1;
		private Label label_login;
		private TextBox tb_login;
		private Label label_pwd;
		private TextBox tb_pwd;
		private Label label_systèmeSante;
		private CheckBox cb_remember;
		private CheckBox cb_autoconnexion;
		private TextBox tb_port;
		private Label label_port;
		private TextBox tb_url;
		private Label label_url;
		private Button button_connectTest;
		private Button btn_DetectProxy;
		private GroupBox gbProxy;

		public EPOPClientConfiguration Configuration
		{
			get
			{
				return config;
			}
			set
			{
				config = value;
			}
		}

		public string login
		{
			get
			{
				return _login;
			}
			set
			{
				_login = value;
			}
		}

		public string pwd
		{
			get
			{
				return _pwd;
			}
			set
			{
				_pwd = value;
			}
		}

		public FrmParamConnexion()
		{
			InitializeComponent();
			if (!base.DesignMode)
			{
				config = new EPOPClientConfiguration();
			}
		}

		/// <summary>
		/// Port 0 is shown as empty text. Setting the two Checked values here also raises their
		/// CheckedChanged handlers, and the last call makes the enabled states match the loaded
		/// values either way.
		/// </summary>
		public void ConfigurationToScreen()
		{
			try
			{
				if (!config.DirectConnect)
				{
					MessageBox.Show(global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(14488), global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15062));
				}
				cb_autoconnexion.Checked = config.UseProxy;
				tb_url.Text = config.ProxyHost;
				tb_port.Text = ((config.ProxyPort == 0) ? string.Empty : config.ProxyPort.ToString());
				cb_remember.Checked = config.UseProxyAutentification;
				tb_login.Text = config.ProxyUser;
				tb_pwd.Text = config.ProxyPassword;
				gbDisplayInfoConnexion();
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Validation runs only when the proxy checkbox is checked, and it runs before any
		/// assignment, so a throw leaves config unchanged. portLimit is 2^16 = 65536, which allows
		/// 1 to 65535: "8080" passes, while "0" or "65536" throws.
		/// </summary>
		public void ConfigurationFromScreen()
		{
			int port = 0;
			int portLimit = (int)Math.Pow(2.0, 16.0);
			if (cb_autoconnexion.Checked)
			{
				if (tb_url.Text.Trim().Equals(string.Empty))
				{
					throw new Exception(global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15134));
				}
				if (!int.TryParse(tb_port.Text, out port) || port <= 0 || port >= portLimit)
				{
					throw new Exception(global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15200) + portLimit.ToString());
				}
			}
			// These three values are written the same on every call, whatever the controls hold.
			config.DirectConnect = true;
			config.EpopServerIP = "";
			config.EpopServerPort = 1;
			config.UseProxy = cb_autoconnexion.Checked;
			config.ProxyHost = tb_url.Text;
			// int.Parse runs only on the checked path, where TryParse above has already accepted
			// the text.
			config.ProxyPort = ((!cb_autoconnexion.Checked) ? 0 : int.Parse(tb_port.Text));
			config.UseProxyAutentification = cb_remember.Checked;
			config.ProxyUser = tb_login.Text;
			config.ProxyPassword = tb_pwd.Text;
		}

		public void ConfigurationFromFile()
		{
			config.LoadFromFile();
		}

		public void ConfigurationToFile()
		{
			config.SaveToFile();
		}

		/// <summary>
		/// Proxy fields are enabled only by cb_autoconnexion. Credential fields need both boxes
		/// checked. For example, with cb_remember checked but cb_autoconnexion unchecked, login and
		/// password stay disabled.
		/// </summary>
		private void gbDisplayInfoConnexion()
		{
			gbProxy.Visible = true;
			btn_DetectProxy.Visible = true;
			bool useProxy = cb_autoconnexion.Checked;
			label_url.Enabled = useProxy;
			tb_url.Enabled = useProxy;
			label_port.Enabled = useProxy;
			tb_port.Enabled = useProxy;
			cb_remember.Enabled = useProxy;
			bool useProxyAuthentication = useProxy && cb_remember.Checked;
			label_login.Enabled = useProxyAuthentication;
			tb_login.Enabled = useProxyAuthentication;
			label_pwd.Enabled = useProxyAuthentication;
			tb_pwd.Enabled = useProxyAuthentication;
		}

		private void FrmParamConnexion_Load(object sender, EventArgs e)
		{
			// The file must be loaded before the controls are filled from config.
			ConfigurationFromFile();
			ConfigurationToScreen();
		}

		/// <summary>
		/// If ConfigurationFromScreen throws, ConfigurationToFile is skipped and the message is
		/// shown instead. The form stays open in both cases.
		/// </summary>
		private void button_OK_Click(object sender, EventArgs e)
		{
			base.Cursor = Cursors.AppStarting;
			try
			{
				ConfigurationFromScreen();
				ConfigurationToFile();
				MessageBox.Show(global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15386), global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15460), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
			catch (Exception ex)
			{
				base.Cursor = Cursors.Default;
				MessageBox.Show(ex.Message, global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(13700), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			base.Cursor = Cursors.Default;
		}

		private void button_Annuler_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void cb_remember_CheckedChanged(object sender, EventArgs e)
		{
			gbDisplayInfoConnexion();
		}

		private void cb_autoconnexion_CheckedChanged(object sender, EventArgs e)
		{
			gbDisplayInfoConnexion();
		}

		private void tb_port_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Setting KeyChar to '\0' drops typed non-digits, while control keys such as Backspace
			// still pass. Pasted text is not filtered here, but ConfigurationFromScreen still
			// checks it.
			if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
			{
				e.KeyChar = '\0';
			}
		}

		private void button_connectTest_Click(object sender, EventArgs e)
		{
			// Uses the login and pwd properties, not the text boxes. The password is RSA-encrypted
			// before the call, and the returned string is shown.
			MessageBox.Show(Tools.CheckConnection(login, SecurityUtilsQuatevia.EncryptString_RSA(pwd)), global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(2320));
		}

		/// <summary>
		/// Clearing first keeps old values out of fields the detection leaves empty. A separate
		/// configuration object keeps config untouched until OK. A port of 0 is shown as "0" here.
		/// </summary>
		private void btn_DetectProxy_Click(object sender, EventArgs e)
		{
			cb_autoconnexion.Checked = false;
			tb_url.Text = string.Empty;
			tb_port.Text = string.Empty;
			tb_login.Text = string.Empty;
			tb_pwd.Text = string.Empty;
			EPOPClientConfiguration ePOPClientConfiguration = new EPOPClientConfiguration();
			ePOPClientConfiguration.ChargerAvecProxySystem();
			cb_autoconnexion.Checked = ePOPClientConfiguration.UseProxy;
			tb_url.Text = ePOPClientConfiguration.ProxyHost;
			tb_port.Text = ePOPClientConfiguration.ProxyPort.ToString();
			cb_remember.Checked = ePOPClientConfiguration.UseProxyAutentification;
			tb_login.Text = ePOPClientConfiguration.ProxyUser;
			tb_pwd.Text = ePOPClientConfiguration.ProxyPassword;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmParamConnexion));
			pnl_conn = new Panel();
			gbProxy = new GroupBox();
			tb_url = new TextBox();
			label_url = new Label();
			label_port = new Label();
			tb_pwd = new TextBox();
			tb_port = new TextBox();
			label_pwd = new Label();
			cb_autoconnexion = new CheckBox();
			tb_login = new TextBox();
			cb_remember = new CheckBox();
			label_login = new Label();
			btn_DetectProxy = new Button();
			button_connectTest = new Button();
			label_systèmeSante = new Label();
			lbl_autentification = new Label();
			lbl_infoParametres = new Label();
			button_Ok = new Button();
			button_Annuler = new Button();
			errorProvider1 = new ErrorProvider(components);
			pnl_conn.SuspendLayout();
			gbProxy.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)errorProvider1).BeginInit();
			SuspendLayout();
			pnl_conn.BackColor = Color.FromArgb(239, 240, 255);
			pnl_conn.Controls.Add(gbProxy);
			pnl_conn.Controls.Add(btn_DetectProxy);
			pnl_conn.Controls.Add(button_connectTest);
			pnl_conn.Controls.Add(label_systèmeSante);
			pnl_conn.Controls.Add(lbl_autentification);
			pnl_conn.Controls.Add(lbl_infoParametres);
			pnl_conn.Location = new Point(6, 6);
			pnl_conn.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(12788);
			pnl_conn.Size = new Size(643, 278);
			pnl_conn.TabIndex = 1;
			gbProxy.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			gbProxy.Controls.Add(tb_url);
			gbProxy.Controls.Add(label_url);
			gbProxy.Controls.Add(label_port);
			gbProxy.Controls.Add(tb_pwd);
			gbProxy.Controls.Add(tb_port);
			gbProxy.Controls.Add(label_pwd);
			gbProxy.Controls.Add(cb_autoconnexion);
			gbProxy.Controls.Add(tb_login);
			gbProxy.Controls.Add(cb_remember);
			gbProxy.Controls.Add(label_login);
			gbProxy.Font = new Font("Arial", 9f, FontStyle.Bold, GraphicsUnit.Point, 0);
			gbProxy.Location = new Point(9, 83);
			gbProxy.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15548);
			gbProxy.Padding = new Padding(0);
			gbProxy.Size = new Size(417, 184);
			gbProxy.TabIndex = 55;
			gbProxy.TabStop = false;
			gbProxy.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15566);
			tb_url.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			tb_url.Location = new Point(126, 45);
			tb_url.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15590);
			tb_url.Size = new Size(262, 23);
			tb_url.TabIndex = 44;
			label_url.AutoSize = true;
			label_url.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			label_url.Location = new Point(28, 48);
			label_url.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15624);
			label_url.Size = new Size(93, 17);
			label_url.TabIndex = 49;
			label_url.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15658);
			label_port.AutoSize = true;
			label_port.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			label_port.Location = new Point(28, 74);
			label_port.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15686);
			label_port.Size = new Size(75, 17);
			label_port.TabIndex = 50;
			label_port.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15712);
			tb_pwd.Location = new Point(140, 150);
			tb_pwd.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15738);
			tb_pwd.PasswordChar = '*';
			tb_pwd.Size = new Size(124, 23);
			tb_pwd.TabIndex = 48;
			tb_port.Location = new Point(126, 71);
			tb_port.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15772);
			tb_port.Size = new Size(64, 23);
			tb_port.TabIndex = 45;
			tb_port.KeyPress += new KeyPressEventHandler(tb_port_KeyPress);
			label_pwd.AutoSize = true;
			label_pwd.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			label_pwd.Location = new Point(45, 153);
			label_pwd.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15798);
			label_pwd.Size = new Size(89, 17);
			label_pwd.TabIndex = 52;
			label_pwd.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15832);
			cb_autoconnexion.AutoSize = true;
			cb_autoconnexion.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			cb_autoconnexion.Location = new Point(11, 23);
			cb_autoconnexion.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15860);
			cb_autoconnexion.Size = new Size(283, 21);
			cb_autoconnexion.TabIndex = 43;
			cb_autoconnexion.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15884);
			cb_autoconnexion.UseVisualStyleBackColor = true;
			cb_autoconnexion.CheckedChanged += new EventHandler(cb_autoconnexion_CheckedChanged);
			tb_login.Location = new Point(140, 124);
			tb_login.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(15974);
			tb_login.Size = new Size(124, 23);
			tb_login.TabIndex = 47;
			cb_remember.AutoSize = true;
			cb_remember.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			cb_remember.Location = new Point(29, 104);
			cb_remember.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16008);
			cb_remember.Size = new Size(292, 21);
			cb_remember.TabIndex = 46;
			cb_remember.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16048);
			cb_remember.UseVisualStyleBackColor = true;
			cb_remember.CheckedChanged += new EventHandler(cb_remember_CheckedChanged);
			label_login.AutoSize = true;
			label_login.Font = new Font("Arial", 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
			label_login.Location = new Point(45, 127);
			label_login.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16144);
			label_login.Size = new Size(66, 17);
			label_login.TabIndex = 51;
			label_login.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16178);
			btn_DetectProxy.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			btn_DetectProxy.BackColor = Color.FromArgb(255, 255, 255);
			btn_DetectProxy.FlatAppearance.BorderColor = Color.Silver;
			btn_DetectProxy.FlatStyle = FlatStyle.Flat;
			btn_DetectProxy.Font = new Font("Arial", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			btn_DetectProxy.ForeColor = Color.FromArgb(95, 88, 112);
			btn_DetectProxy.ImageAlign = ContentAlignment.TopCenter;
			btn_DetectProxy.ImageIndex = 2;
			btn_DetectProxy.Location = new Point(458, 196);
			btn_DetectProxy.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16204);
			btn_DetectProxy.Size = new Size(148, 44);
			btn_DetectProxy.TabIndex = 54;
			btn_DetectProxy.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16246);
			btn_DetectProxy.UseCompatibleTextRendering = true;
			btn_DetectProxy.UseVisualStyleBackColor = false;
			btn_DetectProxy.Click += new EventHandler(btn_DetectProxy_Click);
			button_connectTest.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			button_connectTest.BackColor = Color.FromArgb(255, 255, 255);
			button_connectTest.FlatAppearance.BorderColor = Color.Silver;
			button_connectTest.FlatStyle = FlatStyle.Flat;
			button_connectTest.Font = new Font("Arial", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			button_connectTest.ForeColor = Color.FromArgb(95, 88, 112);
			button_connectTest.ImageAlign = ContentAlignment.TopCenter;
			button_connectTest.ImageIndex = 2;
			button_connectTest.Location = new Point(458, 117);
			button_connectTest.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(2388);
			button_connectTest.Size = new Size(148, 44);
			button_connectTest.TabIndex = 53;
			button_connectTest.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16314);
			button_connectTest.UseCompatibleTextRendering = true;
			button_connectTest.UseVisualStyleBackColor = false;
			button_connectTest.Click += new EventHandler(button_connectTest_Click);
			label_systèmeSante.AutoSize = true;
			label_systèmeSante.BackColor = Color.FromArgb(239, 240, 255);
			label_systèmeSante.Font = new Font("Arial", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			label_systèmeSante.Location = new Point(6, 53);
			label_systèmeSante.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16356);
			label_systèmeSante.Size = new Size(631, 17);
			label_systèmeSante.TabIndex = 42;
			label_systèmeSante.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16374);
			lbl_autentification.BackColor = Color.FromArgb(180, 144, 128);
			lbl_autentification.Font = new Font("Arial", 18f, FontStyle.Bold, GraphicsUnit.Point, 0);
			lbl_autentification.ForeColor = Color.FromArgb(255, 255, 255);
			lbl_autentification.Location = new Point(0, 0);
			lbl_autentification.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(2910);
			lbl_autentification.Size = new Size(643, 31);
			lbl_autentification.TabIndex = 11;
			lbl_autentification.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(2930);
			lbl_autentification.TextAlign = ContentAlignment.MiddleCenter;
			lbl_infoParametres.BackColor = Color.FromArgb(180, 144, 128);
			lbl_infoParametres.Font = new Font("Arial", 9.75f, FontStyle.Bold, GraphicsUnit.Point, 0);
			lbl_infoParametres.ForeColor = Color.FromArgb(255, 255, 255);
			lbl_infoParametres.Location = new Point(0, 31);
			lbl_infoParametres.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(2740);
			lbl_infoParametres.Size = new Size(643, 18);
			lbl_infoParametres.TabIndex = 12;
			lbl_infoParametres.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16580);
			lbl_infoParametres.TextAlign = ContentAlignment.MiddleCenter;
			button_Ok.BackColor = Color.FromArgb(255, 255, 255);
			button_Ok.FlatAppearance.BorderColor = Color.Silver;
			button_Ok.FlatStyle = FlatStyle.Flat;
			button_Ok.Font = new Font("Arial", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			button_Ok.ForeColor = Color.FromArgb(95, 88, 112);
			button_Ok.ImageAlign = ContentAlignment.MiddleLeft;
			button_Ok.ImageIndex = 2;
			button_Ok.Location = new Point(185, 294);
			button_Ok.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16620);
			button_Ok.Size = new Size(134, 33);
			button_Ok.TabIndex = 6;
			button_Ok.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16652);
			button_Ok.UseCompatibleTextRendering = true;
			button_Ok.UseVisualStyleBackColor = false;
			button_Ok.Click += new EventHandler(button_OK_Click);
			button_Annuler.BackColor = Color.FromArgb(255, 255, 255);
			button_Annuler.FlatAppearance.BorderColor = Color.Silver;
			button_Annuler.FlatStyle = FlatStyle.Flat;
			button_Annuler.Font = new Font("Arial", 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
			button_Annuler.ForeColor = Color.FromArgb(95, 88, 112);
			button_Annuler.ImageAlign = ContentAlignment.MiddleLeft;
			button_Annuler.ImageIndex = 2;
			button_Annuler.Location = new Point(334, 294);
			button_Annuler.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(14316);
			button_Annuler.Size = new Size(134, 33);
			button_Annuler.TabIndex = 7;
			button_Annuler.Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(12166);
			button_Annuler.UseCompatibleTextRendering = true;
			button_Annuler.UseVisualStyleBackColor = false;
			button_Annuler.Click += new EventHandler(button_Annuler_Click);
			errorProvider1.ContainerControl = this;
			base.AutoScaleDimensions = new SizeF(96f, 96f);
			base.AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = Color.FromArgb(255, 255, 255);
			base.ClientSize = new Size(653, 334);
			base.Controls.Add(button_Annuler);
			base.Controls.Add(button_Ok);
			base.Controls.Add(pnl_conn);
			base.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
			ForeColor = Color.FromArgb(95, 88, 112);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)resources.GetObject(global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(1188));
			base.MaximizeBox = false;
			base.Name = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16678);
			base.StartPosition = FormStartPosition.CenterScreen;
			Text = global::jbmlmrrIfPY2xVYU5v.LrRNF72aJfq7SgNy0q.nEYuiU46dk(16716);
			base.Load += new EventHandler(FrmParamConnexion_Load);
			pnl_conn.ResumeLayout(false);
			pnl_conn.PerformLayout();
			gbProxy.ResumeLayout(false);
			gbProxy.PerformLayout();
			((System.ComponentModel.ISupportInitialize)errorProvider1).EndInit();
			ResumeLayout(false);
		}
	}
}
