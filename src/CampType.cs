/*
 * These are [Flags] bits, so one mask can combine PLAYER, MONSTER and FRIENDLYARMY, and NONE is
 * the empty mask.
 */
using System;

[Flags]
public enum CampType
{
    NONE = 0,
    PLAYER = 1,
    MONSTER = 2,
    FRIENDLYARMY = 4,
}
