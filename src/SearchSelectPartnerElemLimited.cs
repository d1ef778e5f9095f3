/*
 * Shows the limited-event button, loads its texture and forwards clicks to the callback from Init.
 * The button shows either a cleared state or a playable state, and while the event has not begun
 * the playable state also shows its start day.
 */
using UnityEngine;
using System;

public class SearchSelectPartnerElemLimited : BaseObject
{
	[SerializeField]
	private TextureController _texCtrBtn;
	[SerializeField]
	private TextureController _texCtrBtnShadow;
	[SerializeField]
	private GameObject _goLimitedNextDate;
	[SerializeField]
	private UILabel _labelKizunaLimitedNextDate;
	[SerializeField]
	private BoxCollider _btnCol;
	[SerializeField]
	private GameObject _goLimitedClear;
	
	private Action _onClickCallback;

	public void Init(Action callback)
	{
		_onClickCallback = callback;
	}

	public void Refresh(DispSearchLimitedIcon diInfo)
	{
		// Completion takes precedence: a complete event disables the button collider, otherwise
		// the collider is enabled again.
		if (diInfo._isComplete) {
			RefreshComplete();
		} else {
			RefreshPlaying(diInfo);
		}

		var texName = MapUtil.FindTexNameLimitedIcon();
		TextureManager.LoadSearchPlaceTexture(texName);
		if (_texCtrBtn != null) {
			_texCtrBtn.LoadWaitAndSet(texName);
		}
		if (_texCtrBtnShadow != null) {
			_texCtrBtnShadow.LoadWaitAndSet(texName);
		}
	}
	
	private void RefreshComplete()
	{
		WidgetUtil.SafeSetActive(_goLimitedClear, true);
		WidgetUtil.SafeSetActive(_goLimitedNextDate, false);
		if (_btnCol != null) {
			_btnCol.enabled = false;
		}
	}
	
	private void RefreshPlaying(DispSearchLimitedIcon diInfo)
	{
		WidgetUtil.SafeSetActive(_goLimitedClear, false);
		
		var qd = diInfo._qd;
		
		WidgetUtil.SafeSetActive(_goLimitedNextDate, false);
		// The date is hidden first and shown only while server time is before qd.start; month 3,
		// day 5 is shown as 3/5 with no zero padding.
		if (DataManager.getServerTime() < qd.start) {
			WidgetUtil.SafeSetActive(_goLimitedNextDate, true);
			var dt = DataManager.getDateTime(qd.start);
			WidgetUtil.SafeSetLabel(_labelKizunaLimitedNextDate, string.Format("{0}/{1}", dt.Month, dt.Day));
		}
		if (_btnCol != null) {
			// The button stays clickable even before the start time.
			_btnCol.enabled = true;
		}
	}
	
	private void OnClickElem() 
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if (_onClickCallback != null) {
			_onClickCallback();
		}
	}
	
	/// <summary>
	/// Finds the parts by child path and routes clicks on null_btn to OnClickElem.
	/// </summary>
	private void Reset()
	{
		_texCtrBtn = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_btn/Texture_btn");
		_texCtrBtnShadow = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_btn/Texture_shadow");
		_goLimitedNextDate = WidgetUtil.FindChildGameObject(cachedGameObject, "null_text");
		_labelKizunaLimitedNextDate = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_text/Label_Opening");
		_btnCol = WidgetUtil.FindChildByPath<BoxCollider>(cachedTransform, "null_btn");
		_goLimitedClear = WidgetUtil.FindChildGameObject(cachedGameObject, "null_clear");
		
		var goClick = WidgetUtil.FindChildGameObject(cachedGameObject, "null_btn");
		RegisterEventTrigger.ClearAndSetClick(goClick, new EventDelegate(OnClickElem));
	}
}
