/*
 * Drives a scrolling list of quest rows, created from one prefab, and runs their per-row effects
 * one row index at a time. Refresh builds one row per DispQuestInfo and keeps the list, so a row's
 * click index can be turned back into its data item and handed to the callbacks stored by Init.
 * The effect methods work as start / poll / destroy triples: callers start an effect on a row,
 * poll its IsDone method until it returns true, and clear every row with the matching Destroy
 * method. Init must come before rows are clicked, and Refresh must come before any index-based
 * call.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * リストに表示しているすべてのクエストの消化度合いを管理する
   ムービーの再生が終了したあと、「クエスト1を再生、クエスト2を再生・・・」と順に演出する
   よって、演出対象のクエストのインデックスを管理しないといけない
 */
public class PastMapQuestScrollView : CommonScrollViewBase<MapQuestListElem>
{
	/////////////////////////////////////////////////////////////////////////////////////////////////
	/// landmark
	public struct InitDesc
	{
		public System.Action<DispQuestInfo> _onClickElem;
		public System.Action<DispQuestInfo> _onClickDetail;
	}
	/// <summary>
	/// Holds the click callbacks given to Init; InitElem passes this view's own handlers to each
	/// row, and those handlers call these callbacks.
	/// </summary>
	PastMapQuestScrollView.InitDesc _initdesc;
	/// <summary>
	/// The list from the last Refresh, in row order, so row index i matches _diInfoList[i]; it is
	/// null after a reset.
	/// </summary>
	List<DispQuestInfo> _diInfoList;
	/////////////////////////////////////////////////////////////////////////////////////////////////
	/// method
	public void EnableButtonAll( bool b )
	{
		if( _elemList == null ){ return; }
		_elemList.ForEach( p => {
			if( p != null ){ p.EnableButton(b); }
		} );
	}
	public void PlayEffectStepStory( int idx )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			elem.PlayEffectStepStory();
		}
	}
	/// <summary>
	/// A missing row counts as finished, so a caller polling this for a bad index never waits
	/// forever.
	/// </summary>
	public bool IsDoneEffectStepStory( int idx )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			return elem.IsDoneEffectStepStory();
		}
		return true;
	}
	/// <summary>
	/// Walks every created row, not just the one last played, so any effect still running is
	/// removed.
	/// </summary>
	public void DestroyEffectStepStory()
	{
		for( int i = 0; i < _elemList.Count; ++i )
		{
			MapQuestListElem elem = GetElem(i);
			if( elem != null )
			{
				elem.DestroyEffectStepStory();
			}
		}
	}
	/// <summary>
	/// Shows one step more than the stored data without changing the data; for example, _stepNow 2
	/// displays progress 3. Calling it twice for the same row still shows 3.
	/// </summary>
	public void IncrementMainProgress( int idx )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem == null ){ return; }

		// Row and data index are checked separately, because the row list and data list could
		// differ in length.
		if( idx < 0 || _diInfoList.Count <= idx ){ return; }
		DispQuestInfo diInfo = _diInfoList[idx];

		if( diInfo == null ){ return; }

		elem.SetProgressForMain( diInfo._stepNow + 1 );
	}
	public void PlayEffectRankup( int idx, QuestCurrent.Rank cur )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			elem.PlayEffectRankup( cur );
		}
	}
	public bool IsDoneEffectRankup(int idx)
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			return elem.IsDoneEffectRankup();
		}
		return true;
	}
	public void DestroyEffectRankup()
	{
		for( int i = 0; i < _elemList.Count; ++i )
		{
			MapQuestListElem elem = GetElem(i);
			if( elem != null )
			{
				elem.DestroyEffectRankup();
			}
		}
	}
	public void SetResultRank( int idx, QuestCurrent.Rank rank )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			elem.SetProgressFree(rank);
		}
	}
	public void PlayEffectFragmentUP( int idx )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			elem.PlayEffectFragmentUP();
		}
	}
	/// <summary>
	/// As with the other IsDone checks, a missing row reports done.
	/// </summary>
	public bool IsDoneEffectFragmentUP(int idx)
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			return elem.IsDoneEffectFragmentUP();
		}
		return true;
	}
	public void DestroyEffectFragmentUP()
	{
		for( int i = 0; i < _elemList.Count; ++i )
		{
			MapQuestListElem elem = GetElem(i);
			if( elem != null )
			{
				elem.DestroyEffectFragmentUP();
			}
		}
	}
	public void SetFragmentTotal( int idx, int own, int max )
	{
		MapQuestListElem elem = GetElem(idx);
		if( elem != null )
		{
			elem.SetFragmentTotal( own, max );
		}
	}
	/// リソースのプレハブのパスを返す
	protected override string GetResPath()
	{
		return "2D_WC/Prefab/Map/Quest/MapQuestListElem";
	}
	/// <summary>
	/// Each row is named from its index, zero-padded to two digits (index 3 gives "elem03"), and
	/// given its index so its clicks report back which row was hit.
	/// </summary>
	protected override void InitElem( int idx )
	{
		base.InitElem(idx);
		MapQuestListElem elem = GetElem(idx);
		elem.name = string.Format( "elem{0:D2}", idx );

		MapQuestListElem.InitDesc init;
		init = new MapQuestListElem.InitDesc();
		init._index = idx;
		init._onClickElem = OnClickElem;
		init._onClickDetail = OnClickDetail;
		elem.Init(init);
	}
	public void Init( PastMapQuestScrollView.InitDesc desc )
	{
		_initdesc = desc; //ここで展開する方が都合がいいこともあるので
	}
	/// <summary>
	/// Passing null clears every row and the child objects under the grid instead of building an
	/// empty list.
	/// </summary>
	public void Refresh( List<DispQuestInfo> diInfoList )
	{
		_diInfoList = diInfoList;
		if( diInfoList == null )
		{
			//reset
			NGUITools.DestroyChildren(_uiGrid.transform);
			_elemList.Clear();
			return;
		}
		int n = diInfoList.Count;
		// Rows must exist before the loop, because GetElem(i) is read without a null check.
		CreateScrollView(n);

		for( int i = 0; i < n; ++i )
		{
			DispQuestInfo diInfo = diInfoList[i];
			MapQuestListElem elem = GetElem(i);
			elem.Refresh(diInfo);
		}
	}
	/// <summary>
	/// Turns a row index into its data item from the last Refresh before calling the outer
	/// callback; nothing happens if no callback was set.
	/// </summary>
	void OnClickElem( int idx )
	{
		if( _initdesc._onClickElem != null )
		{
			DispQuestInfo diInfo = _diInfoList[idx];
			_initdesc._onClickElem(diInfo);
		}
	}
	void OnClickDetail( int idx )
	{
		if( _initdesc._onClickDetail != null )
		{
			DispQuestInfo diInfo = _diInfoList[idx];
			_initdesc._onClickDetail(diInfo);
		}
	}
}
