// Stand-in for the Unity engine (UnityEngine): plain game objects, components and transforms, messages
// (Awake, Start, Update) called by name, frames, coroutines, scenes, time, input, application, logging and
// text resources, plus a small host surface (EngineHost) that drives frames. No rendering, no sound.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        // A destroyed object compares equal to null, like in Unity.
        internal virtual bool IsDead
        {
            get { return false; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.IsDead;
            bool bNull = b is null || b.IsDead;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return o != null;
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        // Destroys a game object with its children (or the object of a component) at once.
        public static void Destroy(Object target)
        {
            // Unity destroys only the component when given a component, and it waits until after
            // the current Update loop. Here the whole object and every object under it leave the
            // object list at once, and no OnDestroy message is sent.
            GameObject gone = target is Component ? ((Component)target).gameObject : target as GameObject;
            foreach (GameObject o in new List<GameObject>(EngineHost.objects))
            {
                for (Transform t = o.transform; t != null; t = t.parent)
                {
                    if (t.gameObject == gone)
                    {
                        o.destroyed = true;
                        EngineHost.objects.Remove(o);
                        break;
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool destroyed;
        private bool active = true;

        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            EngineHost.objects.Add(this);
        }

        internal override bool IsDead
        {
            get { return destroyed; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return active && !destroyed && (parent is null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            // Unlike Unity, no OnEnable or OnDisable message is sent. Turning an object on only
            // wakes scripts that have not been awoken yet.
            bool wasActive = active;
            active = value;
            if (value && !wasActive)
            {
                EngineHost.AwakePending();
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T one)
                {
                    found.Add(one);
                }
            }
            return found.ToArray();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T();
            c.gameObject = this;
            components.Add(c);
            EngineHost.AwakePending();
            return c;
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject o in EngineHost.objects)
            {
                if (o.name == name && o.activeInHierarchy)
                {
                    return o;
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        internal override bool IsDead
        {
            get { return gameObject is null || gameObject.destroyed; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public bool CompareTag(string tag)
        {
            return gameObject.CompareTag(tag);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, unlike Unity's property, so changing it sends no OnEnable or
        /// OnDisable. It only decides whether Frame gives the script Start and Update.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            EngineHost.coroutines.Add(co);
            EngineHost.Step(co);
            return co;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = EngineHost.Call(this, methodName, new object[] { value });
            return result is IEnumerator routine ? StartCoroutine(routine) : null;
        }
    }

    public class Transform : Component
    {
        private Transform parentTransform;

        public Vector3 localPosition { get; set; } = Vector3.zero;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        // The world position and rotation stay, as Unity's default.
        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            parentTransform = newParent;
            position = worldPosition;
            rotation = worldRotation;
            EngineHost.AwakePending();
        }

        public Vector3 position
        {
            get
            {
                if (parentTransform is null)
                {
                    return localPosition;
                }
                return parentTransform.position + parentTransform.rotation * localPosition;
            }
            set
            {
                if (parentTransform is null)
                {
                    localPosition = value;
                }
                else
                {
                    localPosition = Inverse(parentTransform.rotation) * (value - parentTransform.position);
                }
            }
        }

        public Quaternion rotation
        {
            get
            {
                if (parentTransform is null)
                {
                    return localRotation;
                }
                return parentTransform.rotation * localRotation;
            }
            set
            {
                if (parentTransform is null)
                {
                    localRotation = value;
                }
                else
                {
                    localRotation = Inverse(parentTransform.rotation) * value;
                }
            }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotation.eulerAngles; }
            set { localRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position);
        }

        public void LookAt(Vector3 target)
        {
            Vector3 direction = target - position;
            if (direction != Vector3.zero)
            {
                rotation = Quaternion.LookRotation(direction);
            }
        }

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        private static Quaternion Inverse(Quaternion q)
        {
            return new Quaternion(-q.x, -q.y, -q.z, q.w);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal double resumeTime;      // waiting for WaitForSeconds until this engine time
        internal Coroutine waitingFor;   // waiting for another coroutine to end
        internal long steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only text files named path.csv or path.txt in a Resources folder beside the program
            // are found, and .csv is tried first. Each call reads the file again. A miss gives
            // null, as in Unity.
            foreach (string extension in new[] { ".csv", ".txt" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
                if (File.Exists(file))
                {
                    return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
            }
            return null;
        }
    }

    public static class Time
    {
        public static float time
        {
            // This counts only the dt values passed to EngineHost.Frame, not the clock, so it
            // stays the same between frames.
            get { return (float)EngineHost.now; }
        }

        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> keys = new HashSet<string>();
        internal static Touch[] touchList = new Touch[0];

        /// <summary>
        /// A name that was never set gives false here, while Unity throws for a key name it does
        /// not know.
        /// </summary>
        public static bool GetKey(string name)
        {
            return keys.Contains(name);
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(KeyName(key));
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])touchList.Clone(); }
        }

        // KeyCode.Space -> "space", KeyCode.R -> "r".
        internal static string KeyName(KeyCode key)
        {
            return key.ToString().ToLowerInvariant();
        }
    }

    public static class Application
    {
        /// <summary>
        /// Unlike Unity's read-only, platform-chosen path, this is settable and defaults to a save
        /// folder under the current directory when the class is first used.
        /// </summary>
        public static string persistentDataPath { get; set; } = Path.GetFullPath("save");

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static RuntimePlatform platform
        {
            // This is always LinuxPlayer, whatever machine runs the host.
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static void OpenURL(string url)
        {
            // This only logs the address, and no browser opens.
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            // Unity ends the player here. This stub only raises a flag for the host to check.
            EngineHost.Quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// This draws nothing, and the text is dropped.
        /// </summary>
        public static void Label(string text)
        {
        }
    }

    // The host's side of the engine (not Unity's): scenes, prefabs, frames, input, and messages.
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static double now;
        private static long frame;
        private static bool inFrame;
        private static int building;
        private static string pendingScene;
        private static List<Action> posted = new List<Action>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();

        public static bool Quit { get; set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return objects.ToArray(); }
        }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            prefabs[name] = build;
        }

        public static GameObject Instantiate(string prefab, Vector3 pos, Quaternion rot, Action<GameObject> beforeAwake)
        {
            if (!prefabs.TryGetValue(prefab, out Func<GameObject> build))
            {
                throw new ArgumentException("No prefab registered as " + prefab);
            }
            GameObject root;
            building++;
            try
            {
                root = build();
                root.transform.position = pos;
                root.transform.rotation = rot;
                beforeAwake?.Invoke(root);
            }
            finally
            {
                building--;
            }
            AwakePending();
            return root;
        }

        // Runs one frame: posted actions, Start, Update, coroutines, trigger checks, then a pending scene load.
        public static void Frame(float dt = 0.1f)
        {
            frame++;
            now += dt;
            Time.deltaTime = dt;
            inFrame = true;
            try
            {
                List<Action> actions = posted;
                posted = new List<Action>();
                foreach (Action action in actions)
                {
                    action();
                }
                foreach (MonoBehaviour script in Scripts())
                {
                    if (script.awoken && !script.started && script.enabled && script.gameObject.activeInHierarchy)
                    {
                        script.started = true;
                        Call(script, "Start", new object[0]);
                    }
                }
                foreach (MonoBehaviour script in Scripts())
                {
                    if (script.started && script.enabled && script.gameObject.activeInHierarchy)
                    {
                        Call(script, "Update", new object[0]);
                    }
                }
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (co.done || co.steppedFrame == frame)
                    {
                        continue;
                    }
                    if (!co.owner.gameObject.activeInHierarchy)
                    {
                        co.done = true;
                    }
                    else if (co.waitingFor == null && now + 1e-6 >= co.resumeTime)
                    {
                        Step(co);
                    }
                }
                coroutines.RemoveAll(co => co.done);
                Physics.StepTriggers();
            }
            finally
            {
                inFrame = false;
            }
            if (pendingScene != null)
            {
                string scene = pendingScene;
                pendingScene = null;
                LoadScene(scene);
            }
        }

        // Runs at the start of the next frame.
        public static void Post(Action action)
        {
            posted.Add(action);
        }

        // Sends a message to every script of every object that is active in the hierarchy.
        public static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour script in Scripts())
            {
                if (script.gameObject.activeInHierarchy)
                {
                    Call(script, message, args);
                }
            }
        }

        // Finds an object by name, inactive ones too.
        public static GameObject Find(string name)
        {
            foreach (GameObject o in objects)
            {
                if (o.name == name)
                {
                    return o;
                }
            }
            return null;
        }

        public static void SetKey(string key, bool down)
        {
            if (down)
            {
                Input.keys.Add(key);
            }
            else
            {
                Input.keys.Remove(key);
            }
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.touchList = touches ?? new Touch[0];
        }

        internal static void LoadScene(string name)
        {
            if (inFrame)
            {
                pendingScene = name;
                return;
            }
            if (!scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("No scene registered as " + name);
            }
            foreach (GameObject o in objects)
            {
                o.destroyed = true;
            }
            objects.Clear();
            foreach (Coroutine co in coroutines)
            {
                co.done = true;
            }
            coroutines.Clear();
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            AwakePending();
        }

        // Awake for every script not yet awoken on an object active in the hierarchy, in creation order.
        // Waits while a scene or prefab is being built.
        internal static void AwakePending()
        {
            if (building > 0)
            {
                return;
            }
            foreach (MonoBehaviour script in Scripts())
            {
                if (!script.awoken && script.gameObject.activeInHierarchy)
                {
                    script.awoken = true;
                    Call(script, "Awake", new object[0]);
                }
            }
        }

        internal static void SendMessage(GameObject target, string message, params object[] args)
        {
            foreach (Component c in target.components.ToArray())
            {
                if (c is MonoBehaviour script)
                {
                    Call(script, message, args);
                }
            }
        }

        private static List<MonoBehaviour> Scripts()
        {
            var scripts = new List<MonoBehaviour>();
            foreach (GameObject o in objects)
            {
                foreach (Component c in o.components)
                {
                    if (c is MonoBehaviour script)
                    {
                        scripts.Add(script);
                    }
                }
            }
            return scripts;
        }

        // Calls a method by name (any visibility, declared on the type or a base type). Missing parameters get
        // their default value, extra arguments are dropped. A thrown exception is logged, as Unity's console does.
        // A message that returns IEnumerator (such as IEnumerator Start) runs as a coroutine.
        internal static object Call(MonoBehaviour script, string methodName, object[] args)
        {
            MethodInfo method = FindMethod(script.GetType(), methodName, args.Length);
            if (method == null)
            {
                return null;
            }
            ParameterInfo[] parameters = method.GetParameters();
            var values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (i < args.Length && args[i] != null)
                {
                    values[i] = args[i];
                }
                else if (parameters[i].HasDefaultValue)
                {
                    values[i] = parameters[i].DefaultValue;
                }
                else
                {
                    values[i] = type.IsValueType ? Activator.CreateInstance(type) : null;
                }
            }
            object result;
            try
            {
                result = method.Invoke(script, values);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log($"Exception in {script.GetType().Name}.{methodName}: {e.InnerException}");
                return null;
            }
            if (result is IEnumerator routine && methodName == "Start")
            {
                script.StartCoroutine(routine);
                return null;
            }
            return result;
        }

        private static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            MethodInfo best = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name)
                    {
                        continue;
                    }
                    if (m.GetParameters().Length == argCount)
                    {
                        return m;
                    }
                    if (best == null)
                    {
                        best = m;
                    }
                }
            }
            return best;
        }

        // Runs a coroutine until it yields something to wait for, or ends.
        internal static void Step(Coroutine co)
        {
            co.steppedFrame = frame;
            co.waitingFor = null;
            while (!co.done)
            {
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    string routineName = co.routine.GetType().Name;
                    int end = routineName.IndexOf('>');
                    if (routineName.StartsWith("<") && end > 0)
                    {
                        routineName = routineName.Substring(1, end - 1);
                    }
                    Debug.Log($"Exception in {co.owner.GetType().Name}.{routineName}: {e}");
                    more = false;
                }
                if (!more)
                {
                    Finish(co);
                    return;
                }
                object current = co.routine.Current;
                if (current is IEnumerator nested)
                {
                    current = co.owner.StartCoroutine(nested);
                }
                if (current is Coroutine other)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    co.waitingFor = other;
                    return;
                }
                co.resumeTime = current is WaitForSeconds wait ? now + wait.seconds : now;
                return;
            }
        }

        // Ends a coroutine and resumes the ones waiting for it.
        private static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine waiting in coroutines.ToArray())
            {
                if (waiting.waitingFor == co && !waiting.done)
                {
                    Step(waiting);
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // During a frame the load happens at the end of that frame; outside a frame at once.
        public static void LoadScene(string sceneName)
        {
            // Unity finishes the load in the next frame and logs an error for a scene it cannot
            // load. Here an unregistered name throws ArgumentException.
            EngineHost.LoadScene(sceneName);
        }
    }
}
