// Stand-in for Unity's native player loop and object registry: the headless hooks that the start, the tests and
// the other engine stand-ins use.
//
// Player loop:
//   Engine.Step(float dt)                 runs one frame: pending scene loads, Start, FixedUpdate (+ WaitForFixedUpdate)
//                                         at Time.fixedDeltaTime steps, Update (+ IEngineBehaviour.OnEngineUpdate),
//                                         Invoke timers, coroutines, LateUpdate, end-of-frame coroutines, deferred Destroy.
//   Engine.Quitting                       true once Application.Quit ran (OnApplicationQuit sent); the start stops then.
//   Engine.QueueInput(Action click)       a pointer event, delivered in the next frame's Update phase after its fixed
//                                         steps, as Unity's event system does (the start's typed clicks go through it).
//   Engine.SetTouches(params Touch[])     the touches Input reports from now on (none by default).
//   Engine.SetMouse(Vector3 position, int pressedButton)  Input.mousePosition, and GetMouseButtonDown(button)
//                                         true during the next frame (pressedButton -1: none).
//   Engine.Reset()                        destroys every scene object and prefab asset and forgets scenes, coroutines,
//                                         Invoke timers, loaded and registered prefabs and the quit flag (between
//                                         tests); registered scene builders stay.
//   IEngineBehaviour                      components of other assemblies that are not MonoBehaviours (Animator,
//                                         AudioSource, VideoPlayer, PlayableDirector ...) implement it to get Awake,
//                                         OnEnable, OnDisable, OnDestroy and a per-frame OnEngineUpdate while active.
// Folders and settings (set before the first frame; defaults in brackets):
//   Engine.ResourcesFolder                Resources.Load root [src/Resources found walking up from the current
//                                         directory, then from AppContext.BaseDirectory]
//   Engine.PersistentDataPath             Application.persistentDataPath, PlayerPrefs file [<temp>/hope-persistent]
//   Engine.LoadPlayerSettings(string)     reads a JSON object {"version", "platform"} [PlayerSettings.json beside
//                                         ResourcesFolder, i.e. src/PlayerSettings.json, when it exists]
//   Engine.Version, Engine.Platform, Engine.Language, Engine.Reachability
//                                         Application.version ["0.1"], platform [LinuxPlayer], systemLanguage
//                                         [English], internetReachability [ReachableViaLocalAreaNetwork]
// Scenes:
//   Engine.RegisterScene(string name, Action build)   SceneManager.LoadScene(name) destroys what is not kept with
//                                         DontDestroyOnLoad (Single mode) on the next frame and runs build.
// Placeholders for scene and prefab data:
//   Engine.CreatePlaceholder<T>(bool active = true) / CreatePlaceholder(Type, bool active = true)
//                                         a GameObject (with a RectTransform, as UI objects have) holding component T in
//                                         the current scene, serialized fields filled (Placeholders.Fill) before it is
//                                         activated (no Awake while inactive).
//   Engine.CreatePrefab<T>() / CreatePrefab(Type)   the same as a prefab asset: outside every scene, never awake,
//                                         survives scene loads; Instantiate gives a live clone.
//   Placeholders.Fill(object target, int depth = 3)  fills one object's null serialized fields.
//   Placeholders.SetField(object target, string name, object value)  sets a serialized field (private and inherited
//                                         ones too) by its serialized name, as the inspector would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Headless
{
    public interface IEngineBehaviour
    {
        void OnEngineAwake()
        {
        }

        void OnEngineEnable()
        {
        }

        void OnEngineDisable()
        {
        }

        void OnEngineUpdate()
        {
        }

        void OnEngineDestroy()
        {
        }
    }

    public static class Engine
    {
        private const BindingFlags InstanceMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal const int PrefabSceneHandle = -2;
        internal const int KeptSceneHandle = -1;

        private static readonly LinkedList<GameObject> gameObjects = new LinkedList<GameObject>();
        private static readonly LinkedList<Component> components = new LinkedList<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> pendingDestroys = new List<Object>();
        private static readonly List<KeyValuePair<Object, float>> timedDestroys = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string, Type), MethodInfo> methods = new Dictionary<(Type, string, Type), MethodInfo>();
        private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        private static readonly List<SceneRecord> scenes = new List<SceneRecord>();
        private static readonly List<PendingSceneOperation> pendingSceneOperations = new List<PendingSceneOperation>();
        private static int nextSceneHandle = 1;
        private static SceneRecord activeScene;
        private static int buildingScene;
        private static bool stepping;
        private static bool quitRequested;
        private static string resourcesFolder;
        private static string persistentDataPath;
        private static bool settingsLoaded;
        private static string version = "0.1";

        private sealed class InvokeEntry
        {
            public MonoBehaviour Target;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal sealed class SceneRecord
        {
            public int Handle;
            public string Name;
        }

        private sealed class PendingSceneOperation
        {
            public string Name;
            public LoadSceneMode Mode;
            public SceneRecord Unload;
            public AsyncOperation Operation;
            public int Frame;
        }

        public static bool Quitting { get; private set; }

        public static string ResourcesFolder
        {
            get { return resourcesFolder ?? (resourcesFolder = FindResourcesFolder()); }
            set
            {
                resourcesFolder = value;
                Resources.ClearCache();
            }
        }

        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null)
                {
                    persistentDataPath = Path.Combine(Path.GetTempPath(), "hope-persistent");
                }
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set { persistentDataPath = value; }
        }

        public static string Version
        {
            get
            {
                EnsureSettings();
                return version;
            }
            set
            {
                settingsLoaded = true;
                version = value;
            }
        }

        public static RuntimePlatform Platform { get; set; } = RuntimePlatform.LinuxPlayer;

        public static SystemLanguage Language { get; set; } = SystemLanguage.English;

        public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        private static string FindResourcesFolder()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string candidate = Path.Combine(dir.FullName, "src", "Resources");
                    if (Directory.Exists(candidate))
                    {
                        return candidate;
                    }
                    if (dir.Name == "src" && Directory.Exists(Path.Combine(dir.FullName, "Resources")))
                    {
                        return Path.Combine(dir.FullName, "Resources");
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
        }

        private static void EnsureSettings()
        {
            if (settingsLoaded)
            {
                return;
            }
            settingsLoaded = true;
            string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(ResourcesFolder)), "PlayerSettings.json");
            if (File.Exists(file))
            {
                LoadPlayerSettings(file);
            }
        }

        public static void LoadPlayerSettings(string path)
        {
            settingsLoaded = true;
            using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(path)))
            {
                foreach (System.Text.Json.JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    string value = p.Value.ToString();
                    switch (p.Name)
                    {
                        case "version": version = value; break;
                        case "platform": Platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), value, true); break;
                    }
                }
            }
        }

        // ---------------------------------------------------------------- registry

        private static GameObject[] RootGameObjects()
        {
            return LiveGameObjects().Where(g => g.transform.parentValue == null && !g.isPrefabAsset).ToArray();
        }

        private static readonly Queue<Action> inputs = new Queue<Action>();

        public static void QueueInput(Action input)
        {
            inputs.Enqueue(input);
        }

        public static void Reset()
        {
            inputs.Clear();
            foreach (GameObject root in LiveGameObjects().Where(g => g.transform.parentValue == null))
            {
                DestroyNow(root);
            }
            Resources.ClearCache();
            Resources.Prefabs.Clear();
            coroutines.Clear();
            invokes.Clear();
            pendingDestroys.Clear();
            timedDestroys.Clear();
            pendingSceneOperations.Clear();
            scenes.Clear();
            activeScene = null;
            quitRequested = false;
            Quitting = false;
            Time.timeScale = 1f;
        }

        internal static void RegisterGameObject(GameObject go)
        {
            go.registryNode = gameObjects.AddLast(go);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            return gameObjects.Where(g => !g.destroyed).ToArray();
        }

        internal static int SceneForNewObjects
        {
            get
            {
                if (buildingScene != 0)
                {
                    return buildingScene;
                }
                return ActiveSceneRecord.Handle;
            }
        }

        internal static SceneRecord ActiveSceneRecord
        {
            get
            {
                if (activeScene == null)
                {
                    activeScene = new SceneRecord { Handle = nextSceneHandle++, Name = string.Empty };
                    scenes.Add(activeScene);
                }
                return activeScene;
            }
        }

        internal static bool IsSearchActive(GameObject go, bool includeInactive)
        {
            if (includeInactive)
            {
                return true;
            }
            for (Transform t = go.transform; t != null; t = t.parentValue)
            {
                if (!t.gameObject.activeSelfValue)
                {
                    return false;
                }
            }
            return true;
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            CollectChildren(go, type, includeInactive, result);
            return result;
        }

        private static void CollectChildren(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!IsSearchActive(go, includeInactive))
            {
                return;
            }
            result.AddRange(go.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
            foreach (Transform child in go.transform.children.ToArray())
            {
                CollectChildren(child.gameObject, type, includeInactive, result);
            }
        }

        internal static IEnumerable<Component> ComponentsInParent(GameObject go, Type type, bool includeInactive)
        {
            List<Component> result = new List<Component>();
            for (Transform t = go.transform; t != null; t = t.parentValue)
            {
                if (includeInactive || IsSearchActive(t.gameObject, false))
                {
                    result.AddRange(t.gameObject.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
                }
            }
            return result;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (type == typeof(GameObject))
            {
                return LiveGameObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToArray();
            }
            // A Transform is kept on its GameObject, not in the component registry.
            IEnumerable<Component> transforms = LiveGameObjects().Select(g => (Component)g.transform);
            return transforms.Concat(components).Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObjectValue.activeInHierarchy).Cast<Object>().ToArray();
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name.Contains("/"))
            {
                string path = name.TrimStart('/');
                string rootName = path.Split('/')[0];
                string rest = path.Length > rootName.Length ? path.Substring(rootName.Length + 1) : null;
                foreach (GameObject root in LiveGameObjects().Where(g => g.transform.parentValue == null && g.activeInHierarchy && g.name == rootName))
                {
                    Transform found = rest == null ? root.transform : root.transform.Find(rest);
                    if (found != null && found.gameObject.activeInHierarchy)
                    {
                        return found.gameObject;
                    }
                }
                return null;
            }
            return LiveGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
        }

        // ---------------------------------------------------------------- components and lifecycle

        internal static Component AddComponent(GameObject go, Type type, bool addRequired)
        {
            if (go == null || go.destroyed)
            {
                throw new MissingReferenceException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (type == typeof(Transform))
            {
                return go.transform;
            }
            if (type == typeof(RectTransform))
            {
                if (!(go.transform is RectTransform))
                {
                    go.ReplaceTransform(new RectTransform());
                }
                return go.transform;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + type);
                return null;
            }
            if (addRequired)
            {
                foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                {
                    foreach (Type t in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                    {
                        if (t != null && go.GetComponent(t) == null)
                        {
                            AddComponent(go, t, true);
                        }
                    }
                }
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            go.AttachComponent(component);
            component.registryNode = components.AddLast(component);
            RefreshComponent(component);
            return component;
        }

        internal static void AttachWithoutLifecycle(GameObject go, Component component)
        {
            go.AttachComponent(component);
            component.registryNode = components.AddLast(component);
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                RefreshComponent(c);
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            GameObject go = c.gameObjectValue;
            if (c.destroyed || go == null)
            {
                return;
            }
            if (!go.activeInHierarchy)
            {
                if (c.enableCalled)
                {
                    c.enableCalled = false;
                    SendDisable(c);
                }
                if (c.awakeCalled && c is MonoBehaviour mb)
                {
                    StopAllCoroutines(mb);
                }
                return;
            }
            if (!c.awakeCalled)
            {
                c.awakeCalled = true;
                if (c is MonoBehaviour)
                {
                    CallMessage(c, "Awake");
                }
                if (c is IEngineBehaviour awakeHook)
                {
                    Guard(awakeHook.OnEngineAwake);
                }
                if (c.destroyed || !go.activeInHierarchy)
                {
                    return;
                }
            }
            bool enabled = !(c is Behaviour b) || b.enabled;
            if (enabled && !c.enableCalled)
            {
                c.enableCalled = true;
                if (c is MonoBehaviour)
                {
                    CallMessage(c, "OnEnable");
                }
                if (c is IEngineBehaviour enableHook)
                {
                    Guard(enableHook.OnEngineEnable);
                }
            }
            else if (!enabled && c.enableCalled)
            {
                c.enableCalled = false;
                SendDisable(c);
            }
        }

        private static void SendDisable(Component c)
        {
            if (c is MonoBehaviour)
            {
                CallMessage(c, "OnDisable");
            }
            if (c is IEngineBehaviour hook)
            {
                Guard(hook.OnEngineDisable);
            }
        }

        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static MethodInfo FindMethod(Type type, string name, Type argument)
        {
            (Type, string, Type) key = (type, name, argument);
            lock (methods)
            {
                if (methods.TryGetValue(key, out MethodInfo cached))
                {
                    return cached;
                }
                MethodInfo found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(InstanceMembers | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.IsGenericMethodDefinition)
                        {
                            continue;
                        }
                        ParameterInfo[] ps = m.GetParameters();
                        if (argument == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argument))
                        {
                            found = m;
                            break;
                        }
                    }
                }
                methods[key] = found;
                return found;
            }
        }

        private static bool HasMessage(Component c, string name)
        {
            return FindMethod(c.GetType(), name, null) != null;
        }

        internal static object CallMessage(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name, null);
            if (m == null)
            {
                return null;
            }
            try
            {
                object result = m.Invoke(target, null);
                if (result is IEnumerator routine && target is MonoBehaviour mb && name == "Start")
                {
                    StartCoroutine(mb, routine, null);
                }
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static object CallByName(MonoBehaviour target, string name, object argument)
        {
            MethodInfo m = argument == null ? FindMethod(target.GetType(), name, null) : FindMethod(target.GetType(), name, argument.GetType());
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + name + " couldn't be called.");
                return null;
            }
            try
            {
                return m.Invoke(target, argument == null ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj) || obj.destroyQueued)
            {
                return;
            }
            if (delay > 0f)
            {
                timedDestroys.Add(new KeyValuePair<Object, float>(obj, Time.timeValue + delay));
                return;
            }
            obj.destroyQueued = true;
            pendingDestroys.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead: " + t.name);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                if (obj is ScriptableObject)
                {
                    CallMessage(obj, "OnDisable");
                    CallMessage(obj, "OnDestroy");
                }
                obj.destroyed = true;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToArray())
                {
                    if (c.enableCalled)
                    {
                        c.enableCalled = false;
                        SendDisable(c);
                    }
                }
            }
            foreach (GameObject g in tree)
            {
                // A child that an OnDestroy moved out of the tree before its turn (a pool taking back its rented rows)
                // lives on, as in Unity.
                if (!InTree(g.transform, go.transform))
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    SendDestroy(c);
                }
            }
            tree.RemoveAll(g => !InTree(g.transform, go.transform));
            if (go.transform.parentValue != null)
            {
                go.transform.parentValue.children.Remove(go.transform);
                go.transform.parentValue = null;
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components)
                {
                    ForgetComponent(c);
                }
                g.destroyed = true;
                if (g.registryNode != null)
                {
                    gameObjects.Remove(g.registryNode);
                    g.registryNode = null;
                }
            }
        }

        private static bool InTree(Transform t, Transform root)
        {
            while (t != null && t != root)
            {
                t = t.parentValue;
            }
            return t == root;
        }

        private static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children)
            {
                CollectTree(child.gameObject, tree);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.enableCalled)
            {
                c.enableCalled = false;
                SendDisable(c);
            }
            SendDestroy(c);
            ForgetComponent(c);
            c.gameObjectValue?.components.Remove(c);
        }

        private static void SendDestroy(Component c)
        {
            if (!c.awakeCalled)
            {
                return;
            }
            if (c is MonoBehaviour)
            {
                CallMessage(c, "OnDestroy");
            }
            if (c is IEngineBehaviour hook)
            {
                Guard(hook.OnEngineDestroy);
            }
        }

        private static void ForgetComponent(Component c)
        {
            c.destroyed = true;
            if (c.registryNode != null)
            {
                components.Remove(c.registryNode);
                c.registryNode = null;
            }
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                invokes.RemoveAll(i => i.Target == mb);
            }
        }

        private static void ProcessDestroys()
        {
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].Value <= Time.timeValue)
                {
                    Object obj = timedDestroys[i].Key;
                    timedDestroys.RemoveAt(i);
                    QueueDestroy(obj, 0f);
                }
            }
            while (pendingDestroys.Count > 0)
            {
                Object[] batch = pendingDestroys.ToArray();
                pendingDestroys.Clear();
                foreach (Object obj in batch)
                {
                    obj.destroyQueued = false;
                    DestroyNow(obj);
                }
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parentValue != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneHandle = KeptSceneHandle;
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.gameObjectValue == null || !owner.gameObjectValue.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        private static void Advance(Coroutine co)
        {
            while (!co.finished)
            {
                if (co.stack.Count == 0)
                {
                    co.finished = true;
                    ResumeWaiters(co);
                    return;
                }
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.finished = true;
                    return;
                }
                if (co.finished)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = current;
                co.resumeFrame = Time.frameCountValue;
                if (current is WaitForSeconds wait)
                {
                    co.resumeTime = Time.timeValue + wait.seconds;
                }
                return;
            }
        }

        // Unity resumes a coroutine that yielded another in the frame the other ends, not in the next.
        private static void ResumeWaiters(Coroutine done)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.finished && co.waitingOn == done && !Object.IsNull(co.owner))
                {
                    co.waitingOn = null;
                    Advance(co);
                }
            }
        }

        private enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame)
            {
                return phase == Phase.EndOfFrame;
            }
            if (w is WaitForFixedUpdate)
            {
                return phase == Phase.Fixed;
            }
            if (phase != Phase.Update)
            {
                return false;
            }
            if (w is Coroutine other)
            {
                return other.finished;
            }
            if (w is AsyncOperation op)
            {
                return op.isDone;
            }
            if (w is WaitForSeconds)
            {
                return Time.timeValue >= co.resumeTime && Time.frameCountValue > co.resumeFrame;
            }
            return Time.frameCountValue > co.resumeFrame;
        }

        private static void RunCoroutines(Phase phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.finished)
                {
                    continue;
                }
                if (Object.IsNull(co.owner))
                {
                    co.finished = true;
                    continue;
                }
                if (Ready(co, phase))
                {
                    co.waitingOn = null;
                    Advance(co);
                }
            }
            coroutines.RemoveAll(c => c.finished);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.owner == owner)
            {
                routine.finished = true;
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && co.routine == routine)
                {
                    co.finished = true;
                }
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == owner && co.methodName == methodName)
                {
                    co.finished = true;
                }
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.finished = true;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeEntry { Target = target, Method = method, Time = Time.timeValue + Math.Max(delay, 0f), Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => i.Target == target && (method == null || i.Method == method));
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry) || entry.Time > Time.timeValue)
                {
                    continue;
                }
                if (Object.IsNull(entry.Target))
                {
                    invokes.Remove(entry);
                    continue;
                }
                if (entry.Repeat > 0f)
                {
                    entry.Time += entry.Repeat;
                }
                else
                {
                    invokes.Remove(entry);
                }
                CallByName(entry.Target, entry.Method, null);
            }
        }

        // ---------------------------------------------------------------- player loop

        public static void Step(float dt)
        {
            if (stepping)
            {
                throw new InvalidOperationException("Engine.Step is not re-entrant.");
            }
            stepping = true;
            try
            {
                dt = Math.Max(dt, 0f);
                Time.frameCountValue++;
                Time.unscaledTimeValue += dt;
                // The scaled step goes into deltaTime and time with no upper limit. Unity instead
                // clamps Time.deltaTime to Time.maximumDeltaTime, so in this stub one long Step
                // advances time, Invoke timers and WaitForSeconds by the whole span.
                Time.deltaTimeValue = dt * Time.timeScale;
                Time.timeValue += Time.deltaTimeValue;
                RunSceneOperations();
                RunStarts();
                RunFixedSteps();
                while (inputs.Count > 0)
                {
                    Guard(inputs.Dequeue());
                }
                foreach (Component c in LiveBehaviours())
                {
                    if (c is MonoBehaviour)
                    {
                        EnsureStarted(c);
                        CallIfLive(c, "Update");
                    }
                    if (c is IEngineBehaviour hook && c.enableCalled && !c.destroyed)
                    {
                        Guard(hook.OnEngineUpdate);
                    }
                }
                RunInvokes();
                RunCoroutines(Phase.Update);
                foreach (Component c in LiveBehaviours())
                {
                    if (c is MonoBehaviour && c.startCalled)
                    {
                        CallIfLive(c, "LateUpdate");
                    }
                }
                RunCoroutines(Phase.EndOfFrame);
                ProcessDestroys();
            }
            finally
            {
                stepping = false;
            }
            if (quitRequested && !Quitting)
            {
                SendQuit();
            }
        }

        private static Component[] LiveBehaviours()
        {
            return components.Where(c => c.enableCalled).ToArray();
        }

        private static void CallIfLive(Component c, string message)
        {
            if (c.enableCalled && !c.destroyed && HasMessage(c, message))
            {
                CallMessage(c, message);
            }
        }

        private static void EnsureStarted(Component c)
        {
            if (!c.startCalled && c.enableCalled && !c.destroyed)
            {
                c.startCalled = true;
                CallMessage(c, "Start");
            }
        }

        private static void RunStarts()
        {
            foreach (Component c in LiveBehaviours())
            {
                if (c is MonoBehaviour)
                {
                    EnsureStarted(c);
                }
            }
        }

        private static void RunFixedSteps()
        {
            float fixedStep = Math.Max(Time.fixedDeltaTime, 0.0001f);
            int steps = 0;
            // Fixed steps catch up until fixed time reaches the frame time, but never more than 50
            // per Step. Unity bounds the catch-up by Time.maximumDeltaTime instead. For example,
            // with a 0.02 fixedDeltaTime and a Step of 1.0, this stub runs 50 FixedUpdates at
            // once, where Unity would run only as many as the clamped delta allows.
            while (Time.fixedTimeValue + fixedStep <= Time.timeValue && steps < 50)
            {
                steps++;
                Time.fixedTimeValue += fixedStep;
                Time.inFixedStep = true;
                try
                {
                    foreach (Component c in LiveBehaviours())
                    {
                        if (c is MonoBehaviour && c.startCalled)
                        {
                            CallIfLive(c, "FixedUpdate");
                        }
                    }
                    RunCoroutines(Phase.Fixed);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            // When the 50-step cap is hit, fixed time jumps to the frame time. Any remaining
            // backlog is dropped rather than carried into the next Step.
            if (steps == 50)
            {
                Time.fixedTimeValue = Time.timeValue;
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.SetTouches(touches);
        }

        public static void SetMouse(Vector3 position, int pressedButton)
        {
            Input.SetMouse(position, pressedButton);
        }

        internal static void RequestQuit()
        {
            quitRequested = true;
            if (!stepping)
            {
                SendQuit();
            }
        }

        private static void SendQuit()
        {
            if (Quitting)
            {
                return;
            }
            // SendQuit itself only sends OnApplicationQuit to awake MonoBehaviours and then raises
            // Application.quitting. It calls no OnDisable or OnDestroy and removes nothing from
            // the registry. Unity, by contrast, goes on to disable and destroy the scene objects
            // as the player shuts down.
            Quitting = true;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && c.awakeCalled && !c.destroyed)
                {
                    CallMessage(c, "OnApplicationQuit");
                }
            }
            Application.RaiseQuitting();
        }

        // ---------------------------------------------------------------- scenes

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        internal static Scene SceneByHandle(int handle)
        {
            return new Scene(handle);
        }

        internal static SceneRecord FindScene(int handle)
        {
            if (handle == KeptSceneHandle)
            {
                return new SceneRecord { Handle = KeptSceneHandle, Name = "DontDestroyOnLoad" };
            }
            return scenes.FirstOrDefault(s => s.Handle == handle);
        }

        internal static IEnumerable<SceneRecord> LoadedScenes
        {
            get { return scenes.ToArray(); }
        }

        internal static Scene ActiveScene
        {
            get { return new Scene(ActiveSceneRecord.Handle); }
        }

        internal static GameObject[] RootsOf(int handle)
        {
            return LiveGameObjects().Where(g => g.transform.parentValue == null && g.sceneHandle == handle && !g.isPrefabAsset).ToArray();
        }

        internal static AsyncOperation QueueSceneLoad(string name, LoadSceneMode mode, bool async)
        {
            if (name == null || !sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pendingSceneOperations.Add(new PendingSceneOperation { Name = name, Mode = mode, Operation = op, Frame = async ? Time.frameCountValue + 1 : Time.frameCountValue });
            return op;
        }

        internal static AsyncOperation QueueSceneUnload(int handle)
        {
            SceneRecord record = scenes.FirstOrDefault(s => s.Handle == handle);
            if (record == null)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            pendingSceneOperations.Add(new PendingSceneOperation { Unload = record, Operation = op, Frame = Time.frameCountValue });
            return op;
        }

        private static void RunSceneOperations()
        {
            foreach (PendingSceneOperation pending in pendingSceneOperations.ToArray())
            {
                if (pending.Frame >= Time.frameCountValue)
                {
                    continue;
                }
                pendingSceneOperations.Remove(pending);
                if (pending.Unload != null)
                {
                    UnloadScene(pending.Unload);
                }
                else
                {
                    LoadScene(pending.Name, pending.Mode);
                }
                pending.Operation.Complete();
            }
        }

        private static void UnloadScene(SceneRecord record)
        {
            foreach (GameObject root in RootsOf(record.Handle))
            {
                DestroyNow(root);
            }
            scenes.Remove(record);
            if (activeScene == record)
            {
                activeScene = scenes.FirstOrDefault();
            }
        }

        private static void LoadScene(string name, LoadSceneMode mode)
        {
            Scene previous = ActiveScene;
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneRecord record in scenes.ToArray())
                {
                    UnloadScene(record);
                }
                pendingDestroys.RemoveAll(o => Object.IsNull(o));
            }
            SceneRecord loaded = new SceneRecord { Handle = nextSceneHandle++, Name = name };
            scenes.Add(loaded);
            if (mode == LoadSceneMode.Single)
            {
                activeScene = loaded;
                Time.levelLoadTime = Time.timeValue;
            }
            int outer = buildingScene;
            buildingScene = loaded.Handle;
            try
            {
                sceneBuilders[name]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                buildingScene = outer;
            }
            SceneManager.RaiseSceneLoaded(new Scene(loaded.Handle), mode);
            if (mode == LoadSceneMode.Single)
            {
                SceneManager.RaiseActiveSceneChanged(previous, new Scene(loaded.Handle));
            }
        }

        // ---------------------------------------------------------------- placeholders and assets

        public static T CreatePlaceholder<T>(bool active = true) where T : Component
        {
            return (T)CreatePlaceholder(typeof(T), active);
        }

        public static Component CreatePlaceholder(Type type, bool active = true)
        {
            GameObject go = CreatePlaceholderObject(type.Name, false);
            go.SetActive(false);
            Component component = AddComponent(go, type, true);
            Placeholders.FillGameObject(go, Placeholders.DefaultDepth);
            go.SetActive(active);
            return component;
        }

        // A prefab that the game loads with Resources.Load(path), built by the host in code.
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Resources.Prefabs[path] = prefab;
        }

        public static T CreatePrefab<T>() where T : Component
        {
            return (T)CreatePrefab(typeof(T));
        }

        public static Component CreatePrefab(Type type)
        {
            GameObject go = CreatePlaceholderObject(type.Name, true);
            Component component = AddComponent(go, type, true);
            Placeholders.FillGameObject(go, Placeholders.DefaultDepth);
            return component;
        }

        internal static GameObject CreatePlaceholderObject(string name, bool prefabAsset)
        {
            GameObject go = new GameObject(name);
            if (prefabAsset)
            {
                go.isPrefabAsset = true;
                go.sceneHandle = PrefabSceneHandle;
            }
            go.ReplaceTransform(new RectTransform());
            return go;
        }

        internal static ScriptableObject CreateScriptableObject(Type type, Action<ScriptableObject> populate)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject or is abstract.");
                return null;
            }
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            populate?.Invoke(so);
            Placeholders.Fill(so, Placeholders.DefaultDepth);
            CallMessage(so, "Awake");
            CallMessage(so, "OnEnable");
            return so;
        }
    }
}
