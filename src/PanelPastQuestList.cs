/*
 * Quest list panel for one past-map place. Create reuses a child named Panel_Map_Quest or
 * instantiates the prefab. Awake routes the scroll view's element and detail clicks into this
 * panel, which forwards them, along with the exit click, to delegates given through Init. Until
 * Init is called those delegates are null and clicks are ignored. Refresh fills the list and the
 * place name, and the tween group drives the slide in and out.
 */
using System;
using UnityEngine;

public class PanelPastQuestList : BaseObject {
	private const string kResPath = "2D_WC/Prefab/Map/Past/Panel_Map_Quest";

	public struct InitDesc {
		public Action<DispQuestInfo> _onClickElem; // [ device ]
		public Action _onClickExit; // [ exit ]
		public Action<DispQuestInfo> _onClickDetail; // [ detail button ]
	}
	private InitDesc _initdesc;

	[SerializeField] private PastMapQuestScrollView _scrollView;
	[SerializeField] private UITweenerGroup _twGroup;
	[SerializeField] private UILabel _labelPlaceName;
	[SerializeField] private UIWidget _labelNoQuest;
	/// <summary>
	/// Buttons switched together with the list by EnableBtnAll; Reset fills it with the exit
	/// button.
	/// </summary>
	[SerializeField] private UIButtonColor[] _btnColArr;

	private const string kExitObjName = "SpriteExit";

	public static PanelPastQuestList Create(GameObject goParent) {
		PanelPastQuestList panelPastQuestList = WidgetUtil.FindChildByPath<PanelPastQuestList>(goParent.transform, "Panel_Map_Quest");
		if(panelPastQuestList == null) {
			UnityEngine.Object resource = LoadUtil.ResourcesLoad(kResPath);
			GameObject goIns = NGUITools.AddChild(goParent, resource as GameObject);
			goIns.name = "Panel_Map_Quest";
			panelPastQuestList = goIns.GetComponent<PanelPastQuestList>();
		}
		return panelPastQuestList;
	}

	public void EnableBtnAll(bool b) {
		if(_scrollView != null) {
			_scrollView.EnableButtonAll(b);
		}
		if(_btnColArr != null) {
			foreach(UIButtonColor elem in _btnColArr) {
				if(elem != null) {
					elem.isEnabled = b;
				}
			}
		}

	}

	public void ResetTween() {
		if(_twGroup != null) {
			_twGroup.ResetTween();
		}
	}

	public void BringIn() {
		if(_twGroup != null) {
			_twGroup.PlayForward();
		}
	}

	public void Dismiss() {
		if(_twGroup != null) {
			_twGroup.PlayReverse();
		}
	}

	/// <summary>
	/// With no tween group both checks report done at once, so wait loops end; both read the same
	/// IsDone whichever direction last played.
	/// </summary>
	public bool IsEndBringIn() {
		return _twGroup != null ? _twGroup.IsDone() : true;
	}

	public bool IsEndDismiss() {
		return _twGroup != null ? _twGroup.IsDone() : true;
	}

	public void Init(InitDesc desc) {
		_initdesc = desc;
	}

	/// <summary>
	/// placeInfo must not be null, and the no-quest label shows for a null or empty list. In the
	/// tutorial, scrolling is turned off after the list is filled.
	/// </summary>
	public void Refresh(System.Collections.Generic.List<DispQuestInfo> diInfoList, daPlaceInfo placeInfo) {
		_scrollView.Refresh(diInfoList);
		if(SequenceManager.IsTutorial()) {
			_scrollView.DisableScroll();
		}
		WidgetUtil.SafeSetLabel(_labelPlaceName, placeInfo.name);
		WidgetUtil.SafeSetAlphaWidget(_labelNoQuest, diInfoList == null || diInfoList.Count == 0);
	}

	public PastMapQuestScrollView GetScrollView() {
		return _scrollView;
	}

	public UITweenerGroup GetTweenGroup() {
		return _twGroup;
	}

	void Awake() {
		PastMapQuestScrollView.InitDesc initDesc = new PastMapQuestScrollView.InitDesc();
		initDesc._onClickElem = OnClickElem;
		initDesc._onClickDetail = OnClickDetail;
		_scrollView.Init(initDesc);
	}

	private void OnClickElem(DispQuestInfo diInfo) {
		if(_initdesc._onClickElem != null) {
			_initdesc._onClickElem(diInfo);
		}
	}

	/// <summary>
	/// The cancel sound and tutorial notice happen only when an exit handler is set, and the
	/// tutorial is told after the handler runs.
	/// </summary>
	private void OnClickExit() {
		if(_initdesc._onClickExit != null) {
			Sound.SE.PlaySE("SE_CANCEL");
			_initdesc._onClickExit();
			if(SequenceManager.IsTutorial()) {
				TutorialManager.MapTapGUI();
			}
		}
	}

	private void OnClickDetail(DispQuestInfo diInfo) {
		if(_initdesc._onClickDetail != null) {
			_initdesc._onClickDetail(diInfo);
		}
	}

	public MapQuestListElem GetQuestListItem(int index) {
		if(_scrollView != null) {
			return _scrollView.GetElem(index);
		}
		return null;
	}

	public GameObject GetExitObject() {
		GameObject goResult = WidgetUtil.FindChildGameObject(this.gameObject, kExitObjName);
		return goResult;
	}

	/// <summary>
	/// Editor reset: finds the parts by fixed child paths and binds the exit sprite's click to
	/// OnClickExit through RegisterEventTrigger.
	/// </summary>
	private void Reset() {
		_scrollView = WidgetUtil.GetComponentInChildrenWarn<PastMapQuestScrollView>(this);
		_twGroup = WidgetUtil.GetComponentWarn<UITweenerGroup>(this);
		_labelPlaceName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "anchor_scrollview/questpanel/PanelBg/questspot/Label_questspot");
		_labelNoQuest = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "anchor_scrollview/questpanel/PanelBg/LabelNoQuest");
		_btnColArr = new UIButtonColor[1];
		_btnColArr[0] = WidgetUtil.FindChildByPath<NGUIButtonColorRecursive>(this.cachedTransform, "anchor_bg/Panel_exit/SpriteExit");

		UIEventTrigger eventTrig = WidgetUtil.FindChildByPath<UIEventTrigger>(this.cachedTransform, "anchor_bg/Panel_exit/SpriteExit");
		RegisterEventTrigger.ClearAndSetClick(eventTrig.gameObject, new EventDelegate(OnClickExit));
	}
}
