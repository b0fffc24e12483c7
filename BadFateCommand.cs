/*
 * Clears the region's fate mark first, then draws one card from the bad fate deck and continues to
 * next.
 */
using UnityEngine;

internal class BadFateCommand : Command {
    private Region region;

	public BadFateCommand(Command next = null, Region region = null) {
		this.next = next;
		this.region = region;

	}
	
	public override Command execute() {
		return new ExecuteRemoveBadFateRegionCommand(new DrawCardStartCommand(
			GameStateController.Get.FateBadDeck, 1, 
											  next
										  )
									    , region);
	}
}
