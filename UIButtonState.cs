/*
 * UIStateBase gives a button state Enter and Exit plus null-tolerant helpers that expand or
 * collapse visuals, switch particle effects and play sounds. UIButtonState hides its background,
 * icon and effect on Init, shows them on Enter and hides them on Exit. inProgress marks it as the
 * state that is currently entered.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

// It provide effects in specified order
public abstract class UIStateBase:MonoBehaviour {	
	public abstract void Enter();
	public abstract void Exit();
	
	protected void SetActive(MonoBehaviour target, bool state) {
		if(target != null) {
			NGUITools.SetActive(target.gameObject, state);
		}
	}
	
	protected void Execute(UITweenable target, bool isEnter) {
		if(target != null) {
			if(isEnter) { 
				target.expand();
			} else {
				target.colapse();
			}
		}
	}
	
	protected void Execute(UIAnimatedToogle target, bool isEnter) {
		if(target != null) {
			if(isEnter) { 
				target.expand();
			} else {
				target.colapse();
			}
		}
	}
	
	protected void Execute(DeactivableParticleSystem target, bool isEnter) {
		if(target != null) {
			if(isEnter) {
				target.Activate();
			} else {
				target.Deactivate();
			}
		}
	}
	
	protected void PlaySound(string sfxName) {
		if(!string.IsNullOrEmpty(sfxName)) { 
	 	 	MasterAudio.PlaySound(sfxName);
		}
	}
	
	public bool inProgress { get; protected set; } 	
	public virtual void Click() {}
}

public class UIButtonState : UIStateBase {
	public string sfx;
	public UITweenable bg;
	public UITweenable icon;
	public DeactivableParticleSystem effect;
	protected System.Action onClick;
	
	public void Init (System.Action onClick = null) {
		this.onClick = onClick;
		
		SetActive(bg, false);
		SetActive(icon, false);
		SetActive(effect, false);
	}
	
	public override void Enter() {
		inProgress = true;

		Execute(bg, true);
		Execute(icon, true);
		Execute(effect, true);
	}
	
	public override void Exit() {
		inProgress = false;

		Execute(bg, false);
		Execute(icon, false);
		Execute(effect, false);
	}
	
	public override void Click() {
		// Only the entered state runs its callback, so a click routed to a state that has been
		// exited does nothing. The sound plays only when the callback runs.
		if(inProgress && onClick != null) {
			if(!string.IsNullOrEmpty(sfx)) { 
				MasterAudio.PlaySound(sfx);
			}
			onClick();
		}
	}
}
