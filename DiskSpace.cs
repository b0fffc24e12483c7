/*
 * Reports free disk space as the fixed value -1 for every caller.
 */
using UnityEngine;
using Util;

public class DiskSpace
{
    public static long FreeSpece { get { return -1; } }
}
