// Stand-in for the data Unity's scene and prefab deserialiser would provide: fills an object's null serialized
// fields (public and [SerializeField] instance fields, inherited ones too) as deserialising does. Strings become "",
// arrays and List<> empty, [Serializable] class fields new instances (filled the same way); null references of
// Unity object types get blank placeholders: a child GameObject (with a RectTransform) carrying the component, filled
// to a smaller depth (under a ScriptableObject it is a prefab asset); a blank ScriptableObject; or a blank asset
// (Sprite, Texture, Material, AudioClip ...) made by its parameterless constructor. References declared by the engine
// stand-ins' own components (Toggle.group, Graphic.material ...) stay null, as Unity's defaults are. Used by
// Engine.CreatePlaceholder/CreatePrefab, ScriptableObject.CreateInstance and Resources.Load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.Headless
{
    public static class Placeholders
    {
        public const int DefaultDepth = 3;
        /// <summary>
        /// This stub stops filling nested [Serializable] values at 7 levels, a lower limit than the
        /// nesting depth of 10 at which Unity's serializer stops.
        /// </summary>
        private const int SerializableDepth = 7;
        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, FieldInfo[]> SerializedFieldCache = new Dictionary<Type, FieldInfo[]>();

        public static void Fill(object target, int depth = DefaultDepth)
        {
            if (target is GameObject go)
            {
                FillGameObject(go, depth);
                return;
            }
            Transform owner = (target as Component)?.transform;
            FillFields(target, owner, depth, SerializableDepth);
        }

        public static void SetField(object target, string name, object value)
        {
            FieldInfo field = SerializedFields(target.GetType()).FirstOrDefault(f => f.Name == name);
            if (field == null)
            {
                throw new ArgumentException(target.GetType().Name + " has no serialized field " + name);
            }
            field.SetValue(target, value);
        }

        internal static void FillGameObject(GameObject go, int depth)
        {
            foreach (Component c in go.components.ToArray())
            {
                FillFields(c, go.transform, depth, SerializableDepth);
            }
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            lock (SerializedFieldCache)
            {
                if (SerializedFieldCache.TryGetValue(type, out FieldInfo[] cached))
                {
                    return cached;
                }
                List<FieldInfo> result = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                {
                    if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject))
                    {
                        break;
                    }
                    foreach (FieldInfo f in t.GetFields(Fields))
                    {
                        if (IsSerialized(f))
                        {
                            result.Add(f);
                        }
                    }
                }
                cached = result.ToArray();
                SerializedFieldCache[type] = cached;
                return cached;
            }
        }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(f.FieldType, true);
        }

        internal static bool IsSerializableType(Type t, bool allowCollections)
        {
            // IsPrimitive also admits IntPtr and UIntPtr, and decimal is admitted explicitly, so
            // this stub treats all three as serialized, while Unity's serializer stores none of
            // them.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal))
            {
                return true;
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (allowCollections && t.IsArray && t.GetArrayRank() == 1)
            {
                return IsSerializableType(t.GetElementType(), false);
            }
            if (allowCollections && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (t.IsGenericTypeDefinition || t.IsInterface || t.IsPointer || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || !t.IsAbstract)
                && !(t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        internal static bool IsSerializableClass(Type t)
        {
            return t.IsClass && !typeof(Object).IsAssignableFrom(t) && t != typeof(string) && !t.IsArray
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(t, false);
        }

        // Unity deserialises a [Serializable] class without calling a constructor when it has no parameterless one.
        internal static object CreateSerializable(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static void FillFields(object target, Transform owner, int depth, int serializableDepth)
        {
            if (target == null || serializableDepth <= 0)
            {
                return;
            }
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                object value = f.GetValue(target);
                int referenceDepth = IsEngineType(f.DeclaringType) ? 0 : depth;
                object filled = FillValue(value, f.FieldType, f.Name, owner, referenceDepth, serializableDepth);
                if (!ReferenceEquals(filled, value))
                {
                    f.SetValue(target, filled);
                }
            }
        }

        private static bool IsEngineType(Type type)
        {
            string assembly = type.Assembly.GetName().Name;
            return assembly == "UnityEngine" || assembly.StartsWith("UnityEngine.", StringComparison.Ordinal);
        }

        private static object FillValue(object value, Type type, string name, Transform owner, int depth, int serializableDepth)
        {
            if (type == typeof(string))
            {
                return value ?? string.Empty;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (!Object.IsNull(value as Object) || depth <= 0)
                {
                    return value;
                }
                return CreateBlank(type, name, owner, depth - 1);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                Array array = value as Array ?? Array.CreateInstance(element, 0);
                if (IsSerializableClass(element) || element == typeof(string))
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(FillValue(array.GetValue(i), element, name, owner, depth, serializableDepth - 1), i);
                    }
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = value as IList ?? (IList)Activator.CreateInstance(type);
                if (IsSerializableClass(element) || element == typeof(string))
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        list[i] = FillValue(list[i], element, name, owner, depth, serializableDepth - 1);
                    }
                }
                return list;
            }
            if (IsSerializableClass(type))
            {
                if (value == null)
                {
                    if (serializableDepth <= 1)
                    {
                        return null;
                    }
                    value = CreateSerializable(type);
                }
                FillFields(value, owner, depth, serializableDepth - 1);
                return value;
            }
            return value;
        }

        internal static Object CreateBlank(Type type, string name, Transform owner, int depth)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract && type != typeof(Component))
                {
                    // A scene holds some concrete component there: the only one the assemblies offer, else none.
                    Type abstractType = type;
                    if (!SoleConcrete.TryGetValue(abstractType, out type))
                    {
                        Type[] concrete = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                            .Where(candidate => abstractType.IsAssignableFrom(candidate) && !candidate.IsAbstract && !candidate.ContainsGenericParameters).Take(2).ToArray();
                        type = SoleConcrete[abstractType] = concrete.Length == 1 ? concrete[0] : null;
                    }
                    if (type == null)
                    {
                        return null;
                    }
                }
                GameObject child = Engine.CreatePlaceholderObject(name, owner == null);
                child.SetActive(false);
                if (owner != null)
                {
                    child.transform.SetParent(owner, false);
                }
                Component component = type == typeof(GameObject) || type == typeof(Component) ? child.transform : Engine.AddComponent(child, type, true);
                FillGameObject(child, depth);
                child.SetActive(true);
                return type == typeof(GameObject) ? child : (Object)component;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (type.IsAbstract)
                {
                    return null;
                }
                ScriptableObject so = Engine.CreateScriptableObject(type, null);
                so.name = name;
                return so;
            }
            return CreateAsset(type, name);
        }

        private static readonly Dictionary<Type, Type> SoleConcrete = new Dictionary<Type, Type>();

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        internal static Object CreateAsset(Type type, string name)
        {
            Object asset;
            if (type == typeof(Sprite))
            {
                asset = Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            }
            else if (type == typeof(Object))
            {
                asset = new Object();
            }
            else if (!type.IsAbstract && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            else
            {
                return null;
            }
            asset.name = name;
            return asset;
        }
    }
}
