/*
 * Grows its object's x and y scale at a constant rate and destroys it after lifetime seconds.
 */
using UnityEngine;

namespace NordeNex
{
	public class ShatterBugExplosion : MonoBehaviour
	{
        Transform _transform;
        public float speed = 10;
        public float lifetime = 10;

        void Start ()
        {
            this._transform = this.transform;
            GameObject.Destroy(this.gameObject, lifetime);
        }

        void Update ()
        {
            // With speed 10, scale grows by 10 per second, so over the default 10-second lifetime
            // each axis gains 100. The z scale is left unchanged.
            float scalingSpeed = Time.deltaTime * this.speed;
            Vector3 localScale = this._transform.localScale;
            localScale.x += scalingSpeed;
            localScale.y += scalingSpeed;
            this._transform.localScale = localScale;
        }

	}
}
