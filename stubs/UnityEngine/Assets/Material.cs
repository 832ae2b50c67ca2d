// Stand-in for Unity's Material and Shader: headless. A material keeps its shader and the property values set
// on it (read back by the getters); nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> PropertyIds = new Dictionary<string, int>();

        internal Shader()
        {
        }

        /// <summary>
        /// Always a new shader with the name; Unity gives null for an unknown name and one object
        /// per name.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

        public static int PropertyToID(string name)
        {
            lock (PropertyIds)
            {
                if (!PropertyIds.TryGetValue(name, out int id))
                {
                    id = PropertyIds.Count + 1;
                    PropertyIds[name] = id;
                }
                return id;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> properties = new Dictionary<int, object>();

        internal Material() : this(new Shader())
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            properties[Shader.PropertyToID("_Color")] = Color.white;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<int, object>(source.properties);
        }

        /// <summary>
        /// Internal here, so other code cannot read or swap the shader; Unity's Material.shader is
        /// public.
        /// </summary>
        internal Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        private T Get<T>(int id)
        {
            return properties.TryGetValue(id, out object value) && value is T t ? t : default(T);
        }

        public void SetFloat(string name, float value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { properties[nameID] = value; }
        public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
        public float GetFloat(int nameID) { return Get<float>(nameID); }
        public void SetInt(string name, int value) { properties[Shader.PropertyToID(name)] = (float)value; }
        public void SetInt(int nameID, int value) { properties[nameID] = (float)value; }
        public int GetInt(string name) { return (int)Get<float>(Shader.PropertyToID(name)); }
        public void SetColor(string name, Color value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetColor(int nameID, Color value) { properties[nameID] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        /// <summary>
        /// No GetTexture here, so a set texture can't be read back.
        /// </summary>
        public void SetTexture(string name, Texture value) { properties[Shader.PropertyToID(name)] = value; }
        public void SetTexture(int nameID, Texture value) { properties[nameID] = value; }
    }
}
