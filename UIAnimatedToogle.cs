/*
 * Shows and hides its own game object with named Animation clips. destroing marks a collapse that
 * is under way, and callbacks report when an animation starts and when it finishes.
 */
using UnityEngine;

public class UIAnimatedToogle : MonoBehaviour {
	public string ExpandAnimation = "Open", ColapseAnimation = "Close";
	public bool animateOnEnable = true;
	public bool deactivateOnColapse = true;
	
	public OnFinished onFinished;
	public OnStart onStart;

	public System.Action onClick;
	
	public delegate void OnFinished(bool isExpand);
	public delegate void OnStart(bool isExpand);

	private bool destroing = false;
	
	public void toogle() {
		if(this.gameObject.activeSelf) {
			colapse();
		} else {
			expand();
		}
	}
	
	public void colapse(bool force = false) {
		if(!this.gameObject.activeSelf && !force) {
			return;
		}

		animate(false);
		
		if(onStart != null) {
			onStart(false);
		}
	}
	
	public void expand(bool force = false) {
		enabled = true;

		if(this.gameObject.activeSelf && !destroing && !force) {
			return;
		}

		// A collapse under way, or force, replays the expand clip on the object that is still
		// active. An inactive object is switched on instead, and OnEnable then plays the expand
		// when animateOnEnable is set.
		if(destroing || force) {
			animate(true);
		} else {
			NGUITools.SetActive(this.gameObject, true);
		}
		
		if(onStart != null) {
			onStart(true);
		}
	}
	
	public void Reset(bool isExpand, bool revers = false) {
		animation.Reset(!isExpand ? ColapseAnimation : ExpandAnimation, revers);
	}

	protected void OnFinishedAnimation(bool isExpand) {
		// The object is switched off only after the collapse clip finishes, and only when
		// deactivateOnColapse is set.
		if(!isExpand && deactivateOnColapse) {
			NGUITools.SetActive(this.gameObject, false);
		}
		destroing = false;
		
		if(onFinished != null) {
			onFinished(isExpand);
		}
	}
	
	protected virtual void animate(bool isExpand) {
		// The animation under way, if any, is dropped, so a reversed collapse never finishes and
		// switches the object off after the expand.
		StopAllCoroutines();
		destroing = !isExpand;
		StartCoroutine(animation.PlayWithOptions(!isExpand ? ColapseAnimation : ExpandAnimation, () => OnFinishedAnimation(isExpand)));
	}
	
	protected void OnEnable() { 
		if(animateOnEnable) {
			animate(true);
		}
	}

	protected void OnClick() {
		if(onClick != null) {
			onClick();
		}
	}
}
