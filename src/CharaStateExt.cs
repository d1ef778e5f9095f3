//=================================================
//  キャラクターの状態。

using UnityEngine;
/// <summary>
/// Predicates on CharaMotionType that sort motion states into groups such as attack, walk, wait,
/// revive and damage.
/// </summary>
internal static class CharaStateExt
{
    /// <summary>アタック中か。</summary>
    public static bool IsAttack( this CharaMotionType state )
    {
        return state == CharaMotionType.Attack
        || state == CharaMotionType.Shot
        || state == CharaMotionType.Combo0
        || state == CharaMotionType.Combo1
        || state == CharaMotionType.Combo2
        || state == CharaMotionType.AnimalBite
        || state == CharaMotionType.RushHit;
    }

    /// <summary>射撃中か。</summary>
    public static bool IsShot( this CharaMotionType state )
    {
        return state == CharaMotionType.Shot;
    }

    //-----------------------------
    //  歩き中か。
    public static bool IsWalk( this CharaMotionType state )
    {
        // Includes backward and appear motions. CharaMaterial.IsWalk excludes AnimalBackWalk
        // itself when deciding whether facing follows movement.
        return state == CharaMotionType.Walk
        || state == CharaMotionType.WalkWarn
        || state == CharaMotionType.Rush
        || state == CharaMotionType.AnimalRun
        || state == CharaMotionType.AnimalBackWalk
        || state == CharaMotionType.EnemyAppear
        || state == CharaMotionType.RiderBackWalk
        || state == CharaMotionType.Crackup;
    }

    //-----------------------------
    //  待機中か。
    public static bool IsWait( this CharaMotionType state )
    {
        // The Blind motion counts as waiting.
        return state == CharaMotionType.Wait
        || state == CharaMotionType.WaitWarn
        || state == CharaMotionType.Blind;
    }

    /// <summary>蘇生中か。</summary>
    public static bool IsRevive( this CharaMotionType state )
    {
        return state == CharaMotionType.ReviveIn || state == CharaMotionType.ReviveOut;
    }

    /// <summary>ダメージ中か。</summary>
    public static bool IsDamage( this CharaMotionType state )
    {
        return state == CharaMotionType.DamageS
        || state == CharaMotionType.DamageM
        || state == CharaMotionType.DamageL;
    }

    /// <summary>行動中か。</summary>
    public static bool CanAction( this CharaMotionType state )
    {
        // False during damage, stun, frozen and dead motions. Every other state, including
        // attacks, counts as able to act.
        return !state.IsDamage()
        && state != CharaMotionType.Stun
        && state != CharaMotionType.Frozen
        && state != CharaMotionType.Dead;
    }
}
