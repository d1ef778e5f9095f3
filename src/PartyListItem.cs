using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One slot of a deck in the party list: the rewriter (live character) on one side and the
/// revenant card on the other. A tap or a long touch on either side is handed to the list.
/// </summary>
public class PartyListItem : MonoBehaviour
{
	public class InitDesc
	{
		public int						_deckNo;
		public int						_orderNo;
		public PartyManager				_partyMgr;
		public Action<PartyListItem>	_onClickLiveCB;
		public Action<PartyListItem>	_onClickRevCB;
		public Action<PartyListItem>	_onLongTouchLiveCB;
		public Action<PartyListItem>	_onLongTouchRevCB;
		public Action<PartyListItem>	_onClickRecoverCB;
	}

	const float kLongTouchTime = 0.5f;

	public GameObject		_objLive;
	public GameObject		_objRev;
	public GameObject		_objDead;			// 戦死表示(蘇生ボタン付き)
	public UIEventTrigger	_evTriggerLive;
	public UIEventTrigger	_evTriggerRev;
	public UIEventTrigger	_evTriggerRecover;
	public Collider			_liveCollider;
	public Collider			_revCollider;
	public UITexture		_texLive;
	public UITexture		_texRev;
	public UILabel			_revLevelTxt;
	public UILabel			_partyTagTxt;
	public Transform		_transLeader;		// リーダー表示の付け先

	InitDesc					_initDesc;
	PartyManager.MemberData		_memData;
	long						_heroIdx = -1;
	long						_liveIdx = -1;
	int							_totalPower;
	bool						_dead;

	string		_revTexName = string.Empty;
	string		_liveTexName = string.Empty;
	IEnumerator	_coLoadRev;
	IEnumerator	_coLoadLive;

	// 押下中の側(_objRev なら遺物、_objLive ならキャラ)
	GameObject	_pressed;
	Vector3		_startPos;
	float		_tapCounter;

	public bool Dead { get { return _dead; } }
	public long HeroIdx { get { return _heroIdx; } }
	public long LiveIdx { get { return _liveIdx; } }
	public int MemberIdx { get { return _memData != null ? _memData._idx : -1; } }
	public int TotalPower { get { return _totalPower; } }

	void Awake()
	{
		_evTriggerRev.onPress.Add(new EventDelegate(() => EventPress(_objRev)));
		_evTriggerRev.onRelease.Add(new EventDelegate(EventRelease));
		_evTriggerRev.onDragOut.Add(new EventDelegate(EventDragOut));
		_evTriggerLive.onPress.Add(new EventDelegate(() => EventPress(_objLive)));
		_evTriggerLive.onRelease.Add(new EventDelegate(EventRelease));
		_evTriggerLive.onDragOut.Add(new EventDelegate(EventDragOut));
		_evTriggerRecover.onClick.Add(new EventDelegate(EventClickRecover));
		_objDead.SetActive(false);
	}

	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
		SetPartyTag(desc._orderNo);
	}

	public PartyManager.MemberData GetMemberData()
	{
		return _memData;
	}

	public CardInfo GetRevInfo()
	{
		return _memData != null ? _memData._cardInfo : null;
	}

	public CharaInfo GetLiveInfo()
	{
		return _memData != null ? _memData._charaInfo : null;
	}

	/// <summary>
	/// Shows the member; an empty slot keeps the blank revenant icon and no level. The total power
	/// counts only a revenant card, with its partner character.
	/// </summary>
	public void SetInfo(PartyManager.MemberData memberData, bool bLoadTex)
	{
		StopCoroutines();
		_memData = memberData;
		CardInfo card = GetRevInfo();
		CharaInfo chara = GetLiveInfo();
		_heroIdx = card != null ? card.idx : -1;
		_liveIdx = chara != null ? chara.idx : -1;

		_totalPower = 0;
		if (card != null && card.type == CardType.Chara)
		{
			_revLevelTxt.text = PartyLevelUtil.GetColoredStringLvNow(card);
			_totalPower = BattleParam.GetTotalPower(card, chara, memberData.GetCardJob(), 1f);
		}
		else
		{
			_revLevelTxt.text = "--";
		}
		if (card == null)
		{
			_revTexName = string.Empty;
			PartyTextureUtil.Default(_texRev, TextureManager.GetBlankRevenantIconTex(), null);
		}
		if (chara == null)
		{
			_liveTexName = string.Empty;
			PartyTextureUtil.Default(_texLive, null, null);
		}
		UpdateOutside();
		SetCardTex(bLoadTex);
	}

	public void SetPartyTag(int orderNo)
	{
		_partyTagTxt.text = (orderNo + 1).ToString();
	}

	public void EnableCollider(bool enable)
	{
		_liveCollider.enabled = enable;
		_revCollider.enabled = enable;
	}

	/// <summary>
	/// Icons load only while the slot is shown, since a coroutine cannot run on a hidden object.
	/// </summary>
	public void SetCardTex(bool show)
	{
		if (!show || !gameObject.activeInHierarchy)
		{
			return;
		}
		CardInfo card = GetRevInfo();
		if (card != null)
		{
			string name = TextureManager.GetHeroIconFileName(card.ID);
			if (!name.Equals(_revTexName))
			{
				_revTexName = name;
				PartyTextureUtil.Default(_texRev, TextureManager.GetBlankRevenantIconTex(), null);
				if (!TextureManager.Exists(name))
				{
					TextureManager.LoadHeroIconTexture(name);
				}
				_coLoadRev = LoadTexture(_texRev, name);
				StartCoroutine(_coLoadRev);
			}
		}
		CharaInfo chara = GetLiveInfo();
		if (chara != null)
		{
			string name = TextureManager.GetLiveIconFileName(chara.ID);
			if (!name.Equals(_liveTexName))
			{
				_liveTexName = name;
				PartyTextureUtil.Default(_texLive, null, null);
				if (!TextureManager.Exists(name))
				{
					TextureManager.LoadLiveIconTexture(name);
				}
				_coLoadLive = LoadTexture(_texLive, name);
				StartCoroutine(_coLoadLive);
			}
		}
	}

	/// <summary>
	/// Follows what changes outside the list: while a party is edited for the great battle, a
	/// revenant whose status is missing or at 0 hp is shown as fallen, with the recover button.
	/// </summary>
	public void UpdateOutside()
	{
		CardInfo card = GetRevInfo();
		_dead = false;
		if (card != null && GreatBattle.TransitionManager.GetInstance().isEditParty)
		{
			GreatBattle.PartyDataBridge.Status status = GreatBattle.PartyDataBridge.GetInstance().GetCharacterStatus(card.idx);
			_dead = (status == null || status.hp <= 0);
		}
		if (_objDead.activeSelf != _dead)
		{
			_objDead.SetActive(_dead);
		}
	}

	IEnumerator LoadTexture(UITexture tex, string name)
	{
		while (!PartyTextureUtil.ApplyTo(tex, name))
		{
			yield return null;
		}
	}

	void StopCoroutines()
	{
		if (_coLoadRev != null)
		{
			StopCoroutine(_coLoadRev);
		}
		if (_coLoadLive != null)
		{
			StopCoroutine(_coLoadLive);
		}
		_revTexName = string.Empty;
		_liveTexName = string.Empty;
	}

	/// <summary>
	/// A press held for more than 0.5 seconds without the list moving is a long touch, sent once.
	/// </summary>
	void Update()
	{
		if (_pressed == null)
		{
			return;
		}
		if (!IsTapValid())
		{
			_pressed = null;
			return;
		}
		_tapCounter += Time.deltaTime;
		if (_tapCounter > kLongTouchTime)
		{
			Send(_pressed == _objRev ? _initDesc._onLongTouchRevCB : _initDesc._onLongTouchLiveCB);
			_pressed = null;
		}
	}

	bool IsTapValid()
	{
		return (transform.position - _startPos).magnitude <= 0.1f;
	}

	void EventPress(GameObject side)
	{
		if (_pressed == null)
		{
			_pressed = side;
			_startPos = transform.position;
			_tapCounter = 0f;
		}
	}

	void EventRelease()
	{
		if (_pressed != null && IsTapValid())
		{
			Send(_pressed == _objRev ? _initDesc._onClickRevCB : _initDesc._onClickLiveCB);
		}
		_pressed = null;
	}

	void EventDragOut()
	{
		_pressed = null;
	}

	void EventClickRecover()
	{
		if (_dead && _initDesc != null)
		{
			Send(_initDesc._onClickRecoverCB);
		}
	}

	void Send(Action<PartyListItem> cb)
	{
		if (cb != null)
		{
			cb(this);
		}
	}

	void OnDestroy()
	{
		StopCoroutines();
	}
}
