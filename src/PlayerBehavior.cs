/*
 * Holds the player's visual and feedback state and exposes it to other game code through a static
 * Instance. Awake caches the rigidbody, the collider and the default sprites of body, tails and
 * eyes, so SetSupercharge can swap between them and the supercharge sprites. Trigger callbacks are
 * forwarded to GhostGameManager only while GlobalStateManager allows movement. Size changes keep
 * the sign of the x scale so a flipped sprite stays flipped. Each resize ends by recomputing the
 * darkness mask scale in UpdateGlowSize.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NordeNex
{
    public class PlayerBehavior : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; if more than one instance exists, the last one to wake is kept.
        /// </summary>
        public static PlayerBehavior Instance;

        // NOTE: You also need to update AnimatorController states
        // for these values
        public static string mouthStateParamName = "MouthState";
        public static string mouthIsEatingTriggerParamName = "isEating";
        public static int mouthStateHappy = 0; // Must match order in AnimatorController
        public static int mouthStateTongue = 1; // Must match order in AnimatorController
        public static int mouthStateChewing = 2; // Must match order in AnimatorController
        public static int mouthStateAnnoyed = 3; // Must match order in AnimatorController
        public static int mouthStateGrimacing = 4; // Must match order in AnimatorController
        public static int mouthStateHappyClosedMouth = 5; // Must match order in AnimatorController

        //
        // Public parameters
        //
        public AudioClip deathClip;
        public GameObject deathParticleSystemPrefab;
        public GameObject[] shieldObjects;
        public AudioClipSettings shieldGainSound;
        public AudioClipSettings shieldLostSound;
        public SpriteFillBar fillBar;

        [Header("Supercharge")]
        public GameObject superchargeEffectObject;
        public GameObject superchargeEffectObjectTail1;
        public GameObject superchargeEffectObjectTail2;
        public TrailRenderer trailRenderer;
        public SpriteRenderer bodyRenderer;
        public SpriteRenderer tail1Renderer;
        public SpriteRenderer tail2Renderer;
        public SpriteRenderer rightEyeRenderer;
        public SpriteRenderer leftEyeRenderer;
        public Sprite bodySupercharge;
        public Sprite tail1Supercharge;
        public Sprite tail2Supercharge;
        public Sprite rightEyeSupercharge;
        public Sprite leftEyeSupercharge;

        [Header("Flower Growing")]
        public AudioClipSettings flowerGrowingSound;
        public AudioClipSettings flowerAppearedSound;

        [Header("Eye Animations")]
        public GameObject[] eyesOpen;
        public GameObject[] eyesClosed;

        [Header("Other")]
        public Animator animator;
        public GameObject darknessSpriteMask;
        public AntlerGrowthBehavior antlerBehavior;


        //
        // Runtime
        //
        [Header("Runtime")]

        public Vector3 initialScale;

        /// <summary>
        /// Assigned in Awake from this object's SpriteRenderer; GetComponent leaves it null if
        /// there is none.
        /// </summary>
        public SpriteRenderer mySpriteRenderer;

        Transform _transform;
        Rigidbody2D myRigidbody;
        Collider2D myCollider;


        /// <summary>
        /// Default sprites captured in Awake and restored when supercharge is turned off.
        /// </summary>
        Sprite bodyOrig;
        Sprite tail1Orig;
        Sprite tail2Orig;
        Sprite rightEyeOrig;
        Sprite leftEyeOrig;

        void Awake()
        {
            Instance = this;
            myRigidbody = gameObject.GetSafeComponent<Rigidbody2D>();
            mySpriteRenderer = GetComponent<SpriteRenderer>();
            myCollider = GetComponent<Collider2D>();

            // These must be read before SetSupercharge first runs, or the supercharge sprites
            // would be cached as the originals.
            bodyOrig = this.bodyRenderer.sprite;
            tail1Orig = this.tail1Renderer.sprite;
            tail2Orig = this.tail2Renderer.sprite;
            rightEyeOrig = this.rightEyeRenderer.sprite;
            leftEyeOrig = this.leftEyeRenderer.sprite;
        }

        void Start()
        {
            // initialScale is the baseline for ResetSize and the floor in AddSizeMultipier, and
            // _transform is only assigned here, so both methods need Start to have run first.
            this.initialScale = transform.localScale;
            this._transform = this.transform;
            foreach (GameObject shieldObject in shieldObjects)
            {
                shieldObject.SetActive(false);
            }

            superchargeEffectObject.SetActive(false);
            superchargeEffectObjectTail1.SetActive(false);
            superchargeEffectObjectTail2.SetActive(false);
        }

        /// <summary>
        /// While GlobalStateManager reports the player cannot move, contacts are not forwarded, so
        /// an enter or exit during that time is never reported.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D other)
        {
            if (!GlobalStateManager.Instance.CanPlayerMove())
            {
                return;
            }
            GhostGameManager.Instance.PlayerOnTriggerEnter(this, other);
        }

        private void OnTriggerStay2D(Collider2D other)
        {
            if (!GlobalStateManager.Instance.CanPlayerMove())
            {
                return;
            }
            GhostGameManager.Instance.PlayerOnTriggerStay(this, other);
        }

        private void OnTriggerExit2D(Collider2D other)
        {
            if (!GlobalStateManager.Instance.CanPlayerMove())
            {
                return;
            }
            GhostGameManager.Instance.PlayerOnTriggerExit(this, other);
        }

        /// <summary>
        /// Animates from the current scale to initialScale times the multiplier over duration
        /// through ShrinkManager, then refreshes the glow.
        /// </summary>
        public void ResetSize(float initialScaleMultiplier, float duration)
        {
            Vector3 endScale = this.initialScale * initialScaleMultiplier;

            // This is because we like to flip our sprite sometimes, when this happens
            // we need to preserve this flip
            if (_transform.localScale.x * this.initialScale.x < 0)
            {
                // A negative product means the current x sign differs from initialScale's. For
                // example, a current x of -2 with an initial x of 1 gives -2, so the target x is
                // negated.
                endScale.x = endScale.x * -1;
            }

            ShrinkManager.Instance.ShrinkObject(this.gameObject, false, Vector2.zero, Vector2.zero, true, _transform.localScale, endScale, duration, null);

            // The glow is recomputed only once duration seconds have passed, so it uses the size
            // reached by then rather than the starting size.
            Util.ExecuteCallbackAfterDelay(this, () =>
            {
                UpdateGlowSize();
            }, duration);
        }

        /// <summary>
        /// Scales the current size by 1 plus the delta, but never below initialScale on either
        /// axis. For example, delta 0.2 turns a scale of 2 into 2.4, and delta -0.5 turns it into
        /// 1. The sign of x is removed for the math and put back afterwards.
        /// </summary>
        public void AddSizeMultipier(float deltaSizeMultiplier)
        {
            Vector3 curScale = _transform.localScale;

            // This is because we like to flip our sprite sometimes, when this happens
            // we need to preserve this flip
            bool originalValue = false;
            if (curScale.x < 0)
            {
                originalValue = true;
                curScale.x = curScale.x * -1;
            }

            float scale = 1f + deltaSizeMultiplier;
            // A delta of -1 or less gives a factor of 0, which the initialScale floor below then
            // raises back to the original size.
            scale = Mathf.Max(0, scale); // cannot get smaller than zero
            curScale.x *= scale;
            curScale.y *= scale;

            // cannot get smaller than original player size
            curScale.x = Mathf.Max(curScale.x, initialScale.x);
            curScale.y = Mathf.Max(curScale.y, initialScale.y);

            if (originalValue)
            {
                curScale.x = curScale.x * -1;
            }

            _transform.localScale = curScale;

            UpdateGlowSize();
        }

        public void PlayerIsInEndlessMode()
        {
            antlerBehavior.ResetForEndlessMode();
        }

        /// <summary>
        /// Returns whatever list of transforms the antler behaviour produces when it advances its
        /// endless level.
        /// </summary>
        public IList<Transform> FinishedEndlessModeRound()
        {
            return antlerBehavior.IncrementAntlerForEndless();
        }

        public bool HasAnotherEndlessAntlerLevel()
        {
            return antlerBehavior.HasAnotherEndlessLevel();
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, so the particle spawn and the sound below
        /// still run; the particles are removed after 4 seconds.
        /// </summary>
        public void KillPlayer()
        {
            // Get position before destroy
            Vector3 destroyPos = gameObject.transform.localPosition;

            // Destroy
            Destroy(gameObject);

            // Player death particle
            GameObject blowUpInstance = GameObject.Instantiate(this.deathParticleSystemPrefab, destroyPos, Quaternion.identity);
            Destroy(blowUpInstance, 4);

            // Player Audio
            AudioManager.Instance.PlayOneShot(this.deathClip, true, 1f);
        }

        /// <summary>
        /// Shows or hides every shield object and plays the gain or loss sound, even when the
        /// shield state did not change.
        /// </summary>
        public void UpdateShield(bool hasShield)
        {
            foreach (GameObject shieldObject in shieldObjects)
            {
                shieldObject.SetActive(hasShield);
            }

            if (hasShield)
            {
                AudioManager.Instance.PlayOneShot(this.shieldGainSound, true);
            }
            else
            {
                AudioManager.Instance.PlayOneShot(this.shieldLostSound, true);
            }
        }

        public void UpdateHoverMeter(float value)
        {
            fillBar.SetFill(value);
        }

        /// <summary>
        /// Toggles the effect objects and swaps each renderer between its cached original and its
        /// supercharge sprite. The trail is only touched when the config enables it; otherwise it
        /// keeps its current state.
        /// </summary>
        public void SetSupercharge(bool isEnabled)
        {
            superchargeEffectObject.SetActive(isEnabled);
            superchargeEffectObjectTail1.SetActive(isEnabled);
            superchargeEffectObjectTail2.SetActive(isEnabled);

            bodyRenderer.sprite = !isEnabled ? bodyOrig : bodySupercharge;
            tail1Renderer.sprite = !isEnabled ? tail1Orig : tail1Supercharge;
            tail2Renderer.sprite = !isEnabled ? tail2Orig : tail2Supercharge;
            rightEyeRenderer.sprite = !isEnabled ? rightEyeOrig : rightEyeSupercharge;
            leftEyeRenderer.sprite = !isEnabled ? leftEyeOrig : leftEyeSupercharge;

            if (Config.game.useTrailForSupercharge)
            {
                trailRenderer.enabled = isEnabled;
            }
        }

        public void IsRecovering(bool isRecovering)
        {
            animator.SetBool("isRecovering", isRecovering);
        }

        /// <summary>
        /// The eating trigger fires only for the chewing state, after the mouth integer has been
        /// set.
        /// </summary>
        public void SetPlayerAnimationState(int state)
        {
            animator.SetInteger(mouthStateParamName, state);
            if (state == mouthStateChewing)
            {
                animator.SetTrigger(mouthIsEatingTriggerParamName);
            }
        }

        public void ApplyForceToPlayer(Vector2 force)
        {
            myRigidbody.AddForce(force);
        }

        public void EnableDarknessMask(bool enabled)
        {
            darknessSpriteMask.SetActive(enabled);
        }

        /// <summary>
        /// With m -0.66 and b 40.8, a full-size ratio of 0 gives a mask scale of 40.8 and a ratio
        /// of 0.2 gives 27.6. Any ratio of 0.39 or more stays at 15.06.
        /// </summary>
        public void UpdateGlowSize()
        {
            // Linear fit through desired endpoints
            float m = -0.66f;
            float b = 40.8f;

            float percentSmall = GhostGameManager.Instance.GetPlayerFullSizeRatio() * 100;
            // small multiplier shrinks when small, and is held at its 39 % size from there on
            float multiplier = m * Mathf.Min(percentSmall, 39) + b;
            darknessSpriteMask.transform.localScale = new Vector3(multiplier, multiplier, 1);

            // special supercharge boost
            bool supercharge = GhostGameManager.Instance.curGame.hasSupercharge;
            // The boost multiplies the freshly computed x and y scale, so repeated calls do not
            // compound it.
            if (supercharge)
            {
                Vector3 curMask = darknessSpriteMask.transform.localScale;
                curMask.x = curMask.x * Config.game.superchargeLightBoost;
                curMask.y = curMask.y * Config.game.superchargeLightBoost;
                darknessSpriteMask.transform.localScale = curMask;
            }
        }

        public void UpdateCollider(bool isActive)
        {
            myCollider.enabled = isActive;
        }

        /// <summary>
        /// Open and closed eye objects are always set to opposite active states.
        /// </summary>
        public void SetEyes(bool isOpen)
        {
            foreach (GameObject eyeGo in eyesOpen)
            {
                eyeGo.SetActive(isOpen);
            }
            foreach (GameObject eyeGo in eyesClosed)
            {
                eyeGo.SetActive(!isOpen);
            }
        }
    }
}
