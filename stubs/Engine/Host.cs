// Stands in for the game engine's player loop: the scene's objects, the messages sent to the scripts
// (Awake, OnEnable, Start, Update, ...), frames, Destroy, and the host's controls (scene load, prefabs,
// keys, reset).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>Every GameObject (scene and prefabs) and every component, in creation order.</summary>
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();

        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly HashSet<GameObject> heldBack = new HashSet<GameObject>();
        static bool holding;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// Builds a scene: Awake/OnEnable are held back while `build` runs, then sent to the active
        /// objects it made or changed, in creation order (per object in component order).
        /// </summary>
        public static void LoadScene(Action build)
        {
            holding = true;
            try
            {
                build();
            }
            finally
            {
                holding = false;
            }
            GameObject[] touched = heldBack.OrderBy(go => go.GetInstanceID()).ToArray();
            heldBack.Clear();
            foreach (GameObject go in touched)
            {
                foreach (Component c in go.components.ToArray()) Refresh(c);
            }
        }

        /// <summary>
        /// Drops every object at once with no messages, and clears coroutines, pending destroys, the
        /// clock, input, Application.QuitRequested and the loaded PlayerPrefs.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) go.destroyed = true;
            foreach (Component c in components) c.destroyed = true;
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            heldBack.Clear();
            holding = false;
            Coroutine.Clear();
            Physics2D.Clear();
            Time.Reset();
            Input.Reset();
            Application.QuitRequested = false;
            PlayerPrefs.Reload();
        }

        /// <summary>One frame of `deltaTime` unscaled seconds.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isOn && !mb.hasStarted)
                {
                    mb.hasStarted = true;
                    Send(mb, "Start");
                }
            }
            Physics2D.Step(Time.deltaTime);
            SendToAll("Update");
            Coroutine.RunFrame();
            foreach (Component c in components.ToArray())
            {
                if (c is Animator animator && animator.isOn) animator.Advance(Time.deltaTime);
            }
            SendToAll("LateUpdate");
            SendToAll("OnGUI");
            DestroyDue();
        }

        /// <summary>Frames of `deltaTime` until that many unscaled seconds have passed.</summary>
        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame(deltaTime);
        }

        public static void KeyDown(KeyCode key) => Input.Queue(key, true);
        public static void KeyUp(KeyCode key) => Input.Queue(key, false);
        public static void MouseMove(Vector3 position) => Input.QueueMouse(position);
        public static void MouseButton(int button, bool down) => Input.Queue(KeyCode.Mouse0 + button, down);

        /// <summary>A GameObject outside the scene (no messages, not found); with a parent, created under it.</summary>
        public static GameObject Prefab(string name, Transform parent = null)
        {
            var go = new GameObject(name, parent is null, true);
            if (parent is not null) go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Every object in the scene that is not destroyed (active or not).</summary>
        public static IEnumerable<GameObject> SceneObjects => objects.Where(go => !go.destroyed && go.InScene).ToList();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (holding) heldBack.Add(go);
        }

        /// <summary>
        /// Brings a component's messages up to date with its state: Awake the first time it is live,
        /// then OnEnable / OnDisable as it becomes live and enabled or stops being so.
        /// </summary>
        internal static void Refresh(Component c)
        {
            if (holding)
            {
                heldBack.Add(c.go);
                return;
            }
            bool live = c.IsLive;
            if (live && !c.hasAwoken)
            {
                c.hasAwoken = true;
                c.OnAwake();
                live = c.IsLive;
            }
            bool on = live && c.hasAwoken && c.SelfEnabled;
            if (on != c.isOn)
            {
                c.isOn = on;
                c.OnSwitch(on);
            }
            if (!live) c.OnNotLive();
        }

        internal static void RefreshTree(GameObject root)
        {
            foreach (GameObject go in root.transform.Tree())
            {
                foreach (Component c in go.components.ToArray()) Refresh(c);
            }
        }

        static void SendToAll(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isOn && mb.hasStarted) Send(mb, message);
            }
        }

        /// <summary>Sends to the enabled scripts of an object active in the scene.</summary>
        internal static void SendToObject(GameObject go, string message, object arg)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.isOn && mb.IsLive) Send(mb, message, arg, true);
            }
        }

        /// <summary>
        /// Calls the script's method of that name (any access, inherited too). With an argument a
        /// one-parameter form is preferred.
        /// </summary>
        internal static void Send(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            Type type = mb.GetType();
            MethodInfo m = (hasArg ? FindMethod(type, name, 1) : null) ?? FindMethod(type, name, 0);
            if (m == null)
            {
                return;
            }
            object[] args = null;
            if (m.GetParameters().Length == 1)
            {
                Type p = m.GetParameters()[0].ParameterType;
                if (arg != null && !p.IsInstanceOfType(arg)) return;
                args = new[] { arg ?? (p.IsValueType ? Activator.CreateInstance(p) : null) };
            }
            try
            {
                m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
        }

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameterCount && !x.ContainsGenericParameters);
            }
            methods[key] = found;
            return found;
        }

        /// <summary>A script's exception is printed and the frame goes on.</summary>
        internal static void LogException(Exception e) => Debug.LogException(e);

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj == null) return;
            destroyQueue.Add((obj, Time.time + delay));
        }

        /// <summary>End of frame: the destroys whose time has come (and any they cause).</summary>
        static void DestroyDue()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var due = destroyQueue.Where(d => Time.time >= d.time).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => Time.time >= d.time);
                foreach (var d in due) DestroyNow(d.obj);
            }
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.dying) return;
                List<GameObject> tree = go.transform.Tree();
                // Exits first, while both sides are still live.
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is Collider2D col) Physics2D.EndContacts(col);
                    }
                }
                foreach (GameObject g in tree) g.dying = true;
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray()) Refresh(c);
                }
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.hasAwoken) Send(mb, "OnDestroy");
                    }
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (GameObject g in tree)
                {
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                        components.Remove(c);
                    }
                    g.destroyed = true;
                    objects.Remove(g);
                }
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            }
            else if (obj is Component comp)
            {
                if (comp.dying) return;
                if (comp is Collider2D col) Physics2D.EndContacts(col);
                comp.dying = true;
                Refresh(comp);
                if (comp is MonoBehaviour mb && mb.hasAwoken) Send(mb, "OnDestroy");
                comp.destroyed = true;
                comp.go.components.Remove(comp);
                components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }
    }
}
