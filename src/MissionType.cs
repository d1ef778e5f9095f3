/*
 * Mission categories with explicit values 0 to 2: normal, daily and special.
 */
using UnityEngine;

public enum MissionType
{
    NORMAL = 0,
    DAILY = 1,
    Special = 2,
};
