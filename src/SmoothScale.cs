using UnityEngine;

namespace NordeNex
{
    // Smoothly adjust the scale of an object to the target scale,
    // can define a percentage or duration
    public class SmoothScale : MonoBehaviour
    {
        // Definition - How the object should scale from it's original value
        //   Percentage: e.g. Scale @ 80% of it's current scale ever frame.
        //     This gives a nice smooth ease out on the target scale
        //   Duration: e.g. Scale at 2 world units/second from current scale
        public SmoothScaleType scaleType;
        public float speed = 1f;
        public float duration = .3f;

        // Runtime
        [Header("Runtime")]
        public Vector3 targetScale;

        // Cached variables
        private Transform _transform;
        /// <summary>
        /// Per-axis speed for the Duration mode, recomputed on each SetScale.
        /// </summary>
        private Vector3 durationSpeed = Vector3.one;

        // Handle a potentially pending callback that's started
        // but not finished and needs to either be interrupted or confirmed on start.
        private System.Action<bool> curCallback = null;

        //------------------------------------------
        // Awake / Start function
        //------------------------------------------

        void Awake()
        {
            _transform = transform;
            // Starting target equals the current scale, so nothing animates until SetScale.
            targetScale = _transform.localScale;
        }

        private void Update()
        {
            if(NeedsToChange())
            {
                AdjustScale();

                // The callback fires once, with true, on the frame the target is reached.
                if (!NeedsToChange() && curCallback != null)
                {
                    curCallback(true);
                    curCallback = null;
                }
            }
        }

        private void AdjustScale()
        {
            if (scaleType == SmoothScaleType.Percentage)
            {
                // Handle the time based scale
                var deltaPct = Time.deltaTime * speed;
                var newScale = _transform.localScale;
                newScale.x = Util.MoveToward(newScale.x, deltaPct, targetScale.x);
                newScale.y = Util.MoveToward(newScale.y, deltaPct, targetScale.y);
                newScale.z = Util.MoveToward(newScale.z, deltaPct, targetScale.z);
                _transform.localScale = newScale;

            }
            else if (scaleType == SmoothScaleType.Duration)
            {
                // Handle the time based scale
                var deltaSpeed = Time.deltaTime * durationSpeed;
                var newScale = _transform.localScale;
                newScale.x = Util.MoveToward(newScale.x, deltaSpeed.x, targetScale.x);
                newScale.y = Util.MoveToward(newScale.y, deltaSpeed.y, targetScale.y);
                newScale.z = Util.MoveToward(newScale.z, deltaSpeed.z, targetScale.z);
                _transform.localScale = newScale;
            }
        }

        // Approximately compare the target scale with the current local scale of the Transform
        private bool NeedsToChange()
        {
            return !(VectorHelper.ApproxEquals(_transform.localScale, targetScale));
        }

        public void SetScale(Vector3 newScale, System.Action<bool> callback)
        {
            if(curCallback != null)
            {
                // A pending callback is told false when a new target interrupts it.
                curCallback(false);
            }

            targetScale = newScale;
            curCallback = callback;

            if (scaleType == SmoothScaleType.Duration)
            {
                // When going to the new scale, we animate to a new
                // position - so we need to divide the velocity to animate the new scale transition over
                // the given duration (duration) and needs to be calculated from our current position
                Vector3 offset = newScale - transform.localScale;
                // e.g. going from 1 to 3 with duration 0.3 gives about 6.67 units per second; a
                // duration of 0 gives infinite speed.
                Vector3 newSpeed = offset / duration;
                durationSpeed = new Vector3(Mathf.Abs(newSpeed.x), Mathf.Abs(newSpeed.y), Mathf.Abs(newSpeed.z));
            }

            // We may have sent this but we can immediately call the callback
            if (!NeedsToChange() && callback != null)
            {
                callback(true);
                curCallback = null;
            }
        }

        private System.Collections.IEnumerator TestCoroutine()
        {
            // Wait, then scale up
            yield return new WaitForSeconds(10);

            SetScale(new Vector3(3, 3, 3), null);

            // After a few seconds, scale back to the original size
            yield return new WaitForSeconds(5);

            SetScale(new Vector3(1, 1, 1), null);
        }
    }
}
