/*
 * Lays out the difficulty rows in a scroll view. Init stores the Info list and four callbacks.
 * Refresh checks whether any difficulty is in progress and then asks the base class to create one
 * element per Info. The InitElem override gives each row its data and chooses which click callback
 * the row gets. FocusQuestElemImmidiately converts a row's position into a vertical scrollbar
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class GreatBattleDifficultScrollView: CommonScrollViewBase<GreatBattleDifficultElem> {

	ReadOnlyCollection<GreatBattleBriefing.Info> _infos;

	System.Action<int> _onClicked;

	System.Action<int> _onClickedResume;

	System.Action<int> _onClickedUnplayable;

	System.Action<int> _onInfoButtonClicked;

	/// <summary>
	/// When any difficulty is in progress, only that row gets the resume handler and every other
	/// row gets the unplayable handler.
	/// </summary>
	bool _hasPlayingQuest = false;

	public void Init(ReadOnlyCollection<GreatBattleBriefing.Info> infos, System.Action<int> onClicked, System.Action<int>onClickedResume, System.Action<int> onClickedUnplayable, System.Action<int> onInfoButtonClicked) {
		_infos = infos;
		_onClicked = onClicked;
		_onClickedResume = onClickedResume;
		_onClickedUnplayable = onClickedUnplayable;
		_onInfoButtonClicked = onInfoButtonClicked;
	}

	public void Refresh(int elementSize) {
		_scrollView.enabled = true;

		_hasPlayingQuest = false;
		foreach (var info in _infos) {
			if (info.isPlaying) {
				_hasPlayingQuest = true;
				break;
			}
		}

		CreateScrollView(_infos.Count);
	}

	protected override string GetResPath() {
		return GreatBattleDifficultElem.kResPath;
	}

	protected override void InitElem(int idx) {
		var info = _infos[idx];
		var elem = _elemList[idx];
		var elemGo = elem.gameObject;

		var panel = elemGo.GetComponent<UIPanel> ();
		// Each row's panel depth is raised by its index, so later rows draw above earlier ones.
		panel.depth += idx;

		elem.SetData(idx, _infos[idx]);

		if (_hasPlayingQuest) {
			if (info.isPlaying) {
				elem.RegisterOnClickedCallback(_onClickedResume);
			} else {
				elem.RegisterOnClickedCallback(_onClickedUnplayable);
			}
		} else {
			elem.RegisterOnClickedCallback(_onClicked);	
		}

		elem.RegisterOnInfoButtonClickedCallback(_onInfoButtonClicked);
	}

	/// <summary>
	/// The formula reduces to dstY / (contentHeight - displayHeight), clamped to 0..1. Example:
	/// with content 1000, display 400 and dstY 300, the value is 300 / 600 = 0.5. When the content
	/// is shorter than the view, the ratio turns negative and clamps to 0.
	/// </summary>
	public void FocusQuestElemImmidiately(int idx) {
		float y = _scrollView.transform.localPosition.y;
		float displayHeight = _scrollView.panel.GetViewSize().y - y * 2;
		float elemHeight = _uiGrid.cellHeight;
		float contentHeight = elemHeight * _elemList.Count;
		float dstY = CalcDstY(_scrollView, _elemList, idx, 0);
		dstY -= y;

		float rate = contentHeight / (contentHeight - displayHeight);
		float value = rate * dstY / contentHeight;
		value = Mathf.Clamp01(value);
		_scrollView.verticalScrollBar.value = value;
	}

	/// <summary>
	/// Returns 0 for a missing scroll view, an out-of-range index, a null element, or an element at
	/// or above y = 0. Otherwise it returns the element's distance below the origin plus offsetY.
	/// </summary>
	private float CalcDstY(UIScrollView scrollview, List<GreatBattleDifficultElem> list, int idx,
		                      float offsetY) {
		if (_scrollView == null) {
			return 0;
		}
		if (idx < 0 || _elemList.Count <= idx) {
			return 0;
		}
		var elem = list [idx];
		if (elem == null) {
			return 0;
		}
		float dstY = 0;

		float elemY = elem.cachedTransform.localPosition.y;
		if (elemY > 0) {
			dstY = 0;
		} else if (elemY < 0) {
			dstY = -elemY + offsetY;
		}
		return dstY;
	}
}
