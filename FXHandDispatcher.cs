/*
 * Routes effect calls by kind: score and progress effects toggle persistent UIAnimatedToogle
 * objects held here, and resource effects are forwarded to a FXResourceDispatcher that spawns
 * prefab instances.
 */
using UnityEngine;

public class FXHandDispatcher : MonoBehaviour
{
	public FXResourceDispatcher resource;

	public UIAnimatedToogle fxVP;
	public UIAnimatedToogle fxXP;
	public UIAnimatedToogle fxFate;

	public UIAnimatedToogle fxInvestigation;
	public UIAnimatedToogle fxQuest;
	
	/// <summary>
	/// Expanding calls expand(true); collapsing first clears deactivateOnColapse so the effect
	/// object is not deactivated after collapsing.
	/// </summary>
	private void Dispatch(UIAnimatedToogle fx, bool receive)
	{
		if(receive) {
			fx.expand(true);
		}
		else {
			fx.deactivateOnColapse = false;
			fx.colapse(false);
		}
	}

	public void DispatchVP(bool isExpand)
	{
		Dispatch(fxVP, isExpand);
	}
	
	public void DispatchXP(bool isExpand)
	{
		Dispatch(fxXP, isExpand);
	}

	public void DispatchInvestigation(bool isExpand)
	{
		Dispatch(fxInvestigation, isExpand);
	}

	public void DispatchFate(bool isExpand)
	{
		Dispatch(fxFate, isExpand);
	}

	public void DispatchQuest(bool isExpand)
	{
		Dispatch(fxQuest, isExpand);
	}

	/// <summary>
	/// Resource effects are delegated, so resource must be assigned for these methods.
	/// </summary>
	public void DispatchGold(bool isExpand)
	{
		resource.DispatchGold(isExpand);
	}
	
	public void DispatchLedaBlue(bool isExpand)
	{
		resource.DispatchLedaBlue(isExpand);
	}

	public void DispatchLedaPurple(bool isExpand)
	{
		resource.DispatchLedaPurple(isExpand);
	}

	public void DispatchLedaRed(bool isExpand)
	{
		resource.DispatchLedaRed(isExpand);
	}

	public void DispatchProofBlue(bool isExpand)
	{
		resource.DispatchProofBlue(isExpand);
	}
	
	public void DispatchProofPurple(bool isExpand)
	{
		resource.DispatchProofPurple(isExpand);
	}
	
	public void DispatchProofRed(bool isExpand)
	{
		resource.DispatchProofRed(isExpand);
	}
}
