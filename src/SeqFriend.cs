/*
 * Runs the friend menu screen with three tabs (manage, notice, search) as a state machine, where
 * each state brings in its panel on entry and dismisses it on exit. Button handlers only play a
 * sound and set a flag. The per-frame state handler acts on a flag only once the current panel
 * reports ready, and ResetFlg clears all flags on every state entry. Sort order and info mode are
 * static, so they persist across visits to the screen. The Android back key is offered to the
 * active panel before it closes the screen to the map.
 */
using UnityEngine;

public class SeqFriend : BaseObject
{
	public enum PageType
	{
		Manage,
		Notice,
		Search,
	}

	public enum InfoType
	{
		Ability,
		Status,

		Max
	}
	
	private enum State
	{
		Manage,
		Notice,
		Search,
		End,
	}
	
	public enum SortType
	{
		Time	= 0,

		Level	,
		Job		,
		Hp		,
		Attack	,

		Max
	}

	private const string kHeaderFriend = "FRIEND";
	
	[SerializeField]
	private Option.PanelFriendManage _panelManage;
	[SerializeField]
	private Option.PanelFriendNotice _panelNotice;
	[SerializeField]
	private Option.PanelFriendSearch _panelSearch;
	[SerializeField]
	private NGUIButtonColorRecursive[] _tabButtonArr;
	[SerializeField]
	private BoxCollider[] _btnColArr;
	[SerializeField]
	private UISprite[] _tabBGArr;
	[SerializeField]
	private UILabel _labelSort;

	private PageType _currentPage;

	private bool _onClickExit;
	private bool _onClickManage;
	private bool _onClickNotice;
	private bool _onClickSearch;

	private static InfoType s_infoType = InfoType.Status;
	private static SortType	s_sortTypeManage;
	private static SortType	s_sortTypeNotice;
	/// <summary>
	/// Indexed by (int)SortType, so these labels must follow the enum order with exactly Max
	/// entries.
	/// </summary>
	private static readonly string[] s_sortTxtArr = new string[] {
		"最終プレイ順",
		"レベル順",
		"兵種順",
		"ＨＰ順",
		"ATK順",
	};

	private StateMachine<State> _stateMachine;
	
	private void	SetSortName(SortType e)
	{
		if (_labelSort != null) {
			_labelSort.text = s_sortTxtArr[(int)e];
		}
	}

	private void Awake()
	{
		foreach( NGUIButtonColorRecursive buttonColor in _tabButtonArr )
			buttonColor.UseCollisionControl(false);
		
		// End has only an enter handler, which switches the sequence to Map.
		_stateMachine = new StateMachine<State>(State.Manage, this.ToString());
		_stateMachine.Add(State.Manage , ST_Manage_Enter, ST_Manage, ST_Manage_Exit);
		_stateMachine.Add(State.Notice , ST_Notice_Enter, ST_Notice, ST_Notice_Exit);
		_stateMachine.Add(State.Search , ST_Search_Enter, ST_Search, ST_Search_Exit);
		_stateMachine.Add(State.End    , ST_End_Enter);
	}
	
	private void Start()
	{
		// All panels start dismissed; the Manage state's enter handler then brings its panel in.
		_panelManage.Dismiss();
		_panelNotice.Dismiss();
		_panelSearch.Dismiss();

		_panelManage.SwitchInfo(s_infoType);
		_panelNotice.SwitchInfo(s_infoType);
		// Changes made in the notice panel's list refresh the manage panel's friend list.
		_panelNotice.setFriendListUpdateCallback(() =>
		{
			_panelManage.UpdateFriendList();
		});

		Sound.BGM.Play("BGM_MENU");
	}
	
	private void Update()
	{
		_stateMachine.Update();
	}

	private void ResetFlg()
	{
		_onClickExit = false;
		_onClickManage = false;
		_onClickNotice = false;
		_onClickSearch = false;
	}
	
	private void ST_Manage_Enter ()
	{
		ResetFlg();
		
		_panelManage.BringIn(s_sortTypeManage);
		SetSortName(s_sortTypeManage);
		
		SelectTab(PageType.Manage);
	}

	private void ST_Manage_Exit()
	{
		_panelManage.Dismiss();
	}
	
	private void ST_Manage()
	{
		if(CheckAndroidBackKey())	return;
		
		// フレンド解除時に外部から画面を遷移させる可能性がある。
		// 突然画面が変わるのを防ぐため、機能しているパネルが準備完了するまで
		// 画面遷移しないようにする
		if (_onClickExit && _panelManage.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.End);
		} else if (_onClickNotice && _panelManage.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.Notice);
		} else if (_onClickSearch && _panelManage.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.Search);
		} else {
			// With no actionable flag, the panel gets its per-frame update; a flag set while the
			// panel is not ready stays set until it becomes ready.
			_panelManage.UpdateOutside();
		}
	}
	
	private void ST_Notice_Enter ()
	{
		ResetFlg();
		
		_panelNotice.BringIn(s_sortTypeNotice);
		SetSortName(s_sortTypeNotice);
		
		SelectTab(PageType.Notice);
	}
	
	private void ST_Notice_Exit()
	{
		_panelNotice.Dismiss();
	}
	
	private void ST_Notice()
	{
		if(CheckAndroidBackKey())	return;
		
		if (_onClickExit && _panelNotice.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.End);
		} else if (_onClickManage && _panelNotice.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.Manage);
		} else if (_onClickSearch && _panelNotice.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.Search);
		} else {
			_panelNotice.UpdateOutside();
		}
	}
	
	private void ST_Search_Enter ()
	{
		ResetFlg();

		SelectTab(PageType.Search);
		
		_panelSearch.BringIn();
	}

	private void ST_Search_Exit()
	{
		_panelSearch.Dismiss();
	}
	
	private void ST_Search()
	{
		if(CheckAndroidBackKey())	return;
		
		if (_onClickExit && _panelSearch.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.End);
		} else if (_onClickManage && _panelSearch.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.Manage);
		} else if (_onClickNotice && _panelSearch.IsReady()) {
			_stateMachine.SetNextStateImmediate(State.Notice);
		} else {
			_panelSearch.UpdateOutside();
		}
	}
	
	private void ST_End_Enter ()
	{
		ResetFlg();
		
		SequenceManager.ChangeSequence("Map");
	}
	
	public void OnClickFriendManage ()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickManage = true;
	}
	
	public void OnClickFriendNotice ()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickNotice = true;
	}
	
	public void OnClickFriendSearch ()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickSearch = true;
	}
	
	public void OnClickSort ()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		if (_currentPage == PageType.Manage) {
			// Sort types cycle and wrap at Max: Attack (4) + 1 = 5, and 5 % 5 = 0, which is Time.
			// The search page has no sort, so nothing happens there.
			int num = ((int)s_sortTypeManage + 1) % (int)SortType.Max;
			s_sortTypeManage = (SortType)num;
			_panelManage.SortList(s_sortTypeManage);
			SetSortName(s_sortTypeManage);
		} else if (_currentPage == PageType.Notice) {
			int num = ((int)s_sortTypeNotice + 1) % (int)SortType.Max;
			s_sortTypeNotice = (SortType)num;
			_panelNotice.SortList(s_sortTypeNotice);
			SetSortName(s_sortTypeNotice);
		}
	}
	
	public void OnClickSwitchInfo()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		int tab = (int)s_infoType;
		// With two modes this toggles between Ability and Status, and both list panels are
		// switched so they stay in step.
		tab = (tab + 1) % (int)InfoType.Max;
		s_infoType = (InfoType)tab;
		
		_panelManage.SwitchInfo(s_infoType);
		_panelNotice.SwitchInfo(s_infoType);
		_panelNotice.setFriendListUpdateCallback(() =>
		{
	   		_panelManage.UpdateFriendList();
			});
	}
	
	/// <summary>
	/// A null opt becomes a generic word; unlisted codes produce a message that includes the
	/// numeric result code.
	/// </summary>
	public static string GetFriendErrMsg (DP_RESULT res, string opt)
	{
		if (opt == null) {
			opt = "操作";
		}

		string message = string.Empty;
		switch (res) {
		case DP_RESULT.ERR_FRIEND_OVER_REQUEST_CNT:
			message = "フレンド人数が上限に達しているため、\nこれ以上フレンド登録することができません。";
			break;
		case DP_RESULT.ERR_FRIEND_OFFER_TO_FRIEND:
			message = "すでにフレンドになっています。";
			break;
		case DP_RESULT.ERR_FRIEND_NON_EXIST_REQUEST_UID:
		case DP_RESULT.ERR_FRIEND_NOT_FOUND_OPEN_ID:
			message = "該当するプレイヤーが見つかりませんでした。";
			break;
		case DP_RESULT.ERR_FRIEND_TARGET_OVER_REQUEST_CNT:
			message = "相手のフレンド通知数が上限に達しているため、\nフレンド申請をおこなえません。";
			break;
		case DP_RESULT.ERR_FRIEND_TARGET_OVER_FRIEND_CNT:
			message = "相手のフレンド人数が上限に達しているため、\nフレンド登録することができません。";
			break;
		default:
			message = "フレンドの" + opt + "に失敗しました。\n(Err:" + (int)res + ")";
			break;
		}
		return message;
	}
	
	/// <summary>
	/// (int)PageType indexes _tabBGArr and _btnColArr, so those arrays must follow Manage, Notice,
	/// Search order and be at least as long as _tabButtonArr. The active tab's collider is disabled
	/// so that tab cannot be selected again.
	/// </summary>
	private void SelectTab (PageType type)
	{
		int tabNum = _tabButtonArr.Length;
		for (int i=0; i<tabNum; ++i) {
			if (i == (int)type) {
				WidgetUtil.SafeSetSpriteName(_tabBGArr[i], "sho_btn_active");
				_btnColArr[i].enabled = false;
			} else {
				WidgetUtil.SafeSetSpriteName(_tabBGArr[i], "sho_btn_gray");
				_btnColArr[i].enabled = true;
			}
		}
		_currentPage = type;
	}
	
	public void OnClickBack ()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		_onClickExit = true;
	}
	
	/// <summary>
	/// Returns true whenever the back key was pressed, so the state handler skips that frame. The
	/// active panel handles the key first; otherwise an open info window closes, and only then does
	/// the screen exit.
	/// </summary>
	private bool CheckAndroidBackKey(){
		
		if( ! SequenceManager.IsAndroidBack( false ) )
			return false;
		
		if( !CheckPanelManageAndroidBackKey() &&
		   	!CheckPanelNoticeAndroidBackKey()   ) {
			
			if(InfoWindow.IsShow()) {
				InfoWindow.Hide();
			} else {
				OnClickBack();
			}
		}
		return true;
	}
	
	/// <summary>
	/// Only the current state's panel is consulted; false means that panel did not handle the key.
	/// </summary>
	private bool CheckPanelManageAndroidBackKey()
	{
		if( _stateMachine.CurrentState != State.Manage )
			return false;
		
		return _panelManage.CheckAndroidBackKey();
	}
	
	private bool CheckPanelNoticeAndroidBackKey()
	{
		if( _stateMachine.CurrentState != State.Notice )
			return false;
		
		return _panelNotice.CheckAndroidBackKey();
	}
}
