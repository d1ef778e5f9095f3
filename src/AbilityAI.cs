using UnityEngine;

/// <summary>
/// Members take implicit values from 0 in order, so inserting one shifts every later value.
/// </summary>
public enum AITargetType
{
	Random,				// ランダムに対象を選択
	Near,				// 自分から近い対象を優先的に選択
	Far,				// 自分から遠い対象を優先的に選択
	LowHp,				// HPが低い対象を優先的に選択
	HighHp,				// HPが高い対象を優先的に選択
	Support,			// 光石持ち更餡を優先的に選択
	Job,				// JOB
	Revenant,			// 空想顕現
	GuardKnockOut,		// 顕現親衛隊出落とし
}

/// <summary>
/// None is 0, the default value of an unset field.
/// </summary>
public enum AIType
{
	None,		// 未設定
	Walk,		// ランダムに移動
	Stop,		// 動かない
	Guard,		// 顕現味方親衛隊
	Heal,		// 味方が減ったら顕現者に近寄る
	Around,		// 決まった位置を回る
	Avoid,		// 天敵から逃げ続ける
	Weak,		// 弱いやつから狙う
	Job,		// JOB
	Return,		// 出撃位置に帰還
	Slide,		// 開始地点を中心に左右のどっちかの四角を滑る
	Support,	// 光石保持者に向かう
	Escape,		// 顕現者から少し離れて待機
	HitAndAway,	// 殴っては敵から離れる
	Near,		// 近くにいる敵
	Far,		// 遠くにいる敵
	Shoot,		// 遠距離攻撃
	Step,		// 歩く射程が短いと移動距離に反映される
	Turn,		// 体の向いた方向に移動
	SlideLine,	// 決まったラインを往復
	Cut,		// 敵の最大攻撃インデックスを使って攻撃
	Invader,	// 侵入専用
	Animal,		// 動物
	BossStop,	// ボス用
	BossAround,	// ボス用
}
