// Stand-in for BepInEx's AcceptableValueBase: the values a setting may take.
namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }
}
