/*
 * Offers up to four character toggles and reports the one the player turns on. Handlers are
 * attached to the toggles only while the component is enabled. Each handler sets current and
 * raises onSelect only when its toggle becomes on and a listener is attached, so switching a
 * toggle off raises nothing. Render clears all toggles and shows only those whose flag is in the
 * given value, and SelectRandom turns on one shown toggle, which then reports through the same
 * handlers.
 */
using System.Collections.Generic;


public class UISetupCharterSelector : UnityEngine.MonoBehaviour
{
    public UIToggle triss;
    public UIToggle geralt;
    public UIToggle yarpen;
    public UIToggle dandelion;
    public Character.Type current;

    public delegate void SetupCharacterDelegate(Character.Type characterType);

    public event SetupCharacterDelegate onSelect;
    public UIGrid gird;

    private void OnEnable()
    {
        EventDelegate.Add(triss.onChange, OnSelectTriss);
        EventDelegate.Add(geralt.onChange, OnSelectGeralt);
        EventDelegate.Add(yarpen.onChange, OnSelectYarpen);
        EventDelegate.Add(dandelion.onChange, OnSelectDandelion);
    }

    private void OnDisable()
    {
        EventDelegate.Remove(triss.onChange, OnSelectTriss);
        EventDelegate.Remove(geralt.onChange, OnSelectGeralt);
        EventDelegate.Remove(yarpen.onChange, OnSelectYarpen);
        EventDelegate.Remove(dandelion.onChange, OnSelectDandelion);
    }

    private void OnSelectTriss()
    {
        // current is updated only when a listener exists, so with no listener it keeps its last
        // value.
        if (UIToggle.current.value && onSelect != null)
        {

            current = Character.Type.TRISS;
            onSelect(current);
        }
    }

    private void OnSelectGeralt()
    {
        if (UIToggle.current.value && onSelect != null)
        {
            current = Character.Type.GERALT;
            onSelect(current);
        }
    }

    private void OnSelectYarpen()
    {
        if (UIToggle.current.value && onSelect != null)
        {
            current = Character.Type.YARPEN;
            onSelect(current);
        }
    }

    private void OnSelectDandelion()
    {
        if (UIToggle.current.value && onSelect != null)
        {
            current = Character.Type.DANDELION;
            onSelect(current);
        }
    }

    private void Reset(UIToggle toggle, bool value)
    {
        var optionCanBeNone = toggle.optionCanBeNone;

        // optionCanBeNone is raised for the assignment so that the toggle can be switched off even
        // when its group would otherwise keep one on, and is then restored.
        toggle.optionCanBeNone = true;
        toggle.value = value;
        toggle.optionCanBeNone = optionCanBeNone;
    }

    public void Render(Character.Type characterType)
    {
        Reset(triss, false);
        Reset(geralt, false);
        Reset(yarpen, false);
        Reset(dandelion, false);

        // Flags are tested bitwise, so TRISS | GERALT shows those two toggles and hides the rest
        // before the grid is repositioned.
        NGUITools.SetActive(triss.gameObject, (characterType & Character.Type.TRISS) != 0 );
        NGUITools.SetActive(geralt.gameObject, (characterType & Character.Type.GERALT) != 0 );
        NGUITools.SetActive(yarpen.gameObject, (characterType & Character.Type.YARPEN) != 0);
        NGUITools.SetActive(dandelion.gameObject, (characterType & Character.Type.DANDELION) != 0 );
        gird.Reposition();
    }

    public void SelectRandom()
    {
        var availablecharacter = new List<UIToggle>();
        if(triss.gameObject.activeSelf)
            availablecharacter.Add(triss);
        if (geralt.gameObject.activeSelf)
            availablecharacter.Add(geralt);
        if (yarpen.gameObject.activeSelf)
            availablecharacter.Add(yarpen);
        if (dandelion.gameObject.activeSelf)
            availablecharacter.Add(dandelion);

        // At least one toggle must be shown, because Range(0, Count) excludes Count and picks an
        // index from 0 to Count-1.
        availablecharacter[UnityEngine.Random.Range(0, availablecharacter.Count)].value = true;
    }

}
