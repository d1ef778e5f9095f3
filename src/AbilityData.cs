using System;
using UnityEngine;
using BattleUtil;

/// <summary>
/// 特能の種類
/// </summary>
public enum AbilityType
{
    Passive,            // パッシブ
    Attack,             // 攻撃
    Field,              // フィールド
    Action,             // アクション
    Musou,              // MUSOU
    PotentialHp,        // HP潜在
    PotentialAtk,       // 攻撃力潜在
}

internal static class AbilityTypeExt
{
    // 潜在かどうか
    public static bool IsPotential(this AbilityType type)
    {
        return type == AbilityType.PotentialHp || type == AbilityType.PotentialAtk;
    }
    // 表示対象かどうか
    public static bool IsDispType(this AbilityType type)
    {
        // Passive and potential types are not displayed.
        return type == AbilityType.Attack || type == AbilityType.Field || type == AbilityType.Action || type == AbilityType.Musou;
    }
}

/// <summary>
/// スキルタイプ
/// </summary>
public enum AbilitySkillType
{
    // 増減
    PowerDown   = 1,    // 自攻撃手段への増減(ダウン)
    PowerUp     = 2,    // 自攻撃手段への増減(アップ)
    TeamDown    = 3,    // 伝搬増減(ダウン)
    TeamUp      = 4,    // 伝搬増減(アップ)
    EnemyDown   = 5,    // 敵陣増減(ダウン)
    EnemyUp     = 6,    // 敵陣増減(アップ)

    /// <summary>
    /// The numeric values group the kinds: 1–99 field effects, 100s actions, 200s attacks; the
    /// range helpers depend on these bands.
    /// </summary>
    HpRate      = 11,   // スキルを撃ってきた回数で変化する

    SlipDamage  = 20,   // スリップダメージ
    HealSelf   = 21,   // 自分のHP回復
    HealLove    = 22,   // 愛情のHP回復
    HealLink    = 23,   // 連携の残ダメージ解除

    // アクション
    Straight    = 100,  // 直進
    Leap        = 101,  // 飛び跳ね
    FadeOut     = 102,  // 霞化
    Roll        = 103,  // ローリング
    Warp        = 104,  // ワープ移動
    Direction   = 105,  // 移動方向
    Cheer       = 106,  // 味方に差し入れ
    Kick        = 107,  // 敵を蹴飛ばす
    Suplex      = 108,  // 敵と相撲を取る
    Spin        = 109,  // 回転する
    Movement    = 120,  // 移動

    Guide       = 150,  // ガイド

    // 攻撃手段
    NormalShot  = 201,  // 通常の遠距離弾
    Laser       = 202,  // レーザー
    RepeatShot  = 203,  // 連射
    AllDirShot  = 204,  // 全方向弾
    FallRock    = 205,  // 岩落とし
    ExplosionShot = 206,// 爆発弾
    PenetrateShot = 207,// 貫通弾
    ScatterShot = 208,  // 散弾
    XmasShot    = 209,  // クリスマス状態
    RemoteShot  = 210,  // 遠隔攻撃

    None        = 300,   // なし
    Heal        = 301,  // スキルでの回復
    Resurrection = 302, // スキルでの復活
    Star         = 303, // ぬいぐるみスキル
    PierceShot   = 304, // ステッキのスキル

    // 派生
    PlayerDeadCount = 401,  // 死亡回数に関わるもの
    RevenantCount   = 402,  // 蘇生回数に関わるもの
    RangeCount      = 403,  // コンボ数に関わるもの
    Job             = 404,  // 職業に関わるもの
    Range           = 405,  // 射程範囲に関わるもの
    RangeCountFirst = 406,  // 射程範囲に関わるもの(1人目ならコンボ数に関わるもの)
    RangeSlipDamage = 407,  // スリップダメージ(射程範囲で効果が残っているかで見る)
    RangeParamUp    = 408,  // 射程範囲内にいる場合にパラメータアップ

    TimeSlowSelf        = 500,  // 時間減速(戦闘終了前)(自身)
    TimeSlowSelfFriend  = 501,  // 戦闘終了前の時間減速(自分と他のパーティ)
    TimeSlowSelfEnemy   = 502,  // 戦闘終了前の時間減速(自分と相手パーティ)
    TimeSlowNear        = 503,  // 時間減速(戦闘終了前)(自身の周辺)
    TimeSlowNearFriend  = 504,  // 戦闘終了前の時間減速(自身の周辺)(自分と他のパーティ)
    TimeSlowNearEnemy   = 505,  // 戦闘終了前の時間減速(自身の周辺)(自分と相手パーティ)
}

public static class AbilitySkillTypeExt
{
    public static bool IsAttack(this AbilitySkillType type)
    {
        // The range is 200 to 299; None (300) is not an attack.
        return (int)type >= 200 && (int)type < 300;
    }
    public static bool IsAction(this AbilitySkillType type)
    {
        return (int)type >= 100 && (int)type < 200;
    }
    public static bool IsFieldEffect(this AbilitySkillType type)
    {
        // Everything outside the action and attack bands counts as a field effect, including None,
        // Heal and the derived types.
        return !IsAction(type) && !IsAttack(type);
    }
    public static bool IsOnetime(this AbilitySkillType type)
    {
        return type == AbilitySkillType.Heal || type == AbilitySkillType.Resurrection;
    }
    public static bool IsShot(this AbilitySkillType type)
    {
        return type == AbilitySkillType.NormalShot || type == AbilitySkillType.Laser || type == AbilitySkillType.RepeatShot ||
            type == AbilitySkillType.AllDirShot || type == AbilitySkillType.FallRock || type == AbilitySkillType.ExplosionShot || 
            type == AbilitySkillType.PenetrateShot || type == AbilitySkillType.ScatterShot || type == AbilitySkillType.XmasShot ||
            type == AbilitySkillType.RemoteShot;
    }
    public static bool IsAllDirShot(this AbilitySkillType type)
    {
        return type == AbilitySkillType.AllDirShot || type == AbilitySkillType.FallRock;
    }
    public static bool IsDerive(this AbilitySkillType type)
    {
        // RangeSlipDamage and RangeParamUp count as range types but are not derived ones.
        return type == AbilitySkillType.PlayerDeadCount || type == AbilitySkillType.RevenantCount ||
            type == AbilitySkillType.RangeCount || type == AbilitySkillType.Job || type == AbilitySkillType.Range ||
            type == AbilitySkillType.RangeCountFirst;
    }
    public static bool IsRange(this AbilitySkillType type)
    {
        return type == AbilitySkillType.RangeCount || type == AbilitySkillType.Range || type == AbilitySkillType.RangeCountFirst || 
            type == AbilitySkillType.RangeSlipDamage || type == AbilitySkillType.RangeParamUp;
    }
}
