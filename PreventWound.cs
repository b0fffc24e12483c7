/*
 * Holds whether wound prevention is active and how many regular and severe wounds it can still
 * absorb. Callers spend the two counters through the Decrease methods, which keep them within 0 to
 * 100.
 */
using UnityEngine;

public class PreventWound
{
    public bool isPrevent;
    public bool preventAll;

    // Left counter
    public int woundAmount;

    // Left counter
    public int severeWoundAmount;

    public PreventWound()
    {

    }

    /// <summary>
    /// Copies all four fields, so the copy's counters can be spent without changing the source.
    /// </summary>
    public PreventWound(PreventWound other)
    {
        isPrevent = other.isPrevent;
        preventAll = other.preventAll;
        woundAmount = other.woundAmount;
        severeWoundAmount = other.severeWoundAmount;
    }

    public PreventWound(bool isPrevent, int woundAmount, int severeWoundAmount, bool preventAll)
    {
        this.isPrevent = isPrevent;
        this.preventAll = preventAll;
        this.woundAmount = woundAmount;
        this.severeWoundAmount = severeWoundAmount;
    }

    /// <summary>
    /// With no arguments, prevention is off and one regular and one severe wound are restored.
    /// </summary>
    public void Reset(bool isPrevent = false, int woundAmount = 1, int severeWoundAmount = 1, bool preventAll = false)
    {
        this.isPrevent = isPrevent;
        this.preventAll = preventAll;
        this.woundAmount = woundAmount;
        this.severeWoundAmount = severeWoundAmount;
    }

    /// <summary>
    /// Example: woundAmount 1 minus 3 gives -2, which is clamped to 0; a negative amount raises the
    /// counter, but not above 100.
    /// </summary>
    public void DecreaseWoundAmount(int amount)
    {
        woundAmount -= amount;
        woundAmount = Mathf.Clamp(woundAmount, 0, 100);
    }

    /// <summary>
    /// Same clamp to 0..100 for the severe counter.
    /// </summary>
    public void DecreaseSevereWoundAmount(int amount)
    {
        severeWoundAmount -= amount;
        severeWoundAmount = Mathf.Clamp(severeWoundAmount, 0, 100);
    }
}
