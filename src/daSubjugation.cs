/*
 * Holds subjugation events. Each SubjugationSetting carries its enemy sets, rewards and a list of
 * holding windows, and daSubjugation keeps the full settings plus a simple list of ids and names.
 * IsHolding and FindActiveHoldingTime test a server time against the windows, and the finders in
 * daSubjugation build on them. EnterSubjugation records the id and difficulty being played, and
 * ExitSubjugation records the outcome. The last-played lookups and the result property read that
 * state, so they reflect the most recent EnterSubjugation.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[System.Serializable]
public class SubjugationSetting : IBodyTargetData
{
	public enum SubType {
		Subjugation = 0,
		Exp = 1,
		Money = 2,
	} // 0:討伐	1:EXP限定クエスト
	
	public int subjugation_id;
	public string name;
	public EventEnesetInfo[] eneset_list;
	public string gadget_img;
	public string info_img;
	public string main_img;
	public RewardInfo[]	reward_list;
	public int[] hero_character;		// 出現キャラ　ロックコンビ一覧時のキャラ表示に利用
	public QDFlagTime[]	advent_list;	// 開催日時
	public int weapon_recipe_id;
	public EventClearCondition clear_type;
	public SubType sub_type; // 0:討伐	1:EXP限定クエスト
	
	public class RewardInfo
	{
		public TreasureKind type;
		public int id;
		public int val;
	}
	
	/// <summary>
	/// The key is subjugation_id widened to long.
	/// </summary>
	public long _uniqueKey { get { return subjugation_id; } }

	public bool IsHolding()
	{
		return IsHolding(DataManager.getServerTime());
	}
	public bool IsHolding(int curtime)
	{
		if (advent_list == null) {
			return false;
		}
		
		for( int i=0; i<advent_list.Length; ++i ) {
			
			var advtime = advent_list[i];
			
			// start is inclusive and end exclusive: with start 100 and end 200, time 199 is held
			// and 200 is not. A null list means the event is never held.
			if( advtime.start <= curtime && curtime < advtime.end ) {
				return true;
			}
		}
		
		return false;
	}
	
	public QDFlagTime FindActiveHoldingTime(int curtime)
	{
		if (advent_list == null) {
			return null;
		}
		
		for( int i=0; i<advent_list.Length; ++i ) {
			
			var advtime = advent_list[i];
			
			// Returns the first window that contains curtime, so where windows overlap, the one
			// earlier in the list wins.
			if( advtime.start <= curtime && curtime < advtime.end ) {
				return advtime;
			}
		}
		
		return null;
	}

}

[System.Serializable]
public class SubjugationSettingSimple {
	public int	subjugation_id;
	public string name;
}

[System.Serializable]
public class daSubjugation {
	public SubjugationSettingSimple[]	subjugationinfo;

	public List<SubjugationSetting> settingList = new List<SubjugationSetting>();
	
	/// <summary>
	/// 最後に遊んだイベントID
	/// </summary>
	private int _lastPlayedSubjugationId = -1;
	
	/// <summary>
	/// 最後に遊んだイベントの難易度
	/// </summary>
	public int _lastPlayedSubjugationDifficulty { get; private set; }

	
	/// <summary>
	/// 最後に遊んだイベントの結果
	/// </summary>
	public MapConstants.MapBattleResult _lastPlayedSubjugationResult
	{
		get
		{
			// Reduces the stored BattleResult to two outcomes: Win when IsWin() holds, Lose for
			// everything else.
			if( mLastPlayedSubjugationResult.IsWin() ) {
				return MapConstants.MapBattleResult.Win;
			}
			
			return MapConstants.MapBattleResult.Lose;
		}
	}

	private BattleResult mLastPlayedSubjugationResult;

	/// <summary>
	/// 利用可能か状態になっているイベントがあるか？
	/// </summary>
	/// <returns></returns>
	public bool IsAnyActiveSubjuSetting()
	{
		int curtime = DataManager.getServerTime();
		return settingList.Any(p => p.IsHolding(curtime));
	}

	/// <summary>
	/// 利用可能な状態になっているイベントを見つける
	/// </summary>
	/// <param name="curtime"></param>
	/// <returns></returns>
	public SubjugationSetting FindActiveRaidSetting(int curtime)
	{
		// Returns the first subjugation setting held at curtime, or null.
		return settingList.Find(p => p.IsHolding(curtime));
	}

	/// <summary>
	/// Finds the active subjugation setting.
	/// </summary>
	/// <returns>The active subjugation setting.</returns>
	/// <param name="subjuID">Subjugation ID.</param>
	/// <param name="curtime">Curtime.</param>
	public SubjugationSetting FindActiveSubjuSetting(int subjuID, int curtime)
	{
		SubjugationSetting findSetting = settingList.Find(p => p.subjugation_id == subjuID && p.IsHolding(curtime));
		return findSetting;
	}
	
	public SubjugationSetting FindSetting(int subjuID)
	{
		var findSetting = settingList.Find(p => p.subjugation_id == subjuID);
		return findSetting;
	}
	
	public SubjugationSettingSimple FindSettingSimple(int subjuID)
	{
		// Null entries are skipped; subjugationinfo itself must not be null, since Array.Find
		// throws on a null array.
		var findSetting = Array.Find(subjugationinfo, p => { return (p != null && p.subjugation_id == subjuID); });

		return findSetting;
	}

	/// <summary>
	/// 最後に遊んだイベントのエネミー情報取得
	/// </summary>
	/// <returns></returns>
	public EventEnesetInfo GetLastPlayedEnesetInfo()
	{
		// Until EnterSubjugation runs, the id is -1, so this returns null unless some setting has
		// that id.
		var subjugationSetting = FindSetting (_lastPlayedSubjugationId);
		if( subjugationSetting == null ) {
			return null;
		}
		foreach( var enesetInfo in subjugationSetting.eneset_list )
		{
			if( enesetInfo.difficulty == _lastPlayedSubjugationDifficulty ) {
				return enesetInfo;
			}
		}
		return null;
	}
	
	/// <summary>
	/// 最後に遊んだイベントのエネミー情報配列のインデックスを取得
	/// </summary>
	/// <returns></returns>
	public int FindLastPlayedEnesetInfoIdx()
	{
		var subjuSetting = settingList.Find( p=> p.subjugation_id == _lastPlayedSubjugationId );
		if( subjuSetting != null ) {
			
			var enesetInfoList = subjuSetting.eneset_list;
			
			// Array.FindIndex gives -1 when no enemy set has the last difficulty, the same value
			// returned for a missing setting.
			return Array.FindIndex(enesetInfoList, p=> p.difficulty == _lastPlayedSubjugationDifficulty);
		}
		
		return -1;
	}
	
	/// <summary>
	/// ゲーム開始
	/// </summary>
	public void EnterSubjugation(int raidId, int difficulty)
	{
		_lastPlayedSubjugationId = raidId;
		_lastPlayedSubjugationDifficulty = difficulty;
		// A battle left without a call to ExitSubjugation keeps Giveup as its result.
		mLastPlayedSubjugationResult = BattleResult.Giveup;
	}
	
	/// <summary>
	/// ゲーム結果
	/// </summary>
	/// <param name="res"></param>
	public void ExitSubjugation(BattleResult res)
	{
		mLastPlayedSubjugationResult = res;
	}
	
}
