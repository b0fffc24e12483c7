/*
 * Shows a preview of one card at a time in this viewer. Show(Card) first clears any previous
 * preview, desaturates the board, positions the viewer by card type and instantiates the card view
 * from its deck's prefab. After 0.1 seconds the private Show puts the view in preview state and
 * plays its show action. Hide cancels that pending call, restores saturation and destroys the
 * view.
 */
using UnityEngine;
using System;

/// <summary>
/// Activity card viewer.
/// </summary>
public class UIActivityCardViewer : MonoBehaviour
{	
    /// <summary>
    /// The only card view this viewer owns. While it is non-null the board is desaturated.
    /// </summary>
    private UICardBase current;
    static private Action ara;
    private Vector3 offsetQuest = new Vector3(-1310f, 0, 0);
    private Vector3 offsetXP = new Vector3(-1200, 0, 0);
    private Vector3 offsetEnemy = new Vector3(-704, 114, 0);
    private Vector3 offsetCard = new Vector3(-1220, 0, 0);

    /// <summary>
    /// Show the specified card.
    /// </summary>
    public void Show(Card card)
    {
        Hide();
        BoardCameraController.Get.SetDesaturate(true);

        transform.localPosition = getOffset(card);
        // A card still bound to a deck takes the prefab from parentDeck, otherwise from
        // lastParentDeck.
        current = UIDeck.InstantiateCard((card.isDeckBinded() ? card.parentDeck : card.lastParentDeck).getView().cardPrefab, transform, card);

        // The delayed step is cancelled by Hide if the card is hidden before it runs.
        Invoke("Show", 0.1f);
    }

    private void Show()
    {
        if (current != null)
        {
            current.Dispatch(UICardBase.State.PREVIEW);
            current.transform.localPosition = Vector3.zero;
            current.Execute(UICardBase.Action.Show, UICardBase.Position.Any, delegate 
            {});
        }
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        // Does nothing when no card is shown, so saturation is only restored after a Show.
        if (current != null)
        {
            CancelInvoke();
            BoardCameraController.Get.SetDesaturate(false);
            NGUITools.Destroy(current.gameObject);
            current = null;       
        }
    }

    //sets difrent offset for cardi different type
    private Vector3 getOffset(Card card)
    {
        // Order matters: a quest check comes before enemy, and XP cards of the Yarpen team fall
        // through to the general card offset.
        if(card.isQuest())
            return offsetQuest;
        if(card.isEnemy())
            return offsetEnemy;
        if(card.isXP() && !card.isYarpenTeam())
            return offsetXP;
        else 
            return offsetCard;

    }
}
