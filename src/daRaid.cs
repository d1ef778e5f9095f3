using UnityEngine;

#pragma warning disable 169
#pragma warning disable 414
#pragma warning disable 219
#pragma warning disable 168

using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Holds the raid master data plus the raid the player last entered, its difficulty and its result.
/// It also orders RaidSettingSimple by raid_id for the binary search in FindRaidSettingSimple.
/// </summary>
[System.Serializable]
public class daRaid : IComparer<RaidSettingSimple>{	
	public RaidFragment[] fragment;
	/// <summary>
	/// FindRaidSettingSimple binary-searches this array, so it must be sorted by raid_id in
	/// ascending order. With duplicate ids, any one of the matches may be returned.
	/// </summary>
	public RaidSettingSimple[] setting;
	public RaidType[] raidType;

	public List<RaidUnlock> raidUnlock = new List<RaidUnlock>();
	public List<RaidSetting> settingList = new List<RaidSetting>();
	
	/// <summary>
	/// 最後に遊んだレイドID
	/// </summary>
	private int _lastPlayedRaidId = -1;

	/// <summary>
	/// 最後に遊んだレイドの難易度
	/// </summary>
	public int _lastPlayedRaidDifficulty { get; private set; }

	/// <summary>
	/// 最後に遊んだレイドの結果
	/// </summary>
	public MapConstants.MapBattleResult _lastPlayedRaidResult
	{
		// Anything that IsWin does not count as a win reads as Lose, including the Giveup value
		// set by EnterRaid.
		get
		{
			if( mLastPlayedRaidResult.IsWin() ) {
				return MapConstants.MapBattleResult.Win;
			}
			
			return MapConstants.MapBattleResult.Lose;
		}
	}

	private BattleResult mLastPlayedRaidResult;

	/// <summary>
	/// One probe object is reused for each search, so no new object is made per lookup. This makes
	/// FindRaidSettingSimple unsafe to call from more than one thread at once.
	/// </summary>
	private RaidSettingSimple mBinarySearchTarget = new RaidSettingSimple();

	/// <summary>
	/// 利用可能か状態になっているレイドがあるか？
	/// </summary>
	/// <returns></returns>
	public bool IsAnyActiveRaidSetting()
	{
		int curtime = DataManager.getServerTime();
		// The server time is read once, so every setting is checked against the same instant.
		return settingList.Any(p => p.IsHolding(curtime));
	}

	/// <summary>
	/// 利用可能な状態になっているレイドを見つける
	/// </summary>
	/// <param name="curtime"></param>
	/// <returns></returns>
	public RaidSetting FindActiveRaidSetting(int curtime)
	{
		// Returns the first holding setting in list order, or null if none is holding.
		return settingList.Find(p => p.IsHolding(curtime));
	}

	/// <summary>
	/// Finds the active raid setting.
	/// </summary>
	/// <returns>The active raid setting.</returns>
	/// <param name="raidID">Raid I.</param>
	/// <param name="curtime">Curtime.</param>
	public RaidSetting FindActiveRaidSetting(int raidID, int curtime)
	{
		// Both the id and the holding period must match. A setting with the right id that is
		// outside its period gives null.
		RaidSetting findSetting = settingList.Find(p => p.raid_id == raidID && p.IsHolding(curtime));
		return findSetting;
	}

	public RaidSetting FindRaidSetting(int raidID)
	{
		var findSetting = settingList.Find(p => p.raid_id == raidID);
		return findSetting;
	}

	public RaidSettingSimple FindRaidSettingSimple(int raidID)
	{
		// Only raid_id is set on the probe, because the comparer below looks at nothing else.
		mBinarySearchTarget.raid_id = raidID;
		
		int findIdx = Array.BinarySearch(setting, mBinarySearchTarget, this);
		
		// BinarySearch returns a negative complement when there is no match, so any negative index
		// means not found.
		if( findIdx >= 0 ) {
			return setting[findIdx];
		}

		return null;
	}

	/// <summary>
	/// Explicit implementation, so the comparer is reached only through the IComparer interface.
	/// Orders by raid_id in ascending order.
	/// </summary>
	int IComparer<RaidSettingSimple>.Compare(RaidSettingSimple x, RaidSettingSimple y)
	{
		return x.raid_id.CompareTo(y.raid_id);
	}

	/// <summary>
	/// Gets the fragment.ルビー獲得
	/// </summary>
	/// <returns>The fragment.</returns>
	/// <param name="fragmentID">Fragment I.</param>
	public RaidFragment GetFragment(int fragmentID)
	{
		// A null fragment array gives null rather than throwing.
		if( fragment == null ) {
			return null;
		}
		
		for( int i = 0; i < fragment.Length; ++i ) {

			RaidFragment item = fragment[i];
			
			if (item.id == fragmentID) {
				return item;
			}
		}
	
		return null;
	}

	//レイドデータからルビー獲得クエストの情報を取り出す
	/// <summary>
	/// Gets the fragment from revenant identifier.
	/// </summary>
	/// <returns>The fragment from revenant identifier.</returns>
	/// <param name="revenantID">Revenant identifier.</param>
	public RaidFragment GetFragmentFromRevenantId(int revenantID)
	{
		if( fragment == null ) {
			return null;
		}

		// Linear scan that returns the first fragment whose hero_id matches.
		for( int i=0; i<fragment.Length; ++i) {

			RaidFragment item = fragment [i];

			if (item.hero_id == revenantID) {
				return item;
			}
		}
		return null;
	}

	
	/// <summary>
	/// 最後に遊んだレイドの情報を取得
	/// </summary>
	/// <returns></returns>
	public RaidSetting FindLastPlayedRaidSetting()
	{
		return settingList.Find(p => p.raid_id == _lastPlayedRaidId);
	}
	
	/// <summary>
	/// 最後に遊んだレイドのエネミー情報取得
	/// </summary>
	/// <returns></returns>
	public EventEnesetInfo GetLastPlayedEnesetInfo()
	{
		// Before any EnterRaid call the id is -1, so this finds nothing unless a setting uses that
		// id.
		var raidSetting = settingList.Find( p=> p.raid_id == _lastPlayedRaidId );
		if( raidSetting != null ) {
			foreach( var enesetInfo in raidSetting.eneset_list ) {
				if( enesetInfo.difficulty == _lastPlayedRaidDifficulty ) {
					return enesetInfo;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// 最後に遊んだレイドのエネミー情報配列のインデックスを取得
	/// </summary>
	/// <returns></returns>
	public int FindLastPlayedEnesetInfoIdx()
	{
		var raidSetting = settingList.Find( p=> p.raid_id == _lastPlayedRaidId );
		if( raidSetting != null ) {
			
			var enesetInfoList = raidSetting.eneset_list;
			
			// Returns -1 when no entry has the last played difficulty, the same value as when no
			// setting is found.
			return Array.FindIndex(enesetInfoList, p=> p.difficulty == _lastPlayedRaidDifficulty);
		}

		return -1;
	}

	/// <summary>
	/// どこか解禁済みか？
	/// </summary>
	/// <returns></returns>
	public bool IsAnyUnlock()
	{
		int now = DataManager.getServerTime();

		// A raid counts as unlocked while the server time is still before unlock_limit. Once it
		// reaches the limit, that entry no longer counts.
		return raidUnlock.Any(p=> now < p.unlock_limit);
	}

	/// <summary>
	/// ゲーム開始
	/// </summary>
	public void EnterRaid(int raidId, int difficulty)
	{
		// Called at battle start. The id and difficulty chosen here drive the FindLastPlayed and
		// GetLastPlayed lookups above.
		_lastPlayedRaidId = raidId;
		_lastPlayedRaidDifficulty = difficulty;
		// The result defaults to Giveup until ExitRaid records a result, so a battle that never
		// reports back reads as Lose.
		mLastPlayedRaidResult = BattleResult.Giveup;
	}
	
	/// <summary>
	/// ゲーム結果
	/// </summary>
	/// <param name="res"></param>
	public void ExitRaid(BattleResult res)
	{
		mLastPlayedRaidResult = res;
	}

}


// レギュレーション各項目のデータ
public class RegulationData {
	public int val;		// 下限・上限。
	/// <summary>
	/// range selects how val is applied: 0 means no limit, 1 means val is a maximum, 2 means val is
	/// a minimum.
	/// </summary>
	public int range;	// 条件下限・上限等 0:無し 1:上限 2:下限
	
	public bool GreaterIsValid() {		// 下限条件が適応されている。
		return (range == 2);
	}
	public bool LesserIsValid() {		// 上限条件が適応されている。
		return (range == 1);
	}
	public bool IsValid(int target) {	// データの数値が指定したデータの範囲内か。
		// With range 0 neither branch applies, so IsValid is always false. Bounds are inclusive:
		// with range 1 and val 5, a target of 5 passes and 6 fails.
		return ((GreaterIsValid() && target >= val) || (LesserIsValid() && target <= val));
	}
}

// レギュレーション全体のデータ
public class RegulationInfo {
	public int regulation_id;	// レギュレーションID
	public string name;			// レギュレーション名
	
	// regulation data
	public RegulationData rarity;	// レア度			下限
	public RegulationData cost;		// コスト			上限
	public RegulationData energy;	// エナジー			上限
	public RegulationData job_type;	// レヴェナント種族	指定
	public RegulationData sex;			// レヴェナント性別	指定
	public RegulationData area;			// レヴェナント地域	指定
	public RegulationData hp;			// HP				上限
	public RegulationData atk;			// ATK				上限
	public RegulationData lv;			// Lv				上限
	public RegulationData limit_break;		// レヴェナント限界突破	上限
}

public class daRegulation {
	public RegulationInfo[] regulationinfo;

	public RegulationInfo GetRegulation(int id)
	{
		if( regulationinfo == null ) {
			return null;
		}
		
		// Null entries in the array are skipped instead of throwing.
		var ret = Array.Find(regulationinfo, p => 
		{
			return (p != null && p.regulation_id == id);
		});
		return ret;
	}
};
