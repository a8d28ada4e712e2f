/*
 * Starts the splash animation by enabling this object's Animator, and passes control to
 * GameSceneManager to start audio and show the start screen; the skip path runs both of those
 * steps itself.
 */
using UnityEngine;

namespace NordeNex
{
    public class SplashScreenManager : MonoBehaviour
    {
        public static SplashScreenManager Instance;

        public AudioClipSettings ghostGrowSound;

        void Awake()
        {
            Instance = this;
        }

        public void StartSplashScreen()
        {
            var animator = GetComponent<Animator>();
            animator.enabled = true;
        }
        
        public void StartAudio()
        {
            GameSceneManager.Instance.StartAudio();
        }

        public void PlayGhostGrowSound()
        {
            AudioManager.Instance.PlayOneShot(this.ghostGrowSound, true);
        }

        public void FinishedSplashAnimation()
        {
            GameSceneManager.Instance.ShowStartScreen(false, 0);
        }

        /// <summary>
        /// Runs the same hand-off as the end of the animation, plus StartAudio.
        /// </summary>
        public void SkippingSplashScreenActions()
        {
            this.StartAudio();
            GameSceneManager.Instance.ShowStartScreen(false, 0);
        }
    }
}
