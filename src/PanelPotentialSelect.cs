/*
 * Shows one hero's potential abilities as a grid of rows, together with the hero's card, owned
 * cores and current money, and runs a confirm window for unlocking a potential slot. Initialize
 * must be called before Refresh, which rebuilds the rows from the hero's potential data and puts
 * the state machine into Idle. Tapping a row opens the release window and moves to Confirm. "Yes"
 * passes the release parameter to the owner's callback and moves to WaitConnect, while "no" hides
 * the window and returns to Idle. Card taps and long touches reach the owner only in Idle, and
 * Reset returns a waiting panel to Idle.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ポテンシャル解放UI.
/// </summary>
public class PanelPotentialSelect : MonoBehaviour {

	/// <summary>
	/// Idle accepts row and card taps, Confirm means the release window is waiting for yes or no,
	/// and WaitConnect follows a confirmed release until Reset or Refresh.
	/// </summary>
	private enum State {
		None,
		Idle,
		Confirm,
		WaitConnect,
		End,
	};

	/// <summary>
	/// Callbacks and party data supplied by the owner. Each of the three callbacks is checked for
	/// null before it is invoked, and a null callback is simply skipped.
	/// </summary>
	public class InitDesc {
		public PartyManager					_partyMgr;
		public System.Action				_onClickHeroCB;
		public System.Action<long>			_onLongTouchHeroCB;
		public System.Action<PotentialReleaseParam>	_onClickReleaseCB;
	}

	public UIGrid			_grid;
	public GameObject		_nullOwnedCore;
	public GameObject		_nullCardItem;
	public GameObject		_nullReleaseWindow;
	public UILabel          _ownedMoney;

	/// <summary>
	/// Stays null until Initialize runs. Refresh reads _partyMgr from it without a null check, so
	/// Initialize has to come first.
	/// </summary>
	private InitDesc						_initDesc;
	/// <summary>
	/// Holds one row per potential slot whose ability_id is positive, in data order. The list is
	/// cleared and rebuilt on every Refresh.
	/// </summary>
	private List<PotentialAbilityListItem>	_potentialList;
	private CardInfo						_info;
	/// <summary>
	/// Created on the first Refresh and reused afterwards. Initialize clears it, so the next
	/// Refresh adds a new card item.
	/// </summary>
	private CardListItem					_cardItem;
	private SimpleOwnedCoreList				_ownedCoreList;
	private PotentialReleaseWindow			_releaseWindow;

	private StateMachine<State>				_stateMachine;

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake() {
	
		// The state machine is built in Awake so that Update and Reset can use it even before the
		// first Refresh.
		this.SetupState();

		_potentialList = new List<PotentialAbilityListItem>();
	}

	/// <summary>
	/// ステートを生成.
	/// </summary>
	void SetupState() {
		
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.Idle);
		_stateMachine.Add(State.Confirm);
		_stateMachine.Add(State.WaitConnect);
		_stateMachine.Add(State.End);
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="desc">Desc.</param>
	public void Initialize(InitDesc desc) {

		_initDesc = desc;
		_cardItem = null;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update() {

		if (_cardItem != null) {
			_cardItem.UpdateOutside();
		}
		
		_stateMachine.Update();
	}

	public void Reset() {

		// Reset acts only in WaitConnect. In any other state it leaves the panel untouched, so an
		// open Confirm window stays open.
		if (_stateMachine.CurrentState == State.WaitConnect) {
			if (_releaseWindow != null && _releaseWindow.gameObject.activeSelf) {
				_releaseWindow.gameObject.SetActive(false);
			}
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
	}

	/// <summary>
	/// 表示を更新.
	/// </summary>
	public void Refresh(long heroIdx) {

		// Rows from the previously shown hero are destroyed first, so repeated Refresh calls do
		// not stack rows in the grid.
		if (_potentialList.Count > 0) {
			foreach (var item in _potentialList) {
				NGUITools.Destroy(item.gameObject);
			}
			_potentialList.Clear();
		}

		if (_releaseWindow != null && _releaseWindow.gameObject.activeSelf) {
			_releaseWindow.gameObject.SetActive(false);
		}

		// Kept for EventClickBtn, which passes it to the release window.
		_info = DataManager.user.player.GetCardInfoByIndex(heroIdx);

		//ポテンシャルリストを更新する
		heroCharaParameter param = DataManager.hero.get(_info.ID);
		if (param != null && param.potentialDataList != null) {
			for (int i = 0; i < param.potentialDataList.Length; i++) {
				// Entries with ability_id 0 or less get no row, but the loop index is still stored
				// as the slot. For example, ability ids {5, 0, 7} give two rows carrying slots 0
				// and 2.
				if (param.potentialDataList[i].ability_id > 0) {
					//詳細弾きで使用
					var desc = new PotentialAbilityListItem.InitDesc();
					desc.data = param.potentialDataList[i];
					desc.slot = i;
					desc.info = _info;
					desc.onClickCB = EventClickBtn;

					var item = PotentialAbilityListItem.Create(_grid.gameObject);
					_potentialList.Add(item);

					item.SetInfo(desc);
				}
			}
		}
		_grid.Reposition();

		//現在の所持金
		_ownedMoney.text = DataManager.user.player.money.ToString("#,0");

		//英雄情報（カードリストアイテムを使用）
		PartyManager.MemberData memberData = _initDesc._partyMgr.GetCard(0, heroIdx);

		if (_cardItem == null) {
			GameObject obj = NGUITools.AddChild(_nullCardItem,
				LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardListItem") as GameObject);
			_cardItem = obj.GetComponent<CardListItem>();
		}
		
		memberData._bParamCalc = false; //ステータスUPする前の状態で取得する

		_cardItem.Initialize(_initDesc._partyMgr, this.gameObject, memberData, -1, true);
		_cardItem.SetCardTex(true);
		_cardItem.EnableCollider(true);	//メッセージの受け取り用
		_cardItem.DispAbility(true);
		_cardItem.DispLockStatus(true);
		_cardItem.SetFrameSize(CardListType.Base);

		//カードを選択中は以下の情報は非表示にする
		_cardItem.DispCardCost(false);
		_cardItem.DispWeaponIcon(false);

		//コア
		if (_ownedCoreList == null) {
			_ownedCoreList = SimpleOwnedCoreList.Create(_nullOwnedCore);	//初回のみ
		}
		_ownedCoreList.Refresh();

		// Refresh always ends in Idle. This also leaves WaitConnect once the owner refreshes after
		// a release.
		_stateMachine.SetNextStateImmediate(State.Idle);
	}

	/// <summary>
	/// ボタンを押したイベント処理
	/// </summary>
	void EventClickBtn(int slot) {
		
		// Taps outside Idle are ignored, so tapping a second row while the window is open or a
		// release is pending does nothing.
		if (_stateMachine.CurrentState == State.Idle) {
			// The window is created and wired once, then reused by toggling its active flag.
			if (_releaseWindow == null) {
				_releaseWindow = PotentialReleaseWindow.Create(_nullReleaseWindow);
				
				var desc = new PotentialReleaseWindow.InitDesc();
				desc._onClickYesCB = EventClickReleaseWindowYes;
				desc._onClickNoCB = EventClickReleaseWindowClose;
				
				_releaseWindow.Initialize(desc);
			}
			
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
			
			_releaseWindow.gameObject.SetActive(true);
			// The row is looked up by its stored slot, since skipped data entries leave gaps
			// between slot values and row positions.
			var row = _potentialList.Find(x => x._initDesc.slot == slot);
			_releaseWindow.Refresh(_info, row._initDesc.data, slot);

			_stateMachine.SetNextStateImmediate(State.Confirm);
		}
		
	}

	/// <summary>
	/// ポテンシャル解放で「はい」のボタンを触った時のコールバック.
	/// </summary>
	void EventClickReleaseWindowYes(PotentialReleaseParam param) {
		
		// After the first accepted "yes" the state becomes WaitConnect, so further "yes" taps are
		// ignored. The window stays visible until Reset or Refresh hides it.
		if (_stateMachine.CurrentState == State.Confirm) {
			if (_releaseWindow != null && _releaseWindow.gameObject.activeSelf) {
				// With no release callback the state stays Confirm and the window stays open.
				if (_initDesc != null && _initDesc._onClickReleaseCB != null) {
					Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
					this._initDesc._onClickReleaseCB(param);
					
					_stateMachine.SetNextStateImmediate(State.WaitConnect);
				}
			}
		}
	}
	
	/// <summary>
	/// ポテンシャル解放で「いいえ」のボタンを押したイベントポップアップ閉じる.
	/// </summary>	
	void EventClickReleaseWindowClose() {
		
		// Only Confirm can be cancelled. In WaitConnect this call does nothing.
		if (_stateMachine.CurrentState == State.Confirm) {
			if (_releaseWindow != null && _releaseWindow.gameObject.activeSelf) {
				Sound.SE.PlaySE("SE_CANCEL", null);
				
				//閉じる
				_releaseWindow.gameObject.SetActive(false);
				
				_stateMachine.SetNextStateImmediate(State.Idle);
			}
		}
	}
	
	/// <summary>
	/// 英雄のクリック検知.
	/// </summary>
	/// <param name="item">Item.</param>
	void RecvMsgClickRevenant(CardListItem item) {
		
		// Card taps are forwarded only in Idle, so they are ignored while confirming or waiting.
		if (_stateMachine.CurrentState == State.Idle) {
			if (_initDesc != null && _initDesc._onClickHeroCB != null) {
				_initDesc._onClickHeroCB();
			}
		}
	}

	/// <summary>
	/// 長押しの検知.
	/// </summary>
	/// <param name="item">Item.</param>
	void RecvMsgLongTouchRevenant(CardListItem item) {
		
		if (_stateMachine.CurrentState == State.Idle) {
			if (_initDesc != null && _initDesc._onLongTouchHeroCB != null) {
				// Hands the owner the index of the hero on the touched card.
				_initDesc._onLongTouchHeroCB(item.HeroIdx);
			}
		}
	}

	/// <summary>
	/// Androidバックキー押下時の処理です
	/// </summary>
	public bool CheckAndroidBackKey() {
		// Returns true when the back key was consumed.
		if (!SequenceManager.IsAndroidBack(false)) {
			return false;
		}
		// If the window is open during WaitConnect, the close call does nothing but the key is
		// still reported as consumed.
		if (_releaseWindow != null && _releaseWindow.gameObject.activeSelf) {
			EventClickReleaseWindowClose ();
			return true;
		}
		// A visible info window also consumes the key, and nothing here is closed.
		if(InfoWindow.IsShow ()){
			return true;
		}
		return false;
	}

}
