// Stand-in for BepInEx's BepInProcess attribute: names the game executable a plug-in is meant for.
using System;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
        }
    }
}
