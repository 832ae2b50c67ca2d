// Stand-in for Unity's Resources: headless, reads the Resources folder chosen by UnityEngine.Headless.Engine
// (default src/Resources). A ScriptableObject comes from <path>.json (fields by their serialized names, see
// Headless.SerializedJson), a TextAsset from any <path>.<ext> file (.txt, .json, .bytes ...), art (Sprite, Texture,
// AudioClip, Material ...) is a blank placeholder; data that is not there gives null, as in Unity. Loads are cached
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
        private static readonly Dictionary<string, Object> Cache = new Dictionary<string, Object>();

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
                if (json == null || type.IsAbstract)
                {
                    return null;
                }
                ScriptableObject so = Engine.CreateScriptableObject(type, target => SerializedJson.Populate(target, File.ReadAllText(json)));
                so.name = name;
                return so;
            }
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
                return null;
            }
            return Placeholders.CreateAsset(type, name);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToArray())
            {
                Cache.Remove(key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
