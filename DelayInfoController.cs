/*
 * Shows a localized delay message by expanding a tween while a stored flag is set, and collapses
 * the tween when the flag is cleared.
 */
using UnityEngine;

public class DelayInfoController : MonoBehaviour {

	public UILabel label;
	public UITweenable tweener;
	bool value;

	public void setDelay(bool value, bool hideOrShow = true){
		this.value = value;
		if (hideOrShow)
			expandIfNeeded ();
	}

	public void expandIfNeeded(){
		if (value) {
			label.text = string.Format(DynamicLocalization.instance.Get ("MsgDelayedInfo"));
			tweener.expand (false);
		} else
			colapse ();
	}

	public void colapse(){
		tweener.colapse ();
	}
}
