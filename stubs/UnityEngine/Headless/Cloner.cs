// Stand-in for Unity's native Instantiate: deep clone of a GameObject tree with its components. Serialized fields
// (public and [SerializeField], inherited ones too) are copied, [Serializable] class values, arrays and lists deep,
// references to objects inside the cloned tree are pointed at their clones. Awake/OnEnable run on the clone if it
// is active. Instantiate of a component returns the clone's component; a ScriptableObject or asset is copied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Headless
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is GameObject go)
            {
                return CloneTree(go, parent, worldSpace, position, rotation, null);
            }
            if (original is Component component)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                CloneTree(component.gameObject, parent, worldSpace, position, rotation, map);
                return map[component];
            }
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopySerialized(so, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
                copy.name = so.name + "(Clone)";
                Engine.CallMessage(copy, "Awake");
                Engine.CallMessage(copy, "OnEnable");
                return copy;
            }
            if (original is Material material)
            {
                return new Material(material) { name = material.name + "(Clone)" };
            }
            Object asset = original.ShallowCopy();
            asset.AssignNewInstanceId();
            asset.name = original.name + "(Clone)";
            return asset;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            map = map ?? new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = Build(original, map, pairs);
            root.name = original.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                CopySerialized(pair.Key, pair.Value, map, 0);
            }
            if (parent != null)
            {
                if (position.HasValue)
                {
                    root.transform.SetParent(parent, false);
                }
                else
                {
                    if (worldSpace)
                    {
                        root.transform.position = original.transform.position;
                        root.transform.rotation = original.transform.rotation;
                    }
                    root.transform.SetParent(parent, worldSpace);
                }
            }
            if (position.HasValue)
            {
                root.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                root.transform.rotation = rotation.Value;
            }
            root.activeSelfValue = original.activeSelfValue;
            Engine.RefreshHierarchy(root);
            return root;
        }

        private static GameObject Build(GameObject original, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(original.name);
            clone.activeSelfValue = false;
            clone.tag = original.tag;
            map[original] = clone;
            if (original.transform is RectTransform)
            {
                clone.ReplaceTransform(new RectTransform());
            }
            clone.transform.CopyLocal(original.transform);
            map[original.transform] = clone.transform;
            foreach (Component c in original.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour behaviour)
                {
                    ((Behaviour)copy).enabledValue = behaviour.enabledValue;
                }
                Engine.AttachWithoutLifecycle(clone, copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in original.transform.children)
            {
                GameObject childClone = Build(child.gameObject, map, pairs);
                childClone.activeSelfValue = child.gameObject.activeSelfValue;
                childClone.transform.parentValue = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        private static void CopySerialized(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Placeholders.SerializedFields(source.GetType()))
            {
                f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object obj)
            {
                return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            }
            if (value is string || type.IsValueType)
            {
                return value;
            }
            if (value is Array array)
            {
                Type element = array.GetType().GetElementType();
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), element, map, depth + 1), i);
                }
                return copy;
            }
            Type actual = value.GetType();
            if (actual.IsGenericType && actual.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = actual.GetGenericArguments()[0];
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(actual);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, element, map, depth + 1));
                }
                return copy;
            }
            if (depth < MaxDepth && Placeholders.IsSerializableClass(actual))
            {
                object copy = Placeholders.CreateSerializable(actual);
                CopySerialized(value, copy, map, depth + 1);
                return copy;
            }
            return depth < MaxDepth ? value : null;
        }
    }
}
