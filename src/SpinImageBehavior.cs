/*
 * Spins the object each frame about the enabled local axes at speed degrees per second, scaled by
 * frame time.
 */
using UnityEngine;

namespace NordeNex
{
    public class SpinImageBehavior : MonoBehaviour
    {
        public bool xAxis = false;
        public bool yAxis = false;
        public float speed = -360.0f;
        public bool zAxis = true;
        
        void Update()
        {
            // With the default -360 and a 60 fps frame, each step is -6 degrees, one full turn per
            // second.
            var deltaSpeed = Time.deltaTime * speed;
            var finalSpin = new Vector3(0, 0, 0);
            
            // Handle the time based rotation
            if (xAxis)
            {
                finalSpin.x = deltaSpeed;
            }
            if (yAxis)
            {
                finalSpin.y = deltaSpeed;
            }
            if (zAxis)
            {
                finalSpin.z = deltaSpeed;
            }

            transform.Rotate(finalSpin);
        }
    }
}
