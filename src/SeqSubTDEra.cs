/*
 * Builds the list of eras from the map's areas, keeping only those linked to the main story, and
 * centers the view on the main quest's area or on the last area chosen. Enter shows the children
 * and the current-era widget, runs Init once, then links the scroll counter to the controller's
 * center callback. Awake collects every direct child so that Visible can switch them on and off
 * together.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeqSubTDEra : MonoBehaviour
{
	public int _selectedAreaID
	{
		get
		{
			int selectedIdx = _autoScrollCtr != null ? _autoScrollCtr.GetSelectedIdx() : 0;
			// Scroll indices match list positions because Init passes this same list to the scroll
			// view.
			return _diInfoList[selectedIdx]._areaInfo.areaId;
		}
	}

	[SerializeField]
	TDEraScrollView				_eraScrollView;
	[SerializeField]
	TDEraCurrent				_eraCurrent;
	[SerializeField]
	ScrollViewWithAutoScroll	_autoScrollCtr;
	GameObject[]				_goChildren;
	List<DispTDEraInfo>			_diInfoList;

	bool						_inited = false;

	public bool IsClickedEraElem()
	{
		return _autoScrollCtr != null ? _autoScrollCtr.IsSelected() : false;
	}
	
	public void Init()
	{
		if (_inited)
		{
			return;
		}
		_inited = true;

		daAreaInfo[] areaInfos = DataManager.map.getAreas();
		List<DispTDEraInfo> diList = new List<DispTDEraInfo>();
		// The field and the local variable point to the same list, so each area added below also
		// appears in _diInfoList.
		_diInfoList = diList;
		foreach (daAreaInfo info in areaInfos)
		{
			if (info == null)
			{
				continue;
			}

			if (!info.IsRelatedMainStory())
			{
				continue;
			}

			DispTDEraInfo di = new DispTDEraInfo();
			di._areaInfo = info;
			// Area ID 1 is always Normal. Every other area is Lock unless its enable flag is set.
			if (info.areaId == 1)
			{
				di._mode = DispTDEraInfo.Mode.Normal;
			}
			else
			{
				di._mode = info.enable ? DispTDEraInfo.Mode.Normal : DispTDEraInfo.Mode.Lock;
			}
			diList.Add(di);
		}

		int centerAreaID = 0;
		daQuest quest = DataManager.quest;
		// When a main quest exists, its area is centered. Otherwise the area saved by the last
		// selection is used.
		if (quest.DoExistMainQuest())
		{
			centerAreaID = quest.GetMainQuestAreaID();
		}
		else
		{
			centerAreaID = DataManager.localMap._tdLastSelectedAreaID;
		}
		// The view receives an area ID, not a list index, and finds the element to center by
		// itself.
		_eraScrollView.Refresh(diList, centerAreaID);
		_eraCurrent.gameObject.SetActive(true);
		daAreaInfo currentAreaInfo = DataManager.map.getArea(SeqMap._currentAreaID);
		_eraCurrent.Refresh(currentAreaInfo);

		// During the tutorial the era list is shown but cannot be scrolled.
		if (SequenceManager.IsTutorial() && _eraScrollView != null)
		{
			_eraScrollView.DisableScrollView();
		}
	}

	public void Visible(bool b)
	{
		EnableChildren(b);
		_eraCurrent.cachedGameObject.SetActive(b);
	}

	public void Enter()
	{
		Visible(true);

		Init();

		TimeDriveCommonInterface.ActivateAndInitScrollCounter(_autoScrollCtr.GetSelectedIdx(), _diInfoList.Count);
		_autoScrollCtr._eventCenterCallback += TimeDriveCommonInterface.SetScrollCounterIdx;
	}

	public void Exit()
	{
		Visible(false);
		_autoScrollCtr._eventCenterCallback -= TimeDriveCommonInterface.SetScrollCounterIdx;
	}

	void EnableChildren(bool b)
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
	}

	void Awake()
	{
		Transform thisTrans = this.transform;

		int count = thisTrans.childCount;
		_goChildren = new GameObject[count];

		// Records each direct child as it exists at Awake. Children added later are not switched
		// by Visible.
		for (int i = 0; i < thisTrans.childCount; ++i)
		{
			_goChildren[i] = thisTrans.GetChild(i).gameObject;
		}
	}

	public void UpdateOutside()
	{
		if (_autoScrollCtr != null)
		{
			_autoScrollCtr.UpdateOutside();
		}
	}

	/// <summary>
	/// Returns null when no scroll view is assigned.
	/// </summary>
	public TDEraElem GetPanel(int areaId)
	{
		if (_eraScrollView != null)
		{
			return _eraScrollView.GetPanel(areaId);
		}

		return null;
	}
}
