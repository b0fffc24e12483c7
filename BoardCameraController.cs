using UnityEngine;

// The board camera: flies to a point or the current hero and follows the moving figurine in simulated time.
// Post effects (bloom, desaturate, remote) and the action mode draw nothing, so their switches do nothing.
public class BoardCameraController : MonoBehaviour
{
    private static BoardCameraController instance;
    public static BoardCameraController Get
    {
        get { return instance; }
    }

    public Behaviour orbitCamera;
    public float flyTime = 1f;

    private Vector3 startPosition, from, to;
    private float flyStart, flyDuration;
    private bool flying, following;

    void Awake()
    {
        instance = this;
        // The camera starts looking at the board's origin, so its start position is its offset to any target.
        startPosition = transform.position;
    }

    // A flight waits while the camera follows a moving figurine, unless forced.
    public void FlyTo(Vector3 point, float time = -1f, bool force = false)
    {
        if (following && !force)
        {
            return;
        }
        from = transform.position;
        to = point + startPosition;
        flyDuration = time < 0f ? flyTime : time;
        flyStart = Time.time;
        flying = true;
    }

    public void FlyToCurrentCharacter()
    {
        FlyTo(GameStateController.Get.currentCharacter.figurine.transform.position, -1f, true);
    }

    public void FollowCurrentCaracter(bool follow)
    {
        following = follow;
        flying = false;
    }

    public void Reset()
    {
        flying = following = false;
        transform.position = startPosition;
    }

    public void SetActionMode(bool isActive) { }
    public void SetBloomMode(bool isActive) { }
    public void SetDesaturate(bool isActive) { }
    public void SetRemoteMode(bool isActive) { }

    public void SetCameraGestures(bool isActive)
    {
        orbitCamera.enabled = isActive;
    }

    void LateUpdate()
    {
        if (following)
        {
            transform.position = GameStateController.Get.currentCharacter.figurine.transform.position + startPosition;
        }
        else if (flying)
        {
            float t = flyDuration > 0f ? Mathf.Clamp((Time.time - flyStart) / flyDuration, 0f, 1f) : 1f;
            transform.position = Vector3.Lerp(from, to, t);
            flying = t < 1f;
        }
    }
}
