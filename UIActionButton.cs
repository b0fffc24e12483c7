/*
 * Drives one action button through idle, cancel, in-use, used and disabled states, exiting the old
 * UIButtonState and entering the new one on each change. Bind stores the action and cancel
 * callbacks and calls Init. Init makes a click in idle start the action and turn the button into a
 * cancel button, and a click in cancel return to idle and run the cancel callback. In the cancel
 * state the button also listens for Escape, and the label text swapped in for cancel is put back
 * on the next state change.
 */
using UnityEngine;

public class UIActionButton : MonoBehaviour {
	public UIButtonState inUseState, cancelState, idleState, disabledState, usedState;
	public UILabel label;
	
	protected UIStateBase currentState, backupState;
	protected System.Action onAction, onCancel;

	private string backupLabel;
	private Color backupColor;
	private bool backupColider;

	public virtual void Bind(System.Action onAction, System.Action onCancel) {
		this.onAction = onAction;
		this.onCancel = onCancel;
		Init(ActionSlot.Active);
	}
	
	public virtual void Init(ActionSlot slot = ActionSlot.Active) {
		disabledState.Init();
		usedState.Init();
		inUseState.Init();
		cancelState.Init(() => {
			this.DispatchIdle();
			if(onCancel != null) {
				onCancel.Invoke();
			}
		});
		idleState.Init(() => {
			BoardCameraController.Get.FlyToCurrentCharacter();
			// DispatchCancel must run before BackupLabel, because SetState ends with RestoreLabel.
			// Backing up first would restore the label at once and clear the backup, leaving no
			// original text to return to.
			this.DispatchCancel();

			this.BackupLabel();
			this.label.text = DynamicLocalization.instance.Get("ActionButtonCancel");
			this.label.color = Color.white;

			if(onAction != null) {
				onAction.Invoke();
			}
		});
		
		backupState = null;
		currentState = null;

		// Bit test on the slot flags: a slot with the Used bit starts in the used state, and any
		// other slot starts disabled. currentState was just cleared, so the guards in the
		// dispatchers do not block this.
		if((slot & ActionSlot.Used) == ActionSlot.Used) {
			DispatchUsed();
		} else {
			DispatchDisabled();
		}
	}

	private void BackupLabel() { 
		backupLabel = label.text;
		backupColor = label.color;
	}

	private void RestoreLabel() { 
		if(!string.IsNullOrEmpty(backupLabel)) {
			label.text = backupLabel;
			label.color = backupColor;
			// Clearing the backup makes later state changes leave the label alone until the next
			// BackupLabel.
			backupLabel = string.Empty;
		}
	}

	private void BackupState() {
		if(backupState == null) {
			backupState = currentState;
		}
	}

	private void RestoreState() {
		if(backupState != null) {
			SetState(backupState);
			backupState = null;
		}
	}
	
	// actions
	
	private void OnClick() {
		if(currentState != null) {
			currentState.Click();
		}
	}	

	private bool isState(UIStateBase newState) {
		return currentState == newState;
	}
	
	protected void SetState(UIStateBase newState) {
		if(isState(newState)) {
			return;
		}
		
		if(isCancel()) {
			// Leaving the cancel state removes the Escape listener that DispatchCancel added.
			KeyNavigationController.OnActionNavigationEvent -= OnNavigationEvent;
		}
		
		var oldState = currentState;
		currentState = newState;
		
		if(oldState != null) {
			oldState.Exit();
		}
		
		newState.Enter();

		RestoreLabel();
	}
	
	public void DispatchIdle() {
		if(isState(usedState)) {
			return;
		}
		SetState(idleState);
	}

	public void DispatchDisabled() {
		// Disabling is ignored while the button is cancellable, in use or used.
		if(isState(cancelState) || isState(inUseState) || isState(usedState)) {
			return;
		}
		SetState(disabledState);
	}
	
	public void DispatchUsed(bool skipIfInUse = false) {
		if(skipIfInUse && isState(inUseState)) {
			return;
		}
		SetState(usedState);
	}
	
	public void DispatchInUse() {
		SetState(inUseState);
	}
	
	public void DispatchCancel() {
		KeyNavigationController.OnActionNavigationEvent += OnNavigationEvent;
		SetState(cancelState);
	}
	
	public bool isCancel() {
		return isState(cancelState);
	}

	private bool OnNavigationEvent(KeyCode keyCode) {
		if(keyCode == KeyCode.Escape && this.isCancel()) {
			// Escape acts like a click on cancel, and returning true reports the key as handled.
			cancelState.Click();
			return true;
		}
		return false;
	}
}
