using UnityEngine;

// Time-limit selector (seconds a turn may take): first, second or no limit; current holds the selected value.
public class UITimeLimit : MonoBehaviour
{
    public UISelectButton first;
    public UISelectButton second;
    public UISelectButton none;

    public float firstValue = 180f;
    public float secondValue = 300f;
    public float noneValue = -1f;

    public float current { get; private set; }

    void OnEnable()
    {
        first.Init();
        second.Init();
        none.Init();
        // Every enable resets to no limit.
        none.DispatchSelected();
        current = noneValue;

        first.onClick += OnFirst;
        second.onClick += OnSecond;
        none.onClick += OnNone;
    }

    void OnDisable()
    {
        first.onClick -= OnFirst;
        second.onClick -= OnSecond;
        none.onClick -= OnNone;
    }

    void OnFirst() { Select(firstValue, second, none); }
    void OnSecond() { Select(secondValue, first, none); }
    void OnNone() { Select(noneValue, first, second); }

    void Select(float value, UISelectButton other1, UISelectButton other2)
    {
        other1.DispatchIdle();
        other2.DispatchIdle();
        current = value;
    }
}
