using UnityEngine;

/// <summary>
/// Members count up from 0 by position. Dummy001 and Dummy002 hold 13 and 14, so removing them
/// would shift every later value.
/// </summary>
public enum GuardFlag
{
    Poison,         //毒付与防止
    Wound,          //疵付与防止
    Crackup,        //破懐付与防止
    Slow,           //鈍化付与防止
    Blind,          //暗闇付与防止
    Provoke,        //挑発付与防止
    Silent,         //沈黙付与防止
    Stun,           //スタン付与防止
    Frozen,         //凍結付与防止
    DeathCount,     //状態カウント防止
    Invisible,      //吹飛ばし、投げ飛ばし
    SuperArmor,     //スーパーアーマー
    Invincible,     //無敵

    Dummy001,		//ダミー

    Dummy002,    //ダミー

    GuardRope,      //麻痺
    GuardKnockOut,
    GuardCyclone,
    GuardChabudai,
    Dummy005,

    /// <summary>
    /// Pinned at 20, which skips 19, so Max is 21.
    /// </summary>
    GuardKnockBack = 20,

    Max
};
