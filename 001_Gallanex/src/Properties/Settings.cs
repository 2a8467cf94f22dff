/*
 * Keeps the client's login, its archive path and four folder paths, named by pairs of HAD or MCO
 * with DGF or OQN, as per-user strings. All of them are reached through the one Default instance.
 * Each property reads and writes the settings indexer under its own name, so a value set here
 * stays in memory until Save() is called.
 */
using System.Configuration;

namespace Gallanex.Properties
{
    /// <summary>
    /// User settings of the client; their defaults are in app.config (userSettings), and Save()
    /// writes the user's values to the user.config file.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single instance so that reads and writes through the indexer are
        /// locked. Every caller shares this wrapper through Default.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The value is user-scoped, so each Windows user keeps and saves their own. The empty
        /// default means an unset value reads as an empty string, not null.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string userID
        {
            // The indexer key must match the property name exactly, because the settings base
            // looks the value up by that name.
            get { return (string)this["userID"]; }
            set { this["userID"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string pwd
        {
            get { return (string)this["pwd"]; }
            set { this["pwd"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string pathArchive
        {
            get { return (string)this["pathArchive"]; }
            set { this["pathArchive"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RepSauvAnonymiserHADDGF
        {
            get { return (string)this["RepSauvAnonymiserHADDGF"]; }
            set { this["RepSauvAnonymiserHADDGF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RepSauvAnonymiserHADOQN
        {
            get { return (string)this["RepSauvAnonymiserHADOQN"]; }
            set { this["RepSauvAnonymiserHADOQN"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RepSauvAnonymiserMCODGF
        {
            get { return (string)this["RepSauvAnonymiserMCODGF"]; }
            set { this["RepSauvAnonymiserMCODGF"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string RepSauvAnonymiserMCOOQN
        {
            get { return (string)this["RepSauvAnonymiserMCOOQN"]; }
            set { this["RepSauvAnonymiserMCOOQN"] = value; }
        }
    }
}
