/*
 * Shows one partner row in the scroll list: face icon, completion mark and friendship hearts.
 * Clicks and long presses are reported as the index given to Init, so the scroll view can map them
 * back to its data, and Refresh draws the row according to the entry type.
 */
using UnityEngine;

public class SearchSelectPartnerElem : BaseObject {
	public const string kResPath = "2D_WC/Prefab/Map/Search/SearchSelectPartnerElem";
	[SerializeField]
	private UISprite _spriteSelection;
	[SerializeField]
	private UISprite _spriteComplete;	// 完了
	[SerializeField]
	private TextureController _texCtrFace;
	[SerializeField]
	private UISprite[] _spriteFriendshipArr;
	
	private int _index;
	private System.Action<int> _onClickCallback;
	private System.Action<int> _onHoldCallback;
	
	/// <summary>
	/// A UIHoldEventTrigger must be on the same object, since its hold callback is set without a
	/// null check.
	/// </summary>
	public void Init(int idx, System.Action<int> callback, System.Action<int> onHoldCallback)
	{
		_index = idx;
		_onClickCallback = callback;
		_onHoldCallback = onHoldCallback;
		
		var tEvHoldTrigger = GetComponent<UIHoldEventTrigger>();
		tEvHoldTrigger._holdCallback = OnHoldElem;
	}
	
	public void EnableSelection(bool b)
	{
		WidgetUtil.SafeEnableWidget(_spriteSelection, b);
		if (b && _spriteSelection != null) {
			// 境界指定してるのでリセットの必要があるらしい
			var uits = _spriteSelection.GetComponent<UITweener>();
			// Setting tweenFactor to 0 before PlayForward restarts the highlight tween from its
			// beginning each time the row is selected.
			uits.tweenFactor = 0;
			uits.PlayForward();
		}
	}

	public void Refresh(DispSearchSelectPartner diInfo) {
		// Types other than Chara and Unknown leave the row unchanged.
		switch (diInfo._type) {
		case DispSearchSelectPartner.Type.Chara:
			RefreshChara(diInfo);
			break;
		case DispSearchSelectPartner.Type.Unknown:
			RefreshUnknown(diInfo);
			break;
		}
	}

	private void RefreshChara(DispSearchSelectPartner diInfo)
	{
		WidgetUtil.SafeEnableWidget(_spriteComplete, diInfo._bComplete);

		if (_texCtrFace != null) {
			// The icon file name comes from the character id; it is requested, then LoadWaitAndSet
			// applies it once it has loaded.
			var texFileName = TextureManager.GetLiveIconFileName(diInfo._cid);
			TextureManager.LoadLiveIconTexture(texFileName);
			_texCtrFace.LoadWaitAndSet(texFileName);
		}

		var lib = diInfo._liveCharaInfo;
		SearchUtil.SetFriendship(_spriteFriendshipArr, lib.lv, lib.disp_exp, lib.next_exp,
		                         SearchUtil.OptionFriendship.Small);
	}

	private void RefreshUnknown(DispSearchSelectPartner diInfo)
	{
		WidgetUtil.SafeEnableWidget(_spriteComplete, diInfo._bComplete);
		
		if (_texCtrFace != null) {
			var tex = WidgetUtil.ResLoad<Texture>("2D_WC/Texture/Character/live/relater_icon_blank");
			_texCtrFace.SetMainTexture(tex);
		}
		
		// Level 0 makes lv-1 equal -1, so no index matches the filled or current case and every
		// heart is hidden.
		SearchUtil.SetFriendship(_spriteFriendshipArr, 0, 0, 0,
		                         SearchUtil.OptionFriendship.Small);
	}

	private void OnClickElem()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if (_onClickCallback != null) {
			_onClickCallback(_index);
		}
	}
	
	private void OnHoldElem()
	{
		if (_onHoldCallback != null) {
			_onHoldCallback(_index);
		}
	}

	private void Reset()
	{
		_spriteSelection = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_eff");
		_spriteComplete = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_complete");
		_texCtrFace = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Texture");
        
        var tsfmNullComp = WidgetUtil.FindTransform(cachedTransform, "null_compatibility");
        if (tsfmNullComp != null)
        {
            // SetFriendship uses array position as heart order, so the filtered order from
            // GetComponentsInChildren decides which sprite is which heart.
            _spriteFriendshipArr = tsfmNullComp.gameObject.GetComponentsInChildren<UISprite>();
            //親の分抽出がかぶってるのを削除
            _spriteFriendshipArr = System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Where(_spriteFriendshipArr, p => p.name.StartsWith("Sprite_friendship_0"))
            );
        }

		// Clicks anywhere on the row object reach OnClickElem.
		RegisterEventTrigger.ClearAndSetClick(cachedGameObject, new EventDelegate(OnClickElem));
	}
}
