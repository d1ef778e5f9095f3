/*
 * Shows bond quest entries in a recycling grid that draws any number of rows with a fixed pool of
 * widgets. Awake builds the pool and registers OnRefreshCallback with the grid. Refresh stores the
 * data list, resets the scroll position and gives the grid the new row count. The grid then asks
 * OnRefreshCallback to fill a pooled widget with the data row it currently stands for. Element
 * clicks pass through OnClickElem to the callback handed over in Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// エリアデータのスクロールビュー
public class TDBondQuestScrollView : BaseObject
{
	// Unity セットアップ項目ここから
	[SerializeField] private UIEndlessGrid _uiGrid;
	[SerializeField] private UIScrollView _scrollview;
	// Unity セットアップ項目ここまで

	private List<DispTDBondQuestInfo> _bondQuestInfoList = null;

	// 表示要素リスト
	private List<TDBondQuestElem> _elemList = new List<TDBondQuestElem>();

	// 現在選択されているエリアID
	public int _selectedAreaID { get; private set; }

	private TDBondQuestScrollView.InitDesc _initdesc;
	private bool _onClickEra = false;

	public bool IsClickEra()
	{
		return this._onClickEra;
	}

	public void ResetFlg()
	{
		this._onClickEra = false;
	}


	public void Init(TDBondQuestScrollView.InitDesc desc)
	{
		this._initdesc = desc;
	}

	public void ResetScrollViewToZero()
	{
		WidgetUtil.ResetScrollViewToZero(_scrollview);
	}

	public void ForceScroll(float x)
	{
		// Moves the content along the x axis only; y and z stay as they are.
		_scrollview.MoveRelative(new Vector3(x, 0, 0));
	}

	public float GetCurrentScrollViewLocalX()
	{
		return _scrollview.transform.localPosition.x;
	}

	public void Refresh(List<DispTDBondQuestInfo> list)
	{
		// A null list keeps the previous data and scroll position.
		if (list == null)
		{
			return;
		}

		WidgetUtil.ResetScrollViewToZero(_scrollview);

		_bondQuestInfoList = list;
		// The row count is set before the re-sort so the re-layout works with the new length; the
		// widget pool does not grow.
		_uiGrid.totalElem = list.Count;
		_uiGrid.SortAlphabetically();
	}

	private void Awake()
	{
		// The pool size is maxElemHol times maxElemVer, e.g. 3 x 4 = 12 widgets, however long the
		// data list is.
		int maxNum = _uiGrid.maxElemHol * _uiGrid.maxElemVer;
		_uiGrid.onInitializeItem = OnRefreshCallback;
		Transform gridTrans = _uiGrid.GetComponent<Transform>();

		// 繰り返し表示用の要素のみ作成する
		for (int i=0; i<maxNum; i++)
		{
			TDBondQuestElem elem = WidgetUtil.Create<TDBondQuestElem>("2D_WC/Prefab/Map/TimeDrive/TDBondQuestElem");
			WidgetUtil.Parent(elem.cachedTransform, gridTrans, Vector3.zero, Quaternion.identity);
			// Zero-padding keeps alphabetical order equal to creation order, e.g. 2 becomes "02"
			// and sorts before "10".
			elem.name = i.ToString("D2");

			TDBondQuestElem.InitDesc desc = new TDBondQuestElem.InitDesc();
			desc._onClickElem = OnClickElem;
			elem.Init(desc);

			_elemList.Add(elem);
		}
	}

	/// <summary>
	/// wrapIdx picks the pooled widget and realIdx picks the data row it should show.
	/// </summary>
	private void OnRefreshCallback(GameObject go, int wrapIdx, int realIdx)
	{
		// 要素の取得
		TDBondQuestElem elemCtr = _elemList[wrapIdx];

		// Until Refresh has supplied a list, pooled widgets are left untouched.
		if (_bondQuestInfoList == null)
		{
			return;
		}

		// 要素をセットしてリフレッシュ
		elemCtr.Refresh(_bondQuestInfoList[realIdx]);
	}

	/// <summary>
	/// Without Init the default struct holds a null callback, so the click is dropped.
	/// </summary>
	private void OnClickElem(DispTDBondQuestInfo info)
	{
		if (_initdesc._onClickElem != null)
		{
			_initdesc._onClickElem(info);
		}
	}

	public struct InitDesc
	{
		public Action<DispTDBondQuestInfo> _onClickElem;
	}
}
