/*
 * Drives a spawned petal. It destroys itself lifetime seconds after Start. Each frame it turns its
 * up axis toward its velocity, and after startShrinkTime it shrinks uniformly toward zero.
 */
using UnityEngine;

namespace NordeNex
{
    public class FlowerPetal : MonoBehaviour
    {
        //
        // Public parameters
        //
        public float lifetime = 5;
        public float startShrinkTime = 3;
        public float rotateDampen = 3;

        //
        // Private members
        //
        float birthday;
        Rigidbody2D myRigidbody;

        Vector3 initialScale;

        // Start is called before the first frame update
        void Start()
        {
            birthday = Time.time;
            myRigidbody = gameObject.GetSafeComponent<Rigidbody2D>();

            initialScale = transform.localScale;

            Destroy(gameObject, lifetime);
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 orientRight = transform.up;
            Vector3 velocity = myRigidbody.velocity;
            // Adding a share of up plus velocity to the current up axis eases the turn, and a
            // larger rotateDampen makes each frame's turn smaller.
            Vector3 dir = orientRight + (orientRight + velocity) / rotateDampen;

            transform.up = dir;

            float deltaT = Time.time - birthday;

            if (deltaT > startShrinkTime)
            {
                // With lifetime 5 and startShrinkTime 3, at 4 seconds fraction is 0.5 and x and y
                // become half the starting x scale, while z is forced to 1.
                float fraction = (deltaT - startShrinkTime) / (lifetime - startShrinkTime);
                float newScaleSize = Mathf.Lerp(initialScale.x, 0, fraction);
                transform.localScale = new Vector3(newScaleSize, newScaleSize, 1);
            }
        }
    }
}
