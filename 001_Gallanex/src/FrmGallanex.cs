/*
 * Builds the main window's controls in code, then, when it loads, fetches the signed-in user's
 * profiles and the correspondances to fill the two lists. btnArchive_Click turns the current
 * choices into the arguments of FrmArchive.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Quatevia.ePMSI.ePmsiInfo;

namespace Gallanex
{
    /// <summary>
    /// Main window, opened by FrmConnexion after a good sign-in; closing it ends the program.
    /// The user picks one of his FINESS and a correspondance, then opens the folder dialog of the
    /// anonymised files (FrmArchive) for them, or the About box.
    /// </summary>
    public class FrmGallanex : Form
    {
        /// <summary>
        /// Each item is a FrmConnexion.ComboBoxItem&lt;Profil&gt;, whose Finess and Value
        /// btnArchive_Click reads back.
        /// </summary>
        private readonly ComboBox cbFiness = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 20), Width = 380 };
        /// <summary>
        /// Holds Correspondance objects, shown by their Libelle.
        /// </summary>
        private readonly ComboBox cbCorrespondance = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(130, 55), Width = 380, DisplayMember = "Libelle" };
        private readonly Button btnArchive = new Button { Text = "Dossier des fichiers anonymisés...", Location = new Point(130, 95), Width = 240, Height = 28 };
        private readonly Button btnAPropos = new Button { Text = "À propos", Location = new Point(390, 95), Width = 120, Height = 28 };

        public FrmGallanex()
        {
            Text = "Gallanex";
            ClientSize = new Size(540, 145);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(new Label { Text = "FINESS :", Location = new Point(20, 23), AutoSize = true });
            Controls.Add(new Label { Text = "Correspondance :", Location = new Point(20, 58), AutoSize = true });
            Controls.AddRange(new Control[] { cbFiness, cbCorrespondance, btnArchive, btnAPropos });
            Load += FrmGallanex_Load;
            btnArchive.Click += btnArchive_Click;
            // The About box is modal and owned by this window.
            btnAPropos.Click += (s, e) => new FrmAPropos().ShowDialog(this);
        }

        /// <summary>
        /// DGF profiles are General establishments for FrmArchive; the others (OQN) are private ones.
        /// </summary>
        private static EnumParamEpmsi.StatutEtab Statut(Profil profil)
        {
            // A profile whose LstStatuts contains DGF gives General; any other profile, including
            // one with an empty list, gives EnumPrive.
            return profil.LstStatuts.Contains(Statuts.DGF) ? EnumParamEpmsi.StatutEtab.General : EnumParamEpmsi.StatutEtab.EnumPrive;
        }

        /// <summary>
        /// An async void handler cannot hand an exception back to its caller, so each step catches
        /// its own and shows a message.
        /// </summary>
        private async void FrmGallanex_Load(object sender, EventArgs e)
        {
            try
            {
                // GetProfils fills the shared Profils.LstProfils, which the loop reads once the
                // call completes.
                await new ConnexionSrv().GetProfils(Properties.Settings.Default.userID, Properties.Settings.Default.pwd);
                foreach (Profil profil in Profils.LstProfils)
                    cbFiness.Items.Add(new FrmConnexion.ComboBoxItem<Profil>(profil.Finess, profil.RaisonSociale, profil));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erreur Service", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // A separate try lets the correspondances load even when fetching the profiles has
            // failed, and the reverse.
            try
            {
                cbCorrespondance.Items.AddRange(Tools.CorrespondanceCompletes.Values.Cast<Correspondance>().OrderBy(c => c.Libelle).ToArray());
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Erreur Service", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // The first entry of each list is selected when it has one. An empty list leaves
            // nothing selected, and btnArchive_Click then does nothing.
            if (cbFiness.Items.Count > 0)
                cbFiness.SelectedIndex = 0;
            if (cbCorrespondance.Items.Count > 0)
                cbCorrespondance.SelectedIndex = 0;
        }

        private void btnArchive_Click(object sender, EventArgs e)
        {
            var finess = cbFiness.SelectedItem as FrmConnexion.ComboBoxItem<Profil>;
            var correspondance = cbCorrespondance.SelectedItem as Correspondance;
            if (finess == null || correspondance == null)
                return;
            // The profile's FINESS is passed for both FINESS arguments, the period comes from the
            // correspondance, and Statut supplies the establishment status.
            new FrmArchive(correspondance, correspondance.Periode, finess.Finess, finess.Finess, Statut(finess.Value)).ShowDialog(this);
        }
    }
}
