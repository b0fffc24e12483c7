using UnityEngine;

public class CameraFacing : MonoBehaviour
{
    public Camera referenceCamera;
    public bool reverseFace = false;  
    public Axis axis = Axis.up;       
    private Vector3 targetPos;
    private Vector3 targetOrientation;

    public float maxAngle = 360f;

    public Vector3 GetAxis(Axis refAxis)
    {
        switch (refAxis)
        {
            case Axis.down:
                return Vector3.down;
            case Axis.forward:
                return Vector3.forward;
            case Axis.back:
                return Vector3.back;
            case Axis.left:
                return Vector3.left;
            case Axis.right:
                return Vector3.right;
                
        }

        // If no axis is provided, default to up
        return Vector3.up;
    }

    void Awake()
    {
        // If no camera is referenced, use the main camera
        if (!referenceCamera)
        {
            referenceCamera = Camera.main;
        }
    }

    void Update()
    {
        // Using the camera's rotation, determine which direction is towards camera
        targetPos = transform.position + referenceCamera.transform.rotation * (reverseFace ? Vector3.forward : Vector3.back);

        // Using the camera's rotation, determine which direction the specified axis of the object should be in
        targetOrientation = referenceCamera.transform.rotation * GetAxis(axis);

        // Rotate toward the target and with the target's calculated orientation
        transform.LookAt(targetPos, targetOrientation);
        // Only pitch is clamped; yaw and roll follow the camera freely.
        transform.eulerAngles = new Vector3(
            ClampAngle(transform.rotation.eulerAngles.x, maxAngle),
            transform.rotation.eulerAngles.y,
            transform.rotation.eulerAngles.z
        );
    }

    /// <summary>
    /// Limits pitch to within limit degrees of level either way; for example with limit 30, an
    /// angle of 300 becomes 330 and 60 becomes 30.
    /// </summary>
    private float ClampAngle(float angle, float limit)
    {
        if (angle > 180)
        {
            var delta = 360 - angle;
            if (delta > limit)
            {
                angle = 360 - limit;
            }
            else
            {
                return angle;
            }
        }

        if (angle < 180)
        {
            if (angle > limit && angle < 360 - limit)
            {
                angle = limit;
            }
            else
            {
                return angle;
            }

        }

        return angle;
    }

    public enum Axis
    {
        up,
        down,
        left,
        right,
        forward,
        back
    }
} 
