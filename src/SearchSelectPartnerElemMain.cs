/*
 * Main-quest entry beside the partner list. Clicks go through MapCommonButton with the index from
 * Init, and selection restarts a highlight tween as list rows do. Refresh always shows the icon
 * for character id 1, ignoring the entry passed in.
 */
using UnityEngine;

public class SearchSelectPartnerElemMain : BaseObject
{
	[SerializeField]
	private UISprite _spriteSelection;
	[SerializeField]
	private MapCommonButton _cmnBtn;
	[SerializeField]
	private TextureController _texCtrFace;
	
	public void Init(int idx, System.Action<int> callback)
	{
		if (_cmnBtn != null) {
			_cmnBtn.Init(callback, idx);
		}
	}

	public void EnableSelection(bool b)
	{
		WidgetUtil.SafeEnableWidget(_spriteSelection, b);
		if (b && _spriteSelection != null) {
			// 境界指定してるのでリセットの必要があるらしい
			var uits = _spriteSelection.GetComponent<UITweener>();
			uits.tweenFactor = 0;
			uits.PlayForward();
		}
	}
	
	public void Refresh(DispSearchSelectPartner diInfo)
	{
		if (_texCtrFace != null) {
			var texFileName = TextureManager.GetLiveIconFileName(1);
			TextureManager.LoadLiveIconTexture(texFileName);
			_texCtrFace.LoadWaitAndSet(texFileName);
		}
	}

	private void Reset()
	{
		_spriteSelection = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_eff");
		_cmnBtn = WidgetUtil.GetComponentInChildrenWarn<MapCommonButton>(this);
		_texCtrFace = WidgetUtil.GetComponentInChildrenWarn<TextureController>(this);
	}
}
