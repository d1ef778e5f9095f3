/*
 * Holds the player, the transfer account, the open events and the friend and offer lists in
 * memory. The event list carries a server time at which it must be fetched again. ClearProgress
 * resets every field, and RemoveOfferedList keeps the offer counts in step with the list.
 */
using System.Collections.Generic;

/// <summary>
/// ユーザーデータ。
/// The player, the account for transfer, the events open to the user, and the friend and offer
/// lists with the server times until which they stay valid.
/// </summary>
public class daUser
{
	public PlayerInfo player;

	// 引き継ぎアカウント
	public UserAccount account;

	// 開催中のイベント
	public AvailableEventInfo[] eventList;

	// イベント一覧を取り直す時刻
	public int nextUpdateTime;

	// フレンド一覧と有効期限
	public List<FriendInfo> friendList = new List<FriendInfo>();
	public int FriendListExpire;

	// フレンド申請一覧と有効期限
	public List<FriendInfo> offeredList = new List<FriendInfo>();
	public int OfferedListExpire;
	public FriendOfferedCount offeredCount = new FriendOfferedCount();

	// フレンド画面に出す申請数
	public int offereds;

	public void ClearProgress()
	{
		player = new PlayerInfo();
		account = null;
		eventList = null;
		nextUpdateTime = 0;
		friendList.Clear();
		FriendListExpire = 0;
		offeredList.Clear();
		OfferedListExpire = 0;
		offeredCount = new FriendOfferedCount();
		offereds = 0;
	}

	public bool isFriend(int uid)
	{
		return friendList.Exists(p => p.uid == uid);
	}

	// 申請を処理したので一覧から外す
	public void RemoveOfferedList(int uid)
	{
		// RemoveAll returns how many entries matched, so a uid listed twice lowers both counts by
		// two; Math.Max stops them from going below zero.
		int removed = offeredList.RemoveAll(p => p.uid == uid);
		offeredCount.cnt = System.Math.Max(0, offeredCount.cnt - removed);
		offereds = System.Math.Max(0, offereds - removed);
	}

	// 一覧が無い、取り直す時刻を過ぎた、または取り直しを頼まれている
	public bool IsNeedUpdateAvailableEventList()
	{
		// The 0 that ClearProgress sets counts as past for any server time of 0 or more.
		return eventList == null || nextUpdateTime <= DataManager.getServerTime() || DataManager.localMap._flgForceGetAvailableEvent;
	}

	// 開催中の期間限定イベント(レイド)の数
	public int CalcAvailableRaidTotal()
	{
		return CountHolding(p => p.type == AvailableEventInfo.Type.Raid);
	}

	// 開催中のレイド以外のイベントの数
	public int GetAvailableEventTotalWithoutRaid()
	{
		// Entries of type None are left out of both counts.
		return CountHolding(p => p.type != AvailableEventInfo.Type.Raid && p.type != AvailableEventInfo.Type.None);
	}

	private int CountHolding(System.Predicate<AvailableEventInfo> match)
	{
		int count = 0;
		if (eventList != null)
		{
			// Server time is read once, so every entry is checked against the same moment.
			int now = DataManager.getServerTime();
			foreach (AvailableEventInfo info in eventList)
			{
				if (info != null && match(info) && info.IsHolding(now))
				{
					count++;
				}
			}
		}
		return count;
	}
}
