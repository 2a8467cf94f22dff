/*
 * Starts the Windows Forms app with visual styles and runs FrmConnexion as the main form until it
 * closes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Gallanex
{
	internal class Program
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new FrmConnexion());
		}
	}
}
