using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Extension methods on engine and system types used around the project. The Vector2 and
    /// Vector3 ones live in VectorHelper.
    /// </summary>
    public static class Extensions
    {
        // How long a delayed Show waits, so the screen being left is gone first
        const float showDelay = 0.1f;

        // Groups waiting on a delayed Show; a Hide in the meantime cancels the wait
        static readonly HashSet<CanvasGroup> pendingShows = new HashSet<CanvasGroup>();

        //------------------------------------------
        // GameObject
        //------------------------------------------

        /// <summary>
        /// GetComponent that logs an error naming the object when the component is missing.
        /// Returns null in that case.
        /// </summary>
        public static T GetSafeComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                Debug.LogError("Expected to find component of type \"{0}\" on \"{1}\" but found none",
                    typeof(T).Name, gameObject.GetFullName());
                return null;
            }
            return component;
        }

        /// <summary>
        /// The path in the hierarchy, e.g. "Root/Child/Name".
        /// </summary>
        public static string GetFullName(this GameObject gameObject)
        {
            string fullName = gameObject.name;
            Transform parent = gameObject.transform.parent;
            while (parent != null)
            {
                fullName = parent.name + "/" + fullName;
                parent = parent.parent;
            }
            return fullName;
        }

        /// <summary>
        /// Plays the clip on the object's own AudioSource.
        /// </summary>
        public static void PlayOneShot(this GameObject gameObject, AudioClipSettings clipSettings)
        {
            AudioSource audioSource = gameObject.GetSafeComponent<AudioSource>();
            if (audioSource != null)
            {
                PlayOneShot(audioSource, clipSettings);
            }
        }

        /// <summary>
        /// A null settings object or clip is ignored.
        /// </summary>
        public static void PlayOneShot(this AudioSource audioSource, AudioClipSettings clipSettings)
        {
            if (clipSettings == null || clipSettings.audioClip == null)
            {
                return;
            }
            audioSource.PlayOneShot(clipSettings.audioClip, clipSettings.volumeScale);
        }

        //------------------------------------------
        // CanvasGroup
        //------------------------------------------

        public static void Hide(this CanvasGroup canvasGroup)
        {
            pendingShows.Remove(canvasGroup);
            canvasGroup.Show(false, false);
        }

        /// <summary>
        /// With delay the group shows a moment later, so the screen being left is gone first.
        /// </summary>
        public static void Show(this CanvasGroup canvasGroup, bool delay = false)
        {
            if (!delay)
            {
                pendingShows.Remove(canvasGroup);
                canvasGroup.Show(true, true);
                return;
            }

            pendingShows.Add(canvasGroup);
            Util.ExecuteCallbackAfterDelay(Util.Runner, () =>
            {
                if (pendingShows.Remove(canvasGroup) && canvasGroup != null)
                {
                    canvasGroup.Show(true, true);
                }
            }, showDelay);
        }

        public static void Show(this CanvasGroup canvasGroup, bool visible, bool interactable)
        {
            canvasGroup.alpha = visible ? 1f : 0f;
            canvasGroup.interactable = interactable;
            canvasGroup.blocksRaycasts = interactable;
        }

        /// <summary>
        /// Fades alpha from 0 to 1 over duration (scaled time) on the host's coroutine, then makes
        /// the group interactable.
        /// </summary>
        public static void FadeIn(this CanvasGroup canvasGroup, MonoBehaviour host, float duration)
        {
            pendingShows.Remove(canvasGroup);
            host.StartCoroutine(FadeInCoroutine(canvasGroup, duration));
        }

        static IEnumerator FadeInCoroutine(CanvasGroup canvasGroup, float duration)
        {
            canvasGroup.alpha = 0f;
            float elapsed = 0f;
            while (elapsed < duration)
            {
                canvasGroup.alpha = elapsed / duration;
                yield return null;
                elapsed += Time.deltaTime;
            }
            canvasGroup.Show(true, true);
        }

        //------------------------------------------
        // Collections
        //------------------------------------------

        /// <summary>
        /// Shuffles the list in place (Fisher-Yates).
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T temp = list[i];
                list[i] = list[j];
                list[j] = temp;
            }
        }

        /// <summary>
        /// Returns count distinct elements in random order.
        /// </summary>
        public static T[] RandomlySelect<T>(this T[] items, int count)
        {
            T[] copy = (T[])items.Clone();
            copy.Shuffle();
            return copy.Take(count).ToArray();
        }

        //------------------------------------------
        // TimeSpan
        //------------------------------------------

        /// <summary>
        /// "1:02:03", or "02:03" when under an hour.
        /// </summary>
        public static string ToSimpleString(this TimeSpan timeSpan)
        {
            int hours = (int)timeSpan.TotalHours;
            if (hours > 0)
            {
                return string.Format("{0}:{1:00}:{2:00}", hours, timeSpan.Minutes, timeSpan.Seconds);
            }
            return string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }
    }
}
