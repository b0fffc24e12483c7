/// <summary>
/// Replays the current character's move to a location sent by name, with an empty completion
/// callback, then hides the map info.
/// </summary>
[SerializeAll]
public class MoveAnimationRemoteMessage : BasicRemoteMessage {

    public string locationName;

    public MoveAnimationRemoteMessage() {
    }

    public MoveAnimationRemoteMessage(Location location) {
        locationName = location.name;
    }

    public override void Execute() {
        Location.GetLocationByName(locationName).MoveAnimation(GameStateController.Get.currentCharacter, delegate(Location location) { });
        HUDController.Get.hideMapInfo();
    }
}
