/*
 * Shows a fill bar by setting one sprite's y scale to a fraction of a full-size sibling's y scale,
 * and hides the listed sprites while the fill is zero. The bar starts hidden until SetFill gets a
 * value above zero.
 */
using UnityEngine;

namespace NordeNex
{
    // Displays a bar filling up, used instead of UI text for infinite font scalability
    public class SpriteFillBar : MonoBehaviour
    {
        public GameObject[] visualObjects;
        [Tooltip("This Sprite should have it's pivot at the bottom to fill upwards")]
        public GameObject fillImage;
        [Tooltip("This Sprite should be a sibling to the fillImage, but its y scale is set to its maximum so we can copy the value")]
        public GameObject fillFullImage;

        void Start()
        {
            SetVisibility(false);
        }

        public void SetFill(float value)
        {
            // Out-of-range values are logged but still used after clamping, so 1.4 draws a full
            // bar.
            if (value < 0 || value > 1)
            {
                Debug.LogError("SpriteFillBar.SetFill(float value) expects a value between 0 and 1. Actual: {0}", value);
            }
            value = Mathf.Clamp01(value);

            // If the fill value is 0, turn off the sprites
            if (Mathf.Approximately(value, 0))
            {
                // Values that clamp to zero, negatives included, hide the listed sprites instead
                // of drawing a zero-height bar.
                SetVisibility(false);
            }
            else
            {
                SetVisibility(true);

                // With a full-image y scale of 2 and value 0.25, the fill's y scale becomes 0.5.
                float newYScale = fillFullImage.transform.localScale.y * value;
                fillImage.transform.localScale = VectorHelper.SetY(fillImage.transform.localScale, newYScale);
            }
        }

        private void SetVisibility(bool isVisible)
        {
            foreach (GameObject curObj in visualObjects)
            {
                // Objects without a SpriteRenderer are skipped, and the GameObjects themselves
                // stay active.
                SpriteRenderer curSprite = curObj.GetComponent<SpriteRenderer>();
                if (curSprite != null)
                {
                    curSprite.enabled = isVisible;
                }
            }
        }
    }
}
