/*
 * Moves the bad fate marker off a base region onto one region the player picks from the regions in
 * the given direction that have no fate. Nothing happens unless the base region has fate and at
 * least one region lacks it. The chain raises isPlaceInProgress, runs a single
 * PlaceBadFateCommand, then turns action mode off and clears the flag before next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

class MoveBadFateRegionCommand : Command {
    RegionDirection direction;
    string baseRegionName;
    List<Region> regionsOfInterest;

    public MoveBadFateRegionCommand(string baseRegion = null, RegionDirection direction = RegionDirection.THIS, Command next = null) {
        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.next = next;
    }

    public override Command execute() {

        List<Region> foreign = Region.GetRegionsWithFlag(false);//get region without fate
        Region baseRegion = RegionPlaceEnemyCommand.getBaseRegion(baseRegionName);
        // foreign only checks that some region without fate exists; the actual targets come from
        // getRegionOfIntrest.
        if (foreign.Count > 0 && baseRegion.isFate) {
            next = new DelegateCommand(new Action(() => {
                HandController.Get.isPlaceInProgress = false;
            }), next);
            List<Region> regionsOfInterest = PlaceBadFateRegionCommand.getRegionOfIntrest(baseRegion, direction, false);
            if (regionsOfInterest.Count == 0) {
                Debug.LogWarning("invalid region to place bad fate");
            } else {
                // The base region loses its fate and action mode turns on right away during
                // execute, while the steps that undo them wait in the chain.
                baseRegion.isFate = false;
                HandController.Get.SetActionMode(true);
                next = new DelegateCommand(new Action(() => {
                    HandController.Get.SetActionMode(false);
                }), next);
                next = new PlaceBadFateCommand(regionsOfInterest, 1, 0, next, Region.PlaceMode.FATE);
            }
            next = new DelegateCommand(new Action(() => {
                HandController.Get.isPlaceInProgress = true;
            }), next);
        }
        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail) {
        RegionDirection? direction = null;
        string base_region = null;
        Hashtable parameters = (Hashtable) json["params"];
        if (parameters != null) {

            base_region = (string)parameters["region"];

            if (parameters != null && parameters["direction"] != null)
                direction = EnumUtils.Parse<RegionDirection>((string)parameters["direction"]);

        }
        // Without a direction this defaults to NEIGHBOURS, unlike the constructor default of THIS.
        if (direction == null) {
            direction = RegionDirection.NEIGHBOURS;
        }
        return new HideCardViewCommand(new MoveBadFateRegionCommand(base_region, direction.Value, success));
    }
}
