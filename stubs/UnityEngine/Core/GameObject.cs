// Stand-in for Unity's GameObject: headless. Holds active state, components, tag, layer and scene; the
// hierarchy lives on Transform. Activation runs Awake/OnEnable/OnDisable through UnityEngine.Headless.Engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Headless;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isPrefabAsset;
        internal System.Collections.Generic.LinkedListNode<GameObject> registryNode;
        internal int sceneHandle;
        private Transform transformValue;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            sceneHandle = Engine.SceneForNewObjects;
            transformValue = new Transform();
            AttachComponent(transformValue);
            Engine.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return transformValue; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any string is accepted, while Unity throws when setting a tag that is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                for (Transform t = transformValue; t != null; t = t.parentValue)
                {
                    if (!t.gameObject.activeSelfValue || t.gameObject.isPrefabAsset)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed)
            {
                return;
            }
            activeSelfValue = value;
            Engine.RefreshHierarchy(this);
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        internal void AttachComponent(Component component)
        {
            component.gameObjectValue = this;
            components.Add(component);
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = transformValue;
            replacement.CopyFrom(old);
            int index = components.IndexOf(old);
            components[index] = replacement;
            replacement.gameObjectValue = this;
            transformValue = replacement;
            old.destroyed = true;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType, true);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)Engine.ComponentsInChildren(this, typeof(T), includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Engine.ComponentsInChildren(this, typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return (T)(object)Engine.ComponentsInParent(this, typeof(T), false).FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return Engine.FindGameObject(name);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag just finds nothing here; Unity throws for it.
            return Engine.LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);
        }
    }
}
