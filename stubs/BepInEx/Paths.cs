// Stand-in for BepInEx's Paths: the folder the plug-ins' config files are kept in (the host may point it elsewhere).
namespace BepInEx
{
    public static class Paths
    {
        public static string ConfigPath = System.IO.Path.Combine("BepInEx", "config");
    }
}
