/*
 * Renders one activity log entry: an icon, localized and formatted text, optional character
 * colouring, an optional card preview on hover, and a like button in remote games. Init must run
 * first, because the hover and like handlers use the card and characterType it sets.
 */
using Rule;
using UnityEngine;

/// <summary>
/// Activity item.
/// </summary>
public class UIActivityItem : UnityEngine.MonoBehaviour
{
	public UISprite icon;
	public UILabel label;
	public UILabel likeLabel;
    public Character.Type characterType;
    public UIButton likeButton;
    private Card card;

    /**
     * Data
     */
    public ActivityItem itemData
    {
        get;
        private set;
    }

	/**
	 * Initializer
	 */
	public void Init(ActivityItem item)
	{
		this.itemData = item;
		this.icon.spriteName = item.icon;
		this.icon.MakePixelPerfect();

        // Localizes string arguments in place, so the localized text is written back into
        // item.labelArgs itself.
        for(int i = 0; i < item.labelArgs.Length; i++)
        {
            if(item.labelArgs[i] is string)
            {
                item.labelArgs[i] = DynamicLocalization.Localize((string) item.labelArgs[i]);
            }
        }

        string labelText = string.Format(DynamicLocalization.Localize(item.label), item.labelArgs);

        // NONE means the current character, otherwise the character is looked up by type. When one
        // is found, its type is written to both this component and itemData.
        var character = item.characterType == Character.Type.NONE ? GameStateController.Get.currentCharacter : GameStateController.Get.GetCharacterByType(item.characterType);

		if (character != null)
		{
			this.characterType = itemData.characterType = character.characterType;

			if (item.characterColor)
			{
				// Wraps the text in NGUI colour markup: an encoded colour tag, the text, then
				// "[-]" to end the colour.
				labelText = string.Format("[{0}]{1}[-]", NGUIText.EncodeColor(character.color), labelText);
			}
		}

        if (!string.IsNullOrEmpty(item.cardId))
        {
            card = GameStateController.Get.FindCardById(item.cardId).Clone();
            if (card.isEnemy())
            {
                ((Enemy)card).isRevealed = true;
            }
        }

        // Like is turned off unless the game is remote and the current character is in remote
        // mode. The like flag then picks which label shows and whether the like button shows.
        if (item.like && !showLike())
        {
            item.like = false;
        }

        if (item.like)
        {
            likeLabel.text = labelText;
        }
        else
        {
            label.text = labelText;
        }

        NGUITools.SetActive(this.label.gameObject, !item.like);
        NGUITools.SetActive(this.likeLabel.gameObject, item.like);
        NGUITools.SetActive(this.likeButton.gameObject, item.like);
	}

    private bool showLike()
    {
        if(GameStateController.Get.remoteGame
            && GameStateController.Get.currentCharacter.isRemoteMode())
        {
            return true;
        }

        return false;
    }

    public void OnLike()
    {
        // Disabled first, so each item can send its like once.
        likeButton.isEnabled = false;

        var character = GameStateController.Get.GetCharacterByType(characterType);

        // Prefers the character's remote name and falls back to the short avatar name.
        var characterName = !string.IsNullOrEmpty(character.remoteName) ? 
            character.remoteName : character.avatarNameShort;

        ChatController.Get.BroadcastChatMessage(OnlineGameController.Get.playerName(), "MsgChatActivityLike", characterName);
    }

    void OnTooltip(bool show)
    {
        if(show)
        {
            ShowCard();
        }
        else
        {
            HideCard();
        }
    }

    /// <summary>
    /// Does nothing when the entry has no card.
    /// </summary>
    private void ShowCard()
    {
        if(card == null)
        {
            return;
        }

        CancelInvoke();
        ActivityController.Get.activityCardViewer.Show(card);
    }

    private void HideCard()
    {
        if(card == null)
        {
            return;
        }

        CancelInvoke();
        ActivityController.Get.activityCardViewer.Hide();
    }
}
