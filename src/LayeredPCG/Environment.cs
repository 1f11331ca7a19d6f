/*
 * Caches generated data per module name and grid cell, creating each entry lazily on first
 * request. AddModule registers a module by name and points the module back at this environment, so
 * generator callbacks can read other entries. GetOrAdd runs a module's generator once per key and
 * stores the result. GetOrNull, Exists and FindModuleDataOf only read entries that already exist.
 * Keys compare by value through EnvironmentKey.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LayeredPCG
{
    public sealed class Environment
    {
        private Dictionary<EnvironmentKey, ModuleData> moduleData = new Dictionary<EnvironmentKey, ModuleData>();
        internal Dictionary<string, Module> modules = new Dictionary<string, Module>();

        public Environment()
        {
        }

        internal void AddModule(Module module)
        {
            // Dictionary.Add throws if a module with the same name is already registered.
            modules.Add(module.name, module);
            module.environment = this;
        }

        public ModuleData GetOrAdd(string moduleName, int x, int y)
        {
            EnvironmentKey key = new EnvironmentKey(moduleName, x, y);
            if (moduleData.ContainsKey(key))
            {
                return moduleData[key];
            }
            else
            {
                // Throws KeyNotFoundException when no module with this name was added.
                Module module = modules[moduleName];
                ModuleData data = new ModuleData(module, x, y);
                // The generator fills data.data and may call GetOrAdd for other keys, which
                // generates those entries before this one is stored.
                module.generateDataFunction(data);
                moduleData.Add(key, data);
                return data;
            }
        }
        public ModuleData GetOrNull(string moduleName, int x, int y)
        {
            EnvironmentKey key = new EnvironmentKey(moduleName, x, y);
            if (moduleData.ContainsKey(key))
            {
                return moduleData[key];
            }
            else
            {
                return null;
            }
        }
        public bool Exists(string moduleName, int x, int y)
        {
            EnvironmentKey key = new EnvironmentKey(moduleName, x, y);
            return moduleData.ContainsKey(key);
        }
        public IEnumerable<ModuleData> FindModuleDataOf(string moduleName)
        {
            foreach (var kvp in moduleData)
            {
                if (kvp.Key.moduleName == moduleName)
                {
                    yield return kvp.Value;
                }
            }
        }
    }

    /// <summary>
    /// Value key whose equality and hash cover the name and both coordinates, so a newly built key
    /// finds an existing entry.
    /// </summary>
    class EnvironmentKey
    {
        public readonly string moduleName;
        public readonly int x;
        public readonly int y;

        public EnvironmentKey(string _moduleName, int _x, int _y)
        {
            moduleName = _moduleName;
            x = _x;
            y = _y;
        }
        public override bool Equals(object obj)
        {
            if (obj is EnvironmentKey)
            {
                EnvironmentKey other = obj as EnvironmentKey;
                return x.Equals(other.x) && y.Equals(other.y) && moduleName.Equals(other.moduleName);
            }
            else
            {
                return base.Equals(obj);
            }
        }
        public override int GetHashCode()
        {
            int hash = 17;
            hash = hash * 31 + moduleName.GetHashCode();
            hash = hash * 31 + x;
            hash = hash * 31 + y;
            return hash;
        }
    }
}
