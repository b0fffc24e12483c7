/*
 * Sends a card task to one or more characters, choosing the route by where each character is
 * played. Remote characters get a broadcast message, the character whose turn it is runs the task
 * at once, and any other local character gets an event queued for later. execute picks the targets
 * from the mode flags and the filter, then folds them into one command chain that ends in the
 * stored next command. create reads these settings from a card's JSON params.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

class DispatchCommand : Command {
    CharacterMode characterMode;
    GameStateController.CharacterFilter characterFilter;
    object task;
    object description;
    string characterName;

    public DispatchCommand(
        CharacterMode characterMode,
        GameStateController.CharacterFilter characterFilter,
        object task, object description, 
        Command next = null, string characterName=null) {
        
        this.next = next;
        this.characterMode = characterMode;
        this.characterFilter = characterFilter;
        this.task = task;
        this.description = description;
        this.characterName = characterName;
    }

    Command Dispatch(Character ch, Command next = null) {
        // The event id is built from the card being played, so a card with id "X" gives "X_EVENT".
        // The sender is the type of the character whose turn it is.
        string id = string.Format("{0}_EVENT", GameStateController.Get.currentlyPlayedTask.CurrentCard().id);
        string sender = GameStateController.Get.currentCharacter.characterType.ToString();

        if (ch.isRemoteMode()) {
            next = new DelegateCommand(() => {
                RemoteController.Get.BroadcastMessage(new DispatchRemoteMessage(ch, sender, id, task, description));
            }, next);
        } else if (GameStateController.Get.currentCharacter == ch) {
            // The task is parsed straight into the chain, so it runs as part of this turn.
            next = CardFactory.Get.parseCommand(task, next);
        } else { 
            next = new DelegateCommand(() => {
                // The event is added to the queue only when the chain reaches this delegate, not
                // while Dispatch is building the chain.
                ch.enqueuedCommands.Add(new EventCommand(sender, id, task, description, null));
            }, next);
        }
        return next;
    }

    /// <summary>
    /// Each character's command wraps the chain built so far, so the last character in the list
    /// ends up at the front of the chain.
    /// </summary>
    Command Dispatch(List<Character> characters, Command next = null) {
        foreach (Character ch in characters) {
            next = Dispatch(ch, next);
        }
        return next;
    }

    public override Command execute() {

        if (characterMode == CharacterMode.NAME) {
            return Dispatch(GameStateController.Get.GetCharacter(characterName), next);
        }

        List<Character> all;
        // The mode is a flag set: OTHERS picks the characters other than the current one, and
        // otherwise all characters pass through the filter.
        if ((characterMode & CharacterMode.OTHERS) == CharacterMode.OTHERS) {
            all = new List<Character>(GameStateController.Get.GetOtherCharacters((characterFilter), null));
        }else {
            all = new List<Character>(GameStateController.Get.GetAllCharacters((characterFilter), null));
        }

        // Keeps every character tied for the highest victory points. With 5, 5 and 3, the two on 5
        // stay and the one on 3 is removed from all. Lists of zero or one character are left
        // unchanged.
        if ((characterMode & CharacterMode._MOST_VP) == CharacterMode._MOST_VP) {
            List<Character> tail = all.OrderByDescending(obj => obj.victoryPoints).ToList();

            if (tail.Count > 1) {
                int max = tail[0].victoryPoints;
                for (int i = 1; i < tail.Count; i++) {
                    Character ch = tail[i];
                    if (ch.victoryPoints < max) { 
                        all.Remove(ch);
                    }
                }
            }
        } else if ((characterMode & CharacterMode._SELECT) == CharacterMode._SELECT) {
            // Builds one branch per character for at most the first three. The branch named third
            // holds all[0] and is passed in the first slot. With no characters the first slot is
            // just next and the others are null.
            int count = all.Count;
            Command third = (count > 0) ? Dispatch(all[0], next): next;
            Command secound = (count > 1) ? Dispatch(all[1], next) : null;
            Command first = (count > 2) ? Dispatch(all[2], next): null;
            return new SelectCharacterCommand(all, third, secound, first);
        }

        return Dispatch(all, next);
    }

    public static Command create(Hashtable json, Command success, Command fail) {

        Hashtable parameters = (Hashtable)json["params"];
        CharacterMode characterMode = CharacterMode.ALL;
        GameStateController.CharacterFilter characterFilter = GameStateController.CharacterFilter.ALL;

        // Missing keys keep the ALL defaults, and task, description and character stay null unless
        // they are given.
        if (parameters["characterMode"] != null) {
            characterMode = EnumUtils.Parse<CharacterMode>((string)parameters["characterMode"]).Value;
        }
        if (parameters["characterFilter"] != null) {
            characterFilter = EnumUtils.Parse<GameStateController.CharacterFilter>(
                (string)parameters["characterFilter"]).Value;
        }

        object task = null;
        if (parameters["task"] != null) {
            task = parameters["task"];
        }

        object description = null;
        if (parameters["description"] != null) {
            description = parameters["description"];
        }

        string character = null;
        if (parameters["character"] != null) {
            character = (string)parameters["character"];
        }

        return new DispatchCommand(characterMode, characterFilter, task, description, success, character);
    }
}
