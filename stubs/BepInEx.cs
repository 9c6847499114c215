// Stand-in for BepInEx, the game's plugin loader, which no registry serves.
using System;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.Name = Name; }
        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private Logging.ManualLogSource logger;
        // A log source named after the plugin's BepInPlugin attribute.
        protected Logging.ManualLogSource Logger => logger ??= new Logging.ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
    }
}

namespace BepInEx.Logging
{
    // Writes each line to the console with its level and source name.
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        public string SourceName { get; }
        public void LogInfo(object data) { Log("Info", data); }
        public void LogWarning(object data) { Log("Warning", data); }
        public void LogError(object data) { Log("Error", data); }
        private void Log(string level, object data) { Console.WriteLine("[" + level + ": " + SourceName + "] " + data); }
    }
}
