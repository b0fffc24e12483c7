/*
 * Routes Escape presses to static handlers in a fixed priority: action, notification, chat,
 * activity, then menu. The first handler that returns true consumes the key and later ones are not
 * asked. The handlers are static, so they can be subscribed independently of the single instance
 * kept by Awake.
 */
using UnityEngine;

public class KeyNavigationController : MonoBehaviour
{
    public delegate bool NavigationEventDelegate(KeyCode keyCode);

    private static KeyNavigationController instance;

    /// <summary>
    /// If several methods are subscribed to one delegate, all run but only the last one's return
    /// value decides whether the key is consumed.
    /// </summary>
    public static NavigationEventDelegate OnActionNavigationEvent;

    public static NavigationEventDelegate OnNotificationNavigationEvent;

    public static NavigationEventDelegate OnChatNavigationEvent;

    public static NavigationEventDelegate OnActivityNavigationEvent;

    public static NavigationEventDelegate OnMenuNavigationEvent;

    public static KeyNavigationController Get
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            return;
        }
        Debug.LogWarning(string.Format("Duplicated singleton: {0} on: {1}", instance, this));
        // A later duplicate destroys its whole GameObject, not just this component.
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void Update()
    {
        KeyCode keyCode = KeyCode.Escape;
        if (Input.GetKeyDown(keyCode))
        {
            if (OnActionNavigationEvent != null && OnActionNavigationEvent(keyCode))
            {
                return;
            }
            if (OnNotificationNavigationEvent != null && OnNotificationNavigationEvent(keyCode))
            {
                return;
            }
            if (OnChatNavigationEvent != null && OnChatNavigationEvent(keyCode))
            {
                return;
            }
            if (OnActivityNavigationEvent != null && OnActivityNavigationEvent(keyCode))
            {
                return;
            }
            if (OnMenuNavigationEvent != null && OnMenuNavigationEvent(keyCode))
            {
                return;
            }
        }
    }
}
