/*
 * Draws enemy cards of a type and places them in regions around a base region, as a chain of
 * commands built when it runs. getRegionOfIntrest and getBaseRegion turn a region or character
 * name and a direction into candidate regions, and the other region commands reuse them.
 * executeInternal builds one draw-then-place pair per placement step, all sharing one enemy stack,
 * and surrounds them with commands that toggle the hand controller's placing flag and action mode.
 * create parses the parameters and, for the generic enemy type, offers one command per enemy size
 * that still has cards.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

class RegionPlaceEnemyCommand : ModedCommand
{
    int amount;
    string baseRegionName;
    List<Region> regionsOfInterest;
    RegionDirection direction;
    Card.Type type;
    bool isAttack, isShow, separateRegions, isAll, isReveal, isNoEnemy;
    Stack<Enemy> enemies = new Stack<Enemy>();

    object variableAmount = null;

    public RegionPlaceEnemyCommand(Card.Type type, string baseRegion = null,
        RegionDirection direction = RegionDirection.THIS, int amount = 1,
        bool isAttack = false, bool isShow = false, bool isReveal = false, bool separateRegions = false,
        bool isAll = false, bool isNoEnemy = false, Command next = null, System.Object variableAmount = null)
    {
        this.type = type;
        this.baseRegionName = baseRegion;
        this.direction = direction;
        this.amount = amount;
        this.isShow = isShow;
        this.isAttack = isAttack;
        this.separateRegions = separateRegions;
        this.isAll = isAll;
        this.next = next;
        this.isReveal = isReveal;
        this.isNoEnemy = isNoEnemy;
        this.variableAmount = variableAmount;
    }

    /// <summary>
    /// With fixed regions, isAll is set, so executeInternal places one enemy in each of them and
    /// amount becomes the region count.
    /// </summary>
    public RegionPlaceEnemyCommand(Card.Type type, List<Region> regions, Command next)
    {
        this.type = type;
        this.regionsOfInterest = regions;
        this.isAll = true;
        this.next = next;
    }

    public static List<Region> getRegionOfIntrest(Region baseRegion, RegionDirection direction, bool isNoEnemy = false, bool isAreEnemy = false, Card.Type type = Card.Type.Enemy)
    {
        List<Region> regions = new List<Region>();

        // ANY ignores the base region; otherwise direction is tested as bit flags, so a value
        // holding both NEIGHBOURS and THIS yields the neighbours followed by the base region.
        if (direction == RegionDirection.ANY)
        {
            regions = Region.GetAllRegions();
        }
        else
        {
            if ((direction & RegionDirection.NEIGHBOURS) != 0 && baseRegion.neighbor != null && baseRegion.neighbor.Count > 0)
            {
                regions.AddRange(baseRegion.neighbor);
            }
            if ((direction & RegionDirection.THIS) != 0)
            {
                regions.Add(baseRegion);
            }
        }

        // The no-enemy filter is checked first, so when both flags are set only regions without
        // enemies are kept and the type test is skipped.
        if (isNoEnemy)
        {
            return regions.FindAll(delegate (Region obj) { return obj.areEnemies == false; });
        }

        if (isAreEnemy)
        {
            return regions.FindAll(delegate (Region obj) { return obj.areEnemiesOfType(type); });
        }

        return regions;
    }

    public static List<Region> getRegionOfIntrest(string baseRegionName, RegionDirection direction, bool isNoEnemy = false, bool isAreEnemy = false, Card.Type type = Card.Type.Enemy)
    {
        return getRegionOfIntrest(getBaseRegion(baseRegionName), direction, isNoEnemy, isAreEnemy, type);
    }

    public static Region getBaseRegion(string baseRegionName)
    {
        // A null or empty name means the current character's region; otherwise the name is tried
        // as a region name, then as a character name.
        Region region = !string.IsNullOrEmpty(baseRegionName) ? Region.GetRegionByName(baseRegionName) : GameStateController.Get.currentCharacter.location.region;

        if (region == null)
        {
            Character character = GameStateController.Get.GetCharacter(baseRegionName);

            region = character.location.region;
        }

        if (region == null)
        {
            Debug.LogError("invalid base region: " + baseRegionName);
        }

        return region;
    }

    Command createPlaceCommand(int current, Command next = null)
    {
        // The draw is built in front of the place, so it runs first and fills the shared stack
        // that the place then consumes.
        next = new PlaceEnemyCommand(enemies, this.regionsOfInterest, type, amount, separateRegions, current, isAll, next);
        // Without separate regions a single draw takes all amount cards; with them each step draws
        // one.
        next = new DrawEnemyCommand(enemies, type, !separateRegions ? amount : 1, isAttack, isShow, isReveal, next);
        return next;
    }

    Command executeInternal(bool isInteractive)
    {
        // A variable amount overrides the fixed one each time the command runs, computed by
        // ResourceSet.getAmount from the stored parameters table.
        if (variableAmount != null)
        {
            amount = ResourceSet.getAmount(variableAmount);
        }

        // next is wrapped repeatedly, so each command built here runs before those built earlier;
        // clearing the placing flag therefore ends up last, just before the original next.
        next = new DelegateCommand(delegate () { HandController.Get.isPlaceInProgress = false; }, next);

        if (regionsOfInterest == null)
        {
            regionsOfInterest = getRegionOfIntrest(baseRegionName, direction, isNoEnemy, false, Card.Type.Enemy);
        }

        // Passive play never shows drawn cards unless reveal is set, which forces showing in both
        // modes.
        if (!isInteractive)
        {
            this.isShow = false;
        }

        if (isReveal)
        {
            this.isShow = true;
        }

        // All means one enemy per region: with 4 regions, amount becomes 4 and four one-card steps
        // are built.
        if (this.isAll)
        {
            this.separateRegions = true;
            this.amount = regionsOfInterest.Count;
        }

        // For example, amount 3 without separate regions gives count 1, so one draw of 3 and one
        // place; with separate regions it gives three draw-and-place pairs of one card each.
        int count = !separateRegions ? 1 : amount;

        // check if there are regions
        if (regionsOfInterest.Count == 0)
        {
            Debug.LogWarning("invalid region to place enemy");
        }
        else
        {
            HandController.Get.SetActionMode(true);

            next = new DelegateCommand(delegate () { HandController.Get.SetActionMode(false); }, next);

            // Looping from count down to 1 while prepending makes step 1 run first; the step
            // number is passed on as current.
            for (int i = count; i > 0; i--)
            {
                next = createPlaceCommand(i, next);
            }
        }

        next = new DelegateCommand(delegate () { HandController.Get.isPlaceInProgress = true; }, next);

        // With no regions, only the placing-flag commands surround the original next.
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

        Card.Type type = Card.Type.Unknown;

        if (parameters["type"] != null)
        {
            // A type that is not an enemy type is logged and reset to Unknown, which then goes
            // through the non-generic branch below.
            type = CardFactory.cardTypeParser((string)parameters["type"]);

            if (!Card.isEnemy(type))
            {
                Debug.LogError("invalid monster card type for RegionPlaceEnemyCommand: " + type);
                type = Card.Type.Unknown;
            }
        }

        bool isAttack = false;

        if (parameters["attack"] != null)
        {
            isAttack = (bool)parameters["attack"];
        }

        bool isShow = false;

        if (parameters["show"] != null)
        {
            isShow = (bool)parameters["show"];
        }

        bool isReveal = false;

        if (parameters["reveal"] != null)
        {
            isReveal = (bool)parameters["reveal"];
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

        bool isNoEnemy = false;

        if (parameters["noEnemy"] != null)
        {
            isNoEnemy = (bool)parameters["noEnemy"];
        }

        if (direction == null)
        {
            direction = RegionDirection.THIS;
        }

        var next = success;

        // The generic enemy type is split by size: a command is made only for sizes whose deck
        // still has cards, and SelectEnemyCommand receives all three slots, some possibly null.
        if (type == Card.Type.Enemy)
        {
            Command repeatSmall = GameStateController.Get.GetDeck(Card.Type.EnemySmall).GetCount() > 0 ? new RegionPlaceEnemyCommand(Card.Type.EnemySmall, baseRegionName, direction.Value, amount, isAttack, isShow, isReveal, separateRegions, isAll, isNoEnemy, next, parameters["variable_amount"] == null ? null : parameters) : null;
            var repeatMeduim  = GameStateController.Get.GetDeck(Card.Type.EnemyMedium).GetCount() > 0 ? new RegionPlaceEnemyCommand(Card.Type.EnemyMedium, baseRegionName, direction.Value, amount, isAttack, isShow, isReveal, separateRegions, isAll, isNoEnemy, next, parameters["variable_amount"] == null ? null : parameters) : null;
            var repeatBig     = GameStateController.Get.GetDeck(Card.Type.EnemyBig).GetCount() > 0 ? new RegionPlaceEnemyCommand(Card.Type.EnemyBig, baseRegionName, direction.Value, amount, isAttack, isShow, isReveal, separateRegions, isAll, isNoEnemy, next, parameters["variable_amount"] == null ? null : parameters) : null;

            // If every size deck is empty, success fills the first slot so the chain can still go
            // on.
            if (repeatSmall == null && repeatMeduim == null && repeatBig == null)
            {
                repeatSmall = next;
            }

            next = new SelectEnemyCommand(repeatSmall, repeatMeduim, repeatBig);
        }
        else
        {
            next = new RegionPlaceEnemyCommand(type, baseRegionName, direction.Value, amount, isAttack, isShow, isReveal, separateRegions, isAll, isNoEnemy, next, parameters["variable_amount"] == null ? null : parameters);
        }
        
        return new HideCardViewCommand(next);
    }
}
