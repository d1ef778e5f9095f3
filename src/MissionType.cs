using UnityEngine;
using Utility;
using Network;

/// <summary>
/// NORMAL, DAILY and Special are pinned at 0, 1 and 2.
/// </summary>
public enum MissionType
{
    NORMAL = 0,
    DAILY = 1,
    Special = 2,
};
