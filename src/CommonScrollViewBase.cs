/*
 * Keeps a pool of T components made from a prefab under a child UIGrid or UITable and lays them
 * out for an NGUI UIScrollView. AwakeImpl finds the grid or table, the scroll view and the panel,
 * and creates the element list. CreateScrollView grows or shrinks the pool to a requested count,
 * calls InitElem on every element when the count changed, then repositions the layout and resets
 * the scroll. Subclasses supply the prefab path through GetResPath and fill the elements in
 * InitElem.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// スクロールビュー素材
/// </summary>
public class CommonScrollViewBase<T> : BaseObject where T : MonoBehaviour
{
	/// <summary>
	/// Set by AwakeImpl, so CreateScrollView can run the setup itself when it is called before
	/// Unity has sent Awake.
	/// </summary>
	bool _initDone;

	protected UIGrid _uiGrid;

	protected UITable _uiTable;

	/// <summary>
	/// Parent for new elements: the grid's transform, or the table's when both exist, because the
	/// table is looked up last.
	/// </summary>
	Transform _trParent;

	protected UIPanel _uiPanel;


	public virtual void SetActiveImpl(bool b)
	{
		cachedGameObject.SetActive(b);
	}


	protected List<T> _elemList { get; private set; }

	public UIScrollView _scrollView { get; private set; }


	/// <summary>
	/// Editor上でのprefabパス
	/// </summary>
	protected virtual string GetResPath()
	{
		return null;
	}

	protected virtual string GetResPath(int idx)
	{
		return null;
	}


	protected virtual void InitElem(int idx)
	{
	}


	public int _childCount
	{
		get { return _elemList.Count; }
	}


	protected void CreateScrollView(int nTotal)
	{
		if(_initDone == false)
		{
			AwakeImpl();
		}

		bool isCreateOrDestroy = false;

		if(nTotal > _elemList.Count)
		{
			isCreateOrDestroy = true;
			// Creates only the missing count, so 3 held and 5 requested makes 2; the prefab's own
			// scale is read before parenting and written back after.
			for(int i = 0, num = nTotal - _elemList.Count; i < num; ++i)
			{
				Object res = WidgetUtil.ResLoad(GetResPath());
				var go0 = (GameObject)GameObject.Instantiate(res);
				var localScale = go0.transform.localScale;
				T go1 = go0.GetComponent<T>();
				WidgetUtil.Parent(go1.GetComponent<Transform>(), _trParent);
				go1.transform.localScale = localScale;
				_elemList.Add(go1);
			}
		}
		else if(nTotal < _elemList.Count)
		{
			isCreateOrDestroy = true;
			// Shrinking removes from the front, so going from 5 to 3 destroys the first two and
			// the old indices 2 to 4 become 0 to 2.
			for(int num = _elemList.Count - nTotal, i = 0; i < num; i++)
			{
				T elem = _elemList[0];
				_elemList.RemoveAt(0);
				NGUITools.Destroy(elem.gameObject);
			}
		}

		// Rough placement before the layout pass, 10 units per index along the scroll axis: index
		// 3 goes to (30,0,0) when horizontal, otherwise to (0,-30,0).
		for(int i = 0, num = _elemList.Count; i < num; i++)
		{
			var trElem = _elemList[i].GetComponent<Transform>();
			if(_scrollView.movement == UIScrollView.Movement.Horizontal)
			{
				trElem.localPosition = new Vector3(10f * i, 0f, 0f);
			}
			else
			{
				trElem.localPosition = new Vector3(0f, -10f * i, 0f);
			}
		}


		// With an unchanged count no element is re-initialised; when the count changed, every
		// index is, not only the new ones.
		if(isCreateOrDestroy == true)
		{
			for(int i = 0, iMax = _elemList.Count; i < iMax; ++i)
			{
				InitElem(i);
			}
		}

		// The grid or table is repositioned before the scroll reset, so the reset follows the
		// finished layout.
		RepositionGridOrTable();
		ResetPosition();
	}


	public void ResetPosition()
	{
		if(_scrollView != null)
		{
			_scrollView.ResetPosition();
		}
	}


	protected void RepositionGridOrTable()
	{
		// 再配置
		if(_uiGrid != null)
		{
			_uiGrid.Reposition();
		}
		if(_uiTable != null)
		{
			_uiTable.Reposition();
		}
	}


	void Awake()
	{
		AwakeImpl();
	}

	protected virtual void AwakeImpl()
	{
		_initDone = true;

		_elemList = new List<T>();

		_uiGrid = GetComponentInChildren<UIGrid>();
		if(_uiGrid != null)
		{
			_trParent = _uiGrid.GetComponent<Transform>();
		}

		_uiTable = GetComponentInChildren<UITable>();
		if(_uiTable != null)
		{
			_trParent = _uiTable.GetComponent<Transform>();
		}

		_scrollView = GetComponent<UIScrollView>();
		if(_scrollView == null)
		{
			_scrollView = GetComponentInChildren<UIScrollView>();
			if(_scrollView == null)
			{
				// スクローラがありません
			}
		}

		_uiPanel = GetComponent<UIPanel>();
		if(_uiPanel == null)
		{
			_uiPanel = GetComponentInChildren<UIPanel>();
		}

		if(_uiPanel == null)
		{
			// スクロールビューのパネルがありません
		}
	}


	/// <summary>
	/// Returns null only before setup; after that, an index outside 0 to _childCount-1 throws from
	/// the list.
	/// </summary>
	public T GetElem(int index)
	{
		if(_elemList != null)
		{
			return _elemList[index];
		}
		return null;
	}


	public void DisableScroll()
	{
		if(_scrollView != null)
		{
			_scrollView.enabled = false;
		}
	}


	/// <summary>
	/// 表示状態リセット.
	/// </summary>
	public void ResetScrollView()
	{
		WidgetUtil.ResetScrollViewToZero(_scrollView);
	}
}
