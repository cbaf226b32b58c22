// Stand-in for the engine's Resources (UnityEngine): assets read from plain files under HeadlessHost.ResourcesFolder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        // ScriptableObject: <path>.json written over a new instance's serialized fields.
        // TextAsset: the text of <path>.txt/.json/.csv. A component or GameObject: a prefab, <path>.json naming its components
        // with their serialized values ({"Troll": {...}}), built outside the scene. Other assets: a blank asset named after the file when a file <path>.* exists.
        // The same path and type give the same asset again; a missing file gives null.
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path.Replace('\\', '/'), systemTypeInstance);
            if (loaded.TryGetValue(key, out var known) && !Object.IsNull(known)) return known;
            var asset = Read(path, systemTypeInstance);
            if (asset != null) loaded[key] = asset;
            return asset;
        }

        static Object Read(string path, Type type)
        {
            string basePath = Path.Combine(HeadlessHost.ResourcesFolder, path.Replace('\\', '/'));
            string name = Path.GetFileName(basePath);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = basePath + ".json";
                if (!File.Exists(file) || type.IsAbstract) return null;
                string json = File.ReadAllText(file);
                var so = ScriptableObject.CreateInstance(type, s => AssetJson.Overwrite(s, json, file));
                so.name = name;
                return so;
            }
            if (type == typeof(TextAsset))
            {
                foreach (var ext in new[] { ".txt", ".json", ".csv" })
                    if (File.Exists(basePath + ext))
                        return new TextAsset(File.ReadAllText(basePath + ext)) { name = name };
                return null;
            }
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
                return File.Exists(basePath + ".json") ? ReadPrefab(basePath + ".json", name, type) : null;
            if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            string dir = Path.GetDirectoryName(basePath);
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, name + ".*").Length == 0) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        static Object ReadPrefab(string file, string name, Type type)
        {
            var go = new GameObject(name) { isAsset = true };
            foreach (var component in JObject.Parse(File.ReadAllText(file)))
            {
                var componentType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .First(t => t.Name == component.Key && typeof(Component).IsAssignableFrom(t));
                var added = Engine.AddComponent(go, componentType);
                AssetJson.Overwrite(added, component.Value.ToString(), file);
                // The placeholders that the file's values replaced go at once, so that no copy of the prefab carries them.
                Engine.DropReplacedPlaceholders(added);
            }
            return type == typeof(GameObject) ? go : go.GetComponent(type);
        }

        // Unloading only frees memory in the engine; a headless asset holds nothing worth freeing, and reloading must give the same object.
        public static void UnloadAsset(Object assetToUnload) { }

        public static void UnloadUnusedAssets() { }
    }
}
