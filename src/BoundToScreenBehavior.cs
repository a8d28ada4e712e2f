using UnityEngine;

namespace NordeNex
{
    /// <summary>
    /// Keeps this object inside the main camera's view in LateUpdate, either clamping it to an edge
    /// or wrapping it to the opposite edge, per axis.
    /// </summary>
    public class BoundToScreenBehavior : MonoBehaviour
    {
        /// <summary>
        /// Last instance to run Awake wins; PlayerMovement reads the wall flags through this, so
        /// only one should exist in a scene.
        /// </summary>
        public static BoundToScreenBehavior Instance;

        public bool horizontalWrapAround;
        public bool verticalWrapAround;


        [Header("Runtime")]
        public bool isAgainstWallX;
        public bool isAgainstWallY;

        Renderer myRenderer;
        Rigidbody2D myRigidbody;

        // How far inside the opposite edge's threshold a wrapped object lands.
        const float wrapInset = 0.01f;

        private void Awake()
        {
            Instance = this;
        }

        // Start is called before the first frame update
        void Start()
        {
            myRenderer = GetComponent<Renderer>();
            myRigidbody = GetComponent<Rigidbody2D>();
        }

        void LateUpdate()
        {
            // Flags are recomputed every frame, so they only say whether the object was pushed
            // back during this frame.
            isAgainstWallX = false;
            isAgainstWallY = false;

            // Viewport (0,0) and (1,1) are the bottom-left and top-right screen corners in world
            // space.
            float minX = Camera.main.ViewportToWorldPoint(Vector3.zero).x;
            float maxX = Camera.main.ViewportToWorldPoint(Vector3.one).x;

            float minY = Camera.main.ViewportToWorldPoint(Vector3.zero).y;
            float maxY = Camera.main.ViewportToWorldPoint(Vector3.one).y;

            float x = transform.position.x;
            float y = transform.position.y;

            // The test uses the renderer's half-size, so an edge counts as reached when the
            // sprite's border touches it, not its centre.
            if (transform.position.x <= minX + myRenderer.bounds.extents.x)
            { // When object is outside screen on the left
                if (horizontalWrapAround)
                {
                    // Wrapping places the object just inside the opposite edge's threshold; placing
                    // it on the threshold would trigger the right-edge branch next frame and bounce
                    // it back.
                    x = maxX - myRenderer.bounds.extents.x - wrapInset;
                }
                else
                {
                    isAgainstWallX = true;
                    x = minX + myRenderer.bounds.extents.x;
                    // Only the blocked axis is zeroed so the object can still slide along the
                    // wall.
                    ClearVelocity(myRigidbody, clearX: true, clearY: false);
                }
            }
            else if (transform.position.x >= maxX - myRenderer.bounds.extents.x)
            { // When object is outside screen on the right
                if (horizontalWrapAround)
                {
                    x = minX + myRenderer.bounds.extents.x + wrapInset;
                }
                else
                {
                    isAgainstWallX = true;
                    x = maxX - myRenderer.bounds.extents.x;
                    ClearVelocity(myRigidbody, clearX: true, clearY: false);
                }
            }

            if (transform.position.y <= minY + myRenderer.bounds.extents.y)
            { // When object is outside screen on the bottom
                if (verticalWrapAround)
                {
                    y = maxY - myRenderer.bounds.extents.y - wrapInset;
                }
                else
                {
                    isAgainstWallY = true;
                    y = minY + myRenderer.bounds.extents.y;
                    ClearVelocity(myRigidbody, clearX: false, clearY: true);
                }
            }
            else if (transform.position.y >= maxY - myRenderer.bounds.extents.y)
            { // When object is outside screen on the top
                if (verticalWrapAround)
                {
                    y = minY + myRenderer.bounds.extents.y + wrapInset;
                }
                else
                {
                    isAgainstWallY = true;
                    y = maxY - myRenderer.bounds.extents.y;
                    ClearVelocity(myRigidbody, clearX: false, clearY: true);
                }
            }
            // Z is kept so sorting depth is unchanged.
            transform.position = new Vector3(x, y, transform.position.z);
        }

        /// <summary>
        /// Does nothing when there is no Rigidbody2D, so the script also works on objects moved
        /// only by transform.
        /// </summary>
        private static void ClearVelocity(Rigidbody2D rigidbody, bool clearX, bool clearY)
        {
            if (rigidbody == null)
            {
                return;
            }
            Vector2 newVelocity = new Vector2(
                clearX ? 0 : rigidbody.velocity.x,
                clearY ? 0 : rigidbody.velocity.y
            );
            rigidbody.velocity = newVelocity;
        }
    }
}
