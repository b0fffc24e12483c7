/*
 * Plus and minus buttons step a clamped integer and show it in a label, disabling each button at
 * its limit.
 */
using UnityEngine;

public class QuestGoalSelector : MonoBehaviour {
    public UIEventListener addListener;
    public UIEventListener substractListener;
    public UILabel countLabel;
    public int min = 1;
    public int max = 5;
    public int step = 2;
    public int defaultValue = 3;
    private UIButton addButton;
    private UIButton substractButton;
    private int _current;

    public int current {
        get {
            return _current;
        }
        // The setter reads buttons found in Awake, so the first value is set in Start.
        private set {
            // With defaults 1..5 and step 2, 3 goes up to 5 and down to 1; a step that overshoots
            // is clamped to the bound.
            _current = Mathf.Clamp(value, min, max);
            countLabel.text = string.Format("{0}", _current);
            addButton.isEnabled = _current < max;
            substractButton.isEnabled = _current > min;
        }
    }

    private void Awake() {
        addButton = addListener.GetComponent<UIButton>();
        substractButton = substractListener.GetComponent<UIButton>();
        addButton.defaultColor = Color.white;
        substractButton.defaultColor = Color.white;
    }

    private void Start() {
        current = defaultValue;
    }

    private void OnEnable() {
        // Listeners are attached only while enabled.
        addListener.onClick += OnAdd;
        substractListener.onClick += OnSubstract;
    }

    private void OnDisable() {
        addListener.onClick -= OnAdd;
        substractListener.onClick -= OnSubstract;
    }

    private void OnAdd(GameObject go) {
        current += step;
    }

    private void OnSubstract(GameObject go) {
        current -= step;
    }
}
