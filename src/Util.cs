using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NordeNex
{
    public static class Util
    {
        // The last time each key of TriggerOnInterval fired
        static readonly Dictionary<string, float> lastTriggerTimes = new Dictionary<string, float>();

        static CoroutineRunner runner;

        /// <summary>
        /// A hidden object to run coroutines for code that has no MonoBehaviour of its own. Made
        /// when first needed, and again if it was destroyed.
        /// </summary>
        internal static MonoBehaviour Runner
        {
            get
            {
                if (runner == null)
                {
                    runner = new GameObject("Util Coroutine Runner").AddComponent<CoroutineRunner>();
                }
                return runner;
            }
        }

        /// <summary>
        /// Runs the callback on the host's coroutine after the delay (scaled time). Even a zero
        /// delay waits for a later frame. A null callback is allowed and does nothing.
        /// </summary>
        public static void ExecuteCallbackAfterDelay(MonoBehaviour host, Action callback, float delayInSeconds = default)
        {
            host.StartCoroutine(CallbackAfterDelay(callback, delayInSeconds));
        }

        static IEnumerator CallbackAfterDelay(Action callback, float delayInSeconds)
        {
            yield return new WaitForSeconds(delayInSeconds);
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// True the first time a key asks, then once at least `seconds` of Time.time have passed
        /// since it last returned true. A clock that went backwards (e.g. a reset) counts as due.
        /// </summary>
        public static bool TriggerOnInterval(string key, float seconds)
        {
            float now = Time.time;
            float lastTime;
            if (lastTriggerTimes.TryGetValue(key, out lastTime) && now >= lastTime && now - lastTime < seconds)
            {
                return false;
            }
            lastTriggerTimes[key] = now;
            return true;
        }

        /// <summary>
        /// Destroys the game object of every component of type T in the scene.
        /// </summary>
        public static void DeleteObjectsOfType<T>() where T : Component
        {
            foreach (T item in UnityEngine.Object.FindObjectsOfType<T>())
            {
                UnityEngine.Object.Destroy(item.gameObject);
            }
        }

        /// <summary>
        /// Angle of the direction in degrees, counter-clockwise from +x, in the range [0,360).
        /// </summary>
        public static float GetAngle(Vector2 direction)
        {
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            if (angle < 0f)
            {
                angle += 360f;
            }
            return angle;
        }

        /// <summary>
        /// Moves current toward target by at most maxDelta, without passing it.
        /// </summary>
        public static float MoveToward(float current, float maxDelta, float target)
        {
            if (Mathf.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Mathf.Sign(target - current) * maxDelta;
        }

        // Holds coroutines for Runner
        private class CoroutineRunner : MonoBehaviour
        {
        }
    }
}
