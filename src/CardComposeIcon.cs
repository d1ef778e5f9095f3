/*
 * A selectable card icon for the composition list. Initialize stores an InitDesc and fills in the
 * name, level, lock overlay and, optionally, the texture from its member data. SetComposeType
 * classifies the card against the base card for limit-break framing, and SetSelectDisabled toggles
 * whether it can be selected. Taps are tracked from the trigger's press, release and drag-out
 * events plus UpdateOutside, which must be called each frame for a long tap to fire while the
 * press is held. A short tap reaches the click callback only for an unlocked, select-enabled icon.
 */
using UnityEngine;

public class CardComposeIcon : PartyBaseIcon
{
	public UILabel _nameTxt;
	public UILabel _levelTxt;
	public UILabel _stateTxt;
	public UISprite _lockIcon;
	public UISprite _selectNumber;
	public UISprite _frame;
	public GameObject _objSelected;
	public GameObject _objSelectNorm;
	public GameObject _objSelectLB;
	public GameObject _objLocked;
	public UIEventTrigger _evTrigger;

	/// <summary>
	/// -1 while unselected; SetSelected stores the zero-based selection order.
	/// </summary>
	private int _number = 0;
	private long _idx;
	private int _id;
	private int _lv;
	private int _rare;
	private CardType _cardType;
	private bool _bLocked;
	private bool _bDisable;
	private float _tapCounter;
	private bool _bTap;
	/// <summary>
	/// World position at press time; IsTapValid cancels the tap if the icon moves more than 0.1
	/// units from here.
	/// </summary>
	private Vector3 _startPos;
	private InitDesc _initDesc;
	private LimitBreakState _lbState;

	private enum LimitBreakState
	{
		None,
		Match,
		NotMatch,
	}

	public class InitDesc
	{
		public bool _bSelectEnable = false;
		public bool _bPartyMember = false;
		public bool _bLoadTex = false;
		public PartyManager.MemberData _memData = null;
		public System.Action<CardComposeIcon> _onClickIconCallBack;
		public System.Action<CardComposeIcon> _onLongTapIconCallBack;
	};

	public int Number
	{
		get
		{
			return _number;
		}
	}

	public long Idx
	{
		get
		{
			return _idx;
		}
	}

	public int Id
	{
		get
		{
			return _id;
		}
	}

	public int Lv
	{
		get
		{
			return _lv;
		}
	}

	public int Rare
	{
		get
		{
			return _rare;
		}
	}

	public CardType CardType
	{
		get
		{
			return _cardType;
		}
	}

	public bool IsDisable
	{
		get
		{
			return _bDisable;
		}
	}

	void Awake()
	{
		_bTap = false;

		_evTrigger.onPress.Add(new EventDelegate(EventPress));
		_evTrigger.onRelease.Add(new EventDelegate(EventRelease));
		_evTrigger.onDragOut.Add(new EventDelegate(EventDragOut));
	}

	public void UpdateOutside()
	{
		if (_bTap)
		{
			if (!IsTapValid())
			{
				_bTap = false;
				_tapCounter = 0f;
				return;
			}

			// Fires once the hold passes 0.5 s and clears _bTap, so the release fires neither a
			// click nor a second long tap; because the counter advances after this check, it fires
			// a frame after the threshold is crossed.
			if ((_tapCounter > 0.5f) && _bTap)
			{
				if (_initDesc != null)
				{
					if (_initDesc._onLongTapIconCallBack != null)
					{
						_initDesc._onLongTapIconCallBack(this);
					}
				}

				_bTap = false;
			}

			_tapCounter += Time.deltaTime;
		}
	}

	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
		gameObject.SetActive(true);
		SetInfo(_initDesc);
	}

	private void SetInfo(InitDesc desc)
	{
		StopCoroutines();
		PartyTextureUtil.Default(_iconTexture, TextureManager.GetBlankIconTex());
		_objSelected.SetActive(false);
		_objLocked.SetActive(false);
		_nameTxt.text = string.Empty;
		_levelTxt.text = string.Empty;
		// カード情報
		_number = -1;
		_idx = -1;
		_id = 0;
		_lv = 0;
		_rare = 0;
		_bLocked = false;
		_bDisable = false;

		if (desc._memData != null && desc._memData._cardInfo != null)
		{
			_nameTxt.text = desc._memData._cardName;
			_idx = desc._memData._cardInfo.idx;
			_id = desc._memData._cardInfo.ID;
			_lv = desc._memData._cardInfo.lv;
			_rare = desc._memData._cardInfo.rarity;
			if (desc._memData._cardInfo.type == CardType.Chara)
			{
				_levelTxt.text = "LV" + PartyLevelUtil.GetColoredStringLvNow(desc._memData._cardInfo);
			}
			else
			{
				_levelTxt.text = "LV--";
			}

			// クリック設定
			_cardType = desc._memData._cardInfo.type;
			_bLocked = desc._memData._cardInfo.locked;
			_lockIcon.gameObject.SetActive(_bLocked);
			// The overlay covers both locked cards and cards the descriptor marks unselectable.
			if (_bLocked || !desc._bSelectEnable)
			{
				_objLocked.SetActive(true);
			}
			// ステータス
			_stateTxt.text = (desc._bPartyMember ? "使用中" : "選択不可");
			if (desc._bLoadTex)
			{
				SetTex();
			}
		}
	}

	public void SetComposeType(int baseId, bool limitBreakEnable)
	{
		_lbState = LimitBreakState.None;

		if (_initDesc != null && _initDesc._memData != null)
		{
			switch (_cardType)
			{
			case CardType.Chara:
				// A plain character card matches only when its id equals the base card's id.
				if (baseId == Id)
				{
					_lbState = LimitBreakState.Match;
				}
				break;
			case CardType.CharaLimitBreak:
				// A limit-break card is checked through its parameters; if no entry is found, the
				// state stays None.
				heroCharaLBParam param = DataManager.hero.getLimitBreak(Id);
				if (param != null)
				{
					_lbState = param.CheckTypeMatch(baseId) ? LimitBreakState.Match : LimitBreakState.NotMatch;
				}
				break;
			}
		}

		if (_lbState == LimitBreakState.Match && limitBreakEnable)
		{
			_objSelectLB.SetActive(true);
			_objSelectNorm.SetActive(false);
			_frame.spriteName = "pat_effect_select_01";
		}
		else
		{
			_objSelectLB.SetActive(false);
			_objSelectNorm.SetActive(true);
			_frame.spriteName = "pat_effect_select_00";
		}
	}

	public void SetSelected(bool flag, int no)
	{
		_objSelected.SetActive(flag);
		_number = no;
		// no is zero-based but shown one-based: no 0 gives pat_num_copose_select_01.
		_selectNumber.spriteName = string.Format("pat_num_copose_select_{0:D2}", no + 1);
	}

	public void SetTex()
	{
		if (_id <= 0)
		{
			return;
		}

		RequestLoadTexture(_id, IconType.Card);
	}

	public void SetDisable(bool flag)
	{
		_bDisable = flag;
		gameObject.SetActive(!flag);
	}

	public void RefreshLock()
	{
		if (_initDesc != null && _initDesc._memData != null && _initDesc._memData._cardInfo != null)
		{
			_bLocked = _initDesc._memData._cardInfo.locked;
			_lockIcon.gameObject.SetActive(_bLocked);
			_objLocked.SetActive(false);
			if (_bLocked || !_initDesc._bSelectEnable)
			{
				_objLocked.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Reads the lock icon's active state, which SetInfo and RefreshLock keep equal to _bLocked.
	/// </summary>
	public bool IsLocked()
	{
		return _lockIcon.gameObject.activeSelf;
	}

	public void SetSelectDisabled(bool flag, bool limitBreakEnable)
	{
		// Only unlocked, non-party, not-yet-selected icons change. A None card follows flag both
		// ways, a Match card is only re-enabled and only when limit break is allowed, and a
		// NotMatch card is left alone. This writes into the InitDesc held by the icon.
		if (!_bLocked && !_initDesc._bPartyMember && !_objSelected.activeSelf)
		{
			switch (_lbState)
			{
			case LimitBreakState.None:
				_initDesc._bSelectEnable = !flag;
				_objLocked.SetActive(flag);
				break;
			case LimitBreakState.Match:
				if (!flag && limitBreakEnable)
				{
					_initDesc._bSelectEnable = !flag;
					_objLocked.SetActive(flag);
				}
				break;
			}
		}
	}

	public float GetLocalPositionX()
	{
		return cachedTransform.localPosition.x;
	}

	private bool IsTapValid()
	{
		bool ret = true;

		Vector3 pos = transform.position;
		float d = (pos - _startPos).magnitude;
		if (d > 0.1f)
		{
			ret = false;
		}

		return ret;
	}

	private void EventDragOut()
	{
		_bTap = false;
		_tapCounter = 0f;
	}

	private void EventPress()
	{
		if (_bTap == false)
		{
			_startPos = transform.position;
			_tapCounter = 0f;
			_bTap = true;
		}
	}

	private void EventRelease()
	{
		if (_bTap)
		{
			if (IsTapValid())
			{
				// The long tap is checked again on release in case UpdateOutside did not fire it
				// during the hold.
				if (_tapCounter > 0.5f)
				{
					if (_initDesc != null)
					{
						if (_initDesc._onLongTapIconCallBack != null)
						{
							_initDesc._onLongTapIconCallBack(this);
						}
					}
				}
				else
				{
					// 通常のクリック
					if (!_bLocked && _initDesc._bSelectEnable)
					{
						if (_initDesc != null)
						{
							if (_initDesc._onClickIconCallBack != null)
							{
								_initDesc._onClickIconCallBack(this);
							}
						}
					}
				}
			}
			_bTap = false;
		}
	}
}
