/*
 * Declares enums for movement targets, attack range and speed levels and speech-balloon animation,
 * plus extension methods that map those values to numbers or classify character and range kinds.
 * The level enums end with a Count member. The lookup methods give Count, or any value outside
 * their switch, a fallback: for the speed tables it equals the Slow value, and for the range
 * radius it is 1.0. The character-type helpers pick the opposing side and decide whether a
 * behaviour state applies to a given job or AI type.
 */
using UnityEngine;

/// <summary>
/// 移動方向タイプ
/// </summary>
public enum MoveType
{
    PosTarget,                  // オブジェクトの位置まで
    TransTarget,                // オブジェクトにペアレント
    ShotTarget,                 // ターゲットに射撃で移動
    BackTarget,                 // ターゲットの反対に移動
    ForwardTarget,              // ターゲットに移動
    XPlusMove,                  // X軸に+移動
    HolePosTarget,              // リーダーが落ちる穴まで移動
    XPlusMultiMove,             // X軸に+移動
    RightTopMove,               // 右上移動
    ZPlusMove,                  // Z軸に+移動
}

/// <summary>
/// 攻撃の射程レベル
/// </summary>
public enum AttackRangeLevel
{
    Small,
    Middle,
    Big,
    /// <summary>
    /// Count holds 3, the number of levels above it, and GetNearRadius returns 1.0 for it.
    /// </summary>
    Count,
}

/// <summary>
/// 攻撃速度レベル
/// </summary>
public enum AttackSpeedLevel
{
    Slow,
    Normal,
    Fast,
    Count,
}

/// <summary>
/// フキダシアニメーションタイプ
/// </summary>
public enum BalloonAnimType
{
    Default,                // そのまま
    Fade,                   // フェードイン、アウト
    FadeTop,                // フェードインしつつ上に移動、フェードアウトしつつ下に移動
    FadeBottom,             // フェードインしつつ下に移動、フェードアウトしつつ上に移動
    Scale,                  // 透明度変えつつスケール
}

internal static class CharaTypeExt
{
    public static bool IsPlayer(this CharaType type)
    {
        return type == CharaType.Player;
    }
    public static bool IsEnemy(this CharaType type)
    {
        return type == CharaType.Enemy;
    }

    public static CharaType GetOpposition(this CharaType type)
    {
        if(type == CharaType.Player)
        {
            return CharaType.Enemy;
        }
        // Anything other than Player, including All, gets Player as its opposition.
        return CharaType.Player;
    }

    public static bool IsStateAvailable(this CharaType type, BehaviorStateData state, JobType jtype, AIType aitype)
    {
        // The branch depends on the state's own type, not on the argument: enemy states must match
        // the AI type, and all others the job type. For example, an enemy state with the same type
        // and AI type returns true whatever job type is passed.
        if (state._charaType.IsEnemy())
        {
            if (state._charaType == type && state._aiType == aitype)
            {
                return true;
            }
        }
        else
        {
            if (state._charaType == type && state._jobType == jtype)
            {
                return true;
            }
        }
        return false;
    }
}

internal static class RangeTypeExt
{
    public static bool IsAdjust(this RangeType type)
    {
        return type == RangeType.CircleAdjust || type == RangeType.BoxAdjust ||
            type == RangeType.CircleAdjustEnemyTarget || type == RangeType.BoxAdjustEnemyTarget;
    }
    public static bool IsFindShotTarget(this RangeType type)
    {
        // Self and Fix shapes are left out, so only adjusting, target and enemy-target shapes
        // search for a shot target.
        return type == RangeType.CircleAdjust || type == RangeType.BoxAdjust ||
            type == RangeType.CircleTarget || type == RangeType.BoxTarget ||
            type.IsEnemyTarget();       // 敵ターゲットは範囲内の敵を調べる
    }
    public static bool IsEnemyTarget(this RangeType type)
    {
        return type == RangeType.CircleAdjustEnemyTarget || type == RangeType.BoxAdjustEnemyTarget ||
            type == RangeType.CircleTargetEnemyTarget || type == RangeType.BoxTargetEnemyTarget;
    }
}

internal static class AttackRangeLevelExt
{
    public static float GetNearRadius(this AttackRangeLevel level)
    {
        switch (level)
        {
        case AttackRangeLevel.Small:
            return 1.3f;
        case AttackRangeLevel.Middle:
            return 1.5f;
        case AttackRangeLevel.Big:
            return 2.0f;
        }
        return 1.0f;
    }
}

internal static class AttackSpeedLevelExt
{
    /// <summary>
    /// Each switch fallback in this class repeats the Slow value, so an out-of-range level such as
    /// Count behaves like Slow.
    /// </summary>
    public static float GetNearMotionTime(this AttackSpeedLevel level)
    {
        switch (level)
        {
        case AttackSpeedLevel.Slow:
            return 2.5f;
        case AttackSpeedLevel.Normal:
            return 1.6625f;
        case AttackSpeedLevel.Fast:
            return 1.075f;
        }
        return 2.5f;
    }
    /// <summary>
    /// Every level and the fallback return 0, so near attacks get no cool time.
    /// </summary>
    public static float GetNearCoolTime(this AttackSpeedLevel level)
    {
        switch (level)
        {
        case AttackSpeedLevel.Slow:
            return 0.0f;
        case AttackSpeedLevel.Normal:
            return 0.0f;
        case AttackSpeedLevel.Fast:
            return 0.0f;
        }
        return 0.0f;
    }
    public static float GetFarMotionTime(this AttackSpeedLevel level)
    {
        switch (level)
        {
        case AttackSpeedLevel.Slow:
            return 3.0f;
        case AttackSpeedLevel.Normal:
            return 1.266f;
        case AttackSpeedLevel.Fast:
            return 1.33f;
        }
        return 3.0f;
    }

    /// <summary>
    /// Only Normal has a cool time here. Its two values, 1.266 and 1.134, add up to 2.4, against
    /// 3.0 for Slow and 1.33 for Fast, which add nothing.
    /// </summary>
    public static float GetFarCoolTime(this AttackSpeedLevel level)
    {
        switch (level)
        {
        case AttackSpeedLevel.Slow:
            return 0.0f;
        case AttackSpeedLevel.Normal:
            return 1.134f;
        case AttackSpeedLevel.Fast:
            return 0.0f;
        }
        return 0.0f;
    }

    public static float GetAttackerChainRate(this AttackSpeedLevel level)
    {
        switch (level)
        {
        case AttackSpeedLevel.Slow:
            return 1.2f;
        case AttackSpeedLevel.Normal:
            return 1.0f;
        case AttackSpeedLevel.Fast:
            return 0.9f;
        }
        return 1.2f;
    }

    /// <summary>
    /// The level is ignored; every level gets 1.5.
    /// </summary>
    public static float GetRiderRushDistance(this AttackSpeedLevel level)
    {
        return 1.5f;
    }
}
