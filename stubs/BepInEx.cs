// Stand-in for BepInEx.
using System;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public string GUID, Name;
        public BepInPlugin(string guid, string name, string version) => (GUID, Name) = (guid, name);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency, SoftDependency }
        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public class PluginInfo { public string Location; }

    public class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger;
        protected ConfigFile Config;
        public PluginInfo Info;

        protected BaseUnityPlugin()
        {
            var plugin = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(plugin.Name);
            Config = new ConfigFile("BepInEx/config/" + plugin.GUID + ".cfg");
            Info = new PluginInfo { Location = GetType().Assembly.Location };
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string source;

        public ManualLogSource(string sourceName) => source = sourceName;

        public void LogInfo(string data) => Log("Info", data);
        public void LogWarning(string data) => Log("Warning", data);
        public void LogError(string data) => Log("Error", data);
        void Log(string level, string data) => Console.WriteLine($"[{level,-7}:{source}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        readonly string[] lines;

        public ConfigFile(string path) => lines = File.Exists(path) ? File.ReadAllLines(path) : new string[0];

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            // This stub ignores the section and takes the first line in the file whose key
            // matches, unlike BepInEx, which tells entries apart by section and key.
            string[] line = lines.Select(l => l.Split('=', 2)).FirstOrDefault(l => l[0].Trim() == key);
            return new ConfigEntry<T> { Value = line == null ? defaultValue : (T)Convert.ChangeType(line[1].Trim(), typeof(T)) };
        }
    }

    public class ConfigEntry<T> { public T Value; }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { }
    }

    public abstract class AcceptableValueBase { }

    public class AcceptableValueList<T> : AcceptableValueBase
    {
        /// <summary>
        /// The list is thrown away here, so any value is accepted, unlike BepInEx, which limits the
        /// entry to these values.
        /// </summary>
        public AcceptableValueList(params T[] acceptableValues) { }
    }
}
