// Stand-in for BepInEx's Chainloader: lists the loaded plug-ins by id and creates a plug-in as the loader does (its own GameObject; Unity then calls Awake).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();

        public static T LoadPlugin<T>() where T : BaseUnityPlugin
        {
            BepInPlugin meta = (BepInPlugin)Attribute.GetCustomAttribute(typeof(T), typeof(BepInPlugin));
            PluginInfos[meta.GUID] = new PluginInfo();
            return new GameObject(meta.Name).AddComponent<T>();
        }
    }
}
