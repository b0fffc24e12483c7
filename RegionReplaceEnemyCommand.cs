/*
 * Swaps enemies of one type in regions near a base region for enemies of another type. Candidate
 * regions are those holding enemies of the remove type. The replacing itself is left to a
 * ReplaceEnemyCallBackCommand, given both types, which resumes the chain once the hand
 * controller's placing action finishes. Selection works as in the other region commands: map
 * choice for interactive play with several regions, the AI for passive play, or every region with
 * the all flag.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

class RegionReplaceEnemyCommand : ModedCommand
{
    int amount;
    string baseRegionName;
    RegionDirection direction;
    Card.Type removeType, placeType;
    bool separateRegions, isAll;
    System.Collections.Hashtable variableAmount;
    List<Region> regionsOfInterest;

    public RegionReplaceEnemyCommand(Card.Type removeType, Card.Type placeType, string baseRegion = null,
        RegionDirection direction = RegionDirection.THIS, int amount = 1,
        bool separateRegions = false, bool isAll = false, Command next = null, System.Collections.Hashtable variableAmount = null)
    {
        this.removeType = removeType;
        this.placeType = placeType;
        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.amount = amount;
        this.separateRegions = separateRegions;
        this.isAll = isAll;
        this.next = next;
        this.variableAmount = variableAmount;
    }

    Command executeInternal(bool isInteractive)
    {
        if (variableAmount != null)
        {
            this.amount = ResourceSet.getAmount(variableAmount);
        }

        if (this.regionsOfInterest == null)
        {
            regionsOfInterest = RegionPlaceEnemyCommand.getRegionOfIntrest(baseRegionName, direction, false, true, removeType);
        }

        // All means every candidate region: amount becomes the region count and the regions count
        // as separate.
        if (this.isAll)
        {
            this.separateRegions = true;
            this.amount = regionsOfInterest.Count;
        }

        if (regionsOfInterest.Count > 0)
        {
            HandController.Get.SetActionMode(true);

            // Only action mode is switched off after the callback; this command never touches the
            // placing flag.
            next = new DelegateCommand(delegate () { HandController.Get.SetActionMode(false); }, next);

            var callbackCommand = new ReplaceEnemyCallBackCommand(regionsOfInterest, next, removeType, placeType);
            HandController.Get.onPlacingActionFinished += callbackCommand.OnDone;

            // Passive or all mode activates min(amount, regions): amount 2 over 5 regions
            // activates 2, and all over 5 regions activates 5; interactive mode activates 1 at a
            // time.
            Region.ActivateRegions(Region.PlaceMode.ENEMY_REMOVE, regionsOfInterest, !isInteractive || isAll ? Mathf.Min(amount, regionsOfInterest.Count) : 1);

            if (isInteractive && regionsOfInterest.Count > 1 && !isAll)
            {
                HUDController.Get.renderPlaceEnemy(Region.PlaceMode.ENEMY_REMOVE);
                HUDController.Get.showPlaceEnemyMapInfo(amount, removeType, separateRegions, 0, Region.PlaceMode.ENEMY_REMOVE);
            }
            else
            {
                // The AI is asked for as many regions as were activated, min(amount, region
                // count).
                List<Region> selectedRegions = !isInteractive && !isAll ? GameStateController.Get.currentCharacter.getAI().placeEnemyInRegion(regionsOfInterest, Mathf.Min(amount, regionsOfInterest.Count)) : regionsOfInterest;
                List<Region> copy = new List<Region>(selectedRegions);

                foreach (var region in copy)
                {
                    region.Select(true);
                }
            }

            // Returning the callback holds the chain until the placing event fires; with no
            // candidate regions the original next is returned untouched.
            return callbackCommand;
         }

        return this.next;
    }

    public override Command executeInteractive()
    {
        return executeInternal(true);
    }

    public override Command executePassive()
    {
        return executeInternal(false);
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        Hashtable parameters = (Hashtable)json["params"];

        string baseRegionName = (string)parameters["region"];
        int amount = 1;

        if (parameters["amount"] != null)
        {
            amount = (int)parameters["amount"];
        }

        Card.Type removeType = Card.Type.Unknown;
        // Unlike the optional keys, removeType and replaceType are parsed without a presence
        // check; a non-enemy type is logged but kept.
        removeType = CardFactory.cardTypeParser((string)parameters["removeType"]);
        if (!Card.isEnemy(removeType))
        {
            Debug.LogError("invalid monster card type for RegionPlaceEnemyCommand");
        }

        Card.Type replaceType = Card.Type.Unknown;

        replaceType = CardFactory.cardTypeParser((string)parameters["replaceType"]);

        if (!Card.isEnemy(replaceType))
        {
            Debug.LogError("invalid monster card type for RegionPlaceEnemyCommand");
        }

        bool separateRegions = false;

        if (parameters["separateRegions"] != null)
        {
            separateRegions = (bool)parameters["separateRegions"];
        }

        RegionDirection? direction = null;

        if (parameters != null && parameters["direction"] != null)
        {
            direction = EnumUtils.Parse<RegionDirection>((string)parameters["direction"]);
        }

        bool isAll = false;

        if (parameters["all"] != null)
        {
            isAll = (bool)parameters["all"];
        }

        if (direction == null)
        {
            direction = RegionDirection.THIS;
        }

        // When variable_amount is present, the whole parameters table is passed along as the
        // source of the amount at run time.
        return new HideCardViewCommand(new RegionReplaceEnemyCommand(removeType, replaceType, baseRegionName, (RegionDirection)direction, amount, separateRegions, isAll, success, parameters["variable_amount"] == null ? null : parameters));
    }
}
