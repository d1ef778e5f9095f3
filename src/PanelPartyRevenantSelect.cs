/*
 * Shows the list of cards that can replace the card currently being changed in a party, and routes
 * taps on them back to the owner. Awake builds a fixed pool of list items under an endless grid,
 * and the grid calls OnRefreshCallback to bind a pooled item to one entry of the card list and
 * mark why it can or cannot be chosen. InitRevenantList stores the manager and callbacks.
 * SetTargetInfo then builds _targetItem, and CreateSelectableRevenantList fetches the sorted,
 * filtered cards and refreshes counters and the grid. OnRefreshCallback and RecvMsgClickRevenant
 * read _targetItem without a null check, so SetTargetInfo has to run before the grid refreshes or
 * a card is tapped. Taps go through the RecvMsg handlers, sometimes by way of the confirm window,
 * to the InitDesc callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PanelPartyRevenantSelect : MonoBehaviour
{
	/// <summary>
	/// Settings supplied by the owner through InitRevenantList. Every callback is null-checked
	/// before it is invoked, but _partyMgr is used directly and must be set.
	/// </summary>
	public class InitDesc
	{
		public PartyManager _partyMgr;
		public Action<ArrowParameter> _setArrowParamCB;
		public Action<long> _onClickHeroCB;
		public Action<long> _onClickRecoverHeroCB;
		public Action<long> _onLongTouchHeroCB;			// 長押し処理
		public Action<PartyManager.ListType> _onClickSortCB;
		public Action _onClickTargetHeroCB;
	}

	public UILabel		_costNumTxt;
	public UILabel		_ownedNumTxt;
	public UILabel		_ownedMaxNumTxt;
	public UILabel		_charaNameTxt;
	public UILabel		_recoverItemNumTxt;
	public GameObject	_nullSortBtn;
	public GameObject	_nullCardItem;
	public GameObject	_nullConfirmWindow;
	public GameObject	_objChara;
	public GameObject	_objNoItemMsg;
	public GameObject	_objMainInfo;		// 通常看破台の方
	public GameObject	_objMainInfoGBT;	// ＧＢＴの方
	public UIEndlessGrid	_grid;
	public UIScrollView		_scView;
	public UITexture		_chara;
	public UITexture		_charaShadow;
	public TweenPosition	_twPos;

	private List<CardListItem>				_listItems;			// 表示用カードリスト
	private List<PartyManager.MemberData>	_cardInfoList;		// 表示カード一覧   null:もちカードなし(解放してないだけ  肌見せキャラ除く） 
	private List<PartyManager.MemberData> _partyMemberList;		// パーティメンバーカード
	private CardListItem								_targetItem;		// 変身前のカードアイテム
	private ButtonSort									_buttonSort;
	private RevenantConfirmWindow						_confirmWindow;
	private InitDesc									_initDesc;
	private GameObject									_objPrefab;
	private string										_charaTexName;
	private bool										_bCharaLoadDone;
	/// <summary>
	/// Kept so that, when the same texture name is requested again before loading finished,
	/// CharaTexture can start this same enumerator again instead of creating a new one.
	/// </summary>
	private IEnumerator									_coLoadChara;


	//
	private void Awake()
	{
		// One element on maxElemVer and nine on maxElemHol; the pool built below has exactly
		// maxElemHol items, which the grid reuses as the list scrolls.
		_grid.maxElemVer = 1;
		_grid.maxElemHol = 9;
		_grid.onInitializeItem = OnRefreshCallback;

		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardListItem") as GameObject;
		GameObject obj    = null;
		CardListItem item = null;

		_listItems = new List<CardListItem>();
		for (int i = 0; i < _grid.maxElemHol; ++i)
		{
			obj       = NGUITools.AddChild(_grid.gameObject, _objPrefab);
			// Zero-padded names ("00" to "08") keep alphabetical order equal to creation order,
			// which SortAlphabetically relies on.
			obj.name  = i.ToString("D2");
			item      = obj.GetComponent<CardListItem>();

			_listItems.Add(item);
			item.Initialize(null, gameObject, null);	// バグ防止の呼び出し
		}
	}


	//  sortcomponent経由で呼ばれるコールバック
	private void OnRefreshCallback(GameObject go, int wrapIdx, int realIdx)
	{
		if (_cardInfoList == null)
		{
			return;		// 条件で残った所持カード０枚
		}

		// wrapIdx picks the pooled item and realIdx picks the data entry; realIdx stays within
		// _cardInfoList because _grid.totalElem is set to its Count.
		CardListItem item = _listItems[wrapIdx];
		item.Refresh(_initDesc._partyMgr, -1, _cardInfoList[realIdx]);
		item.SetFrameSize(CardListType.NormList);
		item.DispAbility(true);
		item.DispCardCost(true);
		item.DispLockStatus(true);
		// Matching rate and HP/ATK differences are measured against the card being replaced, so
		// _targetItem must already exist.
		item.SetMatchingRate(_targetItem.GetCharaInfo());
		item.SetDiffHPATK(_targetItem.FinalHp, _targetItem.FinalAtk);

		// 下に出るキャンセルマーク
		PartyManager.MemberData changeData = _initDesc._partyMgr.GetChangeTarget();
		int changeNo = _initDesc._partyMgr.GetChangePartyNo();
		int changeMemberIdx = _initDesc._partyMgr.GetChangeMemberIdx();

		// trgCost is the cost of the card leaving the slot and curCost is the whole party's cost,
		// used together in the cost check below.
		int trgCost = changeData.GetCardCost();
		int curCost = _initDesc._partyMgr.GetTotalPartyCost(_initDesc._partyMgr.GetChangePartyNo());
		int costMax = DataManager.user.player.costMax;
		CardSelectState.State state = CardSelectState.State.None;

		// States are decided in priority order: the candidate is the change target itself, then it
		// is already in the party by idx, then another member shares its ID. The cost check runs
		// only if none of these matched. When changeData is null the state stays None.
		if (changeData != null)
		{
		   //　メインリーダーチェック(リーダか・・・)
			if (changeData._cardInfo != null && changeData._cardInfo.idx == _cardInfoList[realIdx]._cardInfo.idx)
			{
				// メインリーダーも弾けるようにフラグ追加
				if(changeNo == _initDesc._partyMgr.MainPartyIdx && changeMemberIdx == 0)
					state = CardSelectState.State.MainLeader;
				else
					state = CardSelectState.State.Removable;
			}
			else
			{
				// パーティ編成ならば発動する
				//   同じ、カード所持数をチェック
				PartyManager.MemberData sameMemberData = _partyMemberList.Find( data => data._cardInfo != null && 
																					data._cardInfo.idx == item.HeroIdx);
				// The candidate card is already placed somewhere in this party.
				if (sameMemberData != null)
				{
					// MainLeader here requires an empty target slot in the main party while the
					// matching member sits at index 0.
					if(changeNo == _initDesc._partyMgr.MainPartyIdx && sameMemberData._idx == 0 && changeData._cardInfo == null)		// メインリーダー
					{
						state = CardSelectState.State.MainLeader;
					}
					else
					{
						state = CardSelectState.State.SortByHero;
					}
				}
				else
				{
					// Ｉｄをチェック
					sameMemberData = _partyMemberList.Find( data => data._cardInfo != null && 
																	data._cardInfo.ID == item.HeroID &&			// スキンが違うカードを切り替えている場合だけＩＤチェック
																	!(item.HeroID == _targetItem.HeroID));			// 同じＩｄでも次カードがレヴナントカードなら重複編成出来る
					//  同じ、ＩＤ所持数をチェック         スキンが違う場合だけＩＤをチェック
					if (sameMemberData != null)
					{
						state = CardSelectState.State.DuplicateId;
					}
				}
			}

			// The cost check swaps the leaving card's cost for the candidate's. With costMax 100,
			// curCost 90 and trgCost 20, a candidate costing 25 gives 95 and is allowed, while one
			// costing 35 gives 105 and becomes CostOver.
			if (CardSelectState.State.None == state && costMax < curCost - trgCost + item.CostVal)
			{
				state = CardSelectState.State.CostOver;
			}
		}

		// The state is applied even when it stays None, which clears a status left on a reused
		// pooled item.
		item.SetCardStatus(state);
	}


	// 初期化
	public void InitRevenantList(InitDesc desc)
	{
		// Clearing these cached objects makes the next CreateSelectableRevenantList, SetTargetInfo
		// and OpenCofirmWindow calls build fresh instances.
		_initDesc       = desc;

		_buttonSort     = null;
		_targetItem     = null;
		_confirmWindow  = null;
	}



	// 表示するカードをセットする
	public void CreateSelectableRevenantList(bool listReset)
	{
		GameObject obj    = null;
		CardListItem item = null;

		PartyManager.MemberData changeData = _initDesc._partyMgr.GetChangeTarget();
		int changeGroupIdx = _initDesc._partyMgr.GetChangePartyNo();

		// リストカード再生成 or リフレッシュのみ
		if (_scView != null && listReset)
		{
			// Moves the scroll view by the negative of its local position to return it to the
			// origin; at (-300,0,0) it moves by (300,0,0).
			Vector3 pos      = _scView.transform.localPosition;
			pos             *= -1.0f;
			_scView.MoveRelative(pos);
		}

		if (listReset)
		{
			// On reset, the pool is destroyed and rebuilt, this time with the party manager passed
			// to Initialize.
			if (_listItems.Count > 0)
			{
				foreach (CardListItem trg in _listItems)
					NGUITools.Destroy(trg.gameObject);
				_listItems.Clear();
			}

			for (int i = 0; i < _grid.maxElemHol; ++i)
			{
				obj       = NGUITools.AddChild(_grid.gameObject, _objPrefab);
				obj.name  = i.ToString("D2");
				item      = obj.GetComponent<CardListItem>();

				_listItems.Add(item);
				item.Initialize(_initDesc._partyMgr, gameObject, null);
			}
		}

		// Sort index and filter flags are stored per list type, so this list keeps its own
		// settings.
		int sortIndex = PartyManager.GetCardSortIndex(PartyManager.ListType.Revenant_Select);
		int[] filterFlag = PartyManager.GetCardFilterFlag(PartyManager.ListType.Revenant_Select);
		// The tutorial always uses the Atk_Desc sort, whatever the stored sort index is.
		if (SequenceManager.IsTutorial())
			sortIndex = (int)PartyManager.SortType.Atk_Desc;

		// ソート取得
		_cardInfoList = _initDesc._partyMgr.GetPartySelectCards(changeGroupIdx, (PartyManager.SortType)sortIndex, filterFlag , changeData._charaInfo);
		// Kept for OnRefreshCallback's same-card and same-ID checks.
		_partyMemberList = _initDesc._partyMgr.GetPartyMember(changeGroupIdx);

		// sort button
		if (_buttonSort == null)
		{
			// The sort button is created only once and reused across list refreshes.
			obj         = NGUITools.AddChild(_nullSortBtn, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/ButtonSort") as GameObject);
			_buttonSort = obj.GetComponent<ButtonSort>();
			_buttonSort.Initialize(gameObject);
		}

		_buttonSort.SetRevenantSortName((PartyManager.SortType)sortIndex);

		// owned
		int maxNum = DataManager.user.player.cardMax;
		int curNum = _initDesc._partyMgr.GetTotalCardNum();
		_ownedMaxNumTxt.text = maxNum.ToString();
		_ownedNumTxt.text    = curNum.ToString();
		// Turns red once the owned count reaches the maximum, equal included.
		_ownedNumTxt.color   = curNum < maxNum ? PartyConstants.kColorWhite : PartyConstants.kColorRed;

		if (_cardInfoList == null)
		{
			_objNoItemMsg.SetActive(true);
		}
		else
		{
			_objNoItemMsg.SetActive(false);
		}
		
		// cost
		int curCost = _initDesc._partyMgr.GetTotalPartyCost(changeGroupIdx);
		int costLimit = DataManager.user.player.costMax;
		// Uses NGUI color tags. Cost 105 against a limit of 100 gives "[ff0000]105[-]/100". Unlike
		// the owned count, a cost equal to the limit stays white.
		string color        = curCost > costLimit ? "[ff0000]" : "[ffffff]";
		_costNumTxt.text    = color + curCost.ToString() + "[-]/" + costLimit.ToString();

		// list grid
		_grid.totalElem    = _cardInfoList == null ? 0 : _cardInfoList.Count;
		if (listReset)
		{
			// A reset re-sorts the fresh pool and slides the list in; otherwise ForceUpdateItems
			// rebinds the existing items to the new data.
			_grid.SortAlphabetically();
			ListSlideIn(0.0f);
		}
		else
		{
			_grid.ForceUpdateItems();
		}

		_scView.enabled = true;

		// コールバック
		if (_initDesc != null && _initDesc._setArrowParamCB != null)
		{
			// Full scroll width of the list; with 12 cards and an itemWidth of 120 it is 12 × 120
			// − 4 = 1436.
			int totalWidth = _grid.totalElem * _grid.itemWidth - 4;

			ArrowParameter param = new ArrowParameter(_scView, 0, totalWidth, 88,
													  new Vector3(-247.0f, 0.0f, 0.0f),		// adjust
													  new Vector3(530.0f, 0.0f, 0.0f));		// adjust

			_initDesc._setArrowParamCB(param);
		}

		// リスト更新で入替開始ならフォーカス分裂を解除しておく
		if (_confirmWindow != null && _confirmWindow.gameObject.activeSelf)
		{
			// A confirm window still open from an earlier selection is hidden when the list is
			// rebuilt.
			_confirmWindow.gameObject.SetActive(false);
		}

		//--- ここから GBT追加項目set --//
		if (GreatBattle.TransitionManager.GetInstance().isEditParty == true)
		{
			// In party edit mode the alternate info block is shown together with the remaining
			// recover item count.
			_objMainInfoGBT.SetActive(true);
			_objMainInfo.SetActive(false);

			//== リザレクションの残数UI
			_recoverItemNumTxt.text = GreatBattle.MetaDataManager.GetInstance().GetLifeRecover().ToString();
		}
		else
		{
			_objMainInfoGBT.SetActive(false);
			_objMainInfo.SetActive(true);
		}

		// 更新
		Update();

		// チュートリアル中はスクロールビューを回させない
		if (SequenceManager.IsTutorial())
		{
			// Disables the scroll view that was enabled earlier, so the tutorial list cannot be
			// scrolled.
			_scView.enabled = false;
		}
	}


	// 編成中カードをセットする
	public void SetTargetInfo()
	{
		// With no change target, a placeholder MemberData is used so the item still initializes.
		PartyManager.MemberData targetData = _initDesc._partyMgr.GetChangeTarget();
		if (targetData == null)
			targetData = new PartyManager.MemberData(null, null, PartyManager.CharacterType.None, -1);		// item not fix

		if (_targetItem == null)
		{
			// The target item is created once under _nullCardItem and re-initialized on every
			// later call.
			GameObject obj = NGUITools.AddChild(_nullCardItem, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardListItem") as GameObject);
			_targetItem    = obj.GetComponent<CardListItem>();
		}

		_targetItem.Initialize(_initDesc._partyMgr, gameObject, targetData);
		_targetItem.EnableCollider(true);
		_targetItem.SetFrameSize(CardListType.NormList);
		_targetItem.DispAbility(true);
		_targetItem.DispLockStatus(true);
		_targetItem.DispCardCost(true);
		_targetItem.SetMatchingRate(targetData._charaInfo);
		_targetItem.SetCardStatus(CardSelectState.State.None);

		_objChara.SetActive(false);	// 編成中カードは表示しない
	}


	// キャラ表示用テクスチャ切替
	private void CharaTexture(int id)
	{
		// Ids of zero or below are ignored.
		if (id <= 0)
		{
			return;
		}

		string texName = TextureManager.GetPartyCharaStandFileName(id);
		// A new name resets both textures, requests a load if the texture is not cached, and
		// starts a new LoadCharaTanz. The same name with loading unfinished requests the load
		// again and restarts the stored enumerator.
		if (!texName.Equals(_charaTexName))
		{
			_bCharaLoadDone = false;
			_charaTexName   = texName;

			PartyTextureUtil.Default(_chara, null, null);
			PartyTextureUtil.Default(_charaShadow, null, _charaShadow.material);
			if (!TextureManager.Exists(_charaTexName))
			{
				TextureManager.LoadPartyCharaStand(_charaTexName);
			}

			_coLoadChara = LoadCharaTanz();
			StartCoroutine(_coLoadChara);
		}
		else if (!_bCharaLoadDone && _charaTexName.Length > 0)
		{
			if (!TextureManager.Exists(_charaTexName))
			{
				TextureManager.LoadPartyCharaStand(_charaTexName);
			}

			StartCoroutine(_coLoadChara);
		}
	}


	// キャラテキスチャのロード完了待ち
	private IEnumerator LoadCharaTanz()
	{
		// Polls every frame until the texture is applied to _chara. The shadow and visibility are
		// set only if _objChara is active at that moment.
		bool exists = false;
		while (!exists)
		{
			exists = PartyTextureUtil.ApplyTo(_chara, _charaTexName);
			yield return null;
		}

		if (_objChara.activeSelf)
		{
			PartyTextureUtil.ApplyTo(_charaShadow, _charaTexName);
			_chara.gameObject.SetActive(true);
			_charaShadow.gameObject.SetActive(true);
		}

		_bCharaLoadDone = true;
		yield return null;
	}


	/// <summary>
	/// Runs every frame as the Unity update, and is also called directly from
	/// CreateSelectableRevenantList.
	/// </summary>
	private void Update()
	{
		if (_listItems != null)
		{
			foreach (CardListItem item in _listItems)
			{
				// Card textures are requested on every pooled item each frame.
				item.SetCardTex(true);
				item.UpdateOutside();
			}
		}

		// 共有アイテムは別で更新
		if (_targetItem != null)
		{
			_targetItem.UpdateOutside();
		}
	}


	// 変身確認ウィンドウを開く
	public void OpenCofirmWindow(CardListItem item)
	{
		// The window is created and wired on first use. A second open while it is still visible is
		// ignored.
		if (_confirmWindow == null)
		{
			_confirmWindow = RevenantConfirmWindow.Create(_nullConfirmWindow);

			RevenantConfirmWindow.InitDesc desc = new RevenantConfirmWindow.InitDesc();
			desc._partyMgr                      = _initDesc._partyMgr;
			desc._onClickYesCB                  = RevenantChangeExecCB;
			desc._onClickNoCB                   = RevenantChangeCancelCB;
			_confirmWindow.Initialize(desc);
		}
		else
		{
			if(_confirmWindow.gameObject.activeSelf)
				return;
		}

		_confirmWindow.gameObject.SetActive(true);

		PartyManager.MemberData changeData = _initDesc._partyMgr.GetChangeTarget();
		// Passes the current and candidate card info, the target's character info, the target's
		// name and the current total power for display.
		_confirmWindow.SetInfo(_targetItem.GetCardInfo(), item.GetCardInfo(), _targetItem.GetCharaInfo(), changeData._charaName, _initDesc._partyMgr.CurTotalPower);
	}


	// 確認でＯＫを押した
	private void RevenantChangeExecCB(long idx)
	{
		// The tutorial tap is reported before the chosen card index is forwarded to the owner.
		if (_initDesc != null && _initDesc._onClickHeroCB != null)
		{
			TutorialTapGUI();
			_initDesc._onClickHeroCB(idx);
		}
	}


	// 確認でキャンセルを押した
	private void RevenantChangeCancelCB()
	{
		// Sound and dismissal happen only while the window is visible.
		if (_confirmWindow.gameObject.activeSelf)
		{
			Sound.SE.PlaySE(PartyConstants.kSeCancel);
			_confirmWindow.Dismiss();
		}
	}


	// 長押し時のメッセージ受信ハンドラ
	public void RecvMsgLongTouchRevenant(CardListItem item)
	{
		// チュートリアル中は無効
		if (SequenceManager.IsTutorial()) return;

		if (item == null)
		{
			return;
		}

		// 入替開始
		if (_initDesc != null && _initDesc._onLongTouchHeroCB != null && item.HeroIdx > 0)
		{
			_initDesc._onLongTouchHeroCB(item.HeroIdx);
		}
	}


	// クリック時のメッセージ受信ハンドラ
	public void RecvMsgClickRevenant(CardListItem item)
	{
		if (item == null)
		{
			return;
		}

		// 前回カードを押してブロック
		if (item == _targetItem)
		{
			if (_initDesc != null && _initDesc._onClickTargetHeroCB != null)
			{
				_initDesc._onClickTargetHeroCB();
			}
		}
		// 入替完了
		else if (_targetItem.HeroIdx == item.HeroIdx)
		{
			if (_initDesc != null && _initDesc._onClickHeroCB != null)
			{
				_initDesc._onClickHeroCB(item.HeroIdx);
			}
		}
		// 変身確認
		else
		{
			TutorialTapGUI();
			OpenCofirmWindow(item);
		}
	}


	// リザレクションアクション
	public void RecvMsgClickRecover(CardListItem item)
	{
		// クリック対象なし
		if (item == null)
		{
			return;
		}

		// バトルパート以外は無効
		if (GreatBattle.TransitionManager.GetInstance().isEditParty == false) return;

		// お知らせ開いてる時無効
		if (InfoWindow.IsShow()) return;

		// ＳＥ再生
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		// リザレクションアイテム保有数取得
		int recoverItemCnt = GreatBattle.MetaDataManager.GetInstance().GetLifeRecover();
		// With no items left, an OK-only notice is shown; otherwise a yes/no dialog shows the
		// count before and after, for example 3 ⇒ 2.
		if (recoverItemCnt <= 0)
		{
			//お知らせ
			InfoWindow.Show(
				(bool sel) => { return; },
				PanelCommonDialog.TitleType.None,
				string.Empty,
				Message.Get(Message.GameInfo.GBBattleNoRecoverItem),
				"OK",                           // 選択肢
				string.Empty,
				true,
				true,
				PanelCommonDialog.WindowType.Type04);
		}
		else
		{
			// お知らせ
			string msg = item.GetMemberData()._cardName + "を\n復活させます。\n\nよろしいですか？\n\n復活アイテム\n" + recoverItemCnt.ToString() + "\u3000⇒\u3000" + (recoverItemCnt - 1).ToString();
			InfoWindow.Show(
				(bool sel) => 
				{
					// Recovery is requested only when the player chose yes.
					if (sel && _initDesc != null && _initDesc._onClickRecoverHeroCB != null)
					{
						//--- カード回復処理 ---//
						_initDesc._onClickRecoverHeroCB(item.HeroIdx);
					}

					return;
				},
				PanelCommonDialog.TitleType.None,
				string.Empty,
				msg,
				"はい",
				"いいえ",
				true,
				true,
				PanelCommonDialog.WindowType.Type04);
		}
	}


	// コールバックハンドラ
	private void EventClickSort()
	{
		// Reports this list's type so the owner knows which sort settings to change.
		if (_initDesc != null && _initDesc._onClickSortCB != null)
		{
			_initDesc._onClickSortCB(PartyManager.ListType.Revenant_Select);
		}
	}


	//
	public void Destroy()
	{
	}


	//
	public CardListItem GetCardListItem(int id)
	{
		// Returns the first pooled item showing that ID, or null; only the currently bound pool
		// items are searched.
		return _listItems.Find(data => data.HeroID == id);
	}


	//
	public RevenantConfirmWindow GetConfirmWindow()
	{
		return _confirmWindow;
	}


	//
	private void ListSlideIn(float delay)
	{
		// Slides the list in from x 1800 to 0 over 0.6 seconds after the given delay.
		if (_twPos != null)
		{
			_twPos.enabled       = true;
			_twPos.delay         = delay;
			_twPos.duration      = 0.6f;
			_twPos.from.x        = 1800.0f;
			_twPos.to.x          = 0.0f;
			_twPos.ResetToBeginning();
			_twPos.PlayForward();
		}
	}


	public bool IsEndFadeIn()
	{
		if (_twPos != null)
		{
			// True once the slide tween has finished; without a tween it always reports false.
			return _twPos.tweenFactor >= 1f;
		}

		return false;
	}

	private void TutorialTapGUI()
	{
		// チュートリアル中はフラグON
		if (SequenceManager.IsTutorial())
		{
			// Notifies the tutorial sequence of a tap, if one is present in the scene.
			SeqPartyTutorial seq = FindObjectOfType<SeqPartyTutorial>();
			if (seq != null)
				seq.OnTapGUI();
		}
	}
}
