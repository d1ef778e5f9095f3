using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアル用マネージャー.
/// バトルの特定の動作を止める等の機能を持っています.
/// </summary>
public class BattleTutorialManager : SingletonMonoBehaviour<BattleTutorialManager> {

	/// <summary>
	/// チュートリアルフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsTutorial = false;

	/// <summary>
	/// チュートリアルバトル用フラグ.
	/// </summary>
	[NonSerialized]
	public bool IsDemoBattle = false;


	/// <summary>
	/// バトルスキップフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsSkipBattle = false;

	/// <summary>
	/// ルーレット消去フラグ.
	/// </summary>
	[NonSerialized]
	public bool IsRouletteDisable = false;

	/// <summary>
	/// ルーレットチートフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsRouletteCheat = false;

	/// <summary>
	/// ウェーブ停止フラグ.
	/// </summary>
	[NonSerialized]
	public bool IsWaveStop = false;


	#region キャラ操作拒否.

	/// <summary>
	/// チュートリアルキャラのAIを止めるフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsPauseAI = false;
	//再生中のチュートリアルキャラリスト.
	List<CharaBehavior> _pauseAICharas;

	/// <summary>
	/// 指定キャラのAIを止める.
	/// </summary>
	public void AddPauseAIChara(CharaBehavior chara)
	{
		// The list is created on first use. Adding the same character twice is ignored, so one
		// Remove is enough to release it.
		if(_pauseAICharas == null)
			_pauseAICharas = new List<CharaBehavior>();
		if(!CheckPauseAIChara(chara))
			_pauseAICharas.Add(chara);
	}
	/// <summary>
	/// 指定キャラのAIを戻す.
	/// </summary>
	public void RemovePauseAIChara(CharaBehavior chara)
	{
		if(_pauseAICharas != null)
			_pauseAICharas.Remove(chara);
	}
	/// <summary>
	/// 指定キャラのAIを止めているか確認する.
	/// </summary>
	public bool CheckPauseAIChara(CharaBehavior chara)
	{
		if(_pauseAICharas != null)
			return _pauseAICharas.Contains(chara);
		return false;
	}

	/// <summary>
	/// フリック操作での使用を抑制するフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsFlickDisable = false;

	/// <summary>
	/// サモンスロットでのサモン使用を抑制するフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsSummonDisable = false;

	/// <summary>
	/// UI上のムソウアバターを止めるフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsMusouDisable = false;


	/// <summary>
	/// タッチ主人公フラグ.
	/// </summary>
	[NonSerialized]
	public bool IsTouchDisable = false;

	/// <summary>
	/// ドラッグ主人公フラグ.
	/// </summary>
	[NonSerialized]
	public bool IsDragDisable = false;

	/// <summary>
	/// ポーズ操作で使用を抑制するフラグ.
	/// </summary>
	[NonSerialized]
	public bool IsPauseDisable = false;

	/// <summary>
	/// シューター弓の攻撃をストップさせる.
	/// </summary>
	[NonSerialized]
	public bool IsShooterStop = false;


	/// <summary>
	/// 押している状態を強制的に継続させる.
	/// </summary>
	[NonSerialized]
	public bool IsHolding = false;

	/// フリック等の動作のキャンセルフラグはInputManagerから行うこと.

	#endregion

}
