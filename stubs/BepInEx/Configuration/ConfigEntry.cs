// Stand-in for BepInEx's ConfigEntry<T>: a typed setting; a value outside its acceptable range is clamped into it; a change is saved to the file.
namespace BepInEx.Configuration
{
    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T _value;

        public ConfigEntry(ConfigFile file, string section, string key, T defaultValue, ConfigDescription description)
            : base(file, section, key, description)
        {
            Value = defaultValue;
        }

        public T Value
        {
            get => _value;
            set
            {
                _value = Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(value) : value;
                // Like BepInEx, a setting changed while the game runs is written to its file at once.
                ConfigFile.Save();
            }
        }

        public override object BoxedValue => Value;
    }
}
