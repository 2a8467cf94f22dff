/*
 * Holds fixed strings as read-only static properties: message keys, a message delimiter, the value
 * that marks an activity column as present, the column delimiter and the line-break character.
 * Each getter returns a literal, so every read gives the same value and nothing can assign a new
 * one at run time.
 */
using Quatevia.Outils.Crypto;
namespace Quatevia.ControlFiness
{
    public static class CtrlFConstantes
    {
        /// <summary>
        /// Each message key returns its own property name without the leading C_ prefix, and a new
        /// key can follow that pattern to match the others.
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
        /// A three-character string, kept separate from the one-character CAR_DELIMITEUR, so
        /// changing either one leaves the other as it is.
        /// </summary>
        public static string C_MSG_DELIMITEUR
        {
            get { return (@"!!!"); }
        }

        /// <summary>
        /// Value of a care-field column when the establishment has that activity ("0" when not).
        /// </summary>
        public static string MCO_VALEUR
        {
            get { return (@"1"); }
        }

        /// <summary>
        /// Each activity flag from here to MCO_URG_VALEUR is its own property returning "1", like
        /// MCO_VALEUR, so one flag's value can change without affecting the rest.
        /// </summary>
        public static string SSR_VALEUR
        {
            get { return (@"1"); }
        }

        public static string HAD_VALEUR
        {
            get { return (@"1"); }
        }

        public static string PSY_VALEUR
        {
            get { return (@"1"); }
        }

        public static string MCO_ACE_VALEUR
        {
            get { return (@"1"); }
        }

        public static string MCO_SMUR_VALEUR
        {
            get { return (@"1"); }
        }

        public static string MCO_URG_VALEUR
        {
            get { return (@"1"); }
        }

        /// <summary>
        /// Column delimiter of a referential line: one character, the one the lines are split on.
        /// </summary>
        public static string CAR_DELIMITEUR
        {
            get { return (@";"); }
        }

        /// <summary>
        /// One line-break character, removed from every column.
        /// </summary>
        public static string SAUT_DE_LIGNE
        {
            // This is the only literal here written without the @ prefix, so \n is an escape for a
            // single line-feed character; written verbatim it would be a backslash followed by n.
            get { return ("\n"); }
        }
    }
}
