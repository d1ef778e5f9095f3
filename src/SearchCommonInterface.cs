/*
 * Scene singleton that holds references to the shared search-screen widgets. Its static accessors
 * return null when no instance exists, so callers need not check for one. It also projects a 2D UI
 * anchor into 3D world space to get the target point for automatic scrolling.
 */
using UnityEngine;

public class SearchCommonInterface : SingletonMonoBehaviour<SearchCommonInterface>
{
	[SerializeField]
	private Transform mNullAutoScrollTarget = null;
	
	[SerializeField]
	private Transform mNullDragEnableCriteria = null;
	
	[SerializeField]
	private GameObject mGoBack = null;

	[SerializeField]
	private SearchSelectPartnerController mSelectPartnerCtr= null;

	[SerializeField]
	private SearchPlaceDetail mPlaceDetail = null;
	
	[SerializeField]
	private SearchPartnerDetail mPartnerDetail;

	[SerializeField]
	private UIPanel mPanelTitle = null;



	/// <summary>
	/// Stays Vector3.zero until RefreshAutoScrollDstOffset succeeds.
	/// </summary>
	private Vector3 _autoScrollDstOffset = Vector3.zero;


	public static GameObject _goBack { get{
		if (SingletonMonoBehaviour<SearchCommonInterface>.Exists()==false) return null;
		return SingletonMonoBehaviour<SearchCommonInterface>.Instance.mGoBack;
	}}
	public static SearchSelectPartnerController _selectPartnerCtr { get{
		if (SingletonMonoBehaviour<SearchCommonInterface>.Exists()==false) return null;
		return SingletonMonoBehaviour<SearchCommonInterface>.Instance.mSelectPartnerCtr;
	}}
	public static SearchPlaceDetail _placeDetail { get{
		if (SingletonMonoBehaviour<SearchCommonInterface>.Exists()==false) return null;
		return SingletonMonoBehaviour<SearchCommonInterface>.Instance.mPlaceDetail;
	}}
	public static SearchPartnerDetail _partnerDetail { get{
		if (SingletonMonoBehaviour<SearchCommonInterface>.Exists()==false) return null;
		return SingletonMonoBehaviour<SearchCommonInterface>.Instance.mPartnerDetail;
	}}
	
	public static void SetActivePanelTitle(bool b)
	{
		if (SingletonMonoBehaviour<SearchCommonInterface>.Exists()){
			UIPanel panel = SingletonMonoBehaviour<SearchCommonInterface>.Instance.mPanelTitle;
			if (panel!=null){
				panel.enabled = b;
			}
		}
	}



	/// <summary>
	/// GameObject.Find only returns active objects, so any named object that is inactive when Reset
	/// runs leaves its field unset.
	/// </summary>
	void Reset()
	{
		GameObject go = GameObject.Find("nullPlaceIconPosition");
		if (go!=null){
			mNullAutoScrollTarget = go.transform;
		}
		
		go = GameObject.Find("null_dragEnableCriteriaX");
		if (go!=null){
			mNullDragEnableCriteria = go.transform;
		}
		
		mGoBack = GameObject.Find("PanelBack");
		
		mPartnerDetail = WidgetUtil.GetComponentInChildrenWarn<SearchPartnerDetail>(this);
		mSelectPartnerCtr = WidgetUtil.GetComponentInChildrenWarn<SearchSelectPartnerController>(this);
		mPlaceDetail = WidgetUtil.GetComponentInChildrenWarn<SearchPlaceDetail>(this);
		
		go = GameObject.Find("Panel_title");
		if (go!=null){
			mPanelTitle = WidgetUtil.GetComponentWarn<UIPanel>(go);
		}
	}


	public Vector3 GetAutoScrollDstOffset()
	{
		return _autoScrollDstOffset;
	}

	/// <summary>
	/// Returns Vector3.zero when no criteria node is assigned.
	/// </summary>
	public Vector3 GetDragScrollCriteriaPos()
	{
		if (mNullDragEnableCriteria!=null){
			return mNullDragEnableCriteria.position;
		}
		return Vector3.zero;
	}


	/// <summary>
	/// Resetting to zero first means missing cameras or a missing target give zero rather than a
	/// stale value. The viewport point's z holds the distance from cam2d, and ViewportToWorldPoint
	/// uses that z as the distance in front of cam3d.
	/// </summary>
	public void RefreshAutoScrollDstOffset(Camera cam2d, Camera cam3d)
	{
		_autoScrollDstOffset = Vector3.zero;
		
		if (cam2d==null || cam3d==null) return;
		if (mNullAutoScrollTarget==null) return;
		
		
		Vector3 viewportPos = cam2d.WorldToViewportPoint(mNullAutoScrollTarget.position);
		_autoScrollDstOffset = cam3d.ViewportToWorldPoint(viewportPos);
	}

	
	/// <summary>
	/// Only the back object and the three detail or controller widgets are toggled; the title panel
	/// is handled separately by SetActivePanelTitle.
	/// </summary>
	public void SetActiveAll(bool b)
	{
		WidgetUtil.SafeSetActive(mGoBack, b);
		
		WidgetUtil.SafeSetActive(mPartnerDetail, b);
		
		WidgetUtil.SafeSetActive(mSelectPartnerCtr, b);
		
		WidgetUtil.SafeSetActive(mPlaceDetail, b);
	}
}
