using UnityEngine;

/// <summary>
/// ガチャボタン情報
/// </summary>
public class GachaButtonInfo
{
	public bool enable;                  //! 有効無効
	public int recover_time;             //! 復活するガチャボタンの残り時間

	public int buy_cnt;                  //! 購入回数
	public int total_buy_cnt;            //! ガチャボタンを引いた回数
	public int step;                     //! ステップトータル回数によって変わる選択肢のデータ

	public Setting setting;              //! 設定データ

	/// <summary>
	/// ボタンID
	/// </summary>
	public int id { get { return setting.id; } }

	/// <summary>
	/// 支払い種別
	/// </summary>
	public PayType type { get { return setting.type; } }

	/// <summary>
	/// 支払い量
	/// </summary>
	public int price
	{
		// When a first bonus exists its bonus_price replaces the normal price; orgPrice always
		// gives the base price.
		get
		{
			if( setting.first_bonus != null )
			{
				return setting.first_bonus.bonus_price;
			}
			else
			{
				return setting.price;
			}
		}
	}

	/// <summary>
	/// 初回ボーナスを考慮しない元の支払い量
	/// </summary>
	public int orgPrice
	{
		get { return setting.price; }
	}

	/// <summary>
	/// 引ける数
	/// </summary>
	public int lot_cnt { get { return setting.lot_cnt; } }

	/// <summary>
	/// 専用ボタン種別
	/// </summary>
	public int panel_id { get { return setting.panel_id; } }

	/// <summary>
	/// 次のボタン情報
	/// </summary>
	public NextButton next_button { get { return setting.next_button; } }

	/// <summary>
	/// 初回ボーナス
	/// </summary>
	private FirstBonus first_bonus { get { return setting.first_bonus; } }

	/// <summary>
	/// 購入制限
	/// </summary>
	public BuyLimit buy_limit { get { return setting.buy_limit; } }

	/// <summary>
	/// 追加ボーナス
	/// </summary>
	public AdditionBonus addition_bonus { get { return setting.addition_bonus; } }

	/// <summary>
	/// 押せないボタン用（ダミー確率パック）
	/// </summary>
	public LotteryGroup lottery_group { get { return setting.lottery_group; } }

	/// <summary>
	/// SSR確定回数
	/// </summary>
	public int ssr_confirm_step { get { return setting.ssr_confirm_step; } }

	/// <summary>
	/// 購入制限があるか
	/// </summary>
	/// <returns>true:ある false:ない</returns>
	public bool IsBuyLimited()
	{
		return buy_limit != null;
	}

	/// <summary>
	/// ステップアップ対象か
	/// </summary>
	/// <returns>true:ステップアップ対象 false:ステップアップ対象外</returns>
	public bool IsStepup()
	{
		// A first-only confirm button never counts as step-up, even when next_button is set.
		return !IsFirstSSRDetermination() && next_button != null;
	}

	/// <summary>
	/// SSR確定初回か
	/// </summary>
	/// <returns>true:初回 false:初回以降</returns>
	public bool IsFirstSSRDetermination()
	{
		Confirm confirm = setting.confirm;
		return confirm != null && confirm.first_only;
	}

	/// <summary>
	/// SSR確定ステップアップ対象か
	/// </summary>
	/// <returns>true:対象 false:対象外</returns>
	public bool IsStepupSSRDetermination()
	{
		Confirm confirm = setting.confirm;
		return confirm != null && ! confirm.first_only;
	}

	/// <summary>
	/// 専用パネルが必要なタイプか判定
	/// </summary>
	public bool IsNeedSpecialButton()
	{
		// Any nonzero panel_id needs a dedicated panel.
		return( setting.panel_id != 0 );
	}

	//! ボタン設定
	public class Setting
	{
		public int id;                       //! ボタンID
		public PayType type;                 //! 支払い種別
		public int price;                    //! 支払い量
		public int lot_cnt;                  //! 引ける個数

		public int panel_id;                 //! 専用パネル種別

		public NextButton next_button;       //! 次のボタン

		public FirstBonus first_bonus;       //! 初回ボーナス

		public BuyLimit buy_limit;           //! 購入制限

		public AdditionBonus addition_bonus; //! 追加ボーナス

		public LotteryGroup lottery_group;   //! 押せないボタン用（ダミー排出確率）

		public Confirm confirm;              //! ステップアップ情報

		public int ssr_confirm_step;         //! 低レアだけ引いていくカウンター
	}

	//! 次のボタン
	public class NextButton
	{
		/// <summary>
		/// Set to -1 when the next step is receiving.
		/// </summary>
		public int id;          //! 次のID ※受取の場合は-1
		public bool terminal;   //! ガチャ終了か
	}

	//! 初回ボーナス情報
	public class FirstBonus
	{
		public int bonus_price;    //! 初回ボーナス支払い量
		public int bonus_reset;    //! 日替わりの復活時間
	}

	//! 制限リセット条件
	public enum BuyLimitType
	{
		None = 0,	//! 制限なし

		Daily = 1,	//! 日
		Monthly,	//! 月
	}

	//! 支払い種別
	public enum PayType
	{
		stone = 0,
		ticket = 1,
		point = 2,
		pay_stone = 3,
		stone_ticket = 4,
	}
	
	//! 購入制限
	public class BuyLimit
	{
		public int limit_cnt;                      //! 制限個数
		public BuyLimitType limit_reset;           //! リセット条件
	}

	//! 追加ボーナス
	public class AdditionBonus
	{
		public ItemDetail[] list;                  //! 追加ボーナスの品ぞろえ
		public int loop;                           //! ループ回数
	}

	//! ダミー確率パック
	public class LotteryGroup
	{
		public int[] id;                           //! 確率パックのID
		public float[] rate;                       //! その確率
	}

	//! 確認情報
	public class Confirm
	{
		public int cnt;                      //! ステップアップ用条件
		public bool first_only;              //! 初回ボーナスのみ 初回ボーナスの存未に関わらず初回だけ実行する系
	}
}
