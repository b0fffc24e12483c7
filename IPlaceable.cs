/// <summary>
/// Something placed in an amount, with its action and a message about places left.
/// </summary>
public interface IPlaceable
{
    int getAmount();
    UIAction getAction();
    NotificationSystem.Message getPlaceMessage(int placeLeft = -1);
}
