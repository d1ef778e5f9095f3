/*
 * Shows a yes/no confirmation popup that displays one friend through a helper info element,
 * reports the answer through a callback and then destroys itself. Show instantiates the prefab
 * under a parent and immediately calls Refresh. Refresh depends on Awake having already created
 * the HelperInfoElem under _goNull. Both answer handlers disable every button collider first, so a
 * second tap cannot fire the callback again.
 */
using System;
using UnityEngine;

public class FriendConfirmRegister : BaseObject
{
	private const string kResPath = "2D_WC/Prefab/Friend/FriendConfirmRegister";

	[SerializeField]
	private GameObject _goNull;
	[SerializeField]
	private BoxCollider[] _btnColArr;
	
	private Action<bool> _onClickCallback;
	private HelperInfoElem _helperInfoElem;

	#region Public Func
	/// <summary>
	/// The callback is stored by Refresh straight after creation, before any button can be clicked.
	/// </summary>
	public static void Show(Action<bool> func, FriendInfo friendInfo, GameObject goParent)
	{
		FriendConfirmRegister comp = WidgetUtil.Create<FriendConfirmRegister>(kResPath, goParent);
		comp.Refresh(func, friendInfo);
	}
	
	private	void	Refresh(Action<bool> func, FriendInfo friendInfo)
	{
		_onClickCallback = func;
		_helperInfoElem.Init(new HelperInfoElem.InitDesc());
		_helperInfoElem.Refresh(
				friendInfo,
				HelperInfoElem.Mode.FriendConfirmRegister
			);
	}
	#endregion

	#region Private Func

	private	void	EnableBtnAll(bool b)
	{
		if (_btnColArr != null) {
			foreach (BoxCollider btnCol in _btnColArr) {
				if (btnCol == null) {
					continue;
				}
				btnCol.enabled = b;
			}
		}
	}

	private void Awake()
	{
		// Refresh uses this field, so it must already be set when Show calls Refresh on the new
		// instance.
		_helperInfoElem = WidgetUtil.Create<HelperInfoElem>("2D_WC/Prefab/Map/Helper/HelperInfoElem", _goNull);
	}
	
	private	void	OnClickYes()
	{
		EnableBtnAll(false);
		Sound.SE.PlaySE("SE_FIX");
		if (_onClickCallback != null) {
			_onClickCallback(true);
		}
		// The callback runs before destruction, so the caller can still act while this popup
		// exists.
		GameObject.Destroy(cachedGameObject);
	}
	
	private	void	OnClickNo()
	{
		EnableBtnAll(false);
		Sound.SE.PlaySE("SE_CANCEL");
		if (_onClickCallback != null) {
			_onClickCallback(false);
		}
		GameObject.Destroy(cachedGameObject);
	}
	#endregion

	#region MonoBehaviour Event

	/// <summary>
	/// Unity calls Reset in the editor to fill the serialized fields and bind the buttons; collider
	/// index 0 is OK and index 1 is Cancel.
	/// </summary>
	private void	Reset()
	{
		 _goNull = WidgetUtil.FindChildGameObject(cachedGameObject, "null_friendElem");

		_btnColArr = new BoxCollider[2];
		_btnColArr[0] = WidgetUtil.FindChildByPath<BoxCollider>(cachedTransform, "PostWindow01/Null_Buttons/Button_OK");
		_btnColArr[1] = WidgetUtil.FindChildByPath<BoxCollider>(cachedTransform, "PostWindow01/Null_Buttons/Button_Cancel");

		GameObject go = null;

		go = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_OK");
		RegisterEventTrigger.ClearAndSetClick( go, new EventDelegate(OnClickYes) );

		go = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Cancel");
		RegisterEventTrigger.ClearAndSetClick( go, new EventDelegate(OnClickNo) );
	}
	#endregion
}
