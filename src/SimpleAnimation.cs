/*
 * Makes one property of the object swing around the value it had at Start. The property can be
 * world x or y position, local x/y scale, a local Euler angle, or the alpha of a SpriteRenderer or
 * CanvasGroup. Each frame Update turns Time.time into an offset with a sine or triangle curve
 * scaled by magnitude, then sets the chosen property to its saved original plus that offset.
 * Position, rotation and scale are saved once in Start, while the alpha is saved on the first
 * Opacity frame.
 */
using UnityEngine;


namespace NordeNex
{
    public class SimpleAnimation : MonoBehaviour
    {
        public bool activeOnStart = true;
        public SimpleAnimationCurve curve;
        public SimpleAnimationTargetType targetParameter = SimpleAnimationTargetType.Size;

        public float period = 2f;
        public float magnitude = .5f;

        private Vector3 origPos;
        private Vector3 origRotation;
        private Vector3 origScale;
        /// <summary>
        /// Nullable so the Opacity branch can tell that no original alpha has been saved yet.
        /// </summary>
        private float? origOpacity;

        private void Start()
        {
            // Disabling stops Update, but the originals below are still recorded, so enabling the
            // component later animates around these start values.
            if (!activeOnStart)
                enabled = false;

            origPos = transform.position;
            origRotation = transform.localEulerAngles;
            origScale = transform.localScale;
        }

        // Update is called once per frame
        void Update()
        {
            // A zero period would divide by zero in both curves, so the frame is skipped and the
            // property is left as it is.
            if (period == 0)
                return;

            float offset = 0;
            if (curve == SimpleAnimationCurve.Sinusoidal)
            {
                // Time.time % period keeps the angle within one cycle of 0 to 2π; with period 2 at
                // Time.time 0.5 the angle is π/2 and the offset equals magnitude.
                float angle = Mathf.PI * 2.0f * (Time.time % period) / period;
                offset = Mathf.Sin(angle) * magnitude;
            }
            else if (curve == SimpleAnimationCurve.Triangle)
            {
                // t advances 2/period per second, and PingPong over length 2·magnitude minus
                // magnitude gives an offset from -magnitude up to +magnitude and back. With period
                // 2 and magnitude 0.5, t equals Time.time and one full swing takes 2 seconds,
                // starting at -0.5.
                float curvePeriod = 2f;
                float t = Time.time / (period / curvePeriod);
                offset = Mathf.PingPong(t, magnitude * 2) - magnitude;
            }
            else
            {
                // The offset stays 0 here, so the chosen property is set back to its original
                // value.
                Debug.LogError("Unknown curve type.");
            }

            if (targetParameter == SimpleAnimationTargetType.Horizontal)
            {
                // Only x is replaced; y and z come from the current position, so movement on those
                // axes from elsewhere is kept.
                var newPos = transform.position;
                newPos.x = origPos.x + offset;
                transform.position = newPos;
            }
            else if (targetParameter == SimpleAnimationTargetType.Vertical)
            {
                var newPos = transform.position;
                newPos.y = origPos.y + offset;
                transform.position = newPos;
            }
            else if (targetParameter == SimpleAnimationTargetType.Size)
            {
                // Both axes get the same absolute offset rather than a ratio, and z is left alone;
                // with origScale 1 and magnitude 0.5 the scale swings between 0.5 and 1.5.
                var newScale = transform.localScale;
                newScale.x = origScale.x + offset;
                newScale.y = origScale.y + offset;
                transform.localScale = newScale;
            }
            else if (targetParameter == SimpleAnimationTargetType.Width)
            {
                var newScale = transform.localScale;
                newScale.x = origScale.x + offset;
                transform.localScale = newScale;
            }
            else if (targetParameter == SimpleAnimationTargetType.Height)
            {
                var newScale = transform.localScale;
                newScale.y = origScale.y + offset;
                transform.localScale = newScale;
            }
            else if (targetParameter == SimpleAnimationTargetType.AngleX)
            {
                // The offset is added in degrees, so magnitude 0.5 gives only half a degree of
                // tilt either way.
                var newRotation = transform.localEulerAngles;
                newRotation.x = origRotation.x + offset;
                transform.localEulerAngles = newRotation;
            }
            else if (targetParameter == SimpleAnimationTargetType.AngleY)
            {
                var newRotation = transform.localEulerAngles;
                newRotation.y = origRotation.y + offset;
                transform.localEulerAngles = newRotation;
            }
            else if (targetParameter == SimpleAnimationTargetType.AngleZ)
            {
                var newRotation = transform.localEulerAngles;
                newRotation.z = origRotation.z + offset;
                transform.localEulerAngles = newRotation;
            }
            else if (targetParameter == SimpleAnimationTargetType.Opacity)
            {
                // A SpriteRenderer takes priority; a CanvasGroup is used only when no
                // SpriteRenderer is present, and with neither nothing changes.
                bool foundObjectToAnimate = false;
                // See if this is an image
                if (!foundObjectToAnimate)
                {
                    // Find an Image and change animate it
                    SpriteRenderer image = gameObject.GetComponent<SpriteRenderer>();
                    if (image != null)
                    {
                        foundObjectToAnimate = true;
                        // If we don't already have an original opacity value, use this
                        if (origOpacity == null)
                        {
                            // Saved only on first use, so later frames add the offset to this
                            // fixed value instead of building on the previous frame's color.
                            origOpacity = image.color.a;
                        }

                        Color newColor = image.color;
                        newColor.a = (float)origOpacity + offset;
                        image.color = newColor;
                    }
                }

                // See if this is a group of UI elements
                if (!foundObjectToAnimate)
                {
                    CanvasGroup group = gameObject.GetComponent<CanvasGroup>();
                    if (group != null)
                    {
                        foundObjectToAnimate = true;
                        // If we don't already have an original opacity value, use this
                        if (origOpacity == null)
                        {
                            origOpacity = group.alpha;
                        }
                        // The sum is not clamped here, so an original alpha of 1 plus offset 0.5
                        // gives 1.5.
                        group.alpha = (float)origOpacity + offset;
                    }
                }
            }
            else
            {
                Debug.LogError("Unknown animation parameter target");
            }
        }
    }
}
