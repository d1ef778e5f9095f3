/*
 * Shows a confirmation window that either unlocks a card's potential ability at level 0 or raises
 * it by a chosen number of levels. Refresh records the card, slot and potential data, then
 * SetRelease or SetPowerUp fills the labels. Both rely on SetCoreInfo, which checks cores and
 * money, splits the core cost between the slot's base core and the almighty core, and starts
 * polling texture loads. The plus and minus buttons change _upgradeNum and recompute the costs.
 * Yes and No hand the result to the callbacks in InitDesc, and _bClose stops a second callback.
 */
using System;
using System.Text;
using System.Collections;
using UnityEngine;

public class PotentialReleaseWindow : MonoBehaviour {
	const string kResPath = "2D_WC/Prefab/Party/PotentialAbilityReleaseWindow";

	public UILabel _title;
	public UILabel _confirm;
	public UILabel _changeLv;
	public UILabel _needMoney;
	public UILabel _coreName;
	public GameObject _objLvSelect;
	public GameObject _objBtnYes;
	public GameObject _objBtnNo;
	public GameObject _objBtnClose;
	public GameObject _objCursor;
	public UIEventTrigger _evTriggerYes;
	public UIEventTrigger _evTriggerNo;
	public UIEventTrigger _evTriggerClose;
	public UIEventTrigger _evTriggerPlus;
	public UIEventTrigger _evTriggerMinus;
	public NGUIButtonColorRecursive _btnPlus;
	public NGUIButtonColorRecursive _btnMinus;
	/// <summary>
	/// Index 0 shows the ability as it is now and index 1 shows it after the change, matching
	/// AbilityStatus.
	/// </summary>
	public _Ability[] _abilities;
	/// <summary>
	/// Indexed by CoreKind: 0 is the required cost, 1 is the base core before and after, 2 is the
	/// almighty core before and after.
	/// </summary>
	public _Core[] _cores;

	enum AbilityStatus {
		Before = 0,
		After,
	};

	[Serializable]
	public class _Ability {
		public UILabel lv;
		public UILabel name;
		public UISprite icon;
	};

	enum CoreKind {
		Need = 0,
		UseBase,
		UseAlmighty,
	};

	/// <summary>
	/// Callbacks supplied by the caller through Initialize; a null callback makes the matching
	/// button do nothing.
	/// </summary>
	public class InitDesc {
		public Action<PotentialReleaseParam> _onClickYesCB = null;
		public Action _onClickNoCB = null;
	};

	enum PowerUpStatus {
		Enabled = 0,
		ShortMoney,
		ShortCore,
		ShortMoneyAndCore,
	};

	[Serializable]
	public class _Core {
		/// <summary>
		/// texName and bLoadFinished let SetCoreInfo skip reloading a texture that is already
		/// requested or applied.
		/// </summary>
		[HideInInspector] public string texName;
		[HideInInspector] public bool bLoadFinished;
		[HideInInspector] public int coreId;
		public UITexture coreTex;
		public UILabel num;
	};

	InitDesc _initDesc;

	/// <summary>
	/// Set once a Yes or No callback has run, so further clicks are ignored; Refresh clears it.
	/// </summary>
	bool _bClose;
	/// <summary>
	/// Core split from the last IsEnoughedRequireConeNum call made through SetCoreInfo; OnClickYes
	/// sends it to the server.
	/// </summary>
	int _useBaseNum;
	int _useAlmightyNum;
	int _baseCoreId;
	int _almightyCoreId;
	int _slotIdx;
	/// <summary>
	/// Levels to add in power-up mode, starting at 1; the plus and minus buttons keep it between 1
	/// and max_lv - _nowLv.
	/// </summary>
	int _upgradeNum;
	int _nowLv;
	int _maxUpgradeNum;
	long _heroIdx;
	potentialData _potential;
	CardInfo _cardInfo;
	PowerUpStatus _powupState;

	public static PotentialReleaseWindow Create(GameObject objParent) {
		GameObject objWindow = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return objWindow.GetComponent<PotentialReleaseWindow>();
	}

	void Awake() {
		_evTriggerYes.onClick.Add( new EventDelegate( new EventDelegate.Callback(OnClickYes) ) );
		_evTriggerNo.onClick.Add( new EventDelegate( new EventDelegate.Callback(OnClickNo) ) );
		_evTriggerClose.onClick.Add( new EventDelegate( new EventDelegate.Callback(OnClickNo) ) );
		_evTriggerPlus.onClick.Add( new EventDelegate( new EventDelegate.Callback(OnClickPlus) ) );
		_evTriggerMinus.onClick.Add( new EventDelegate( new EventDelegate.Callback(OnClickMinus) ) );

		// Clearing the names forces the first SetCoreInfo to request every core texture.
		foreach ( _Core core in _cores ) {
			core.texName = string.Empty;
			core.bLoadFinished = false;
		}
	}

	public void Initialize(InitDesc desc) {
		_initDesc = desc;
	}

	public void Refresh(CardInfo card, potentialData potential, int slotIdx) {
		// Stops a texture poll left running from an earlier Refresh before the labels are rebuilt.
		StopCoroutines();

		_bClose = false;
		_heroIdx = card.idx;
		_slotIdx = slotIdx;
		_cardInfo = card;
		_upgradeNum = 1;
		_useBaseNum = 0;
		_useAlmightyNum = 0;
		_baseCoreId = potential.color_id;
		_almightyCoreId = GetAlmightyCoreId();
		_potential = potential;

		//  レベル
		_nowLv = card.GetPotentialLv(slotIdx);

		//  以下の条件で分岐
		//  [アビリティ強化]
		//    レベルが0以上
		//  [アビリティ解放]
		//    レベルが0（＝未解放）
		if ( _nowLv > 0 ) {
			SetPowerUp();
		}
		else {
			if ( _nowLv < potential.max_lv ) {
				SetRelease();
			}
		}
	}

	void SetPowerUp() {
		_title.text = "潜在アビリティ強化";
		_objLvSelect.SetActive(true);
		_needMoney.text = _potential.upgrade_gold_cnt.ToString("#,0");
		// Starts with a one-level step, for example LV2 to LV3 when max_lv is 5.
		SetAbilityInfo(_potential.ability_id, _nowLv, _nowLv+1, _potential.max_lv);
		SetCoreInfo(_potential.upgrade_item_cnt, _potential.upgrade_gold_cnt, true);

		for ( int lv=_nowLv ;lv<_potential.max_lv ;lv++ ) {
			int needCoreNum = _potential.upgrade_item_cnt * (lv-_nowLv+1);
			int dummyA = 0;
			int dummyB = 0;
			bool isEnoughedCoreNum = IsEnoughedRequireConeNum(_baseCoreId, needCoreNum, ref dummyA, ref dummyB);
			if ( isEnoughedCoreNum == false ) {
				break;
			}

			_maxUpgradeNum = lv - _nowLv + 1;
		}
		SetPlusMinusBtnEnabled();
	}

	void SetRelease() {
		_title.text = "潜在アビリティ解放";
		_objLvSelect.SetActive(false);
		_needMoney.text = _potential.unlock_gold_cnt.ToString("#,0");
		SetAbilityInfo(_potential.ability_id, 0, 1, _potential.max_lv);
		SetCoreInfo(_potential.unlock_item_cnt, _potential.unlock_gold_cnt, true);
	}

	void SetAbilityInfo(int ability_id, int nowLv, int afterLv, int maxLv) {
		abilityParameter ability = DataManager.ability.GetAbility(ability_id);

		//  Before
		int img = 0;
		if ( nowLv == 0 ) {
			_abilities[img].lv.text = string.Empty;
			_abilities[img].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(false, ability, true, true, false);
		}
		else {
			_abilities[img].lv.text = "LV"+nowLv.ToString()+"/"+maxLv.ToString();
			_abilities[img].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(false, ability, true, false, false);
		}
		_abilities[img].name.text = _cardInfo.GetPotentialAbilityName(_slotIdx, nowLv);

		//  After
		img = 1;
		if ( afterLv >= maxLv ) {
			_abilities[img].lv.color = new Color(1.0f, 0.2941176f, 0.2941176f);
		}
		else {
			_abilities[img].lv.color = new Color(0.9411765f, 1.0f, 0.0f);
		}
		_abilities[img].lv.text = "LV"+afterLv.ToString()+"/"+maxLv.ToString();
		_abilities[img].name.text = _cardInfo.GetPotentialAbilityName(_slotIdx, afterLv);
		_abilities[img].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(false, ability, true, false, false);

		_changeLv.text = "LV"+afterLv.ToString()+"/"+_potential.max_lv.ToString();
	}

	/// <summary>
	/// needCoreNum and needMoney are totals for the whole step, so the plus and minus handlers pass
	/// per-level costs times _upgradeNum. texLoad is false on those clicks because the core ids do
	/// not change.
	/// </summary>
	void SetCoreInfo(int needCoreNum, int needMoney, bool texLoad) {
		int ownedBaseNum = DataManager.user.player.GetOwnedCoreNum(_baseCoreId);
		int ownedAlmightyNum = GetAlmightyCoreOwnedNum();

		// Also writes the split into _useBaseNum and _useAlmightyNum, which the displays below and
		// OnClickYes read.
		bool isEnoughed = IsEnoughedRequireConeNum(_baseCoreId, needCoreNum, ref _useBaseNum, ref _useAlmightyNum);

		_powupState = PowerUpStatus.Enabled;
		if ( _nowLv > 0 ) {
			_confirm.text = "コアとマネーを消費してアビリティを強化しますか？";
		}
		else {
			_confirm.text = "コアとマネーを消費してアビリティを解放しますか？";
		}

		// The money label opens with a white or red color tag here and is closed with the amount
		// further down.
		_needMoney.text = "[ffffff]";
		if ( isEnoughed == false ) {
			if ( needMoney > DataManager.user.player.money ) {
				_confirm.text = "[ff0000]所持コア、マネーが足りません[-]";
				_powupState = PowerUpStatus.ShortMoneyAndCore;
				_needMoney.text = "[ff0000]";
			}
			else {
				_powupState = PowerUpStatus.ShortCore;
				_confirm.text = "[ff0000]所持コアが足りません[-]";
			}
		}
		else {
			if ( needMoney > DataManager.user.player.money ) {
				// Clearing isEnoughed here means a lack of money also hides the Yes and No
				// buttons.
				isEnoughed = false;
				_confirm.text = "[ff0000]所持マネーが足りません[-]";
				_powupState = PowerUpStatus.ShortMoney;
				_needMoney.text = "[ff0000]";
			}
			else {
				// When the almighty core makes up the shortfall, the player is warned which extra
				// core will be used.
				if ( _useAlmightyNum > 0 ) {
					string name = GetAlmightyCoreName();
					if ( _nowLv > 0 ) {
						_confirm.text += "\n[ff0000]" + name + "を使用して、強化します[-]";
					}
					else {
						_confirm.text += "\n[ff0000]" + name + "を使用して、解放します[-]";
					}
				}
			}
		}
		_needMoney.text += needMoney.ToString("#,0") + "[-]";

		// Yes, No and the cursor appear only when both cores and money are enough; otherwise only
		// the close button shows.
		_objCursor.SetActive(isEnoughed);
		_objBtnYes.SetActive(isEnoughed);
		_objBtnNo.SetActive(isEnoughed);
		_objBtnClose.SetActive(!isEnoughed);

		// アイテム
		_cores[(int)CoreKind.Need].num.text = "×" + WcMath.Clamp(needCoreNum, 0, 999).ToString();
		_cores[(int)CoreKind.Need].coreId = _baseCoreId;

		CoreParam coreParam = DataManager.core.GetCoreParam(_baseCoreId);
		_coreName.text = string.Empty;
		if ( coreParam != null ) {
			if ( coreParam.IsTypeUnique() ) {
				_coreName.text = coreParam.name;
			}
		}

		// 使用
		_cores[(int)CoreKind.UseBase].num.text = GetUseCoreString(ownedBaseNum, _useBaseNum, -999);
		_cores[(int)CoreKind.UseBase].coreId = _baseCoreId;
		_cores[(int)CoreKind.UseAlmighty].num.text = GetUseCoreString(ownedAlmightyNum, _useAlmightyNum, 0);
		_cores[(int)CoreKind.UseAlmighty].coreId = _almightyCoreId;

		if ( texLoad ) {
			// A new texture is requested only when the core id maps to a different file or an
			// earlier load has not finished.
			foreach ( _Core core in _cores ) {
				string texName = TextureManager.GetCoreFileName(core.coreId);
				if ( core.texName.Equals(texName) == false ) {
					core.texName = texName;
					core.bLoadFinished = false;
					TextureManager.LoadCoreTexture(core.texName);
				}
				else if ( core.bLoadFinished == false ) {
					TextureManager.LoadCoreTexture(core.texName);
				}
			}
			// Started by name so that StopCoroutines can stop it by the same string.
			StartCoroutine( "LoadCoreTexture" );
		}
	} // void SetCoreInfo(int needCoreNum, int needMoney, bool texLoad) {

	/// <summary>
	/// Builds "owned⇒left", each part limited to 999. The remainder turns orange when some of this
	/// core is used, and both parts turn red when cores are short.
	/// </summary>
	string GetUseCoreString(int ownedNum, int useNum, int min) {
		string str = string.Empty;

		string color0 = "[ffffff]";
		string color1 = "[ffffff]";
		if ( useNum > 0 ) {
			color1 = "[ffb000]";
		}
		if ( _powupState == PowerUpStatus.ShortCore || _powupState == PowerUpStatus.ShortMoneyAndCore) {
			color0 = "[ff0000]";
			color1 = "[ff0000]";
		}

		str = color0 + WcMath.Clamp(ownedNum, 0, 999).ToString() + "⇒"
			+ color1 + WcMath.Clamp(ownedNum - useNum, min, 999).ToString() + "[-][-]";

		return str;
	}

	/// <summary>
	/// With 5 base owned and 3 needed, it uses 3 base and 0 almighty. With 2 base and 4 almighty
	/// owned and 5 needed, it uses 2 base and 3 almighty. When even both together fall short,
	/// almighty use is everything owned and base use takes the rest, so the returned split still
	/// adds up to needNum.
	/// </summary>
	bool IsEnoughedRequireConeNum(int color_id, int needNum, ref int useBaseNum, ref int useAlmightyNum) {
		bool isEnoughed = false;
		CoreData coreData = DataManager.user.player.GetOwnedCoreData(color_id);
		int ownedBaseNum = (coreData == null) ? 0 : coreData.Cnt;
		if ( ownedBaseNum >= needNum ) {
			isEnoughed = true;
			useBaseNum = needNum;
			useAlmightyNum = 0;
		}
		else {
			int ownedAlmightyNum = GetAlmightyCoreOwnedNum();
			if ( ownedBaseNum+ownedAlmightyNum >= needNum ) {
				isEnoughed = true;
				useBaseNum = ownedBaseNum;
				useAlmightyNum = needNum - ownedBaseNum;
			}
			else {
				useBaseNum = needNum - ownedAlmightyNum;
				useAlmightyNum = ownedAlmightyNum;
			}
		}
		return isEnoughed;
	}

	int GetAlmightyCoreOwnedNum() {
		CoreParam coreParam = DataManager.core.GetAlmightyCoreParam();
		if ( coreParam != null ) {
			return DataManager.user.player.GetOwnedCoreNum(coreParam.id);
		}
		return 0;
	}

	string GetAlmightyCoreName() {
		CoreParam coreParam = DataManager.core.GetAlmightyCoreParam();
		if ( coreParam != null ) {
			return coreParam.name;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns 0 when no almighty core is defined.
	/// </summary>
	int GetAlmightyCoreId() {
		int id = 0;
		CoreParam coreParam = DataManager.core.GetAlmightyCoreParam();
		if ( coreParam != null ) {
			id = coreParam.id;
		}
		return id;
	}

	void StopCoroutines() {
		StopCoroutine("LoadCoreTexture");
	}

	/// <summary>
	/// Each frame it tries to apply every texture not yet applied, and it ends once every entry in
	/// _cores is marked finished.
	/// </summary>
	IEnumerator LoadCoreTexture() {
		bool exists = false;
		while ( exists == false ) {
			foreach ( _Core core in _cores ) {
				if ( core.bLoadFinished == false ) {
					if ( PartyTextureUtil.ApplyTo(core.coreTex, core.texName) ) {
						core.bLoadFinished = true;
					}
				}
			}
			exists = true;
			foreach ( _Core core in _cores ) {
				if ( core.bLoadFinished == false ) {
					exists = false;
				}
			}
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Writes one {"id":x,"cnt":y} object, with a trailing comma when another follows.
	/// </summary>
	void AppendJson(StringBuilder sb, int id, int cnt, bool next) {
		sb.Append("{");
		sb.Append("\"id\":" + id + ",");
		sb.Append("\"cnt\":" + cnt);
		sb.Append(next ? "}," : "}");
	}

	void OnClickYes() {
		if ( _bClose ) {
			return;
		}
		if ( _initDesc != null ) {
			if ( _initDesc._onClickYesCB != null ) {
				PotentialReleaseParam param = new PotentialReleaseParam();
				param.heroIdx = _heroIdx;
				param.slotIdx = _slotIdx;
				param.abilityId = _potential.ability_id;
				param.upgrade_num = _upgradeNum;
				param.beforeLv = _nowLv;
				param.beforeAtk = _cardInfo.GetPotentialAttack();
				param.beforeHp = _cardInfo.GetPotentialHP();

				// Builds the JSON array of cores to consume. With 3 base and 2 almighty used it
				// becomes [{"id":base,"cnt":3},{"id":almighty,"cnt":2}]; a single kind yields a
				// one-element array.
				StringBuilder sb = new StringBuilder();
				sb.Append("[");
				if ( _useBaseNum > 0 && _useAlmightyNum > 0 ) {
					AppendJson(sb, _baseCoreId, _useBaseNum, true);
					AppendJson(sb, _almightyCoreId, _useAlmightyNum, false);
				}
				else {
					if ( _useBaseNum == 0 ) {
						AppendJson(sb, _almightyCoreId, _useAlmightyNum, false);
					}
					else {
						if ( _useAlmightyNum == 0 ) {
							AppendJson(sb, _baseCoreId, _useBaseNum, false);
						}
					}
				}
				sb.Append("]");
				param.json = sb.ToString();

				_initDesc._onClickYesCB(param);
				_bClose = true;
			}
		}
	}

	void OnClickNo() {
		if ( _bClose ) {
			return;
		}
		if ( _initDesc != null ) {
			if ( _initDesc._onClickNoCB != null ) {
				_initDesc._onClickNoCB();
				_bClose = true;
			}
		}
	}

	void OnClickPlus() {
		if ( _nowLv > 0 ) {
			// With _nowLv 2 and max_lv 5, _upgradeNum can reach 3, which makes the target LV5.
			if ( _upgradeNum + _nowLv < _potential.max_lv ) {
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
				_upgradeNum++;
				SetAbilityInfo(_potential.ability_id, _nowLv, _nowLv+_upgradeNum, _potential.max_lv);
				// Costs grow linearly: three levels cost three times upgrade_item_cnt and three
				// times upgrade_gold_cnt.
				int cnt = _potential.upgrade_item_cnt * _upgradeNum;
				int upgradeGold = _potential.upgrade_gold_cnt * _upgradeNum;
				SetCoreInfo(cnt, upgradeGold, false);
				SetPlusMinusBtnEnabled();
			}
		}
	}

	void OnClickMinus() {
		if ( _nowLv > 0 ) {
			if ( _upgradeNum > 1 ) {
				Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
				_upgradeNum--;
				SetAbilityInfo(_potential.ability_id, _nowLv, _nowLv+_upgradeNum, _potential.max_lv);
				int cnt = _potential.upgrade_item_cnt * _upgradeNum;
				int upgradeGold = _potential.upgrade_gold_cnt * _upgradeNum;
				SetCoreInfo(cnt, upgradeGold, false);
				SetPlusMinusBtnEnabled();
			}
		}
	}

	/// <summary>
	/// In release mode (_nowLv 0) both buttons are disabled, because unlocking always adds exactly
	/// one level.
	/// </summary>
	void SetPlusMinusBtnEnabled() {
		if ( _nowLv > 0 ) {
			if ( _upgradeNum+_nowLv >= _potential.max_lv ) {
				_btnPlus.isEnabled = false;
			}
			else {
				_btnPlus.isEnabled = true;
			}
			if ( _upgradeNum > 1 ) {
				_btnMinus.isEnabled = true;
			}
			else {
				_btnMinus.isEnabled = false;
			}
		}
		else {
			_btnPlus.isEnabled = false;
			_btnMinus.isEnabled = false;
		}
	}
}
