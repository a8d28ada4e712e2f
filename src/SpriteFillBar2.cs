/*
 * A vertical fill bar that sets one transform's y scale as a fraction of a full-size reference
 * transform.
 */
using UnityEngine;

namespace NordeNex
{
	public class SpriteFillBar2 : MonoBehaviour
	{
        public Transform fullFillImage;
        public Transform fillImage;

        void Start ()
        {
            Vector3 newScale = this.fillImage.localScale;
            // Starts empty until SetFillBar is called.
            newScale.y = 0;
            this.fillImage.localScale = newScale;
        }

        public void SetFillBar(float fillAmount)
        {
            // Clamping keeps the bar between empty and full. For example, a full y scale of 2 with
            // fill 0.25 gives 0.5, and any fill above 1 shows full.
            fillAmount = Mathf.Clamp01(fillAmount);
            Vector3 newScale = fillImage.localScale;
            newScale.y = fullFillImage.localScale.y * fillAmount;
            this.fillImage.localScale = newScale;
        }

	}
}
