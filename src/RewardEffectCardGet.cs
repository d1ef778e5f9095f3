using UnityEngine;

/// <summary>
/// Holds the widgets of the card-get effect: its animation, card front and back textures, and the
/// new icon.
/// </summary>
public class RewardEffectCardGet : BaseObject {

	public const string	kResPath = "2D_WC/Prefab/Reward/Null_CardGet";

	[SerializeField]
	RewardCommonAnim	_animCtrGachaEffect = null;
	[SerializeField]
	UITexture			_texCard = null;
	[SerializeField]
	UITexture			_texCardBack = null;
	[SerializeField]
	GameObject			_goNewIcon = null;
	
	public RewardCommonAnim GetGachaEffect() {
		return _animCtrGachaEffect;
	}

	/// <summary>
	/// The front goes through TextureManager by asset name; the back at SetTexCardBack takes a
	/// Texture object directly.
	/// </summary>
	public void SetTexCard(string assetName) {
		if(_texCard != null) {
			TextureManager.ApplyTo(_texCard, assetName, false);
		}
	}

	public void SetTexCardBack(Texture tex) {
		if(_texCardBack != null) {
			_texCardBack.mainTexture = tex;
		}
	}

	public void EnableNewIcon(bool b) {
		_goNewIcon.SetActive(b);
	}

	public void StopAnim() {
		_animCtrGachaEffect.StopAnim();
	}

	/// <summary>
	/// Fills the fields from this object and fixed child paths.
	/// </summary>
	void Reset() {
		_animCtrGachaEffect = WidgetUtil.GetComponentWarn<RewardCommonAnim>(this);
		_texCard = WidgetUtil.FindChildByPath<UITexture>(this.cachedTransform, "Panel_card/Panel_card/Texture_hero");
		_texCardBack = WidgetUtil.FindChildByPath<UITexture>(this.cachedTransform, "Panel_card/Panel_card/Texture_card_back");
		_goNewIcon = WidgetUtil.FindChildGameObject(this.cachedGameObject, "icon_new");
	}
}
