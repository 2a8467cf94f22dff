// Stand-in for BepInEx's PluginInfo: the entry of one loaded plug-in in the loader's list.
namespace BepInEx
{
    public class PluginInfo
    {
    }
}
