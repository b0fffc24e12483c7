/*
 * Lets a rolled dice result be dropped onto a matching success slot by drag or by double-click.
 * Starting a drag highlights the matching available slots and arms a release timer that each move
 * re-arms, so a drag left idle for dragReleaseDelay seconds is dropped on whatever is hovered. A
 * slot that accepts the side marks the result as placed; otherwise the drop goes on with no
 * surface.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRollResultDropItem : UIDragDropItem
{
    private UIRollSuccesSlot slotLast;
	
    protected override void OnDragDropRelease(GameObject surface)
    {
        CancelInvoke();
        SetHighlite(false);

        if(surface != null)
        {
            UIRollSuccesSlot slot = surface.GetComponent<UIRollSuccesSlot>();
            UIRollResultItem result = GetComponent<UIRollResultItem>();
            if(slot != null && slot.Place(result.ds))
                result.Place();
            else
			    surface = null;
        }
        base.OnDragDropRelease(surface);
        isDrag = false;
    }

    private void SetHighlite(bool value)
    {
        UIRollResultItem result = GetComponent<UIRollResultItem>();
        List<UIRollSuccesSlot> slots = RollDiceController.Get.succesPanel.AvailableSlots();
        foreach (var slot in slots)
        {
            if( result.ds.matchWith(slot.ds, result.isBattle) )
                slot.SetHighlite(value);
        }
    }

    protected override void OnDragDropStart()
    {
        isDrag = true;
        base.OnDragDropStart();
        SetHighlite(true);
        SubmitDelayedDragRelease();
    }


    [SerializeField] private float dragReleaseDelay = 5f;
    private bool isDrag;

    private void SubmitDelayedDragRelease()
    {
        CancelInvoke();
        Invoke("DelayedDragRelease",dragReleaseDelay);
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        base.OnDragDropMove(delta);
        SubmitDelayedDragRelease();
    }

    private void DelayedDragRelease()
    {
        OnDragDropRelease(UICamera.hoveredObject);
    }

    private void OnDoubleClick()
    {
        if( !enabled || isDrag) return;

        UIRollResultItem result = GetComponent<UIRollResultItem>();
        List<UIRollSuccesSlot> slots = RollDiceController.Get.succesPanel.AvailableSlots();
        foreach (var slot in slots)
        {
            if (result.ds.matchWith(slot.ds, result.isBattle))
            {
                // Replays a full drag so the highlights and the timer are set and then cleared as
                // in a real drop.
                OnDragDropStart();
                OnDragDropRelease(slot.gameObject);
                break;
            }
        }
    }
}
