// Stand-in for BepInEx's ManualLogSource: writes each entry as "[Level:Source] text" to the log listeners (the console by default).
using System;
using System.Collections.Generic;

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        /// <summary>Where the entries go; the host or a test may add its own.</summary>
        public static readonly List<Action<string>> Listeners = new List<Action<string>> { Console.WriteLine };

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        public string SourceName { get; }

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data)
        {
            string line = "[" + level + ":" + SourceName + "] " + data;
            foreach (Action<string> listener in Listeners.ToArray())
            {
                listener(line);
            }
        }
    }
}
