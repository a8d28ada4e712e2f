using UnityEngine;

namespace NordeNex
{
	public class EyeTracking : MonoBehaviour
	{
        Vector3 initialPos;
        public float distance = 0.2f;
        Transform _transform;

        void Start ()
        {
            this._transform = this.transform;
            // The anchor is captured once, so moving the parent later leaves the eye orbiting its
            // original world position.
            this.initialPos = this._transform.position;
        }

        void Update ()
        {
            if (PlayerBehavior.Instance != null) {
                this.LookAtTarget(PlayerBehavior.Instance.transform.position);
            }
        }

        void LookAtTarget (Vector3 targetPos)
        {
            // I spent probably 15 minutes trying to use LookAt(), but no matter what I did, it
            // rotated the eyes on the x axis instead, which decimated them. So, do this simple
            // thing instead!
            Vector3 vectorToTarget = (targetPos - this.initialPos).normalized;
            Vector3 newPosition = this.initialPos + (vectorToTarget * this.distance);
            this._transform.position = newPosition;
        }
	}
}
