/*
 * Each property below is a one-line lookup through Get into a single resource manager, built once
 * when the class is first used. No value is cached here beyond what the manager keeps, so every
 * access reads the resource again.
 */
using System.Resources;

namespace Gallanex
{
    /// <summary>
    /// Texts of the About box (Resources/my/Resources.resx), read as Resources.my.Resources.Name.
    /// A class, not a namespace, so that the name Resources stays free for Properties.Resources where it is imported.
    /// </summary>
    internal static class Resources
    {
        internal static class my
        {
            internal static class Resources
            {
                /// <summary>
                /// Inside this class the simple name Resources means the innermost class itself, so
                /// the assembly searched is the one this file is built into. The base name must
                /// match the embedded resource's full name, or every lookup throws
                /// MissingManifestResourceException.
                /// </summary>
                private static readonly ResourceManager resourceMan = new ResourceManager("Gallanex.Resources.my.Resources", typeof(Resources).Assembly);

                /// <summary>
                /// No culture is passed, so GetString uses the thread's current UI culture and
                /// falls back to the neutral resources. A name absent from the file gives null, not
                /// an exception.
                /// </summary>
                private static string Get(string name)
                {
                    return resourceMan.GetString(name);
                }

                /// <summary>
                /// Each key is the same text as its property name, so renaming a property does not
                /// change the entry it reads. Only the quoted key decides that, and a key left out
                /// of the .resx returns null.
                /// </summary>
                internal static string FrmAPro_Form1_Load_Text { get { return Get("FrmAPro_Form1_Load_Text"); } }
                internal static string FrmApropos_lblTitre { get { return Get("FrmApropos_lblTitre"); } }
                internal static string Construction_Gallanex { get { return Get("Construction_Gallanex"); } }
                internal static string Empty { get { return Get("Empty"); } }
                internal static string OutilsQUATEVIA_quatevia_sae_fr { get { return Get("OutilsQUATEVIA_quatevia_sae_fr"); } }
                internal static string PMSIIsis_MedecineSSR { get { return Get("PMSIIsis_MedecineSSR"); } }
                internal static string lblTitre { get { return Get("lblTitre"); } }
                internal static string lblProduct { get { return Get("lblProduct"); } }
                internal static string picQuatevia { get { return Get("picQuatevia"); } }
                internal static string btnFermer { get { return Get("btnFermer"); } }
                internal static string lblContact { get { return Get("lblContact"); } }
                internal static string lblMail { get { return Get("lblMail"); } }
                internal static string lblCopyright { get { return Get("lblCopyright"); } }
                internal static string grpEntete { get { return Get("grpEntete"); } }
                internal static string FrmAPropos { get { return Get("FrmAPropos"); } }
                internal static string Version_ { get { return Get("Version_"); } }
                internal static string label3 { get { return Get("label3"); } }
                internal static string text_6 { get { return Get("text_6"); } }
                internal static string Fermer { get { return Get("Fermer"); } }
                internal static string ypsINVEAccueil2 { get { return Get("ypsINVEAccueil2"); } }
                internal static string ypsINVEAccueil1 { get { return Get("ypsINVEAccueil1"); } }
                internal static string mailQuatevia { get { return Get("mailQuatevia"); } }
                /// <summary>
                /// These two are also read through GetString, so their entries must hold text;
                /// GetString throws InvalidOperationException when a resource is not a string.
                /// </summary>
                internal static string picQuatevia_Image { get { return Get("picQuatevia_Image"); } }
                internal static string FrmAPropos_QUATEVIA_Icon { get { return Get("FrmAPropos_QUATEVIA_Icon"); } }
            }
        }
    }
}
