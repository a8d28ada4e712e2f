using UnityEngine;

public class RotateObject : MonoBehaviour
{

    // handle rotation of the object based on the mouse position. The input direction is opposite the world direction as
    // you're looking at the backside of the object while we're rotating acros the front of the object
    public Vector3 mousePreviousPosition;
    public Vector3 mouseOffset;
    [Header("Runtime")]
    public bool isRotating;

    [Tooltip("Moving mouse horizontally will rotate about the centerPoint.up vector (green Y direction). This should be a child object of the ObjectRotator object.")]
    public GameObject centerPoint;
    [Header("Settings")]
    public float sensitivity = 0.4f;
    public bool allowHorizRotation = true;
    public bool allowVertRotation = true;

    void Update()
    {
        HandleInput();

        // move our object if we are in move mode and mouse is being held down
        if (isRotating)
        {
            ApplyRotation();

            // save current mouse position for next frame
            mousePreviousPosition = Input.mousePosition;
        }
    }

    private void HandleInput()
    {
        // Both checks run each frame, so a press and release in the same frame end with rotation
        // off.
        if (Input.GetMouseButtonDown(0))
        {
            isRotating = true;
            mousePreviousPosition = Input.mousePosition;
        }
        if (Input.GetMouseButtonUp(0))
        {
            isRotating = false;
        }
    }

    private void ApplyRotation()
    {
        // Pixel delta since the previous frame; rotation in degrees is this delta times
        // sensitivity.
        mouseOffset = (Input.mousePosition - mousePreviousPosition);

        // The mouse offset moving to the left is negative, moving to the right is positive.
        //   Since we're reading the data from the front of the object, we need to flip the x value (We're going to treat object as the view of the object as the
        //   player looking at the front of the object)
        float horizOffset = -mouseOffset.x * sensitivity;

        // The mouse offset moving down is negative, moving up is positive
        float vertOffset = mouseOffset.y * sensitivity;

        // Move across the horizontal rotationPivot. We rotate using the center point transform potentially rather than the rotationPivot transform
        // because unlike the rotationPivot, we don't change the rotation of that game object, so it actually stays aligned with the world y axis the whole time annd what that we want
        if (allowHorizRotation)
        {
            // Rotates around the center point's up axis, which stays fixed while this object
            // turns.
            Vector3 centerPointUpVector = centerPoint.transform.up;
            gameObject.transform.RotateAround(centerPoint.transform.position, centerPointUpVector, horizOffset);
        }

        // Move across the vertical rotationPivot - Use the parent object's transform since as the rotationPivot gets rotated over time, we need to continually adjust
        //   the rotation such that the Vert Angle Pivot pitches forward and backward from the forward facing direction
        if(allowVertRotation)
        {
            // If we didn't store this value, we would continously rotate around the temporarily shifted right vector
            //   this would desync the object from its view direction. By using the parents right vector, we are using the
            //   Vert Angle Pivot that was initially pointing straight towards the camera. This has the effect of ignoring the shifting 
            //   pieces as we rotate so that no matter how we rotate - our view direction remains accurate
            Vector3 horizontalPivotRightVector = transform.parent.right;
            gameObject.transform.RotateAround(centerPoint.transform.position, horizontalPivotRightVector, vertOffset);
        }
    }
}
