
/// <summary>
///
/// 本クラスをモデルとして箱庭で定義したクラスを生成する
///
/// </summary>
public enum AbilityAddType
{
	/// <summary>
	/// Implicit values run in declaration order, from Live=0 to Special=8.
	/// </summary>
	Live,		// ライブ
	Hero,		// 英雄
	Enemy,		// 敵
	Weapon,		// 武器
	Extra,		// エキストラ
	GreatBattle,// グレイトバトル
	Potential,	// 開花
	Rule,		// ルール
	Special,	// スペシャル
}

public enum AbilityCharaType
{
	Both,		// 両方
	Live,		// ライブ
	Hero,		// 英雄
}

/// <summary>
/// The numbers in the comments match the implicit values: HpLower is 1 and EvenWave is 23.
/// </summary>
public enum AbilityCondition
{
	None = 0,

	HpLower,				// 1-自分のHPが閾値以下
	HpHigher,				// 2-自分のHPが閾値以上
	NearEnemy,				// 3-自分から一番近い相手までの距離が閾値以下
	TimeBefore,				// 4-戦闘開始から経過時間（秒）が閾値以下
	TimeAfter,				// 5-戦闘開始から経過時間（秒）が閾値以上
	Target,					// 6-ターゲットが指定CID
	PositionBackCid,		// 7-指定CIDキャラが自分より1歩後ろ
	FinalWave,				// 8-戦闘最終Waveに遷移した
	BadStatus,				// 9-自分が指定状態異常
	FixHpLower,				// 10-自分のHPが指定数以下
	FixHpHigher,			// 11-自分のHPが指定数以上
	NearAttack,				// 12-自分から一番近い攻撃可能な相手までの距離が閾値以下
	PositionLeft,			// 13-自分が敵陣側
	PositionRight,			// 14-自分が味方陣
	AliveEnemyLower,		// 15-生存敵数が閾値以下
	AliveEnemyHigher,		// 16-生存敵数が閾値以上
	DeadEnemyLower,			// 17-死亡敵数が閾値以下
	DeadEnemyHigher,		// 18-死亡敵数が閾値以上
	EnesetRateLower,		// 19-生存敵の現在HP割合が閾値以下
	EnesetRateHigher,		// 20-生存敵の現在HP割合が閾値以上
	RangeIn,				// 21-ターゲットまでの距離が閾値以内
	OddWave,				// 22-奇数Waveである
	EvenWave,				// 23-偶数Waveである
	/// <summary>
	/// Numbering restarts at 100, so RevenantTarget is 101 and GreatBattle is 106.
	/// </summary>
	RevenantCid = 100,		// 空想顕現者中、指定cidの数が閾値以上
	RevenantTarget,			// 空想顕現者中、指定Targetの数が閾値以上
	RevenantTargetPartyLower, // 空想サポーター中、指定Targetの数が指定人数以下のWave数が閾値以上
	WeaponType,				// 指定したWeaponTypeの数が閾値以上
	MainQuestTarget,		// 指定したターゲット　MainQuest
	QuestID,				// 指定クエストIDに含まれているかどうか
	GreatBattle,			// 味方駐留か敵駐留か
}

// 対象指定条件
public enum AbilityFirstTarget
{
	/// <summary>
	/// None is 0, so the rank numbers in the comments equal the values 1 to 6.
	/// </summary>
	None,
	HpRateLowest,	// 1位-HPが一番低い対象
	HpRateHighest,	// 2位-HPが一番高い対象
	AtkLowest,		// 3位-攻撃力が一番低い対象
	AtkHighest,		// 4位-攻撃力が一番高い対象
	LvLowest,		// 5位-レベルが一番低い対象
	LvHighest,		// 6位-レベルが一番高い対象
}

// スキル対象範囲
public enum AbilityScopeType
{
	//--------------------------------
	// 対象指定なし
	//--------------------------------

	// 自分自身のみ
	Self = 0,

	// 味方全員にかけるスキル
	Party,

	// 味方全員にかけるスキル
	IgnoreHelperParty,

	// 味方全員にかけるスキル
	IgnoreSelfParty,

	// 敵全員にかけるスキル
	Enemy,

	// 自分と敵全員にかけるスキル
	SelfAndEnemy,

	// 対象者に0体目、B,2,3,4体目に1,2,3,4効果を付与する
	Effect0Self1234Enemy,

	// 自分に0体目、B,2,3,4体目に1,2,3,4効果を付与する
	Effect0Self1234Party,

	// 自分に0体目、B,2体目に1,3,4効果を付与する
	Effect0Self1Party2Enemy,

	// 自分に0体目
	Effect0Self1234IgnoreSelfParty,

	//--------------------------------
	// 対象指定あり
	//--------------------------------

	// 援軍
	Helper,

	// 改変
	Rewriter,

	// 空想顕現
	Revenant,
	
	/// <summary>
	/// These follow Revenant=12 and take the values 13 to 22; All stays 99.
	/// </summary>
	Effect0Self12Party34Enemy,
	Effect0Self123Party4Enemy,
	Effect01Self23Party4Enemy,
	Effect012Self3Party4Enemy,
	Effect012Self34Party,
	Effect012Self34Enemy,
	Effect012Party34Enemy,
	Effect0123Self4Party,
	Effect0123Self4Enemy,
	Effect01Self234Party,
	
	// 全体
	All = 99,
}

// スキルタイプ
public enum AbilitySkillType
{
	/// <summary>
	/// Values are implicit up to Crossbow; each group below restarts at its own hundreds or
	/// thousands base.
	/// </summary>
	None = 0,

	AttackFlag,                // 状態異常
	GuardFlag,                 // ガード属性付与
	ParamUp,				   // パラメータ上昇、指定人数
	ParamUpPartyTargetCount,   // パーティ人数增加
	ParamUpEnemyCount,         // 敵人数増加
	Heal,                      // 回復
	Regenerate,                // リジェネ
	WaveHealUp,                // Wave後回復上昇
	KillHeal,                  // ターゲットキル後回復
	Drain,                     // ドレイン
	/// <summary>
	/// Dummy01 and Dummy02 hold their places so later implicit values do not shift.
	/// </summary>
	Dummy01,                   // ドレイン回復
	HealInvert,                // 反転回復
	Resurrection,              // 復活
	BadStatus,                 // 状態異常
	AttackUpTarget,            // 攻撃力上昇指定キャラ
	AttackUpSpecific,		   // 攻撃力上昇武器特効
	DefenseUpTarget,           // 防御力上昇指定キャラ
	BulletGuard,               // 弾屏蔽追加
	RushEffect,                // ラッシュ発生追加
	AddRoulette,               // ルーレット発生追加
	SummonTimeBoost,           // 召喚ゲージ加速
	AlwaysHeal,                // 常時回復
	ResurrectTarget,           // 特定キャラ復活
	ResurrectSelf,             // 自分復活
	DownSpeed,                 // 移動速度ダウン
	KnockBackAttack,           // ノックバック攻撃追加
	KnockBackShot,             // ノックバック射撃追加
	MoveShot,                  // 移動射撃追加
	LeftAttackUp,              // 攻撃力左上昇
	LeftDefenseUp,             // 守備力左上昇
	QuickAxisMove,             // Y軸移動加速
	AttackParamUp,             // 攻撃力上昇（パラメータ補正）
	KillUp,                    // 討伐數増加
	RushSpear,                 // 槍ラッシュ発生追加
	AttackFlagTarget,		   // 状態異常付与指定キャラ
	AttackDownTarget,		   // 攻撃力ダウン指定キャラ
	RescueHeal,				   // レスキュー対象回復
	Berserk,				   // 狂乱
	BulletGuardDisable,		   // 弾屏蔽無効追加
	Funnel,					   // ドローン追加
	NormalAttackUp,            // 通常攻撃力上昇
	NormalShotUp,              // 通常射撃力上昇
	Smash,				       // スマッシュ発動追加
	PlayerDeadCount,	       // 死亡数を参照 TargetIDを見る
	EnemyDeadHeal,		       // ウィンターフェスコラボエネミーキル時回復
	EnemyDeadUp,			   // ウィンターフェスコラボエネミーキル数で攻撃上昇
	RushUp,					   // ラッシュ時攻撃力上昇
	Rush,					   // ラッシュ攻撃回数アップ
	SummonHeal,                // 召喚時回復
	Job,                       // Job
	RevenantCount,			   // 顕現した数を参照する
	SummonUp,                  // 召喚数増加
	Haste,					   // ヘイストステートかつラッシュ時
	AuraChange,				   // オーラ変更
	BgmChange,				   // BGM変更
	RangeCount,				   // 範囲にいる敵、味方の数で判定
	SpearEffect,			   //スタン回復、ドレイン、攻撃力低下し
	SpearRotate,			   // スピア指定時の周囲攻撃のカウントアップ
	SpearSmash,				   // スピア指定時のスマッシュ発動追加
	Dummy02,				   // 発動波数増加 壊さない様にダミー
	TargetCid,				   // 指定キャラの数を数える
	TargetBadStatus,		   // 指定状態異常の数を数える
	BadStatusEffect,		   // 状態異常のパラメータを変更する
	ChangeHealRate,			   // 回復率を変更する
	AlwaysBadStatus,		   // 召喚後常時状態異常を付与する
	SupportShotUp,			   // サポート射撃の威力を上げる
	SummonAdd,				   // 召喚を複数にする
	Range,					   // 使用武器で範囲を変える
	RangeCountFirst,		   // 範囲内ターゲット数。HitPoint0専用で出したいところから攻撃が出たら扱える。
	SlipDamage,				   // スリップダメージ付与
	RangeSlipDamage,		   // 一回の範囲攻撃で状態異状を付与
	RangeParamUp,			   // パラメータ上昇 範囲にいる敵個人
	HitUp,						// 弾当たり
	SummonCostDown,				 // 召喚コストダウン
	SummonTimeAdd,					// 召喚時間増加
	RouletteSpeed,					// ルーレットスピードダウン
	SummonMaxUp,					// 召喚最大数
	RewriterAttackRate,				// 改変と攻撃力参照
	HeavyKight,						// 無敵・大盾
	Crossbow,


	// 女の子アクションスキル ------------------
	PatienceAction=100,
	/// <summary>
	/// Counts on from PatienceAction=100, so CounterAction is 101.
	/// </summary>
	CounterAction,		// カウンター
	DashAction,			// ダッシュ
	DanceAction,		// 踊る
	RejectAction,		// 弾き飛ばし
	ProvokeAction,		// 挑発
	JumpAttackAction,	// 飛び越えアタック
	BackStepAction,		// 距離
	SupportShotAction,	// サポート射撃
	RockBreakAction,	// 岩砕き
	ShieldAction,		// カバー
	HealAction,			// 回復
	DashAttackAction,	// ダッシュ攻撃
	RopeAction,			//ロープ
	Boomerang,			//ブーメーラン

	// 男の子通常攻撃スキル -------------------
	ComboAttack = 200,	// 連撃
	/// <summary>
	/// Counts on from ComboAttack=200, so RemoteShot is 219.
	/// </summary>
	SpinAttack,			// 回転攻撃
	DashAttack,			// ダッシュ攻撃
	NormalShot,			// 射撃
	Laser,				// 光線
	RepeatAttack,		// 通常攻撃複数回連続
	RepeatShot,		// 射撃複数回連続
	NormalAttack,		// 攻撃
	Chabudai,			// ちゃぶ台
	AllDirShot,			// 全方位射撃
	FallRock,			// 岩を落とす
	ExplosionShot,		// 爆発弾
	CycloneAttack,		// 竜巻
	SwordBeam,			// 剣ビーム
	KnockOut,			// 吹き飛ばし
	PenetrateShot,		// 貫通弾
	ScatterShot,		// 拡散弾
	DoubleSword,		// ツインソード
	XmasShot,			// メリーゴーランド
	RemoteShot,			// リモート赤

	// 夢幻 ---------------------------
	MusouAttack = 300,	// 夢幻攻撃

	/// <summary>
	/// Every Musou value from here on is set explicitly, leaving gaps after 300.
	/// </summary>
	MusouHeal = 330,		// 夢幻回復
	MusouResurrection = 331,// 夢幻復活
	MusouSummon = 340,		// 夢幻召喚
	MusouStatus = 350,		// ステータス依存付与
	MusouPowerUp = 351,		// パワーアップ
	MusouKnockback = 352,	// ノックバック

	SuicideBomb = 400,	// 特攻
	MusouGuard = 401,			// 夢幻護衛
	Invisible = 402,		// 透明消えるだけ
	Combo3 = 403,			// コンボ３
	Metal = 404,			// 金属化 残コストと今回入ったコストを参考にダメージ変化
	/// <summary>
	/// FlagMax is 405, one past Metal.
	/// </summary>
	FlagMax = 405,

	// アニマルメールアビリティ---------------
	Money = 1000,			// コイン
	/// <summary>
	/// Mail abilities run from 1000 to 1007.
	/// </summary>
	UserExperience = 1001,	// 主人公経験値
	CardExperience = 1002,	// カード経験値
	SellCard = 1003,		// カード売却
	ComposeCard = 1004,		// 合成
	Treasure = 1005,		// お宝
	CardExperienceAll = 1006,	// カード経験値マックス
	AncestorMatchingUp = 1007,  // 上杉謙信支援ボーナス効果

	// グレートバトルアビリティ -------------
	GreateBattleLv = 2000,	// レベルのブレ
	/// <summary>
	/// Great Battle abilities run from 2000 to 2004.
	/// </summary>
	GreateBattleTokenUp = 2001,	// 報酬トークン倍率
	GreateBattleLifeUp = 2002,	// 拠点耐久値上昇
	GreateBattleClearLv = 2003,	// 必要討伐指数倍率
	GreateBattleTreasureTokenUp = 2004,	// お宝トークン
}

public enum AbilityTarget
{
	/// <summary>
	/// Implicit values run from Male=0 to WorldIbunroku=15.
	/// </summary>
	Male,
	Female,
	JobAttacker,
	JobRider,
	JobShooter,
	WorldYorozu,
	WorldSengoku,
	WorldRoma,
	WorldThreeKingdoms,
	WorldHundredWar,
	WorldSyunjyu,
	WorldBakumatsu,
	JobGolem,
	Rewriter,
	Revenant,
	WorldIbunroku,
}

// アビリティ種類
public enum AbilityType
{
	/// <summary>
	/// The implicit values run 0 to 8; RewiterSkill is set apart at 101.
	/// </summary>
	None = 0,
	Attack,
	Field,
	Action,
	Musou,
	Always,
	PotentialHp,
	PotentialAtk,
	Special,
	RewiterSkill = 101,
}

// 属性
public enum AttackFlag
{
	/// <summary>
	/// Implicit values reach 19 at Dummy005, so Laser=20 continues the sequence without a gap.
	/// </summary>
	Poison = 0,	// 毒
	Wound,		// 出血
	Crackup,	// 骨折
	Slow,		// スロウ
	Blind,		// 失明
	Provoke,	// 挑発
	Silent,		// 沈黙
	Stun,		// スタン
	Frozen,		// 凍結
	DeathCount,	//	デスカウント
	KnockbackSide,		// 受けた弾からのみベクトル算出
	Dummy009,	//
	Dummy010,	//
	RejectBreak,	// 弾けない
	GuardBreak,	// ガード崩し
	CounterBreak,	// カウンター崩し
	Dummy002,	// 受けた弾からのみベクトル算出
	Dummy003,	// 受けた弾からのみベクトル算出
	Dummy004,	// 弾にぶつかる
	Dummy005,	// 触ったら相手にぶつかる
	Laser=20,	// レーザー
	KnockbackXAxis,	// X軸にノックバック
	KnockbackFix,	// ダメージでノックバックしない
	KnockbackBullet,// 弾によるノックバック
	NoKnockback,	// ダメージでノックバックしない
	IsBullet,		// 攻撃が弾
	IsPoison,		// 毒攻撃はDecomなし
	SupportShot,	// サポート射撃
	Musou,			// 夢幻
	Geigeki,		// 迎撃
	/// <summary>
	/// Max is 30, the count of flags before it; a new flag goes above Max to keep this true.
	/// </summary>
	Max,			// 最大	最大値を取る際に利用するため、最後に配置しておいてください
}

