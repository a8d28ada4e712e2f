/*
 * Moves a raindrop in a straight line at speed units per second and destroys it after lifetime
 * seconds. The direction is normalized at Start, so with the default zero direction the drop stays
 * still.
 */
using UnityEngine;


namespace NordeNex
{
    public class Raindrop : MonoBehaviour
    {
        public Vector3 direction = Vector3.zero;
        public float speed = 1.0f;
        public float lifetime = 10;
        public float growthFactor = -1;
        public AudioClipSettings hitPlayerSound;

        private void Start()
        {
            // normalize to make sure it doesn't mess with other args
            direction = direction.normalized;

            Destroy(gameObject, lifetime);
        }

        private void Update()
        {
            Vector3 moveSpeed = Time.deltaTime * speed * direction;

            transform.position += moveSpeed;
        }
    }
}
