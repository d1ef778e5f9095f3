/*
 * Runs the partner-selection panel on the search map. Init hands the click and hold handlers to
 * both partner scroll views and to the main-quest and limited-event entries, and each user action
 * is then forwarded to the matching InitDesc callback. Refresh stores the lists and picks one of
 * two layouts from whether a main-quest entry was given. That stored _diMainInfo then steers
 * ForceSelect's highlighting, Bringin's opening clip and the loop clip. Init must run before any
 * click arrives and Refresh before ForceSelect, since the handlers read _initdesc and the scroll
 * views search the list that Refresh handed them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SearchSelectPartnerController : BaseObject
{
	private const string kAnimMainIn = "map_search_selectMain_in";
	private const string kAnimNormalIn = "map_search_selectPartner_in";
	private const string kAnimLoop = "map_search_selectMain_loop";
	private const string kAnimOut = "map_search_selectPartner_out";
	private const string kAnimLimitedIn = "map_search_selectEvent_in";
	private const string kAnimFortuneIn = "map_search_selectFortune_in";

	/// <summary>
	/// Callbacks supplied by the owner, read by the private handlers below when a row, button or
	/// entry is used.
	/// </summary>
	public class InitDesc
	{
		public System.Action _onClickDecideCallback;
		public System.Action<DispSearchSelectPartner> _onClickCallback;
		public System.Action<DispSearchSelectPartner> _onHoldCallback;
		public System.Action _onClickMainCallback;
		public System.Action _onClickKizunaLimitedCallback;
		public System.Action _onClickFortuneTellingClbk;
	}

	[SerializeField]
	private SearchSelectPartnerScrollView _partnerScrollView;
	[SerializeField]
	private SearchSelectPartnerScrollView _partnerScrollViewMain;

	[SerializeField]
	private GameObject _scrollBarPartnerList;
	[SerializeField]
	private GameObject _scrollBarPartnerListMain;	// メインクエストがあるときだけ表示

	[SerializeField]
	private GameObject _goNullBack;

	[SerializeField]
	private SearchSelectPartnerElemMain _mainQuestElem;

	[SerializeField]
	private Animation _animFade;
	[SerializeField]
	private UITweenerGroup _twFade;

	[SerializeField]
	private SearchSelectPartnerElemLimited _limitedQuestElem;

	[SerializeField]
	private UIWidget _widgetBtnFortune;
	[SerializeField]
	private BoxCollider _colBtnFortuneTelling;
	
	[SerializeField]
	private GameObject _goLackofTicket;
	
	[SerializeField]
	private TextureController[] _texCtrFortuneTellingArr;
	
	/// <summary>
	/// Partner last chosen through ForceSelect or the limited-event button; GetSelectedPartnerInfo
	/// returns it.
	/// </summary>
	private DispSearchSelectPartner _selectedDiPartnerInfo;
	private List<DispSearchSelectPartner> _diInfoList = new List<DispSearchSelectPartner>();
	private DispSearchSelectPartner _diMainInfo;
	private DispSearchSelectPartner _diKizunaLimitedInfo;

	/// <summary>
	/// Clip whose progress IsDoneSlideAnim waits on; null when no slide clip was started.
	/// </summary>
	private string _curAnimName;

	private InitDesc _initdesc;

	public GameObject GetNullBack()
	{
		return _goNullBack;
	}

	public void SetActiveBtnBack(bool b)
	{
		WidgetUtil.SafeSetActive(_goNullBack, b);
	}

	public DispSearchSelectPartner GetSelectedPartnerInfo()
	{
		return _selectedDiPartnerInfo;
	}

	/// <summary>
	/// Starts the slide-in. The layer-0 clip depends on the layout, while the limited-event and
	/// fortune clips run on layers 2 and 3. Animation.Play by default stops only clips on the same
	/// layer, so giving each clip its own layer lets all three play at once. Only the layer-0 clip
	/// is recorded for IsDoneSlideAnim.
	/// </summary>
	public void Bringin()
	{
		_curAnimName = null;
		if (_animFade != null) {
			if (DoExistMain()) {
				_animFade[kAnimMainIn].layer = 0;
				_animFade.Play(kAnimMainIn);
				_curAnimName = kAnimMainIn;
			} else {
				_animFade[kAnimNormalIn].layer = 0;
				_animFade.Play(kAnimNormalIn);
				_curAnimName = kAnimNormalIn;
			}
			_animFade[kAnimLimitedIn].layer = 2;
			_animFade.Play(kAnimLimitedIn);
			
			_animFade[kAnimFortuneIn].layer = 3;
			_animFade.Play(kAnimFortuneIn);
		}
		if (_twFade != null) {
			_twFade.PlayForward();
		}
	}

	public void Dismiss()
	{
		_curAnimName = null;
		if (_animFade != null) {
			// StopAll also halts the loop and the layer 2 and 3 clips before the slide-out plays.
			_animFade.Play(kAnimOut, PlayMode.StopAll);
			_curAnimName = kAnimOut;
		}
		if (_twFade != null) {
			_twFade.PlayReverse();
		}
	}

	/// <summary>
	/// Layer 1 keeps the loop from stopping the layer-0 slide-in clip; nothing plays when there is
	/// no main-quest entry.
	/// </summary>
	public void PlayMainQuestAnimLoop()
	{
		if (_animFade != null && DoExistMain()) {
			_animFade[kAnimLoop].layer = 1;
			_animFade.Play(kAnimLoop);
		}
	}

	private void StopMainQuestAnimLoop()
	{
		if (_animFade != null) {
			// Rewinding and sampling before Stop leaves the objects posed at the loop's first
			// frame instead of wherever it was halted.
			_animFade[kAnimLoop].normalizedTime = 0;
			_animFade.Sample();
			_animFade.Stop();
		}
	}

	/// <summary>
	/// Returns false only while the tracked clip is still playing with normalizedTime below 1; a
	/// missing Animation, no tracked clip, or a clip that ended or was replaced all count as done.
	/// </summary>
	public bool IsDoneSlideAnim()
	{
		if (_animFade == null) {
			return true;
		}
		if (_curAnimName == null) {
			return true;
		}
		if (!_animFade.isPlaying) {
			return true;
		}
		if (!_animFade.IsPlaying(_curAnimName)) {
			return true;
		}
		var anim = _animFade[_curAnimName];
		if (1.0 <= anim.normalizedTime) {
			return true;
		}
		return false;
	}

	public void Init(InitDesc desc)
	{
		_initdesc = desc;

		// One descriptor serves both views, so clicks and holds from either list reach the same
		// handlers.
		var descPartnerList = new SearchSelectPartnerScrollView.InitDesc();
		descPartnerList._onClickCallback = OnClickElem;
		descPartnerList._onHoldCallback = OnHoldElem;
		_partnerScrollView.Init(descPartnerList);
		_partnerScrollViewMain.Init(descPartnerList);

		if (_mainQuestElem != null) {
			// The index 0 passed here comes back to OnClickElemMain, which ignores it.
			_mainQuestElem.Init(0, OnClickElemMain);
		}

		if (_limitedQuestElem != null) {
			_limitedQuestElem.Init(OnClickKizunaLimited);
		}
		
		//初期設定
		if (_texCtrFortuneTellingArr != null) {
			// The texture is requested from the bundle first, then each controller waits for it
			// and applies it.
			TextureManager.LoadTexture("Bundle/Search", "map_btn_fortune_00");
			foreach (var it in _texCtrFortuneTellingArr) {
				if (it != null) {
					it.LoadWaitAndSet("map_btn_fortune_00");
				}
			}
		}
	}

	//diMainInfo==nullならメインクエストはなし。
	public void Refresh(List<DispSearchSelectPartner> diInfoList,
	                    DispSearchSelectPartner diInfoMain,
	                    DispSearchSelectPartner diInfoKizunaLimited,
	                    DispSearchLimitedIcon diInfoLimitedIcon,
						bool openFortuneTelling,
						bool playableFortuneTelling)
	{
		_diInfoList = diInfoList;
		_diMainInfo = diInfoMain;
		_diKizunaLimitedInfo = diInfoKizunaLimited;
		// With a main-quest entry, the main element and _partnerScrollViewMain are shown and
		// _partnerScrollView is hidden; without one it is the reverse, and each scroll bar follows
		// its view.
		bool existMain = DoExistMain();
		_scrollBarPartnerList.SetActive(!existMain);
		_scrollBarPartnerListMain.SetActive(existMain);
		if (existMain) {
			WidgetUtil.SafeSetActive(_mainQuestElem, true);
			if (_mainQuestElem != null) {
				_mainQuestElem.Refresh(_diMainInfo);
			}

			WidgetUtil.SafeSetActive(_partnerScrollView, false);
			WidgetUtil.SafeSetActive(_partnerScrollViewMain, true);
			if (_partnerScrollViewMain != null) {
				_partnerScrollViewMain.Refresh(_diInfoList);
			}
		} else {
			_diMainInfo = null;
			WidgetUtil.SafeSetActive(_mainQuestElem, false);

			WidgetUtil.SafeSetActive(_partnerScrollView, true);
			WidgetUtil.SafeSetActive(_partnerScrollViewMain, false);
			if (_partnerScrollView != null) {
				_partnerScrollView.Refresh(_diInfoList);
			}
		}

		// The limited-event entry is shown and refreshed only while _isHolding is true;
		// diInfoLimitedIcon is read without a null check, so it must always be supplied.
		WidgetUtil.SafeSetActive(_limitedQuestElem, diInfoLimitedIcon._isHolding);
		if (_limitedQuestElem != null && diInfoLimitedIcon._isHolding) {
			_limitedQuestElem.Refresh(diInfoLimitedIcon);
		}

		RefreshFortuneBtn(openFortuneTelling, playableFortuneTelling);
	}

	/// <summary>
	/// When open and playable, the button is white and clickable. When open but not playable, it is
	/// gray, its collider is off and the lack-of-ticket marker shows. When not open, it is gray and
	/// the marker is hidden.
	/// </summary>
	public void RefreshFortuneBtn(bool openFortuneTelling, bool playableFortuneTelling)
	{
		if (openFortuneTelling) {
			_widgetBtnFortune.color = playableFortuneTelling ? Color.white : Color.gray;
			_colBtnFortuneTelling.enabled = playableFortuneTelling;
			WidgetUtil.SafeSetActive(_goLackofTicket, !playableFortuneTelling);
		} else {
			_widgetBtnFortune.color = Color.gray;
			WidgetUtil.SafeSetActive(_goLackofTicket, false);
		}
	}

	/// <summary>
	/// Selects diInfo from code: stores it, refreshes the shared detail panel, then moves the
	/// highlight in whichever layout is active. diInfo must not be null because its _type is read.
	/// </summary>
	public void ForceSelect(DispSearchSelectPartner diInfo)
	{
		_selectedDiPartnerInfo = diInfo;
		
		var partnerDetail = SearchCommonInterface._partnerDetail;
		if (partnerDetail != null) {
			partnerDetail.Refresh(diInfo);
		}
		
		if (DoExistMain()) {
			SelectElemWhenMain(diInfo);
		} else {
			SelectElemWhenNoMain(diInfo);
		}
	}

	private bool DoExistMain()
	{
		return (_diMainInfo != null);
	}

	private void OnClickElemMain(int dummy)
	{
		if (_initdesc._onClickMainCallback != null) {
			_initdesc._onClickMainCallback();
		}
	}

	private void OnClickElem(DispSearchSelectPartner diInfo)
	{
		if (_initdesc._onClickCallback != null) {
			_initdesc._onClickCallback(diInfo);
		}
	}
	
	private void OnHoldElem(DispSearchSelectPartner diInfo)
	{
		// Holds are forwarded only for Chara entries, so a long press on Unknown rows or null
		// entries does nothing.
		if (diInfo != null && diInfo._type == DispSearchSelectPartner.Type.Chara) {
			_initdesc._onHoldCallback(diInfo);
		}
	}

	/// <summary>
	/// Main highlights the main-quest entry and clears the list; KizunaLimited clears both, since
	/// its button is a separate element; every other type highlights the matching row in the
	/// main-layout list.
	/// </summary>
	private void SelectElemWhenMain(DispSearchSelectPartner diPartner)
	{
		switch (diPartner._type)
		{
			case DispSearchSelectPartner.Type.Main:
				_mainQuestElem.EnableSelection(true);
				_partnerScrollViewMain.UnSelect();
				break;
			case DispSearchSelectPartner.Type.KizunaLimited:
				_mainQuestElem.EnableSelection(false);
				_partnerScrollViewMain.UnSelect();
				break;
			default:
				_mainQuestElem.EnableSelection(false);
				_partnerScrollViewMain.Select(diPartner);
				break;
		}
	}
	/// <summary>
	/// Only Chara and Unknown rows can be highlighted here; other types leave the current highlight
	/// as it is.
	/// </summary>
	private void SelectElemWhenNoMain(DispSearchSelectPartner diPartner)
	{
		switch (diPartner._type)
		{
		case DispSearchSelectPartner.Type.Chara:
		case DispSearchSelectPartner.Type.Unknown:
			_partnerScrollView.Select(diPartner);
			break;
		}
	}

	private void OnClickDecide()
	{
		Sound.SE.PlaySE("SE_FIX");
		if (_initdesc._onClickDecideCallback != null) {
			_initdesc._onClickDecideCallback();
		}
	}

	private void OnClickKizunaLimited()
	{
		// Mirrors ForceSelect for the limited entry, but clears the highlights in both scroll
		// views and the main entry, whichever layout is active, before notifying the owner.
		_selectedDiPartnerInfo = _diKizunaLimitedInfo;
		var partnerDetail = SearchCommonInterface._partnerDetail;
		if (partnerDetail != null) {
			partnerDetail.Refresh(_diKizunaLimitedInfo);
		}
		_mainQuestElem.EnableSelection(false);
		_partnerScrollViewMain.UnSelect();
		_partnerScrollView.UnSelect();

		if (_initdesc._onClickKizunaLimitedCallback != null) {
			_initdesc._onClickKizunaLimitedCallback();
		}
	}
	
	private void OnClickFortuneTelling()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if (_initdesc._onClickFortuneTellingClbk != null) {
			_initdesc._onClickFortuneTellingClbk();
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the Inspector; it fills the
	/// serialized references by child path and registers the fortune-telling click handler.
	/// </summary>
	private void Reset()
	{
		_partnerScrollView = WidgetUtil.FindChildByPath<SearchSelectPartnerScrollView>(cachedTransform, "anchor_SelectPartnerList/null_list/PanelSelectPartnerList");
		_partnerScrollViewMain = WidgetUtil.FindChildByPath<SearchSelectPartnerScrollView>(cachedTransform, "anchor_SelectPartnerList/null_list/PanelSelectPartnerList_MainStory");
		_mainQuestElem = WidgetUtil.GetComponentInChildrenWarn<SearchSelectPartnerElemMain>(this);
		_goNullBack = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_back");

		_animFade = WidgetUtil.FindChildByPath<Animation>(cachedTransform, "PanelPartnerBG/Panel_bg/null_scrollBG");
		_twFade = WidgetUtil.GetComponentWarn<UITweenerGroup>(this);

		_limitedQuestElem = WidgetUtil.FindChildByPath<SearchSelectPartnerElemLimited>(cachedTransform, "PanelPartnerBG/Panel_bg/null_scrollBG/null_Event");
		
		var tsfmFortune = cachedTransform.FindChild("PanelPartnerBG/Panel_bg/null_scrollBG/null_FortuneTelling"); 
		_widgetBtnFortune = WidgetUtil.FindChildByPath<UIWidget>(tsfmFortune, "null_fortune/Texture_Fortune");
		_colBtnFortuneTelling = tsfmFortune.GetComponentInChildren<BoxCollider>();
		RegisterEventTrigger.ClearAndSetClick(_colBtnFortuneTelling.gameObject, new EventDelegate(OnClickFortuneTelling));
		_goLackofTicket = WidgetUtil.FindChildGameObject(tsfmFortune.gameObject, "null_lackofTicket");
		
		// Two controllers, the button texture and its shadow, both receive the same texture in
		// Init.
		_texCtrFortuneTellingArr = new TextureController[2];
		_texCtrFortuneTellingArr[0] = WidgetUtil.FindChildByPath<TextureController>(tsfmFortune, "null_fortune/Texture_Fortune");
		_texCtrFortuneTellingArr[1] = WidgetUtil.FindChildByPath<TextureController>(tsfmFortune, "null_fortune/Texture_shadow");
	}
}
