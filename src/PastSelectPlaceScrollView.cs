/*
 * Builds a scrolling list of place elements from display infos and forwards clicks to a callback
 * given through Init. Refresh replaces all elements, choosing a main or normal prefab for each
 * info, and keeps the list so that a click's index can be mapped back to its info. The optional
 * tween group handles fading.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class PastSelectPlaceScrollView : BaseObject
{
	[SerializeField]
	private UITable _uitable;
	[SerializeField]
	protected UIScrollView _scrollView;
	[SerializeField]
	private UITweenerGroup _twFade;

	private InitDesc _initdesc;
	private List<DispPastPlaceSelectInfo> _activePlaceList;
	private List<GameObject> _elemList = new List<GameObject>(); 

	//表示Fade
	public void FadeIn()
	{
		if (_twFade != null) { _twFade.PlayForward(); }
	}
	//非表示Fade
	public void FadeOut()
	{
		if (_twFade != null) { _twFade.PlayReverse(); }
	}
	public bool IsDone()
	{
		// True when no fade group is assigned; otherwise the group's own IsDone result is returned.
		return ((_twFade != null) ? _twFade.IsDone() : true);
	}
	/// <summary>
	/// Returns null before the first Refresh, for an out-of-range index, and for a null entry in
	/// the stored list.
	/// </summary>
	public DispPastPlaceSelectInfo GetDiInfoByIdx(int idx)
	{
		if(_activePlaceList == null) return null;
		if ((0 <= idx)&&(idx < _activePlaceList.Count))
		{
			return _activePlaceList[idx];
		}
		return null;
	}

	//初期化
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}
	
	//リフレッシュ
	public void Refresh( List<DispPastPlaceSelectInfo> list)
	{
		_activePlaceList = list;
		
		// Detaching first takes the old element out of the table's children, so the Reposition
		// below lays out only the new ones.
		_elemList.ForEach(p=> {
			p.transform.parent = null;
			WcUtil.SafeDestroy(ref p);
		} );
		_elemList.Clear();
		
		// Null entries are skipped; each element's index is its position in the list it reports into.
		int idxCnt = 0;
		for(int i=0; i<list.Count; ++i)
		{
			var dispInfo = list[i];
			if(dispInfo == null) continue;
			
			if(dispInfo._mode == DispPastPlaceSelectInfo.Mode.Main)
			{
				//!< 移動先ストーリーエピソードなElemの生成.
				PastSelectPlaceMainElem elem = WidgetUtil.Create<PastSelectPlaceMainElem>("2D_WC/Prefab/Map/Past/PastSelectPlaceMainElem", _uitable.gameObject);
				// Names count only non-null infos, while the index is the list position: for [A,
				// null, B], B becomes elem01 with index 2.
				elem.name = string.Format("elem{0:D2}", idxCnt);
				//初期化
				PastSelectPlaceMainElem.InitDesc desc = new PastSelectPlaceMainElem.InitDesc(); 
				{
					desc._index = i;
					desc._onClickBtn = OnClickElem;
				}
				elem.Init(desc);
				//リフレッシュ
				elem.Refresh(dispInfo);

				//!< 管理.
				_elemList.Add(elem.cachedGameObject);
			}
			else
			{
				//!< 移動先価値の通常Elemの生成.
				PastSelectPlaceElem elem = WidgetUtil.Create<PastSelectPlaceElem>("2D_WC/Prefab/Map/Past/PastSelectPlaceElem", _uitable.gameObject);
				elem.name = string.Format("elem{0:D2}", idxCnt);
				
				//初期化
				PastSelectPlaceElem.InitDesc desc = new PastSelectPlaceElem.InitDesc(); 
				{
					desc._index = i;
					desc._onClickBtn = OnClickElem;
				}
				elem.Init(desc);
				//リフレッシュ
				elem.Refresh(dispInfo);
				
				//!< 管理.
				_elemList.Add(elem.cachedGameObject);
			}
			idxCnt++;
		}

		// Lays out the new children, then moves the scroll back to its start.
		_uitable.Reposition();
		_scrollView.ResetPosition();
	}
	
	//ElemのボタンがOn!
	private void OnClickElem(int idx)
	{
		// Without a callback from Init, clicks do nothing; the reported index is checked against
		// the current list before lookup.
		if(_initdesc._onClickElem != null)
		{
			if((idx < 0) || (idx >= _activePlaceList.Count)) return;
			
			var info = _activePlaceList[idx];
			_initdesc._onClickElem(info);
		}
	}
	
	#region
	void Reset()
	{
		// Unity calls Reset in the editor; it fills the serialized fields from this object and its
		// children.
		_uitable    = WidgetUtil.GetComponentInChildrenWarn<UITable>(this);
		_scrollView = WidgetUtil.GetComponentWarn<UIScrollView>(this);
		_twFade     = WidgetUtil.GetComponentWarn<UITweenerGroup>(this);
	}
	#endregion
	
	#region 
	public struct InitDesc
	{
		public System.Action<DispPastPlaceSelectInfo> _onClickElem;
	}
	#endregion
}
