/*
 * Shows a friend list in a recycling NGUI grid. Refresh copies the given FriendInfo list, rebuilds
 * a fixed pool of HelperInfoElem rows, sets the grid's total to the list count and sorts. Whenever
 * a row needs filling, the grid calls OnRefreshCallback, which pairs the pooled row at wrapIdx
 * with the data at realIdx. Sorting therefore only reorders _infoList, and rows show the new order
 * when they are refilled. Subclasses override MakeHelperInfos to attach their click handlers to
 * each new row.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Option
{
	public class PanelFriendListBase : BaseObject
	{
		public class ElemInfo
		{
			public FriendInfo _friendInfo;
		}

		private static readonly int[] _jobSort = new int[5]
		{
			0,
			2,
			3,
			4,
			1
		};

		private UIScrollView _scrollview;

		private UIPanel _panel;

		private UIEndlessGrid _uiGrid;

		private Transform _trGrid;

		/// <summary>
		/// Friend data in display order, indexed by the grid's realIdx.
		/// </summary>
		private List<ElemInfo> _infoList = new List<ElemInfo>();

		private SeqFriend.PageType _pageType;

		/// <summary>
		/// Pooled row widgets, one per slot of maxElemVer rather than one per friend. After a
		/// Refresh with zero friends the pool still holds 11 rows, so IsEmpty returns false.
		/// </summary>
		protected List<HelperInfoElem> _elemList = new List<HelperInfoElem>();

		public int GetGridHeight()
		{
			return _uiGrid.itemHeight;
		}

		public int GetListNum()
		{
			return _uiGrid.totalElem;
		}

		public float GetPanelHeight()
		{
			return _panel.height;
		}

		public float GetPanelSoftness()
		{
			return _panel.clipSoftness.y;
		}

		public float GetScrollValue()
		{
			return _panel.clipOffset.y;
		}

		public bool IsEmpty()
		{
			return _elemList == null || _elemList.Count == 0;
		}

		public List<HelperInfoElem> GetFriendList()
		{
			return _elemList;
		}

		public void BringIn()
		{
			cachedGameObject.SetActive(true);
		}

		public void Dismiss()
		{
			cachedGameObject.SetActive(false);
		}

		public void ForceScroll(float y)
		{
			// Turns an absolute target into the relative move MoveRelative expects; for a target
			// of 300 with the view at 120, it moves by 180. The view is then clamped to the
			// content bounds at once.
			float y2 = y - _scrollview.transform.localPosition.y;
			_scrollview.MoveRelative(new Vector3(0f, y2, 0f));
			_scrollview.RestrictWithinBounds(instant: true);
		}

		public float GetCurrentScrollViewLocalY()
		{
			return _scrollview.transform.localPosition.y;
		}

		public void Refresh(SeqFriend.PageType type, SeqFriend.SortType sortType, List<FriendInfo> list)
		{
			_pageType = type;
			_infoList.Clear();
			for (int i = 0; i < list.Count; i++)
			{
				FriendInfo friendInfo = list[i];
				ElemInfo elemInfo = new ElemInfo();
				elemInfo._friendInfo = friendInfo;
				_infoList.Add(elemInfo);
			}
			// Rows are rebuilt before totalElem is set, and SortList runs last, once the data and
			// pool are both in place.
			MakeHelperInfos(_uiGrid.maxElemVer);
			_uiGrid.totalElem = list.Count;
			SortList(sortType);
		}

		public void SortList(SeqFriend.SortType sortType)
		{
			switch (sortType)
			{
			case SeqFriend.SortType.Time:
				_infoList.Sort(CompareLoginTime);
				break;
			case SeqFriend.SortType.Level:
				_infoList.Sort(CompareLv);
				break;
			case SeqFriend.SortType.Job:
				_infoList.Sort(CompareJob);
				break;
			case SeqFriend.SortType.Hp:
				_infoList.Sort(CompareHP);
				break;
			case SeqFriend.SortType.Attack:
				_infoList.Sort(CompareAtk);
				break;
			}
			// Any sort type not listed leaves _infoList in its current order but still re-sorts
			// the grid's children. Because rows are named "00", "01" and so on, sorting by name
			// restores pool order.
			_uiGrid.SortAlphabetically();
		}

		public void SwitchInfo(SeqFriend.InfoType infoType)
		{
			// Any InfoType other than Status keeps this Ability default.
			HelperInfoElem.DisplayType elemType = HelperInfoElem.DisplayType.Ability;
			switch (infoType)
			{
			case SeqFriend.InfoType.Ability:
				elemType = HelperInfoElem.DisplayType.Ability;
				break;
			case SeqFriend.InfoType.Status:
				elemType = HelperInfoElem.DisplayType.Status;
				break;
			}
			if (_elemList != null)
			{
				_elemList.ForEach(delegate(HelperInfoElem elem)
				{
					elem.SwitchInfo(elemType);
				});
			}
		}

		private void Awake()
		{
			AwakeImpl();
		}

		protected virtual void AwakeImpl()
		{
			_panel = GetComponent<UIPanel>();
			_scrollview = GetComponent<UIScrollView>();
			_uiGrid = GetComponentInChildren<UIEndlessGrid>();
			_uiGrid.onInitializeItem = OnRefreshCallback;
			_trGrid = _uiGrid.GetComponent<Transform>();
			_uiGrid.totalElem = 0;
			// Refresh builds this many pooled rows.
			_uiGrid.maxElemVer = 11;
		}

		protected virtual void MakeHelperInfos(int infosSize)
		{
			_elemList.Clear();
			_uiGrid.ClearChildrenCache();
			for (int i = 0; i < infosSize; i++)
			{
				HelperInfoElem helperInfoElem = WidgetUtil.Create<HelperInfoElem>("2D_WC/Prefab/Map/Helper/HelperInfoElem");
				WidgetUtil.Parent(helperInfoElem.cachedTransform, _trGrid, Vector3.zero, Quaternion.identity);
				((Object)helperInfoElem).name = i.ToString("D2");
				_elemList.Add(helperInfoElem);
			}
		}

		private void OnRefreshCallback(GameObject go, int wrapIdx, int realIdx)
		{
			// A row whose wrapIdx is past the pool, or whose realIdx is outside the data, is left
			// untouched and keeps whatever it last showed.
			if (wrapIdx < _elemList.Count)
			{
				HelperInfoElem helperInfoElem = _elemList[wrapIdx];
				if (0 <= realIdx && realIdx < _infoList.Count)
				{
					ElemInfo elemInfo = _infoList[realIdx];
					// The Manage page uses manage mode, and every other page type uses notice
					// mode.
					if (_pageType == SeqFriend.PageType.Manage)
					{
						helperInfoElem.Refresh(elemInfo._friendInfo, HelperInfoElem.Mode.FriendManage);
					}
					else
					{
						helperInfoElem.Refresh(elemInfo._friendInfo, HelperInfoElem.Mode.FriendNotice);
					}
				}
			}
		}

		/// <summary>
		/// Each comparer unwraps ElemInfo and defers to PanelHelperSelect, so the ordering rules
		/// live in one place.
		/// </summary>
		private static int CompareLoginTime(ElemInfo a, ElemInfo b)
		{
			return PanelHelperSelect.CompareLoginTime(a._friendInfo, b._friendInfo);
		}

		private static int CompareLv(ElemInfo a, ElemInfo b)
		{
			return PanelHelperSelect.CompareLV(a._friendInfo, b._friendInfo);
		}

		private static int CompareJob(ElemInfo a, ElemInfo b)
		{
			return PanelHelperSelect.CompareJob(a._friendInfo, b._friendInfo);
		}

		private static int CompareHP(ElemInfo a, ElemInfo b)
		{
			return PanelHelperSelect.CompareHP(a._friendInfo, b._friendInfo);
		}

		private static int CompareAtk(ElemInfo a, ElemInfo b)
		{
			return PanelHelperSelect.CompareATK(a._friendInfo, b._friendInfo);
		}
	}
}
