/*
 * Defines the records for quest master entries, player quest progress, unlock conditions, drops,
 * assist helpers, reward boxes and quest messages. QuestDigest holds a quest's fixed settings and
 * QuestCurrent holds the player's state for the same quest id. QuestProgressInfo pairs one of each
 * so screens can ask about progress without repeating the lookups. QDCondition turns a single
 * unlock rule into display text by looking up names through DataManager, and
 * QuestDigest.GetConditionsStr joins those texts. QDHelper builds a FriendInfo for an assist
 * helper from a hero's stored parameters.
 */
using System;
using UnityEngine;

using MiniJSON;


public class TreasureList
{
	public int			pre;
	public TreasureType	box;
}

//クエストダイジェスト追加条件用クラス
public class QDFlagChara
{
	public int	cid;
	public int	lv;
}
public class QDFlagQuest
{
	public int			type;
	public int			qid;
}
public class QDFlagTime
{
	public int			start;
	public int			end;
}
public class QDFlagChain
{
	public int			id;
	public int			cnt;
}

[Obsolete( "削除予定" )]
public class QuestDigestFlag
{
	public QDFlagChara[]	chara;
	public QDFlagQuest[]	quest;
	public QDFlagTime		time;
	public QDFlagChain[]	chain_group;
}

//クエストダイジェスト追加条件用クラス
public class QDCondition
{
	/// <summary>
	/// The stored type code picks the branch in both text builders below. A value not listed here
	/// makes both of them return null.
	/// </summary>
	public enum Type
	{
		quest		= 0,
		chara		= 1,
		live_chara	= 2,
		raid		= 3,			//レイド
		subjugation	= 4,			//エリア制圧
		greatbattle	= 5,			//大規模？
	}

	/// <summary>
	/// Sentinel values for val. A chara condition with 0 gets the wording without a level in the
	/// chain-story text, and an event condition with -1 gets no difficulty suffix.
	/// </summary>
	const int	kNotCareLV			= 0;
	const int	kNotCareDifficulty	= -1;

	public int		id;				//  1            : キャラID/クエストID		(required)
	public Type		type;			//  1            : 0 -> クエスト/1 -> キャラ	(required)
	/// <summary>
	/// The meaning of val depends on type. It is a level for chara and live_chara, and a difficulty
	/// for raid and subjugation; quest conditions never read it in either text builder.
	/// </summary>
	public int		val;			//  0 - クエスト : 難易度 0:ベリーイージー 1:ベリーノーマル 2:ノーマル 3:ハード 4:ベリーハード (リライターはlv指定)

	// ----------------------------------------------------
	public QDCondition DeepCopy()
	{
		// All three fields are value types, so copying them field by field gives a copy that
		// shares nothing with the source.
		return new QDCondition(){
			id	= this.id,
			type= this.type,
			val	= this.val
		};
	}

	/// <summary>
	/// 状態を文章にして返す
	/// 
	/// !!!出来るだけ使わないようにしてください
	/// </summary>
	public string GetConditionStr()
	{
		// Each branch looks up a name by id and uses a fixed placeholder name when the lookup
		// returns null. The chara and live_chara branches append val as the level. The raid and
		// subjugation branches pass a null name on a failed lookup, and GetConditionStrEvent
		// replaces it with a placeholder.
		if( type == QDCondition.Type.chara ) {
			heroCharaParameter	chara = DataManager.hero.get( id );
			string	heroName = (chara != null) ? chara.name : "不明なレブナント";
			return string.Format( "{0}のレベル{1}以上で開放", heroName, val );
		} else if ( type == QDCondition.Type.quest ) {
			QuestDigest		quest = DataManager.quest.findDigest( id );
			string	questName = (quest != null) ? quest.name : "不明なクエスト";
			return string.Format( "{0}クリアで開放", questName );
		} else if ( type == QDCondition.Type.live_chara ) {
			liveCharaParameter	chara = DataManager.live.get( id );
			string	heroName = (chara != null) ? chara.name : "不明なリライター";
			return string.Format( "{0}のレベル{1}以上で開放", heroName, val );
		} else if ( type == QDCondition.Type.raid ) {
			var raid = DataManager.raid.FindRaidSettingSimple(id);
			string	eventName   = (raid != null) ? raid.name : null;
			return GetConditionStrEvent(eventName, val);
		} else if ( type == QDCondition.Type.subjugation ) {
			var sub = DataManager.subjugation.FindSettingSimple(id);
			string	eventName   = (sub != null) ? sub.name : null;
			return GetConditionStrEvent(eventName, val);
		} else if ( type == QDCondition.Type.greatbattle ) {
			// This type gets fixed text, with no lookup.
			return "未実装";
		}

		// 異常
		return null;
	}

	string GetConditionStrEvent(string eventName, int difficulty)
	{
		// A null or empty name becomes the placeholder here, so callers may pass null.
		if (eventName.IsNullOrEmpty()) eventName = "不明なイベント";
		// With difficulty -1 only the event name is used; with difficulty 3 the name is followed
		// by RaidUtil's text for 3.
		if( difficulty == kNotCareDifficulty ) {
			return string.Format( "{0}クリアで開放", eventName );
		} else {
			return string.Format( "{0}{1}クリアで開放", eventName, RaidUtil.GetDifficultyStr(difficulty) );
		}
	}


	/// <summary>
	/// CSS の 「あらすじ見る」画面で使うバージョン
	/// </summary>
	public string GetConditionStrWhenChainStoryScene()
	{
		// Builds multi-line wording for the same condition types. Unlike GetConditionStr, the
		// chara branch also falls back when the hero exists but its name is null.
		if (type == QDCondition.Type.chara) {
			heroCharaParameter chara = DataManager.hero.get(id);

			string heroName = "不明なレブナント";

			if( chara != null ) {
				if( chara.name != null ) {
					heroName = chara.name;
				}
			}

			// For example, val 0 yields the wording with no level, and val 40 puts 40 into the
			// level wording.
			if (val == kNotCareLV) {

				return
					string.Format ("レブナント\n「{0}」\nを仲間にする", heroName);

			} else {
				return
					string.Format ("レブナント\n「{0}」\nをＬＶ{1}にする", heroName, val);
			}
		} else if (type == QDCondition.Type.quest) {
			QuestDigest quest = DataManager.quest.findDigest (id);

			string questName = quest != null ? quest.name : "不明なクエスト";

			return string.Format ("クエスト\n「{0}」をクリア", questName);

		} else if (type == QDCondition.Type.live_chara) {
			// Here live_chara ignores val, while GetConditionStr prints it as a level.
			liveCharaParameter chara = DataManager.live.get (id);
			string					heroName = (chara != null) ? chara.name : "不明なリライター";

			return
				string.Format ("リライター\n「{0}」\nを仲間にする", heroName);
		} else if (type == QDCondition.Type.raid) {
			var raid = DataManager.raid.FindRaidSettingSimple(id);
			string	eventName   = (raid != null) ? raid.name : null;
			return GetConditionStrEventWhenChainStoryScene(eventName, val);
		} else if (type == QDCondition.Type.subjugation) {
			var sub = DataManager.subjugation.FindSettingSimple(id);
			string	eventName   = (sub != null) ? sub.name : null;
			return GetConditionStrEventWhenChainStoryScene(eventName, val);
		} else if ( type == QDCondition.Type.greatbattle ) {
			return "未実装";
		}
		// 異常
		return null;
	}

	string GetConditionStrEventWhenChainStoryScene(string eventName, int difficulty)
	{
		// Follows the same null and -1 rules as GetConditionStrEvent, with the difficulty text
		// placed inside the quoted name.
		if (eventName.IsNullOrEmpty()) eventName = "不明なイベント";
		if( difficulty == kNotCareDifficulty ) {
			return string.Format( "イベント\n「{0}」\nをクリア", eventName );
		} else {
			return string.Format( "イベント\n「{0}{1}」\nをクリア", eventName, RaidUtil.GetDifficultyStr(difficulty));
		}
	}


}//class QDCondition

//クエストダイジェスト追加スキル用クラス
public class QDAppendSkill
{
	public int		cid;				//  1            : キャラID		(required)
	public int		idx;
}


//クエストダイジェストドロップアイテムクラス

public class QDDropItem : System.IEquatable<QDDropItem>
{
	public int				drop_id;		//id	ItemID or BoxID
	public TreasureKind	drop_type;	//type	0->アイテム(宝箱)/1->セルゲーム(宝箱 ID：　モックコインへの参照)
	
	/// <summary>
	/// Two drops are equal when both drop_id and drop_type match. Because the implementation is
	/// explicit, it is reached only through an IEquatable&lt;QDDropItem&gt; reference, such as the
	/// one EqualityComparer&lt;QDDropItem&gt;.Default uses.
	/// </summary>
	bool System.IEquatable<QDDropItem>.Equals(QDDropItem p)
	{
		if( p == null ) return false;
		return ( p.drop_id == this.drop_id && p.drop_type == this.drop_type );
	}
	
	/// <summary>
	/// ハッシュコードを返す
	/// </summary>
	public override int GetHashCode()
	{
		// Equal pairs always give equal hashes. For example, drop_type 1 with drop_id 25 gives
		// 10025.
		return (int)drop_type * 10000 + drop_id;
	}
}

public class QDDropItemList
{
	public QDDropItem[]	drop_item_ary;
}
// クエストメッセージ用クラス

public class QuestMessageList
{
	public enum Type
	{
		MainQuest 	= 0,
		Gacha 		= 1,
		BossBattle 	= 2,
	}

	public int			id;// 1 
	public Type			type;// 1 
	public int			val;// 1 
	public string		message;// 1 
}

// クエストパーツ用クラス
public class QuestPartList
{
	public int		id;
	public string	text;
}

//クエスト指定用クラス
public class QuestMainLast
{
	public int		id		;
	public int		questId	;	//クエストID
	public int		episodeId;
	public int		episodeMax;
}

//クエストへルパー追加条件用クラス
public class QDHelper
{
	public int		chapter;// chapter   = 0..chapter_cnt-1
	public int		cid;
	public int		lv;
	public int		hp;
	public int		atk;
	public int[]	ability_id_list;
	public int[]	potential_flag_list;
	public int		weapon_id;
	public string	comment;

//	-----------------

	/// <summary>
	/// - ヘルパー情報を書き換えたフレンド情報生成
	/// </summary>
	/// <returns>
	/// The help friend info.
	/// </returns>
	public FriendInfo CreateFriendInfo()
	{
		// Returns null for a non-positive cid or an unknown hero. Otherwise it returns an
		// assist-type entry with a zero uid and fixed name and level.
		if (cid <= 0) {
			return null;
		}
		heroCharaParameter param = DataManager.hero.get(cid);	
		if (param == null) {
			return null;
		}
		FriendInfo info = new FriendInfo(); 
		//ヘルパーFriend情報作成
		int	maxlv	= param.maxlv;
		int	lb		= 0;
		// A level above the hero's maxlv raises the cap to the next multiple of 5 and counts the
		// extra 5-level steps as limit breaks. For example, base maxlv 50 and lv 57 give (61/5)*5
		// = 60 and lb (60-50)/5 = 2.
		if (lv > maxlv) {
			// レベル上書きの場合、上書きしたレベルに応じた限界到達回数（payload） = の算出
			maxlv	= (lv + 4) / 5 * 5;
			lb		= (maxlv - param.maxlv) / 5;
		}
		info.uid  = 0;
		info.lv = 1;
		info.lasttime = 0;
		info.name = "アシスト";
		info.live = null;
		// The first of three weapon slots holds weapon_id and the other two hold -1. potentialLv
		// starts as three zeros and is filled below.
		info.hero = new CardInfo {
			ATK	= atk,
			HP	= hp,
			maxlv = maxlv,
			limit_break = lb,
			weapons = new CardInfo.WeaponData[]{
				new CardInfo.WeaponData{wid = weapon_id},
				new CardInfo.WeaponData{wid = -1},
				new CardInfo.WeaponData{wid = -1}
			},
			potentialLv		= new int[3],
			
			ID				= cid,
			lv				= lv,
			idx				= -1,
			type			= CardType.Chara,
			locked			= false,
			disp_exp		= 0,
			next_exp		= 10000,
			skillid			= ability_id_list,
			primary_widx	= 0,
		};

		info.friendNum	= 0;
		info.friendMax	= 0;
		info.helperType	= FriendInfo.HelperType.Assist;

		// Each index flagged above zero gets the hero's max level for that potential. Indexes past
		// the end of the hero's potential data are left at 0.
		if (potential_flag_list != null && param.potentialDataList != null) {
			for (int i=0; i<potential_flag_list.Length; i++) {
				if (potential_flag_list[i] > 0 && i < param.potentialDataList.Length) {
					info.hero.potentialLv[i] = param.potentialDataList[i].max_lv;
				}
			}
		}

		return info;
	}
}

/// <summary>
/// クエストプロダクト/ボーナス
/// </summary>
public class RewardBoxData
{
	public TreasureBoxType	type;
	public TreasureType		box;

	public RewardBoxData DeepCopy()
	{
		return new RewardBoxData(){ type = type, box = box };
	}
}

// クエスト攻略進行状態画面用データ
public class QuestProgressInfo
{
	/// <summary>
	/// Either field may be null: Create(null, null) is allowed, and a digest may have no current
	/// entry.
	/// </summary>
	public QuestDigest	_qd;
	public QuestCurrent	_qc;

	//----------------------------------------
	#region <表記が長いので、省略して使う用関数>

	/// <summary>
	/// クエスト進行度情報クラス生成(const version)
	/// </summary>
	public static QuestProgressInfo Create(int questId)
	{
		// An unknown id gives a null digest, so the result holds two nulls and IsValid returns
		// false.
		return Create( DataManager.quest.findDigest(questId) );
	}
	/// <summary>
	/// クエスト進行度情報クラス生成
	/// </summary>
	public static QuestProgressInfo Create(QuestDigest questDigest=null)
	{
		if( questDigest != null )
		{
			// The current entry is found by the digest's quest_id and is null when the player has
			// no progress recorded.
			return Create( questDigest, DataManager.quest.findCurrent(questDigest.quest_id) );
		}
		else
		{
			return Create(null, null);
		}
	}
	/// <summary>
	/// クエスト進行度情報クラス生成
	/// </summary>
	public static QuestProgressInfo Create(QuestDigest questDigest,QuestCurrent questCurrent)
	{
		QuestProgressInfo res = new QuestProgressInfo();
		res.Init(questDigest, questCurrent);
		return res;
	}
	//----------------------------------------
	/// <summary>
	/// クエスト進行度情報クラス初期化
	/// </summary>
	public void Init(QuestDigest questDigest,QuestCurrent questCurrent)
	{
		_qd = questDigest;
		_qc = questCurrent;
	}
	/// <summary>
	/// 現在進捗段階
	/// </summary>
	public int stepCurrent { get { return ( _qc.stepNow < 0 ) ? 0 : _qc.stepNow; } }

	/// <summary>
	/// These accessors return 0, an empty string or QuestType.None when no digest is set, so they
	/// work on the instance Create(null) returns.
	/// </summary>
	public int		quest_id	{ get { return ( _qd != null ) ? _qd.quest_id : 0; } }
	public int		area_id		{ get { return ( _qd != null ) ? _qd.area_id : 0; } }
	public int		place_id	{ get { return ( _qd != null ) ? _qd.place_id : 0; } }
	public string	name		{ get { return ( _qd != null ) ? _qd.name : string.Empty; } }
	public QuestType	type	{ get { return ( _qd != null ) ? _qd.type : QuestType.None; } }

	/// <summary>
	/// 表記する値の有効性チェック
	/// </summary>
	public bool IsValid ()
	{
		// Only the digest is checked; a null _qc still counts as valid.
		if( _qd == null )
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	/// <summary>
	/// クエストが完了しているかどうか
	/// </summary>
	public bool IsComplete()
	{
		// Free quests count as complete once any result rank is recorded. Other quests count as
		// complete once stepNow reaches chapter_cnt; for example, chapter_cnt 3 with stepNow 3 is
		// complete.
		if( _qd.type == QuestType.Free ) {
			// 特殊クエストの時は、クリア評価の実績もチェック
			return ( _qc.result_rank != QuestCurrent.Rank.None );
		} else {
			return ( _qc.stepNow >= _qd.chapter_cnt );
		}
	}

	public bool IsFirstChapter()
	{
		if( _qc != null )
		{
			// Both -1 (never entered) and 0 count as the first chapter; without a current entry
			// the answer is false.
			return (_qc.stepNow <= 0);
		}
		else
		{
			return false;
		}
	}

	public bool IsLastChapter()
	{
		if( _qc != null && _qd != null)
		{
			// Compares the clamped current_chapter with chapter_cnt, so this is true once the step
			// count equals the chapter count.
			return (_qc.current_chapter == _qd.chapter_cnt);
		}
		else
		{
			return false;
		}
	}

	public bool IsNew()
	{
		if( _qc != null )
		{
			// -1 is the initial stepNow of a new QuestCurrent.
			return (_qc.stepNow == -1);
		}
		else
		{
			return false;
		}
	}

	#endregion
}

/// <summary>
/// クエストデータ ダイジェスト版
/// </summary>
public class QuestDigest
{
	public string		name;			// 3 クエスト名
	/// <summary>
	/// daQuest.createQuestDigest overwrites this with the index of the group the entry was parsed
	/// from.
	/// </summary>
	public QuestType	type;			// 1 0:main 1:side 2:free 3:daily
	public QuestKind	kind;			// 6 クエスト区分
	public QuestKindPrm	kind_prm;		// 7 クエスト区分パラメータ
	public QDCondition[]	conditions;	// 0 クエスト開示条件
	public QDAppendSkill	append_skill;	// 0 追加で持つスキル
	public QDHelper[]		helper;		// 0 追加で持つヘルパー情報
	public QDDropItemList[]	drop_item_list;	// 0 ドロップ情報
	public QuestDigestFlag	flag;			// 0 開放フラグ(連鎖グループ等)
	
	public int		quest_id;// 3 クエストの id ( note: App_api の書き方ではプライベート変数)
	public int		area_id;// 3 エリアid
	public int		place_id;// 3 プレイスid
	public int		section_id;			// override :int = 0
	public int		stamina;					// override :int = 0
	public int		chapter_cnt;// 1 chapter数
	public int		difficulty;// 3 難易度(0:ベリーイージー 1:ベリーノーマル 2:ノーマル 3:ハード 4:ベリーハード)
	public RewardBoxData	reward_data;// 0 クエストクリアBOX

	public int[]	chara_list;			 		//  1 キャラクターリスト
	public int[]	disp_ability_ids;			//  0 習得可能カード詳細ID表示ON時のキャラIDリスト
	public string[]	disp_place_list;			//  0 スターポイント名表記リスト
	public string[]	disp_year_list;	 		//  0 年代名表記リスト
    public int[]    score_list;                 // スコア
	public string	disp_text;	 				//  0 ストーリー概要
	public int		attacker_param;				//  0 錬術師ポイント
	public int		rider_param;				//  0 騎乗師ポイント
	public int		shooter_param;				//  0 銃師ポイント
    public int      part;                       //  0 クエストの分類
	public int		fragment_item_id;			//  0 クエスト単位で対応するボス素材のItemのID
	public int		start;						//  0 クエスト動作開始時間 		※ver11修正
	public int		end;						//  0 クエスト動作終了時間		※ver11修正
	public BattleBonusCondition[]	bonus_text_list;			//  0 報酬テキスト
	public int[]				rule_set_list;				//  0 敵対象定義

	public FreeQuestType GetFreeQuestType()
	{
		if (type == QuestType.Free) {
			// Within Free quests, a non-zero fragment_item_id marks a boss battle; any other Free
			// quest is a weapon battle.
			if (fragment_item_id != 0) {
				return FreeQuestType.BossBattle;
			} else {
				return FreeQuestType.WeaponBattle;
			}
		} else {
			return FreeQuestType.None;
		}		
	}

	/// <summary>
	/// 特殊クエストタイプ
	/// </summary>
	public enum FreeQuestType
	{
		None,
		BossBattle,
		WeaponBattle,
	}

	/// <summary>
	/// クエストの状態文章化
	/// </summary>
	public string GetConditionsStr ()
	{
		// Joins the non-empty condition texts with newlines and skips null conditions. It returns
		// null when there is no conditions array, and an empty string when no condition produces
		// text.
		if( conditions == null ) return null;

		bool flg = true;
		string	strRes = string.Empty;

		foreach( QDCondition cond in conditions )
		{
			if( cond == null ) continue;

			string	str = cond.GetConditionStr();
			if( str.IsNullOrEmpty() == false )
			{
				if( flg )
				{
					flg = false;
					strRes += str;
				}
				else
				{
					strRes += "\n" + str;
				}
			}
		}

		return strRes;
	}

	//---------------------------------------
	public int GetScore( int idx )
	{
		// A missing list or an out-of-range index gives 0 instead of an exception.
		if( score_list == null ) return 0;
		if( idx < 0 || score_list.Length <= idx ) return 0;
		return score_list[ idx ];
	}

	/// <summary>
	/// 初期クエストか
	/// </summary>
	public bool IsFirstQuest( int heroId)
	{
		// Only HeroChara-type quests can match. The result is true when this quest is the hero's
		// first_quest.
		heroCharaParameter param = DataManager.hero.get (heroId);
		if (param != null && type == QuestType.HeroChara) 
		{
			//エントリークエストのIDが一致するか
			return this.quest_id == param.first_quest;
		}
		return false;
	}



    /// <summary>
    /// スコアの取得（Clamp）
    /// </summary>
    public int GetScoreWithClamp(int idx)
    {
        // An out-of-range index is pulled to the nearest end; for example, with 3 scores, idx 5
        // reads index 2 and idx -1 reads index 0.
        if (score_list == null || score_list.Length == 0) return 0;
        // An empty score_list gives 0, the same as a missing one.
        idx = Mathf.Clamp(idx, 0, score_list.Length - 1);
        return score_list[idx];
    }

	/// <summary>
	/// ドロップアイテム情報取得(指定チャプターのもの)
	/// </summary>
	public QDDropItem[] GetDropItemArr(int chapter)
	{
		// The chapter is a 0-based index into drop_item_list. Any missing level (the list, the
		// chapter entry or its array) gives null.
		if( drop_item_list == null ) return null;
		if( chapter < 0 || drop_item_list.Length <= chapter ) return null;

		QDDropItemList	itemList = drop_item_list[ chapter ];
		if( itemList == null ) return null;

		QDDropItem[] dropItems = itemList.drop_item_ary;
		if( dropItems == null ) return null;

		return dropItems;
	}
}//class QuestDigest

/// <summary>
/// クエストデータ 現在状態
/// </summary>
public class QuestCurrent : IBodyTargetData
{
	public int		id;// (QuestDigestと一致するIDで紐づけられる)
	public QuestType type;// 1 0:main 1:side 2:free 3:daily
	public int		win_cnt;
	/// <summary>
	/// -1 marks a quest not yet entered; IsNew and IsFirstChapter rely on this starting value.
	/// </summary>
	public int		stepNow = -1;// = current_chapter :int = 0
	public Rank		result_rank = Rank.None;// : 0

	public int current_chapter {
		// Turns -1 into 0 so the value can be used as an index, for example into disp_year_list.
		get { return ( stepNow < 0 )? 0 :stepNow; }
	}

	public enum Rank
	{
		/// <summary>
		/// None (-1) means no clear has been recorded; IsComplete checks this for Free quests.
		/// </summary>
		None	= -1,
		C		= 0,
		B		= 1,
		A		= 2,
		S		= 3,
	}

	/// <summary>
	/// Exposes id, widened to long, as the key IBodyTargetData requires.
	/// </summary>
	public long _uniqueKey {
		get { return id; }
	}
}
