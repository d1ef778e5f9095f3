/*
 * Lets the player pick a battle level with six step buttons and a jump-to-max button. The chosen
 * level is shown as three digits, next to the score and token count tied to that level. Initialze
 * loads master rows into two level-keyed maps, sets up the nested Calculator that owns the current
 * value, and draws the fixed parts of the panel. Each step and max handler changes the Calculator,
 * redraws through UpdateParams and then refreshes button states through UpdateAdjustmentButtons.
 * OnClickYes and OnClickNo end the choice by handing the level, or -1, to the callback.
 */
using UnityEngine;

public class GreatBattleDialogLvChoice
	: BaseObject
{
	/// <summary>
	/// Order matters: each value is used as an index into _spriteAdjustmentButtons and
	/// _labelAdjustmentButtons, and Max gives the array size of six.
	/// </summary>
	private enum AdjustmentButton
	{
		OneUp = 0,
		TenUp,
		HundredUp,
		OneDown,
		TenDown,
		HundredDown,
		Max,
	}

	/// <summary>
	/// Holds the current level and keeps it within the min and max passed to Initialize; the
	/// defaults of 1 to 100 apply only until Initialize runs.
	/// </summary>
	private class Calculator
	{
		public enum Digit
		{
			One = 0,
			Ten,
			Hundred,
		}

		private int _now = 1;
		private int _minValue = 1;
		private int _maxValue = 100;

		/// <summary>
		/// Step size per digit; a digit missing from the map would make Up and Down move by 0.
		/// </summary>
		static private readonly System.Collections.Generic.Dictionary<Digit, int> _mapDigitToInt = new System.Collections.Generic.Dictionary<Digit, int>()
		{
			{ Digit.One, 1 },
			{ Digit.Ten, 10 },
			{ Digit.Hundred, 100 },
		};

		public int min { get{ return _minValue; } }
		public int max { get{ return _maxValue; } }

		/// <summary>
		/// Nothing is clamped here, so a now outside min..max stays as given until the first Up or
		/// Down pulls it back into range.
		/// </summary>
		public void Initialize(int now, int min, int max)
		{
			_now = now;
			_minValue = min;
			_maxValue = max;
		}

		/// <summary>
		/// Overshoot is clamped: at 95 with max 100, Ten adds 10 to get 105 and the clamp leaves
		/// 100.
		/// </summary>
		public void Up(Digit digit)
		{
			int addValue = _mapDigitToInt.GetValue(digit, 0);
			_now += addValue;
			_now = Mathf.Clamp(_now, _minValue, _maxValue);
		}

		/// <summary>
		/// The low side is clamped the same way: at 5 with min 1, Ten gives -5, which is clamped to
		/// 1.
		/// </summary>
		public void Down(Digit digit)
		{
			int addValue = _mapDigitToInt.GetValue(digit, 0);
			_now -= addValue;
			_now = Mathf.Clamp(_now, _minValue, _maxValue);
		}

		public void OverwriteToMax()
		{
			_now = _maxValue;
		}

		public int GetValue()
		{
			return Mathf.Clamp(_now, 1, 999); // 決戦LVは1~最大値(今は100)なので下限は控えめにする、上限は100が0になるのを防ぐため999で置いておく
		}

		/// <summary>
		/// The digit doesn't affect the answer. Any up step is allowed while the value is below the
		/// max, and Up clamps an overshoot, so at 99 all three up buttons stay enabled.
		/// </summary>
		public bool CanUp(Digit digit)
		{
			if(_now < _maxValue)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Likewise, every down button is enabled while the value is above the min.
		/// </summary>
		public bool CanDown(Digit digit)
		{
			if(_now > _minValue)
			{
				return true;
			}
			return false;
		}
	}

	public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/GreatBattle_Dialog_LvChoice";

	[SerializeField] private UILabel _labelOneDigit = null;
	[SerializeField] private UILabel _labelTenDigit = null;
	[SerializeField] private UILabel _labelHundredDigit = null;
	[SerializeField] private UILabel _labelMinLevel = null;
	[SerializeField] private GameObject _nullMaxLevel = null;
	[SerializeField] private UILabel _labelMaxLevelGreen = null;
	[SerializeField] private UILabel _labelMaxLevelRed = null;
	[SerializeField] private UISprite _spriteMaxLevelBase = null;
	[SerializeField] private UILabel _labelIndicatonScore = null;
	[SerializeField] private UILabel _labelToken = null;
	[SerializeField] private UISprite[] _spriteAdjustmentButtons = null;
	[SerializeField] private UILabel[] _labelAdjustmentButtons = null;
	[SerializeField] private GameObject _nullNextLossLeader = null;
	[SerializeField] private UITexture _texNextLossLeader = null;
	[SerializeField] private UISprite _sprNextLossLeader = null;
	[SerializeField] private GameObject _objNextLossLeaderIconBase = null;
	[SerializeField] private UILabel _labelNextLossLeaderPoint = null;

	private GreatBattleBriefing _model = null;
	private System.Action<int> _callback = null;
	/// <summary>
	/// Created with the field, so the handlers work against its default 1..100 range even before
	/// Initialze.
	/// </summary>
	private Calculator _calculator = new Calculator();
	private int _difficulty = 0;
	private int _clearBonusPoint = 0;
	private System.Collections.Generic.Dictionary<int, GreatBattle.MasterData.TokenDistributionData> _mapToken = new System.Collections.Generic.Dictionary<int, GreatBattle.MasterData.TokenDistributionData>();
	private System.Collections.Generic.Dictionary<int, GreatBattle.MasterData.CorrectionData> _mapCorrection = new System.Collections.Generic.Dictionary<int, GreatBattle.MasterData.CorrectionData>();
	private int _indicationScore = 0;

	/// <summary>
	/// The dialog stays hidden until Initialze activates it.
	/// </summary>
	private void Awake()
	{
		this.cachedGameObject.SetActive(false);
	}

	private void Start()
	{
		
	}

	private void Update()
	{
		
	}

	/// <summary>
	/// Must run before any button handler, since it fills the maps and the callback the other
	/// methods read. When MetaDataManager, the difficulty row or the setting is null, that lookup
	/// is skipped, leaving the score base at 0 or the maps empty.
	/// </summary>
	public void Initialze(GreatBattleBriefing model, int difficulty, int clearBonusPoint, int battleLevelNow, int battleLevelMin, int battleLevelMax, bool isMax, System.Action<int> callback)
	{
		this.cachedGameObject.SetActive(true);
		_model = model;
		_difficulty = difficulty;
		_clearBonusPoint = clearBonusPoint;
		_callback = callback;
		// カリキュレータの設定
		{
			_calculator.Initialize(battleLevelNow, battleLevelMin, battleLevelMax);
		}
		// 数値用のマスタの参照
		{
			var mgr = GreatBattle.MetaDataManager.GetInstance();
			if(mgr != null)
			{
				int greatBattleId = mgr.GetCurrentGreatBattleId();
				// 比較回避率
				{
					var diff = DataManager.greatBattle.GetDifficultyInfo(greatBattleId, difficulty);
					if(diff != null)
					{
						_indicationScore = diff.indication_score;
					}
				}
				var setting = DataManager.greatBattle.GetSetting(greatBattleId);
				if(setting != null)
				{
					// 補正率
					{
						var cor = DataManager.greatBattle.GetCorrection(setting.correction_id);
						if(cor != null)
						{
							if(cor.corrections != null)
							{
								for(int ii = 0; ii < cor.corrections.Length; ++ii)
								{
									// The maps are never cleared, so a level key that is already
									// present makes Dictionary.Add throw. This happens with a
									// repeated lv in the master rows or a second call.
									_mapCorrection.Add(
										cor.corrections[ii].lv,
										cor.corrections[ii]
									);
								}
							}
						}
					}
					// トークン獲得数
					{
						if(setting.token_distribution_list != null)
						{
							for(int ii = 0; ii < setting.token_distribution_list.Length; ++ii)
							{
								_mapToken.Add(
									setting.token_distribution_list[ii].lv, 
									setting.token_distribution_list[ii]
								);
							}
						}
					}
				}
			}
		}
		// 表示
		{
			_labelMaxLevelRed.cachedGameObject.SetActive(isMax);
			_labelMaxLevelGreen.cachedGameObject.SetActive(!isMax);
			if(isMax)
			{
				{
					// Copies the red label's button tints onto the max-level button, so its idle,
					// hover, pressed and disabled colors match the red style used when isMax is
					// set.
					var nullButton = _nullMaxLevel.GetComponent<NGUIButtonColorRecursive>();
					var redButton = _labelMaxLevelRed.cachedGameObject.GetComponent<NGUIButtonColorRecursive>();
					nullButton.defaultColor = redButton.defaultColor;
					nullButton.hover = redButton.hover;
					nullButton.pressed = redButton.pressed;
					nullButton.disabledColor = redButton.disabledColor;
				}
			}
			if(_model.isFoundLossLeader)
			{
				_nullNextLossLeader.SetActive(true);
				{
					// 次のラストリーダーに達するまでのポイント数
					int pointNow = _model.remainLossLeaderPoint;
					string text = string.Format("あと{0}", pointNow);
					_labelNextLossLeaderPoint.text = text;
				}
				{
					// アイコン
					var param = _model.lossLeaderParam;
					// Shows either the asset bundle texture or the category sprite with its base
					// frame, not both. The texture is requested from TextureManager first, and the
					// controller then waits for it by name.
					if(param.IsExistAssetbundleTexture())
					{
						_texNextLossLeader.cachedGameObject.SetActive(true);
						_sprNextLossLeader.cachedGameObject.SetActive(false);
						_objNextLossLeaderIconBase.SetActive(false);
						TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
						var texCtr = _texNextLossLeader.cachedGameObject.GetComponent<TextureController>();
						texCtr.LoadWaitAndSet(param._assetbundleName);
					}
					else
					{
						_sprNextLossLeader.spriteName = param._categoryIconLarge;
						_sprNextLossLeader.cachedGameObject.SetActive(true);
						_objNextLossLeaderIconBase.SetActive(true);
						_texNextLossLeader.cachedGameObject.SetActive(false);
					}
				}
			}
			else
			{
				_nullNextLossLeader.SetActive(false);
			}
			_labelMinLevel.text = battleLevelMin.ToString();
			_labelMaxLevelRed.text = battleLevelMax.ToString();
			_labelMaxLevelGreen.text = battleLevelMax.ToString();
			// Draws the initial value before the button states, so both reflect the Calculator
			// that was just initialized.
			UpdateParams();
			UpdateAdjustmentButtons();
		}
	}

	private void UpdateParams()
	{
		// 現在値を取得
		int value = _calculator.GetValue();
		// 全桁に分解
		{
			// D3 pads to three characters, so 7 becomes "007" and the hundred, ten and one labels
			// show 0, 0 and 7. The 999 cap in GetValue keeps the string at three characters for
			// this indexing.
			string text = string.Format("{0:D3}", value);
			_labelOneDigit.text = text[2].ToString();
			_labelTenDigit.text = text[1].ToString();
			_labelHundredDigit.text = text[0].ToString();
		}
		// 比較回避率表示
		{
			int result = 0;
			// A level with no correction row shows 0. Otherwise the difficulty's score is scaled
			// by the row's hp and floored: 1000 times 1.25 gives 1250.
			var item = _mapCorrection.GetValue(value, null);
			if(item != null)
			{
				result = Mathf.FloorToInt(_indicationScore * item.hp);
			}
			_labelIndicatonScore.text = result.ToString();
		}
		// トークン獲得数
		{
			int result = 0;
			var item = _mapToken.GetValue(value, null);
			if(item != null)
			{
				// The rate is fixed at 1, so the result is the row's val, floored.
				float rate = 1f;
				result = Mathf.FloorToInt(item.val * rate);
			}
			// The clear bonus is added even when there is no token row for the level. A val of 30
			// with a bonus of 5 shows 35; no row with a bonus of 5 shows 5.
			if(_clearBonusPoint > 0)
			{
				result += _clearBonusPoint;
			}
			_labelToken.text = result.ToString();
		}
	}

	private void UpdateAdjustmentButtons()
	{
		// The three up entries always share one state and the three down entries share another,
		// since CanUp and CanDown ignore the digit.
		bool[] ret = new bool[(int)AdjustmentButton.Max];
		ret[(int)AdjustmentButton.OneUp] = _calculator.CanUp(Calculator.Digit.One);
		ret[(int)AdjustmentButton.TenUp] = _calculator.CanUp(Calculator.Digit.Ten);
		ret[(int)AdjustmentButton.HundredUp] = _calculator.CanUp(Calculator.Digit.Hundred);
		ret[(int)AdjustmentButton.OneDown] = _calculator.CanDown(Calculator.Digit.One);
		ret[(int)AdjustmentButton.TenDown] = _calculator.CanDown(Calculator.Digit.Ten);
		ret[(int)AdjustmentButton.HundredDown] = _calculator.CanDown(Calculator.Digit.Hundred);
		for(int ii = 0; ii < (int)AdjustmentButton.Max; ++ii)
		{
			var item = (AdjustmentButton)ii;
			SetAdjustmentButtonCondition(ret[ii], item);
		}
	}

	/// <summary>
	/// Both serialized arrays must hold at least six elements in AdjustmentButton order, or
	/// indexing throws.
	/// </summary>
	private void SetAdjustmentButtonCondition(bool isAvailable, AdjustmentButton buttonId)
	{
		int index = (int)buttonId;
		if(isAvailable)
		{
			_spriteAdjustmentButtons[index].spriteName = "sort_btn_arrow_yellow";
			_spriteAdjustmentButtons[index].color = new Color32(255,255,255,255);
			_labelAdjustmentButtons[index].color = new Color32(255,255,255,255);
			_labelAdjustmentButtons[index].effectColor = new Color32(206,106,0,255);
			var color = _spriteAdjustmentButtons[index].cachedGameObject.GetComponent<NGUIButtonColorRecursive>();
			color.enabled = true;
			var collison = _spriteAdjustmentButtons[index].cachedGameObject.GetComponent<BoxCollider>();
			collison.enabled = true;
		}
		else
		{
			// A disabled button loses its collider, so clicks no longer reach the handler, and its
			// color component is switched off before it is greyed out.
			var color = _spriteAdjustmentButtons[index].cachedGameObject.GetComponent<NGUIButtonColorRecursive>();
			color.enabled = false;
			var collison = _spriteAdjustmentButtons[index].cachedGameObject.GetComponent<BoxCollider>();
			collison.enabled = false;
			_spriteAdjustmentButtons[index].spriteName = "sort_btn_descend";
			_spriteAdjustmentButtons[index].color = new Color32(156,156,156,255);
			_labelAdjustmentButtons[index].color = new Color32(152,152,152,255);
			_labelAdjustmentButtons[index].effectColor = new Color32(83,83,83,255);
		}
	}

	public void OnClickUpOneDigit()
	{
		// CanUp only decides whether the touch sound plays. Up runs either way and leaves the
		// value unchanged at the max because of the clamp.
		bool enable = _calculator.CanUp(Calculator.Digit.One);
		if(enable)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_calculator.Up(Calculator.Digit.One);
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickDownOneDigit()
	{
		// The down handlers follow the same pattern: no sound at the min, and Down's clamp keeps
		// the value there.
		bool enable = _calculator.CanDown(Calculator.Digit.One);
		if(enable)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_calculator.Down(Calculator.Digit.One);
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickUpTenDigit()
	{
		bool enable = _calculator.CanUp(Calculator.Digit.Ten);
		if(enable)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_calculator.Up(Calculator.Digit.Ten);
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickDownTenDigit()
	{
		bool enable = _calculator.CanDown(Calculator.Digit.Ten);
		if(enable)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_calculator.Down(Calculator.Digit.Ten);
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickUpHundredDigit()
	{
		bool enable = _calculator.CanUp(Calculator.Digit.Hundred);
		if(enable)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_calculator.Up(Calculator.Digit.Hundred);
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickDownHundredDigit()
	{
		bool enable = _calculator.CanDown(Calculator.Digit.Hundred);
		if(enable)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		_calculator.Down(Calculator.Digit.Hundred);
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickMaxDigit()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		// The sound plays unconditionally because UpdateAdjustmentButtons has no state for this
		// button. After the redraw, all up buttons are disabled.
		_calculator.OverwriteToMax();
		UpdateParams();
		UpdateAdjustmentButtons();
	}

	public void OnClickYes()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if(_callback != null)
		{
			// Passes the clamped value; the dialog is not hidden or destroyed here.
			_callback(_calculator.GetValue());
		}
	}

	public void OnClickNo()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		if(_callback != null)
		{
			// -1 marks a cancelled choice, since GetValue never returns less than 1.
			_callback(-1);
		}
	}
}
