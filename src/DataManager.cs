/*
 * Holds one process-wide set of game-data stores behind static properties, and provides time and
 * device-UUID helpers shared by the rest of the program. CreateInstance must run before any static
 * property or time helper, because each of them reads through the private _inst singleton and
 * would throw a NullReferenceException while it is still null. Server time is kept as an offset
 * from the device's UTC clock: setServerTime records the offset, and every server-time helper
 * subtracts it. Display helpers turn Unix seconds into Japanese-time strings and relative-time
 * text.
 */
using UnityEngine;
using System;
using Ionic.Zip;

public class DataManager
{
	/// <summary>
	/// The DataAccessor is a component on a GameObject made in CreateInstance, so it survives scene
	/// loads and can host Unity-side work for the data layer.
	/// </summary>
	static public DataAccessor accessor{ get {return _inst._accessorInst;} }


	static public daConfig config{ get {return _inst._config;} }
	static public daUser user{ get {return _inst._user;} }
	static public daFile  file{ get {return _inst._file;} }
	static public daSession  session{ get {return _inst._session;} }
	static public daBattle battle{ get {return _inst._battle;} }
	static public daGameInfo gameinfo{ get {return _inst._gameinfo;} }
	static public daWeapon weapon{ get {return _inst._weapon;} }
	static public daWeaponMaterial weaponMaterial{get {return _inst._weaponMaterial;}}
	static public daMap map{ get {return _inst._map;} }
	static public daEpisode episode { get {return _inst._episode;} }
	static public daQuest quest { get {return _inst._quest;} }
	static public daItem item { get {return _inst._item;} }
	static public daRaid raid { get {return _inst._raid;} }
	static public daShopItem shop { get {return _inst._shop;} }
	static public daShimatoraItemList shimatora { get {return _inst._shimatora;} }
	static public daCharaMotion motionlist { get {return _inst._motionlist;} }
	/// <summary>
	/// drama is the only store with a setter, so callers can replace or null it; hasDrama checks
	/// for null before use.
	/// </summary>
	static public daDrama drama { get {return _inst._drama;} set{_inst._drama = value;} }

	static public daLive live { get {return _inst._live;} }
	static public daLiveAbility liveAbility { get {return _inst._liveAbility;} }
	static public daLiveComment liveComment { get {return _inst._liveComment;} }

	static public daHero hero { get {return _inst._hero;} }
	static public daEnemy enemy { get {return _inst._enemy;} }
	static public daOther other { get { return _inst._other; } }
	static public daReinforceExp reinforceExp { get { return _inst._reinforceExp; } }
	static public daExpTable expTable { get { return _inst._expTable; } }

	static public daAbility ability { get { return _inst._ability; } }
	static public daLottery lottery { get { return _inst._lottery; } }

	static public daBattleAI battleAI { get { return _inst._battleAI; } }
	static public daMission mission { get { return _inst._mission; } }
	static public daChainData chainData { get { return _inst._chainData; } }
	static public daTips tips { get { return _inst._tips; } }
	// バトルボーナス.
	static public daBattleBonus battleBonus { get { return _inst._battleBonus; } }
	static public daSubjugation subjugation { get { return _inst._subjugation; } }


	static public daGachaInfo gachainfo { get { return _inst._gachainfo; } }

	static public daDailyBattle dailyBattle { get { return _inst._dailyBattle; } }
	static public daChainStory chainStory { get { return _inst._chainStory; } }
	static public daChainStoryBG chainStoryBG { get { return _inst._chainStoryBG; } }
	static public daGreatBattle greatBattle { get { return _inst._greatBattle; } }


	static public daRegulation regulation { get { return _inst._regulation; } }
	static public daCore core { get { return _inst._core; } }

	static public FileConfig fileConfig{ get {return _inst._fileConfig;} }

	static public LocalDataReward localReward { get { return _inst._localReward; } }
	static public LocalDataMap localMap { get { return _inst._localMap; } }
	static public LocalDataPresent localPresent { get { return _inst._localPresent; } }


	static public bool MasterDataVersionValid
	{
		get{
			// Valid only when the server has sent a version and its worldinfo number equals the
			// one saved locally; a missing local entry reads as 0.
			var valid = (gameinfo.version != null && gameinfo.version.worldinfo == GetLocalMasterVersion("worldinfo"));
			return valid;
		}
	}
	static public int GetLocalMasterVersion( string key )
	{
		// Versions are saved in PlayerPrefs under "MST" plus the key, so "worldinfo" is stored as
		// "MSTworldinfo".
		return PlayerPrefs.GetInt( "MST" + key, 0 );
	}
	static public void SetLocalMasterVersion( string key, int version )
	{
		PlayerPrefs.SetInt( "MST" + key, version );
	}

	static private DataManager _inst = null;
	static private GameObject _accessorObj = null;
	/// <summary>
	/// UUID and EnableUUID are written only from the NativePlugin callbacks, so they stay
	/// null/false until a callback has run.
	/// </summary>
	static private string UUID	= null;
	static private bool EnableUUID = false;
	/// <summary>
	/// Requests an existing UUID (first argument false). On failure it shows an error window whose
	/// retry button calls InitUUID again, so the loop continues until a request succeeds.
	/// </summary>
	static public void InitUUID()
	{
		EnableUUID = false;
		NativePlugin.GetUUID( false, (result, ret_id)=>{
			if (result)
			{
				UUID = ret_id;
				EnableUUID = result;
				NativePlugin.SetUuid( UUID );
			}
			else{
				// A "MAINTENANCE" id selects the maintenance message; any other failure selects
				// the connection-retry message.
				string msg = (ret_id == "MAINTENANCE")?"ただ今メンテナンス中です":"インターネットに接続できませんでした。\n通信環境の良いところでリトライしてください。";
				SystemWindow.SetErrorWindow((res)=>{ InitUUID(); return;}, msg ,"リトライ", null);
			}
			return;
		});
	}
	/// <summary>
	/// Requests a newly issued UUID (first argument true). Unlike InitUUID, it stores ret_id and
	/// the result even on failure and does not retry.
	/// </summary>
	static public void IssueUUID()
	{
		EnableUUID = false;
		NativePlugin.GetUUID( true, (result, ret_id)=>{
			UUID = ret_id;
			EnableUUID = result;
			return;
		});
	}
	static public string GetUUID()
	{ 
		return UUID;
	}
	static public bool IsEnableUUID()
	{ 
		return EnableUUID;
	}
	

	/// <summary>
	/// Safe to call more than once; later calls return at once and keep the existing stores. The
	/// UUID request starts before the stores are built, and its callback may run later.
	/// </summary>
	static public void CreateInstance()
	{
		if( _inst != null ) return;
		_inst = new DataManager();
		
		_inst._fileConfig = new FileConfig( "server.ini" );

		InitUUID();
		_inst._session = new daSession();
		_inst._config = new daConfig();
		_inst._file = new daFile();
		_inst._user = new daUser();
		_inst._map  = new daMap();
		_inst._quest = new daQuest();
		_inst._battle = new daBattle();
		_inst._weapon = new daWeapon();
		_inst._weaponMaterial = new daWeaponMaterial();
		_inst._item = new daItem();
		_inst._episode = new daEpisode();
		_inst._gameinfo = new daGameInfo();
		_inst._raid = new daRaid();
		_inst._shop = new daShopItem();
		_inst._shimatora = new daShimatoraItemList();
		_inst._motionlist = new daCharaMotion();
		_inst._drama = new daDrama();

		_inst._live = new daLive();
		_inst._liveAbility = new daLiveAbility();
		_inst._liveComment = new daLiveComment();

		_inst._hero = new daHero();
		_inst._enemy = new daEnemy();
		_inst._other = new daOther();
		_inst._expTable = new daExpTable();
		_inst._reinforceExp = new daReinforceExp();
		
		_inst._ability = new daAbility();
		_inst._subjugation = new daSubjugation();

		_inst._lottery = new daLottery();

		_inst._battleAI = new daBattleAI();

		_inst._mission = new daMission();
		_inst._chainData = new daChainData();
		_inst._tips = new daTips();
		
		_inst._battleBonus = new daBattleBonus();
		
		_inst._gachainfo = new daGachaInfo();

		_inst._dailyBattle = new daDailyBattle();

		_inst._chainStory = new daChainStory();
		_inst._chainStoryBG = new daChainStoryBG();

		_inst._greatBattle = new daGreatBattle();

		_inst._regulation = new daRegulation();

		_inst._core = new daCore();

		_inst._localReward = new LocalDataReward();
		_inst._localMap = new LocalDataMap();
		_inst._localPresent = new LocalDataPresent();

		_inst._serverTimeDiff = 0;
		
		// The accessor GameObject is marked DontDestroyOnLoad, so it and its purchase event
		// handler persist across scene changes.
		_accessorObj = new GameObject();
		_accessorObj.name = "DataManager Accessor";
		_inst._accessorInst = _accessorObj.AddComponent<DataAccessor>();
		GameObject.DontDestroyOnLoad( _accessorObj );

		_inst._accessorInst._eventGetAdditionalPresentWhenPurchase += SeqSubBilling.SetAdditionalPresent;
	}

	/// <summary>
	/// Resets progress only in the user, map, battle and quest stores; other stores keep their
	/// data.
	/// </summary>
	static public void ClearProgress()
	{
		_inst._user.ClearProgress();
		_inst._map.ClearProgress();
		_inst._battle.ClearProgress();
		_inst._quest.ClearProgress();
	}
	static public void ClearLocalData()
	{
		_inst._localMap.Clear();
		_inst._localPresent.Clear();
		_inst._localReward.Clear();
	}

	//--------------------------------------------------
	// SaveData
	//--------------------------------------------------
	DataAccessor		_accessorInst = null;

	daSession			_session = null;
	daConfig			_config = null;
	daUser 				_user = null;
	daFile 				_file = null;
	daBattle			_battle = null;
	daWeapon			_weapon = null;
	daWeaponMaterial 	_weaponMaterial = null;
	daItem 				_item = null;
	daEpisode			_episode = null;
	daMap				_map = null;
	daQuest 			_quest = null;
	daRaid 				_raid = null;
	daGameInfo			_gameinfo = null;
	daShopItem 			_shop = null;
	daShimatoraItemList _shimatora = null;
	daCharaMotion		_motionlist = null;
	daDrama				_drama = null;
	FileConfig			_fileConfig = null;
	daLive				_live = null;
	daLiveAbility		_liveAbility = null;
	daLiveComment		_liveComment = null;

	daHero				_hero = null;
	daEnemy				_enemy = null;
	daOther				_other = null;
	daExpTable			_expTable = null;
	daReinforceExp 		_reinforceExp = null;

	daAbility					_ability;
	daSubjugation 				_subjugation;

	daLottery					_lottery;
	
	daBattleAI					_battleAI;

	daMission 					_mission;

	daChainData					_chainData;

	daTips 						_tips;
	
	daBattleBonus				_battleBonus;

	daGachaInfo					_gachainfo;

	daDailyBattle 				_dailyBattle;

	daChainStory				_chainStory;
	daChainStoryBG				_chainStoryBG;

	daGreatBattle 				_greatBattle;

	daRegulation				_regulation;

	daCore						_core;

	//--------------------------------------------------
	// LocalData
	//--------------------------------------------------
	LocalDataReward 			_localReward;
	LocalDataMap				_localMap;
	LocalDataPresent			_localPresent;


	// サーバー時間の補正値(auto - server)
	int _serverTimeDiff = 0;

    //--------------------------------------------------
    // Time Utility
    //--------------------------------------------------

    static public int _lastShopUpdateTime = 0;

	//++++++++++++++++++++++++++++++++++++++	
	// 配信の受信完了したと思われる時間
	//++++++++++++++++++++++++++++++++++++++
	static public readonly DateTime unixEpoch = new DateTime(1970,1,1,0,0,0,System.DateTimeKind.Utc);
	/// <summary>
	/// Starts at 0, so before the first update the elapsed time equals the current server time in
	/// seconds.
	/// </summary>
	static int _deliverReceivedTime = 0;
	static public void updateDeliverReceivedTime()
	{
		_deliverReceivedTime = getServerTime();
	}
	static public int getElapsedDeliverReceievedTime()
	{
		return getServerTime() - _deliverReceivedTime;
	}
	//++++++++++++++++++++++++++++++++++++++
	// サーバー時間の取得
	//++++++++++++++++++++++++++++++++++++++
	static public int getServerTime() {
		// The offset is local minus server, so subtracting it maps the device clock onto the
		// server clock.
		return getUnixTime() - _inst._serverTimeDiff;
	}
	static public long getServerTimeMsec() {
		// The offset is kept in whole seconds and scaled by 1000 here, so millisecond server time
		// keeps the device's sub-second part.
		return getUnixTimeMsec() - (((long)_inst._serverTimeDiff) * 1000);
	}
    static public int getServerTimeDiff() {
        return _inst._serverTimeDiff;
    }
	//++++++++++++++++++++++++++++++++++++++
	// サーバー時間の設定.
	// return: サーバー時間(sec)
	//++++++++++++++++++++++++++++++++++++++
	static public int setServerTime(int svrTime) {
		if (svrTime == 0) {
			svrTime = getUnixTime();
		}
		_inst._serverTimeDiff = (getUnixTime() - svrTime);
		return _inst._serverTimeDiff;
	}
	
	//++++++++++++++++++++++++++++++++++++++
	// UNIX時間の取得
	//++++++++++++++++++++++++++++++++++++++
	static public int getUnixTime() {
		// Whole seconds since the Unix epoch in UTC; the cast to int drops the fraction.
		return (int) (DateTime.UtcNow - unixEpoch).TotalSeconds;
	}
	static public long getUnixTimeMsec() {
		return (long) (DateTime.UtcNow - unixEpoch).TotalMilliseconds;
	}
    static public int getUnixTime(DateTime dt)
	{
		return (int)( dt - unixEpoch ).TotalSeconds;
	}
	/// <summary>
	/// Adds 32400 seconds (9 hours) and converts seconds to ticks (10,000,000 per second), so
	/// unixTime 0 gives 09:00 on the epoch day. The result's Kind is Unspecified.
	/// </summary>
	static public DateTime getDateTime( int unixTime )
	{
		return new DateTime( ( unixTime + 32400L ) * 10000000L + unixEpoch.Ticks );
	}
	//++++++++++++++++++++++++++++++++++++++
	// 日本時刻を示す文字列にして返す.
	//++++++++++++++++++++++++++++++++++++++
	static public string getTimeString(int unixTime, bool showSecond, bool showYear = true) {
	
		DateTime datetimeJp = getDateTime(unixTime);

		string timeString = string.Empty;

		if (showYear) timeString = string.Format("{0:D4}/", datetimeJp.Year);

		timeString += string.Format("{0:D2}/{1:D2} {2:D2}:{3:D2}", datetimeJp.Month, datetimeJp.Day, datetimeJp.Hour, datetimeJp.Minute);

		if (showSecond) timeString += string.Format(":{0:D2}", datetimeJp.Second);

		return timeString;
	
	}
	//++++++++++++++++++++++++++++++++++++++
	// 差分時刻
	//++++++++++++++++++++++++++++++++++++++
	static public string getDiffTime( int unixTime, bool isFuture )
	{
		int diff = getServerTime() - unixTime;
		if( diff < 0 )
		{
			// Moves future times one more minute away before the integer division. For example, a
			// time 30 seconds ahead gives -90, then 90/60 = 1 minute instead of 0.
			diff +=  -60;
		}
		string diffString;
		int diffm = Mathf.Abs( diff ) / 60;
		// Days are shown only above 1440 minutes, so exactly 1440 minutes reads as 24 hours, while
		// 1500 minutes reads as 1 day.
		if( diffm > 24 * 60 )
		{
			diffString = "" + (diffm / (24 * 60)) + "日";
		}
		else if( diffm >= 60 )
		{
			diffString = "" + (diffm / 60) + "時間";
		}
		else
		{
			diffString = "" + (diffm) + "分";
		}
			
		if( diff >= 0 )
		{
			if( isFuture )
			{
				// With isFuture set, a time already reached gets a fixed wording instead of a
				// count. Without isFuture, a future time gets a fixed "just now" wording.
				return "あとわずか";
			}
			return diffString + "前";
		}
		else
		{
			if( isFuture )
			{
				return "あと" + diffString;
			}
			return "たった今";
		}
	}
	
	/// <summary>
	/// Compares the day index of time with that of the current server time. Both are whole-day
	/// divisions of seconds shifted by +9 hours and by session.offset_sec.
	/// </summary>
	static public bool isSameDay(int time) {

		const int SEC60 = 60;
		const int SEC60x60 = SEC60 * 60;
		const int SEC60x60x24 = SEC60x60 * 24;
		
		int nowSec = getServerTime();
		int jstOffsetSec = (9 * SEC60x60); 
		int dayOffsetSec = session.offset_sec;
		
		// Both times are shifted back by session.offset_sec, so the day boundary comes that many
		// seconds after Japanese midnight.
		int nowDay = (time + jstOffsetSec - dayOffsetSec) / SEC60x60x24;
		int purchaseDay = (nowSec + jstOffsetSec - dayOffsetSec) / SEC60x60x24;
		
		return (purchaseDay == nowDay);	
	}

	static public bool IsOpen(int start, int end)
	{
		int gameTime = getServerTime ();
		// Half-open window: open at start, closed from end onward.
		return start <= gameTime && gameTime < end;
	}
	static public bool IsOpen(long start, long end)
	{
		int gameTime = getServerTime ();
		return start <= gameTime && gameTime < end;
	}

	static public bool hasDrama
	{
		// A drama counts only when it exists and reports itself executable. The opening and ending
		// checks add that charaList and the matching part are present.
		get{ return drama != null && drama.isExecutable(); }
	}
	static public bool hasOpeningDrama
	{
		get{ return hasDrama && (drama.charaList != null && drama.opening != null); }
	}
	static public bool hasEndingDrama
	{
		get{ return hasDrama && (drama.charaList != null && drama.ending != null); }
	}



}
