using UnityEngine;

/// <summary>
/// Activity item filter.
/// </summary>
public class UIActivityFilterItem : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Character this toggle filters by. It is passed to onFilter while the toggle is on.
    /// </summary>
    public Character.Type characterType;
    public UIToggle toggle;
}
