/*
 * Plays sounds through two AudioSources, one for background music and one for effects, and sets
 * the global listener volume. Awake publishes the component in the static Instance field, and
 * Start only logs missing sources. The settings-based PlayOneShot drops null input and repeats of
 * the no-overlap clip, then hands the clip and its volume scale to the clip-based overload, which
 * picks the source.
 */
using UnityEngine;

namespace NordeNex
{
    public class AudioManager : MonoBehaviour
    {
        public static AudioManager Instance;

        public AudioSource backgroundMusicAudioSource;
        public AudioSource sfxAudioSource;

        private void Awake()
        {
            // Awake runs before any Start, so other components can reach Instance from their own
            // Start; a second AudioManager overwrites the first.
            Instance = this;
        }

        private void Start()
        {
            if (backgroundMusicAudioSource == null)
            {
                Debug.LogError("AudioManager: backgroundMusicAudioSource is null");
            }
            if (sfxAudioSource == null)
            {
                Debug.LogError("AudioManager: sfxAudioSource is null");
            }
        }

        // The clip last played with preventOverlap, and when it ends (unscaled time)
        AudioClip noOverlapClip;
        float noOverlapEndTime;

        /// <summary>
        /// A null settings object or clip is ignored silently. With preventOverlap the clip is
        /// skipped while it still plays from the last such call.
        /// </summary>
        public void PlayOneShot(AudioClipSettings clipSettings, bool isSfx = true, bool preventOverlap = false)
        {
            if (clipSettings == null)
            {
                return;
            }
            if (preventOverlap && clipSettings.audioClip != null)
            {
                // Only a repeat of the same clip before its end time is dropped. For example, a 2
                // s clip played at time 10 blocks until 12, but playing a different clip in
                // between replaces the tracked clip and lets the first one replay at once.
                if (clipSettings.audioClip == noOverlapClip && Time.unscaledTime < noOverlapEndTime)
                {
                    return;
                }
                noOverlapClip = clipSettings.audioClip;
                noOverlapEndTime = Time.unscaledTime + noOverlapClip.length;
            }
            PlayOneShot(clipSettings.audioClip, isSfx, clipSettings.volumeScale);
        }

        public void PlayOneShot(AudioClip clip, bool isSfx, float volume = 1f)
        {
            if (clip == null)
            {
                return;
            }

            // isSfx set to false selects the music source.
            AudioSource audioSource = !isSfx ? backgroundMusicAudioSource : sfxAudioSource;
            audioSource.PlayOneShot(clip, volume);
        }

        public void SetMasterVolume(float volume)
        {
            // A value outside [0,1] is logged and leaves the current volume unchanged.
            if (volume >= 0 && volume <= 1)
            {
                AudioListener.volume = volume;
            }
            else
            {
                Debug.LogError("SetMasterVolume value is out of range [0,1]: " + volume);
            }
        }
    }
}
