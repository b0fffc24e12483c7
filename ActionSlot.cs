/*
 * Per-slot action states as combinable bits; Active, zero, sets none.
 */
using System;

[Flags]
public enum ActionSlot
{
    Active = 0,
    Wound = 1 << 0,
    Poison = 1 << 1,
    BadFate = 1 << 2,
    Used = 1 << 3,
    PassiveMode = 1 << 4,
    WoundAndPoison = Wound | Poison
}
