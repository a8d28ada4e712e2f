// Stands in for the game engine's animation: Animator (kept parameters; plays its controller's first clip and
// sends the clip's events), RuntimeAnimatorController, AnimationClip, AnimationEvent and Animation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public float length;
        /// <summary>False: the clip plays once.</summary>
        public bool loop;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;

        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] float clipTime;
        [NonSerialized] bool playing;
        [NonSerialized] bool finished;

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetTrigger(string name) { parameters[name] = true; }

        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
        /// <summary>Stand-in reader: the integer parameters set so far, by name.</summary>
        public IEnumerable<KeyValuePair<string, int>> integerParameters =>
            parameters.Where(p => p.Value is int).Select(p => new KeyValuePair<string, int>(p.Key, (int)p.Value));
        /// <summary>Stand-in reader: true once SetTrigger was called (nothing consumes it).</summary>
        public bool GetTrigger(string name) => GetBool(name);

        /// <summary>Turning it on starts the clip again.</summary>
        internal override void OnSwitch(bool on)
        {
            if (on)
            {
                clipTime = 0f;
                playing = false;
                finished = false;
            }
        }

        /// <summary>Moves the clip on by dt and sends the events whose time it reached.</summary>
        internal void Advance(float dt)
        {
            AnimationClip[] clips = runtimeAnimatorController == null ? null : runtimeAnimatorController.animationClips;
            if (finished || clips == null || clips.Length == 0 || clips[0] == null)
            {
                return;
            }
            AnimationClip clip = clips[0];
            bool fromStart = !playing;
            playing = true;
            float to = clipTime + dt;
            if (to < clip.length)
            {
                Fire(clip, clipTime, to, fromStart);
                clipTime = to;
                return;
            }
            Fire(clip, clipTime, clip.length, fromStart);
            if (!clip.loop || clip.length <= 0f)
            {
                finished = true;
                clipTime = clip.length;
                return;
            }
            clipTime = (to - clip.length) % clip.length;
            Fire(clip, 0f, clipTime, true);
        }

        /// <summary>Sends the events in (from, to], or [from, to] when the clip starts at `from`.</summary>
        void Fire(AnimationClip clip, float from, float to, bool includeFrom)
        {
            if (clip.events == null) return;
            foreach (AnimationEvent e in clip.events)
            {
                if (e != null && e.time <= to && (e.time > from || (includeFrom && e.time >= from)))
                {
                    if (!isOn) return;
                    gameObject.SendMessage(e.functionName, e);
                }
            }
        }
    }

    /// <summary>The legacy animation component: only its enabled switch is used.</summary>
    public class Animation : Behaviour
    {
    }
}
