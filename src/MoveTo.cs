using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Glides the object to a destination over moveDuration seconds (scaled time).
    /// </summary>
    public class MoveTo : MonoBehaviour
    {
        public float moveDuration = 0.3f;

        Vector3 startPosition;
        Vector3 destination;
        float elapsed;
        bool isMoving;

        /// <summary>
        /// Starts from wherever the object is now; a new destination replaces the old one.
        /// </summary>
        public void SetDestination(Vector3 destination)
        {
            startPosition = transform.position;
            this.destination = destination;
            elapsed = 0f;
            isMoving = true;
        }

        void Update()
        {
            if (!isMoving)
            {
                return;
            }

            elapsed += Time.deltaTime;
            float t = moveDuration > 0f ? Mathf.Clamp01(elapsed / moveDuration) : 1f;
            // Ease in and out
            float eased = t * t * (3f - 2f * t);
            transform.position = startPosition + (destination - startPosition) * eased;
            if (t >= 1f)
            {
                isMoving = false;
            }
        }
    }
}
