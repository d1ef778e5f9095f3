using System.Collections.Generic;

/// <summary>
/// ゲーム内ミッション情報
/// </summary>
public class GameMissionInfo : IBodyTargetData
{
	public int			mission_id;		//	1 ミッションID
	public int			daily_idx;		//	1 デイリー解放時のみ、被り防止用の0始まりの枠index。 未解放なら-1
	public int			num;				//	1 始めたモックコインの枚数。（クリア条件を何回こなしたか、ではない。誰がつかっているかわからないけど、ミッションは継続的にこなしていくものもあるのかなと思う）？
	public MissionStatus	status;			//	3 ミッションの状態
	public int			start_time;		//	0 DAILYミッションによって与えられた期間限定ミッションの開始時間
	public int			end_time;		//	0 終了時間

	/// <summary>
	/// Missions are keyed by mission_id alone, so two records with the same id share one key.
	/// </summary>
	public long _uniqueKey {
		get { return mission_id; }
	}


	public bool IsFinish() 
	{
		return status == MissionStatus.FINISH;
	}
	public bool IsGotReward() 
	{
		return status == MissionStatus.GOT_REWARD;
	}
	public bool IsActive() 
	{
		return status == MissionStatus.START;
	}

	/// <summary>
	/// Any positive end_time marks the mission as time-limited; zero or negative means no limit.
	/// </summary>
	public bool IsLimit() 
	{
		return (end_time > 0);
	}


}


/// <summary>
/// ミッションマスター情報クラス
/// </summary>
public class MstMissionInfo
{
	public int	id;			//	100 ミッションID
	public int	num;			//	1 ミッションの対象値
	public MissionCategory category;	// 0 ミッションの区分け
	public string	title;			//	0 ミッション名
	public MissionType	type;			//	1 0:NORMAL 1:DAILY 2:SPECIAL
	public MissionPlace	icon_type;		//	1 アイコン種別
	public ItemDetail[] reward;		//	num 報酬情報

	public int param0;				//	パラメーター1 0:デフォルト 11:メインストーリー
	public int param1;				//	パラメーター2 デフォルト:0
	public int param2;				//	パラメーター3
	public int param3;				//	パラメーター4

	/// <summary>
	/// GO！ボタンで移動可能か
	/// </summary>
	public bool EnableGOBtn()
	{
		// quest 0
		// map	5
		if (param0 == (int)GlobalUtil.SceneType.Map) {
			// For main-story missions, param1 selects the target: none means the main quest must
			// exist, Past needs param2 as the area and param3 as the place.
			if (param1 == (int)MapType.None) {
				return DataManager.quest.DoExistMainQuest();
			} 
			else if (param1 == (int)MapType.Past) {
				int	areaID		= param2;
				int	placeID		= param3;

				daAreaInfo	areaInfo	= DataManager.map.getArea(areaID);
				// getArea returns null for an unknown area id, and this line would then throw.
				if (areaInfo.enable == false) return false;

				// プレイス状態がないと、送ることができない
				if (DataManager.map.IsOpenPlace(areaID, placeID) == false) return false;

				return true;	// 送信可能
			}
		}

		// Any other non-empty param0, including main-story missions with another param1, keeps the
		// button enabled.
		return (param0 != (int)GlobalUtil.SceneType.None);
	}

	public bool IsGoRaid()
	{
		if (param0 == (int)GlobalUtil.SceneType.Map) {
			if (param1 == (int)MapType.Raid || param1 == (int)MapType.Subjugation) {
				return true;
			}
		}

		return false;
	}

	public bool IsNormalMission()
	{
		return (type == MissionType.NORMAL);
	}
	public bool IsDailyMission()
	{
		return (type == MissionType.DAILY);
	}
	public bool IsSpecialMission()
	{
		return (type == MissionType.Special);
	}
}


public class daMission
{
	public MstMissionInfo[]	missionlist;
	public List<GameMissionInfo>	_gaMissionInfoList = new List<GameMissionInfo>();
	

	/// <summary>
	/// idで指定したミッションデータを返却。
	/// </summary>
	public MstMissionInfo FindDataByMstID(int id)
	{
		// Linear search over the master list; throws if missionlist has not been loaded.
		foreach (MstMissionInfo mission in this.missionlist) 
		{
			if (mission.id == id)
			{
				return mission;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first entry with this id that is valid now: NORMAL missions always, others only
	/// when now is between start_time and end_time, both ends inclusive.
	/// </summary>
	public GameMissionInfo FindGameMissionInfo(int missionID)
	{
		int now = DataManager.getServerTime();

		// 現在時刻で有効なミッションを返す
		GameMissionInfo info = _gaMissionInfoList.Find(delegate(GameMissionInfo p) {
			// IDが一致しないなら、飛ばす
			if (p.mission_id != missionID) return false;

			// Throws if the entry has no master record, since FindDataByMstID returns null then.
			MstMissionInfo mission = FindDataByMstID(p.mission_id);
			// 常時有効なら、抜ける
			if (mission.type == MissionType.NORMAL) return true;

			// 有効なミッションか、日時チェック
			if (p.start_time <= now && now <= p.end_time) {
				return true;	// ミッション有効
			}

			return false;
		});

		return info;
	}
}
