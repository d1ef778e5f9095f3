/*
 * Drives the option screen's hero list panel through a state machine that is built in Awake and
 * advances only when UpdateOutside is called. Bringin starts it, optionally fetching user progress
 * first. The list state then shows heroes from a cache built once per panel. Selecting a hero
 * opens the detail panel, where a drama request can fetch and replay dialogue before returning to
 * detail. Click callbacks only set flags that each state's update reads, and ResetFlg on state
 * entry discards stale clicks. Dismiss removes the level widget that Bringin creates.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelOptionRevenant : PanelOptionBase
{
	const string kResPath = "2D_WC/Prefab/Option/Revenant/PanelOptionRevenant";
	const string kSwitchLabelHeroQuest = "列伝";
	const string kSwitchLabelFragment = "フラグメント";

	public enum ViewMode
	{
		HeroQuest,
		Fragment
	};

	[SerializeField] GameObject _switch;
	[SerializeField] UILabel _SwitchLabel;
	private List<daDrama> _mstDramaList = null;
	private int _selectedQuestID = 0;
	private DP_RESULT _resultCode;
	private bool _onClickExit = false;
	private bool _onClickReve = false;
	private bool _onClickSort = false;
	private bool _onClickDrama = false;
	private bool _hasOwned = false;
	/// <summary>
	/// 0 means the list state has not run its first update; ST_SelectEra moves it to 1 after
	/// enabling face textures and touch, and only after that does the back key end the list.
	/// </summary>
	private int _subState = 0;

	private int _selectedRevenantID;
	
	private StateMachine<State> _stateMachine = null;
	
	private PartyManager _partyMgr;

	enum State
	{
		None,
		HttpUserProgress,
		SelectEra,
		Detail,
		HttpGetDramaData,
		GetDramaFail,
		Drama,
		End,
	}
	
	private int _listRefreshFrameCount = 0;
	private OptionRevenantCharList _charList = null;
	private OptionRevenantAllLevel _revenantAllLevel = null;
	private int _curAreaID = 0;
	
	OptionRevenantInfoCache _revenantInfoCache = new OptionRevenantInfoCache();
	/// <summary>
	/// Set on the first list entry, so the cache is rebuilt once per panel instance and later
	/// entries reuse its lists and counts.
	/// </summary>
	bool _cacheRefreshDone = false;
	private UICameraController _uiCameraCtr;

	private PanelSortCard _panelSort;

	private ViewMode _viewMode = ViewMode.HeroQuest;
	// method

	public static PanelOptionRevenant Create(GameObject goParent)
	{
		GameObject go = NGUITools.AddChild(
			goParent, Resources.Load(kResPath) as GameObject);
		return go.GetComponent<PanelOptionRevenant>();
	}
	public bool IsEnd()
	{
		// Callers poll this after UpdateOutside; End has no handlers, so the machine stays there.
		return _stateMachine.CurrentState == State.End;
	}
	public void Bringin(bool updateUserProgress)
	{
		OptionCommonInterface commonInterface = OptionCommonInterface.instance;
		OptionEffectBtnsFader fader = commonInterface.GetEffectBtnsFader();
		fader.PlayAnimAll(OptionEffectBtnsFader.BtnState.Zero, OptionEffectBtnsFader.ExitState.One );

		cachedGameObject.SetActive(true);

		// With true, the list opens only after the progress request's callback moves the machine
		// to SelectEra.
		if (updateUserProgress)
		{
			_stateMachine.SetNextState(State.HttpUserProgress);
		}
		else
		{
			_stateMachine.SetNextState(State.SelectEra);
		}

		UIPanel panel = commonInterface.GetFooter();
		GameObject famer = WidgetUtil.FindChildGameObject(panel.cachedGameObject, "null_RevenantAllLevel");
		GameObject go = NGUITools.AddChild(famer, Resources.Load("2D_WC/Prefab/Option/Revenant/OptionRevenantAllLevel") as GameObject);
		this._revenantAllLevel = go.GetComponent<OptionRevenantAllLevel>();
		// The widget is created under the footer placeholder and then moved under this panel's
		// center anchor, so scale, rotation and position are set to fixed local values after the
		// move.
		this._revenantAllLevel.transform.SetParent(WidgetUtil.FindTransform(this.cachedTransform, "anchor_center"));
		this._revenantAllLevel.transform.localScale = Vector3.one;
		this._revenantAllLevel.transform.localRotation = Quaternion.identity;
		this._revenantAllLevel.transform.localPosition = new Vector3(-52, -284, 0f);

		GameObject panelSortObj = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_SortCard_opt");
		_panelSort = panelSortObj.GetComponent<PanelSortCard>();
		// The sort panel starts hidden; ST_SelectEra shows it when a sort click arrives.
		_panelSort.Initialize(cachedGameObject);
		_panelSort.gameObject.SetActive(false);
	}
	
	public void Dismiss()
	{
		if (this._revenantAllLevel != null)
		{
			NGUITools.Destroy(this._revenantAllLevel.cachedGameObject);
			this._revenantAllLevel = null;
		}
	}

	public bool CheckAndroidBackKey()
	{
		// Returns true only when the key was consumed here; false leaves it to the caller.
		if (false == SequenceManager.IsAndroidBack(false))
		{
			return false;
		}

		// In the list state the key first closes an open sort panel, then ends the panel. Before
		// the first list update (_subState 0) it is not consumed.
		if (_stateMachine.CurrentState == State.SelectEra && _subState != 0)
		{
			if( _panelSort.gameObject.activeSelf ){
				_panelSort.gameObject.SetActive( false );
				return true;
			}
			_stateMachine.SetNextStateImmediate(State.End);
			return true;
		}
		
		if (_stateMachine.CurrentState == State.Detail )
		{
			// The detail panel handles the key first. Only when it reports not ended does this
			// panel return to the list, but the key counts as consumed either way.
			bool isEnd = OptionCommonInterface.instance.GetRevenantInfo().CheckAndroidBackKey();
			if (!isEnd)
			{
				_stateMachine.SetNextStateImmediate( State.SelectEra );
			}
			return true;
		}
		
		if (_stateMachine.CurrentState == State.Drama )
		{
			// Returning to detail runs ST_Drama_Exit, which clears the drama data and hides the
			// window.
			_stateMachine.SetNextStateImmediate(State.Detail);
			return true;
		}
		
		return false;
	}

	//===========================================================================

	void Awake()
	{
		this._partyMgr = new PartyManager();

		OptionCommonInterface optComInterface = OptionCommonInterface.instance;
		this._uiCameraCtr = optComInterface._cameraCtr;

		_viewMode = ViewMode.HeroQuest;
		WidgetUtil.SafeSetLabel( _SwitchLabel, kSwitchLabelHeroQuest );

		// HttpUserProgress, HttpGetDramaData and GetDramaFail have only enter handlers; they wait
		// for a network or dialog callback to set the next state.
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		_stateMachine.Add( State.None );
		_stateMachine.Add( State.HttpUserProgress,	ST_HttpUserProgress_Enter		);
		_stateMachine.Add( State.SelectEra,			ST_SelectEra_Enter, ST_SelectEra, ST_SelectEra_Exit			);
		_stateMachine.Add( State.Detail,		ST_Detail_Enter, ST_Detail, ST_Detail_Exit 				);
		_stateMachine.Add( State.HttpGetDramaData,		ST_HttpGetDramaData_Enter				);
		_stateMachine.Add( State.GetDramaFail,			ST_GetDramaFail_Enter					);
		_stateMachine.Add( State.Drama,					ST_Drama_Enter, ST_Drama, ST_Drama_Exit );
		_stateMachine.Add( State.End );
	}
	
	public void UpdateOutside()
	{
		_stateMachine.Update();
	}
	
	//-----------------------------------------------------------------------
	private void ResetFlg()
	{
		this._onClickExit = false;
		this._onClickReve = false;
		this._onClickSort = false;
		this._onClickDrama= false;
		this._subState = 0;

		this.ResetClickExit();
	}
	
	void ST_HttpUserProgress_Enter()
	{
		ResetFlg();

		SendUserProgress();
	}
	
	private void SendUserProgress()
	{
		SequenceManager.ShowProgressIcon(true);
	
		DataManager.accessor.getUserPlayedProgress(
			(DP_RESULT res) =>
		{
			SequenceManager.ShowProgressIcon(false);
			// The callback may arrive after the panel is destroyed, and Unity's overloaded
			// equality makes a destroyed component compare equal to null, so this stops work on
			// it.
			if (this == null)
			{
				return;
			}
		
			_stateMachine.SetNextState(State.SelectEra);
		});
	}
	
	void ST_SelectEra_Enter()
	{
		ResetFlg();

		//---- キャッシュ
		if( !_cacheRefreshDone ){
			_cacheRefreshDone = true;
			_revenantInfoCache.Refresh();
		}
		OptionCommonInterface optCom = OptionCommonInterface.instance;
		optCom.GetEffectBtnsFader().PlayAnimExitBtn(OptionEffectBtnsFader.ExitState.One);
		optCom.GetHeader().cachedGameObject.SetActive(true);
		optCom.GetFooter().cachedGameObject.SetActive(true);
		if(this._revenantAllLevel != null)
		{
			this._revenantAllLevel.gameObject.SetActive(true);
		}
		_switch.SetActive(true);
		//----

		List<daAreaInfo> episodeInfo = new List<daAreaInfo>();
		this._listRefreshFrameCount = Time.frameCount;
		
		// The hero list is created on first entry and only reactivated afterwards, so its content
		// and the level widget keep what was set at creation or by the last sort.
		if (this._charList != null)
		{
			this._charList.cachedGameObject.SetActive(true);
		}
		else
		{
			CreateBondQuestList(episodeInfo);

			if (this._revenantAllLevel != null)
			{
				// Passes the all-area owned count and the count of heroes shown on the option
				// screen.
				this._revenantAllLevel.Refresh(_revenantInfoCache._heroTotal, _revenantInfoCache._inDispMax);
			}
		}

		if (episodeInfo.Count >= 1)
		{
			var firstData = episodeInfo[0];
			Refresh(firstData);
		}
	
		// Face refresh and touch stay off on entry; the first ST_SelectEra update turns them back
		// on.
		_charList.EnableRefreshFaceTex(false);
		this._uiCameraCtr.DisableTouch();
	}
	
	void CreateBondQuestList(List<daAreaInfo> areaInfoList)
	{
		OptionRevenantCharList go = WidgetUtil.Create<OptionRevenantCharList>(
			"2D_WC/Prefab/Option/Revenant/OptionRevenantCharList");
		this._charList = go;
		OptionRevenantCharList.InitDesc initDesc = new OptionRevenantCharList.InitDesc();

		initDesc._onClickElem = OnClickReve;
		initDesc._onClickSort = OnClickSort;

		go.Init(initDesc);
		
		ParentScrollView(go.cachedTransform, new Vector3(-200f, 0f, 0f));
		
		// Area 0 selects the combined list of all areas from the cache.
		this._curAreaID = 0;
		
		List<OptionRevenantCharList.HeroInfo> heroInfoList = this._revenantInfoCache.GetHeroInfoArr(this._curAreaID);
		this._charList.Refresh(heroInfoList);
	}

	/// <summary>
	/// ScrollViewを配置します。
	/// </summary>
	/// <param name="trScrollView"></param>
	/// <param name="offset"></param>
	public void ParentScrollView(Transform trScrollView, Vector3 offset)
	{
		Transform ancherParent = WidgetUtil.FindTransform(cachedTransform, "anchor_center/Panel_heroquest");
		
		WidgetUtil.Parent(trScrollView, ancherParent, offset, Quaternion.identity);
	}
	public void Refresh(daAreaInfo mstAreaInfo)
	{
		// Only the stored area ID changes; the hero list is not refilled here.
		if (mstAreaInfo.areaId != _curAreaID)
		{
			_curAreaID = mstAreaInfo.areaId;
		}
	}
	
	void ST_SelectEra_Exit()
	{
		if (this._charList != null)
		{
			this._charList.cachedGameObject.SetActive(false);
		}
	
	}
	
	void ST_SelectEra()
	{
		if (_subState == 0)
		{
			_charList.EnableRefreshFaceTex(true);
			_charList.RefreshOnlyFace();
			this._uiCameraCtr.EnableTouch();

			this._subState++;
		}
		else
		{
			// Checks run in order, so exit wins over a hero click, and a hero click wins over
			// sort.
			if( IsClickExit() )
			{
				this._stateMachine.SetNextStateImmediate(State.End);
				return;
			}
		
			if ( this._onClickReve )
			{
				this._stateMachine.SetNextStateImmediate(State.Detail);
				return;
			}
			
			if( this._onClickSort )
			{
				// A sort click stays pending while the sort panel is open and is cleared only when
				// the panel is shown.
				if( !this._panelSort.gameObject.activeSelf ){
					this._onClickSort = false;
					this._panelSort.SetInfo( PartyManager.ListType.Option_RevnantList );
					this._panelSort.gameObject.SetActive( true );
				}
			}
		}
	}
	
	void ST_Detail_Enter()
	{
		ResetFlg();
		
		OptionCommonInterface optCom = OptionCommonInterface.instance;
		// Header, footer, level widget and switch are hidden for the detail view;
		// ST_SelectEra_Enter shows them again.
		optCom.GetEffectBtnsFader().PlayAnimExitBtn(OptionEffectBtnsFader.ExitState.Zero);
		optCom.GetHeader().cachedGameObject.SetActive(false);
		optCom.GetFooter().cachedGameObject.SetActive(false);
		optCom.SetBG(MapBgController.Mode.HeroDetail);		
		if(this._revenantAllLevel != null)
		{
			this._revenantAllLevel.gameObject.SetActive(false);
		}
		_switch.SetActive(false);

		PanelRevenantInfo panelRevInfo = optCom.GetRevenantInfo ();
		
		panelRevInfo.gameObject.SetActive(true);
		
		PanelRevenantInfo.InitDesc initDesc = new PanelRevenantInfo.InitDesc();
		initDesc._camera = optCom.GetRevenantDetailCamera();
		initDesc._partyManager = this._partyMgr;
		// These callbacks only set flags that ST_Detail reads on its next update.
		initDesc._onClickExitCB = RecvMsgExitRevenantInfo;
		initDesc._reqPlayDramaCB = PlayDrama;
		panelRevInfo.InitRevenantInfo(initDesc);

		// Uses the hero ID and owned flag recorded by OnClickReve.
		panelRevInfo.SetInfoByID(CardType.Chara, this._selectedRevenantID, this._hasOwned);
	}
	
	void ST_Detail_Exit()
	{
		PanelRevenantInfo panelRevInfo = OptionCommonInterface.instance.GetRevenantInfo ();
		panelRevInfo.gameObject.SetActive(false);

		OptionCommonInterface optCom = OptionCommonInterface.instance;
		// The option background is restored whichever state follows, including a drama fetch.
		optCom.SetBG(MapBgController.Mode.Option);
	}
	
	void ST_Detail()
	{
		if (_onClickExit)
		{
			this._stateMachine.SetNextStateImmediate( State.SelectEra );
			return;
		}
		
		if (_onClickDrama)
		{
			this._stateMachine.SetNextStateImmediate( State.HttpGetDramaData );
			return;
		}
	}
	
	
	void ST_HttpGetDramaData_Enter()
	{
		ResetFlg();
		
		// ダイアログリストを先に初期化しリストがセットされるのを待つ
		this._mstDramaList = null;
		
		int questID = this._selectedQuestID;
		this.SendGetDramaData(questID);
	}
	
	private void SendGetDramaData(int questID)
	{
		SequenceManager.ShowProgressIcon(true);
		
		DataManager.accessor.getDramaData(
			( DP_RESULT res, List<daDrama> dramaList ) =>
		{
			SequenceManager.ShowProgressIcon(false);
			if (this == null)
			{
				return;
			}
		
			this._resultCode = res;
			// An OK result with an empty list is handled as a failure, so Drama never starts
			// without entries. The result code is kept for the error message.
			if (res == DP_RESULT.OK && dramaList.Count > 0)
			{
				this._mstDramaList = dramaList;
				_stateMachine.SetNextState(State.Drama);
			}
			else
			{
				_stateMachine.SetNextState(State.GetDramaFail);
			}
		},
			questID);
	}

	void ST_GetDramaFail_Enter()
	{
		ResetFlg();
		
		SystemWindow.SetErrorWindow(
			(bool r) =>
		{
			if (this == null)
			{
				return;
			}
			
			// Once the error dialog closes, the drama data is cleared and the panel returns to
			// detail.
			DataManager.drama = null;
			this._stateMachine.SetNextState( State.Detail );
		}, 
			Message.GetErrorMsg(Message.Error.OptionGetDramaFail, this._resultCode), "OK", null);
	}
	
	SeqSubDramaReplay _seqsubDramaReplay = new SeqSubDramaReplay();
	void ST_Drama_Enter()
	{
		ResetFlg();

		_seqsubDramaReplay.PlayDrama (_mstDramaList, true);
	}

	void ST_Drama_Exit()
	{
		// Runs whether the replay ended or the back key cut it short.
		DataManager.drama = null;
		DramaWindow.Hide();
	}

	void ST_Drama()
	{
		_seqsubDramaReplay.UpdateOutside ();
		if (_seqsubDramaReplay.IsEnd ()) {
			_stateMachine.SetNextStateImmediate( State.Detail );
			return;
		}
	}
	
	//---------------------------- callback ---------------------------
	
	private void PlayDrama(int qid)
	{
		// The quest ID is stored before the flag, so HttpGetDramaData reads the ID chosen with
		// this request.
		this._selectedQuestID = qid;

		this._onClickDrama = true;
	}
	
	void RecvMsgExitRevenantInfo()
	{
		_onClickExit = true;
	}

	void OnClickReve(heroCharaParameter param, bool hasOwned)
	{
		// ST_SelectEra picks this up on its next update and opens detail for this hero.
		this._onClickReve = true;
		this._selectedRevenantID = param.cid;
		this._hasOwned = hasOwned;
	}
	
	void OnClickSort()
	{
		_onClickSort = true;
	}
	
	void CloseCardSortPanelCB(bool change)
	{
		// Acts only while the sort panel is open. With change true, it refills the list from the
		// cache for the current area and updates the level widget.
		if( _panelSort.gameObject.activeSelf ){
			_panelSort.gameObject.SetActive(false);
			if( change ){
				if (this._charList != null)
				{
					List<OptionRevenantCharList.HeroInfo> heroInfoList = this._revenantInfoCache.GetHeroInfoArr(this._curAreaID);
					this._charList.Refresh(heroInfoList);

					// 上部表示も更新する
					if (this._revenantAllLevel != null)
					{
						this._revenantAllLevel.Refresh(_revenantInfoCache._heroTotal, _revenantInfoCache._inDispMax);
					}
				}
			}
		}
	}

	public void OnClickSwitch()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		// Toggling is ignored while user progress is being fetched, but the sound still plays.
		if ( _stateMachine.CurrentState == State.HttpUserProgress )
		{
			return;
		}
		if ( _viewMode == ViewMode.Fragment )
		{
			_viewMode = ViewMode.HeroQuest;
			_SwitchLabel.text = kSwitchLabelHeroQuest;
		}
		else
		{
			_viewMode = ViewMode.Fragment;
			_SwitchLabel.text = kSwitchLabelFragment;
		}
		// Only the list's view changes; the cache and the state are left as they are.
		_charList.SetViewMode (_viewMode);
	}
}
