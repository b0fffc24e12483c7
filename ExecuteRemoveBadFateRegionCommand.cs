/*
 * Clears the region's bad-fate mark when a region was given, then continues to next.
 */
using UnityEngine;

internal class ExecuteRemoveBadFateRegionCommand: Command 
{
	Region region;
	
	public ExecuteRemoveBadFateRegionCommand(Command next, Region region = null)
	{
		this.next = next;
		this.region = region;
	}
	
	public override Command execute()
	{
		if(region != null )
		{
			region.isFate = false;
		}
		return next;
	}
}
