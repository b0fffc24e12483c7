/// <summary>
/// Copies one region's fate flag to the other machine, where the region is found by name and its
/// flag is overwritten.
/// </summary>
[SerializeAll]
public class RegionBadFateStateSyncRemoteMessage : BasicRemoteMessage {

    public string regionName;
    public bool isFate;

    public RegionBadFateStateSyncRemoteMessage() {
    }

    public RegionBadFateStateSyncRemoteMessage(Region region) {
        regionName = region.name;
        isFate = region.isFate;
    }

    public override void Execute() {
        Region.GetRegionByName(regionName).isFate = isFate;
    }
}
