/*
 * Removes bad fate markers from regions around a base region. It mirrors PlaceBadFateRegionCommand
 * but matches regions that hold fate and uses the FATE_REMOVE place mode. When the amount covers
 * every candidate, all of them are cleared automatically; otherwise the player removes markers one
 * by one. create reads the same params except the if-possible options.
 */
using System.Collections;
using System.Collections.Generic;
using System;

class RemoveBadFateRegionCommand : Command {
    int amount;
    string baseRegionName;
    RegionDirection direction;
    Hashtable variableAmount;
    bool isAll;
    List<Region> regionsOfInterest;

    public RemoveBadFateRegionCommand(string baseRegion = null, RegionDirection direction = RegionDirection.THIS, int amount = 1, bool isAll = false,
        Command next =null, Hashtable variableAmount = null) {

        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.amount = amount;
        this.isAll = isAll;
        this.next = next;
        this.variableAmount = variableAmount;
    }

    /// <summary>
    /// current is the 1-based step out of amount.
    /// </summary>
    Command createPlaceCommand(int current, Command next = null) {
        return new PlaceBadFateCommand(regionsOfInterest, amount, current, next, Region.PlaceMode.FATE_REMOVE);
    }
    
    public override Command execute() {

        if (variableAmount != null) {
            amount = ResourceSet.getAmount(variableAmount);
        }

        next = new DelegateCommand(new Action(() => {
            HandController.Get.isPlaceInProgress = false;
        }), next);

        // true selects the regions that currently hold fate.
        regionsOfInterest = PlaceBadFateRegionCommand.getRegionOfIntrest(baseRegionName, direction, true);

        if (isAll) {
            amount = regionsOfInterest.Count;
        }

        // With amount 1 and 3 regions holding fate, c is 1 and the player removes one marker. An
        // amount of 3 or more clears all three at once, and any amount above the count is dropped.
        int c = UnityEngine.Mathf.Min(amount, regionsOfInterest.Count);
        if (regionsOfInterest.Count == c) {
            Region.AutoPlaceBadFate(regionsOfInterest, false);
        } else {
            HandController.Get.SetActionMode(true);

            next = new DelegateCommand(new Action(() => {
                HandController.Get.SetActionMode(false);
            }), next);
            // Built from c down, so the step with current 1 runs first, between action mode
            // turning on and off.
            for (int i = c; i > 0; i--) {
                next = createPlaceCommand(i, next);
            }
        }
        next = new DelegateCommand(new Action(() => {
            HandController.Get.isPlaceInProgress = true;
        }), next);

        return next;
    }

    public static Command create(Hashtable json, Command success, Command fail) {
        Hashtable parameters = (Hashtable)json["params"];
        string base_region = null;
        bool all = false;
        int amount = 1;
        bool amountClampToBadFateOnAction = false;

        RegionDirection? direction = null;
        bool isReadVariableMode = false;
        // As in the place command, params are read when the delegate is invoked: variable_amount
        // wins over amount, 0 becomes 1, and the clamp caps the amount at the current character's
        // bad fate count.
        return new CommandDelegateCommand((Command command) => {
            if (parameters != null) {

                base_region = (string)parameters["region"];
                if (parameters["variable_amount"] != null) {
                    isReadVariableMode = true;
                } else if (parameters["amount"] != null)
                    amount = (int)parameters["amount"];
                if (amount == 0) amount = 1;
                if (parameters != null && parameters["direction"] != null)
                    direction = EnumUtils.Parse<RegionDirection>((string)parameters["direction"]);

                if (parameters["all"] != null)
                    all = (bool)parameters["all"];
                if (parameters["clamp_to_bad_fate_on_action"] != null)
                    amountClampToBadFateOnAction = (bool)parameters["clamp_to_bad_fate_on_action"];

                if (amountClampToBadFateOnAction) {
                    amount = Math.Min(amount, GameStateController.Get.currentCharacter.characterActions.getBadFateNumber());
                }
            }
            if (direction == null) {
                direction = RegionDirection.THIS;
            }
            return new HideCardViewCommand(new RemoveBadFateRegionCommand(base_region, direction.Value, amount, all, command, (isReadVariableMode) ? parameters : null));
        }, success);
    }
}
