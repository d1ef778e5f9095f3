/*
 * Shows one chain-story card. Refresh loads a banner for the story ID and a title texture chosen
 * by category, then toggles the cleared and special-reward markers. Taps reach OnClickElem through
 * the event trigger that Reset wires up. They are reported as the index given in Init, through the
 * callback set by SetClickCallback.
 */
using System;
using UnityEngine;

public class TDChainElem : BaseObject, ScrollViewWithAutoScroll.IElem
{
	// プレファブのAssets/~/**.prefab部分
	public const string kResPath = "2D_WC/Prefab/Map/TimeDrive/TDChainElem";

	// Unityセットアップ項目ここから
	[SerializeField]
	private TextureController _texCtrTitle = null;

	[SerializeField]
	private TextureController _texCtrBanner = null;

	[SerializeField]
	private GameObject _goNullComplete = null;

	[SerializeField]
	private GameObject _goNullRewardComp = null;

	// Unityセットアップ項目ここまで

	private Action<int> _onClickElem = null;
	private TDChainElem.InitDesc _initdesc;

	public void SetClickCallback(Action<int> a)
	{
		this._onClickElem = a;
	}

	/// <summary>
	/// Indexed by the integer value of _category: 1 and 2 map to the two names and 0 maps to null;
	/// any other value falls outside the array.
	/// </summary>
	private static readonly string[] s_titleTexNameArr = new string[]
	{
		null, "opt_gdt_title_0000","opt_gdt_title_0008"
	};

	//選択要素にフォーカスをあてる(Center On Centerが呼ばれる時に呼ぶ)
	public void SetFocus(bool b)
	{
	}
	
	public void Init(TDChainElem.InitDesc desc)
	{
		this._initdesc = desc;
	}

	public void Refresh(DispTDChainStoryInfo diInfo)
	{
		// A null info leaves the card showing whatever it showed before.
		if (diInfo == null)
		{
			return;
		}
		// バナー作成
		SetBanner(diInfo._storyID);

		// タイトル表示
		if (_texCtrTitle != null)
		{
			string texName = s_titleTexNameArr[(int)diInfo._category];
			TextureManager.LoadTimeleapTexture(texName);
			_texCtrTitle.LoadWaitAndSet(texName, null);
		}

		// クリア表示。
		// SP報酬獲得表示
		WidgetUtil.SafeSetActive(_goNullComplete, diInfo._isCleared);
		WidgetUtil.SafeSetActive(_goNullRewardComp, diInfo._isCompSPReward);
	}

	private void SetBanner(int storyID)
	{
		string texName = TextureManager.GetChainStoryBannerFileName(storyID);
		if (_texCtrBanner != null)
		{
			TextureManager.LoadChainStoryTexture(texName);
			// The old banner is cleared first, so a reused card does not keep showing the previous
			// story's banner while the new one loads.
			_texCtrBanner.SetMainTexture(null);
			_texCtrBanner.LoadWaitAndSet(texName);
		}
	}

	private void OnClickElem()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if (this._onClickElem != null)
		{
			// Reports the list index, not the story ID; the owner maps the index back to its data.
			this._onClickElem(this._initdesc._index);
		}
	}

	private void Reset()
	{
		// Unity calls Reset in the editor; the fields are bound by child path, so renaming
		// children in the prefab breaks these lookups.
		_texCtrTitle = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "null_/TextureTitle");
		_texCtrBanner = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "null_/TextureBanner");
		_goNullComplete = WidgetUtil.FindChildGameObject(this.cachedGameObject, "SpriteClear");
		_goNullRewardComp = WidgetUtil.FindChildGameObject(this.cachedGameObject, "GET");
		RegisterEventTrigger.ClearAndSetClick(this.cachedGameObject, new EventDelegate(OnClickElem));
	}

	public struct InitDesc
	{
		public int _index;
	}
}
