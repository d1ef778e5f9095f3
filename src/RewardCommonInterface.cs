/*
 * Scene singleton that holds the shared reward widgets: three RewardCommonAnim controllers, the
 * screen and skip buttons, the newcomer texture, and the message label and two textures for
 * Shimatora. Every static accessor first checks Exists(), so callers can use it when no instance
 * is loaded. Getters then return null and setters do nothing. Reset finds each widget by object
 * name and child path in the scene, so renaming those objects breaks the lookups.
 */
using UnityEngine;

public class RewardCommonInterface : SingletonMonoBehaviour<RewardCommonInterface> {

	public enum ShimatoraType {
		Nya,
		Tsuwamono,
	}

	[SerializeField]
	RewardCommonAnim	mAnimCtrTextRare = null;

	[SerializeField]
	RewardCommonAnim	mAnimCtrNewcommer = null;

	[SerializeField]
	RewardCommonAnim	mAnimCtrShimatora = null;

	[SerializeField]
	GameObject			mGoScreenButton = null;

	[SerializeField]
	UITexture			mTexNewCommer = null;

	[SerializeField]
	GameObject			mGoSkipButton = null;

	[SerializeField]
	UILabel				mLabelShimatoraMessage = null;

	[SerializeField]
	UITexture			mTexShimatoraNya = null;

	[SerializeField]
	UITexture			mTexShimatoraTsuwamono = null;

	public static RewardCommonAnim GetTextRare() {
		return Exists() ? Instance.mAnimCtrTextRare : null;
	}

	public static RewardCommonAnim GetNewcommer() {
		return Exists() ? Instance.mAnimCtrNewcommer : null;
	}

	public static RewardCommonAnim GetShimatora() {
		return Exists() ? Instance.mAnimCtrShimatora : null;
	}

	public static void EnableScreenButton(bool b) {
		if(Exists()) {
			WidgetUtil.SafeSetActive(Instance.mGoScreenButton, b);
		}
	}

	public static void SetTexNewCommer(string assetName) {
		if(Exists() && Instance.mTexNewCommer != null) {
			TextureManager.ApplyTo(Instance.mTexNewCommer, assetName, true);
		}
	}

	public static void EnableSkipButton(bool b) {
		if(Exists()) {
			WidgetUtil.SafeSetActive(Instance.mGoSkipButton, b);
		}
	}

	public static void SetShimatoraMessage(string sz) {
		if(Exists()) {
			WidgetUtil.SafeSetLabel(Instance.mLabelShimatoraMessage, sz);
		}
	}

	/// <summary>
	/// Shows exactly one of the two textures: Nya enables the first and any other type enables
	/// Tsuwamono.
	/// </summary>
	public static void EnableShimatoraTex(ShimatoraType e) {
		if(Exists()) {
			bool b = (e == ShimatoraType.Nya);
			WidgetUtil.SafeEnableWidget(Instance.mTexShimatoraNya, b);
			WidgetUtil.SafeEnableWidget(Instance.mTexShimatoraTsuwamono, !b);
		}
	}

	void Reset() {
		GameObject goRareInfo = GameObject.Find("Panel_RareInfo");
		mAnimCtrTextRare = WidgetUtil.GetComponentWarn<RewardCommonAnim>(goRareInfo);

		GameObject goNewComer = GameObject.Find("null_newCommer");
		mAnimCtrNewcommer = WidgetUtil.GetComponentWarn<RewardCommonAnim>(goNewComer);

		GameObject goShimatora = GameObject.Find("Null_simatora");
		mAnimCtrShimatora = WidgetUtil.GetComponentWarn<RewardCommonAnim>(goShimatora);

		mGoScreenButton = GameObject.Find("PanelScreenButton");

		goNewComer = GameObject.Find("null_newCommer");
		mTexNewCommer = WidgetUtil.FindChildByPath<UITexture>(goNewComer.transform, "Panel_NewComer/Panel_hero/Texture_hero");

		mGoSkipButton = GameObject.Find("Panel_ButtonSkip");

		goShimatora = GameObject.Find("Panel_ballon");
		mLabelShimatoraMessage = WidgetUtil.FindChildByPath<UILabel>(goShimatora.transform, "Label");

		goShimatora = GameObject.Find("Panel_simatora");
		mTexShimatoraNya = WidgetUtil.FindChildByPath<UITexture>(goShimatora.transform, "Panel_simatora/Texture");

		mTexShimatoraTsuwamono = WidgetUtil.FindChildByPath<UITexture>(goShimatora.transform, "Panel_simatora/TextureTsuwamono");
	}
}
