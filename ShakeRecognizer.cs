using UnityEngine;

public class ShakeRecognizer : MonoBehaviour
{

    // The period in seconds of the sensor updates. This correpsonds to the Unity input.acceleration update period which is used. 
    public float accelerometerUpdateInterval = 1.0f / 60.0f;

    // The sharpness of the low pass filter implemented to extract gravitational acceleration. Defined in terms of seconds. Higher values decrease the amount of high frequency signal removed.
    public float lowPassKernelWidthInSeconds = 1.0f;

    // The threshold that the square magnitude of the instantaneous change in acceleration needs to be over to constitute a shake.
    public float shakeDetectionThreshold = 2.0f;

    // The minimum time between shakes in seconds.
    public float shakeDetectionFrequncyLimit = 1.0f;

    // Wether to use Unity's SendMessage() functionality to broadcast to EventMessageTarget on a shake.
    public bool UseSendMessage = true;

    // The default name of the target function to message. You can change this on a per shake recognizer basis.
    private const string DefaultEventMessageName = "OnShake";

    // The target of our shake imformation messages. This field defauls to current game object on Start().
    public GameObject EventMessageTarget;

    public string EventMessageName;
    
    // Gravity bias filtered out from the instantaneous acceleration with a low-pass filter. 
    private float lowPassFilterFactor;

    private float lastShakeDetectedTime;

    private Vector3 lowPassValue = Vector3.zero;

    private Vector3 acceleration;

    private Vector3 deltaAcceleration;

    /// <summary>
    /// Initialize components belonging to ShakeRecognizer on the game object and the this instance.
    /// </summary>
    private void Start()
    {
        // Blend factor per update; with the defaults 1/60 / 1.0 ≈ 0.0167.
        lowPassFilterFactor = accelerometerUpdateInterval / lowPassKernelWidthInSeconds;
        // Squared once here so FixedUpdate can compare with sqrMagnitude; the default 2.0 becomes
        // 4.0. Start must run only once or it squares again.
        shakeDetectionThreshold *= shakeDetectionThreshold;
        // Seeding the filter with the current reading stops the first frames from looking like a
        // shake.
        lowPassValue = Input.acceleration;

        if (!EventMessageTarget)
            EventMessageTarget = gameObject;

        if (string.IsNullOrEmpty(EventMessageName))
            EventMessageName = DefaultEventMessageName;
    }

    public delegate void VoidDelagate();
    public event VoidDelagate OnShake;

    /// <summary>
    /// Every fixed frame we process messages and check if we have recognized a shake.
    /// </summary>
    void FixedUpdate()
    {
        acceleration = Input.acceleration;

        lowPassValue = Vector3.Lerp(lowPassValue, acceleration, lowPassFilterFactor);

        // Subtracting the slowly tracked gravity leaves only the sudden change.
        deltaAcceleration = acceleration - lowPassValue;

        if (deltaAcceleration.sqrMagnitude >= shakeDetectionThreshold)
        {
            // Shakes within the limit of the last one are ignored; lastShakeDetectedTime starts at
            // 0, so a shake in the first second is also ignored by default.
            if (lastShakeDetectedTime + shakeDetectionFrequncyLimit > Time.time)
                return;

            lastShakeDetectedTime = Time.time;

            if (UseSendMessage && EventMessageTarget && !string.IsNullOrEmpty(EventMessageName))
                EventMessageTarget.SendMessage(EventMessageName, SendMessageOptions.DontRequireReceiver);

            if (OnShake != null)
                OnShake();
        }
    }
}
