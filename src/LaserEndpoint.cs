/*
 * Visual and audio state of a laser endpoint. It starts with the danger image hidden, and callers
 * can make it dangerous, swap in a sad sprite, start or stop its AudioSource, and set darkness
 * masking. Each method acts on its own, leaving the order to callers.
 */
using UnityEngine;

namespace NordeNex
{
    public class LaserEndpoint : MonoBehaviour
    {
        public GameObject dangerImage;
        public GameObject darkAlternativeImage;
        public SpriteRenderer endpointSpriteRenderer;
        public Color dangerColor;

        // Runtime
        [Header("Runtime")]
        public bool isDangerous;

        public Sprite sadImage;

        void Start()
        {
            // Hides the danger image so the endpoint looks safe until MakeDangerous is called.
            dangerImage.SetActive(false);
        }

        public void MakeDangerous()
        {
            // Nothing in this class sets isDangerous back to false or restores the original tint.
            this.isDangerous = true;
            this.dangerImage.SetActive(true);
            endpointSpriteRenderer.color = dangerColor;
        }

        public void SetSad()
        {
            endpointSpriteRenderer.sprite = sadImage;
        }

        public void PlaySadDangerousSound()
        {
            // Plays whatever clip is on this object's AudioSource. StopDangerSound stops that same
            // source.
            AudioSource audioSource = this.gameObject.GetSafeComponent<AudioSource>();
            audioSource.Play();
        }

        public void StopDangerSound()
        {
            AudioSource audioSource = this.gameObject.GetSafeComponent<AudioSource>();
            audioSource.Stop();
        }

        public void SetIsDark(bool isDark, bool showDarkAlternativeImage)
        {
            // Both the endpoint sprite and the danger image get the same masking, so they show or
            // hide together inside the darkness mask.
            SpriteMaskInteraction maskInteraction = isDark ? SpriteMaskInteraction.VisibleInsideMask : SpriteMaskInteraction.None;
            this.gameObject.GetSafeComponent<SpriteRenderer>().maskInteraction = maskInteraction;
            this.dangerImage.GetSafeComponent<SpriteRenderer>().maskInteraction = maskInteraction;

            // The alternative image is shown only when allowed and dark, and is hidden in every
            // other case. A null image is left alone.
            if (showDarkAlternativeImage && this.darkAlternativeImage != null) {
                this.darkAlternativeImage.SetActive(isDark);
            }
            else if (this.darkAlternativeImage != null) {
                this.darkAlternativeImage.SetActive(false);
            }
        }
    }

}
