/*
 * Shows a scrollable list of chain stories taken from a cache, with side arrows and a panel for
 * when the list is empty. SetCache must run before Init, Visible or Enter, because each of them
 * reads _diInfoList. Enter shows the children, runs Init once, then links the scroll counter to
 * the controller's center callback. Exit hides the children and removes that link. UpdateOutside
 * passes the owner's per-frame update on to the scroll controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeqSubTDChainStory : BaseObject
{
	public int _selectedStoryID
	{
		get
		{
			// Uses index 0 when no controller is assigned. The index matches a list position
			// because Init fills the scroll view from this same list.
			int selectedIdx = _autoScrollCtr != null ? _autoScrollCtr.GetSelectedIdx() : 0;
			DispTDChainStoryInfo diInfo = _diInfoList[selectedIdx];
			return diInfo._storyID;
		}
	}

	[SerializeField]
	TDChainStoryScrollView			_chainstoryScrollView;
	[SerializeField]
	ScrollViewWithAutoScroll		_autoScrollCtr;
	[SerializeField]
	UIPanel							_panelArrow;
	[SerializeField]
	BoxCollider[]					_colArrowArr;
	[SerializeField]
	GameObject[]				 	_goChildren;
	[SerializeField]
	UIPanel							_panelNoQuest;
	List<DispTDChainStoryInfo>		_diInfoList;
	bool							_inited = false;

	public bool IsClickedChainElem()
	{
		return _autoScrollCtr != null ? _autoScrollCtr.IsSelected() : false;
	}

	public void SetCache(DispTDChainStoryCache cache)
	{
		// Init reads this list only on its first run. A cache set after that changes the data, but
		// the scroll view keeps what it already shows.
		_diInfoList = cache.GetSortedList();
	}

	public void Init()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;

		int defaultChainStoryID = DataManager.localMap._selectedChainStoryID;
		// If the stored story ID sits at position 3, index 3 is selected. An ID that is not in the
		// list gives -1, which is reset to 0, so the first story is selected.
		int selectedIdx = _diInfoList.FindIndex((p) => { return p._storyID == defaultChainStoryID; });
		if (selectedIdx == -1)
		{
			selectedIdx = 0;
		}
		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.ForceSelect(selectedIdx);
		}
		_chainstoryScrollView.Refresh(_diInfoList, selectedIdx);
		// The arrows are shown only when there is something to scroll to, which means two or more
		// entries.
		bool isCenterFound = _diInfoList.Count >= 2;
		VisibleAndEnableArrow(isCenterFound);
	}

	public void Visible(bool b)
	{
		if (_goChildren != null)
		{
			for (int i = 0; i < _goChildren.Length; ++i)
			{
				GameObject go = _goChildren[i];
				if (go != null)
				{
					go.SetActive(b);
				}
			}
		}

		// The no-quest panel follows b only when the list is empty. Otherwise it stays hidden,
		// even when the children are shown.
		if (_diInfoList.Count <= 0)
		{	
			_panelNoQuest.enabled = b;
		}
		else
		{
			_panelNoQuest.enabled = false;
		}
	}

	public void Enter()
	{
		Visible(true);

		Init();

		if (_diInfoList.Count <= 0)
		{
			TimeDriveCommonInterface.SetActiveScrollCounter(false);
		}
		else
		{
			TimeDriveCommonInterface.ActivateAndInitScrollCounter(_autoScrollCtr.GetSelectedIdx(), _diInfoList.Count);
		}

		// Removing the handler before adding it keeps a single subscription when Enter runs more
		// than once. Removing a handler that was never added has no effect on a C# delegate.
		_autoScrollCtr._eventCenterCallback -= TimeDriveCommonInterface.SetScrollCounterIdx;
		_autoScrollCtr._eventCenterCallback += TimeDriveCommonInterface.SetScrollCounterIdx;
	}

	public void Exit()
	{
		Visible(false);
		_autoScrollCtr._eventCenterCallback -= TimeDriveCommonInterface.SetScrollCounterIdx;
	}

	void VisibleAndEnableArrow(bool b)
	{
		if (_panelArrow != null)
		{
			_panelArrow.enabled = b;
		}

		if (_colArrowArr != null)
		{
			foreach (BoxCollider col in _colArrowArr)
			{
				if (col == null)
				{
					continue;
				}

				col.enabled = b;
			}
		}
	}

	void Awake()
	{
		// The arrows stay hidden until Init has counted the entries.
		VisibleAndEnableArrow(false);
	}

	public void UpdateOutside()
	{
		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.UpdateOutside();
		}
	}
	#region EDITOR
	void Reset()
	{
		// This runs when the component is reset in the editor. It looks up the scroll view and its
		// controller on the same child object.
		_chainstoryScrollView = WidgetUtil.FindChildByPath<TDChainStoryScrollView>(this.cachedTransform, "Panel_ChainStoryScrollView");
		_autoScrollCtr = WidgetUtil.FindChildByPath<ScrollViewWithAutoScroll>(this.cachedTransform, "Panel_ChainStoryScrollView");
		_panelArrow = WidgetUtil.FindChildByPath<UIPanel>(this.cachedTransform, "Anchor_Arrow/Panel_ChainStoryOther");
		_colArrowArr = _panelArrow.cachedGameObject.GetComponentsInChildren<BoxCollider>(true);

		_goChildren = new GameObject[2]
		{
			WidgetUtil.FindChildGameObject(this.cachedGameObject, "Panel_ChainStoryScrollView"),
			WidgetUtil.FindChildGameObject(this.cachedGameObject, "Anchor_Arrow"),
		};
	}
	#endregion EDITOR
}
