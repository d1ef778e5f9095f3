/*
 * Supports a scroll view: FocusQuest scrolls by whole grid rows, and GetElem fetches a list
 * element by index from the grid, the table or the first child.
 */
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
public class MapScrollViewAuxilary : BaseObject
{
	[SerializeField]
	private UIScrollView _scrollView;

	[SerializeField]
	private UIGrid _uiGrid;

	[SerializeField]
	private UITable _uiTable;

	public void FocusQuest(int idx)
	{
		float height = 0f;
		if (_uiGrid != null)
		{
			// Example: idx 3 with a cellHeight of 100 moves the content by 300 on y; with no grid
			// it moves by 0.
			height = (float)idx * _uiGrid.cellHeight;
		}
		_scrollView.MoveRelative(new Vector3(0f, height, 0f));
	}

	public Transform GetElem(int idx)
	{
		Transform elemRoot = GetElemRoot();
		if (0 <= idx && idx < elemRoot.childCount)
		{
			return elemRoot.GetChild(idx);
		}
		return null;
	}

	/// <summary>
	/// Prefers the grid, then the table, then the first child, and returns null when there is none
	/// of these.
	/// </summary>
	private Transform GetElemRoot()
	{
		Transform result = null;
		if (_uiGrid != null)
		{
			result = _uiGrid.transform;
		}
		else if (_uiTable != null)
		{
			result = _uiTable.transform;
		}
		else if (base.transform.childCount >= 1)
		{
			result = base.transform.GetChild(0);
		}
		return result;
	}

	private void Reset()
	{
		_scrollView = cachedGameObject.GetComponent<UIScrollView>();
		_uiGrid = cachedGameObject.GetComponentInChildren<UIGrid>();
		_uiTable = cachedGameObject.GetComponentInChildren<UITable>();
	}
}
