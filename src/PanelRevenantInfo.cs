using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Detail panel for one revenant card: its picture, level, HP/ATK, weapon slots, abilities,
/// potentials, profile and chronicle quest. An owned card shown by index can be locked, change its
/// main weapon and jump to compose or potential; a card shown from master data or another
/// player's card only shows.
/// </summary>
public class PanelRevenantInfo : MonoBehaviour
{
	public class InitDesc
	{
		public Camera			_camera;
		public bool				_btnEnable = true;
		public PartyManager		_partyManager;
		public Action			_onClickExitCB;			// 退去
		public Action<int>		_reqPlayDramaCB;		// ドラマ再生<クエストID>
		public Action			_reqChangeWeaponCB;		// メイン武器変更(WeaponManager.reqParam)
		public Action<long>		_reqCardLockCB;			// ロック<カードidx>
		public Action<long>		_reqCardUnLockCB;		// ロック解除<カードidx>
		public Action			_reqJumpQuestCB;		// 列伝クエストへ
		public Action<long>		_reqJumpComposeCB;		// 合成へ<カードidx>
		public Action<long>		_reqJumpPotentialCB;	// ポテンシャルへ<カードidx>
	}

	public UITable			_uiTable;
	public UIScrollView		_scView;
	public UITexture		_cardTex;
	public UILabel			_nameTxt;
	public UILabel			_lvTxt;
	public UILabel			_hpTxt;
	public UILabel			_atkTxt;
	public UILabel			_weaponTxt;				// メイン武器名
	public UILabel[]		_slotTxt;				// 武器スロット名
	public UIEventTrigger[]	_evTriggerSlot;			// 武器スロット(押すとメイン武器にする)
	public UISprite			_lockBtnSpr;
	public GameObject		_objBtnExit;
	public GameObject		_objBtnDrama;
	public GameObject		_objBtnLock;
	public GameObject		_objBtnCompose;
	public GameObject		_objBtnPotential;
	public GameObject		_nullReplay;

	InitDesc				_initDesc;
	CardInfo				_cardInfo;
	bool					_bOwnedView;			// 所持カードをidxで表示中(操作可能)
	bool					_bConnect;				// 通信待ち
	string					_texName = string.Empty;
	IEnumerator				_coLoadTex;

	CardAbilityListBox		_abilityListBox;
	CardPotentialListBox	_potentialListBox;
	ProfileListItem			_profileListItem;
	CharaQuestListItem		_questListItem;
	QuestReplayWindow		_questReplayWindow;

	void Awake()
	{
		RegisterEventTrigger.SetClick(_objBtnExit, new EventDelegate(EventClickExit));
		RegisterEventTrigger.SetClick(_objBtnDrama, new EventDelegate(EventClickDrama));
		RegisterEventTrigger.SetClick(_objBtnLock, new EventDelegate(EventClickLock));
		RegisterEventTrigger.SetClick(_objBtnCompose, new EventDelegate(EventClickCompose));
		RegisterEventTrigger.SetClick(_objBtnPotential, new EventDelegate(EventClickPotential));
		if (_evTriggerSlot != null)
		{
			for (int i = 0; i < _evTriggerSlot.Length; ++i)
			{
				int slot = i;
				_evTriggerSlot[i].onClick.Add(new EventDelegate(() => EventClickSlot(slot)));
			}
		}
	}

	public void InitRevenantInfo(InitDesc desc)
	{
		_initDesc = desc;
	}

	public GameObject GetExitBtnObj()
	{
		return _objBtnExit;
	}

	/// <summary>
	/// Back closes the open replay window and is taken (true); otherwise it is left to the caller.
	/// </summary>
	public bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack())
		{
			return false;
		}
		if (_questReplayWindow != null && _questReplayWindow.gameObject.activeSelf)
		{
			_questReplayWindow.gameObject.SetActive(false);
			SequenceManager.SetAndroidBack(false);
			return true;
		}
		return false;
	}

	public void Hide(bool flag)
	{
		if (flag)
		{
			StopLoad();
		}
		gameObject.SetActive(!flag);
	}

	/// <summary>
	/// Shows an owned card by its index. resetPos puts the list back at its top; a refresh after a
	/// lock or weapon request passes false and keeps the place. The busy flag is cleared, so the
	/// next request can be sent.
	/// </summary>
	public void SetInfoByIdx(long idx, bool resetPos)
	{
		_bConnect = false;
		CardInfo info = DataManager.user.player.GetCardInfoByIndex(idx);
		if (info == null)
		{
			return;
		}
		_bOwnedView = true;
		SetCard(info, true, resetPos);
	}

	/// <summary>
	/// Shows a card from master data, owned or not, with no card operations.
	/// </summary>
	public void SetInfoByID(CardType type, int id, bool owned)
	{
		_bOwnedView = false;
		SetCard(new CardInfo(type, id), owned, true);
	}

	/// <summary>
	/// Shows another player's card (a friend or helper) as it is, with no card operations.
	/// </summary>
	public void SetInfoByCardInfo(CardInfo info)
	{
		_bOwnedView = false;
		SetCard(info, true, true);
	}

	/// <summary>
	/// Shows a card just received; it is the player's own but the reward screen offers no card
	/// operations.
	/// </summary>
	public void SetInfoByCardInfoForReward(CardInfo info)
	{
		_bOwnedView = false;
		SetCard(info, true, true);
	}

	/// <summary>
	/// Called once the server accepted the new main slot: the card is read again, so the
	/// primary slot and the weapon-dependent HP/ATK follow it.
	/// </summary>
	public void ChangeMainWeapon(int slotIdx, bool resetPos)
	{
		if (_cardInfo == null)
		{
			return;
		}
		SetInfoByIdx(_cardInfo.idx, resetPos);
	}

	void SetCard(CardInfo info, bool owned, bool resetPos)
	{
		_cardInfo = info;
		bool btnEnable = _initDesc == null || _initDesc._btnEnable;
		bool isChara = info.type == CardType.Chara;

		heroCharaParameter hero = DataManager.hero.get(info.ID);
		_nameTxt.text = hero != null ? hero.name : string.Empty;
		_lvTxt.text = isChara ? PartyLevelUtil.GetColoredStringLvNow(info) : "--";
		int hp = 0;
		int atk = 0;
		if (isChara)
		{
			BattleParam.GetHeroHPATK(info, ref hp, ref atk);
		}
		_hpTxt.text = hp.ToString();
		_atkTxt.text = atk.ToString();
		SetWeapon(info);

		bool operable = _initDesc != null && _bOwnedView && btnEnable && isChara;
		_objBtnLock.SetActive(operable);
		_lockBtnSpr.spriteName = info.locked ? "pat_icon_rock_00" : "pat_icon_rock_01";
		_objBtnCompose.SetActive(operable && _initDesc._reqJumpComposeCB != null);
		_objBtnPotential.SetActive(operable && _initDesc._reqJumpPotentialCB != null);
		_objBtnDrama.SetActive(_initDesc != null && btnEnable && owned && isChara && _initDesc._reqPlayDramaCB != null);

		SetList(info, owned);
		if (resetPos)
		{
			_uiTable.Reposition();
			_scView.DisableSpring();
			_scView.ResetPosition();
		}
		LoadCardTexture(info.ID);
	}

	/// <summary>
	/// Names the main weapon and each slot; an empty slot shows dashes and an unopened one (wid -1)
	/// shows nothing.
	/// </summary>
	void SetWeapon(CardInfo info)
	{
		_weaponTxt.text = GetWeaponName(info.main_weapon);
		if (_slotTxt == null)
		{
			return;
		}
		for (int i = 0; i < _slotTxt.Length; ++i)
		{
			CardInfo.WeaponData data = info.GetWeapon(i);
			if (data == null || data.wid < 0)
			{
				_slotTxt[i].text = string.Empty;
			}
			else
			{
				string name = GetWeaponName(data.wid);
				_slotTxt[i].text = (i == info.primary_widx) ? "[ffff00]" + name + "[-]" : name;
			}
		}
	}

	static string GetWeaponName(int wid)
	{
		var param = wid > 0 ? DataManager.weapon.get(wid) : null;
		return param != null ? param.name : "-----";
	}

	/// <summary>
	/// The list items are made once and filled again for each card: abilities and potentials for a
	/// revenant, the profile for every card, and the chronicle quest row for a revenant whose
	/// chronicle is not yet all cleared.
	/// </summary>
	void SetList(CardInfo info, bool owned)
	{
		bool isChara = info.type == CardType.Chara;
		if (_abilityListBox == null)
		{
			_abilityListBox = CardAbilityListBox.Create(_uiTable.gameObject);
		}
		_abilityListBox.gameObject.SetActive(isChara);
		if (isChara)
		{
			CardAbilityListBox.InitDesc abilityDesc = new CardAbilityListBox.InitDesc();
			abilityDesc._cardInfo = info;
			_abilityListBox.InitializeCard(abilityDesc);
		}

		if (_potentialListBox == null)
		{
			_potentialListBox = CardPotentialListBox.Create(_uiTable.gameObject);
		}
		_potentialListBox.gameObject.SetActive(isChara);
		if (isChara)
		{
			CardPotentialListBox.InitDesc potentialDesc = new CardPotentialListBox.InitDesc();
			potentialDesc._cardInfo = info;
			_potentialListBox.Initialize(potentialDesc);
		}

		if (_profileListItem == null)
		{
			_profileListItem = ProfileListItem.Create(_uiTable.gameObject);
		}
		_profileListItem.SetCardInfo(info.type, info.ID, owned);

		SetQuestData(info);

		if (_questReplayWindow == null)
		{
			_questReplayWindow = QuestReplayWindow.Create(_nullReplay);
		}
		_questReplayWindow.SetCardInfo(gameObject, info.ID, OnClickCloseReplayWindow);
		_questReplayWindow.gameObject.SetActive(false);
	}

	void SetQuestData(CardInfo info)
	{
		QuestDigest digest = null;
		bool cleared = true;
		EpisodeInfo[] episodes = info.type == CardType.Chara ? DataManager.episode.getCharaEpisode(info.ID) : null;
		if (episodes != null)
		{
			foreach (EpisodeInfo episode in episodes)
			{
				if (episode.quest == null)
				{
					continue;
				}
				foreach (int quest in episode.quest)
				{
					if (!DataManager.quest.isCleared(quest))
					{
						cleared = false;
						digest = DataManager.quest.findDigest(quest);
						break;
					}
				}
				if (!cleared)
				{
					break;
				}
			}
		}
		bool show = episodes != null && !cleared;
		if (_questListItem == null && show)
		{
			GameObject obj = NGUITools.AddChild(_uiTable.gameObject, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CharaQuestListItem") as GameObject);
			_questListItem = obj.GetComponent<CharaQuestListItem>();
			_questListItem.Initialize(gameObject);
			_questListItem.OnButtonClicked += EventClickJumpQuest;
		}
		if (_questListItem != null)
		{
			_questListItem.gameObject.SetActive(show);
			if (show)
			{
				_questListItem.SetCharaQuestInfo(digest, QuestType.Main, info.ID, false);
			}
		}
	}

	void LoadCardTexture(int id)
	{
		string texName = TextureManager.GetHeroCardFileName(id);
		if (texName.Equals(_texName))
		{
			return;
		}
		StopLoad();
		_texName = texName;
		PartyTextureUtil.Default(_cardTex, null);
		if (!TextureManager.Exists(_texName))
		{
			TextureManager.LoadHeroCardTexture(_texName);
		}
		if (gameObject.activeInHierarchy)
		{
			_coLoadTex = LoadTexture();
			StartCoroutine(_coLoadTex);
		}
	}

	IEnumerator LoadTexture()
	{
		while (!PartyTextureUtil.ApplyTo(_cardTex, _texName))
		{
			yield return null;
		}
		_coLoadTex = null;
	}

	void StopLoad()
	{
		if (_coLoadTex != null)
		{
			StopCoroutine(_coLoadTex);
			_coLoadTex = null;
			// The name is forgotten so the next show loads the picture again.
			_texName = string.Empty;
		}
	}

	void OnDisable()
	{
		StopLoad();
	}

	//------------------------------------------------------------------
	// イベント

	void EventClickExit()
	{
		if (_initDesc != null && _initDesc._onClickExitCB != null)
		{
			_initDesc._onClickExitCB();
		}
	}

	void EventClickDrama()
	{
		if (_questReplayWindow != null && !_questReplayWindow.gameObject.activeSelf)
		{
			_questReplayWindow.gameObject.SetActive(true);
			_questReplayWindow.CreateList();
			Sound.SE.PlaySE(PartyConstants.kSeFix);
		}
	}

	void OnClickCloseReplayWindow()
	{
		if (_questReplayWindow != null)
		{
			_questReplayWindow.gameObject.SetActive(false);
		}
	}

	// QuestReplayWindow から SendMessage で届く
	void RecvMsgClickQuestReplay(QuestReplayListItem item)
	{
		if (_initDesc != null && _initDesc._reqPlayDramaCB != null)
		{
			_initDesc._reqPlayDramaCB(item.QuestId);
		}
	}

	void EventClickJumpQuest()
	{
		if (_initDesc != null && _initDesc._reqJumpQuestCB != null && _initDesc._btnEnable)
		{
			_initDesc._reqJumpQuestCB();
		}
	}

	/// <summary>
	/// One lock request at a time; the busy flag is cleared when the panel is shown again.
	/// </summary>
	void EventClickLock()
	{
		if (_bConnect || !_bOwnedView || _initDesc == null)
		{
			return;
		}
		Action<long> cb = _cardInfo.locked ? _initDesc._reqCardUnLockCB : _initDesc._reqCardLockCB;
		if (cb != null)
		{
			_bConnect = true;
			SequenceManager.ShowProgressIcon(true);
			cb(_cardInfo.idx);
		}
	}

	/// <summary>
	/// Picking a filled slot other than the primary one asks for it to become the main weapon.
	/// </summary>
	void EventClickSlot(int slot)
	{
		if (_bConnect || !_bOwnedView || _initDesc == null || _initDesc._reqChangeWeaponCB == null || !_initDesc._btnEnable)
		{
			return;
		}
		CardInfo.WeaponData data = _cardInfo.GetWeapon(slot);
		if (slot == _cardInfo.primary_widx || data == null || data.wid <= 0)
		{
			return;
		}
		_bConnect = true;
		Sound.SE.PlaySE(PartyConstants.kSeFix);
		WeaponManager.reqParam = new WeaponManager.RequestParam(_cardInfo.idx, -1, slot);
		SequenceManager.ShowProgressIcon(true);
		_initDesc._reqChangeWeaponCB();
	}

	void EventClickCompose()
	{
		if (_bOwnedView && _initDesc != null && _initDesc._reqJumpComposeCB != null)
		{
			_initDesc._reqJumpComposeCB(_cardInfo.idx);
		}
	}

	void EventClickPotential()
	{
		if (_bOwnedView && _initDesc != null && _initDesc._reqJumpPotentialCB != null)
		{
			_initDesc._reqJumpPotentialCB(_cardInfo.idx);
		}
	}
}
