/*
 * Places enemies already waiting on a shared stack into the given regions, returning a callback
 * that continues the chain once the hand controller's placing action finishes. Interactive play
 * with several regions and without the all flag shows map info so the player chooses; otherwise
 * regions are selected directly. With an empty enemy stack nothing happens and the original next
 * is returned; only an empty region list is logged.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

class PlaceEnemyCommand : ModedCommand
{
    int amount;
    bool separateRegions;
    int current;
    bool isAll;
    Stack<Enemy> enemies;
    Card.Type type;
    List<Region> regionsOfInterest;

    public PlaceEnemyCommand(Stack<Enemy> enemies, List<Region> regionsOfInterest, Card.Type type, int amount = 1,
        bool separateRegions = false, int current = 0, bool isAll = false, Command next = null)
    {
        this.type = type;
        this.enemies = enemies;
        this.regionsOfInterest = regionsOfInterest;
        this.amount = amount;
        this.separateRegions = separateRegions;
        this.current = current;
        this.next = next;
        this.isAll = isAll;
    }

    Command executeInternal(bool isInteractive)
    {
        if (enemies.Count > 0 && regionsOfInterest.Count > 0)
        {
            var callback = new PlacingEnemyCallBackCommand(enemies, regionsOfInterest, next);
            HandController.Get.onPlacingActionFinished += callback.OnDone;

            Region.ActivateRegions(Region.PlaceMode.ENEMY, regionsOfInterest);

            if (isInteractive && regionsOfInterest.Count > 1 && !isAll)
            {
                HUDController.Get.renderPlaceEnemy(Region.PlaceMode.ENEMY);
                HUDController.Get.showPlaceEnemyMapInfo(amount, type, separateRegions, current, Region.PlaceMode.ENEMY);
            }
            else
            {
                // The AI picks a single region in passive, non-all mode; with the all flag, or
                // interactively with one region, every listed region is selected.
                List<Region> selectedRegions = !isInteractive && !isAll ? GameStateController.Get.currentCharacter.getAI().placeEnemyInRegion(regionsOfInterest, 1) : regionsOfInterest;
                List<Region> copy = new List<Region>(selectedRegions);

                foreach (var region in copy)
                {
                    region.Select(true);
                }
            }

            // Returning the callback rather than next holds the chain until the placing event
            // fires.
            return callback;
         }
        else
        {
            if (regionsOfInterest.Count == 0)
            {
                Debug.LogError("invalid region to place enemy");
            }
        }

        return next;
    }

    public override Command executeInteractive()
    {
        return executeInternal(true);
    }

    public override Command executePassive()
    {
        return executeInternal(false);
    }
}
