/*
 * Turns input axes into player motion each frame while GlobalStateManager allows movement, either
 * by moving the transform directly or by adding force to the rigidbody. Speed and drag switch to
 * faster values while the current game has supercharge. When enableDrag is set, drag is also
 * swapped between a stationary value and a moving value. The tails and arms are offset in
 * proportion to the rigidbody's velocity, which is treated as zero where BoundToScreenBehavior
 * reports a wall. After each move the sprite is flipped to face the horizontal input, and with the
 * test config on, keys cycle and tune speed and drag.
 */
using UnityEngine;

namespace NordeNex
{
    public class PlayerMovement : MonoBehaviour
    {
        //
        // Member variables
        //

        public float speed = 3f;
        public float drag = 1.65f;
        public float fastSpeed = 12f;
        public float fastSpeedDrag = 6f;
        public Vector2 tailDeviation = new Vector2(0.5f, 0.5f);
        public Vector2 tailMaxVelocity = new Vector2(3f, 3f);
        public Vector2 armRotateLimits = new Vector2(-50, 80); // x-value is for positive, y-value is for negative
        public bool useTranslate;
        public Transform tail1;
        public Transform tail2;
        public Transform leftArm;
        public Transform rightArm;
        public bool enableDrag = true;
        public float stationaryDrag = 2f;

        [Header("Testing Speed Settings")]
        // Use this to find some good default drag and speed settings for character
        public Vector2[] speedSettings; // x is speed, y is drag
        public bool showSpeedDebugUI;
        public float speedIncrement = .5f;
        public float dragIncrement = .05f;
        public float leftGuiOffset = 50f;
        public float topGuiOffset = 100f;

        [Header("General")]
        public bool enableLogging;

        //
        // Private variables
        //
        Rigidbody2D myRigidbody;
        Vector3 tail1StartPos;
        Vector3 tail2StartPos;
        float leftArmOrigZRotation;
        /// <summary>
        /// The rigidbody's drag as set on the component before Awake overrides it with the drag
        /// field; Update restores this value while moving under enableDrag.
        /// </summary>
        float origDragValue;
        int curSpeedSettingIndex;
        /// <summary>
        /// Starts false, so the supercharge drag is applied on the first frame supercharge is on,
        /// and the normal drag is restored only when supercharge turns off.
        /// </summary>
        bool oldHasFastSpeed;


        void Awake()
        {
            myRigidbody = GetComponent<Rigidbody2D>();
            origDragValue = myRigidbody.drag;
            tail1StartPos = tail1.localPosition;
            tail2StartPos = tail2.localPosition;
            leftArmOrigZRotation = leftArm.localEulerAngles.z;

            myRigidbody.drag = drag;
        }

        // Update is called once per frame
        void Update()
        {
            if (!GlobalStateManager.Instance.CanPlayerMove())
            {
                return;
            }

            float horizontalAxis = InputManager.Instance.GetAxis(ButtonIds.HorizontalAxis);
            float verticalAxis = InputManager.Instance.GetAxis(ButtonIds.VerticalAxis);

            bool hasFastSpeed = GhostGameManager.Instance.curGame.hasSupercharge;
            // Drag is only rewritten here when supercharge changes, but with enableDrag on, the
            // block further down overwrites drag every frame with stationaryDrag or origDragValue.
            if (oldHasFastSpeed != hasFastSpeed)
            {
                myRigidbody.drag = !hasFastSpeed ? this.drag : this.fastSpeedDrag;
                oldHasFastSpeed = hasFastSpeed;
            }

            float speedToUse = this.speed;
            if (GhostGameManager.Instance.curGame.hasSupercharge)
            {
                speedToUse = fastSpeed;
            }

            // Speed 3 with a full axis of 1 at 60 fps gives a move of 0.05 per frame, and in force
            // mode MovePlayer scales this by 50 into a force of 2.5.
            float xMove = horizontalAxis * (speedToUse * Time.deltaTime);
            float yMove = verticalAxis * (speedToUse * Time.deltaTime);
            float zMove = 0;

            MovePlayer(xMove, yMove, zMove);

            if (Time.deltaTime != 0)
            {
                // Only the sign of the x scale changes, so any size set by PlayerBehavior is kept,
                // and zero input leaves the current facing.
                if (xMove < 0)
                {
                    transform.localScale = new Vector3(-1 * Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                }
                else if (xMove > 0)
                {
                    transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
                }
            }

            if (enableDrag)
            {
                // Approximately treats tiny moves as no input, so releasing the controls applies
                // stationaryDrag to brake the player.
                bool stationary = Mathf.Approximately(xMove, 0) && Mathf.Approximately(yMove, 0);
                // If the player is not trying to move drag is high
                if (stationary)
                {
                    myRigidbody.drag = stationaryDrag;
                }
                else
                {
                    myRigidbody.drag = origDragValue;
                }
            }

            if (Config.testConfigEnabled)
            {
                HandleAdjustSpeedSettings();
            }
        }

        void OnGUI()
        {
            if (Config.testConfigEnabled && showSpeedDebugUI)
            {
                GUI.Label(new Rect(leftGuiOffset, topGuiOffset, 200, 100), $"Speed: {this.speed:0.00}, Drag: {this.myRigidbody.drag:0.00}");
                GUI.Label(new Rect(leftGuiOffset, topGuiOffset + 25, 200, 100), "Toggle: Q\nSpeed Down: 1, Speed Up: 2\nDrag Down: 3, Drag Up: 4");
            }
        }

        void HandleAdjustSpeedSettings()
        {
            if (Input.GetKeyDown(KeyCode.Q))
            {
                curSpeedSettingIndex = (curSpeedSettingIndex + 1) % speedSettings.Length;
                this.speed = speedSettings[curSpeedSettingIndex].x;
                myRigidbody.drag = speedSettings[curSpeedSettingIndex].y;
            }
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                this.speed -= speedIncrement;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                this.speed += speedIncrement;
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                myRigidbody.drag -= dragIncrement;
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                myRigidbody.drag += dragIncrement;
            }
        }

        /// <summary>
        /// useTranslate moves the transform by the raw deltas. Otherwise the deltas times a fixed
        /// 50 become a rigidbody force, so physics and drag shape the actual speed.
        /// </summary>
        void MovePlayer(float xDelta, float yDelta, float zDelta)
        {
            if (useTranslate)
            {
                Vector3 move = gameObject.transform.position;
                Vector3 result = new Vector3(move.x + xDelta, move.y + yDelta, move.z + zDelta);
                gameObject.transform.position = result;
            }
            else
            {
                float force = 50;
                Vector2 move = new Vector2(xDelta * force, yDelta * force);
                myRigidbody.AddForce(move);
            }

            UpdateTailPosition();
            UpdateArmPosition();
            Debug.Log(enableLogging, "PlayerMovement: MovePlayer(xDelta: {0}, yDelta: {1}, zDelta: {2})", xDelta, yDelta, zDelta);
            Debug.Log(enableLogging, "PlayerMovement: MovePlayer-Velocity: {0}", myRigidbody.velocity);
        }

        /// <summary>
        /// Shifts both tails from their start positions by up to tailDeviation, in proportion to
        /// speed up to tailMaxVelocity. For example, an x velocity of 1.5 with a max of 3 and a
        /// deviation of 0.5 moves them 0.25 toward negative local x.
        /// </summary>
        void UpdateTailPosition()
        {
            // Treat velocity as zero if stopped by wall
            Vector2 velocity2 = myRigidbody.velocity;
            if (BoundToScreenBehavior.Instance.isAgainstWallX)
            {
                velocity2.x = 0;
            }
            if (BoundToScreenBehavior.Instance.isAgainstWallY)
            {
                velocity2.y = 0;
            }

            Vector2 velPercent = new Vector2(
                Mathf.Clamp01(Mathf.Abs(velocity2.x) / tailMaxVelocity.x),
                Mathf.Clamp01(Mathf.Abs(velocity2.y) / tailMaxVelocity.y)
            );

            float x = Mathf.Lerp(0, tailDeviation.x, velPercent.x);
            float y = Mathf.Lerp(0, tailDeviation.y, velPercent.y);

            x *= -1;
            // Horizontally the tails always shift to negative local x, while vertically they shift
            // opposite to the motion: down when rising, up when falling or still.
            if (velocity2.y > 0)
            {
                y *= -1;
            }

            Vector3 tail1Pos = tail1StartPos;
            tail1Pos.x = tail1Pos.x + x;
            tail1Pos.y = tail1Pos.y + y;

            Vector3 tail2Pos = tail2StartPos;
            tail2Pos.x = tail2Pos.x + x;
            tail2Pos.y = tail2Pos.y + y;

            tail1.transform.localPosition = tail1Pos;
            tail2.transform.localPosition = tail2Pos;
        }

        /// <summary>
        /// Rotates the arms to the left arm's starting z angle minus up to 50 degrees by horizontal
        /// speed. Unlike the tails, a wall on x zeroes the whole velocity, and y velocity does not
        /// affect the angle.
        /// </summary>
        void UpdateArmPosition()
        {
            // Treat velocity as zero if stopped by wall
            Vector2 velocity2 = myRigidbody.velocity;
            if (BoundToScreenBehavior.Instance.isAgainstWallX)
            {
                velocity2 = Vector2.zero;
            }

            Vector2 velPercent = new Vector2(
                Mathf.Clamp01(Mathf.Abs(velocity2.x) / tailMaxVelocity.x),
                Mathf.Clamp01(Mathf.Abs(velocity2.y) / tailMaxVelocity.y)
            );

            float leftArmZ = Mathf.Lerp(0, 50, velPercent.x);
            leftArmZ *= -1;

            Vector3 leftArmEulerAngles = Vector3.zero;
            leftArmEulerAngles.z = leftArmOrigZRotation;
            leftArmEulerAngles.z = leftArmEulerAngles.z + leftArmZ;

            leftArm.localEulerAngles = leftArmEulerAngles;
            // The right arm receives the same angles as the left arm rather than keeping its own
            // starting rotation.
            rightArm.localEulerAngles = leftArmEulerAngles;
        }
    }
}
