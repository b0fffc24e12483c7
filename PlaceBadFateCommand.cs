/*
 * Starts placing bad fate, or another place mode, on a set of regions and returns a callback
 * command that resumes the chain when the hand controller reports the placing action finished.
 * When play is interactive and there are several regions, the player picks on the map; otherwise
 * regions are selected at once, chosen by the character's AI in passive mode.
 */
using System.Collections.Generic;
using UnityEngine;

class PlaceBadFateCommand : ModedCommand
{
    int amount;
    int current;
    List<Region> regionsOfInterest;
    Region.PlaceMode mode;

    public PlaceBadFateCommand(List<Region> regionsOfInterest, int amount = 1, int current = 0, Command next = null, Region.PlaceMode mode = Region.PlaceMode.FATE)
    {
        this.regionsOfInterest = regionsOfInterest;
        this.amount = amount;
        this.current = current;
        this.next = next;
        this.mode = mode;
    }

    Command executeInternal(bool isInteractive)
    {
        if (regionsOfInterest.Count > 0)
        {
            var callbackCommand = new PlacingBadFateCallBackCommand(regionsOfInterest, next, mode == Region.PlaceMode.FATE);
            HandController.Get.onPlacingActionFinished += callbackCommand.OnDone;

            // This is the number of regions to activate: passive play uses min(amount, region
            // count), so amount 3 with 2 regions gives 2; interactive play activates 1.
            Region.ActivateRegions(mode, regionsOfInterest, !isInteractive ? Mathf.Min(amount, regionsOfInterest.Count) : 1);
            HUDController.Get.renderPlaceBadFate(mode);

            if (isInteractive && regionsOfInterest.Count > 1)
            {
                HUDController.Get.showPlaceBadFateMapInfo(amount, current, mode);
            }
            else
            {
                List<Region> selectedRegions = !isInteractive ? GameStateController.Get.currentCharacter.getAI().placeBadFateInRegion(regionsOfInterest, amount) : regionsOfInterest;
                // A copy is iterated so that any change to the selected list during Select cannot
                // break the foreach.
                List<Region> copy = new List<Region>(selectedRegions);

                foreach (var region in copy)
                {
                    region.Select(true);
                }
            }

            return callbackCommand;
        }
        else
        {
            Debug.LogError("invalid region to place bad fate");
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
