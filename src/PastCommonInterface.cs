/*
 * Scene-wide access point for the past-map header parts. Each static accessor returns null when no
 * instance exists instead of touching Instance, and EnablePanelHeaderGuide then does nothing.
 */
using UnityEngine;

public class PastCommonInterface : SingletonMonoBehaviour<PastCommonInterface> {

	[SerializeField] private PastSelectPlaceScrollView mSelectPlaceScrollView;
	[SerializeField] private PastShimatoraGuide mShimatoraGuide;
	[SerializeField] private GameObject mGoBack;
	[SerializeField] private UIPanel mPanelHeaderGuide;

	public static PastSelectPlaceScrollView _selectPlaceScrollView {
		get {
			return Exists() ? Instance.mSelectPlaceScrollView : null;
		}
	}

	public static PastShimatoraGuide _shimatoraGuide {
		get {
			return Exists() ? Instance.mShimatoraGuide : null;
		}
	}

	public static GameObject _goBack {
		get {
			return Exists() ? Instance.mGoBack : null;
		}
	}

	public static void EnablePanelHeaderGuide(bool b) {
		if(Exists()) {
			UIPanel panel = Instance.mPanelHeaderGuide;
			if(panel != null) {
				panel.enabled = b;
			}
		}
	}

	/// <summary>
	/// Editor reset: takes the scroll view and guide from anywhere in the scene, and the back
	/// button and header panel from this object's children.
	/// </summary>
	private void Reset() {
		mSelectPlaceScrollView = FindObjectOfType<PastSelectPlaceScrollView>();
		mShimatoraGuide = FindObjectOfType<PastShimatoraGuide>();
		mGoBack = WidgetUtil.FindChildGameObject(gameObject, "btnBack");
		mPanelHeaderGuide = WidgetUtil.FindChildByPath<UIPanel>(transform, "Panel_title");
	}
}
