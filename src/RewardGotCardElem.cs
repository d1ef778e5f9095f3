using UnityEngine;

/// <summary>
/// Shows one obtained card's face icon and New marker.
/// </summary>
public class RewardGotCardElem : BaseObject {

	[SerializeField]
		private UITexture	_uiTexFace = null;
	[SerializeField]
		private UISprite	_spriteNew = null;

	/// <summary>
	/// A null card hides the whole element; otherwise the icon comes from the card ID and the New
	/// sprite follows is_new.
	/// </summary>
	public void Refresh(CardInfo cardInfo) {
		if(cardInfo == null)
		{
			cachedGameObject.SetActive(false);
			return;
		}

		if(_uiTexFace != null)
		{
			string name = TextureManager.GetHeroIconFileName(cardInfo.ID);
			TextureManager.ApplyTo(_uiTexFace, name, false);
		}

		WidgetUtil.SafeEnableWidget(_spriteNew, cardInfo.is_new);
	}

	/// <summary>
	/// Keeps the New marker hidden until Refresh sets it.
	/// </summary>
	void Awake() {
		WidgetUtil.SafeEnableWidget(_spriteNew, false);
	}

	void Reset() {
		_uiTexFace = WidgetUtil.GetComponentInChildrenWarn<UITexture>(this);
		_spriteNew = WidgetUtil.GetComponentInChildrenWarn<UISprite>(this);
	}
}
