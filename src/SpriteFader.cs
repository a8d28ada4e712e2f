using UnityEngine;


namespace NordeNex
{
    // Exposes scripts to fade a sprite or set its color
    // Fading occurs over a specified duration in seconds.
    public class SpriteFader : MonoBehaviour
    {
        private float startTime;
        private float duration;
        private SpriteRenderer mySpriteRenderer;

        private Color startColor;
        private Color targetColor;

        private void Start()
        {
            mySpriteRenderer = gameObject.GetSafeComponent<SpriteRenderer>();
        }

        private void Update()
        {
            // Before SetColor runs, duration is 0, so the first Update disables the component.
            float timePassed = Time.time - startTime;
            // Also covers a duration of 0, snapping straight to the target color.
            if (timePassed >= duration)
            {
                mySpriteRenderer.color = targetColor;
                // The component disables itself when done; SetColor enables it again.
                enabled = false;
            }
            else
            {
                float value = timePassed / duration;
                // Smooth step the value per this website:
                //   http://en.wikipedia.org/wiki/Smoothstep
                value = Mathf.SmoothStep(0, 1, value);

                mySpriteRenderer.color = Color.Lerp(startColor, targetColor, value);
            }
        }

        public void SetColor(Color newColor, float duration)
        {
            enabled = true;
            // Starts from the current color, so an interrupted fade continues smoothly from
            // wherever it reached.
            startColor = mySpriteRenderer.color;
            targetColor = newColor;
            this.duration = duration;
            startTime = Time.time;
        }

        public void FadeIn(float duration)
        {
            // Fade in - Set the alpha value back to 1
            var currentColor = mySpriteRenderer.color;
            // Only alpha changes; RGB stays as it is.
            currentColor.a = 1.0f;
            SetColor(currentColor, duration);
        }

        public void FadeOut(float duration)
        {
            // Fade out - Set the alpha value to 0
            var currentColor = mySpriteRenderer.color;
            currentColor.a = 0.0f;
            SetColor(currentColor, duration);
        }
    }
}
