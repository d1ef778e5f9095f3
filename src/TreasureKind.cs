/// <summary>
/// Holds the data passed around a battle and its result screen: an icon-name lookup for treasure
/// types, a win check, reward entries, enemy spawn tables, level snapshots and earned totals. Enemy
/// tables nest as EnesetInfo waves holding WaveInfo entries holding EnemyInfo entries, and DeepCopy
/// at each level rebuilds the arrays below it, so a copy can be edited without touching its source.
/// CharaResultInfo.Create fills a before-and-after pair of CharaLvInfo from either a CharaInfo or a
/// CardInfo, and IsLevelUp compares that pair, so Create must run first. daBattleEarning gathers
/// these results with before-and-after totals.
/// </summary>
internal static class TreasureTypeExt
{
	/// <summary>
	/// 宝箱のアイコン名を返す.
	/// </summary>
	/// <returns>The icon name.</returns>
	/// <param name="type">Type.</param>
	public static string GetIconName(this TreasureType type)
	{
		// Gold and Silver each have their own icon name; every other TreasureType value falls
		// through to the default icon.
		switch (type)
		{
			case TreasureType.Gold:
				return "btl_gui_tresure_info_12";
			case TreasureType.Silver:
				return "btl_gui_tresure_info_11";
			default:
				return "btl_gui_tresure_info_10";
		}
	}
}

internal static class BattleResultExt
{
	/// <summary>
	/// バトル結果 Winの判定.
	/// </summary>
	/// <returns><c>true</c>, if won; <c>false</c> otherwise.</returns>
	/// <param name="result">Result.</param>
	public static bool IsWin(this BattleResult result)
	{
		return result == BattleResult.Win;
	}
}

/// <summary>
/// One reward entry, described by treasure type, kind, id and value.
/// </summary>
public class ItemDetail
{
	public TreasureType treasure;
	public TreasureKind type;
	public int id;
	public int val;
	public bool isClosed;  //!< 宝箱が開いていない状態かどうかのフラグ

	public ItemDetail() { }

    public bool IsCardType
    {
        get
        {
            // The card kind and its two variants card_rf and card_lb count as cards; every other
            // kind gives false.
            if (type == TreasureKind.card || type == TreasureKind.card_rf || type == TreasureKind.card_lb)
            {
                return true;
            }

            return false;
        }
    }

    public static TreasureKind ToTreasureKind(string type)
    {
        // Enum.Parse is case-sensitive here and throws ArgumentException for a name that is not a
        // TreasureKind member; a numeric string parses to that number even when no member has it.
        return (TreasureKind)System.Enum.Parse(typeof(TreasureKind), type);
    }
}

public class EnemyInfo
{
	public int eneid;
	public float wait;
	public int px;
	public int pz;
	public int advent;
	public int hp;
	public int attack;
	public int group_id;
	public float entry_rate;               
	public int repeat_type; //!< 出現タイプ. 0:1度だけ  1:ウェーブの回数 2:無限ループ (すべてのウェーブに来たら、繰り返しはなし) //
	public TreasureType treasure;
	public BossFlag boss_flag;             //!< ボス指定フラグ.
	public int warning_flag;                   //!< アラートフラグ; 0:ないenemy 1:ギミック停止 2:ギミック個別停止 3:Boss警告      
	public int enemyIdx;                   //!< 敵初期化で設定される敵エリアDBで読み込んだ敵リストテーブルのインデックス;
	public int generateIdx;                //!< ウェーブの繰り返し対応 0〜
	public int generateWave;               //!< 同じ敵が重複して生成されないための識別用
	public bool warningInfo;				// 警告対象フラグ

    public EnemyInfo() { }

    public EnemyInfo DeepCopy()
    {
        // MemberwiseClone gives a new EnemyInfo with each field copied as it is; the as cast
        // cannot yield null because the clone has this object's runtime type.
        return base.MemberwiseClone() as EnemyInfo;
    }
};

public class WaveInfo
{
	public int seq;
	public WaveMoveType move_type;
	public EnemyInfo[] enemy;

    public WaveInfo() { }

    public WaveInfo DeepCopy()
    {
        // The clone still shares the source enemy array, so a fresh array is built and each entry
        // cloned; enemy must be non-null with no null entries, since Length and DeepCopy are used
        // on them directly.
        WaveInfo ret = base.MemberwiseClone() as WaveInfo;
        ret.enemy = new EnemyInfo[enemy.Length];
        for (int i = 0; i < enemy.Length; i++ )
        {
            ret.enemy[i] = enemy[i].DeepCopy();
        }

        return ret;
    }
};

public class EnesetInfo
{
	public WaveInfo[] wave;

    public EnesetInfo() { }

    public EnesetInfo DeepCopy()
    {
        EnesetInfo ret = base.MemberwiseClone() as EnesetInfo;
        // Each WaveInfo.DeepCopy copies its own enemies in turn, so the result shares no wave or
        // enemy object with the source.
        ret.wave = new WaveInfo[wave.Length];
        for (int i = 0; i < wave.Length; i++ )
        {
            ret.wave[i] = wave[i].DeepCopy();
        }

        return ret;
    }
};

public class CharaLvInfo
{
	public int lv;
	public int maxlv;
	public int atk;
	public int hp;
	public float expRate;
	public int limitBreak;
}

public class CharaResultInfo
{
	public CharaLvInfo prev = null;		// 以前のレベル
	public CharaLvInfo now = null;		// 現在のレベル
	public int expToNext;				// 次のレベルまでの必要な経験値の量
	public int successMode;				// 合成を行わなかったキャラを昇進させるかどうか フラグ
	public int charaID;					// ユニットID
	public long cardIdx;				// カードIDX
	public long liveIdx;				// アルバムIDX
	public QuestDigest newOpenedQuest;	// 開かれたストーリークエスト
	public int[] materialIds;			// 素材になったユニットたち

    /// <summary>
    /// Character overload: when charaPrev is null the before snapshot equals the after one, so
    /// IsLevelUp gives false; maxlv is never set, so it stays 0 in both snapshots and only lv
    /// decides.
    /// </summary>
    public void Create(CharaInfo charaPrev, CharaInfo charaNow)
    {
		charaID	= charaNow.ID;
		cardIdx = charaNow.idx;
		newOpenedQuest = null;

		prev = new CharaLvInfo();
        prev.expRate = 0.0f;  // キャラはexpの概念がないので固定
        prev.limitBreak = 0;
        if (charaPrev == null)
        {
            prev.lv = charaNow.lv;
            prev.atk = charaNow.ATK;
            prev.hp = charaNow.HP;
        }
        else 
        {
            prev.lv = charaPrev.lv;
            prev.atk = charaPrev.ATK;
            prev.hp = charaPrev.HP;
        }
        now = new CharaLvInfo(); 
        now.lv = charaNow.lv;
        now.atk = charaNow.ATK;
        now.hp = charaNow.HP;
        now.expRate = 0.0f;   // キャラはexpの概念がないので固定
        now.limitBreak = 0;

		expToNext = 0;
	}

	/// <summary>
	/// Card overload: idx is stored as liveIdx and materials is kept as the same array reference,
	/// possibly null; with cardPrev null the before snapshot copies cardNow but its expRate is left
	/// at 0.
	/// </summary>
	public void Create(CardInfo cardPrev, CardInfo cardNow, System.Int64 idx = 0, int[] materials = null)
	{
		liveIdx = idx;
		charaID	= cardNow.ID;
		cardIdx = cardNow.idx;
        newOpenedQuest = null;
		materialIds = materials;

		prev = new CharaLvInfo();
		if (cardPrev == null){
			prev.lv			= cardNow.lv;
            prev.maxlv      = cardNow.maxlv;
			prev.atk		= cardNow.ATK;
			prev.hp			= cardNow.HP;
			prev.expRate	= 0.0f;
            prev.limitBreak = cardNow.limit_break;
		}else{
			prev.lv			= cardPrev.lv;
            prev.maxlv      = cardPrev.maxlv;
			prev.atk		= cardPrev.ATK;
			prev.hp			= cardPrev.HP;
			// expRate is the filled share of the exp bar: disp_exp divided by next_exp, 0 when
			// next_exp is 0 to avoid dividing by zero, capped at 1. E.g. disp_exp 30 and next_exp
			// 120 give 0.25; disp_exp 150 gives 1.0.
			prev.expRate	= cardPrev.next_exp == 0 ? 0.0f : (float)cardPrev.disp_exp / (float)cardPrev.next_exp;
			if(prev.expRate > 1.0f){
				prev.expRate = 1.0f;
			}
            prev.limitBreak = cardPrev.limit_break;
		}

		now = new CharaLvInfo();
		now.lv			= cardNow.lv;
        now.maxlv       = cardNow.maxlv;
		now.atk			= cardNow.ATK;
		now.hp			= cardNow.HP;
		now.expRate		= cardNow.next_exp == 0 ? 0.0f : (float)cardNow.disp_exp / (float)cardNow.next_exp;
		if(now.expRate > 1.0f){
			now.expRate = 1.0f;
		}
        now.limitBreak = cardNow.limit_break;

		// Remaining exp is next_exp minus exp, e.g. next_exp 500 and exp 320 give 180; it reads
		// exp, not the disp_exp used for the rate above.
		expToNext = cardNow.next_exp - cardNow.exp;
	}

    public bool IsLevelUp()
    {
        // True when either the level or the level cap rose, e.g. lv 10 to 10 with maxlv 50 to 60
        // still counts; prev and now must have been set by Create.
        return (now.lv - prev.lv) > 0 || (now.maxlv - prev.maxlv) > 0;
    }
}

public class PlayerResultInfo
{
	public int exp;
	public int lv;
	public int money;
}

public class BattleResultBonus
{
	public bool rb0;
	public bool rb1;
	public bool rb2;
}

/// <summary>
/// Battle earnings, with prev and now pairs for totals before and after the earnings were added.
/// </summary>
public class daBattleEarning
{
	public int exp;				// 獲得経験値
	public int[] chara_exp;			// ユニットの獲得経験値
	public int gold;			// 獲得ゴールド
	public int bonus_point;		// 獲得ボーナスポイント
	public BattleResultBonus bonus;	// 獲得ボーナスポイント

	public ItemDetail quest_reward;		// クエスト報酬
	// 居残ってる必要性が少ない物

	public int prevLv;			//!< 経験値加算前の Lv.
	public int nowLv;			//!< 経験値加算後の Lv.
	public float prevExpRate;	//!< 経験値加算前の 次の Lv に向けての割合.
	public float nowExpRate;	//!< 経験値加算後の 次の Lv に向けての割合.
	public int expToNext;		//!< 次のレベルまでの必要な経験値の量
	
	public int prevMoney;	//!< 加算前の金
	public int nowMoney;	//!< 加算後の金
	
	public int prevGachaPt;	//!< 加算前のガチャポイント
	public int nowGachaPt;	//!< 加算後のガチャポイント
	
	public int prevCost;	//!< 加算前のコスト
	public int nowCost;		//!< 加算後のコスト
	
	public int prevFriendMax;	//!< 加算前のフレンド最大数
	public int nowFriendMax;	//!< 加算後のフレンド最大数

	public int prevStamina;	//!< 加算前のスタミナ
	public int nowStamina;	//!< 加算後のスタミナ

    public QuestCurrent.Rank resultRank;
	public int recoverAP;	//!< 回復値

	public int maxChain;

	public CharaResultInfo[] chara;		// キャラクターの獲得情報
	public ItemDetail[] treasure;		// 獲得ドロップアイテム
	public CardInfo[] card;				//!< 獲得ドロップアイテム(カードタイプ)
	public ItemDetail[] fragment_items;	//!< 獲得アイテム（ユニットのかけらや各種メダル)

    public int battlePoint; //!<グランドバトルで獲得するポイント
    public bool useSkip = false; //!< PVPでスキップをしたかどうかのフラグ
};

public class daBattleRule
{
	public float strength_hp;
	public float strength_atk;
}

public class BattleStartInfo
{
	public BattleMode mode;
	public MapType mapType;
	public int eventId;
}
