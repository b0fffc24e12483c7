/*
 * Offers a quest goal of 1, 3 or 5 as three exclusive buttons. Enabling resets the choice to 3,
 * and each click sets the other two buttons idle, stores its number in current and calls onChange.
 */
using UnityEngine;

public class UIQuestGoal : MonoBehaviour
{
    public UISelectButton one;
    public UISelectButton three;
    public UISelectButton five;

    public int current {get; private set;}
    /// <summary>
    /// A plain delegate field rather than an event, so any caller can replace or invoke it; it is
    /// called only after current holds the new value.
    /// </summary>
    public System.Action onChange;

    void OnEnable()
    {
        one.Init();
        three.Init();
        five.Init();
        three.DispatchSelected();
        current = 3;

        one.onClick += OnOne;
        three.onClick += OnThree;
        five.onClick += OnFive;
    }

    void OnDisable()
    {
        one.onClick -= OnOne;
        three.onClick -= OnThree;
        five.onClick -= OnFive;
    }

    void OnFive()
    {
        one.DispatchIdle();
        three.DispatchIdle();
        current = 5;
        if (onChange != null)
        {
            onChange();
        }
    }

    void OnThree()
    {
        one.DispatchIdle();
        five.DispatchIdle();
        current = 3;
        if (onChange != null)
        {
            onChange();
        }
    }

    void OnOne()
    {
        three.DispatchIdle();
        five.DispatchIdle();
        current = 1;
        if (onChange != null)
        {
            onChange();
        }
    }
}
