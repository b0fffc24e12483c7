/*
 * Keeps the turn order of playing characters and advances it. Init builds the list from an ordered
 * list of types, Next moves to the following player and fires a switch or game-over event, and
 * every change rewrites each character's orderIndex relative to the current player. Disconnected
 * players are only flagged by Remove and leave the list when validateRemove runs on their turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerTurnSwitcher : MonoBehaviour {

    private Dictionary<Character.Type, Character> characterByTypeDictionary = new Dictionary<Character.Type, Character>();
    private List<Character> playingCharacters = new List<Character>();
    private int currentCharacterIndex;

    public delegate void VoidCharacterDelegate(Character character, bool isNewTurn);
    public delegate void VoidDelegate();

    public event VoidCharacterDelegate onCharacterSwitch;
    public event VoidDelegate onGameOver;
    public List<Character> characters;

    private void Awake() {
        updateCharacterOrderIndex();
        registerCharacters();
    }

    public void Init(List<Character.Type> orderedPlaingCharacters, bool isLoad = false) {
        currentCharacterIndex = 0;
        playingCharacters.Clear();

        foreach (var character in characters) {
            // A fresh game resets every character; on load their saved state, including
            // orderIndex, is kept.
            if (!isLoad) {
                character.Reset();
            }
            NGUITools.SetActive(character.gameObject, false);
        }

        foreach (var playChar in orderedPlaingCharacters) {
            var character = GetCharacterByType(playChar);
            if ((character.playerMode & Character.PlayerMode.Disabled) != 0) {
                continue;
            }
            NGUITools.SetActive(character.gameObject, true);
            playingCharacters.Add(character);
            // On load the current index is rebuilt by counting leading characters with a positive
            // saved orderIndex: saved 2, 0, 1 gives index 1.
            if (isLoad && character.orderIndex > 0) {
                currentCharacterIndex++;
            } else {
                isLoad = false;
            }
        }

        updateCharacterOrderIndex();
    }

    public void Remove(Character character) {
        if (character != null) {
            character.disconnected = true;
        }
    }

    public void validateRemove() {
        var character = CurrentCharacter;
        if (character.disconnected) {
            character.playerMode = Character.PlayerMode.Disabled;
            character.orderIndex = -1;
            // Stepping back one keeps Next landing on the player who followed the removed one.
            currentCharacterIndex--;
            playingCharacters.Remove(character);
            character.Reset();
            NGUITools.SetActive(character.gameObject, false);
        }
    }

    public void Next() {
        validateRemove();
        var nextIndex = (currentCharacterIndex + 1) % playingCharacters.Count;
        // The round wraps when the next index is not greater, e.g. 3 players at index 2 go to 0.
        bool isNewRoundFlow = currentCharacterIndex >= nextIndex;
        bool isGameOver = isNewRoundFlow && GameStateController.Get.gameOver;
        // At a round boundary with the game over, the index stays put and only onGameOver fires.
        if (isGameOver) {
            if (onGameOver != null) {
                onGameOver();
            }
        } else {
            currentCharacterIndex = nextIndex;
            updateCharacterOrderIndex();
            if (onCharacterSwitch != null) {
                onCharacterSwitch(CurrentCharacter, isNewRoundFlow);
            }
        }
    }

    public Character CurrentCharacter {
        get {
            return playingCharacters[currentCharacterIndex];
        }
    }

    private void updateCharacterOrderIndex() {
        var order = 0;
        foreach (var playChar in playingCharacters) {
            // orderIndex is the distance after the current player modulo the count: 4 players at
            // index 2 give 2, 3, 0, 1.
            playChar.orderIndex = order - currentCharacterIndex;
            if (playChar.orderIndex < 0) {
                playChar.orderIndex += playingCharacters.Count;
            }
            order++;
        }
    }

    private void registerCharacters() {
        foreach (var character in characters) {
            // Dictionary.Add throws if two characters share a type.
            characterByTypeDictionary.Add(character.characterType, character);
        }
    }

    public Character GetCharacterByType(Character.Type characterType) {
        Character result = null;
        if (!characterByTypeDictionary.TryGetValue(characterType, out result)) {
            Debug.LogWarning("GetCharacterByType unsuported CharacterType: " + characterType);
        }
        return result;
    }

    public Character GetCharacterByRemoteName(string remoteName) {
        return characters.Find(obj => obj.remoteName == remoteName);
    }

    public List<Character> GetOtherPlayingCharacters(Character character) {
        // A null character returns all playing characters; matching is by type.
        return playingCharacters.FindAll(obj => character == null || obj.characterType != character.characterType);
    }

    public List<Character> GetAllPlayingCharacters() {
        // Returns the internal list itself, so changes by callers alter the turn order.
        return playingCharacters;
    }
}
