/*
 * Models dice faces and matches a required set of faces against a rolled set. Each side is a
 * GenericDiceSide subclass: basic sides have level 0 and no components, while double sides hold
 * two components at level 1 or 2 and can satisfy a requirement through any of their parts.
 * DiceSidesSet.matchDiceSides sorts both sets by level, claims one rolled side per required side
 * by setting marked flags, and reports counts of matched, missing and extra sides through static
 * fields. Marks stay on the rolled sides after matching until ResetMark clears them.
 */
using AsymFight;
using System;
using System.Collections.Generic;
using UnityEngine;

[SerializeAll]
public abstract class GenericDiceSide
{
    /// <summary>
    /// 0 for basic sides, 1 for DoubleSword and DoubleShield, and 2 for sides whose components
    /// include a double side; sort and getElementar read it.
    /// </summary>
    public int level = 0;
    public bool marked = false; //can't be compared to another marked
    public Character.Type characterType;
    /// <summary>
    /// Component sides of a compound side, empty for basic ones. Components are built with the
    /// character type but keep diceType NONE.
    /// </summary>
    protected List<GenericDiceSide> elementar = new List<GenericDiceSide>();
    public DiceController.Mode diceType = DiceController.Mode.NONE;

    //IMPERANT to match marked if it's match, so it's not used twice
    public bool matchWithAndMark(GenericDiceSide second, bool elementar = true)
    {
        // Matching is by exact runtime type only; characterType, diceType and level are ignored. A
        // hit marks the rolled side and all its components, so later conditions skip them.
        if (GetType() == second.GetType() && !second.marked) {
            second.mark(true);
            return true;
        }
        // Otherwise the search descends into the rolled side's components, and the recursive calls
        // use the default, so deeper levels are searched too. Example: Sword against
        // DoubleShieldSword misses both types, finds no sword in the DoubleShield component's
        // shields, and claims the Sword component, marking only that component. The condition's
        // own components are never examined, so a DoubleShield condition cannot be met by two
        // separate Shield sides.
        if (elementar) {
            foreach(GenericDiceSide el in second.elementar) {
                if (this.matchWithAndMark(el)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sets or clears the flag on this side and, recursively, on every component.
    /// </summary>
    public void mark(bool value = true)
    {
        marked = value;
        foreach (GenericDiceSide el in elementar) {
            el.mark(value);
        }
    }

    /// <summary>
    /// Same type test and descent as matchWithAndMark, but it ignores the marked flags and leaves
    /// them unchanged.
    /// </summary>
    public bool matchWith(GenericDiceSide second, bool elementar = true)
    {
        if (GetType() == second.GetType()) {
            return true;
        }
        if (elementar) {
            foreach (GenericDiceSide el in second.elementar) {
                if (this.matchWith(el)) {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Flattens to basic sides: DoubleShieldSword gives Shield, Shield, Sword. The split is decided
    /// by level, not by whether components exist.
    /// </summary>
    public List<GenericDiceSide> getElementar()
    {
        List<GenericDiceSide> result = new List<GenericDiceSide>();
        if (level == 0) {
            result.Add(this);
        } else {
            foreach(GenericDiceSide el in elementar) {
                result.AddRange(el.getElementar());
            }
        }
        return result;
    }

    public override string ToString()
    {
        string result = base.ToString();
        // Drops the DiceSide suffix from the type name, e.g. DoubleShieldDodgeDiceSide becomes
        // DoubleShieldDodge.
        return result.Substring(0, result.Length - "DiceSide".Length);
    }
}

[SerializeAll]
public class DiceSidesSet
{
    public List<GenericDiceSide> diceSet = new List<GenericDiceSide>();
    /// <summary>
    /// true: every required side must be found; false: the first side found is enough.
    /// </summary>
    public bool and = true;
    /// <summary>
    /// With and true, a missing side no longer stops the check; the set then passes if at least one
    /// side matched.
    /// </summary>
    public bool anyMatchSucces = false;
    /// <summary>
    /// Passed to matchWithAndMark to allow matches inside compound rolled sides.
    /// </summary>
    public bool matchElementar = true;

    /// <summary>
    /// Static counts written by matchDiceSides and shared by all sets, so they describe only the
    /// most recent call.
    /// </summary>
    public static int resultShort = 0;
    public static int resultAbove = 0;
    public static int resultMatch = 0;

    public void sort()
    {
        // Orders by level, highest first, so compound sides are tried before basic ones; List.Sort
        // is unstable, so sides of equal level may change order.
        diceSet.Sort((GenericDiceSide d1, GenericDiceSide d2) => {
            int result = d1.level.CompareTo(d2.level);
            if (result != 0) {
                return -result;
            }
            return 0;
        });
    }

    /// <summary>
    /// Check if dice set match, counting matched, missing and extra sides
    /// </summary>
    /// <param name="conditionDiceSet">Required dice sides</param>
    /// <param name="diceRollOutput">Result of the dice</param>
    /// <returns>true if the condition is met</returns>
    public static bool matchDiceSides(DiceSidesSet conditionDiceSet, DiceSidesSet diceRollOutput)
    {
        // Both lists are reordered in place.
        conditionDiceSet.sort();
        diceRollOutput.sort();

        // Stays true only when the condition set is empty, since each pass of the loop clears it;
        // in that case every rolled side counts as both matched and extra.
        bool isWholeMatch = true;
        bool anyMatchSuccess = false;
        int conditionCount = 0;

        resultShort = 0;
        resultAbove = 0;
        resultMatch = 0;

        GenericDiceSide lastMatchedSide = null;

        foreach (GenericDiceSide conditionSide in conditionDiceSet.diceSet)
        {
            // After the loop this holds the last condition side, matched or not, and it drives the
            // count of extra sides below.
            lastMatchedSide = conditionSide;
            isWholeMatch = false;
            bool hasMatched_ = false;
            foreach (GenericDiceSide outputSide in diceRollOutput.diceSet)
            {
                // The first unmarked rolled side that fits is claimed, and the break stops one
                // condition from claiming two.
                if (conditionSide.matchWithAndMark(outputSide, conditionDiceSet.matchElementar))
                {
                    ++resultMatch;
                    // OR mode ends at the first hit, leaving resultShort and resultAbove at 0.
                    if (conditionDiceSet.and == false)
                    {
                        return true;
                    }

                    anyMatchSuccess = true;
                    hasMatched_ = true;
                    break;
                }
            }
            // A miss in AND mode fails at once unless anyMatchSucces is set; resultShort counts
            // this side and all after it, e.g. a miss on the second of three sides gives 3 - 1 =
            // 2.
            if (hasMatched_ == false && conditionDiceSet.and == true && conditionDiceSet.anyMatchSucces == false)
            {
                resultShort = (conditionDiceSet.diceSet.Count - conditionCount);
                return false;
            }

            ++conditionCount;
        }

        if (isWholeMatch)
        {
            resultAbove = diceRollOutput.diceSet.Count;
            resultMatch = resultAbove;
        }
        else
        {
            // Rolled sides still unmarked that fit the last condition side are counted as extra,
            // and each is marked. Example: condition [Sword] with roll [Sword, Sword, Shield]
            // gives resultMatch 2 and resultAbove 1.
            foreach (GenericDiceSide outputSide in diceRollOutput.diceSet)
            {
                if (lastMatchedSide.matchWithAndMark(outputSide, conditionDiceSet.matchElementar))
                {
                    ++resultAbove;
                    ++resultMatch;
                }
            }
        }

        // Cases: an empty condition passes unless anyMatchSucces is set; OR mode reaching here
        // matched nothing and fails; AND mode passes, and with anyMatchSucces only if some side
        // matched.
        return (isWholeMatch || conditionDiceSet.and) && (conditionDiceSet.anyMatchSucces == false || anyMatchSuccess == true);
    }

    public override string ToString()
    {
        return ToString(string.Empty);
    }

    public string ToString(string prefix, bool useAsSuffix=false)
    {
        string result = string.Empty;
        string suffix = string.Empty;
        // With useAsSuffix the given text goes after each side name instead of before it.
        if (useAsSuffix) {
            suffix = prefix;
            prefix = string.Empty;
        }
        // Each entry ends with a space plus this marker, and the final Substring removes both from
        // the last entry, giving [Sword] [Shield] in AND mode and [Sword]  [OR] [Shield] in OR
        // mode.
        string mode = (this.and)? "" : " [OR] ";
        foreach (GenericDiceSide side in diceSet) {
            result += string.Format("[{0}{1}{2}] {3}", prefix, side.ToString(), suffix, mode);
        }
        if (string.IsNullOrEmpty(result)) {
            return string.Empty;
        }
        return result.Substring(0, result.Length - 1 - mode.Length);
    }

    /// <summary>
    /// Clears marks on this set's sides and their components; rolled sides keep the marks from
    /// matchDiceSides until this is called on their set.
    /// </summary>
    public void ResetMark()
    {
        foreach (GenericDiceSide side in diceSet)
        {
            side.mark(false);
        }
    }

    /// <summary>
    /// Turns a lower-case name into a new basic or compound side with no character type and mode
    /// NONE; an unknown name is logged and gives null.
    /// </summary>
    public static GenericDiceSide resolve(string name)
    {
        switch (name) {
            case "sword": return new SwordDiceSide();
            case "shield": return new ShieldDiceSide();
            case "dodge": return new DodgeDiceSide();
            case "sign": return new SignDiceSide();
            case "special": return new SpecialDiceSide();
            case "empty": return new EmptyDiceSide();
            case "double_sword": return new DoubleSwordDiceSide();
            case "double_shield": return new DoubleShieldDiceSide();
            case "double_shield_sword": return new DoubleShieldSwordDiceSide();
            case "double_shield_dodge": return new DoubleShieldDodgeDiceSide();
        }
        UnityEngine.Debug.LogError("Uknown dice side: " + name);
        return null;
    }
}

[SerializeAll]
public class SwordDiceSide : GenericDiceSide
{
    /// <summary>
    /// Chains with NONE for both values and then sets the mode, so only diceType differs from the
    /// defaults; in the compound classes the same chaining builds the components with character
    /// type NONE.
    /// </summary>
    public SwordDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }
    public SwordDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.characterType = characterType;
        this.diceType = diceType;
        this.level = 0;
    }
}

[SerializeAll]
public class ShieldDiceSide : GenericDiceSide
{
    public ShieldDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }
    public ShieldDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        this.level = 0;
    }
}

[SerializeAll]
public class DodgeDiceSide : GenericDiceSide
{
    public DodgeDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }
    public DodgeDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        this.level = 0;
    }
}

[SerializeAll]
public class SignDiceSide : GenericDiceSide
{
    public SignDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }
    public SignDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        this.level = 0;
    }
}

[SerializeAll]
public class SpecialDiceSide : GenericDiceSide
{
    public SpecialDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }

    public SpecialDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        this.level = 0;
    }
}

[SerializeAll]
public class EmptyDiceSide : GenericDiceSide
{
    public EmptyDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }
    public EmptyDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        this.level = 0;
    }
}

[SerializeAll]
public class DoubleSwordDiceSide : GenericDiceSide
{
    public DoubleSwordDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }

    public DoubleSwordDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        // Two Sword components at level 1, so one Sword requirement can claim one half and a
        // second Sword requirement the other.
        level = 1;
        elementar.Add(new SwordDiceSide(characterType));
        elementar.Add(new SwordDiceSide(characterType));
    }
}

[SerializeAll]
public class DoubleShieldDiceSide : GenericDiceSide
{
    public DoubleShieldDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }

    public DoubleShieldDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        // Same split for shields: two Shield components at level 1.
        level = 1;
        elementar.Add(new ShieldDiceSide(characterType));
        elementar.Add(new ShieldDiceSide(characterType));
    }
}

[SerializeAll]
public class DoubleShieldSwordDiceSide : GenericDiceSide
{
    public DoubleShieldSwordDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }

    public DoubleShieldSwordDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        // Level 2 because one component is itself compound; getElementar yields Shield, Shield,
        // Sword.
        level = 2;
        elementar.Add(new DoubleShieldDiceSide(characterType));
        elementar.Add(new SwordDiceSide(characterType));
    }
}


[SerializeAll]
public class DoubleShieldDodgeDiceSide : GenericDiceSide
{
    public DoubleShieldDodgeDiceSide(DiceController.Mode diceType = DiceController.Mode.NONE) : this(Character.Type.NONE, DiceController.Mode.NONE)
    {
        this.diceType = diceType;
    }

    public DoubleShieldDodgeDiceSide(Character.Type characterType, DiceController.Mode diceType = DiceController.Mode.NONE)
    {
        this.diceType = diceType;
        this.characterType = characterType;
        // Built like DoubleShieldSword, with a Dodge in place of the Sword.
        level = 2;
        elementar.Add(new DoubleShieldDiceSide(characterType));
        elementar.Add(new DodgeDiceSide(characterType));
    }
}
