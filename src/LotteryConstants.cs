/*
 * Lottery screen constants: the resource folder path, box and button totals, and depth values 40,
 * 49 and 50 for the scroll view and era-select layers.
 */
using UnityEngine;

public static class LotteryConstants
{
    public const string kResDirRoot = "2D_WC/Prefab/Lottery";

    public const int kBoxGachaTotal = 80;
    public const int kBoxSSRTotal = 4;
    public const int kButtonTotal = 3;

    // Depth
    public const int kDepthScrollView = 40;
    public const int kDepthSelectEraBg = 49;
    public const int kDepthSelectEraScrollView = 50;
}
