/*
 * Removes enemies of a type from regions near a base region. Candidate regions are limited to
 * those holding enemies of that type; if none remain, the original next is returned and nothing
 * else happens. Otherwise the regions are activated for removal and selected by the player, by the
 * AI or all at once, and a RemoveEnemyCallBackCommand tied to the placing-finished event carries
 * the chain on. create parses region, amount, type, direction and the separate and all flags into
 * one command wrapped in a HideCardViewCommand.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

class RegionRemoveEnemyCommand : ModedCommand
{
    int amount;
    string baseRegionName;
    RegionDirection direction;
    Card.Type type;
    bool separateRegions, isAll;
    System.Collections.Hashtable variableAmount;
    List<Region> regionsOfInterest;

    public RegionRemoveEnemyCommand(Card.Type type, string baseRegion = null,
        RegionDirection direction = RegionDirection.THIS, int amount = 1, 
        bool separateRegions = false, bool isAll = false, Command next = null, System.Collections.Hashtable variableAmount = null)
    {
        this.type = type;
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
            // A variable amount, computed from the stored parameters table, overrides the fixed
            // amount on each run.
            this.amount = ResourceSet.getAmount(variableAmount);
        }

        if (this.regionsOfInterest == null)
        {
            // The true argument asks getRegionOfIntrest to keep only regions holding enemies of
            // this type.
            regionsOfInterest = RegionPlaceEnemyCommand.getRegionOfIntrest(baseRegionName, direction, false, true, type);
        }

        if (regionsOfInterest.Count > 0)
        {
            HandController.Get.SetActionMode(true);

            // Because the chain is built last-first, after the callback it clears the placing
            // flag, then turns action mode off, then runs the original next.
            next = new DelegateCommand(delegate () { HandController.Get.SetActionMode(false); }, next);

            next = new DelegateCommand(delegate () { HandController.Get.isPlaceInProgress = false; }, next);

            var callbackCommand = new RemoveEnemyCallBackCommand(regionsOfInterest, next);
            HandController.Get.onPlacingActionFinished += callbackCommand.OnDone;

            next = callbackCommand;

            Region.ActivateRegions(Region.PlaceMode.ENEMY_REMOVE, regionsOfInterest);

            if (isInteractive && regionsOfInterest.Count > 1 && !isAll)
            {
                HUDController.Get.renderPlaceEnemy(Region.PlaceMode.ENEMY_REMOVE);
                HUDController.Get.showPlaceEnemyMapInfo(amount, type, separateRegions, 0, Region.PlaceMode.ENEMY_REMOVE);
            }
            else
            {
                // In passive, non-all play the AI chooses one region; otherwise every candidate
                // region is selected.
                List<Region> selectedRegions = !isInteractive && !isAll ? GameStateController.Get.currentCharacter.getAI().placeEnemyInRegion(regionsOfInterest, 1) : regionsOfInterest;
                List<Region> copy = new List<Region>(selectedRegions);

                foreach (var region in copy)
                {
                    region.Select(true);
                }
            }

            // Selection above already happens during this execute; the command returned sets the
            // placing flag and then leads into the callback.
            next = new DelegateCommand(delegate () { HandController.Get.isPlaceInProgress = true; }, next);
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

        // Type defaults to the generic enemy; a parsed non-enemy type is logged but still used.
        Card.Type type = Card.Type.Enemy;

        if (parameters["type"] != null)
        {
            type = CardFactory.cardTypeParser((string)parameters["type"]);

            if (!Card.isEnemy(type))
            {
                Debug.LogError("invalid monster card type for RegionPlaceEnemyCommand");
            }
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
            // Direction defaults to the base region itself.
            direction = RegionDirection.THIS;
        }

        return new HideCardViewCommand(new RegionRemoveEnemyCommand(type, baseRegionName, (RegionDirection)direction, amount, separateRegions, isAll, success, parameters["variable_amount"] == null ? null : parameters));
    }
}
