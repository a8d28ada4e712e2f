// Stands in for the game engine's Component, Behaviour and MonoBehaviour (the scripts' base class).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        /// <summary>Awake has run (for engine parts: it has been live once).</summary>
        [NonSerialized] internal bool hasAwoken;
        /// <summary>Live and enabled: OnEnable was sent and no OnDisable since.</summary>
        [NonSerialized] internal bool isOn;
        [NonSerialized] internal bool hasStarted;
        [NonSerialized] internal bool dying;

        public GameObject gameObject => go;
        public Transform transform => go.transform;

        internal override string GetName() => go != null ? go.name : base.GetName();
        internal override void SetName(string value)
        {
            if (go != null) go.name = value;
            else base.SetName(value);
        }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        /// <summary>Live: not being destroyed and its object active in the scene.</summary>
        internal bool IsLive => !dying && !destroyed && !go.dying && go.activeInHierarchy;
        internal virtual bool SelfEnabled => true;

        // Engine hooks, called by Host.Refresh.
        internal virtual void OnAwake() { }
        internal virtual void OnSwitch(bool on) { }
        internal virtual void OnNotLive() { }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        /// <summary>Switching it on an active object sends OnEnable / OnDisable.</summary>
        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value) return;
                enabledFlag = value;
                Host.Refresh(this);
            }
        }

        internal override bool SelfEnabled => enabledFlag;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine up to its first yield now, the rest in the frames that follow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine);

        /// <summary>Stops the coroutine that was started with this enumerator.</summary>
        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, routine);

        public void StopAllCoroutines() => Coroutine.StopAll(this);

        internal override void OnAwake() => Host.Send(this, "Awake");
        internal override void OnSwitch(bool on) => Host.Send(this, on ? "OnEnable" : "OnDisable");
        internal override void OnNotLive() => StopAllCoroutines();
    }
}
