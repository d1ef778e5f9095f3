/*
 * Loads an area's past-era map prefab and wires it into this screen. The front panel holding the
 * title goes under the title anchor, the rest of the map goes under the map base anchor, and
 * landmark icons are spawned on numbered building nodes. SetupMap runs in a fixed order: index the
 * nodes into slots, size the drag area from the slots in use, hide the placeholder pins and take
 * their atlas, then create one icon per place. Click routing, boss-battle effects and title tweens
 * all rely on the lists and arrays SetupMap stores.
 */
using System;
using System.Collections;
using UnityEngine;

public class MapPastBgBuilder : BaseObject {

	/// <summary>
	/// Number of building-node slots; a slot index comes from the node name and is matched against
	/// place IDs.
	/// </summary>
	private const int kPlaceTotal = 15;

	[SerializeField] private GameObject _goNullPastmapBack;
	[SerializeField] private GameObject _goNullPastmapFront;
	[SerializeField] private PastDragBg _dragBg;

	public class InitDesc {
		public int _areaID;
		public System.Collections.Generic.List<DispPastPlaceLandmarkInfo> _diInfoList;
		public System.Action<int> _onClickLandmark; // [ chapter_id ]
	}
	private InitDesc _initdesc;

	private struct NullNodeInfo {
		public Transform _trBuildingNode;
	}

	private System.Collections.Generic.List<PastPlaceIcon> _landmarkList = null;
	public UIAtlas _landmarkIconAtlas { get; private set; }

	private UIPanel[] _panelArr;
	private TweenAlpha _twAlpha;
	private TweenPosition[] _twPosArr;

	private NullNodeInfo[] _nullNodeArr = new NullNodeInfo[kPlaceTotal];

	private IEnumerator _coTweenTitle = null;

	/// <summary>
	/// Size of the box placed around each used slot when computing the drag area.
	/// </summary>
	private const int kTitleDispRange_W = 1200;
	private const int kTitleDispRange_H = 700;

	/// <summary>
	/// Restarts the title slide-in and stops any run still waiting, so two coroutines never drive
	/// the tweens at once; does nothing before a map is set up.
	/// </summary>
	public void PlayTitleAnim() {
		if(_twPosArr == null) {
			return;
		}
		if(_coTweenTitle != null) {
			StopCoroutine(_coTweenTitle);
		}
		_coTweenTitle = CoTweenTitle();
		StartCoroutine(_coTweenTitle);
	}

	/// <summary>
	/// Holds every position tween at its start pose, disabled, until the loading transition reports
	/// its Max state, then replays each from the beginning.
	/// </summary>
	private IEnumerator CoTweenTitle() {
		System.Array.ForEach(_twPosArr, p => {
			p.Sample(0.0f, isFinished: false);
			p.enabled = false;
		});

		while(SequenceManager.GetTransitionState() != LoadingTransition.TransitionState.Max) {
			yield return null;
		}
		System.Array.ForEach(_twPosArr, p => {
			p.ResetToBeginning();
			p.PlayForward();
		});
	}

	/// <summary>
	/// Fade-in plays the alpha tween backwards and fade-out plays it forwards.
	/// </summary>
	public void PlayTitleFadeIn() {
		if(_twAlpha != null) {
			_twAlpha.PlayReverse();
		}
	}

	public void PlayTitleFadeOut() {
		if(_twAlpha != null) {
			_twAlpha.PlayForward();
		}
	}

	public void HideBossBtlPinAndCircle(int placeID) {
		PastPlaceIcon landmark = GetLandmarkIcon(placeID);
		if(landmark == null) {
			return;
		}
		landmark.HideBossBtlPinAndCircle();
	}

	/// <summary>
	/// Coroutine: plays the landmark's boss-battle appearance with the matching place info, waits
	/// for it to finish, then refreshes the icon; it ends at once for a place with no icon.
	/// </summary>
	public System.Collections.IEnumerator CoEfAppearBossBtl(int placeID) {
		PastPlaceIcon landmark = GetLandmarkIcon(placeID);
		if(landmark == null) {
			yield break;
		}

		DispPastPlaceLandmarkInfo diInfo = _diPlaceInfoList.Find(p => {
			return p != null && p._placeID == placeID;
		});
		landmark.PlayAnimAppearBossBtl(diInfo);
		while(landmark.IsDoneAnimAppearBossBtl() == false) {
			yield return null;
		}

		landmark.RefreshAndPlay();
	}

	// (ActiveSelf) ではなくコンポーネントの有効/無効 ( isActiveAndEnabled / enabled ) で制御
	public void SetActiveImpl(bool b) {
		if(_panelArr != null) {
			foreach(UIPanel panel in _panelArr) {
				if(panel != null) {
					panel.enabled = b;
				}
			}
		}
	}

	public void EnableLandmarkCollision(bool b) {
		if(_landmarkList != null) {
			foreach(PastPlaceIcon landmark in _landmarkList) {
				if(landmark != null) {
					landmark.EnableBtn(b);
				}
			}
		}
	}

	/// <summary>
	/// Linear search over the created icons; returns null when no icon has that place ID.
	/// </summary>
	public PastPlaceIcon GetLandmarkIcon(int placeID) {
		foreach(PastPlaceIcon icon in _landmarkList) {
			if(icon.GetPlaceID() == placeID) {
				return icon;
			}
		}
		return null;
	}

	/// <summary>
	/// When the area has no map bundle nothing happens and earlier state stays in place.
	/// </summary>
	public void CreatePastmap(InitDesc desc) {
		_initdesc = desc;
		int areaID = desc._areaID;
		UnityEngine.Object resPastMap = MapUtil.GetBundlePastMap(areaID);
		if(resPastMap != null) {
			GameObject goInsMap = UnityEngine.Object.Instantiate(resPastMap) as GameObject;
			SetupMap(goInsMap, _initdesc._diInfoList);
		}
	}

	/// <summary>
	/// The icon list must exist before SetupMap, which clears and refills it.
	/// </summary>
	void Awake() {
		_landmarkList = new System.Collections.Generic.List<PastPlaceIcon>();
	}

	private System.Collections.Generic.List<DispPastPlaceLandmarkInfo> _diPlaceInfoList;
	void SetupMap(GameObject map_obj, System.Collections.Generic.List<DispPastPlaceLandmarkInfo> diInfoList) {
		_diPlaceInfoList = diInfoList;

		Transform trMapRoot = map_obj.GetComponent<Transform>();

		Transform trFrontPanel = trMapRoot.Find("FrontPanel");
		// [ Title BG ]
		_twPosArr = trFrontPanel.GetComponentsInChildren<TweenPosition>();
		_twAlpha = trFrontPanel.GetComponentInChildren<TweenAlpha>();
		
		// Panel 有効/無効制御
		_panelArr = map_obj.GetComponentsInChildren<UIPanel>();

		// Setup [ Front Panel ] Title BG
		{
			// Each anchor's old children are destroyed before the new part is attached, so
			// repeated setup does not stack maps.
			NGUITools.DestroyChildren(_goNullPastmapFront.GetComponent<Transform>());
			WidgetUtil.Parent(trFrontPanel, _goNullPastmapFront.GetComponent<Transform>());
			Transform include_title = trFrontPanel.Find("Panel_title/title");
			if(include_title != null) {
				include_title.localPosition = Vector3.zero;
			}
		}

		// Setup [ Back Panel ] null node (Landmark / styleA)
		NGUITools.DestroyChildren(_goNullPastmapBack.GetComponent<Transform>());
		WidgetUtil.Parent(trMapRoot, _goNullPastmapBack.GetComponent<Transform>());
		ProcCreateNullNode(trMapRoot);

		// Setup DragPanel limitArea
		ProcDragContentRect(trMapRoot, diInfoList, _nullNodeArr);

		// Landmark icon 差し替えの参考にするので、全Landmarkより先にPinを消す
		UIAtlas landmark_icon_atlas = null;
		// Each node's first sprite is its placement pin; every pin found is disabled, and the
		// atlas of the last one becomes the icon atlas.
		foreach(NullNodeInfo node in _nullNodeArr) {
			Transform trBuildingNode = node._trBuildingNode;
			if(trBuildingNode == null) {
				continue;
			}
			UISprite spr = trBuildingNode.GetComponentInChildren<UISprite>();
			if(spr == null) {
				continue;
			}
			// 位置情報用に置いておく設定Pinが邪魔なので無効
			spr.enabled = false;
			landmark_icon_atlas = spr.atlas;
		}
		_landmarkIconAtlas = landmark_icon_atlas;

		// Refresh Landmark
		_landmarkList.Clear();

		int total = diInfoList.Count;
		for(int i = 0; i < total; ++i) {

			DispPastPlaceLandmarkInfo diInfo = diInfoList[i];
			if(diInfo == null) {
				continue;
			}

			// _placeID indexes the 15-slot array directly, so it must lie in 0 to 14; places with
			// no node in this map are skipped.
			NullNodeInfo node = _nullNodeArr[diInfo._placeID];
			if(node._trBuildingNode == null) {
				continue;
			}

			// Passes the list position i rather than the icon count, so OnClickIcon maps back to
			// the same entry even when earlier entries were skipped.
			PastPlaceIcon icon = CreateAndSetupLandmark(i, node._trBuildingNode, diInfo, _initdesc._areaID, landmark_icon_atlas);
			_landmarkList.Add(icon);
		}
	}

	private void ProcCreateNullNode(Transform trMapRoot) {
		Transform tr_anchor = trMapRoot.Find("null_Landmark");
		if(tr_anchor == null) {
			return;
		}

		int total = tr_anchor.childCount;
		for(int i = 0; i < total; ++i) {
			Transform tr_parts = tr_anchor.GetChild(i);

			// Child names need at least seven characters, and the sixth and seventh give the slot.
			// A name with "07" there fills slot 7; non-numeric or out-of-range values are ignored.
			string name = tr_parts.name.Substring(5, 2);
			int idx = 0;
			if(int.TryParse(name, out idx) == false) {
				continue;
			}

			if(0 <= idx && idx < _nullNodeArr.Length) {
				NullNodeInfo node = new NullNodeInfo { _trBuildingNode = tr_parts };
				_nullNodeArr[idx] = node;
			}
		}
	}

	private void ProcDragContentRect(Transform trMapRoot, System.Collections.Generic.List<DispPastPlaceLandmarkInfo> diInfoList, NullNodeInfo[] nullNodeArr) {
		Transform tr_contentRect = trMapRoot.Find("BackPanel/contentRect");
		if(tr_contentRect == null) {
			return;
		}

		// The limit is the background texture's rectangle or, when no texture node exists, the BG
		// sprite's; otherwise it stays a zero-size box at the origin.
		Bounds limitBounds = new Bounds();
		Transform trTexBG = trMapRoot.Find("BackPanel/Texture_BG");
		if(trTexBG != null) {
			UITexture textureBG = trTexBG.GetComponent<UITexture>();
			if(textureBG != null) {
				limitBounds = new Bounds(textureBG.localCenter, textureBG.localSize);
			}
		}
		else {
			Transform trDataBG = trMapRoot.Find("BackPanel/BG"); // 大陸地図 (片方の画像サイズにあわせた)
			if(trDataBG != null) {
				UISprite spriteDataBG = trDataBG.GetComponent<UISprite>();
				if(spriteDataBG != null) {
					limitBounds = new Bounds(spriteDataBG.localCenter, spriteDataBG.localSize);
				}
			}
		}

		PastDragBg _dragPanel = _dragBg;
		if(_dragPanel == null) {
			return;
		}

		UIWidget widget = tr_contentRect.GetComponent<UIWidget>();
		if(widget == null) {
			return;
		}

		Bounds boundsRect = CreateApropriateRect(diInfoList, nullNodeArr, limitBounds);
		// Width and height are truncated to whole units by the int cast.
		widget.cachedTransform.localPosition = boundsRect.center;
		widget.width = (int)boundsRect.size.x;
		widget.height = (int)boundsRect.size.y;

		_dragPanel._contentRect = widget;
	}

	/// <summary>
	/// Unions a 1200 by 700 box centered on each used slot, then clips the union to the background.
	/// The union starts as an empty box at the origin, so the origin is always inside. One slot at
	/// (600, 0) gives x 0..1200 and y -350..350; a 2000 by 1000 background centered at the origin
	/// then clips x to 0..1000.
	/// </summary>
	private Bounds CreateApropriateRect(System.Collections.Generic.List<DispPastPlaceLandmarkInfo> diInfoList, NullNodeInfo[] nullNodeArr, Bounds limitBounds) {

		Bounds boundsRect = new Bounds();

		int total = diInfoList.Count;
		for(int i = 0; i < total; ++i) {

			DispPastPlaceLandmarkInfo diInfo = diInfoList[i];
			if(diInfo == null) {
				continue;
			}

			int placeIdx = diInfo._placeID;
			NullNodeInfo node = nullNodeArr[placeIdx];
			if(node._trBuildingNode == null) {
				continue;
			}

			// 矩形の中心を出現スロットで取得する
			Vector3 slotPos = node._trBuildingNode.localPosition;

			// 中心一致での範囲ではなく重なったところも含めた全体がBounds範囲となるように
			Bounds bounds = new Bounds(slotPos, new Vector3(kTitleDispRange_W, kTitleDispRange_H, 0));

			boundsRect.Encapsulate(bounds);
		}

		LimitBounds(ref boundsRect, limitBounds);

		return boundsRect;
	}

	/// <summary>
	/// Keeps only the overlap of src and limit on x and y; the z minimum and maximum become 0.
	/// </summary>
	private void LimitBounds(ref Bounds src, Bounds limit) {
		Vector3 limitMin = Vector3.zero;
		Vector3 limitMax = Vector3.zero;
		limitMin.x = Mathf.Max(src.min.x, limit.min.x);
		limitMax.x = Mathf.Min(src.max.x, limit.max.x);
		limitMin.y = Mathf.Max(src.min.y, limit.min.y);
		limitMax.y = Mathf.Min(src.max.y, limit.max.y);

		src.SetMinMax(limitMin, limitMax);
	}

	/// <summary>
	/// Instantiates the icon prefab under the building node and names it by place ID, such as
	/// Landmark_03. It then hands the icon the shared atlas, area and list index before showing the
	/// place state.
	/// </summary>
	private PastPlaceIcon CreateAndSetupLandmark(int idx, Transform trParent, DispPastPlaceLandmarkInfo diInfo, int areaID, UIAtlas uiAtlas) {
		const string kResPath = "2D_WC/Prefab/Map/Past/PastPlace";
		GameObject parentObj = trParent.gameObject;
		PastPlaceIcon landmark = WidgetUtil.Create<PastPlaceIcon>(kResPath, parentObj);
		landmark.name = string.Format("Landmark_{0:D2}", diInfo._placeID);
		WidgetUtil.Parent(landmark.cachedTransform, trParent);

		PastPlaceIcon.InitDesc initDesc = new PastPlaceIcon.InitDesc();
		initDesc._atlasLandmark = uiAtlas;
		initDesc._areaID = areaID;
		initDesc._index = idx;
		initDesc._onClickCallback = OnClickIcon;
		landmark.Init(initDesc);

		landmark.RefreshAndPlay(diInfo);

		return landmark;
	}

	/// <summary>
	/// idx is the diInfoList position given at creation; the handler receives that entry's place
	/// ID.
	/// </summary>
	private void OnClickIcon(int idx) {
		if(_initdesc._onClickLandmark != null) {
			DispPastPlaceLandmarkInfo diInfo = _diPlaceInfoList[idx];
			_initdesc._onClickLandmark(diInfo._placeID);
		}
	}

	/// <summary>
	/// Unity editor reset: fills the serialized references by finding the anchors and drag object
	/// under this object by name.
	/// </summary>
	private void Reset() {
		const string kNullPastmapBack = "Null_MapBase"; // 大陸地図
		_goNullPastmapBack = WidgetUtil.FindChildGameObject(cachedGameObject, kNullPastmapBack);

		const string kNullPastmapFront = "anchor_title"; // 大陸地図タイトル演出
		_goNullPastmapFront = WidgetUtil.FindChildGameObject(cachedGameObject, kNullPastmapFront);

		const string kPastDragBg = "MapDragObj";
		_dragBg = WidgetUtil.FindChildByPath<PastDragBg>(cachedTransform, kPastDragBg);
	}
}
