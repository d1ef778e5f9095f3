using UnityEngine;

/// <summary>
/// ガチャ情報
/// </summary>
public class GachaInfo
{
	public enum LotteryType
	{
		Normal = 0,		// 通常ガチャ
		Various,		// 各種ガチャ
		Era,			// 北欧神話 ギリシャ神話ガチャ
		Event,			// イベントガチャ
		Extra,			// あそ/けい/リズカ/シエンガチャ
	}

	public enum EraKind
	{
		None = 0,		// 未指定
		FirstHalf,		// 前編
		LastHalf,		// 後編
	}

	//! ガチャ情報
	public int gacha_id;                        //! ガチャID
	public LotteryType type;                    //! ガチャ種別
	public EraKind kind;						//!  北欧/ギリシアガチャの場合「前編」「後編」かを設定する
	public string name;                         //! ガチャ名
	public string picture;                      //! ページ遷移して切り替わるボタンの画像
	public string top_img;                      //! ガチャ画面左上見切れ画像
	public Characters characters;               //! キャラリスト
	public int priority;                        //! 表示優先順位
	public bool center;							//! 画面中央表示フラグ

	public GachaButtonInfo[] button;            //! ガチャボタン全表示かつ切り替え可能なもの
	public GachaBoxInfo boxinfo;                //! ガチャ一覧のために保持しているキャラ情報

	public int starttime;                       //! 開催時間
	public int endtime;                         //! 終了時間
	public bool beginner;						//! 初心者向けガチャか？
	public int beginner_limit;					//! 初心者向けガチャならその最大時間

	/// <summary>
	/// ピックアップキャラ
	/// </summary>
	public class PickupChara
	{
		public int id;			//! 対象キャラID
		public int badge;		//! 目玉 新規:1/再生産:2 が入る
		public int sort_id;		//! ソートID
		/// <summary>
		/// -1 means no ability. Values 1 to 3 select a specific ability.
		/// </summary>
		public int ability_id;	//! -1はアビリティ無。1 ~ 3だったら指定IDのアビアリあり
		public int battle_special_effect_id;
	}

	/// <summary>
	/// 含有キャラ一覧
	/// </summary>
	public class Characters
	{
		public int[] other;                //! 含有キャラID 配列の場合はランダムとする
		public PickupChara[] pickup;       //! ピックアップキャラ
	}

	/// <summary>
	/// 通常ガチャか
	/// </summary>
	/// <returns><c>true</c> 通常ガチャ <c>false</c> 通常ガチャではない</returns>
	public bool IsNormalGacha()
	{
		return type == LotteryType.Normal;
	}

	/// <summary>
	/// イベント住人ガチャか
	/// </summary>
	/// <returns><c>true</c> イベント住人ガチャ <c>false</c> イベント住人ガチャではない</returns>
	public bool IsEventGacha()
	{
		return type == LotteryType.Event;
	}

	/// <summary>
	/// 各種ガチャか
	/// </summary>
	/// <returns><c>true</c> 各種ガチャ <c>false</c> 各種ガチャではない</returns>
	public bool IsVariousGacha()
	{
		return type == LotteryType.Various;
	}

	/// <summary>
	/// あそ・リズカ・シエンガチャか
	/// </summary>
	/// <returns><c>true</c> あそ・リズカ・シエンガチャ <c>false</c> あそ・リズカ・シエンガチャではない</returns>
	public bool IsExtraGacha()
	{
		return type == LotteryType.Extra;
	}

	/// <summary>
	/// 北欧/ギリシアガチャか
	/// </summary>
	/// <returns><c>true</c> 北欧/ギリシャ神話 <c>false</c> 北欧/ギリシャ神話ではない</returns>
	public bool IsEraGacha()
	{
		return type == LotteryType.Era;
	}

	/// <summary>
	/// 期間限定ガチャか
	/// </summary>
	/// <returns><c>true</c> 期間限定 <c>false</c> 期間限定ではない</returns>
	public bool IsLimitedGacha()
	{
		// Event and Extra lotteries count as limited-time.
		return ( type == LotteryType.Event || type == LotteryType.Extra );
	}

	/// <summary>
	/// 開催中か
	/// </summary>
	/// <returns>true:開催中 false:開催中ではない</returns>
	public bool IsInHolding( int nowTime )
	{
		if( this.beginner )
		{
			return ( this.starttime <= nowTime && nowTime <= this.endtime && nowTime <= this.beginner_limit );
		}
		else
		{
			return ( this.starttime <= nowTime && nowTime <= this.endtime );
		}
	}

	/// <summary>
	/// 終了時刻を返す：初心者向けガチャならbeginner_limit
	/// </summary>
	/// <returns>終了時刻</returns>
	public int GetEndTime()
	{
		if( this.beginner )
		{
			return this.beginner_limit;
		}
		else
		{
			return this.endtime;
		}
	}
}
