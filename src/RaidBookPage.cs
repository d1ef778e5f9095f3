/*
 * Base for raid book pages: Initialize stores the receiver and the layout, and for the table
 * layout it finds a child named Table under the scroll view and caches its UITable. The class also
 * exposes the scroll bar value, an emptiness check based on the banner count, and a helper that
 * gives a Japanese weekday name.
 */
using System;
using UnityEngine;

public class RaidBookPage : BaseObject
{
	public enum PageStructure
	{
		TableUnit = 0,
		Grid
	}

	[SerializeField] protected UIScrollView	_scrollView;
	[SerializeField] protected UIScrollBar	_scrollBar;

	public float scrollBarValue { get { return _scrollBar.value; } set { _scrollBar.value = value; } }
	public UIScrollView uiScrollView { get { return _scrollView; } }
	public UITable uiTable { get { return _table; } }
	protected PageStructure	_pageStructure;
	protected UITable _table;
	protected int	_bannerNum;
	protected GameObject _receiver;

	/// <summary>
	/// The banner count is set by a subclass as it adds banners (the beginner and soon pages).
	/// </summary>
	public bool isEmpty { get { return _bannerNum == 0; } } 

	void Awake()
	{
	}

	public virtual void Initialize(GameObject parent, PageStructure page)
	{
		_receiver = parent;
		_pageStructure = page;

		// Grid pages, or a missing Table child, leave uiTable null.
		if (page == PageStructure.TableUnit)
		{
			Transform hoge = _scrollView.transform.FindChild("Table");
			if(hoge != null)
			{
				_table = hoge.GetComponent<UITable>();
			}
		}
	}

	protected string GetDayOfWeekJP(DayOfWeek dayOfWeek)
	{
		string[] dayOfWeeksJP = new string[]{"日", "月", "火", "水", "木", "金", "土"};
		string ret = string.Empty;
		// DayOfWeek runs from 0 for Sunday to 6, so each value indexes the array directly;
		// anything outside that gives an empty string.
		int check  = (int)dayOfWeek;
		if(check >= 0 && check < dayOfWeeksJP.Length)
		{
			ret = dayOfWeeksJP[(int)dayOfWeek];
		}

		return ret;
	}
}
