/*
 * Character selection bits; ALL is zero, so ALL_MOST_VP equals _MOST_VP.
 */
using System;

[Flags]
public enum CharacterMode
{
    ALL = 0,
    NAME = 1 << 0,
    OTHERS = 1 << 1,
    _MOST_VP = 1 << 2,
    _SELECT = 1 << 3,
    ALL_MOST_VP = ALL | _MOST_VP
}
