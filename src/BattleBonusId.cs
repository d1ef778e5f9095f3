using UnityEngine;

/// <summary>
/// The hundreds digit groups the bonuses: 1xx revive, 2xx death, 3xx status, 4xx party limits, 5xx
/// player, 6xx attack, 7xx Musou, 8xx support. Old=0 and TimeLimit=1 sit outside these groups.
/// </summary>
public enum BattleBonusId
{
    Old = 0,                // OLD

    // 勝利ボーナス
    TimeLimit = 1,			// 限定時間戦闘

    // 復活系
    ReviveNumUpper = 100,	// 救援者が指定数以下
    /// <summary>
    /// Values are explicit, so reordering these lines keeps them.
    /// </summary>
    ReviveNumLower = 101,	// 救援者が指定数以上
    ReviveNumAlone = 102,	// 救援者が単独出撃
    NoRevive = 103,			// 救援が無い

    // 死亡系
    DeadNum = 200,			// 死亡者が指定数以下
    NoDead = 201,			// 死亡が無い
    NoResurrect = 202,		// 結界者が復活しない
    NoDeadFinish = 203,		// 死亡が無い

    // 状態異常系
    ResistStatus = 300,		// 指定状態を受けない
    NoStatus = 301,			// 状態異常にならない

    // 選択キャラ制限
    CostLower = 400,		// コスト合計が指定数以下
    SetHero = 401,			// 指定キャラを編成する
    PartyNumLower = 402,		// 編成数が指定数以下
    RarityLower = 403,		// レアリティの指定した数編成する
    FixJob = 404,            // ジョブの指定した数編成する
    AvoidJob = 405,          // 指定したジョブの数以下
    JobNumLower = 406,       // 指定ジョブの人数


	// プレイヤー系
    LifeUpper = 500,		// 指定HPを残す
    AttackedLower = 501,	// 指定回数以下攻撃を受ける
    DamagedLower = 502,		// 指定回数以下ダメージを受ける
    NoDamage = 503,			// ダメージを受けない

    // 強化系
    AttackUpper = 600,		// 指定回数以上攻撃する
    DamageUpper = 601,		// 指定回数以上現HPに一定数以上のダメージを与える
    MaxDamage = 602,		// 最大値以上のダメージを与える

    // 夢幻系
    NoMusou = 700,          // ムソウが発動しない
    MusouUpper = 701,       // ムソウを指定回数以上発動させる

    // サポートスキル系
	NoSupport = 800,		// サポートスキルを使わない
    LastSupport = 801,		// 最後の瞬間にスキルが発動する
    LastJob = 802,			// 最後のキルがジョブ属性のキャラが行う
    LastLive = 803,			// 最後のキルがライブキャラが行う
    LastHero = 804,        // 最後のキルがヒーローキャラが行う
    MultiKill = 805,        // マルチキル
}
