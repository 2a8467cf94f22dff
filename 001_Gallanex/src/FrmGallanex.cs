using System.Windows.Forms;

namespace Gallanex
{
    /// <summary>
    /// Main window, opened by FrmConnexion after a good sign-in; closing it ends the program.
    /// </summary>
    public class FrmGallanex : Form
    {
        public FrmGallanex()
        {
            Text = "Gallanex";
        }
    }
}
