using UnityEngine;

// Radio-style button: a click shows it selected and raises onClick; its owner idles the others.
public class UISelectButton : MonoBehaviour
{
    public UIButtonState selectedState;
    public UIButtonState idleState;
    public System.Action onClick;

    public void Init()
    {
        selectedState.Init();
        idleState.Init();
        DispatchIdle();
    }

    void OnClick()
    {
        DispatchSelected();
        if (onClick != null)
        {
            onClick();
        }
    }

    public void DispatchSelected()
    {
        idleState.Exit();
        selectedState.Enter();
    }

    public void DispatchIdle()
    {
        selectedState.Exit();
        idleState.Enter();
    }
}
