// Stand-in for the UI library (NGUI): UIGrid and UITable, which lay out their children.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays the children out in cells of a fixed size from the top-left, line by line.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;

	/// <summary>
	/// Cells per line before the next line starts; 0 puts all on one line.
	/// </summary>
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = false;

	/// <summary>
	/// The order used when sorting is Custom.
	/// </summary>
	public Comparison<Transform> onCustomSort;

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	/// <summary>
	/// The children to lay out, in layout order.
	/// </summary>
	public List<Transform> GetChildList()
	{
		return ChildList(transform, hideInactive, sorting, onCustomSort);
	}

	internal static List<Transform> ChildList(Transform trans, bool hideInactive, Sorting sorting, Comparison<Transform> custom)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < trans.childCount; ++i) {
			Transform t = trans.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		switch (sorting) {
		case Sorting.Alphabetic: list.Sort(SortByName); break;
		case Sorting.Horizontal: list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x)); break;
		case Sorting.Vertical: list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y)); break;
		case Sorting.Custom: if (custom != null) list.Sort(custom); break;
		}
		return list;
	}

	protected virtual void Start() { Reposition(); }

	public virtual void Reposition()
	{
		int x = 0, y = 0;
		foreach (Transform t in GetChildList()) {
			Vector3 pos = t.localPosition;
			if (arrangement == Arrangement.Horizontal) {
				pos.x = cellWidth * x;
				pos.y = -cellHeight * y;
			} else {
				pos.x = cellWidth * y;
				pos.y = -cellHeight * x;
			}
			t.localPosition = pos;
			if (++x >= maxPerLine && maxPerLine > 0) {
				x = 0;
				++y;
			}
		}
	}
}

/// <summary>
/// Lays the children out by the size of their widgets, in rows of the given number of columns from the
/// top-left downwards, each cell with padding around it.
/// </summary>
public class UITable : MonoBehaviour
{
	/// <summary>
	/// Columns per row; 0 puts all in one row.
	/// </summary>
	public int columns = 0;
	public bool hideInactive = true;
	public Vector2 padding = Vector2.zero;

	public List<Transform> GetChildList()
	{
		return UIGrid.ChildList(transform, hideInactive, UIGrid.Sorting.None, null);
	}

	protected virtual void Start() { Reposition(); }

	public virtual void Reposition()
	{
		List<Transform> list = GetChildList();
		int count = list.Count;
		if (count == 0) return;
		int cols = columns > 0 ? columns : count;
		int rows = (count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < count; ++i) {
			bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(list[i]);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], bounds[i].size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], bounds[i].size.y);
		}
		float y = 0f;
		for (int r = 0; r < rows; ++r) {
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < count; ++c) {
				int i = r * cols + c;
				Bounds b = bounds[i];
				Vector3 pos = list[i].localPosition;
				pos.x = x + padding.x - b.min.x;
				pos.y = -(y + padding.y) - b.max.y;
				list[i].localPosition = pos;
				x += colWidth[c] + padding.x * 2f;
			}
			y += rowHeight[r] + padding.y * 2f;
		}
	}
}
