using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// A shot that flies in a straight line. growthFactor is how much it grows the player when it
    /// hits (negative shrinks).
    /// </summary>
    public class SlowProjectile : MonoBehaviour
    {
        public float speed = 2f;
        public float growthFactor = -0.1f;

        Vector3 direction;

        public void SetDirection(Vector3 direction)
        {
            this.direction = direction.normalized;
        }

        void Update()
        {
            transform.position += direction * speed * Time.deltaTime;
        }
    }
}
