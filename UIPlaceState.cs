using UnityEngine;

// Button state of an action slot chosen for placing: shows confirm and cancel; confirm runs the Init action.
public class UIPlaceState : UIButtonState
{
    public UIEventListener confirm;
    public UIEventListener cancel;

    public void Init(System.Action onConfirm, System.Action onCancel)
    {
        Init(onConfirm);
        SetActive(confirm, false);
        SetActive(cancel, false);
        confirm.onClick = delegate { Click(); };
        cancel.onClick = delegate
        {
            if (inProgress)
            {
                onCancel();
            }
        };
    }

    public override void Enter()
    {
        base.Enter();
        SetActive(confirm, true);
        SetActive(cancel, true);
    }

    public override void Exit()
    {
        base.Exit();
        SetActive(confirm, false);
        SetActive(cancel, false);
    }
}
