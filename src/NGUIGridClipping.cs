/*
 * Extends UIGrid to keep only a window of children active in a scroll view, turning items on and
 * off as they come near the panel's clip region. Initialize collects the children sorted by name
 * and turns them all on, with an optional repositioning of the grid and the scroll view. Update
 * trims to the window once. After that, on each frame, it moves the window by at most one item
 * toward an edge neighbour that is inside the clip region.
 */
using UnityEngine;
using System.Collections.Generic;

public class NGUIGridClipping : UIGrid {
	public UIPanel _targetPanel;

	public float _margin = 100f;

	public int _dispNum = 10;

	Transform _myTrans;

	private List<Transform> _scrollList = new List<Transform>();

	private int _currentIdx;

	private bool _enableCheck;

	bool _started = false;

	void Awake() {
		_myTrans = transform;
		_enableCheck = false;
		_started = false;
	}

	public void Reset() {
		_currentIdx = 0;
		_enableCheck = false;
	}

	public void Initialize(bool execReposition) {
		_scrollList.Clear();
		for (int i = 0; i < _myTrans.childCount; i++) {
			Transform target = _myTrans.GetChild(i);
			_scrollList.Add(target);
		}
		_scrollList.Sort((Transform tra1, Transform tra2) =>
			tra1.name.CompareTo(tra2.name));

		for ( int i = 0, max = _scrollList.Count; i < max; ++i ) {
			_scrollList[i].gameObject.SetActive(true);
		}

		if (execReposition) {
			Reposition();
			_targetPanel.GetComponent<UIScrollView>().ResetPosition();
			_currentIdx = 0;
		}

		_started = false;
		_enableCheck = true;
	}

	void Update() {
		if (!_enableCheck) return;

		if (!_started) {
			// The first and last items are never turned off here. With _currentIdx 0 and _dispNum
			// 10, items 1 to 10 stay on.
			for (int i = 1, max = _scrollList.Count; i < max-1; ++i) {
				if (i >= _currentIdx && i <= _currentIdx + _dispNum) {
					_scrollList[i].gameObject.SetActive(true);
				} else {
					_scrollList[i].gameObject.SetActive(false);
				}
			}

			_started = true;
		}

		int max_idx = _scrollList.Count;
		if (max_idx <= 0) return;

		// When the previous item comes into range, the window moves back and its far end is turned
		// off, unless that is the last item. The forward branch is the mirror of this and never
		// turns off item 0.
		if (_currentIdx - 1 >= 0 && CheckClipping(_scrollList[_currentIdx - 1])) {
			_scrollList[_currentIdx - 1].gameObject.SetActive(true);
			if (_currentIdx + _dispNum <= max_idx - 2) {
				_scrollList[_currentIdx + _dispNum].gameObject.SetActive(false);
			}
			_currentIdx--;
		} else if ((_currentIdx + _dispNum +1 <= max_idx - 1) && CheckClipping(_scrollList[_currentIdx + _dispNum+1])) {
			_scrollList[_currentIdx + _dispNum+1].gameObject.SetActive(true);
			if (_currentIdx >= 1) {
				_scrollList[_currentIdx].gameObject.SetActive(false);
			}
			_currentIdx++;
		}

	}

	bool CheckClipping(Transform target) {
		if (target == null) return false;

		Vector4 e_range = _targetPanel.baseClipRegion;
		Vector3 e_pos  = target.localPosition + _myTrans.localPosition;

		// The clip rectangle (centre x, y; size z, w) is widened by half a cell and the margin.
		// For example, centre 0, width 400, cellWidth 100 and margin 100 give an x range of -350
		// to 350.
		float e_min_x = e_range.x - (e_range.z/2.0f) - cellWidth/2.0f - _margin;
		float e_max_x = e_range.x + (e_range.z/2.0f) + cellWidth/2.0f + _margin;

		float e_min_y = e_range.y - (e_range.w/2.0f) - cellHeight/2.0f - _margin;
		float e_max_y = e_range.y + (e_range.w/2.0f) + cellHeight/2.0f + _margin;

		if (e_min_x <= e_pos.x  && e_pos.x <= e_max_x &&
		    e_min_y <= e_pos.y  && e_pos.y <= e_max_y) {
			return true;
		}

		return false;
	}
}
