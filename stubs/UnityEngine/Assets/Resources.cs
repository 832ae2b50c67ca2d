// Stand-in for Unity's Resources: headless, reads the Resources folder chosen by UnityEngine.Headless.Engine
// (default src/Resources). A ScriptableObject comes from <path>.json (fields by their serialized names, see
// Headless.SerializedJson; an abstract type's asset names its class in "m_Script", as Unity's asset files do), a TextAsset from any <path>.<ext> file (.txt, .json, .bytes ...), art (Sprite, Texture,
// AudioClip, Material ...) is a blank placeholder; a prefab (GameObject or its component) is the one the host
// built in code and registered under its path; data that is not there gives null, as in Unity. Loads are cached
// until UnloadAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        internal static void ClearCache()
        {
            Cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path) || systemTypeInstance == null)
            {
                return null;
            }
            string key = Engine.ResourcesFolder + "|" + systemTypeInstance.FullName + "|" + path;
            if (Cache.TryGetValue(key, out Object cached) && !Object.IsNull(cached))
            {
                return cached;
            }
            Object loaded = LoadUncached(path, systemTypeInstance);
            if (loaded != null)
            {
                Cache[key] = loaded;
            }
            return loaded;
        }

        private static string FindFile(string path, params string[] extensions)
        {
            string full = Path.Combine(Engine.ResourcesFolder, path.Replace('\\', '/'));
            string directory = Path.GetDirectoryName(full);
            string stem = Path.GetFileName(full);
            if (!Directory.Exists(directory))
            {
                return null;
            }
            IEnumerable<string> files = Directory.GetFiles(directory, stem + ".*")
                .Where(f => Path.GetFileNameWithoutExtension(f) == stem)
                .Where(f => !f.EndsWith(".cs", StringComparison.OrdinalIgnoreCase) && !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
                .OrderBy(f => f, StringComparer.Ordinal);
            if (extensions.Length > 0)
            {
                files = files.Where(f => extensions.Contains(Path.GetExtension(f).ToLowerInvariant()));
            }
            return files.FirstOrDefault();
        }

        private static Object LoadUncached(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string json = FindFile(path, ".json");
                type = json != null && type.IsAbstract ? ScriptClass(type, File.ReadAllText(json)) : type;
                if (json == null || type == null)
                {
                    return null;
                }
                ScriptableObject so = Engine.CreateScriptableObject(type, target => SerializedJson.Populate(target, File.ReadAllText(json)));
                so.name = name;
                return so;
            }
            // Asking for plain Object gives only a TextAsset read from the first matching file,
            // whereas Unity returns whatever asset is at the path, such as a prefab or texture.
            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                string file = FindFile(path);
                if (file == null)
                {
                    return null;
                }
                return new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                Prefabs.TryGetValue(path, out GameObject prefab);
                return type == typeof(GameObject) || prefab == null ? prefab : prefab.GetComponent(type);
            }
            return Placeholders.CreateAsset(type, name);
        }

        private static Type ScriptClass(Type baseType, string json)
        {
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(json))
            {
                string name = doc.RootElement.TryGetProperty("m_Script", out System.Text.Json.JsonElement script) ? script.GetString() : null;
                return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
                    .FirstOrDefault(t => t.Name == name && !t.IsAbstract && baseType.IsAssignableFrom(t));
            }
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            // Only drops the cache entries holding this object, so a later Load builds a new
            // instance; Unity instead unloads the asset's data and refuses GameObjects and
            // components.
            foreach (string key in Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray())
            {
                Cache.Remove(key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Unloads nothing and is already done, while Unity frees unreferenced assets over
            // later frames.
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
