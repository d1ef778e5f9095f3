/*
 * A scrolling present list backed by a fixed pool of row widgets that an endless grid recycles.
 * Refresh turns the given array into display entries in reverse order and clears the selection.
 * The grid then calls OnRefreshCallback to bind each pooled row to a data index. Row clicks come
 * back with that data index. A receive click forwards the matching PresentInfo to the owner. An
 * item click toggles its check state, up to a configured limit, keeps the selected list in step,
 * and reports the change. Init must run before clicks are forwarded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class PresentInfoList : BaseObject
{
	/// <summary>
	/// Number of pooled rows; the grid reuses these for any number of presents.
	/// </summary>
	private const int kElemTotal = 8;

	public struct InitDesc {
		//!< 受け取るを押した時の、コールバック
		public Action<PresentInfo> _onClicKPlate;
		
		//!< アイテムを選択した時のコールバック
		public Action<PresentInfo, bool> _onClickItem;
	}

	/// <summary>
	/// Display data worked out once per present in Refresh, so rebinding a recycled row needs no
	/// further lookups.
	/// </summary>
	public class ElemInfo {
		public PresentInfo _presentInfo = null;
		public string _showName = null;
		public string _assetbundleName = null;
		public string _assetbundlePath = null;
		public string _categoryIconLarge = null;
		public bool _isChecked = false;
	}

	// 本来の役割を持つスクロールビュー
	private UIScrollView _scrollView = null;
	
	private UIEndlessGrid _uiGrid = null;

	/// <summary>
	/// Indexed by the grid's wrap index in OnRefreshCallback.
	/// </summary>
	private List<PresentInfoItem> _elemList = new List<PresentInfoItem>();
	
	// プレゼント情報
	private List<ElemInfo> _infoList = new List<ElemInfo>();
	
	private PresentInfo[] _cachedPresentInfoArr = null;

	//! @brief	｢プレゼントを受け取る｣ボタンが押された時に行われるコールバック
	private InitDesc _initdesc;
	
	// チェックして選択されたプレゼント
	private List<PresentInfo> _selectedPresentInfoList = new List<PresentInfo>();
	public int GetSelectedPresentInfoTotal() { return _selectedPresentInfoList.Count; }
	/// <summary>
	/// Returns the live list rather than a copy; Refresh clears it.
	/// </summary>
	public List<PresentInfo> GetSelectedList() { return _selectedPresentInfoList; }

	// プレゼント全受取ボタンの有効・無効を切り替え
	public void EnablePlataButtonAll( bool b ) {
		_elemList.ForEach( p => p.EnablePlateButton( b ) );
	}

	public void Init( InitDesc desc ) {
		_initdesc = desc;
	}
	
	public void Bringin() {
		cachedGameObject.SetActive( true );

	}
	public void Dismiss() {
		cachedGameObject.SetActive( false );
	}

	/// <summary>
	/// Turns an absolute local y into the relative move MoveRelative expects; for example, at 100
	/// with a target of 250 the view moves by 150.
	/// </summary>
	public void ForceScroll( float y ) {
		float oriposy = _scrollView.transform.localPosition.y;
		float moveY = y - oriposy;

		_scrollView.MoveRelative( new Vector3( 0f, moveY, 0f ) );
	}
	
	public float GetCurrentScrollViewLocalY() {
		return _scrollView.transform.localPosition.y;
	}

	public void Refresh( PresentInfo[] arr ) {
		// A null array leaves the previous entries and selection untouched.
		if( arr == null ) { return; }

		_cachedPresentInfoArr = arr;

		// The selection is cleared because every new entry starts unchecked.
		_selectedPresentInfoList.Clear();
		
		_infoList.Clear();
		// With an array of three, _infoList becomes arr[2], arr[1], arr[0].
		for( int i = _cachedPresentInfoArr.Length - 1; i >= 0; i-- ) {
			PresentInfo present = _cachedPresentInfoArr[i];
			ElemInfo info = new ElemInfo();
			info._presentInfo = present;
			
			ItemDetail item = present.data;
			info._assetbundleName = ItemDetailParam.GetAssetbundleName( item );
			info._assetbundlePath = ItemDetailParam.GetAssetbundlePath( item.type );
			info._showName = ItemDetailParam.GetShowName( item );
			info._categoryIconLarge = ItemDetailParam.GetCategoryIconName( item, ItemDetailParam.IconType.Large );
			info._isChecked = false;

			_infoList.Add( info );
		}

		_uiGrid.totalElem = arr.Length;

		_uiGrid.SortAlphabetically();

		_scrollView.ResetPosition();

		// In the tutorial the list cannot be scrolled.
		if( SequenceManager.IsTutorial() ) {
			_scrollView.enabled = false;
		}
	}

	/// @brief	エレメントの初期化。
	private void Awake() {

		_scrollView = GetComponent<UIScrollView>();

		_uiGrid = GetComponentInChildren<UIEndlessGrid>();

		int maxElem = kElemTotal;

		// Hooked up before the rows exist so every later rebind goes through OnRefreshCallback.
		_uiGrid.onInitializeItem = OnRefreshCallback;
		Transform parentTrans = _uiGrid.GetComponent<Transform>();

		for( int i = 0; i < maxElem; ++i ) {
			var listElem = WidgetUtil.Create<PresentInfoItem>(PresentInfoItem.kResPath);
			WidgetUtil.Parent( listElem.cachedTransform, parentTrans, Vector3.zero, Quaternion.identity );
			// Two-digit names, so alphabetic and numeric order agree.
			listElem.name = i.ToString("D2");

			PresentInfoItem.InitDesc desc;
			desc._onClickPlate = OnClickPlate;
			desc._onClickItem = OnClickItem;

			listElem.Init( desc );
			_elemList.Add( listElem );
		}
	}

	/// @brief	各エレメントのスロット情報を及びデータを更新。
	void OnRefreshCallback( GameObject go, int wrapIdx, int realIdx ) {
		// wrapIdx picks the pooled row and realIdx the data entry; an out-of-range realIdx leaves
		// the row showing its old content.
		PresentInfoItem elem = _elemList[ wrapIdx ];
		if( 0 <= realIdx && realIdx < _infoList.Count ) {
			ElemInfo info = _infoList[realIdx];
			elem.Refresh( realIdx, info );
		}
	}

	// プレート「受け取る」ボタンをクリック
	private void OnClickPlate( int idx ) {
		if( _initdesc._onClicKPlate != null
		&& 0 <= idx && idx < _infoList.Count ) {
			ElemInfo info = _infoList[idx];
			_initdesc._onClicKPlate( info._presentInfo );
		}
	}

	// アイテムが選択された
	private void OnClickItem( int idx, PresentInfoItem elem ) {
		if( _initdesc._onClickItem != null
		&& 0 <= idx && idx < _infoList.Count ) {
			ElemInfo info = _infoList[idx];
			bool isChecked = !info._isChecked;

			if( isChecked ) {
				// Once the selection reaches config present_recv, a new check is refused and
				// nothing changes: no tick and no callback. With a limit of 10 and 10 selected, an
				// eleventh tap does nothing.
				if( _selectedPresentInfoList.Count >= DataManager.config.present_recv ) {
					return;
				}

				_selectedPresentInfoList.Add( info._presentInfo );
			}
			else {
				_selectedPresentInfoList.Remove( info._presentInfo );
			}

			elem.EnableCheck( isChecked );
			// The flag is kept on the entry so the row redraws correctly after recycling.
			info._isChecked = isChecked;

			_initdesc._onClickItem( info._presentInfo, isChecked );
		}
	}

	/// <summary>
	/// Finds the first card-type entry, then the active pooled row currently bound to it. It
	/// returns null if that entry is scrolled out of the pool, or if no card exists, since
	/// FindIndex then gives -1 and no row has that Index.
	/// </summary>
	public GameObject GetRevenantElem() {
		if( _infoList != null ) {
			int idx = _infoList.FindIndex( p => p._presentInfo != null && p._presentInfo.data != null && p._presentInfo.data.type == TreasureKind.card );
			if( _elemList != null ) {
				PresentInfoItem elem = _elemList.Find( p => p.gameObject.activeSelf && p.Index == idx );
				if( elem != null ) {
					return elem.gameObject;
				}
			}
		}

		return null;
	}
}
