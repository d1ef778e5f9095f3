/*
 * Shows one era card. Refresh stores the area info and display mode, then loads the title and
 * banner for the area in Normal mode. In any other mode it hides the title and shows a fixed
 * locked banner. It also shows the main-story icon when the area holds a main quest. Taps reach
 * the SetClickCallback handler only in Normal mode, reported as the Init index. AreaId exposes the
 * stored area so TDEraScrollView.GetPanel can find cards by area.
 */
using System;
using UnityEngine;

public class TDEraElem : BaseObject, ScrollViewWithAutoScroll.IElem
{
	// プレファブのAssets/~/**.prefab部分
	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/TDEraElem";

	// Unityセットアップ項目ここから
	[SerializeField]
	private TextureController _texCtrTitle     = null;
	[SerializeField]
	private TextureController _texCtrBanner    = null;
	[SerializeField]
	private UISprite _spriteMainStory          = null;
	// Unityセットアップ項目ここまで

	private Action<int> _onClickElem           = null;
	private daAreaInfo _areaInfo               = null;
	private DispTDEraInfo.Mode _showMode       = DispTDEraInfo.Mode.Normal;
	private TDEraElem.InitDesc _initdesc;

	public void SetClickCallback(Action<int> a)
	{
		this._onClickElem = a;
	}

	//選択要素にフォーカスをあてる(Center On Centerが呼ばれる時に呼ぶ)
	public void SetFocus(bool b)
	{
	}



	public void Init(TDEraElem.InitDesc desc)
	{
		this._initdesc = desc;
	}

	public void Refresh(DispTDEraInfo diInfo)
	{
		// diInfo itself must be non-null; a null area keeps the previous data, mode and textures.
		if(diInfo._areaInfo == null)
		{
			return;
		}

		// データセット
		_areaInfo = diInfo._areaInfo;
		_showMode = diInfo._mode;

		// テクスチャセット
		if(_showMode == DispTDEraInfo.Mode.Normal)
		{
			SetTexture(_areaInfo.areaId);
		}
		else
		{
			SetLockTexture(_areaInfo.areaId);
		}

		// [メインストーリ袋アイコン]
		bool sub = MapUtil.IsContainMainQuest(_areaInfo.areaId);
		EnableMainStoryIcon(sub);
	}

	private void SetTexture(int areaID)
	{
		// ロード＆セット
		if (_texCtrTitle != null)
		{
			string texName = TextureManager.GetGadgetEraTitleFileName(areaID);
			TextureManager.LoadTimeleapTexture(texName);
			_texCtrTitle.LoadWaitAndSet(texName, null);
		}

		// ロード＆セット
		if (_texCtrBanner != null)
		{
			string texName = TextureManager.GetGadgetEraBannerFileName(areaID);
			TextureManager.LoadTimeleapTexture(texName);
			_texCtrBanner.LoadWaitAndSet(texName, null);
		}
	}

	private void SetLockTexture(int areaID)
	{
		WidgetUtil.SafeEnableWidget(_texCtrTitle, false);

		// 背景をロックしたものにする
		if (_texCtrBanner != null)
		{
			// The same locked banner is used for every area.
			string texName = "gdt_era_banner_0000";
			TextureManager.LoadTimeleapTexture(texName);
			_texCtrBanner.LoadWaitAndSet(texName);
		}
	}

	/// <summary>
	/// メインの未読 ! アイコン表示切り替え
	/// </summary>
	private void EnableMainStoryIcon(bool b)
	{
		if(_spriteMainStory != null)
		{
			_spriteMainStory.cachedGameObject.SetActive(b);
		}
	}

	public void OnClickElem()
	{
		// Locked cards still receive taps but play no sound and report nothing.
		if (_showMode == DispTDEraInfo.Mode.Normal)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			if (this._onClickElem != null)
			{
				this._onClickElem(this._initdesc._index);
			}
		}
	}

	public int AreaId
	{
		get
		{
			if(_areaInfo != null)
			{
				return _areaInfo.areaId;
			}
			// Returns 0 before any successful Refresh, so cards that were never filled all report
			// area 0.
			return 0;
		}
	}

	private void Reset()
	{
		// Unity calls Reset in the editor to bind these fields by child name.
		_texCtrTitle         = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "TextureEraTitle");
		_texCtrBanner        = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "TextureEraBanner");
		_spriteMainStory     = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "SpriteMainStory");
	}

	public struct InitDesc
	{
		public int _index;
	}
}
