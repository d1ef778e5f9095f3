/*
 * Describes each daily battle and remembers the one the player last entered. daDailyBattle keeps a
 * list of DailyBattleSetting and looks entries up by id. EnterDailyBattle stores the id and
 * difficulty and sets the result to Giveup, and ExitDailyBattle later overwrites that result. The
 * result therefore reads as Lose until exit passes a winning one. The lookup methods find the
 * setting by the stored id, then find the eneset_list entry whose difficulty matches the stored
 * difficulty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;


public class DailyBattleSetting : IBodyTargetData {
	public enum SubType
	{
		Subjugation	= 0,	// 討伐求王
		Chip		= 1,	// チップ
		Money		= 2,	// お金
		Exp			= 3,	// 経験値
		Ecube		= 4,	// エクキューブ
	}
	
	public enum BattleType
	{
		DAILY_SUNDAY = 1,
		DAILY_MONDAY = 2,
		DAILY_TUESDAY = 3,
		DAILY_WEDNESDAY = 4,
		DAILY_THURSDAY = 5,
		DAILY_FRIDAY = 6,
		DAILY_SATURDAY = 7,
		DAILY_HOLIDAY = 8,
	};
	
	public class RewardInfo {
		public TreasureKind type;
		public int id;
		public int val;
	}

	public int id;
	public string name;
	public EventEnesetInfo[] eneset_list;
	public string gadget_img;
	public string info_img;
	public string main_img;
	public RewardInfo[] reward_list;
	public int[] hero_character;

	public EventClearCondition clear_type;
	public BattleType type;
	public SubType sub_type;
	/// <summary>
	/// Keyed by id alone, widened to long, so two settings with the same id share a key.
	/// </summary>
	public long _uniqueKey { get { return (long)id; } }
	
}

public class daDailyBattle {
	private BattleResult mLastPlayedDailyBattleResult;

	/// <summary>
	/// Stays -1 until EnterDailyBattle runs, so until then the lookups only match a setting whose
	/// id is -1.
	/// </summary>
	private int _lastPlayedDailyBattleId = -1;
	
	public int _lastPlayedDailyBattleDifficulty { get; private set; }
	
	// 最後にプレイしたデイリーバトルの結果を取得
	public MapConstants.MapBattleResult _lastPlayedDailyBattleResult {
		get {
			// Any result for which IsWin is false maps to Lose, including the Giveup set on entry
			// when ExitDailyBattle was never called.
			if (mLastPlayedDailyBattleResult.IsWin()) {
				return MapConstants.MapBattleResult.Win;
			}
			else {
				return MapConstants.MapBattleResult.Lose;
			}
		}
	}

	public List<DailyBattleSetting> settingList = new List<DailyBattleSetting>();

	/** いずれかのデイリークエストが有効か */
	public bool IsAnyActiveDailyBattle()
	{
		// True as soon as the list holds a single setting, without checking that setting in any
		// way.
		return 1 <= settingList.Count;
	}

	/** IDからデイリークエスト情報を取得する */
	public DailyBattleSetting FindSetting(int id)
	{
		// List.Find returns the first setting with this id, or null when none matches.
		var res = settingList.Find((p)=>{
			return p.id ==  id;
		});
		return res;
	}

	/** 最後にプレイしたデイリークエストの難易度情報を取得する */
	public EventEnesetInfo GetLastPlayedEnesetInfo() {
	    // 指定イベントのステージからデータを取得
	    DailyBattleSetting set = FindSetting(_lastPlayedDailyBattleId);
		// Returns the first entry whose difficulty equals the stored one, and null when no entry
		// matches.
		foreach (EventEnesetInfo info in set.eneset_list) {
			if (info.difficulty == _lastPlayedDailyBattleDifficulty) {
				return info;
			}
		}
		return null;
	}

	/** 最後にプレイしたデイリークエストの難易度インデックスを取得する */
	public int FindLastPlayedEnesetInfoIdx() {
		var daily = settingList.Find( p =>p.id == _lastPlayedDailyBattleId );
		if ( daily != null ) {
			var enesets = daily.eneset_list;
			// FindIndex gives -1 when no difficulty matches, the same value returned when the id
			// itself is not found.
			return Array.FindIndex(enesets , p => p.difficulty == _lastPlayedDailyBattleDifficulty);
		}
	    return -1;
	}

	/** デイリークエスト開始を設定する */
	public void EnterDailyBattle(int raidId, int difficulty) {
		_lastPlayedDailyBattleId = raidId;
		_lastPlayedDailyBattleDifficulty = difficulty;
		mLastPlayedDailyBattleResult = BattleResult.Giveup;
	}

	/** デイリークエスト終了を設定する */
	public void ExitDailyBattle(BattleResult res) {
		mLastPlayedDailyBattleResult = res;
	}
}
