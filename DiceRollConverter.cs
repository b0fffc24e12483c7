/*
 * Builds, once, a table from dice names to functions that turn a rolled face value into a
 * dice-side object. The single shared instance is created in a static initializer and reached
 * through Get. Its private constructor fills the static delegate fields and registers each one
 * under a name in dices. Every function accepts faces 1 to 6 and returns a new side object on each
 * call; for any other value it logs the value and throws ArgumentException. Character dice tag
 * their sides with both a character type and a dice mode, while the three universal dice set only
 * the mode.
 */
using AsymFight;
using System;
using System.Collections.Generic;

public class DiceRollConverter
{
    /// <summary>
    /// Created by the static initializer, so the constructor runs once, before the field is first
    /// read.
    /// </summary>
    private static readonly DiceRollConverter instance = new DiceRollConverter();

    public static DiceRollConverter Get
    {
        get
        {
            return DiceRollConverter.instance;
        }
    }

    /// <summary>
    /// Lookup by dice name such as d6-geralt-2; the dictionary is public, so any caller can change
    /// it after construction.
    /// </summary>
    public Dictionary<string, DiceToSide> dices = new Dictionary<string, DiceToSide>();

    /// <summary>
    /// Kept static and filled only while null, so the same delegate objects back every
    /// registration.
    /// </summary>
    static DiceToSide _DiceToSideYarpen;
    static DiceToSide _DiceToSideGeneric1;
    static DiceToSide _DiceToSideGeneric2;
    static DiceToSide _DiceToSideGeneric3;
    static DiceToSide _DiceToSideDandelion;
    static DiceToSide _DiceToSideGeralt;
    static DiceToSide _DiceToSideGeralt2;
    static DiceToSide _DiceToSideGeralt3;
    static DiceToSide _DiceToSideTriss;

    private DiceRollConverter()
    {
        // Yarpen faces: 1 and 4 give DoubleShieldDodge, 2 and 5 DoubleShield, 3 Dodge and 6
        // DoubleShieldSword, so every face except 3 carries a compound side with shield
        // components.
        if (_DiceToSideYarpen == null) {
            _DiceToSideYarpen = delegate (int value) {
                switch (value) {
                    case 1:
                        // A new object per call gives each rolled side its own marked flag, which
                        // the matching in DiceSidesSet sets and reads.
                        return new DoubleShieldDodgeDiceSide(Character.Type.YARPEN, DiceController.Mode.YARPEN);
                    case 2:
                        return new DoubleShieldDiceSide(Character.Type.YARPEN, DiceController.Mode.YARPEN);
                    case 3:
                        return new DodgeDiceSide(Character.Type.YARPEN, DiceController.Mode.YARPEN);
                    case 4:
                        return new DoubleShieldDodgeDiceSide(Character.Type.YARPEN, DiceController.Mode.YARPEN);
                    case 5:
                        return new DoubleShieldDiceSide(Character.Type.YARPEN, DiceController.Mode.YARPEN);
                    case 6:
                        return new DoubleShieldSwordDiceSide(Character.Type.YARPEN, DiceController.Mode.YARPEN);
                }
                // Reached for 0, 7 or any other value outside 1 to 6; the value is logged before
                // the exception leaves the delegate.
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        // A die name with no entry is not handled here: reading dices with the indexer then throws
        // KeyNotFoundException.
        dices["d6-yarpen-1"] = _DiceToSideYarpen;

        // Generic
        if (_DiceToSideGeneric1 == null) {
            // Universal 1: shields on 1, 3, 4 and 5, empty on 2 and a sword on 6, so four of the
            // six faces are shields.
            _DiceToSideGeneric1 = delegate (int value) {
                switch (value) {
                    case 1:
                        // The one-argument constructors leave characterType at Character.Type.NONE
                        // and set only the dice mode.
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_1);
                    case 2:
                        return new EmptyDiceSide(DiceController.Mode.UNIVERSAL_1);
                    case 3:
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_1);
                    case 4:
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_1);
                    case 5:
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_1);
                    case 6:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_1);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        // The universal dice are registered as d6-universal-1 to d6-universal-3, and each stamps
        // its own UNIVERSAL mode on its sides.
        dices["d6-universal-1"] = _DiceToSideGeneric1;

        if (_DiceToSideGeneric2 == null) {
            // Universal 2: swords on 1, 4, 5 and 6, empty on 2 and a shield on 3.
            _DiceToSideGeneric2 = delegate (int value) {
                switch (value) {
                    case 1:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_2);
                    case 2:
                        return new EmptyDiceSide(DiceController.Mode.UNIVERSAL_2);
                    case 3:
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_2);
                    case 4:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_2);
                    case 5:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_2);
                    case 6:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_2);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        dices["d6-universal-2"] = _DiceToSideGeneric2;

        if (_DiceToSideGeneric3 == null) {
            // Universal 3: swords on 1, 4 and 6, shields on 3 and 5, empty on 2; all three
            // universal dice show the empty face on 2.
            _DiceToSideGeneric3 = delegate (int value) {
                switch (value) {
                    case 1:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_3);
                    case 2:
                        return new EmptyDiceSide(DiceController.Mode.UNIVERSAL_3);
                    case 3:
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_3);
                    case 4:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_3);
                    case 5:
                        return new ShieldDiceSide(DiceController.Mode.UNIVERSAL_3);
                    case 6:
                        return new SwordDiceSide(DiceController.Mode.UNIVERSAL_3);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        dices["d6-universal-3"] = _DiceToSideGeneric3;

        // Dandelion
        if (_DiceToSideDandelion == null) {
            // Dandelion: dodge on 1, 2, 3 and 5 and special on 4 and 6; no face gives a sword or a
            // shield.
            _DiceToSideDandelion = delegate (int value) {
                switch (value) {
                    case 1:
                        return new DodgeDiceSide(Character.Type.DANDELION, DiceController.Mode.DANDELION);
                    case 2:
                        return new DodgeDiceSide(Character.Type.DANDELION, DiceController.Mode.DANDELION);
                    case 3:
                        return new DodgeDiceSide(Character.Type.DANDELION, DiceController.Mode.DANDELION);
                    case 4:
                        return new SpecialDiceSide(Character.Type.DANDELION, DiceController.Mode.DANDELION);
                    case 5:
                        return new DodgeDiceSide(Character.Type.DANDELION, DiceController.Mode.DANDELION);
                    case 6:
                        return new SpecialDiceSide(Character.Type.DANDELION, DiceController.Mode.DANDELION);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        dices["d6-dandelion-1"] = _DiceToSideDandelion;

        // Geralt
        if (_DiceToSideGeralt == null) {
            // Geralt's first die puts shield, sword and sign on two faces each: shield on 1 and 4,
            // sword on 2 and 6, sign on 3 and 5.
            _DiceToSideGeralt = delegate (int value) {
                switch (value) {
                    case 1:
                        return new ShieldDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_1);
                    case 2:
                        return new SwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_1);
                    case 3:
                        return new SignDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_1);
                    case 4:
                        return new ShieldDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_1);
                    case 5:
                        return new SignDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_1);
                    case 6:
                        return new SwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_1);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        dices["d6-geralt-1"] = _DiceToSideGeralt;

        if (_DiceToSideGeralt2 == null) {
            // Geralt's second die: sign on 2, 3 and 5, dodge on 1, special on 4 and a sword on 6.
            _DiceToSideGeralt2 = delegate (int value) {
                switch (value) {
                    case 1:
                        return new DodgeDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_2);
                    case 2:
                        return new SignDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_2);
                    case 3:
                        return new SignDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_2);
                    case 4:
                        return new SpecialDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_2);
                    case 5:
                        return new SignDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_2);
                    case 6:
                        return new SwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_2);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        dices["d6-geralt-2"] = _DiceToSideGeralt2;

        if (_DiceToSideGeralt3 == null) {
            // Geralt's third die: DoubleSword on 1, sword on 2, 5 and 6, sign on 3 and special on
            // 4; face 1 is the only compound side among the Geralt dice.
            _DiceToSideGeralt3 = delegate (int value) {
                switch (value) {
                    case 1:
                        return new DoubleSwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_3);
                    case 2:
                        return new SwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_3);
                    case 3:
                        return new SignDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_3);
                    case 4:
                        return new SpecialDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_3);
                    case 5:
                        return new SwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_3);
                    case 6:
                        return new SwordDiceSide(Character.Type.GERALT, DiceController.Mode.GERALT_3);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        dices["d6-geralt-3"] = _DiceToSideGeralt3;

        // Triss
        if (_DiceToSideTriss == null) {
            // Triss: special on 1, 2, 3 and 5 and dodge on 4 and 6; the sides use
            // Character.Type.TRISS together with DiceController.Mode.TRIS.
            _DiceToSideTriss = delegate (int value) {
                switch (value) {
                    case 1:
                        return new SpecialDiceSide(Character.Type.TRISS, DiceController.Mode.TRIS);
                    case 2:
                        return new SpecialDiceSide(Character.Type.TRISS, DiceController.Mode.TRIS);
                    case 3:
                        return new SpecialDiceSide(Character.Type.TRISS, DiceController.Mode.TRIS);
                    case 4:
                        return new DodgeDiceSide(Character.Type.TRISS, DiceController.Mode.TRIS);
                    case 5:
                        return new SpecialDiceSide(Character.Type.TRISS, DiceController.Mode.TRIS);
                    case 6:
                        return new DodgeDiceSide(Character.Type.TRISS, DiceController.Mode.TRIS);
                }
                UnityEngine.Debug.Log("Invalid dice side: " + value);
                throw new ArgumentException("Invalid dice side: " + value);
            };
        }
        // The key is spelled tris, as in the mode name, not triss as in the character type.
        dices["d6-tris-1"] = _DiceToSideTriss;
    }
}
