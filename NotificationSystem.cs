using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class NotificationSystem : MonoBehaviour
{
    /// <summary>
    /// Message factory class.
    /// </summary>
    public static class MessageFactory
    {
        /// <summary>
        /// Creates the message now plays.
        /// </summary>
        /// <returns>The message now plays.</returns>
        public static Message createMsgNowPlayes()
        {
            // No title key, so the banner shows only the player change drawn from the current
            // character.
            var msg = new MessageGameState(Message.ContentType.PLAYER);
            msg.setSfx("Now-Plays");

            // The HUD is cleared while the banner is built, so the turn change starts from an
            // empty view.
            HUDController.Get.renderEmpty();
            return msg;
        }

        /// <summary>
        /// Creates the msg game start.
        /// </summary>
        /// <returns>The msg game start.</returns>
        public static Message createMsgGameStart()
        {
            var msg = new MessageGameState(Message.ContentType.GAME, "MsgGameStart");
            msg.setSfx("Game-Start");
            msg.autoHideDelay = 2.5f;
            return msg;
        }

        /// <summary>
        /// Creates the msg game over.
        /// </summary>
        /// <returns>The msg game over.</returns>
        public static Message createMsgGameOver()
        {
            var msg = new MessageGameState(Message.ContentType.GAME, "MsgGameOver");
            msg.setSfx("Game-Over");

            HUDController.Get.renderEmpty();
            return msg;
        }

        /// <summary>
        /// Creates the msg time limit reached.
        /// </summary>
        /// <returns>The msg time limit reached.</returns>
        public static Message createMsgTimeLimitReached()
        {
            var msg = new MessageGameState(Message.ContentType.GAME, "MsgTimeLimitReached");
            msg.setSfx("Game-Over");

            HUDController.Get.renderEmpty();
            return msg;
        }

        /// <summary>
        /// Creates the msg game gole achived.
        /// </summary>
        /// <returns>The msg game gole achived.</returns>
        public static Message createMsgGameGoleAchived()
        {
            var msg = new MessageGameState(Message.ContentType.PLAYER, "MsgGameGoleAchived");
            msg.setSfx("Game-Goal-Achived");

            // The event is also sent to remote peers by name.
            RemoteController.Get.BroadcastMessage("createMsgGameGoleAchived");

            return msg;
        }

        /// <summary>
        /// Creates the msg player left.
        /// </summary>
        /// <returns>The msg player left.</returns>
        public static Message createMsgPlayerLeft(string remoteName)
        {
            var msg = new MessageGameState(Message.ContentType.PLAYER, "MsgPlayerLeft", remoteName);
            msg.setSfx("Game-Goal-Achived");
            return msg;
        }

        /// <summary>
        /// Creates the MSG enqueued events.
        /// </summary>
        /// <returns>The MSG enqueued events.</returns>
        public static Message createMsgEnqueuedEvents()
        {
            var msg = new MessageAuto("MsgEnqueuedEvents");
            msg.setContent("MsgEnqueuedEventsDescription");
            msg.setSfx("Enqueued-Events");
            return msg;
        }

        /// <summary>
        /// Creates the command MSG dice blocked.
        /// </summary>
        /// <returns>The command MSG dice blocked.</returns>
        /// <param name="blockedDice">Blocked dice.</param>
        public static Message createMsgDiceBlocked(DiceController.Mode blockedDice)
        {
            var msg = new MessageAuto("MsgDiceBlocked");
            // The trailing line breaks leave room in the content area for the blocked die drawn by
            // the die widget.
            msg.setContent("{0}\n\n\n\n\n\n\n\n\n", MessageBody.LocalizedMessage("MsgDiceBlockedDescription"));
            msg.contentDie = blockedDice;
            return msg;
        }

        /// <summary>
        /// Creates the select geralt dice blocked.
        /// </summary>
        /// <returns>The select geralt dice blocked.</returns>
        public static Message createMsgSelectGeraltDiceBlocked()
        {
            var msg = new MessageSelectDice("MsgSelectDiceToBlock");
            msg.setContent("MsgSelectDiceToBlockDescription");
            return msg;
        }

        /// <summary>
        /// Creates the msg war wheel change.
        /// </summary>
        /// <returns>The msg war wheel change.</returns>
        public static Message createMsgWarWheelChange(int value)
        {
            // The value picks a per-value emote key, for example 3 gives "[WarWheel3]", used as
            // the content key.
            var warWheelMsgKey = string.Format("[WarWheel{0}]", value);
            var msg = new MessageAuto("MsgWarTrack");
            msg.setSfx("War-Wheel-Change");
            msg.setContent(warWheelMsgKey);
            return msg;
        }

        // all other create message for UI are here
        /// <summary>
        /// Creates the a simple message.
        /// </summary>
        /// <returns>The simple message.</returns>
        /// <param name="isManual">If set to <c>true</c> is manual.</param>
        /// <param name="subHeaderMsqKey">Sub header message q key.</param>
        /// <param name="subHeaderMsqArgs">Sub header message arguments.</param>
        private static Message createSimpleMsg(bool isManual, string subHeaderMsqKey, params object[] subHeaderMsqArgs)
        {
            if (isManual)
            {
                return new MessageManual(subHeaderMsqKey, subHeaderMsqArgs);
            }
            else
            {
                return new MessageAuto(subHeaderMsqKey, subHeaderMsqArgs);
            }
        }

        /// <summary>
        /// Creates the a simple action message.
        /// </summary>
        /// <returns>The simple action message.</returns>
        /// <param name="isConfirm">If set to <c>false</c> is submit.</param>
        /// <param name="subHeaderMsqKey">Sub header message q key.</param>
        /// <param name="subHeaderMsqArgs">Sub header message arguments.</param>
        private static Message createSimpleActionMsg(bool isConfirm, string subHeaderMsqKey, params object[] subHeaderMsqArgs)
        {
            // The plain message built for non-interactive characters is discarded, so an action
            // message is always returned; createActionMsg makes the choice itself before calling
            // this.
            if (GameStateController.Get.currentCharacter.isInteractiveMode() == false)
            {
                createSimpleMsg(false, subHeaderMsqKey, subHeaderMsqArgs);
            }

            if (isConfirm == true)
            {
                return new MessageConfirm(subHeaderMsqKey, subHeaderMsqArgs);
            }
            else
            {
                return new MessageSubmit(subHeaderMsqKey, subHeaderMsqArgs);
            }
        }

        /// <summary>
        /// Creates the action message.
        /// </summary>
        /// <returns>The action message.</returns>
        /// <param name="body">Body.</param>
        public static Message createActionMsg(bool isConfirm, MessageBody body)
        {
            // determinate if is interactive character
            var msg = (GameStateController.Get.currentCharacter.isInteractiveMode() == false ? 
                        // if is remote character
                        createSimpleMsg(false, body.title) :
                        // if is local character
                        createSimpleActionMsg(isConfirm, body.title));

            // set content
            if (string.IsNullOrEmpty(body.content) == false)
            {
                msg.setContent(body.content);
            }

            // set sfx
            if (string.IsNullOrEmpty(body.sfx) == false)
            {
                msg.setSfx(body.sfx);
            }

            // pass callbaks
            msg.confirm = body.confirm;
            msg.cancel = body.cancel;
            msg.submit = body.submit;
            return msg; 
        }

        // create wound/bad fate message
        /// <summary>
        /// Creates the msg received wound penalty.
        /// </summary>
        /// <returns>The msg received wound penalty.</returns>
        /// <param name="penalty">Penalty.</param>
        /// <param name="amount">Amount of wound/bad fate that character currently have.</param>
        /// <param name="typeEmote">Emote of the penalty type.</param>
        private static Message createMsgReceivedPenalty(int penalty, int amount, string typeEmote, string descritpion, UIAction action)
        {
            // With an action the text shows the emote and the action icon; otherwise the absolute
            // amount comes before the emote, for example amount -2 gives "2[Wound]".
            var actionMsgEmote = (action != null ? string.Format("{0} {1}", typeEmote, MessageBody.LocalizedMessage("MsgOnAction", action.GetIconKey())) : string.Format("{0}{1}", Mathf.Abs(amount), typeEmote)); 

            var msg = new MessageSubmit("MsgYouReceivedPenalty",
                actionMsgEmote,
                Mathf.Abs(penalty));
            msg.setContent(descritpion);

            return msg;
        }

        /// <summary>
        /// Creates the msg received wound penalty.
        /// </summary>
        /// <returns>The msg received wound penalty.</returns>
        /// <param name="penalty">Penalty.</param>
        /// <param name="amount">Amount of wound that character currently have.</param>
        /// <param name="isPoison">If set to <c>true</c> is poison.</param>
        public static Message createMsgReceivedWoundPenalty(int penalty, int amount, bool isPoison, UIAction action)
        {
            var msg = createMsgReceivedPenalty(penalty, amount, (!isPoison ? "[Wound]" : "[WoundPoisoned]"), "MsgReceiveWoundPenaltyDetails", action);
            return msg;
        }

        /// <summary>
        /// Creates the msg received bad fate penalty.
        /// </summary>
        /// <returns>The msg received bad fate penalty.</returns>
        /// <param name="penalty">Penalty.</param>
        /// <param name="amount">Amount of bad fate that character currently have.</param>
        public static Message createMsgReceivedBadFatePenalty(int penalty, int amount, UIAction action)
        {
            var msg = createMsgReceivedPenalty(penalty, amount, "[BadFateMarker]", "MsgReceiveBadFatePenaltyDetails", action);
            return msg;
        }

        /// <summary>
        /// Creates the message when player recived wound/bad fate/poison. This is message after player place items on UIAction.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="placeType">Place type.</param>
        /// <param name="amount">Amount.</param>
        public static Message createMsgReceived(HandPlaceType placeType, int amount, UIAction action = null)
        {
            var emote = string.Empty;
            var verb = "Received";
            var message = "MsgReceiveWoundDetails";
            // The default wound sound depends on the character; only the bad fate, heal and remove
            // cases override it.
            var sfx = (GameStateController.Get.currentCharacter.characterType == Character.Type.TRISS ? "Place-Wound-Woman" : "Place-Wound-Man");
            var placeTypeMessage = "MsgPlaceWound";

            switch (placeType)
            {
                case HandPlaceType.BadFate: 
                    emote = "[BadFateMarker]";
                    message = "MsgReceiveBadFateDetails";
                    sfx = "Place-Bad-Fate";
                    placeTypeMessage = "MsgPlaceBadFate";
                    break;
                    
                case HandPlaceType.Wound: 
                    emote = "[Wound]";
                    break;
                    
                case HandPlaceType.Poison: 
                    // Poison shows the severe wound emote here, while createMsgPlace shows the
                    // poisoned one.
                    emote = "[WoundSevere]";
                    break;
                    
                case HandPlaceType.PoisonWound: 
                    emote = "[Wound]";
                    message = "MsgReceivePoisonWoundDetails";
                    verb = "PoisonedWound";
                    placeTypeMessage = "MsgPoisonWound";
                    break;
                    
                case HandPlaceType.Heal: 
                    emote = "[Heal]";
                    message = "MsgReceiveHealDetails";
                    verb = "Healed";
                    placeTypeMessage = "MsgHeal";
                    sfx = "Heal";
                    break;
                    
                case HandPlaceType.RemoveBadFate: 
                    emote = "[BadFateMarker]";
                    message = "MsgReciveRemoveBadFateDetails";
                    placeTypeMessage = "MsgRemoveBadFate";
                    sfx = "Heal";
                    verb = "Removed";
                    break;
            }

            var actionMsgEmote = (action != null ? string.Format("{0} {1}", emote, MessageBody.LocalizedMessage("MsgOnAction", action.GetIconKey())) : string.Format("{0}{1}", Mathf.Abs(amount), emote));

            // The title is built from "MsgYou" plus the verb, for example "MsgYouHealed", so each
            // verb needs a matching localization key.
            var msg = new MessageSubmit("{0} {1}", MessageBody.LocalizedMessage("MsgYou" + verb), actionMsgEmote);
            msg.setContent(message);
            msg.setSfx(sfx);
            // Received messages also render the matching place hint on the HUD.
            HUDController.Get.renderPlace(placeTypeMessage);

            return msg;
        }

        // create remove wound message
        /// <summary>
        /// Creates the msg remove wounds.
        /// </summary>
        /// <returns>The msg remove wounds.</returns>
        /// <param name="isRestAction">If set to <c>true</c> is rest action.</param>
        /// <param name="amountRegularWounds">Amount regular wounds.</param>
        /// <param name="amountSevereWounds">Amount severe wounds.</param>
        /// <param name="and">If set to <c>true</c> and.</param>
        /// <param name="allowFlip">If set to <c>true</c> allow flip.</param>
        public static Message createMsgRemoveWounds(bool isRestAction, int amountRegularWounds, int amountSevereWounds, bool and = false, bool allowFlip = false)
        {
            var countEmotes = string.Empty;

            // Remove all
            if(amountRegularWounds < 0 && amountSevereWounds < 0)
            {
                countEmotes = string.Format("{0}", MessageBody.LocalizedMessage("MsgAllWounds"));
            }
            // remove x normal and y severe wounds
            else
            {
                // if is normal wound
                if(amountRegularWounds > 0)
                {
                    countEmotes = string.Format("{0}[Wound]", amountRegularWounds);
                }
                else if(amountRegularWounds < 0)
                {
                    countEmotes = string.Format("{0} [Wound]", MessageBody.LocalizedMessage("AllLabel"));
                }

                // if is OR/AND
                if(amountRegularWounds != 0 && amountSevereWounds != 0)
                {
                    countEmotes += string.Format(" {0} ", MessageBody.LocalizedMessage((!and ? "OrLabel" : "AndLabel")));
                }

                // if is severe wound
                if(amountSevereWounds > 0)
                {
                    // if is flip
                    if(allowFlip == true)
                    {
                        countEmotes += string.Format("{0} ", MessageBody.LocalizedMessage("FlipLabel"));
                    }

                    countEmotes += string.Format("{0}[WoundSevere]", amountSevereWounds);
                }
                else if(amountSevereWounds < 0)
                {
                    countEmotes += string.Format("{0} [WoundSevere]", MessageBody.LocalizedMessage("AllLabel"));
                }
            }

            // create msg
            var msg = new MessageSubmit("{0} {1}", MessageBody.LocalizedMessage("MsgRemove"), countEmotes);

            // if is rest action
            if(isRestAction == true)
            {
                msg.setContent("MsgRestActionDetails");
            }

            msg.setSfx("Heal");
            HUDController.Get.renderPlace("MsgHeal");

            // render message
            return msg;
        }


        /// <summary>
        /// Creates the message when player placing panelty to UIAction.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="placeType">Place type.</param>
        /// <param name="amount">Amount.</param>
        public static Message createMsgPlacePenalty(HandPlaceType placeType, int penalty, int amount, UIAction action)
        {
            switch (placeType)
            {                       
                case HandPlaceType.BadFate: 
                    return createMsgReceivedBadFatePenalty(penalty, amount, action);
                    
                case HandPlaceType.Wound: 
                    return createMsgReceivedWoundPenalty(penalty, amount, false, action);
                    
                case HandPlaceType.Poison: 
                    return createMsgReceivedWoundPenalty(penalty, amount, true, action);
            }
            return null;
        }

        /// <summary>
        /// Creates the message when player place wound/bad fate/poison to UIAction.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="placeType">Place type.</param>
        /// <param name="count">max number of damages avaible for UIAction</param>
        /// <param name="current">number of damages planted on UIAction</param>
        public static Message createMsgPlace(HandPlaceType placeType, int count = 1, int current = 1)
        {
            var emote = string.Empty;
            var key = "MsgPlacedOnAction";

            switch (placeType)
            {
                case HandPlaceType.BadFate:
                    emote = "[BadFateMarker]";
                    break;
                case HandPlaceType.Wound:
                    emote = "[Wound]";
                    break;
                case HandPlaceType.Poison:
                case HandPlaceType.PoisonWound:
                    emote = "[WoundPoisoned]";
                    break;
                case HandPlaceType.Heal:
                    emote = "[Heal]";
                    key = "MsgHealOnAction";
                    break;
                case HandPlaceType.RemoveBadFate:
                    emote = "[BadFateMarker]";
                    key = "MsgRemoveBadFateOnAction";
                    break;
            }

            // The counter appears only for more than one placement, for example current 2, count 3
            // gives "CountOf" with 2 and 3.
            return new MessageManual(key, emote, (count <= 1? string.Empty : MessageBody.LocalizedMessage("CountOf", current, count)));
        }

        /// <summary>
        /// Creates the message when player planned remove wound to UIAction.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="amountRegularWounds">Amount regular wounds.</param>
        /// <param name="amountSevereWounds">Amount severe wounds.</param>
        /// <param name="allowFlip">If set to <c>true</c> allow flip.</param>
        /// <param name="count">Count.</param>
        /// <param name="current">Current.</param>
        public static Message createMsgPlaceRemoveWound(int amountRegularWounds, int amountSevereWounds, bool allowFlip = false, int count = 1, int current = 1)
        {
            var countEmotes = string.Empty;

            // if is normal wound
            if(amountRegularWounds > 0)
            {
                countEmotes = string.Format("{0}[Wound]", amountRegularWounds);
            }

            // if is OR
            if(amountRegularWounds != 0 && amountSevereWounds != 0)
            {
                countEmotes += string.Format(" {0} ", MessageBody.LocalizedMessage("OrLabel"));
            }

            // if is severe wound
            if(amountSevereWounds > 0)
            {
                // if is flip
                if(allowFlip == true)
                {
                    countEmotes += string.Format("{0} ", MessageBody.LocalizedMessage("FlipLabel"));
                }

                countEmotes += string.Format("{0}[WoundSevere]", amountSevereWounds);
            }

            return new MessageManual("{0} {1} {2}", MessageBody.LocalizedMessage("MsgRemove"), countEmotes, (count <= 1? string.Empty : MessageBody.LocalizedMessage("CountOf", current, count)));
        }

        /// <summary>
        /// Creates the message when player is wounded by some city. (one city = one active location to drop down wounds)
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="amount">Amount.</param>
        public static Message createMsgLocationBasedWound(int amount)
        {
            // NGUI color tag: the text between the encoded red and "[-]" is drawn red.
            return createSimpleMsg(false, "[{0}]{1}: {2}x[Wound] {3}[-]", NGUIText.EncodeColor(Color.red), MessageBody.LocalizedMessage("MsgYouReceived"), Mathf.Abs(amount), MessageBody.LocalizedMessage("MsgFromCity"));
        }

        /// <summary>
        /// Creates the msg action bad fate card message for fate action.
        /// </summary>
        /// <returns>The msg action bad fate card.</returns>
        public static Message createMsgActonDrawBadFateCard()
        {
            var msg = new MessageDrawCard(GameStateController.Get.FateBadDeck.reverseSpriteName, null, "MsgActionBadFate");
            msg.setContent("MsgActionBadFateDescription");
            msg.setSfx("Draw-Bad-Fate");
            return msg;
        }

        /// <summary>
        /// Creates the msg draw bad fate card message.
        /// </summary>
        /// <returns>The msg draw bad fate card.</returns>
        public static Message createMsgDrawBadFateCard()
        {
            var msg = new MessageDrawCard(GameStateController.Get.FateBadDeck.reverseSpriteName, null, "{0} {1}", MessageBody.LocalizedMessage("MsgDraw"), MessageBody.LocalizedMessage("MsgBadFateCard"));
            msg.setSfx("Draw-Bad-Fate");
            return msg;
        }

        /// <summary>
        /// Creates the msg draw good fate card.
        /// </summary>
        /// <returns>The msg draw good fate card.</returns>
        public static Message createMsgDrawGoodFateCard()
        {
            var msg = new MessageDrawCard(GameStateController.Get.FateGoodDeck.reverseSpriteName, null, "{0} {1}", MessageBody.LocalizedMessage("MsgDraw"), MessageBody.LocalizedMessage("MsgGoodFateCard"));
            msg.setSfx("Draw-Good-Fate");
            return msg;
        }

        /// <summary>
        /// Creates the msg draw good/bad fate card.
        /// </summary>
        /// <returns>The msg draw good or bad fate card.</returns>
        public static Message createMsgSelectGoodOrBadFateDeck()
        {
            var msg = new MessageDrawCard(GameStateController.Get.FateGoodDeck.reverseSpriteName, GameStateController.Get.FateBadDeck.reverseSpriteName, "MsgSelectDeck");
            return msg;
        }

        /// <summary>
        /// Creates the message for investigation deck selection 
        /// </summary>
        public static Message createMsgSelectInvestigationDeck()
        {
            var msg = new MessageSelectInvestigation("MsgActionInvestigation");
            return msg;
        }

        /// <summary>
        /// Creates the message for region selection bad fate/draw bad fate or enemy
        /// </summary>
        /// <param name="region">Region</param>
        public static Message createMsgRegionDrawBadFateCardOrFightEnemy(Region region)
        {
            Message msg;

            bool isBadFate = region.isFate;
            bool isEnemy = region.areEnemies;
            // With no enemies, Print and enemyDeck are still read below, so region.enemies must
            // not be null. If the region has neither fate nor enemies, the title is empty.
            bool isSingle = region.EnemyCount == 1;

            string titleKey = string.Empty;
            string contentActions = string.Empty;
            string content = string.Empty;

            if (isBadFate)
            {
                string drawKey = MessageBody.LocalizedMessage("MsgDrawBadFateCard");
                if (isEnemy)
                {
                    titleKey = "MsgChooseDrawBadFateCardOrFightEnemy"; 
                    contentActions = string.Format("[BadFateMarker], {0}. ", region.enemies.Print());
                    content = string.Format("{0} {1} {2}", drawKey, MessageBody.LocalizedMessage("OrLabel"), MessageBody.LocalizedMessage((isSingle ? "MsgFightSingleEnemy" : "MsgFightMultipleEnemy")));
                }
                else
                {
                    titleKey = drawKey;
                    contentActions = "[BadFateMarker]. ";
                    content = drawKey;
                }
            }
            else if (isEnemy)
            {
                titleKey = "MsgFightEnemy"; 
                contentActions = region.enemies.Print();
                content = MessageBody.LocalizedMessage((isSingle ? "MsgSubmitFightSingleEnemy" : "MsgFightMultipleEnemy"));
            }

            string contentMessage = string.Format("{0} {1} {2}", MessageBody.LocalizedMessage("MsgCurrentRegionContains"), contentActions, content);

            // Both deck backs are always passed, bad fate first and enemy second, even when the
            // region has only one of them.
            msg = new MessageDrawCard(GameStateController.Get.FateBadDeck.reverseSpriteName, region.enemies.enemyDeck.reverseSpriteName, titleKey);
            msg.setContent(contentMessage);
            return msg;
        }

        /// <summary>
        /// Creates the message for region selection move bad fate or enemy
        /// </summary>
        /// <param name="region">Region</param>
        public static Message createMsgRegionMoveBadFateOrEnemy(Region region)
        {
            Message msg;

            bool isBadFate = region.isFate;
            bool isEnemy = region.areEnemies;
            bool isSingle = region.EnemyCount == 1;

            string titleKey = string.Empty;
            string contentActions = string.Empty;
            string content = string.Empty;

            if (isBadFate)
            {
                string drawKey = MessageBody.LocalizedMessage("MsgMoveBadFate");
                if (isEnemy)
                {
                    titleKey = "MsgMoveBadFateOrEnemy"; 
                    contentActions = string.Format("[BadFateMarker], {0}. ", region.enemies.Print());
                    content = string.Format("{0} {1} {2}", drawKey, MessageBody.LocalizedMessage("OrLabel"), MessageBody.LocalizedMessage((isSingle ? "MsgMoveSingleEnemy" : "MsgMoveMultipleEnemy")));
                }
                else
                {
                    titleKey = drawKey;
                    contentActions = "[BadFateMarker]. ";
                    content = drawKey;
                }
            }
            else if (isEnemy)
            {
                titleKey = "MsgMoveEnemy"; 
                contentActions = region.enemies.Print();
                content = MessageBody.LocalizedMessage((isSingle ? "MsgSubmitMoveSingleEnemy" : "MsgMoveMultipleEnemy"));
            }

            string contentMessage = string.Format("{0} {1} {2}", MessageBody.LocalizedMessage("MsgCurrentRegionContains"), contentActions, content);

            msg = new MessageDrawCard(GameStateController.Get.FateBadDeck.reverseSpriteName, region.enemies.enemyDeck.reverseSpriteName, titleKey);
            msg.setContent(contentMessage);
            return msg;
        }

        /// <summary>
        /// Creates the message for region selection remove bad fate or enemy
        /// </summary>
        /// <param name="region">Region</param>
        public static Message createMsgRegionRemoveBadFateOrEnemy(Region region)
        {
            Message msg;

            bool isBadFate = region.isFate;
            bool isEnemy = region.areEnemies;
            bool isSingle = region.EnemyCount == 1;

            string titleKey = string.Empty;
            string contentActions = string.Empty;
            string content = string.Empty;

            if (isBadFate)
            {
                string drawKey = MessageBody.LocalizedMessage("MsgRemoveBadFate");
                if (isEnemy)
                {
                    titleKey = "MsgRemoveBadFateOrEnemy"; 
                    contentActions = string.Format("[BadFateMarker], {0}. ", region.enemies.Print());
                    content = string.Format("{0} {1} {2}", drawKey, MessageBody.LocalizedMessage("OrLabel"), MessageBody.LocalizedMessage((isSingle ? "MsgRemoveSingleEnemy" : "MsgRemoveMultipleEnemy")));
                }
                else
                {
                    titleKey = drawKey;
                    contentActions = "[BadFateMarker]. ";
                    content = drawKey;
                }
            }
            else if (isEnemy)
            {
                titleKey = "MsgRemoveEnemy"; 
                contentActions = region.enemies.Print();
                content = MessageBody.LocalizedMessage((isSingle ? "MsgSubmitRemoveSingleEnemy" : "MsgRemoveMultipleEnemy"));
            }

            string contentMessage = string.Format("{0} {1} {2}", MessageBody.LocalizedMessage("MsgCurrentRegionContains"), contentActions, content);

            msg = new MessageDrawCard(GameStateController.Get.FateBadDeck.reverseSpriteName, region.enemies.enemyDeck.reverseSpriteName, titleKey);
            msg.setContent(contentMessage);
            return msg;
        }

        /// <summary>
        /// Creates the message for region feature auto encounter bad fate card or enemy
        /// </summary>
        /// <param name="isBadFate">If set to <c>true</c> is a bad fate event.</param>
        public static Message createMsgRegionDrawBadFateCardOrFightEnemyAuto(bool isBadFate, Enemies enemies)
        {
            Message msg;

            var character = GameStateController.Get.currentCharacter;

            var titleKey = string.Empty;
            var content = string.Empty;

            if (isBadFate)
            {
                titleKey = "MsgBadFateCard";
                content = "[BadFateMarker]";
            }
            else
            {
                titleKey = "MsgFightEnemy";
                content = enemies.Print();
            }

            var contentMessage = string.Format("{0} {1}.", MessageBody.LocalizedMessage("MsgCurrentRegionContains3rd", character.avatarName), content);
            msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgDrawed"), MessageBody.LocalizedMessage(titleKey));
            msg.setContent(contentMessage);

            return msg;
        }

        /// <summary>
        /// Creates the message for fate action card fast move
        /// </summary>
        public static Message createMsgActionFastMove()
        {
            var msg = new MessageDrawCard(GameStateController.Get.FateBadDeck.reverseSpriteName, null, "MsgActionFastMove");
            msg.setContent("MsgActionFastMoveDescription");
            msg.setSfx("Draw-Bad-Fate");
            return msg;
        }

        /// <summary>
        /// Creates the message for development action
        /// </summary>
        public static Message createMsgActionDevelopment()
        {
            var character = GameStateController.Get.currentCharacter;
            var msg = new MessageDrawCard(character.XPDeck.reverseSpriteName, null, "MsgActionDevelopment");
            msg.setContent("MsgActionDevelopmentDescription");
            return msg;
        }

        /// <summary>
        /// Creates the message when current draw some action by main quest.
        /// </summary>
        public static Message createMsgMainQuestComplet()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg;

            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageAuto("MsgMainQuestCompleted");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0}: {1}", character.avatarName, MessageBody.LocalizedMessage("MsgMainQuestCompleted"));
            }

            RemoteController.Get.BroadcastMessage("createMsgMainQuestComplet");

            return msg;
        }

        /// <summary>
        /// Creates the message when player is forced to some location
        /// </summary>
        public static Message createMsgTeleported(string activitySrcLocation, string name)
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageAuto("MsgYouWereMoved");
                msg.setContent("MsgYouWereMovedDescription", activitySrcLocation, name);
            }
            // passive character
            else
            {
                msg = new MessageAuto("MsgWasMoved", character.avatarName);
                msg.setContent("MsgWasMovedDescription", character.avatarName, activitySrcLocation, name);
            }

            return msg;
        }

        /// <summary>
        /// Creates the message when current draw some action by side quest.
        /// </summary>
        public static Message createMsgSideQuestComplet()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg;

            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageAuto("MsgSideQuestCompleted");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0}: {1}", character.avatarName, MessageBody.LocalizedMessage("MsgSideQuestCompleted"));
            }

            return msg;
        }

        /// <summary>
        /// Creates the message when current draw some action by support quest.
        /// </summary>
        public static Message createMsgSupportQuestComplet()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg;

            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageAuto("MsgSupportQuestCompleted");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0}: {1}", character.avatarName, MessageBody.LocalizedMessage("MsgSupportQuestCompleted"));
            }

            return msg;
        }

        /// <summary>
        /// Creates the message for completed main/side/support quest for additional action
        /// </summary>
        public static Message createMsgAdditionalAction()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg;

            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageAuto("MsgAdditionalAction");
            }
            // passive character
            else
            {
                msg = new MessageAuto("MsgAdditionalActionPasive", character.avatarName);
            }

            return msg;
        }

        /// <summary>
        /// Creates the message for completed main/side/support quest for prevented delay action
        /// </summary>
        public static Message createMsgPreventedDelayAction()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageAuto("MsgPreventedDelayAction");
            }
            // passive character
            else
            {
                msg = new MessageAuto("MsgPreventedDelayActionPasive", character.avatarName);
            }
            
            return msg;
        }

        /// <summary>
        /// Creates the message for lead selection
        /// </summary>
        /// <param name="fromCity">If set to <c>false</c> for location.</param>
        /// <param name="discard">If set to <c>true</c> for discard.</param>
        public static Message createMsgChooseLeadType(bool fromCity = true, bool discard = false, string titleKey = null)
        {
            // An explicit title key wins; otherwise discard takes priority over the city or
            // location choice.
            var msg = new MessageSelectLead(!string.IsNullOrEmpty(titleKey) ? titleKey : (!discard ? (!fromCity ? "MsgSelectLead" : "MsgSelectLocationLead") : "MsgSelectLeadToDiscard"));
            return msg;
        }

        /// <summary>
        /// Creates the message for characters selection
        /// </summary>
        /// <param name="characters">To select characters.</param>
        public static Message createMsgChooseCharacter(List<Character> characters, string titleKey = null)
        {
            var msg = new MessageSelectCharacter(characters, !string.IsNullOrEmpty(titleKey) ? titleKey :"MsgSelectCharacter");
            return msg;
        }

        /// <summary>
        /// Creates the message for enemies selection
        /// </summary>
        public static Message createMsgChooseEnemy(string titleKey = null)
        {
            var msg = new MessageSelectEnemy(!string.IsNullOrEmpty(titleKey) ? titleKey : "MsgSelectEnemy");
            return msg;
        }

        /// <summary>
        /// Creates the message for result (success, fail or blank) selection
        /// </summary>
        /// <param name="result">Changed to value</param>
        public static Message createMsgChooseResult(List<GenericDiceSide> result, string titleKey = null)
        {
            var msg = new MessageSelectResult(result, !string.IsNullOrEmpty(titleKey) ? titleKey : "MsgSelectResult");
            return msg;
        }

        /// <summary>
        /// Creates the message for completed main/side/support quest for investigation
        /// </summary>
        public static Message createMsgActionInvestigation()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;

            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageSelectInvestigation("MsgActionInvestigation");
                msg.setContent("MsgActionInvestigationDescription");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgSelecting"), MessageBody.LocalizedMessage("MsgInvestigationDeck"));
            }

            return msg;
        }

        /// <summary>
        /// Creates the message for investigation action when lead is not equal to card trap
        /// </summary>
        public static MessageBody createMsgBodyActionInvestigationTrapConfirm()
        {
            var msg = new MessageBody("MsgActionInvestigationTrapConfirm");
            return msg;
        }
        
        /// <summary>
        /// Creates the message for big enemy action
        /// </summary>
        public static MessageBody createMsgBodyFightBigEnemyConfirm()
        {
            var msg = new MessageBody("MsgFightBigEnemyConfirm");
            msg.setContent("MsgFightBigEnemyConfirmDescription");
            return msg;
        }

        /// <summary>
        /// Creates the message for completed main/side/support quest for heal
        /// </summary>
        public static Message createMsgActionHeal()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageSubmit("MsgActionHeal");
                msg.setContent("MsgActionHealDescription");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgSelecting"), MessageBody.LocalizedMessage("MsgActionHeal"));
            }
            
            return msg;
        }


        /// <summary>
        /// Creates the message for yarpen special action
        /// </summary>
        public static Message createMsgActionYarpenSpecial()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageSubmit("MsgActionYarpenSpecial");
                msg.setContent("MsgActionYarpenSpecialDescription");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgSelecting"), MessageBody.LocalizedMessage("MsgActionYarpenSpecial"));
            }
            
            return msg;
        }

        /// <summary>
        /// Creates the message for geralt special action
        /// </summary>
        public static Message createMsgActionGeraltSpecial()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageSubmit("MsgActionGeraltSpecial");
                msg.setContent("MsgActionGeraltSpecialDescription");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgSelecting"), MessageBody.LocalizedMessage("MsgActionGeraltSpecial"));
            }
            
            return msg;
        }

        /// <summary>
        /// Creates the message for triss special action
        /// </summary>
        public static Message createMsgActionTrissSpecial()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageSubmit("MsgActionTrissSpecial");
                msg.setContent("MsgActionTrissSpecialDescription");
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgSelecting"), MessageBody.LocalizedMessage("MsgActionTrissSpecial"));
            }
            
            return msg;
        }


        /// <summary>
        /// Creates the message for dandelion special action
        /// </summary>
        public static Message createMsgActionDandelionSpecial(bool isDecision = false)
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;
            
            // interactive character
            if (character.isInteractiveMode())
            {
                msg = new MessageSubmit("MsgActionDandelionSpecial");
                if(isDecision == true)
                {
                    msg.setContent("MsgActionDandelionSpecialDecisionDescription");
                }
                else
                {
                    msg.setContent("MsgActionDandelionSpecialDescription");
                }
            }
            // passive character
            else
            {
                msg = new MessageAuto("{0} {1}: {2}", character.avatarName, MessageBody.LocalizedMessage("MsgSelecting"), MessageBody.LocalizedMessage("MsgActionDandelionSpecial"));
            }
            
            return msg;
        }

        /// <summary>
        /// Creates the message for quest type selection - diplomacy or combat decks
        /// </summary>
        public static Message createMsgChooseQuestDeck()
        {
            var character = GameStateController.Get.currentCharacter;
            Message msg = null;
                
            // interactive character
            if (character.isInteractiveMode()) 
            { 
                msg = new MessageDrawCard(GameStateController.Get.QuestDiplomacyDeck.reverseSpriteName, GameStateController.Get.QuestCombatDeck.reverseSpriteName, "MsgQuestDeckSelect");
            }
            // passive character
            else 
            { 
                msg = new MessageAuto("MsgQuestDeckSelecting", character.avatarName);
            }
            return msg;
        }

        /// <summary>
        /// Creates the message for success/failed speech roll result
        /// </summary>
        /// <param name="isWin">If set to <c>true</c> is win.</param>
        /// <param name="rollResult">Roll result.</param>
        /// <param name="condition">Condition.</param>
        public static Message createMsgRollDiceResult(bool isWin, DiceSidesSet rollResult, DiceRollCondition condition)
        {
            var titleKey = (!isWin ? "MsgFail" : "MsgSuccess");
            var msg = createSimpleMsg(false, titleKey);
            // The blank lines leave room for the dice icons drawn between the result and the
            // condition.
            msg.setContent("\n{0}\n\n{1}\n\n\n\n\n{2}\n\n{3}\n\n",
                MessageBody.LocalizedMessage("MsgResult"), rollResult.ToString("DiceSide"),
                MessageBody.LocalizedMessage("MsgSuccessCondition"), condition.getCondition().ToString("DiceSide"));
            msg.autoHideDelay = 3f;
            return msg;
        }

        /// <summary>
        /// Creates the message for roll dice
        /// </summary>
        public static Message createMsgRollDiceOrder()
        {
            var msg = new MessageAuto("MsgRollDice");
            msg.setContent("MsgRollDiceOrderDescription");
            msg.autoHideDelay = 3f;
            return msg;
        }

        /// <summary>
        /// Creates the message for roll dice result
        /// </summary>
        public static Message createMsgRollDiceOrderResult(int value)
        {
            var msg = new MessageAuto("MsgYourResultValue", value);
            msg.autoHideDelay = 3f;
            return msg;
        }

        /// <summary>
        /// Creates the message for attack/defense/special roll result
        /// </summary>
        /// <param name="isAttackWin">If set to <c>true</c> is attack win.</param>
        /// <param name="isDefenseWin">If set to <c>true</c> is defense win.</param>
        /// <param name="isSpecialWin">If set to <c>true</c> is special win.</param>
        /// <param name="rollResult">Roll result.</param>
        /// <param name="attack">Attack.</param>
        /// <param name="defense">Defense.</param>
        /// <param name="special">Special.</param>
        public static Message createMsgBattleResult(bool isAttackWin, bool isDefenseWin, bool isSpecialWin, DiceSidesSet rollResult, DiceRollCondition attack, DiceRollCondition defense, DiceRollCondition special)
        {
            var titleKey = string.Empty;

            var attackString = attack.getCondition().ToString("DiceSide");
            var defenceString = defense.getCondition().ToString("DiceSide");
            var specialString = special.getCondition().ToString("DiceSide");
            var conditionString = string.Empty;

            // Only conditions that are set show up, each with its header icon and outcome; with
            // none set, the title is empty.
            if (string.IsNullOrEmpty(attackString) == false)
            {
                conditionString += string.Format("   {0}   ", attackString);
                titleKey += string.Format(" [HeaderSword] {0} ", MessageBody.LocalizedMessage(!isAttackWin ? "MsgFail" : "MsgSuccess"));
            }

            if (string.IsNullOrEmpty(defenceString) == false)
            {
                conditionString += string.Format("   {0}   ", defenceString);
                titleKey += string.Format(" [HeaderShield] {0} ", MessageBody.LocalizedMessage(!isDefenseWin ? "MsgFail" : "MsgSuccess"));
            }

            if (string.IsNullOrEmpty(specialString) == false)
            {
                conditionString += string.Format("   {0}   ", specialString);
                titleKey += string.Format(" [HeaderSpecial] {0} ", MessageBody.LocalizedMessage(!isSpecialWin ? "MsgFail" : "MsgSuccess"));
            }

            // create message
            var msg = createSimpleMsg(false, titleKey);
            msg.setContent("\n{0}\n\n{1}\n\n\n\n\n{2}\n\n{3}\n\n", MessageBody.LocalizedMessage("MsgResult"), rollResult.ToString("DiceSide"), MessageBody.LocalizedMessage("MsgSuccessCondition"), conditionString);
            msg.autoHideDelay = 3f;

            return msg;
        }

        /// <summary>
        /// Creates the message for  again roll scenario
        /// </summary>
        public static Message createMsgRollAgain()
        {
            var msg = new MessageAuto("MsgRollAgain");
            msg.setContent("MsgRollAgainDescription");
            return msg;
        }

        /// <summary>
        /// Creates the message for voting timeout
        /// </summary>
        public static Message createMsgVotingTimeOut()
        {
            var msg = new MessageAuto("MsgVotingTimeout");
            msg.setContent("MsgVotingTimeoutDescription");
            return msg;
        }

        /// <summary>
        /// Creates the message when player is ignored obstacles
        /// </summary>
        /// <param name="ignoreEnemy">If set to <c>true</c> ignore enemy.</param>
        /// <param name="ignoreFate">If set to <c>true</c> ignore fate.</param>
        public static Message createMsgIgnoredObsticles(bool ignoreEnemy = true, bool ignoreFate = true)
        {
            // With both flags false, the fate text is shown.
            var msg = new MessageAuto(ignoreEnemy && ignoreFate ? "MsgIgnoredObstacles" : (ignoreEnemy ? "MsgIgnoredEnemyObstacles" : "MsgIgnoredFateObstacles"));
            return msg;
        }
    }

    /// <summary>
    /// Base text holder. Title and content are localized when set, so they keep the text of the
    /// language active at that time, not the key.
    /// </summary>
    [SerializeAll]
    public class MessageBody
    {
        protected string _title;
        protected string _content;
        protected string _sfx;
        protected string _confirm;
        protected string _cancel;
        protected string _submit;

        protected MessageBody()
        {

        }

        public MessageBody(string msqKey, params object[] msqArgs)
        {
            _title = LocalizedMessage(msqKey, msqArgs);
        }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public string id { get; protected set; }

        /// <summary>
        /// Gets or sets the confirm.
        /// </summary>
        /// <value>The confirm.</value>
        public string confirm
        {
            // An empty button label falls back to the localized default, so action panels always
            // show text.
            get
            {
                return (string.IsNullOrEmpty(_confirm)? LocalizedMessage("CONFIRM") : _confirm);
            }
            set
            {
                // The setter localizes its value, so it must get a key. The Message copy
                // constructor writes the private fields directly to avoid localizing text twice.
                _confirm = LocalizedMessage(value);
            }
        }

        /// <summary>
        /// Gets or sets the cancel.
        /// </summary>
        /// <value>The cancel.</value>
        public string cancel
        {
            get
            {
                return (string.IsNullOrEmpty(_cancel)? LocalizedMessage("CANCEL") : _cancel);
            }
            set
            {
                _cancel = LocalizedMessage(value);
            }
        }

        /// <summary>
        /// Gets or sets the submit.
        /// </summary>
        /// <value>The submit.</value>
        public string submit
        {
            get 
            {
                return (string.IsNullOrEmpty(_submit) ? LocalizedMessage("OK") : _submit);
            }
            set
            {
                _submit = LocalizedMessage(value);
            }
        }

        /// <summary>
        /// Gets  the _title.
        /// </summary>
        /// <value>The _title.</value>
        public string title
        {
            get { return _title; }
        }

        /// <summary>
        /// Gets the _content.
        /// </summary>
        /// <value>The _content.</value>
        public string content
        {
            get { return _content; }
        }

        /// <summary>
        /// Gets or sets the content die value.
        /// </summary>
        /// <value>The content die.</value>
        public DiceController.Mode contentDie { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NotificationSystem+Message"/> is cards.
        /// </summary>
        /// <value><c>true</c> if cards; otherwise, <c>false</c>.</value>
        public bool cards { get; set; }

        /// <summary>
        /// Gets the sfx.
        /// </summary>
        /// <value>The sfx.</value>
        public string sfx
        {
            get { return _sfx; }
        }

        /// <summary>
        /// Sets the _content.
        /// </summary>
        /// <param name="msgKey">Message Key.</param>
        /// <param name="msgArgs">Message arguments.</param>
        public void setContent(string msgKey, params object[] msgArgs)
        {
            // id keeps the raw content key, so callers can tell which content was set even after
            // it is localized.
            id = msgKey;
            _content = LocalizedMessage(msgKey, msgArgs);
        }

        /// <summary>
        /// Formats the message.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="msg">Message.</param>
        /// <param name="args">Arguments.</param>
        protected static string FormatMessage(string msg, params object[] args)
        {
            // With null args the text is returned as it is; with args, braces in the localized
            // text must form valid format items, or string.Format throws.
            return (args != null) ? string.Format(msg, args) : msg;
        }

        /// <summary>
        /// Localizes Message.
        /// </summary>
        /// <returns>The message.</returns>
        /// <param name="key">Key.</param>
        /// <param name="args">Arguments.</param>
        public static string LocalizedMessage(string key, params object[] args)
        {
            return FormatMessage(DynamicLocalization.instance.Get(key), args);
        }

        /// <summary>
        /// Sets the sfx.
        /// </summary>
        /// <param name="sfx">Sfx.</param>
        public void setSfx(string sfx)
        {
            _sfx = sfx;
        }

        /// <summary>
        /// Determines whether this instance is SFX.
        /// </summary>
        /// <returns><c>true</c> if this instance is SFX; otherwise, <c>false</c>.</returns>
        public bool isSfx()
        {
            return !string.IsNullOrEmpty(_sfx);
        }

        /// <summary>
        /// Create the specified json.
        /// </summary>
        /// <param name="json">Json.</param>
        public static MessageBody create(Hashtable json)
        {
            // Title is required: titleKey is taken as a key, title as a localized table, and
            // without either the body is null and an error is logged. When both are given, the Key
            // form wins, and the same holds for content and the buttons.
            if(json == null) return null;

            // title
            string title = null;
            object[] titleArgs = null;

            if(json["titleKey"] != null)
            {
                title = (string)json["titleKey"];
            }
            else if(json["title"] != null)
            {
                title = CardFactory.Get.parseLocalizedValue((Hashtable)json["title"]);
            }
            else
            {
                Debug.LogError("MessageBody json is missing: title or titleKey");
                return null;
            }

            if(json["subHeaderArgs"] != null)
            {
                // The args must be stored as an object array in the table; any other type makes
                // this cast throw.
                titleArgs = (object[])json["subHeaderArgs"];
            }

            var body = new MessageBody(title, titleArgs);

            // content
            if(json["contentKey"] != null || json["content"] != null)
            {
                string content = null;
                object[] contentArgs = null;
                
                if(json["contentKey"] != null)
                {
                    content = (string)json["contentKey"];
                }
                else if(json["content"] != null)
                {
                    content = CardFactory.Get.parseLocalizedValue((Hashtable)json["content"]);
                }

                if(json["contentArgs"] != null)
                {
                    contentArgs = (object[])json["contentArgs"];
                }

                body.setContent(content, contentArgs);
            }

            // confirm
            if(json["confirmKey"] != null || json["confirm"] != null)
            {
                string confirm = null;

                if(json["confirmKey"] != null)
                {
                    confirm = (string)json["confirmKey"];
                }
                else if(json["confirm"] != null)
                {
                    confirm = CardFactory.Get.parseLocalizedValue((Hashtable)json["confirm"]);
                }

                body.confirm = confirm;
            }
            
            // cancel
            if(json["cancelKey"] != null || json["cancel"] != null)
            {
                string cancel = null;
                
                if(json["cancelKey"] != null)
                {
                    cancel = (string)json["cancelKey"];
                }
                else if(json["cancel"] != null)
                {
                    cancel = CardFactory.Get.parseLocalizedValue((Hashtable)json["cancel"]);
                }
                
                body.cancel = cancel;
            }

            // submit
            if(json["submitKey"] != null || json["submit"] != null)
            {
                string submit = null;
                
                if(json["submitKey"] != null)
                {
                    submit = (string)json["submitKey"];
                }
                else if(json["submit"] != null)
                {
                    submit = CardFactory.Get.parseLocalizedValue((Hashtable)json["submit"]);
                }
                
                body.submit = submit;
            }

            // sfx
            if(json["sfx"] != null)
            {
                body.setSfx((string)json["sfx"]);
            }

            return body;
        }
    }

    public abstract class Message : MessageBody
    {
        public UIEventListener.VoidDelegate onShow;
        public UIEventListener.VoidDelegate onHide;
        public float autoHideDelay;

        protected ContentType _contentType;
        protected Type _type;

        public enum ContentType
        {
            DEFAULT,
            GAME,
            GAME_END,
            PLAYER
        }

        public enum Type
        {
            AUTO,
            MANUAL,
            ACTION
        }

        // need to be override as this class responsible for handling messages event(s)
        public abstract void BindCallback(DialogCallbackCommand callback);


        /// <summary>
        /// Every message starts with autoHideDelay 0, meaning the system default delay.
        /// </summary>
        public Message(Type type, string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs)
        {
            _type = type;

            // default
            autoHideDelay = 0f;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Message"/> class from a message body.
        /// </summary>
        /// <param name="type">type</param>
        /// <param name="body">Body.</param>
        /// <param name="contentType">Content type.</param>
        public Message (Type type, MessageBody body, ContentType contentType)
        {
            _type = type;
            _contentType = contentType;

            id = body.id;
            _content = body.content;
            contentDie = body.contentDie;
            _title = body.title;

            _sfx = body.sfx;

            // The getters already fall back to localized defaults, so the copy holds finished
            // labels and never leaves a button empty.
            _submit = body.submit;
            _confirm = body.confirm;
            _cancel = body.cancel;

            // default
            autoHideDelay = 0f;
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type type
        {
            get { return _type; }
        }

        public ContentType contentType
        {
            get { return _contentType; }
        }
        
        /// <summary>
        /// Determines whether this instance is auto.
        /// </summary>
        /// <value><c>true</c> if this instance is auto; otherwise, <c>false</c>.</value>
        public bool isAuto
        {
            get
            {
                return _type == Type.AUTO;
            }
        }
        
        /// <summary>
        /// Determines whether this instance is manual.
        /// </summary>
        /// <value><c>true</c> if this instance is manual; otherwise, <c>false</c>.</value>
        public bool isManual
        {
            get
            {
                return _type == Type.MANUAL;
            }
        }
        
        /// <summary>
        /// Determines whether this instance is action.
        /// </summary>
        /// <value><c>true</c> if this instance is action; otherwise, <c>false</c>.</value>
        public bool isAction
        {
            get
            {
                return _type == Type.ACTION;
            }
        }
    }

    /// <summary>
    /// Auto game-state banner: content type selects the turn-message view in render, and the key
    /// defaults to empty for a player-change banner that has no title.
    /// </summary>
    public class MessageGameState : Message 
    {
        public MessageGameState(ContentType cType, string subHeaderMsqKey = "", params object[] subHeaderMsqArgs) : base(Type.AUTO, subHeaderMsqKey, subHeaderMsqArgs) 
        {
            _contentType = cType;
        }

        /// <summary>
        /// Binds the callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public override void BindCallback(DialogCallbackCommand callback)
        {
            // Auto messages report completion on hide, so the dialog submit runs once the message
            // closes by timer or by click.
            onHide = callback.OnSubmit;
        }
    }

    public class MessageAuto : Message
    {
        public MessageAuto(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(Type.AUTO, subHeaderMsqKey, subHeaderMsqArgs) { }

        /// <summary>
        /// Binds the callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public override void BindCallback(DialogCallbackCommand callback)
        {
            onHide = callback.OnSubmit;
        }
    }

    public class MessageManual : Message
    {
        public MessageManual(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(Type.MANUAL, subHeaderMsqKey, subHeaderMsqArgs) { }

        /// <summary>
        /// Manual Messages are ok for binding
        /// </summary>
        /// <param name="callback">Callback.</param>
        public override void BindCallback(DialogCallbackCommand callback) { }
    }

    /// <summary>
    /// Manual message that still reports submit on hide, for flows that must go on once the player
    /// closes it.
    /// </summary>
    public class MessageManualAutoCallback : Message
    {

        public MessageManualAutoCallback(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(Type.MANUAL, subHeaderMsqKey, subHeaderMsqArgs) { }
        
        /// <summary>
        /// When manual message will hide, check callback
        /// </summary>
        /// <param name="callback">Callback.</param>
        public override void BindCallback(DialogCallbackCommand callback)
        {
            onHide = callback.OnSubmit;
        }

    }

    /// <summary>
    /// Action messages hand rendering and callbacks to one shared panel from
    /// NotificationActionPanel; the subclass picks which panel.
    /// </summary>
    public abstract class MessageAction : Message
    {
        // keep a reference for NotificationAction subclass for direct access
        protected NotificationAction notificationAction;
        
        public abstract NotificationAction GetNotificationAction();

        public MessageAction(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(Type.ACTION, subHeaderMsqKey, subHeaderMsqArgs) { }

        public virtual void RenderAction()
        {
            GetNotificationAction().Render();
        }

        /// <summary>
        /// Binds the callback.
        /// </summary>
        /// <param name="callback">Callback.</param>
        public override void BindCallback(DialogCallbackCommand callback)
        {
            GetNotificationAction().BindCallback(callback, this);
        }
    }

    public class MessageSubmit : MessageAction
    {
        public MessageSubmit(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) {  }

        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.submitPanel;
        }
    }
    
    public class MessageConfirm : MessageAction
    {
        public MessageConfirm(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) {  }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.confirmationPanel;
        }
    }

    public class MessageSelectLead : MessageAction
    {
        public MessageSelectLead(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) {  }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.leadsPanel;
        }
    }

    public class MessageSelectEnemy : MessageAction
    {
        public MessageSelectEnemy(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) {  }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.enemyPanel;
        }
    }

    public class MessageSelectResult : MessageAction
    {
        private List<GenericDiceSide> result;
        public MessageSelectResult(List<GenericDiceSide> result, string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) 
        {  
            this.result = result;
        }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.resultPanel;
        }

        public override void RenderAction()
        {
            ((NotificationActionResult)GetNotificationAction()).Init(result);
            base.RenderAction();
        }
    }

    public class MessageSelectCharacter : MessageAction
    {
        private List<Character> characters;
        public MessageSelectCharacter(List<Character> characters, string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs)
        {  
            this.characters = characters;
        }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.charactersPanel;
        }

        public override void RenderAction()
        {
            ((NotificationActionCharacters)GetNotificationAction()).Init(characters);
            base.RenderAction();
        }
    }

    /// <summary>
    /// Select investigation panel handler class
    /// </summary>
    public class MessageSelectInvestigation : MessageAction
    {
        public MessageSelectInvestigation(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) {  }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.investigationPanel;
        }
    }

    public class MessageDrawCard : MessageAction
    {
        private string spriteName;
        private string spriteOtherName;

        public MessageDrawCard(string reverseImage, string reverseOtherImage, string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs)
        {  
            spriteName = reverseImage;
            spriteOtherName = reverseOtherImage;
        }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.drawPanel;
        }
        
        public override void RenderAction()
        {
            ((NotificationActionDraw)GetNotificationAction()).Init(spriteName, spriteOtherName);
            base.RenderAction();
        }
    }

    public class MessageSelectDice : MessageAction
    {
        public MessageSelectDice(string subHeaderMsqKey, params object[] subHeaderMsqArgs) : base(subHeaderMsqKey, subHeaderMsqArgs) {  }
        
        public override NotificationAction GetNotificationAction()
        {
            return HUDController.Get.notificationSystem.action.dicePanel;
        }
    }

    private Message currentMessage;
    private List<Message> messages = new List<Message> ();

    public UILabel title;
    public UILabel content;
    public NotificationActionPanel action;
    public UIDie die;
    public UITurnMessage turnMessage;

    public UITweenable panel;
    public SpringPosition view;
    public UIEventListener overlay;
    public UISprite line;

    public float autoHideDelay = 2.0f;

    private Queue<Message> closeMessageQueue = new Queue<Message>();

    // Use this for initialization
    void Start ()
    {
        NGUITools.SetActive (content.gameObject, false);
        NGUITools.SetActive (action.gameObject, false);
        NGUITools.SetActive (die.gameObject, false);
        
        // A click on the overlay closes only auto messages, and cancels the pending timer first so
        // colapse does not run twice for the same message.
        overlay.onClick = (delegate(GameObject go)
        {
            // on auto message close callback and auto hide
            if (currentMessage != null && currentMessage.isAuto) 
            {
                CancelInvoke ("colapse");
                colapse ();
            }
        });
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="NotificationSystem"/> is open.
    /// </summary>
    /// <value><c>true</c> if is open; otherwise, <c>false</c>.</value>
    public bool isOpen ()
    {
        return (currentMessage != null);
    }

    /// <summary>
    /// Publishes the or update.
    /// </summary>
    /// <param name="message">Message.</param>
    public void PublishOrUpdate (Message message)
    {
        // While a message is shown, the new one replaces it in place: it is rendered at once with
        // no animation and the old one is dropped without running its onHide. With nothing shown
        // it goes through the normal queue.
        if (currentMessage != null) 
        {
            currentMessage = message;
            
            render (currentMessage);
            return;
        }
        
        Publish (message);
    }
    
    /// <summary>
    /// Publish the specified message into stack and call Dispatch to show message
    /// </summary>
    /// <param name="message">Message.</param>
    public void Publish (Message message, bool dispatch = true)
    {
        // Null is ignored, so a factory that returns null (such as createMsgPlacePenalty for an
        // unhandled type) can be published without a check.
        if (message == null)
            return;

        messages.Add (message);

        // Passing false lets callers queue several messages and call Dispatch once later.
        if (dispatch == true)
        {
            Dispatch ();
        }
    }

    /// <summary>
    /// Publish(s) the specified messages.
    /// </summary>
    /// <param name="messages">Messages.</param>
    public void Publish (List<Message> messages, bool dispatch = true)
    {
        if (messages == null || messages.Count == 0)
            return;

        this.messages.AddRange (messages);
        
        if (dispatch == true)
        {
            Dispatch ();
        }
    }

    /// <summary>
    /// Render the specified message.
    /// </summary>
    /// <param name="message">Message.</param>
    private void render (Message message)
    {
        // Only DEFAULT content type is shown as a card with title, content and die; GAME, PLAYER
        // and GAME_END go to the turn message instead, and GAME_END matches no case, so it shows
        // blank.
        bool isCard = (message.contentType == Message.ContentType.DEFAULT);

        // set action panels visibility
        NGUITools.SetActive (action.gameObject, message.isAction);

        // if is turn player or game event message
        if (!isCard) 
        {
            // disable die
            NGUITools.SetActive (die.gameObject, false);

            // Labels are cleared so the content visibility test below hides the content for
            // non-card messages.
            title.text = string.Empty;
            content.text = string.Empty;

            switch (message.contentType) 
            {
                // turn start notification
                case Message.ContentType.PLAYER :
                    turnMessage.renderPlayerChange (GameStateController.Get.currentCharacter, message.title);
                    break;
                
                // game state notification
                case Message.ContentType.GAME :
                    turnMessage.renderGameState (message.title);
                    break;
            }
        }
        else 
        {
            die.Render (message.contentDie);

            if (message.isAction) 
            {
                action.Render (message as MessageAction);
            }

            title.text = (message.title);
            content.text = (message.content);
        }

        // show-hide main message
        NGUITools.SetActive(content.gameObject, (content.text.Length > 0));

        NGUITools.SetActive (turnMessage.gameObject, !isCard);
        NGUITools.SetActive (title.gameObject, isCard);

        // set visibility line
        NGUITools.SetActive (line.gameObject, isCard && !message.cards);

        // set position of messages
        if (message.isManual) 
        {
            // Manual messages are moved 100 units along z, which sets them apart in depth from
            // auto and action messages at the origin.
            transform.localPosition = Vector3.forward * 100f;
        } 
        else 
        {
            transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Dispatch this instance.
    /// </summary>
    public void Dispatch ()
    {
        // check if has not readed messages yet
        if (currentMessage == null && messages.Count > 0) 
        {
            currentMessage = messages [0];
            messages.RemoveAt (0);

            // show message on screen
            expand ();

            // if manual message is registrated for auto hide
            if (currentMessage.isAuto) 
            {
                // Only auto messages start a hide timer; manual and action messages stay until
                // ManualColapse or the player acts.
                AutoColapse ();
            }
        }
    }

    /// <summary>
    /// Autos the hide current message.
    /// </summary>
    public void AutoColapse ()
    {
        // A per-message autoHideDelay of 0 or less falls back to the component default of 2
        // seconds; for example createMsgGameStart sets 2.5 seconds and roll results set 3 seconds.
        Invoke ("colapse", (currentMessage.autoHideDelay > 0) ? currentMessage.autoHideDelay : autoHideDelay);
    }

    private void playSfx ()
    {
        if (currentMessage != null && currentMessage.isSfx ()) 
        {
            MasterAudio.PlaySound (currentMessage.sfx);
        }
    }

    /// <summary>
    /// expand this instance and after that render current message.
    /// </summary>
    private void expand ()
    {
        // Pending colapse, colapsePanel and playSfx calls from the previous message are cancelled,
        // so a late timer cannot close or sound over the message now being shown.
        CancelInvoke();

        // close reward panel foreachnow
        panel.colapse();

        // close roll result panel
        if (RollDiceController.Get.isOpen)
        {
            RollDiceController.Get.rollResultPanel.colapse();
        }

        // lock hand controller
        HandController.Get.SetEnabled(false, this);

        // render current message after animation is started
        panel.onStart = delegate(bool isExpand) {
            if (isExpand) {
                panel.onStart = null;
                render (currentMessage);
            }
        };

        // now expand current message and be sure current message is passed
        panel.onFinished = delegate(bool isExpand) {
            if (isExpand) {
                panel.onFinished = null;
                StartCoroutine (view.animation.PlayWithOptions ("ShowMessage", delegate {
                    if (currentMessage != null && currentMessage.onShow != null) {
                        currentMessage.onShow (null);
                    }
                }));

                // play sfx
                Invoke ("playSfx", 0.15f);
            }
        };

        panel.expand ();
    }

    /// <summary>
    /// Colapses the reward panel.
    /// </summary>
    private void colapsePanel ()
    {
        // close main message panel
        panel.colapse ();

        // close roll result panel
        if (RollDiceController.Get.isOpen)
        {
            // The roll result panel hidden in expand is brought back here, but only while a dice
            // roll is open.
            RollDiceController.Get.rollResultPanel.expand();
        }

        // unlock hand controller
        HandController.Get.SetEnabled(true, this);
    }

    /// <summary>
    /// Colapse this instance.
    /// </summary>
    private void colapse ()
    {
        // colapse can run again before the hide animation of the previous call finishes, so each
        // closing message is queued here and dequeued in the animation callback; that way every
        // onHide runs once, on the message that was actually closed, even if currentMessage has
        // already moved on.
        closeMessageQueue.Enqueue(currentMessage);

        StartCoroutine (view.animation.PlayWithOptions ("HideMessage", delegate {
            // currentMessage is cleared only when the hide animation ends, so Dispatch, isOpen and
            // PublishOrUpdate treat the panel as busy until then and a queued message cannot
            // render over one that is still leaving.
            currentMessage = null;

            // The queue is first in, first out, matching the order in which colapse calls started
            // their hide animations.
            Message message = closeMessageQueue.Dequeue();
            // The callback is cleared after it runs, so a message that is published again does not
            // fire its old onHide a second time.
            if (message != null && message.onHide != null) {
                // run callbacks
                message.onHide(null);
                // reset callback queue
                message.onHide = null;
            }

            // if other messages are in queue, dispatch them
            Dispatch ();
        }));

        // close after view is closed
        Invoke ("colapsePanel", 0.5f);
    }

    /// <summary>
    /// Colapse current message.
    /// </summary>
    public void ManualColapse (System.Action onDone = null)
    {
        // Auto messages are ignored here; onDone is then called at once, so callers always get
        // their callback exactly once.
        if (currentMessage != null && !currentMessage.isAuto) 
        {
            CancelInvoke ("colapse");
            // set caallback for closing manual messages
            currentMessage.onHide += delegate(GameObject msgGameObj) {
                if (onDone != null) {
                    onDone ();
                }
            };
            colapse ();
        } else {
            if (onDone != null) {
                onDone ();
            }
        }
    }

    /// <summary>
    /// Reset NotificationSystem.
    /// </summary>
    public void Reset(System.Action onDone = null)
    {
        // The pending queue is cleared before the current message is closed, so Dispatch after the
        // hide finds nothing left to show.
        messages.Clear ();
        ManualColapse (onDone);
    }
}
