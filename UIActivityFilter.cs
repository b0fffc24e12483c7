/*
 * Offers one toggle per character in play and reports the chosen character through onFilter.
 * OnEnable rebuilds four presence flags from GameStateController's ordered characters, then shows
 * or hides each item and repositions the container. With one character or none, every flag stays
 * false and every item is hidden. handleFilter reports the first toggled item's type, or NONE when
 * no toggle is on.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Activity item filter.
/// </summary>
public class UIActivityFilter : MonoBehaviour
{
    public UICenterableContainer container;
    public List<UIActivityFilterItem> items;
    public System.Action<Character.Type> onFilter;

    // State
    private bool isTriss = false;
    private bool isGeralt = false;
    private bool isYarpen = false;
    private bool isDandelion = false;

    private void OnEnable()
    {
        this.isTriss = false;
        this.isGeralt = false; 
        this.isYarpen = false;
        this.isDandelion = false;

        if (GameStateController.Get != null &&
            GameStateController.Get.orderedPlaingCharacters.Count > 1)
        {
            foreach (var it in GameStateController.Get.orderedPlaingCharacters)
            {
                // Update active status
                this.SetActiveStatus(it);
            }
        }

        foreach (var it in this.items)
        {
            NGUITools.SetActive(it.gameObject, this.GetActiveStatus(it.characterType));
        }

        this.container.Reposition();
    }

    /// <summary>
    /// Types other than the four listed leave every flag unchanged.
    /// </summary>
    private void SetActiveStatus(Character.Type characterType)
    {
        switch (characterType)
        {
            case Character.Type.TRISS: this.isTriss = true; break;
            case Character.Type.GERALT: this.isGeralt = true; break;
            case Character.Type.YARPEN: this.isYarpen = true; break;
            case Character.Type.DANDELION: this.isDandelion = true; break;
        }
    }

    /// <summary>
    /// Any other type reads as absent, so an item of that type is hidden.
    /// </summary>
    private bool GetActiveStatus(Character.Type characterType)
    {
        switch (characterType)
        {
            case Character.Type.TRISS: return this.isTriss;
            case Character.Type.GERALT: return this.isGeralt;
            case Character.Type.YARPEN: return this.isYarpen;
            case Character.Type.DANDELION: return this.isDandelion;
        }

        return false;
    }

    public void handleFilter()
    {
        // Items are checked in list order and only the first toggled one is reported.
        foreach (var it in this.items)
        {
            if (it.toggle.value)
            {
                if (this.onFilter != null)
                {
                    onFilter(it.characterType);
                }

                return;
            }
        }

        if (this.onFilter != null)
        {
            onFilter(Character.Type.NONE);
        }
    }
}
