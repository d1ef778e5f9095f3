/*
 * Holds the session data the server returns: the session and user ids, one-time notices, and the
 * time windows of dungeon events. setSID passes the id on to NativePlugin as bytes. Each has*
 * property has a set*Shown method that nulls its field, after which the notice reads as handled.
 * The event methods look up windows by place and server time.
 */
using UnityEngine;
using System;


public class daSession {
	public string sid;
	public int	uid;
	public string	news;
	public GameLoginBonus[]  login_bonus;
	public PurchaseLoginBonus[] purchase_login_bonus;
	public string	help_bonus;
	public string	noahID;
	public int offset_sec;
	
	// 覗き見実装時に、セッションを保存できなくなってしまう。
	// 本来通常のセッションを退避し、覗き見に許可したセッションを利用するが、要件が詳細が分からないため
	// とりあえず利用。サーバ側に合わせるならば、フラグを追加して利用する予定。
	// visitor_qid = 覗き見実装に対応するため。空なら通常。入っていたらそのQIDを入れる。
	public int	visitor_qid;

	public GameDungeonEvent[] dungeon_event;

	public string shop_msg;

	public bool ignoreSearchEffect;

	public void setSID(string _sid)
	{
		sid = _sid;
		// uid is read at this moment, so it must be assigned before setSID for the plugin to
		// receive the right user.
		NativePlugin.updateSID(getSIDArray(), uid);
	}
	public byte[] getSIDArray() {
		// The string "INVALID" marks a session with no id; it gives null instead of going through
		// HexToBytes.
		if (sid == "INVALID") {
			return null;
		}

		return sid.HexToBytes();
	}
	public string getSID() {return sid;}
	
	public bool hasNews {get{return news!=null && news!=string.Empty;}}
	public void setNewsShown() { news=null;}
	/// <summary>
	/// Any non-null array counts as a pending login bonus, even an empty one.
	/// </summary>
	public bool hasLoginBonus {get{return login_bonus!=null;}}
	public void setLoginBonusShown() { login_bonus=null;}
	public bool hasHelpBonus {get{return help_bonus!=null && help_bonus!=string.Empty;}}
	public void setHelpBonusShown() { help_bonus=null;}

	public bool IsHoldEventBattle(int placeID, int curServerTime)
	{
		if (dungeon_event == null) {
			return false;
		}

		foreach (var dungeonEvent in dungeon_event) {
			if (dungeonEvent.place_id == placeID) {
				// Both ends are inclusive: with start_time 100 and end_time 200, server times 100
				// and 200 both match.
				if (dungeonEvent.start_time <= curServerTime && curServerTime <= dungeonEvent.end_time) {
					return true;
				}
			}
		}
		
		return false;
	}
				
	/// <summary>
	/// Same test as IsHoldEventBattle, but returns the first matching event instead of a flag.
	/// </summary>
	public GameDungeonEvent GetHoldingEventBattle(int placeID, int curServerTime)
	{
		if (dungeon_event == null) {
			return null;
		}

		foreach (var dungeonEvent in dungeon_event) {
			if (dungeonEvent.place_id == placeID) {
				if (dungeonEvent.start_time <= curServerTime && curServerTime <= dungeonEvent.end_time) {
					return dungeonEvent;
				}
			}
		}

		return null;
	}
}

[System.Serializable]
public class GameLoginBonus {
	public Type type;

	public enum Type
	{
		Normal,
		Event,
		Condition,
		Beginner,
	};

	public string img;
	public string bonus_text;
	public int continuous;
	public ItemDetail[] bonus_data;
};

[System.Serializable]
public class PurchaseLoginBonus {
	public string bonus_text;
	public string img;
	public int monthly_id;
	public int received_cnt;
	public int receive_cnt;
	public MonthlyItemDetail[] bonus_data;
};

[System.Serializable]
public class GameDungeonEvent {
	public int place_id;
 	public int start_time;
 	public int end_time;
};
