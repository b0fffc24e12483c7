/*
 * Simple button with enabled, disabled and used UIButtonState visuals that starts disabled after
 * Init. Each dispatcher sets the collider, so only the enabled state receives clicks, which are
 * passed to onClick.
 */
using UnityEngine;
using System;

public class UIBasicButton : MonoBehaviour {
	public UIButtonState enabledState, disabledState, usedState;
	protected UIButtonState currentState;
	public System.Action onClick;
		
	public virtual void Init() {		
		enabledState.Init();
		disabledState.Init();
		usedState.Init();

		DispatchDisabled();
	}

	private void OnClick() {
		if(onClick != null) {
			onClick.Invoke();
		}
	}
	
	protected void SetState(UIButtonState newState) {
		// There is no same-state check, so dispatching the current state again exits and re-enters
		// it.
		if(currentState != null) {
			currentState.Exit();
		}
		
		currentState = newState;
		newState.Enter();
	}

	public void DispatchEnabled() {
		collider.enabled = true;
		SetState(enabledState);
	}
	
	public void DispatchDisabled() {
		collider.enabled = false;
		SetState(disabledState);
	}
	
	public void DispatchUsed() {
		collider.enabled = false;
		SetState(usedState);
	}
}
