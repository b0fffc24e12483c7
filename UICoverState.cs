/*
 * Cover state whose Enter and Exit each act once per change, guarded by inProgress. Entering shows
 * the cover, starts effectIn and plays sfxIn; leaving hides the cover, starts effectOut and plays
 * sfxOut.
 */
using UnityEngine;

public class UICoverState : UIStateBase {
	public 	UITweenable cover;
	public 	DeactivableParticleSystem effectIn;
	public 	DeactivableParticleSystem effectOut;
	public  string sfxIn;
	public  string sfxOut;
	
	public void Init(bool isActive = false) {
		// Sets the cover and the flag directly, with no effects or sounds.
		SetActive(cover, isActive);
		inProgress = isActive;
	}
	
	// react only on inProgress true
	// usefull for temporary changes
	public void TempUpdate(bool isActive = false) {
		if(inProgress) {
			Execute(cover, isActive);
		}
	}

	public override void Enter() {		
		if(inProgress) {
			return;
		}
		
		inProgress = true;
		Execute(cover, true);
 		Execute(effectIn, true);
		PlaySound(sfxIn);
	}
	
	public override void Exit() {
		if(!inProgress) {
			return;
		}
		
		inProgress = false;
		Execute(cover, false);
		Execute(effectOut, true);
		PlaySound(sfxOut);
	}
}
