// Card view of the quest cards; its presence on a deck's card prefab marks a quest deck.
public class UIQuest : UICardBase
{
}
