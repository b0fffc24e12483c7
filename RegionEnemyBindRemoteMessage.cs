/// <summary>
/// Replays binding an enemy card to a region's enemies. The region travels by name and the card by
/// id, and the card found is cast to Enemy.
/// </summary>
[SerializeAll]
public class RegionEnemyBindRemoteMessage : BasicRemoteMessage {

    public string regionName;
    public string enemyId;

    public RegionEnemyBindRemoteMessage() {
    }

    public RegionEnemyBindRemoteMessage(Region region, Enemy enemy) {
        regionName = region.name;
        enemyId = enemy.id;
    }

    public override void Execute() {
        Region.GetRegionByName(regionName).enemies.Bind(GameStateController.Get.FindCardById(enemyId) as Enemy);
    }
}
