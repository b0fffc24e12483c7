/*
 * Bit flags for which regions apply. THIS_AND_NEIGHBOURS combines the first two; ANY stands apart.
 */
using System;

[Flags]
public enum RegionDirection
{
    THIS = 1 << 0,
    NEIGHBOURS = 1 << 1,
    THIS_AND_NEIGHBOURS = THIS | NEIGHBOURS,
    ANY = 1 << 2
}
