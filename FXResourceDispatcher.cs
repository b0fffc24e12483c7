/*
 * Spawns a new instance of a resource effect prefab under this object for every call and destroys
 * it when its animation finishes, so repeated calls can overlap.
 */
using UnityEngine;

public class FXResourceDispatcher : MonoBehaviour
{
	public GameObject fxGoldPrefab;
	public GameObject fxLedaBluePrefab;
	public GameObject fxLedaPurplePrefab;
	public GameObject fxLedaRedPrefab;
	public GameObject fxProofBluePrefab;
	public GameObject fxProofPurplePrefab;
	public GameObject fxProofRedPrefab;

	protected void Dispatch(GameObject prefab, bool receive)
	{
		// NGUITools.AddChild parents the instance here; the prefab must carry a UIAnimatedToogle
		// or the next line fails.
		UIAnimatedToogle fx = NGUITools.AddChild(this.gameObject, prefab).GetComponent<UIAnimatedToogle>();
		fx.onFinished = delegate(bool isExpand) {
			NGUITools.Destroy(fx.gameObject);
		};
		// receive picks expand or collapse; both pass false and the instance is removed by the
		// onFinished handler either way.
		if(receive) {
			fx.expand(false);
		}
		else {
			fx.colapse(false);
		}
	}
	
	public void DispatchGold(bool isExpand)
	{
		Dispatch(fxGoldPrefab, isExpand);
	}
	
	public void DispatchLedaBlue(bool isExpand)
	{
		Dispatch(fxLedaBluePrefab, isExpand);
	}
	
	public void DispatchLedaPurple(bool isExpand)
	{
		Dispatch(fxLedaPurplePrefab, isExpand);
	}
	
	public void DispatchLedaRed(bool isExpand)
	{
		Dispatch(fxLedaRedPrefab, isExpand);
	}
	
	public void DispatchProofBlue(bool isExpand)
	{
		Dispatch(fxProofBluePrefab, isExpand);
	}
	
	public void DispatchProofPurple(bool isExpand)
	{
		Dispatch(fxProofPurplePrefab, isExpand);
	}
	
	public void DispatchProofRed(bool isExpand)
	{
		Dispatch(fxProofRedPrefab, isExpand);
	}
}
