/*
 * Animates the local position, the local scale, or both, of GameObjects toward targets over a set
 * duration. ShrinkObject snaps the object to its start values, computes a per-second speed for
 * each axis and queues a ShrinkJob. Each frame, Update advances every unfinished job by
 * Time.deltaTime, then removes finished jobs and runs their callbacks. Callers go through the
 * static IShrinkManager Instance, which is a NullShrinkManager until a ShrinkManager's Awake
 * replaces it. Only x and y are animated; z is kept.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace NordeNex
{
    public class ShrinkManager : MonoBehaviour, IShrinkManager
    {
        /// <summary>
        /// Before Awake runs, calls reach NullShrinkManager, which logs and runs the callback at
        /// once without animating.
        /// </summary>
        public static IShrinkManager Instance = new NullShrinkManager();

        IList<ShrinkJob> jobs = new List<ShrinkJob>();

        void Awake()
        {
            Instance = this;
        }

        // Update is called once per frame
        void Update()
        {
            // Each job runs in its own try, so an exception in one is logged and the rest still
            // advance this frame.
            foreach (var job in this.jobs)
            {
                try
                {
                    ProcessJob(job);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in ShrinkManager: " + e.ToString());
                }
            }

            // Walks backwards so RemoveAt does not shift the indices still to be visited; each job
            // is removed before its callback runs.
            for (var i = this.jobs.Count - 1; i >= 0; i--)
            {
                var job = this.jobs[i];
                if (job.isFinished)
                {
                    this.jobs.RemoveAt(i);
                    if (job.callback != null)
                    {
                        job.callback();
                    }
                }
            }
        }

        /// <summary>
        /// Speed is distance over duration for each axis; e.g. startPos (0,0), targetPos (10,-4)
        /// and duration 2 give posSpeed (5,-2) units per second.
        /// </summary>
        public void ShrinkObject(GameObject target, bool positionEnabled = false, Vector2 startPos = new Vector2(),
                                 Vector2 targetPos = new Vector2(),
                                 bool scaleEnabled = false, Vector2 startScale = new Vector2(),
                                 Vector2 targetScale = new Vector2(),
                                 float duration = 1.0f, Action callback = null)
        {
            var job = new ShrinkJob()
            {
                targetObject = target,
                positionEnabled = positionEnabled,
                startPos = startPos,
                targetPos = targetPos,
                scaleEnabled = scaleEnabled,
                startScale = startScale,
                targetScale = targetScale,
                duration = duration,
                callback = callback,
                isFinished = false
            };

            if (positionEnabled)
            {
                // The object jumps to the start values immediately, so the animation begins there
                // rather than at its current position.
                target.transform.localPosition = new Vector3(startPos.x, startPos.y, target.transform.localPosition.z);
                var xDistance = targetPos.x - startPos.x;
                var yDistance = targetPos.y - startPos.y;
                job.posSpeed = new Vector2(xDistance / duration, yDistance / duration);
            }

            if (scaleEnabled)
            {
                target.transform.localScale = new Vector3(startScale.x, startScale.y, target.transform.localScale.z);
                var xDistance = targetScale.x - startScale.x;
                var yDistance = targetScale.y - startScale.y;
                job.scaleSpeed = new Vector2(xDistance / duration, yDistance / duration);
            }

            this.jobs.Add(job);
        }

        /// <summary>
        /// Marks a job finished when its object is gone, or when every enabled property equals its
        /// target exactly; exact float comparison works because AdjustPosition and AdjustScale
        /// clamp to the target value.
        /// </summary>
        private static void ProcessJob(ShrinkJob job)
        {
            if (!job.isFinished)
            {
                // Unity's overloaded == also treats a destroyed object as null, so its job
                // finishes and the callback still runs.
                if (job.targetObject == null)
                {
                    // prevent calling with missing objects
                    job.isFinished = true;
                    return;
                }

                if (job.positionEnabled)
                {
                    AdjustPosition(job);
                }

                if (job.scaleEnabled)
                {
                    AdjustScale(job);
                }

                var positionComplete = (!job.positionEnabled) || ((job.targetObject.transform.localPosition.x == job.targetPos.x) && (job.targetObject.transform.localPosition.y == job.targetPos.y));
                var scaleComplete = (!job.scaleEnabled) || ((job.targetObject.transform.localScale.x == job.targetScale.x) && (job.targetObject.transform.localScale.y == job.targetScale.y));

                if (positionComplete && scaleComplete)
                {
                    job.isFinished = true;
                }
            }
        }

        /// <summary>
        /// Moves each axis by speed * deltaTime, clamped with Min or Max by the sign of the speed
        /// so it stops exactly on the target; e.g. at x 8 with target 10, speed 5 and deltaTime
        /// 0.5, 8 + 2.5 = 10.5 is clamped to 10. An axis already at its target is left alone.
        /// </summary>
        private static void AdjustPosition(ShrinkJob job)
        {
            var position = job.targetObject.transform.localPosition;
            var xDistance = Time.deltaTime * job.posSpeed.x;
            var yDistance = Time.deltaTime * job.posSpeed.y;
            var newX = position.x;
            if (position.x != job.targetPos.x)
            {
                if (job.posSpeed.x < 0.0f)
                {
                    newX = Mathf.Max(job.targetPos.x, position.x + xDistance);
                }
                else
                {
                    newX = Mathf.Min(job.targetPos.x, position.x + xDistance);
                }
            }

            var newY = position.y;
            if (position.y != job.targetPos.y)
            {
                if (job.posSpeed.y < 0.0f)
                {
                    newY = Mathf.Max(job.targetPos.y, position.y + yDistance);
                }
                else
                {
                    newY = Mathf.Min(job.targetPos.y, position.y + yDistance);
                }
            }

            job.targetObject.transform.localPosition = new Vector3(
                                                                   newX,
                                                                   newY,
                                                                   position.z);
        }

        /// <summary>
        /// Same stepping and clamping as AdjustPosition, applied to localScale.
        /// </summary>
        private static void AdjustScale(ShrinkJob job)
        {
            var scale = job.targetObject.transform.localScale;
            var xDistance = Time.deltaTime * job.scaleSpeed.x;
            var yDistance = Time.deltaTime * job.scaleSpeed.y;
            var newX = scale.x;
            if (scale.x != job.targetScale.x)
            {
                if (job.scaleSpeed.x < 0.0f)
                {
                    newX = Mathf.Max(job.targetScale.x, scale.x + xDistance);
                }
                else
                {
                    newX = Mathf.Min(job.targetScale.x, scale.x + xDistance);
                }
            }

            var newY = scale.y;
            if (scale.y != job.targetScale.y)
            {
                if (job.scaleSpeed.y < 0.0f)
                {
                    newY = Mathf.Max(job.targetScale.y, scale.y + yDistance);
                }
                else
                {
                    newY = Mathf.Min(job.targetScale.y, scale.y + yDistance);
                }
            }

            job.targetObject.transform.localScale = new Vector3(
                                                                newX,
                                                                newY,
                                                                scale.z);
        }

    }

    /// <summary>
    /// One queued animation. ShrinkObject sets posSpeed and scaleSpeed only when their property is
    /// enabled; ProcessJob sets isFinished, and Update reads it to remove the job.
    /// </summary>
    public class ShrinkJob
    {
        public GameObject targetObject;
        public bool positionEnabled;
        public Vector2 startPos;
        public Vector2 targetPos;
        public Vector2 posSpeed;
        public bool scaleEnabled;
        public Vector2 startScale;
        public Vector2 targetScale;
        public Vector2 scaleSpeed;
        public float duration;
        public Action callback;
        public bool isFinished;
    }

    /// <summary>
    /// Stands in until a ShrinkManager wakes: no animation, only a log line and an immediate
    /// callback.
    /// </summary>
    public class NullShrinkManager : IShrinkManager
    {
        public void ShrinkObject(GameObject target, bool positionEnabled = false,
                                 Vector2 startPos = new Vector2(),
                                 Vector2 targetPos = new Vector2(),
                                 bool scaleEnabled = false, Vector2 startScale = new Vector2(),
                                 Vector2 targetScale = new Vector2(), 
                                 float duration = 1.0f, Action callback = null)
        {
            Debug.Log(string.Format("ShrinkObject({0})", target.name));
            if (callback != null)
            {
                callback();
            }
        }
    }
}
