/*
 * Yes/no popup that shows the ticket count before and after spending 3 and loads a face and a
 * background texture. CoMain tweens the window in, enables the buttons, waits for Yes, No or the
 * Android back key, then disables the buttons and tweens out. Last, the callback is called with
 * true only for Yes.
 */
using UnityEngine;
using System.Collections;
using System;

public class SearchConfirmFortuneTelling : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Search/Panel_Fortune_Select";

	private enum ClickStatus
	{
		None,
		Yes,
		No,
	}

	[SerializeField]
	private UILabel _labelBefore = null;
	[SerializeField]
	private UILabel _labelAfter = null;

	[SerializeField]
	private TextureController[] _texCtrFaceArr = null;

	[SerializeField]
	private TextureController _texCtrBG = null;

	[SerializeField]
	private UITweener _tw = null;

	[SerializeField]
	private BoxCollider[] _btnColArr = null;

	/// <summary>
	/// Called once, after the close tween has finished.
	/// </summary>
	private Action<bool> _clickClbk;

	private ClickStatus _clickStatus = ClickStatus.None;

	public void InitAndBringin(Action<bool> clickClbk, int own)
	{
		_clickClbk = clickClbk;

		WidgetUtil.SafeSetLabel(_labelBefore, own.ToString());
		// For example, own = 5 shows 5 and 2. The value is not clamped, so own = 1 shows -2.
		WidgetUtil.SafeSetLabel(_labelAfter, (own-3).ToString() );

		if (_texCtrFaceArr!=null){
			// The face file is loaded once and set on every non-null face controller.
			string szFaceFileName = TextureManager.GetPartyCharaFaceFileName(11);
			TextureManager.LoadPartyCharaFace(szFaceFileName);
			
			foreach (var texCtrFace in _texCtrFaceArr){
				if (texCtrFace==null){
					continue;
				}
				texCtrFace.LoadWaitAndSet(szFaceFileName, null);
			}
		}

		if (_texCtrBG!=null){
			string szBgFileName = TextureManager.GetEventBGFileName(39);
			TextureManager.LoadEventBGTexture(szBgFileName);
			_texCtrBG.LoadWaitAndSet(szBgFileName, null);
		}

		StartCoroutine(CoMain());
	}

	private IEnumerator CoMain()
	{
		// Reset so that a repeated InitAndBringin waits for a new choice.
		_clickStatus = ClickStatus.None;

		_tw.PlayForward();

		//	Open中にクリックさせるのは酷なのでロック.
		EnableBtns(false);

		// Waits until the open tween reaches its end (factor 1).
		while( _tw.tweenFactor < 1.0f ){
			yield return null;
		}

		EnableBtns(true);
		while( _clickStatus==ClickStatus.None ){
			yield return null;
		}

		// Locks the buttons before closing so that a later click cannot change _clickStatus, and
		// so the result, during the reverse tween.
		EnableBtns(false);

		//	Play close ui.
		_tw.PlayReverse();

		while( _tw.tweenFactor > 0.0f ){
			yield return null;
		}

		if (_clickClbk!=null){
			_clickClbk(_clickStatus==ClickStatus.Yes);
		}
	}

	private void EnableBtns(bool b)
	{
		if (_btnColArr!=null){
			foreach( var col in _btnColArr ){
				if (col==null){
					continue;
				}
				col.enabled = b;
			}
		}
	}

	/// <summary>
	/// The back key counts only while no choice has been made. Pressing it during the open tween
	/// sets No, so CoMain stops waiting as soon as the tween ends.
	/// </summary>
	void Update()
	{
		//	Android のBackkeyチェック.
		if (_clickStatus==ClickStatus.None && SequenceManager.IsAndroidBack()){
			OnClickNo();
		}
	}

	void OnClickYes()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		_clickStatus = ClickStatus.Yes;
	}
	void OnClickNo()
	{
		Sound.SE.PlaySE("SE_CANCEL");

		_clickStatus = ClickStatus.No;
	}


	/// <summary>
	/// Wires the yes and no click handlers and collects their colliders, with index 0 for yes and 1
	/// for no, so EnableBtns can lock both.
	/// </summary>
	private void Reset()
	{
		_labelBefore = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_ticket_info/null_ticket/Label_Before");
		_labelAfter = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_ticket_info/null_ticket/Label_After");

		var goBtnYes = WidgetUtil.FindChildGameObject(cachedGameObject, "null_btn_yes");
		RegisterEventTrigger.ClearAndSetClick(goBtnYes, new EventDelegate(OnClickYes) );

		var goBtnNo = WidgetUtil.FindChildGameObject(cachedGameObject, "null_btn_no");
		RegisterEventTrigger.ClearAndSetClick(goBtnNo, new EventDelegate(OnClickNo) );


		_texCtrFaceArr = new TextureController[2];
		_texCtrFaceArr[0] = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Window/null_image/Texture");
		_texCtrFaceArr[1] = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Window/null_image/Texture_shadow");

		_tw = WidgetUtil.FindChildByPath<UITweener>(cachedTransform, "Window");

		_texCtrBG = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Window/null_image/Texture_BG");

		_btnColArr = new BoxCollider[2];
		_btnColArr[0] = goBtnYes.GetComponent<BoxCollider>();
		_btnColArr[1] = goBtnNo.GetComponent<BoxCollider>();

	}
}
