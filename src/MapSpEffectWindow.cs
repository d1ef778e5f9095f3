/*
 * Window that lists special effects: Refresh sets the title texture and rebuilds the list, and the
 * close button plays a cancel sound and calls the callback given to Init. Without a callback from
 * Init, a close click only plays the sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapSpEffectWindow : BaseObject
{
	public struct InitDesc
	{
		public Action _closeClbk;
	}

	public const string kResPath = "2D_WC/Prefab/Common/SpEffectWindow";

	[SerializeField]
	private TextureController _texCtrTitle;

	[SerializeField]
	private MapSpEffectRevenantScrollView _revenantScrollView;

	private InitDesc _initdesc;

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public void Refresh(string texName, List<battleSpecialEffect> diList)
	{
		if (_texCtrTitle != null)
		{
			_texCtrTitle.LoadWaitAndSet(texName);
		}
		_revenantScrollView.Create(diList);
	}

	private void OnClickClose()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		if (_initdesc._closeClbk != null)
		{
			_initdesc._closeClbk();
		}
	}

	private void Reset()
	{
		_texCtrTitle = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Panel_Window/Texture_Title");
		_revenantScrollView = WidgetUtil.FindChildByPath<MapSpEffectRevenantScrollView>(cachedTransform, "Panel_Window/Null_List");
		GameObject obj = WidgetUtil.FindChildGameObject(cachedGameObject, "btn_Obj_Btn_Close");
		// Wires the close button in the editor, replacing any click handlers it already had.
		RegisterEventTrigger.ClearAndSetClick(obj, new EventDelegate(OnClickClose));
	}
}
