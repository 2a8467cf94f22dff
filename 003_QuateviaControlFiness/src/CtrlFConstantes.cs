using Quatevia.Outils.Crypto;
namespace Quatevia.ControlFiness
{
    /// <summary>
    /// Message keys and the field delimiter used when checking registry records. Each getter
    /// returns the same literal on every call, so callers can compare by value.
    /// </summary>
    public static class CtrlFConstantes
    {
        /// <summary>
        /// Each key is the property name without its "C_" prefix; keep that pairing when adding a
        /// key so lookups stay consistent.
        /// </summary>
        public static string C_MSG_FIN_PMSI_VIDE
        {
            get { return (@"MSG_FIN_PMSI_VIDE"); }
        }
        
        public static string C_MSG_NO_FIN_JUR_VIDE
        {
            get { return (@"MSG_NO_FIN_JUR_VIDE"); }
        }
        
        public static string C_MSG_NO_FIN_ETA_VIDE
        {
            get { return (@"MSG_NO_FIN_ETA_VIDE"); }
        }
        
        public static string C_MSG_RAI_SOC_ET_VIDE
        {
            get { return (@"MSG_RAI_SOC_ET_VIDE"); }
        }
        
        public static string C_MSG_MCO_VIDE
        {
            get { return (@"MSG_MCO_VIDE"); }
        }
        
        public static string C_MSG_MCO_ACE_VIDE
        {
            get { return (@"MSG_MCO_ACE_VIDE"); }
        }
        public static string C_MSG_SSR_VIDE
        {
            get { return (@"MSG_SSR_VIDE"); }
        }
        
        public static string C_MSG_HAD_VIDE
        {
            get { return (@"MSG_HAD_VIDE"); }
        }
        
        public static string C_MSG_PSY_VIDE
        {
            get { return (@"MSG_PSY_VIDE"); }
        }

        public static string C_MSG_SMUR_VIDE
        {
            get { return (@"MSG_SMUR_VIDE"); }
        }
        public static string C_MSG_URG_VIDE
        {
            get { return (@"MSG_URG_VIDE"); }
        }
        public static string C_MSG_ID_RES_VIDE
        {
            get { return (@"MSG_ID_RES_VIDE"); }
        }
        public static string C_MSG_NIVEAU_VIDE
        {
            get { return (@"MSG_NIVEAU_VIDE"); }
        }
        public static string C_MSG_ANNEE_VIDE
        {
            get { return (@"MSG_ANNEE_VIDE"); }
        }
        /// <summary>
        /// Separator placed between fields; three exclamation marks, so a field containing a single
        /// "!" does not split.
        /// </summary>
        public static string C_MSG_DELIMITEUR
        {
            get { return (@"!!!"); }
        }
    }
}
