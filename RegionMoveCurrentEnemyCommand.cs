/*
 * Moves the card currently being played, an enemy, into a region near a base region. execute takes
 * that card from the played-task stack, pushes it onto its own stack and hands it to a
 * PlaceEnemyCommand over the candidate regions, bracketed by commands that set and clear the hand
 * controller's placing flag and action mode. create reads region and direction from the
 * parameters, with direction defaulting to neighbours.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

class RegionMoveCurrentEnemyCommand : Command
{
    string baseRegionName;
    RegionDirection direction;
    List<Region> regionsOfInterest;
    Stack<Enemy> enemies = new Stack<Enemy>();

    public RegionMoveCurrentEnemyCommand(string baseRegion = null,
        RegionDirection direction = RegionDirection.THIS, Command next = null)
    {
        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.next = next;
    }

    public RegionMoveCurrentEnemyCommand(Enemy enemy, string baseRegion = null,
        RegionDirection direction = RegionDirection.THIS, Command next = null)
    {
        // This form first pushes the given enemy onto the played-task stack so that execute finds
        // it as the current card, and it ends the chain with a TerminateCommand.
        GameStateController.Get.currentlyPlayedTask.Push(enemy);
        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.next = new TerminateCommand(next);
    }

    public override Command execute()
    {
        Card enemy = GameStateController.Get.currentlyPlayedTask.CurrentCard();

        enemies.Push(enemy as Enemy);

        regionsOfInterest = RegionPlaceEnemyCommand.getRegionOfIntrest(baseRegionName, direction);

        // check if there are regions
        if (regionsOfInterest.Count == 0)
        {
            Debug.LogError("invalid region to place enemy");
        }
        else
        {
            HandController.Get.SetActionMode(true);

            next = new DelegateCommand(delegate () { HandController.Get.isPlaceInProgress = false; HandController.Get.SetActionMode(false); }, next);

            // The commands are built last-first, so they run as: set the flag, place the enemies
            // (amount is the stack size), then clear the flag and action mode before the original
            // next.
            next = new PlaceEnemyCommand(enemies, regionsOfInterest, enemy.type, enemies.Count, false, 0, false, next);

            next = new DelegateCommand(delegate () { HandController.Get.isPlaceInProgress = true; }, next);
        }

        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail)
    {
        Hashtable parameters = (Hashtable)json["params"];

        string baseRegionName = (string)parameters["region"];

        RegionDirection? direction = null;

        if (parameters != null && parameters["direction"] != null)
        {
            direction = EnumUtils.Parse<RegionDirection>((string)parameters["direction"]);
        }

        if (direction == null)
        {
            direction = RegionDirection.NEIGHBOURS;
        }

        return new HideCardViewCommand(new RegionMoveCurrentEnemyCommand(baseRegionName, (RegionDirection)direction, success));
    }
}
