/*
 * Holds one friend or helper entry: profile values, nested character and card data, and a helper
 * kind. update() forwards the call to the nested objects when they are present, and uid serves as
 * the long key required by IBodyTargetData.
 */
using UnityEngine;


// フレンドの情報
public class FriendInfo :
	IBodyTargetData	// プレゼント機能用.
{
	public enum HelperType
	{
		Guest,
		Friend,
		Assist,
	}

	public int uid;
	public int lv;
	public int lasttime;        // 最終起動時間
	public string name;
	public CharaInfo live;		// キャラ情報
	public CardInfo hero;       // 携帯獣情報
	public int friendNum;       // ともだち一覧表示数
	public int friendMax;		// 仲間部屋最大登録数

	public long _uniqueKey {
		get { return uid; }
	}

	public HelperType helperType {
		get;
		set;
	}

	public bool isFriend {
		get {
			// Guest is the only kind that reports false.
			return this.helperType == HelperType.Friend || this.helperType == HelperType.Assist;
		}
	}

	public void update()
	{
		if (live != null)
		{
			live.update();
		}
		if (hero != null)
		{
			hero.update();
		}
	}
}
