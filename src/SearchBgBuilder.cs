/*
 * Instantiates the background prefab from an asset bundle under this object. It then indexes the
 * Pos_N child nodes of its Pos_top node into a 15-slot array and caches the left and right
 * camera-limit transforms. GetPlacePos and EnablePlace read that array by place ID; an ID outside
 * 0 to 14, or an empty slot, gives Vector3.zero or no change.
 */
using UnityEngine;

public class SearchBgBuilder : BaseObject
{
	private const int kPlaceTotal = 15;

	private struct BuildingInfo
	{
		public MeshRenderer	_meshRenBuild;
	}
	private struct NullNodeInfo
	{
		public Transform _trBuildingNode;	//	Building root node.(Null).

		public GameObject _ring;
	}


	public Transform _trCameraLimitLeft {get; private set;}
	public Transform _trCameraLimitRight {get; private set;}

	/// <summary>
	/// The slot index is the number that follows "Pos_" in the node's name.
	/// </summary>
	private NullNodeInfo[] _nullNodeInfoList = new NullNodeInfo[kPlaceTotal];

	private const string kNullNodeKeyward = "Pos_";
	private const string kResPathBGModel = "Search/Prefab/sea_bg_01";
	public const string kResPath = "2D_WC/Prefab/Map/Search/SearchBgBuilder";

	public void SetActiveImpl(bool b)
	{
		cachedGameObject.SetActive(b);
	}


	public Vector3 GetPlacePos(int placeID)
	{
		if (placeID<0 || _nullNodeInfoList.Length<=placeID){
			return Vector3.zero;
		}
		Transform trNode = _nullNodeInfoList[placeID]._trBuildingNode;
		if (trNode!=null){
			return trNode.position;
		}
		return Vector3.zero;
	}
	public void EnablePlace(int placeID, bool b)
	{
		if (placeID<0 || _nullNodeInfoList.Length<=placeID){
			return;
		}
		GameObject goRing = _nullNodeInfoList[placeID]._ring;
		if (goRing!=null){
			goRing.SetActive(b);
		}
	}


	/// <summary>
	/// Needs the bundle object and its "sea_bg_01" child to exist; a missing child makes
	/// bg.gameObject throw a NullReferenceException.
	/// </summary>
	public void CreateBg()
	{
		
		//1.リソースの取得
		var obj = AssetBundleManager.Instance.GetObject(typeof(GameObject),"search_bg_001","Bundle/Prefab");
		//2.アタッチ
		GameObject root = Instantiate(obj) as GameObject;
		
		Transform rootTransform = root.transform;
		rootTransform.SetParent(this.cachedTransform);
		
		Transform bg = rootTransform.FindChild("sea_bg_01");
		GameObject goBg = bg.gameObject;
		
		
		FindAndCacheNullNodeAll(goBg);
		FindAndCacheCameraLimitation(goBg);
	}

	/// <summary>
	/// Only direct children of Pos_top are scanned. For example "Pos_07" becomes "07" and then 7,
	/// filling slot 7. A suffix that is not a number, or a number of 15 or more, is skipped, and a
	/// later duplicate ID overwrites the earlier one.
	/// </summary>
	private void FindAndCacheNullNodeAll(GameObject goRoot)
	{
		goRoot = WidgetUtil.FindChildGameObject(goRoot, "Pos_top");
		Transform parentNode = goRoot.transform;

		int total = parentNode.childCount;
		for (int i=0; i<total; ++i){

			Transform childNode = parentNode.GetChild(i);
			string szNodeName = childNode.name;
			if ( !IsNullNode(szNodeName) ){
				continue;
			}

			string szKeyward = SubStringBuildingKey(szNodeName);
			
			int tmpID = -1;
			if (int.TryParse(szKeyward, out tmpID)){

				if (0<=tmpID && tmpID<_nullNodeInfoList.Length){
					
					NullNodeInfo info = new NullNodeInfo();
					info._trBuildingNode = childNode;
					
					_nullNodeInfoList[tmpID] = info;
				}
			}

		}
	}

	/// <summary>
	/// If CameraLimit or either CL node is missing, the property stays null, and SearchDragBg then
	/// falls back to its constant bounds.
	/// </summary>
	private void FindAndCacheCameraLimitation(GameObject goRoot)
	{
		if (goRoot==null) return;
		
		goRoot = WidgetUtil.FindChildGameObject(goRoot, "CameraLimit");
		if (goRoot==null) return;
		
		Transform tr = goRoot.transform;
		_trCameraLimitLeft = WidgetUtil.FindChildByPath<Transform>(tr, "CL_L");
		_trCameraLimitRight = WidgetUtil.FindChildByPath<Transform>(tr, "CL_R");

	}
	private bool IsNullNode(string sz)
	{
		return sz.Contains(kNullNodeKeyward);
	}
	/// <summary>
	/// Matches "Pos_" anywhere in the name, so "Pos_12" gives "12" and "X_Pos_3" gives "3".
	/// </summary>
	private string SubStringBuildingKey(string sz)
	{
		int idx = sz.IndexOf(kNullNodeKeyward);
		if (idx==-1){
			return null;
		}
		return sz.Substring(idx+kNullNodeKeyward.Length);
	}
	

}
