/*
 * Holds the state of the battle being prepared and builds the list of support players offered for
 * it. A per-uid map of last-use server times is loaded from a gzip-compressed JSON file when the
 * object is made. useHelper updates that map and saves it at once, and updateHelperList reads it
 * to hold back recently used helpers. start records the mode, map type and event of a new battle,
 * and GetConditions uses that mode to fetch the bonus conditions of the last played quest or enemy
 * set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;

public class daBattle
{
	// 消費スタミナ.
	public int stamina;
	
	// クエストまたはイベントのエネミーセットID.
	public int id;

	// 使用遅延背景ファイルID.
	public int bg;
	
	// 使用BGMファイルID.
	public int bgm;

	// どのバージョンのマスターデータからダウンロードしたか
	public string lastEnesetHash { get; set; }

	// どのバージョンのマスターデータからダウンロードしたか
	public string lastCharaSetHash { get; set; }

	// どのバージョンのマスターデータからダウンロードしたか
	public string lastLiveSetHash { get; set; }
	
	// 戦闘に投入されているエネミー一覧.
	public EnesetInfo eneset;
	
	// サポート仲間一覧
	public FriendInfo[] helperMaster;
	
	// サポート仲間一覧
	public FriendInfo[] helper;
	
	// 選択中のサポート仲間
	public FriendInfo selectedHelper;
	
	// サポート仲間一覧の有効期限
	public int helperValidTime;

	// 討伐報酬
	public daBattleEarning earning;

	// ルール設定情報
	public daBattleRule rule;

	// パーティ編成の添字
	public int partyIdx;

	//LostKeyで引き継ぎに必要なクエストの挑戦回数
	public int tryCount;

	//最大WAVE数
	public int waveMax;

	//現在のスコア
	public int score;

	//稀に命玉ドロップ
	public bool awake_flag;
	// コンティニューなし判定対象か
	public bool no_continue;

	public int regulation_id;
	public int rule_set_id;
	
	/// <summary>
	/// Caps on the built helper list: up to 15 friends plus up to 5 non-friends, so helper holds at
	/// most 20 entries.
	/// </summary>
	private const int FriendUseMax = 15;
	private const int OtherUseMax = 5;
	
	public daBattle()
	{
		Load();
	}

	/// <summary>
	/// Serializes the uid-to-time map as JSON with the uids as text keys, gzip-compresses it and
	/// writes it to helper.data3 in the documents folder. Any exception is swallowed, so after a
	/// failed write only the in-memory map is current.
	/// </summary>
	public void Save()
	{
		try {
			var jsonText = Json.Serialize(_HelperUseTime);
			var path = FileLoader.GetDocumentsPath() + "/helper.data3";
			var binary = Ionic.Zlib.GZipStream.CompressString(jsonText);
			NativePlugin.WriteBinary(path,binary);
		}catch(Exception){
		}
	}
	
	/// <summary>
	/// Starts from an empty map, so a missing, unreadable or non-object file simply leaves no
	/// records.
	/// </summary>
	private void Load()
	{
		var path = FileLoader.GetDocumentsPath() + "/helper.data3";
		_HelperUseTime = new Dictionary<int, int>();
			
		if(!System.IO.File.Exists(path)){
			return;
		}
		var binary = NativePlugin.ReadBinary(path);
		if(binary == null){
			return;
		}
		string jsonText = null;
		try {
			jsonText = Ionic.Zlib.GZipStream.UncompressString(binary);
			if(jsonText == null){
				return;
			}
		}catch(Exception){
			return;
		}
		var json = Json.Deserialize(jsonText);
		var json_dic = (json as Dictionary<string, object>);
		if(json == null || json_dic == null){
			return;
		}
		// One null entry, or one key or value that is not a valid int, discards the whole file
		// instead of keeping the entries read so far.
		bool fail = false;
		Exception ee = null;
		foreach(KeyValuePair<string, object> pair in json_dic) {
			if(pair.Key == null || pair.Value == null){
				fail = true;
				break;
			}
			int uid, time;
			try{
				uid = int.Parse(pair.Key);
				time = int.Parse(pair.Value.ToString());
			}catch(FormatException e){
				ee = e;
				fail = true;
				break;
			}catch(OverflowException e){
				ee = e;
				fail = true;
				break;
			}
			_HelperUseTime.Add(uid, time);
		}
		if(fail){
			if(ee != null){
			}
			_HelperUseTime = new Dictionary<int, int>();
		}
	}

	/// <summary>
	/// Reloading replaces the map with the saved file, so records that updateHelperList removed
	/// without saving come back.
	/// </summary>
	public void ClearProgress()
	{
		helper = null;
		helperMaster = null;
		eneset = null;
		helperValidTime = 0;
		Load();
	}

	public int HelperMinimum 
	{
		get { return 1; }
	}
	
	private Dictionary<int, int> _HelperUseTime;
	
	/// <summary>
	/// Stamps the helper with the current server time and clears helper, so the list must be
	/// rebuilt before it is shown again. The map is then saved at once.
	/// </summary>
	public void useHelper(int uid) 
	{
		var now = DataManager.getServerTime();
		if (_HelperUseTime.ContainsKey(uid)) {
			_HelperUseTime[uid] = now;
		}
		else {
			_HelperUseTime.Add(uid, now);
		}
		helper = null;
		Save();
	}

	/// <summary>
	/// Builds helper from two shuffled pools, friends first and then other players, so repeated
	/// calls can give different picks.
	/// </summary>
	public void updateHelperList()
	{
		List<FriendInfo> newList = new List<FriendInfo>();
		int friend_count = 0;
		int other_count = 0;
		
		FriendInfo[] masterClone = null;
		if (DataManager.user.friendList != null) {
			masterClone = DataManager.user.friendList.ToArray();
			RandomExtensions.Shuffle(new System.Random(), masterClone);
			foreach (var info in masterClone) {
				if (friend_count >= FriendUseMax) {
					break;
				}
				// Friends whose last login is older than config.friend_last are left out entirely.
				if (DataManager.getServerTime() - info.lasttime > DataManager.config.friend_last) {
					continue;
				}
				
				// A friend used less than friend_recycle ago is held back unless they logged in
				// after that use. Example: server time 1000, used at 900, friend_recycle 300 gives
				// 100 < 300, so the friend is held back, unless their lasttime is 950, which is
				// after 900. Whenever the friend is offered, the old record is dropped.
				var isTimeRecycled = false;
				var isLastlogin = false;
				if (_HelperUseTime.ContainsKey(info.uid)) {
					isTimeRecycled = ( DataManager.getServerTime() - _HelperUseTime[info.uid] ) < DataManager.config.friend_recycle;
					isLastlogin = _HelperUseTime[info.uid] < info.lasttime;
					if (!isTimeRecycled || isLastlogin) {
						_HelperUseTime.Remove(info.uid);
					}
				}
				
				if (friend_count < FriendUseMax) {
					if (!isTimeRecycled || isLastlogin) {
						newList.Insert(friend_count, info);
						friend_count+=1;
					}
				}
			}
		}

		// The non-friend pool is cloned from DataManager.battle.helperMaster and skips friends and
		// the player's own uid.
		masterClone = (FriendInfo[])DataManager.battle.helperMaster.Clone();
		RandomExtensions.Shuffle(new System.Random(), masterClone);
		// On the first pass, use records hold back players used within helper_recycle. If that
		// pass yields no friend and no other player at all, the non-friend records are cleared and
		// a second pass runs with allowReuse false, which ignores records. If that pass still
		// finds nobody, the loop stops with an empty list.
		var allowReuse = true;
		do {
			foreach(var master in masterClone) {
				if (other_count >= OtherUseMax) {
					break;
				}
				if (DataManager.user.isFriend(master.uid)) {
					continue;
				}
				if (master.uid == DataManager.session.uid) {
					continue;
				}
				
				var isTimeRecycled = false;
				if (allowReuse && _HelperUseTime.ContainsKey(master.uid)) {
					isTimeRecycled = ( DataManager.getServerTime() - _HelperUseTime[master.uid] ) < DataManager.config.helper_recycle;
					if (!isTimeRecycled) {
						_HelperUseTime.Remove(master.uid);
					}
				}
				
				if (other_count < OtherUseMax && !isTimeRecycled) {
					newList.Add(master);
					other_count+=1;
				}
			}
			
			if (friend_count + other_count == 0) {
				if (!allowReuse) {
					break;
				}
				foreach(var master in masterClone) {
					if (_HelperUseTime.ContainsKey(master.uid) && !DataManager.user.isFriend(master.uid)) {
						_HelperUseTime.Remove(master.uid);
					}
				}
			}
			allowReuse = false;
		} while(friend_count + other_count == 0);

		// Friends sort before non-friends, and within each group the later lasttime comes first:
		// 200 comes before 100 because b - a is positive.
		newList.Sort (delegate(FriendInfo a, FriendInfo b) {
			if(a.isFriend && !b.isFriend){
				return -1;
			}else if(!a.isFriend && b.isFriend){
				return 1;
			}else{
				return b.lasttime - a.lasttime;
			}
		});
		
		helper = newList.ToArray();
	}
	
	/// <summary>
	/// Each call replaces startInfo and empties treasureOwnerIndex, so nothing from the previous
	/// battle carries over.
	/// </summary>
	public void start(BattleMode mode, MapType mapType, int eventId = -1) {
		startInfo = new BattleStartInfo();
		startInfo.mode = mode;
		startInfo.mapType = mapType;
		startInfo.eventId = eventId;
		treasureOwnerIndex = new List<int>();
	}

	/// <summary>
	/// Falls back to Quest when start has not been called.
	/// </summary>
	public BattleMode getBattleMode() {
		if(startInfo != null) {
			return startInfo.mode;
		}
		return BattleMode.Quest;
	}

	public BattleStartInfo startInfo;
	public List<int> treasureOwnerIndex; // 宝箱のドロップ先キャラクターのインデックス

	/// <summary>
	/// Returns null for a quest with no last played record and for modes not listed here. The Raid,
	/// Subjugation and DailyBattle branches read bonus_text_list from the last played enemy set of
	/// that mode.
	/// </summary>
	public BattleBonusCondition[] GetConditions() {
		BattleBonusCondition[] condition = null;
		switch(getBattleMode()) {
			case BattleMode.Quest:
			{
				var questInfo = DataManager.quest.lastPlayedQuest;
				if (questInfo != null) {
					QuestDigest qd = questInfo._qd;
					condition = qd.bonus_text_list;
				}
				break;
			}
			case BattleMode.Raid:
			{
				var eneset = DataManager.raid.GetLastPlayedEnesetInfo();
				condition = eneset.bonus_text_list;
			}
			break;
			case BattleMode.Subjugation:
			{
				var eneset = DataManager.subjugation.GetLastPlayedEnesetInfo();
				condition = eneset.bonus_text_list;
			}
			break;
			case BattleMode.DailyBattle:
			{
				var eneset = DataManager.dailyBattle.GetLastPlayedEnesetInfo();
				condition = eneset.bonus_text_list;
			}
			break;
		}
		return condition;
	}
}
