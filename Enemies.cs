/*
 * Tracks the enemies placed in one region and summarises them by size. The region's UIDeck holds
 * the enemy cards. Whenever the deck model changes, Recaculate rebuilds the small, medium and big
 * tallies in Info and shows the deck's total count on the label. Info.Print turns those tallies
 * into marker text for popups, and Show opens the deck in the card viewer.
 */
using UnityEngine;

public class Enemies : MonoBehaviour {
	
	/// <summary>
	/// Per-size enemy tallies. CopyCnt adds another Info's counts onto these rather than replacing
	/// them, so Location.showInfo calls resetCnt first to get an exact copy.
	/// </summary>
	public class Info {
		public int bigCnt;
		public int mediumCnt;
		public int smallCnt;

		public Info () {
		}

		public void resetCnt () {
			bigCnt = 0;
			mediumCnt = 0;
			smallCnt = 0;
		}

		public void CopyCnt (Enemies.Info other) {
			bigCnt += other.bigCnt;
			mediumCnt += other.mediumCnt;
			smallCnt += other.smallCnt;
		}

		/// <summary>
		/// Builds one segment such as "3x &lt;localized name&gt; [EnemyMarkerWhite]" for a count of
		/// 3 with isWhite set; without isWhite the tag is [EnemyMarker]. Segments are joined with
		/// no separator.
		/// </summary>
		private string Print (int cnt, Card.Type type, bool isWhite = false) {
			string enemyName = Enemy.getMsgName(type);
			return string.Format("{0}x {1} [EnemyMarker{2}]", cnt, NotificationSystem.MessageBody.LocalizedMessage(enemyName), isWhite ? "White" : string.Empty);
		}

		/// <summary>
		/// Segments go in the order small, medium, big, and zero counts are left out, so all-zero
		/// tallies give an empty string.
		/// </summary>
		public string Print (bool isWhite = false) {
			string locMsg = string.Empty;
			
			if (smallCnt > 0) {
				locMsg = locMsg + Print(smallCnt, Card.Type.EnemySmall, isWhite);
			}
			
			if (mediumCnt > 0) {
				locMsg = locMsg + Print(mediumCnt, Card.Type.EnemyMedium, isWhite);
			}
			
			if (bigCnt > 0) {
				locMsg = locMsg + Print(bigCnt, Card.Type.EnemyBig, isWhite);
			}

			return locMsg;
		}
	}

	public UILabel cntLabel;
	public UIDeck enemyDeck;
	public Region region;

	/// <summary>
	/// Created in Start, so members that read it depend on Start having run.
	/// </summary>
	public Info info;

	/// <summary>
	/// A null enemy only logs a warning. Otherwise the binding is broadcast, effects and an
	/// activity entry are issued (the activity entry is skipped during auto-placement), and the
	/// enemy is bound to the deck model last.
	/// </summary>
	public void Bind (Enemy enemy) {
		if (enemy == null) {
			Debug.LogWarning("Binding ignored for null enemy");
			return;
		}
		RemoteController.Get.BroadcastMessage(new RegionEnemyBindRemoteMessage(region, enemy));
		region.fxDispatcher.DispatchEnemy(enemy);
		if (!GameStateController.Get.disableActivitesForAutoPlace) {
			ActivityController.Get.Submit(enemy.getActivityIcon(), string.Format(DynamicLocalization.instance.Get("ActivityPlacedEnemyInRegion") as string, region.regionIcon), false, true);
		}
		enemy.Bind(enemyDeck.GetModel());
	}

	/// <summary>
	/// Read straight from the deck, so it can differ from the sum of the Info tallies.
	/// </summary>
	public int Count {
		get { return enemyDeck.GetCount(); }
	}

	public void Reset() {
		info.resetCnt();
		enemyDeck.RemoveAll();
	}

	/// <summary>
	/// Subscribing to onChange keeps the tallies and label in step with the deck; OnDestroy removes
	/// the same handler.
	/// </summary>
	void Start () {
		info = new Info();
		enemyDeck.GetModel().onChange += Recaculate;
	}

	void OnDestroy () {
		enemyDeck.GetModel().onChange -= Recaculate;
	}

	/// <summary>
	/// Rebuilds from zero on every change. An enemy that passes more than one size check is counted
	/// in each.
	/// </summary>
	void Recaculate () {
		info.resetCnt();
		foreach (Enemy enemy in enemyDeck.GetModel().GetAll()) {
			if (enemy.isBig()) {
				info.bigCnt++;
			}
			if (enemy.isMedium()) {
				info.mediumCnt++;
			}
			if (enemy.isSmall()) {
				info.smallCnt++;
			}
		}
		Render();
	}

	void Render () {
		cntLabel.text = string.Format("{0}", Count);
	}

	public string Print () {
		return info.Print();
	}

	/// <summary>
	/// The preview's callback hides the card view, and the deck is then shown in the read-only VIEW
	/// state.
	/// </summary>
	public void Show() {
		HUDController.Get.renderEnemyPreview(
			false,
			() => {
				CardViewController.Get.Hide();
			}
		);

		enemyDeck.GetAll();
		CardViewController.Get.Show(
			enemyDeck,
			UICardBase.Action.Draw,
			UICardBase.Position.Any,
			UICardBase.State.VIEW,
			Card.Type.Unknown
		);
	}

}
