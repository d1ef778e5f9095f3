/*
 * Gathers battle tuning numbers, three static tables and a set of bit-mask helpers into one class
 * with no instance fields. Most numbers are const, so their values are compiled into each place
 * that reads them. The static readonly fields are read at run time instead, and the two plain
 * static position thresholds are the only values any code can reassign. The flag helpers use an
 * enum member's numeric value as a bit position in an int mask, so Add, Remove and Get calls on
 * one mask agree only when they pass the same enum type. The string builders walk such a mask bit
 * by bit and turn each set bit back into an enum name.
 */
using UnityEngine;

/// <summary>
/// 数量定義
/// </summary>

//-------------------------------------------------------------------------------------------
//
// 定数定義
//
//-------------------------------------------------------------------------------------------
public class Constants
{
    /// <summary>
    /// BattleSpeedRate and InvBattleSpeedRate are two separate literals. Since 1 / 1.25 = 0.8, the
    /// pair stays consistent only if both are edited together.
    /// </summary>
    public const float BattleSpeedRate = 1.25f;		// バトル速度-倍
    public const float InvBattleSpeedRate = 0.800f;	// バトル速度-逆数

    /// <summary>
    /// As a const int, the value 4 is copied into callers at compile time, so changing it means
    /// rebuilding every assembly that reads it.
    /// </summary>
    public const int MaxFieldCharaNum = 4;              // フィールド最大キャラ数

    /// <summary>
    /// These search values are static readonly rather than const, so callers read them at run time
    /// instead of having them baked in. For the attacker, min and max are both 20.0, so any value
    /// between them is 20.0.
    /// </summary>
    static public readonly float AutoPlayAttackerSearchRadiusMin = 20.0f;
    static public readonly float AutoPlayAttackerSearchRadiusMax = 20.0f;
    static public readonly float AutoPlayAttackerSearchLimitZ = 4.5f;

    /// <summary>
    /// For the rider the radius runs from 20.0 to 20.5, a spread of 0.5. The Z limit is the same
    /// 4.5 as the attacker's.
    /// </summary>
    static public readonly float AutoPlayRiderSearchRadiusMin = 20.0f;
    static public readonly float AutoPlayRiderSearchRadiusMax = 20.5f;
    static public readonly float AutoPlayRiderSearchLimitZ = 4.5f;

    /// <summary>
    /// Unlike the radius pairs of the other two roles, the shooter search is an int count of 3
    /// along Z.
    /// </summary>
    static public readonly int AutoPlayShooterSearchGridZ = 3;

    /// <summary>
    /// COLLISION_SCALEPOINT and COLLISION_SCALELIMIT share the value 0.5 but are separate names, so
    /// they can be tuned apart. COLLISION_MAX is 1.3.
    /// </summary>
    public const float COLLISION_SCALEPOINT = 0.5f;                 // ダメージ減衰ポイント
    public const float COLLISION_SCALELIMIT = 0.5f;                 // アタックバーコリジョン倍率限界値
    public const float COLLISION_MAX = 1.3f;                        // 最大倍率

    public const float EnemyLineWarningTime = 2.0f;                 // 敵ライン警告時間
    
    public const float DefecseSearchLength = 3.75f;
    public const float ShooterSearchLength = 1.5f;
    public const float ShooterNearAttackRate = 0.5f;
    public const float CharaCollisionRadius = 1.2f;
    public const float CheckBowRadius = 0.7f;
    public const float CheckBulletRadius = 1.3f;
    public const float StrongBowBulletRadius = 1.8f;
    public const float BowBulletRadius = 0.8f;
    public const float BulletAttackRadius = 1.3f;
    public const float EnemyTargetMoveRadius = 0.6f;
    /// <summary>
    /// The player rate is 2.0 and the enemy rate is 1.3, so the player rate is about 1.54 times the
    /// enemy rate.
    /// </summary>
    public const float AttackHitRangeRatePlayer = 2.0f;
    public const float AttackHitRangeRateEnemy = 1.3f;
    public const float FrontEnemyAngle = 30.0f;
    public const float BackstepBulletLength = 3.0f;
    public const float RockBreakStartLength = 5.0f;
    public const float RockBreakHitLength = 3.0f;
    /// <summary>
    /// The three DownPush levels rise from 0.6 to 0.8 to 1.0, in equal steps of 0.2.
    /// </summary>
    public const float DownPush1 = 0.6f;
    public const float DownPush2 = 0.8f;
    public const float DownPush3 = 1.0f;
    public const float KnockbackSideX = 0.25f;

    /// <summary>
    /// Unlike nearly every other value here, PositionDiffThres and PositionDiffReturn are plain
    /// public static fields, neither const nor readonly. Any code can reassign them at run time,
    /// and every later reader sees the new value. The threshold 0.02 is 25 times smaller than the
    /// return value 0.5.
    /// </summary>
    public static float PositionDiffThres = 0.02f;               // ズレ判定閾値
    public static float PositionDiffReturn = 0.5f;               // ズレ復帰

    public const float PlayerBodyRadius = 0.1f;

    /// <summary>
    /// Of the three player move speeds, the rider is fastest at 2.0, then the attacker at about
    /// 1.8, then the shooter at 1.6.
    /// </summary>
    public const float PlayerMoveSpeedAttacker = 1.8000001f;  // プレイヤー移動速度（攻撃⇒ザコ）
    public const float PlayerMoveSpeedRider = 2.0f;     // プレイヤー移動速度（騎兵⇒ザコ）
    public const float PlayerMoveSpeedShooter = 1.6f;   // プレイヤー移動速度（弓⇒ザコ）
    public const float WalkSpeed = 1.0f;                // 歩き速度率（移動・モーション）
    public const float StopSpeed = 1.0f;                // 停止中のモーション速度率
    /// <summary>
    /// WalkSpeed and StopSpeed are both 1.0. ActWalkSpeedRate, at 0.8, is the only rate below one
    /// in this group.
    /// </summary>
    public const float ActWalkSpeedRate = 0.8f;         // 歩いている相手に詰める時の接近率

    public const int   SummonThiefEnemyId = 4;          // 盗賊のキャラID
    public const float WaveHeal = 0.2f;                 // 波の回復

    /// <summary>
    /// Color is a struct, and C# allows const only for built-in types and strings, so these colours
    /// are static readonly. UnityEngine's Color takes red, green, blue and alpha in the 0 to 1
    /// range, and both colours use an alpha of 0.8.
    /// </summary>
    public static readonly Color PlayerRangeColor = new Color(0.627f, 0, 0, 0.8f);        // プレイヤー索敵範囲の色
    public static readonly Color EnemyRangeColor = new Color(0.16f, 0.048f, 0.30f, 0.8f); // エネミー索敵範囲の色
    
    /// <summary>
    /// Because this is a const bool set to false, any branch guarded only by it is decided at
    /// compile time and never runs.
    /// </summary>
    public const bool  AutoPlayDefault                      = false;        // オート再生をデフォルトにするか（デバッグ用）
    public const float AutoPlaySearchRadiusTime             = 2.0f;	        // 攻防試行候補範囲の長さ

    public const float PoisonDamageTime = 30.0f;        // 毒ダメージ時間
    public const float PoisonDamageRate = 0.04f;        // 毒ダメージ率
    public const float PoisonDamageInterval1 = 2.0f;    // 毒ダメージ最初のインターバル
    public const float PoisonMinHPRate = 0.1f;          // 毒の最低HP

    /// <summary>
    /// The player's wound rate of 1.25 is larger than the enemy's 1.10.
    /// </summary>
    public const float WoundDamageTime = 60.0f;         // 深手ダメージ時間
    public const float WoundDamageRatePlayer1 = 1.25f;  // 深手ダメージ強化率（プレイヤー）
    public const float WoundDamageRateEnemy1 = 1.10f;   // 深手ダメージ強化率（敵）
    public const float CrackupTime = 30.0f;             // 解脱時間
    public const float SlowRate1 = 0.4f;                // スロー強度1
    public const float SlowTime = 30.0f;                // スロー時間
    public const float BlindTime = 10.0f;               // 盲目時間
    public const float ProvokeTime = 30.0f;             // 挑発時間
    public const float SilentTime = 30.0f;              // 静寂時間
    public const float StunTime = 10.0f;                // スタン時間
    public const float FrozenTime = 10.0f;              // 凍結時間
    public const float DeathCountTime = 10.0f;          // 死神カウント時間

    /// <summary>
    /// This is a ratio, not an HP amount: 0.3 stands for 30 percent of maximum HP.
    /// </summary>
    public const float LifeWarning = 0.3f;              // 瀕死の警告発生HP割合
    public const float ResurrectInvincibleTime = 5.0f;  // 復活後の無敵継続秒
    public const float NextWaveTime = 15.0f;            // 次の波に進む間隔
    public const float WaveDispTime = 2.0f;             // WAVE表示時間

    /// <summary>
    /// SummonHealRate equals WaveHeal above at 0.2, but the two are separate constants and can
    /// diverge.
    /// </summary>
    public const float SummonHealRate = 0.2f;           // 召喚の回復割合
    public const float SummonInvincibleTime = 1.5f;     // 召喚の無敵時間
    public const float SummonDamageRate = 0.5f;         // 召喚の攻撃割合
    public const float BossWarningTime = 1.5f;          // ボス警告時間
    public const float StrongEnemyWarningTime = 1.5f;   // 強敵警告時間
    public const float CounterWaitTime = 0.3f;          // カウンター後の待機時間

    public const float ProvokeStopTime = 1.0f;          // 挑発時の停止時間
    public const float ModelScale = 1.2f;               // モデル拡大率
    public const float DefaultModelScale = 1.0f;        // モデル標準拡大率
    public const float DefaultRiderModelScale = 0.9f;   // 騎兵モデル標準拡大率
    public const float DisableGroundTouchTime = 1.5f;       // 接地判定無効時間
    public const float DisableGroundTouchInterval = 0.5f;   // 接地判定無効間隔

    /// <summary>
    /// The summon gauge is an int that spans from the initial value 0 up to the maximum 10.
    /// </summary>
    public const int SummonGaugeMax = 10;               // 召喚ゲージ最大値
    public const int SummonDefaultGauge = 0;            // 召喚ゲージ初期値

    public const float ShimatoraBonusTimeFirst = 15.0f; // シマトラのボーナスタイムが開始する時間
    public const float ShimatoraBonusTime = 15.0f;	// シマトラのボーナスタイム

    /// <summary>
    /// This is an integer percentage, so 25 means 25 out of 100.
    /// </summary>
    public const int SummonThiefCharaREPercent = 25;    // レアの出る確率
    public const float SummonCoolTime = 3.0f;           // 盗賊召喚再使用待機時間
    public const float PlayerDeadStopTime = 1.0f;       // プレイヤー死亡時のストップ時間
    public const int PlayerAppearX = 6;                 // プレイヤーの登場位置（画面内）

    /// <summary>
    /// The battle point bonuses here are ints. SummonDamageBattlePointRate, at 1.2, is the one
    /// float rate in this group.
    /// </summary>
    public const int ChainBattlePoint = 1;              // コンボで敵を倒した場合の加算戦闘力
    public const int ThiefBattlePointBonus = 1;         // 盗賊が出た場合のボーナス戦闘力
    public const int ThiefKillBattlePointBonus = 12;    // 盗賊を倒した場合の加算戦闘力
    public const float SummonDamageBattlePointRate = 1.2f;  // 召喚のダメージ戦闘力に占める割合
    public const int SummonThiefHp = 1;                 // 逃げる盗賊のHPはこの数で割られてダメージが固定となる
    public const float SummonThiefEscapeTime = 7.0f;    // 盗賊の出現から逃げるまでのタイムリミット

    public const float GPThiefHpRate = 2.0f;            // GP召喚の逃げる盗賊のHP倍率

    /// <summary>
    /// AttackerChainAttackDown (2) is smaller than AttackerChainAttackCount (3).
    /// AttackerChainAttackRate is a multiplier of 2.0.
    /// </summary>
    public const int AttackerChainAttackCount = 3;      // 剣盾の連撃回数カット数
    public const float AttackerChainAttackRate = 2.0f;  // 剣盾の連撃威力 Normalの強撃の倍率を値とする
    public const int AttackerChainAttackDown = 2;       // 剣盾の連撃で敵を無力化する連撃回数

    public const float AttackerComboPushFollowPlayer = 0.90000004f;    // 攻防のプレイヤー移動時のPush値
    public const float AttackerComboPushFollowEnemy = 1.8000001f;     // 攻防の敵の移動をした場合のPush値

    /// <summary>
    /// In stages 1 and 2, the next-stage cancel time is shorter than the stiffness time. Stage 1 is
    /// 0.79125 against 1.45875, a gap of 0.6675 seconds. Stage 2 is 1.5 against 2.45875, a gap of
    /// 0.95875 seconds.
    /// </summary>
    public const float AttackerComboTime1 = 1.45875f;   // コンボ連撃1段目硬直時間
    public const float AttackerComboNextTime1 = 0.79125f;   // コンボ連撃1段目次段キャンセル可能時間
    public const float AttackerComboCoolTime1 = 1.04125f;   // コンボ連撃1段目クールタイム

    public const float AttackerComboTime2 = 2.45875f;   // コンボ連撃2段目硬直時間
    public const float AttackerComboNextTime2 = 1.50000f;   // コンボ連撃2段目次段キャンセル可能時間
    public const float AttackerComboCoolTime2 = 1.62500f;   // コンボ連撃2段目クールタイム

    /// <summary>
    /// Stage 3 has a stiffness time and a cool time but, unlike stages 1 and 2, no next-stage
    /// cancel constant.
    /// </summary>
    public const float AttackerComboTime3 = 1.95875f;   // コンボ連撃3段目硬直時間
    public const float AttackerComboCoolTime3 = 1.50000f;   // コンボ連撃3段目クールタイム

    /// <summary>
    /// The plain spear rate of 0.25 is far below the rider rush rates of 1.75 and 2.75 defined
    /// further down.
    /// </summary>
    public const float SpearAttackRate = 0.25f;         // 通常攻撃倍率
    public const float SpearPush = 1.8f;                // 通常攻撃Push値
    public const float SpearCoolTime = 1.2f;            // 通常攻撃クールタイム
    public const float SpearCenterLength = 2.5f;        // ランスの中心座標
    public const float SpearRadius = 0.75f;             // ランスの当たり半径

    /// <summary>
    /// From weakest to strongest, the rider attack rates are: weak rush 0.75 (below), normal rush
    /// 1.75, smash 2.75.
    /// </summary>
    public const float SpearRiderAttackRate = 1.75f;        // 通常評価突進連撃攻撃倍率
    public const float SpearRiderSmashAttackRate = 2.75f;   // 回転突進撃攻撃倍率
    public const int   SpearRiderAttackDown = 2;            // 突進攻撃2以上で敵を無力化
    public const float SpearMoveRate = 0.8f;                // ランス移動先倍率
    public const float SpearRiderAngle = 90.0f;             // ランスダイレクトアタック相手索敵角度
    public const float SpearRiderSmashAngle = 30.0f;        // ランス回転撃オート移動相手索敵角度

    /// <summary>
    /// The push values double at each rush stage: 0.5, then 1.0, then 2.0.
    /// </summary>
    public const float SpearComboPush1 = 0.5f;      // ランス突進1段目の押し出し値
    public const float SpearComboPush2 = 1.0f;      // ランス突進2段目の押し出し値
    public const float SpearComboPush3 = 2.0f;      // ランス突進3段目の押し出し値

    public const float WeakSpearRiderAttackRate = 0.75f;    // 弱体通常評価突進連撃攻撃倍率
    public const float WeakSpearCoolTime = 1.5f;            // 弱体突進連撃クールタイム
    
    /// <summary>
    /// With CrossbowAttackCount 3 and an interval of 0.3, the two gaps between shots add up to 0.6
    /// seconds, which is less than the 1.5 motion time. Each shot has a rate of 0.5, so three shots
    /// total 1.5. CrossbowPush is 0.0.
    /// </summary>
    public const float CrossbowChargeTime = 3.0f;           // 重弩・弩のチャージ時間
    public const float CrossbowMoveLength = 2.0f;           // 重弩・弩の移動距離
    public const float CrossbowAttackRate = 0.5f;           // 重弩・弩の個別弾威力
    public const float CrossbowAttackInterval = 0.3f;       // 重弩・弩の個別弾間隔
    public const int   CrossbowAttackCount = 3;             // 重弩・弩の攻撃回数
    public const int   CrossbowAttackDown = 1;              // 敵を無力化する為に必要な重弩・弩の攻撃回数
    public const float CrossbowPush = 0.0f;                 // 重弩・弩のPush値
    public const float CrossbowMotionTime = 1.5f;           // 重弩・弩のモーション時間

    public const float HeavyRushAttackRate = 2.0f;          // 怒涛の攻撃倍率
    public const float HeavyRushMotionTime = 0.55f;         // 怒涛のモーション時間
    public const float HeavyRushSpeedRate = 1.1f;           // 強突撃の移動速度・モーション倍率
    public const float HeavyRushBulletGuard = 0.5f;         // 強突撃弾ガード間隔

    public const int RiderChainTargetNum = 3;               // Riderの連撃対象数
    public const float RiderRushAttackRate = 1.0f;          // 撃突きの攻撃倍率
    /// <summary>
    /// Both rider combo times are 0.375, so the two steps together span 0.75 seconds.
    /// </summary>
    public const float RiderComboTime1 = 0.375f;            // 撃突きの連撃
    public const float RiderComboTime2 = 0.375f;            // 撃突きの連撃
    public const float RiderRushSelfPush = 0.3f;            // 撃突きの連撃ごとに自分を押し戻す値
    public const float RiderRushMotionSpeed = 1.7f;         // 撃突きの連撃モーション速度
    public const float RiderRushRadius = 2.0f;              // 強撃時の選択円

    /// <summary>
    /// The rider and the shooter both chain to 3 targets, but through two separate constants that
    /// can be tuned apart.
    /// </summary>
    public const int ShooterChainTargetNum = 3;             // Shooterの連撃対象数
    public const float ShooterChainAttackRate = 1.25f;      // 射撃連射の攻撃倍率
    public const int BowDummyNum = 2;                       // 連射のダミー数
    public const float BowShotSpeed = 12.0f;                // 弓矢スピード
    public const float GunShotSpeed = 20.0f;                // 銃矢スピード
    /// <summary>
    /// This is defined from StrongBowBulletRadius, so it equals 1.8 and follows any change to that
    /// constant. The compiler resolves a const that refers to another const at compile time.
    /// </summary>
    public const float BowAttackChainRange = StrongBowBulletRadius; // 強弓の連射判定で数える範囲

    /// <summary>
    /// The rider damage rate is higher against shooting (1.5) than against attacking (1.2).
    /// </summary>
    public const float AttackerRiderDamageRate = 1.2f;      // 攻撃時の騎兵の攻撃倍率
    public const float ShooterRiderDamageRate = 1.5f;       // 射撃時の騎兵の攻撃倍率

    public const float RewriterAttackRate = 0.5f;           // 記憶改竄の減数率

    public const float SkillChainTime = 1.0f;               // スキル受付け時間


    /// <summary>
    /// EnemyRunSpeed is 4.0, which is faster than every player move speed defined above.
    /// </summary>
    public const float EnemyFollowTime =        7.0f;	    // 追尾時間
    public const float EnemyRunSpeed =          4.0f;	    // 走り移動速度  

    /// <summary>
    /// The guard motion time of 0.5 is longer than the guard cool time of 0.3.
    /// </summary>
    public const float AttackerGuardMotionTime = 0.5f;	    // 攻撃ガードモーション時間
    public const float AttackerGuardCoolTime = 0.3f;	    // 攻撃ガードクールタイム

    /// <summary>
    /// The return range runs from 0.2 to 0.8 of HP, a span of 0.6. RETURN_AI_HP_TIME gives 5.0
    /// seconds for that change.
    /// </summary>
    public const float RETURN_AI_HP_START_RATE  = 0.2f;     // HP割合戻り開始割合
    public const float RETURN_AI_HP_FINISH_RATE = 0.8f;     // HP割合戻り終了割合
    public const float RETURN_AI_HP_TIME        = 5.0f;     // この秒数で増減

    /// <summary>
    /// An HP fraction of 0.5, which is half of maximum HP.
    /// </summary>
    public const float SLIDE_AI_HP_RATE = 0.5f;         // HP割合スライド向き転換割合

    /// <summary>
    /// This table has 27 entries: three for players and 24 for enemies. Player entries set _jobType
    /// and leave _aiType unset, while enemy entries set _aiType and leave _jobType unset, so a
    /// matching entry is told apart by _charaType together with one of those two. Among the
    /// players, only the Shooter entry adds AdjustLine and AttackLine. Every list starts with
    /// MoveProvoke except the Escape entry, whose only state is MoveEscape.
    /// </summary>
    public static readonly BehaviorStateData[] _BehaviorStateDataArray =
    {
        // Player
        new BehaviorStateData()
        {
            // The Attacker and Rider player entries hold the same six states in the same order.
            _charaType	= CharaType.Player,
            _jobType	= JobType.Attacker,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AutoPlay,
                BehaviorState.MoveToTarget,
                BehaviorState.MoveToEnemy,
                BehaviorState.AttackNear,
                BehaviorState.SaveField,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Player,
            _jobType	= JobType.Rider,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AutoPlay,
                BehaviorState.MoveToTarget,
                BehaviorState.MoveToEnemy,
                BehaviorState.AttackNear,
                BehaviorState.SaveField,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Player,
            _jobType	= JobType.Shooter,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AutoPlay,
                BehaviorState.MoveToTarget,
                BehaviorState.MoveToEnemy,
                BehaviorState.AttackNear,
                BehaviorState.AdjustLine,
                BehaviorState.AttackLine,
                BehaviorState.SaveField,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Walk,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Stop,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Heal,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Guard,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveGuard,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Weak,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.MoveWeak,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Avoid,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.MoveAvoid,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Around,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.MoveAround,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Job,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.MoveJob,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },
        
        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Near,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.MoveNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },
        
        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Far,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.MoveFar,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Return,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.MoveReturn,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Escape,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveEscape,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Slide,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.MoveSlide,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Support,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.MoveSupport,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.HitAndAway,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.MoveAway,
                BehaviorState.AttackNear,
                BehaviorState.MoveStraight,
                BehaviorState.MoveNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Shoot,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLineAuto,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Step,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveStep,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Invader,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveInvader,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Turn,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveTurn,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.SlideLine,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveSlideLine,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.Cut,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackNear,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
                BehaviorState.MoveCut,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType  = CharaType.Enemy,
            _aiType		= AIType.Animal,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackAnimal,
                BehaviorState.MoveAnimalBack,
                BehaviorState.AttackNear,
                BehaviorState.MoveFollow,
                BehaviorState.MoveToEndLine,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.BossStop,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

        new BehaviorStateData()
        {
            _charaType	= CharaType.Enemy,
            _aiType		= AIType.BossAround,
            _states		= new BehaviorState[]
            {
                BehaviorState.MoveProvoke,
                BehaviorState.MoveAround,
                BehaviorState.AttackLine,
                BehaviorState.MoveFollow,
            },
        },

    };

    /// <summary>
    /// バトルBGM情報
    /// </summary>
    public static readonly BattleBGM[] _battleBGMList =
    {
        new BattleBGM()
        {
            // The IDs run from 1 to 4 in array order, so each entry's index is its _bgmID minus
            // one. Entries 1 and 2 share the same boss loop.
            _bgmID		= 1,
            _mainLoop	= "BGM_BATTLE_01",
            _bossLoop	= "BGM_BOSS_01"
        },

        new BattleBGM()
        {
            _bgmID		= 2,
            _mainLoop	= "BGM_BATTLE_02",
            _bossLoop	= "BGM_BOSS_01"
        },
        
        new BattleBGM()
        {
            _bgmID		= 3,
            _mainLoop	= "BGM_event_battle_01",
            _bossLoop	= "BGM_event_bossbattle_01"
        },

        new BattleBGM()
        {
            _bgmID		= 4,
            _mainLoop	= "BGM_LAST_BATTLE",
            _bossLoop	= "BGM_LAST_BOSS"
        },
    };

    /// <summary>
    /// リピート情報
    /// </summary>
    public static readonly RepeatEnemy[] _repeatEnemyList =
    {
        new RepeatEnemy()
        {
            // The five windows are each 5 seconds wide and touch end to end from 0 to 25. Each
            // _minTime equals the previous entry's _maxTime, so a time of exactly 5.0 falls on the
            // edge of both ID 1 and ID 2.
            _repeatID   = 1,
            _minTime    = 0.0f,
            _maxTime    = 5.0f
        },

        new RepeatEnemy()
        {
            _repeatID   = 2,
            _minTime    = 5.0f,
            _maxTime    = 10.0f
        },

        new RepeatEnemy()
        {
            _repeatID   = 3,
            _minTime    = 10.0f,
            _maxTime    = 15.0f
        },

        new RepeatEnemy()
        {
            _repeatID   = 4,
            _minTime    = 15.0f,
            _maxTime    = 20.0f
        },

        new RepeatEnemy()
        {
            _repeatID   = 5,
            _minTime    = 20.0f,
            _maxTime    = 25.0f
        }
    };

    /// <summary>
    /// 攻撃フラグを加算する
    /// </summary>
    static public int AddAttackFlag( int val, AttackFlag flag )
    {
        // This sets the bit at the flag's numeric position. For example, a flag with value 3 ORs
        // in 1 << 3 = 8, and a mask of 1 becomes 9. C# masks the shift count to its low five bits,
        // so only flag values from 0 to 31 map to distinct bits.
        return ( val | ( 1 << (int)flag ) );
    }

    /// <summary>
    /// 攻撃フラグを減算する
    /// </summary>
    static public int RemoveAttackFlag( int val, AttackFlag flag )
    {
        // This clears one bit with AND NOT and leaves the others as they are. For example, a mask
        // of 9 with flag 3 gives 9 & ~8 = 1. Removing a bit that is already clear returns the mask
        // unchanged.
        return ( val & ~( 1 << (int)flag ) );
    }

    /// <summary>
    /// 攻撃フラグを取得する
    /// </summary>
    static public bool GetAttackFlag( int val, AttackFlag flag )
    {
        // This returns true when the flag's bit is set. It is the counterpart of AddAttackFlag and
        // uses the same position rule.
        return ( ( val & ( 1 << (int)flag ) ) != 0 );
    }

    /// <summary>
    /// ガードフラグを加算する
    /// </summary>
    static public int AddGuardFlag( int val, GuardFlag flag )
    {
        // This is the same bit rule as AddAttackFlag, applied to GuardFlag values.
        return ( val | ( 1 << (int)flag ) );
    }

    /// <summary>
    /// ガードフラグを取得する
    /// </summary>
    static public bool GetGuardFlag( int val, GuardFlag flag )
    {
        // This tests one GuardFlag bit. A mask built from AttackFlag values gives meaningless
        // answers here, because only the numeric position is compared.
        return ( ( val & ( 1 << (int)flag ) ) != 0 );
    }

    /// <summary>
    /// アビリティ対象フラグを加算する
    /// </summary>
    static public int AddAbilityTargetFlag(int val, AbilityTarget flag)
    {
        // This ORs in the bit at the AbilityTarget value's position, so adding the same target
        // twice leaves the mask unchanged.
        return (val | (1 << (int)flag));
    }

    /// <summary>
    /// アビリティ対象フラグを取得する
    /// </summary>
    static public bool GetAbilityTargetFlag(int val, AbilityTarget flag)
    {
        // This returns true when the AbilityTarget bit is set. A mask of 0 returns false for every
        // target.
        return ((val & (1 << (int)flag)) != 0);
    }

    /// <summary>
    /// 攻撃フラグ文字列を返す
    /// </summary>
    public static string getAttackFlagString(int attack_flag)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        // The loop runs while bits remain or until 32 steps, so every bit of an int is visited.
        // The shift is done on the unsigned value, so the sign bit is not kept and attack_flag
        // reaches zero within 32 steps for any input, negative values included.
        for (int i = 0; attack_flag != 0 || i < 32; attack_flag = (int)((uint)attack_flag >> 1), i++)
        {
            // Only bit positions 0 to 29 are turned into names, so set bits 30 and 31 are walked
            // but add no text.
            if ((attack_flag & 1) != 0 && i < 30)
            {
                // Casting i to AttackFlag and calling ToString gives the member's name. If no
                // member has that value, it gives the number as text instead.
                text.Append(((AttackFlag)i).ToString());
                text.Append(" ");
            }
        }
        // Each name is followed by a space, so a non-empty result ends with one, and a mask of 0
        // gives an empty string.
        return text.ToString();
    }

    /// <summary>
    /// ガードフラグ文字列を返す
    /// </summary>
    public static string getGuardFlagString(int guard_flag)
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();
        // Same walk as the attack flag printer: at least 32 steps, and it keeps going while bits
        // remain. The shift is done on the unsigned value, so a negative guard_flag also reaches
        // zero within 32 steps.
        for (int i = 0; guard_flag != 0 || i < 32; guard_flag = (int)((uint)guard_flag >> 1), i++)
        {
            // Only guard bit positions 0 to 20 are named, so any higher set bit is skipped.
            if ((guard_flag & 1) != 0 && i < 21)
            {
                text.Append(((GuardFlag)i).ToString());
                text.Append(" ");
            }
        }
        return text.ToString();
    }

    /// <summary>
    /// フラグをstringで返す
    /// </summary>
    public static string getEnumFlagString<T>(T enum_flag, System.Type enum_type)
              where T : System.IFormattable, System.IConvertible, System.IComparable, System.IComparable<T>, System.IEquatable<T>
    {
        // This works only when T is int or long. Any other numeric type, such as short or uint,
        // matches neither branch and returns an empty string.
        System.Text.StringBuilder text = new System.Text.StringBuilder();

        // The number of enum values is used only as the minimum number of loop steps. Names are
        // still looked up by bit position, not by value.
        System.Array EnumValues = System.Enum.GetValues(enum_type);

        // The value is boxed to test its runtime type, because the generic constraints alone do
        // not say whether T is 32 or 64 bits.
        if ((object)enum_flag is System.Int32)
        {
            int intEnum_flag = System.Convert.ToInt32((object)enum_flag);
            // Negative masks are rejected first. That makes the signed right shift below safe,
            // because a non-negative value reaches zero and the loop ends.
            if (intEnum_flag < 0) return string.Empty;

            // The loop runs until no bits remain and at least as many steps as the enum has
            // values. For example, a mask of 5 sets bits 0 and 2, so it yields the names of the
            // enum values 0 and 2.
            for (int i = 0; intEnum_flag != 0 || i < EnumValues.Length; intEnum_flag >>= 1, i++)
            {
                if ((intEnum_flag & 1) != 0)
                {
                    // Enum.GetName takes the bit index as the enum value. When no member has that
                    // value it returns null, and appending null adds nothing, so only the space is
                    // written.
                    text.Append(System.Enum.GetName(enum_type, i));
                    text.Append(" ");
                }
            }
        }
        else if ((object)enum_flag is System.Int64)
        {
            // The 64-bit branch follows the same rules, including returning an empty string for a
            // negative value.
            long longEnum_flag = System.Convert.ToInt64((object)enum_flag);
            if (longEnum_flag < 0) return string.Empty;

            // The step counter i stays an int, but the loop ends once the long value is zero and i
            // has passed the number of enum values.
            for (int i = 0; longEnum_flag != 0 || i < EnumValues.Length;
                    longEnum_flag >>= 1, i++)
            {
                if ((longEnum_flag & 1) != 0)
                {
                    text.Append(System.Enum.GetName(enum_type, i));
                    text.Append(" ");
                }
            }
        }
        // The result ends with a space when any name or blank was written, and it is an empty
        // string for a mask of 0 on an enum with no values.
        return text.ToString();
    }
}
