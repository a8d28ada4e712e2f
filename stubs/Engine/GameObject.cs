// Stands in for the game engine's GameObject: a named, taggable holder of components in a hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isPrefabRoot;
        /// <summary>Set while it is being destroyed: its components are no longer live.</summary>
        [NonSerialized] internal bool dying;
        bool active = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }

        public GameObject(string name) : this(name, false, true) { }

        internal GameObject(string name, bool prefab, bool active)
        {
            this.name = name;
            isPrefabRoot = prefab;
            this.active = active;
            transform = new Transform();
            Host.Register(this);
            Attach(transform);
        }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        /// <summary>False outside the scene (prefabs) and when it or a parent is inactive.</summary>
        public bool activeInHierarchy => ActiveChain && InScene;

        internal bool ActiveChain => !destroyed && active && (transform.parent == null || transform.parent.gameObject.ActiveChain);
        internal bool InScene => !transform.root.gameObject.isPrefabRoot;

        public void SetActive(bool value)
        {
            if (active == value || destroyed)
            {
                return;
            }
            active = value;
            Host.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            return c;
        }

        void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            Host.components.Add(c);
            Host.Refresh(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        /// <summary>On this object and its descendants, depth first.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            foreach (GameObject go in transform.Tree())
            {
                if (!includeInactive && !go.ActiveChain) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t) found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>Calls the method on every MonoBehaviour of this object that has one.</summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !c.destroyed)
                {
                    Host.Send(mb, methodName, value);
                }
            }
        }
    }
}
