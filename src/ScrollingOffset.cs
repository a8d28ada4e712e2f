/*
 * Scrolls the main texture of the object's Renderer by writing a time-based offset into its shared
 * material each frame, and writes back the offset saved in Start when the object is destroyed.
 */
using UnityEngine;

namespace NordeNex
{
    public class ScrollingOffset : MonoBehaviour
    {
        private Renderer myRenderer;
        private Vector2 originalOffset;
        public Vector2 scrollSpeed = new Vector2(.1f, .1f);

        private void Start()
        {
            myRenderer = gameObject.GetSafeComponent<Renderer>();
            // Save this material's original offset value to reset it when
            // the object is destroyed
            originalOffset = myRenderer.sharedMaterial.GetTextureOffset("_MainTex");
        }

        void Update()
        {
            // Mathf.Repeat wraps the offset into the range 0 to 1, so with scrollSpeed.x 0.1 at
            // Time.time 12 the raw value 1.2 becomes 0.2.
            float newXOffset = Mathf.Repeat(Time.time * scrollSpeed.x, 1);
            float newYOffset = Mathf.Repeat(Time.time * scrollSpeed.y, 1);
            Vector2 newOffset = new Vector2(newXOffset, newYOffset);
            SetOffset(newOffset);
        }

        private void OnDestroy()
        {
            SetOffset(originalOffset);
        }

        private void SetOffset(Vector2 newOffset)
        {
            // sharedMaterial is the material asset itself, so every renderer using it scrolls too,
            // and the change is not limited to this object.
            myRenderer.sharedMaterial.SetTextureOffset("_MainTex", newOffset);
        }
    }
}
