/*
 * Colors a label by a toggle's state, listening to the toggle's onChange only while enabled.
 */
using UnityEngine;

public class UICheckboxLabel : MonoBehaviour
{
	public UIToggle checkbox;
	public UILabel label;
	public Color checkedColor;
	public Color defaultColor;
	
	private void Awake() {
		if(checkbox == null) {
			checkbox = GetComponent<UIToggle>();
		} 
	}
	
	private void OnEnable () {
		if(checkbox != null) {
			EventDelegate.Add(checkbox.onChange, OnStateChange);
		}
	}

	private void OnDisable () {
		if(checkbox != null) {
			EventDelegate.Remove(checkbox.onChange, OnStateChange);
		}
	}
	
	private void OnStateChange() {
		// UIToggle.current is the toggle whose onChange is firing.
		if(label != null)
			label.color = UIToggle.current.value ? checkedColor : defaultColor;
	}
}
