/*
 * Puts bad fate markers on regions around a base region. getRegionOfIntrest collects candidate
 * regions by direction flags and fate state, and the move and remove commands use it too. execute
 * places the markers automatically when the amount covers every candidate, and otherwise chains
 * one player choice per marker. Any amount left over goes to action slots or to other free
 * regions. create parses the card params lazily inside a CommandDelegateCommand.
 */
using System.Collections;
using System.Collections.Generic;
using System;

class PlaceBadFateRegionCommand : Command {
    int amount;
    string baseRegionName;
    RegionDirection direction;
    Hashtable variableAmount;
    bool isAll;
    bool ifPossible;
    bool ifPossiblePlaceAuto;
    List<Region> regionsOfInterest;

    public PlaceBadFateRegionCommand(string baseRegion = null, RegionDirection direction = RegionDirection.THIS, int amount = 1, bool isAll = false,
        bool ifPossible = false, bool ifPossiblePlaceAuto = false, Command next =null, Hashtable variableAmount = null) {

        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.amount = amount;
        this.isAll = isAll;
        this.ifPossible = ifPossible;
        this.ifPossiblePlaceAuto = ifPossiblePlaceAuto;
        this.next = next;
        this.variableAmount = variableAmount;
    }

    /// <summary>
    /// current is the 1-based index of this choice out of amount.
    /// </summary>
    Command createPlaceCommand(int current, Command next = null) {
        return new PlaceBadFateCommand(regionsOfInterest, amount, current, next, Region.PlaceMode.FATE);
    }   

    /// <summary>
    /// value selects the fate state to match: false for regions free of fate, true for regions
    /// holding it. ANY returns every such region, while NEIGHBOURS and THIS add the matching
    /// neighbours and the base region itself.
    /// </summary>
    public static List<Region> getRegionOfIntrest(Region baseRegion, RegionDirection direction, bool value =false) {
        if (direction == RegionDirection.ANY) {
            return Region.GetRegionsWithFlag(value);
        }
        List<Region> regionsOfInterest = new List<Region>();
        if ((direction & RegionDirection.NEIGHBOURS) != 0 && baseRegion.neighbor != null && baseRegion.neighbor.Count>0 ) {
            regionsOfInterest.AddRange(baseRegion.neighbor.FindAll(r => r.isFate==value));
        }

        if ((direction & RegionDirection.THIS) != 0 && baseRegion.isFate == value) {
            regionsOfInterest.Add(baseRegion);
        }

        return regionsOfInterest;
    }

    public static List<Region> getRegionOfIntrest(string baseRegionName, RegionDirection direction, bool value = false) {
        return getRegionOfIntrest(RegionPlaceEnemyCommand.getBaseRegion(baseRegionName), direction, value);
    }

    public override Command execute() {

        if (variableAmount != null) {
            amount = ResourceSet.getAmount(variableAmount);
        }

        regionsOfInterest = getRegionOfIntrest(baseRegionName, direction, false);

        // isAll sets the amount to the number of free candidate regions.
        if (isAll) {
            amount = regionsOfInterest.Count;
        }

        next = new DelegateCommand(new Action(() => {
            HandController.Get.isPlaceInProgress = false;
        }), next);

        // When amount is at least the candidate count, c equals that count and every candidate is
        // filled without asking.
        int c = UnityEngine.Mathf.Min(amount, regionsOfInterest.Count);
        if (regionsOfInterest.Count == c) {
            // An amount of 5 on 2 candidates leaves a rest of 3, which goes to the action slots
            // unless either if-possible flag is set.
            int rest = amount - c;
            if (rest > 0 && ifPossible == false && ifPossiblePlaceAuto == false) {
                next = new PlaceBadFateOnActionCommand(rest, next);
            }
            if (regionsOfInterest.Count>0)
                Region.AutoPlaceBadFate(regionsOfInterest, true);
            if (rest > 0 && ifPossiblePlaceAuto) {
                List<Region> regions = getRegionOfIntrest(baseRegionName, RegionDirection.ANY,false);
                if (regions.Count>0)
                {
                    // Trims the list to rest regions: with 5 regions and rest 2, RemoveRange(1, 3)
                    // keeps the first and the last.
                    if (regions.Count > rest)
                        regions.RemoveRange(rest - 1, regions.Count - rest);
                    Region.AutoPlaceBadFate(regions, true);
                    regionsOfInterest.AddRange(regions);
                }
            }
        } else {
            // With fewer markers than candidates the player picks. The loop wraps from c down, so
            // the command with current 1 runs first.
            HandController.Get.SetActionMode(true);

            next = new DelegateCommand(new Action(() => {
                HandController.Get.SetActionMode(false);
            }), next);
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
        bool if_possible = false;
        bool if_possible_place_auto = false;
        int amount = 1;
        bool amountClampToBadFateOnAction = false;

        RegionDirection? direction = null;
        bool isReadVariableMode = false;
        // Parsing happens when the delegate is invoked with the success command, so the clamp
        // reads the current character's bad fate count at that moment. variable_amount wins over
        // amount, and an amount of 0 becomes 1.
        return new CommandDelegateCommand( (Command command) => {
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
                if (parameters["if_possible"]!= null)
                    if_possible = (bool)parameters["if_possible"];
                if (parameters["if_possible_place_auto"] != null)
                    if_possible_place_auto = (bool)parameters["if_possible_place_auto"];
                if (parameters["clamp_to_bad_fate_on_action"] != null)
                    amountClampToBadFateOnAction= (bool)parameters["clamp_to_bad_fate_on_action"];

                if (amountClampToBadFateOnAction) {
                    amount = Math.Min(amount, GameStateController.Get.currentCharacter.characterActions.getBadFateNumber());
                }
            }
            if (direction == null) {
                // Without a direction only the base region itself is a candidate.
                direction = RegionDirection.THIS;
            }
            return new HideCardViewCommand(new PlaceBadFateRegionCommand(base_region, direction.Value, amount, all, if_possible, if_possible_place_auto, command, (isReadVariableMode) ? parameters : null));
        }, success);
    }
}
