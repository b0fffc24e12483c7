/*
 * Plays region effects: an enemy effect picked by enemy size, deactivated when its animation
 * finishes, and a fate toggle expanded or collapsed in place.
 */
using UnityEngine;

public class FXRegionDispatcher : MonoBehaviour
{
	public UIAnimatedToogle fxEnemyBronze;
	public UIAnimatedToogle fxEnemySilver;
	public UIAnimatedToogle fxEnemyGold;
	public UIAnimatedToogle fxFate;

	private void DispatchEnemy(UIAnimatedToogle fx)
	{
		// Assignment replaces any earlier onFinished handler rather than adding to it.
		fx.onFinished = delegate(bool isExpand) {
			NGUITools.SetActive(fx.gameObject, false);
		};
		fx.expand(false);
	}

	public void DispatchFate(bool isExpand)
	{
		if(isExpand) {
			fxFate.expand(true);
		}
		else {
			fxFate.deactivateOnColapse = false;
			fxFate.colapse(false);
		}
	}

	/// <summary>
	/// Sizes are checked small, medium, big in order; an enemy matching none plays no effect.
	/// </summary>
	public void DispatchEnemy(Enemy enemy)
	{
		if(enemy.isSmall()) {
			DispatchEnemy(fxEnemyBronze);
		}
		else if(enemy.isMedium()) {
			DispatchEnemy(fxEnemySilver);
		}
		else if(enemy.isBig()) {
			DispatchEnemy(fxEnemyGold);
		}
	}
}
