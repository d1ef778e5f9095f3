/*
 * Confirmation panel for three operations: composing with material cards, selling cards and
 * selling weapons. Each Set method destroys the previous icons, fills the grid with _numMax icons
 * (id 0 for slots with no entry), notes whether any entry crosses the rarity or level warning
 * border, and builds the message through SetConfirmText. Initialize must run before the sell
 * methods, which read the stored party manager and slot count. The buttons report the answer to
 * the owner object through SendMessage. The _bClick flag lets the first answer through and blocks
 * later ones until a Set method clears it.
 */
using System.Collections.Generic;
using UnityEngine;

public class PanelComposeConfirm : MonoBehaviour
{
	/// <summary>
	/// Compose data: the material icons, the cost, the maximum level before and after, and two
	/// limit-break counts that EventClickYes compares.
	/// </summary>
	public class InitDesc
	{
		public List<CardComposeIcon> _list;
		public int _money;
		public int _beforeMaxLv;
		public int _afterMaxLv;
		public int _lbCardNum;
		public int _lbRemainNum;
	}

	private enum Mode
	{
		CardResource,
		CardSell,
		WeaponSell,
		None
	}

	public UIGrid _uiGrid;
	public UILabel _titleTxt;
	public UILabel _confirmTxt;
	public UIEventTrigger _evTriggerYes;
	public UIEventTrigger _evTriggerNo;
	public UIEventTrigger _evTriggerMaterial;
	public GameObject _objCampaign;
	public GameObject _objMaterialBtn;

	/// <summary>
	/// Both borders are inclusive: level 2 or higher, or rarity 3 or higher, adds a red warning
	/// line.
	/// </summary>
	private const int WARNING_BORDER_LV    = 2;
	private const int WARNING_BORDER_RARE  = 3;

	private GameObject _owner;
	private PartyManager _partyManager;
	private List<CardIcon> _listCardIcons;
	private List<WeaponIcon> _listWeaponIcons;
	private Mode _mode;
	private int _numMax;
	private long[] _cardIndexArray;
	private bool _bExistRare;
	private bool _bExistHighLv;
	/// <summary>
	/// Set by the first accepted button press and cleared only by the three Set methods.
	/// </summary>
	private bool _bClick;
	private InitDesc _initDesc;

	/// <summary>
	/// The icon lists must exist before any Set method, which is why they are created here rather
	/// than in Initialize.
	/// </summary>
	void Awake()
	{
		_listCardIcons = new List<CardIcon>();
		_listWeaponIcons = new List<WeaponIcon>();

		_evTriggerYes.onClick.Add(new EventDelegate(EventClickYes));
		_evTriggerNo.onClick.Add(new EventDelegate(EventClickNo));
		_evTriggerMaterial.onClick.Add(new EventDelegate(EventClickMaterial));
	}

	public void Initialize(GameObject owner, PartyManager partyManager, int numMax)
	{
		_owner = owner;
		_partyManager = partyManager;
		_numMax = numMax;
	}

	public void SetComposeInfo(InitDesc desc)
	{
		_initDesc = desc;

		_mode = Mode.CardResource;

		_objCampaign.SetActive(false);
		_objMaterialBtn.SetActive(false);

		_bExistRare = false;
		_bExistHighLv = false;
		_bClick = false;

		_titleTxt.text = "素材となるレブナント";

		// Old icons are destroyed first so that repeated calls do not pile up icons in the grid.
		if (_listCardIcons.Count > 0) {
			foreach (var icon in _listCardIcons) {
				NGUITools.Destroy(icon.gameObject);
			}
			_listCardIcons.Clear();
		}

		GameObject obj = null;
		CardIcon icon2 = null;

		if (_initDesc._list != null) {
			// Example: _numMax 10 with 3 materials gives 3 icons showing those ids and 7 blank
			// icons with id 0.
			for (int i = 0; i < _numMax; i++) {
				obj = NGUITools.AddChild(_uiGrid.gameObject, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardIcon") as GameObject);

				icon2 = obj.GetComponent<CardIcon>();
				_listCardIcons.Add(icon2);

				int id = 0;

				if (i < _initDesc._list.Count) {
					id = _initDesc._list[i].Id;

					// Once a flag turns true, the check is skipped for the remaining entries.
					if (!_bExistHighLv) {
						_bExistHighLv = CheckHighLv(_initDesc._list[i].Lv);
					}

					if (!_bExistRare) {
						_bExistRare = CheckRarity(_initDesc._list[i].Rare);
					}
				}

				icon2.Initialize(id);
			}
		}

		_uiGrid.Reposition();

		// Composing shows neither memory nor gacha points, so both are passed as 0.
		SetConfirmText(_mode, _initDesc._money, 0, 0, _initDesc._beforeMaxLv, _initDesc._afterMaxLv, _bExistRare, _bExistHighLv);
	}

	public void SetSellInfo(long[] idxArray, int money)
	{
		// Clearing _initDesc makes EventClickYes skip the limit-break dialog in sell mode.
		_initDesc = null;

		_mode = Mode.CardSell;
		_cardIndexArray = idxArray;

		_objCampaign.SetActive(false);
		_objMaterialBtn.SetActive(false);

		_bExistRare = false;
		_bExistHighLv = false;
		_bClick = false;
		
		_titleTxt.text = "売却するレブナント";
		
		if (_listCardIcons.Count > 0) {
			foreach (var icon in _listCardIcons) {
				NGUITools.Destroy(icon.gameObject);
			}
			_listCardIcons.Clear();
		}

		GameObject obj = null;
		CardIcon icon2 = null;

		int revMemory = 0;
		int gachaPt = 0;

		// The icons are built from the party manager's selling list; idxArray is only stored and
		// sent with the OK message.
		var memberTbl = _partyManager.GetSellingCards();

		if(memberTbl != null) {
			for (int i = 0; i < _numMax; i++) {
				obj = NGUITools.AddChild(_uiGrid.gameObject, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardIcon") as GameObject);

				icon2 = obj.GetComponent<CardIcon>();
				_listCardIcons.Add(icon2);

				int id = 0;

				// Entries beyond the selling list, or entries with no card info, keep id 0 and
				// show as blank icons.
				if(i < memberTbl.Length) {
					var info = memberTbl[i]._cardInfo;

					if(info != null) {
						id = memberTbl[i]._cardInfo.ID;
						
						if(!_bExistHighLv) {
							_bExistHighLv = CheckHighLv(info.lv);
						}

						// レア以上ならば
						if(!_bExistRare) {
							_bExistRare = CheckRarity(info.rarity);
						}

						var suserData = DataManager.hero.get(id);
						if(suserData != null) {
							// 売却で獲得されるレブナントメモリー
							revMemory += (suserData.sell_ring * (info.limit_break + 1));

							// 売却で獲得されるガチャポイント
							gachaPt += suserData.sell_item_val;
						}
					}



				}

				icon2.Initialize(id);
			}
		}

		_uiGrid.Reposition();

		SetConfirmText(_mode, money, revMemory, gachaPt, 0, 0, _bExistRare, _bExistHighLv);
	}

	public void SetSellWeaponInfo(long[] idxArray, int money)
	{
		_initDesc = null;

		_mode = Mode.WeaponSell;
		_cardIndexArray = idxArray;
		
		_objCampaign.SetActive(false);
		_objMaterialBtn.SetActive(false);
		
		_bExistRare = false;
		_bExistHighLv = false;
		_bClick = false;
		
		_titleTxt.text = "売却する武器";
		
		if (_listWeaponIcons.Count > 0) {
			foreach (var icon in _listWeaponIcons) {
				NGUITools.Destroy(icon.gameObject);
			}
			_listWeaponIcons.Clear();
		}
		
		GameObject obj = null;
		WeaponIcon icon2 = null;
		
		// Weapon entries come from the WeaponManager singleton, not from the party manager.
		var memberTbl = SingletonMonoBehaviour<WeaponManager>.Instance.GetSellingWeapons();
		
		if(memberTbl != null) {
			for (int i = 0; i < _numMax; i++) {
				obj = NGUITools.AddChild(_uiGrid.gameObject, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/WeaponIcon") as GameObject);
				
				icon2 = obj.GetComponent<WeaponIcon>();
				_listWeaponIcons.Add(icon2);
				
				int id = 0;
				
				if(i < memberTbl.Length) {
					var info = memberTbl[i]._weaponInfo;

					// ダミーは除くようにしておく
					if(info != null) {
						id = info.ID;
						
						// レア以上ならば
						if(!_bExistRare) {
							// Weapons use their own IsRare check instead of the rarity border, and
							// no level warning is raised for them (false is passed below).
							_bExistRare = info.IsRare();
						}
					}
				}
				
				icon2.Initialize(null, -1, id, false, true);
			}
		}
		
		_uiGrid.Reposition();
		
		SetConfirmText(_mode, money, 0, 0, 0, 0, _bExistRare, false);
	}

	private bool CheckRarity(int rarity)
	{
		return rarity >= WARNING_BORDER_RARE;
	}

	private bool CheckHighLv(int level)
	{
		return level >= WARNING_BORDER_LV;
	}

	/// <summary>
	/// Builds the message in a fixed order: the mode's header and amount lines, then the rarity and
	/// level warnings, then the closing question. Bracketed hex codes are NGUI colour tags closed
	/// by [-], and "#,0" adds thousands separators, so 1234567 shows as 1,234,567.
	/// </summary>
	private void SetConfirmText(Mode mode, int money, int revMemory, int gachaPt, int beforeLv, int afterLv ,bool existsRare, bool existsHighLv)
	{
		string typeStr = string.Empty;
		
		switch(mode) {
		case Mode.CardSell:
			// types
			typeStr = "レブナント";
			_confirmTxt.text = "売却を行います。\n\n" + "[FFD200]獲得マネー：" + money.ToString("#,0") + " マネー[-]\n";
			
			if(revMemory > 0) {
				_confirmTxt.text += ("[FFD200]獲得レブナントメモリー：" + revMemory.ToString("#,0") + "RM[-]\n");
			}
			
			if(gachaPt > 0) {
				_confirmTxt.text += ("[FFD200]獲得ガチャポイント：" + gachaPt.ToString("#,0") + "pts[-]\n");
			}
			
			break;
			
		case Mode.CardResource:
			// types
			typeStr = "レブナント";
			
			_confirmTxt.text = "合成を行います。\n\n" + "[FFD200]消費マネー：" + money.ToString("#,0") + " マネー[-]\n";
			
			// Example: beforeLv 50 and afterLv 60 add a red line showing 50->60; equal values add
			// nothing.
			if(beforeLv < afterLv) {
				_confirmTxt.text += ("[FF0000]限界突破して、最大LV" + beforeLv.ToString() + "->" + afterLv.ToString() + "になります[-]\n");
			}
			
			break;
			
		case Mode.WeaponSell:
			// types
			typeStr = "武器";
			
			_confirmTxt.text = "売却を行います。\n" + "[FFD200]獲得マネー：" + money.ToString("#,0") + " マネー[-]\n\n";
			break;
		}
		
		if(existsRare) {
			_confirmTxt.text += ("[FF0000]レア以上の" + typeStr + "が含まれています！[-]\n");
		}
		
		if(existsHighLv) {
			// The level number comes from the constant, so the text follows any change to
			// WARNING_BORDER_LV.
			_confirmTxt.text += ("[FF0000]レベル" + WARNING_BORDER_LV + "以上の" + typeStr + "が含まれています！[-]\n");
		}

		_confirmTxt.text += "\n本当によろしいですか？";
	}

	/// <summary>
	/// If the compose data selects more limit-break materials than remain (for example 3 against
	/// 2), a yes/no dialog is shown first. Its yes sends the OK message and its no sends the cancel
	/// message. Otherwise OK is sent at once with the stored index array.
	/// </summary>
	void EventClickYes()
	{
		if ((_owner != null) && (!_bClick)) {
			Sound.SE.PlaySE("SE_FIX");

			if(_initDesc != null && _initDesc._lbCardNum > _initDesc._lbRemainNum){
				string confirmText = "[ff0000]残りの限界突破回数を超える素材が\n選択されています！\n超過した分は限界突破しません[-]\n\n\n本当に合成してよろしいですか？";

				InfoWindow.Show(
					(bool sel) => {
						if(sel){
							Sound.SE.PlaySE("SE_FIX");
							_bClick = true;
							_owner.SendMessage("RecvMsgClickConfirmOk", _cardIndexArray);
						}else{
							Sound.SE.PlaySE("SE_CANCEL");
							_bClick = true;
							_owner.SendMessage("RecvMsgClickConfirmCancel");
						}
						return;
					},
					PanelCommonDialog.TitleType.None, string.Empty, confirmText,
					"はい", "いいえ",
					true,
					true,
					winType: PanelCommonDialog.WindowType.Type04);
			}else{
				_bClick = true;
				_owner.SendMessage("RecvMsgClickConfirmOk", _cardIndexArray);
			}
		}
	}

	void EventClickNo()
	{
		if ((_owner != null) && (!_bClick)) {
			Sound.SE.PlaySE("SE_CANCEL");
			_bClick = true;
			_owner.SendMessage("RecvMsgClickConfirmCancel");
		}
	}

	/// <summary>
	/// Only plays a sound and sets _bClick, which then blocks Yes and No until the next Set call;
	/// every Set method hides this button.
	/// </summary>
	void EventClickMaterial()
	{
		if ((_owner != null) && (!_bClick)) {
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_bClick = true;
		}
	}
}
