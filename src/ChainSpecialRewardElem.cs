/*
 * Displays one special reward in the chain list. Refresh shows its icon, name and got state, while
 * the Play, IsDone and Destroy effect methods manage a got-reward effect spawned as a child.
 * EnableNextArrow lets the list hide the arrow on its last element.
 */
using UnityEngine;

/// <summary>
/// 特別ボーナス
/// </summary>
public class ChainSpecialRewardElem : BaseObject
{
	#region
	const string kResPathEffect = "2D_WC/Prefab/Map/ChainStory/ChainSpecialRewardGet";
	public const string kResPath = "2D_WC/Prefab/Map/ChainStory/ChainSpecialRewardElem";
	#endregion // const


	#region variable
	[SerializeField]
	TextureController _texCtrReward;

	[SerializeField]
	UISprite _spriteReward;

	[SerializeField]
	UISprite _spriteNextArrow;

	[SerializeField]
	UILabel _labelName;

	[SerializeField]
	GameObject _goNullClear;

	/// <summary>
	/// Set by PlayEffectGotSpecialReward; while it is null, IsDoneEffectGotSpecialReward reports
	/// done.
	/// </summary>
	MapCommonEffect _gotEffect;
	#endregion // variable

	#region public method

	public void PlayEffectGotSpecialReward(bool bVisibleArrow)
	{
		// The effect is created under this element, and its own arrow child follows bVisibleArrow.
		_gotEffect = WidgetUtil.Create<MapCommonEffect>(kResPathEffect, cachedGameObject);

		GameObject nullArrowGo = WidgetUtil.FindChildGameObject(_gotEffect.cachedGameObject, "null_next_eff");
		WidgetUtil.SafeSetActive(nullArrowGo, bVisibleArrow);
	}

	public bool IsDoneEffectGotSpecialReward()
	{
		return (_gotEffect != null) ? (_gotEffect.IsDone()) : true;
	}

	public void DestroyEffectGotSpecialReward()
	{
		WcUtil.SafeDestroyGameObject(ref _gotEffect);
	}

	public void RefreshRewardIconDark()
	{
		SetColorReward(true);
	}

	public void RefreshClear()
	{
		WidgetUtil.SafeSetActive(_goNullClear, true);
	}

	public void Refresh(int id, TreasureKind kind, int val, bool bGot)
	{
		// Kinds with asset bundle textures use the texture and disable the sprite. Every other
		// kind disables the texture and uses a sprite icon chosen by kind and id.
		bool bExistAssetBundleTexture = ItemDetailParam.IsExistAssetbundleTexture(kind);
		if (_texCtrReward != null)
		{
			_texCtrReward.EnableUITexture(bExistAssetBundleTexture);
		}
		WidgetUtil.SafeEnableWidget(_spriteReward, !bExistAssetBundleTexture);

		if (bExistAssetBundleTexture)
		{
			if (_texCtrReward != null)
			{
				string texName = ItemDetailParam.GetAssetbundleName(kind, id);
				string bundlePath = ItemDetailParam.GetAssetbundlePath(kind);
				// The texture load is requested first, and the result is then handed to the
				// controller under the same name.
				TextureManager.LoadTexture(bundlePath, texName);
				_texCtrReward.LoadWaitAndSet(texName, null);
			}
		}
		else
		{
			string rewardSpriteName = ItemDetailParam.GetCategoryIconName(kind, (ItemCode)id, ItemDetailParam.IconType.Large);
			WidgetUtil.SafeSetSpriteName(_spriteReward, rewardSpriteName);
		}

		string str_for_get = string.Empty;
		str_for_get += MapUtil.GetShortRarityStr(kind, id);
		str_for_get += ItemDetailParam.GetShowName(kind, id, val);
		WidgetUtil.SafeSetLabel(_labelName, str_for_get);

		// A got reward shows the clear marker and the got tint; otherwise the marker is hidden and
		// the icon stays white.
		WidgetUtil.SafeSetActive(_goNullClear, bGot);

		SetColorReward(bGot);
	}

	public void EnableNextArrow(bool b)
	{
		WidgetUtil.SafeEnableWidget(_spriteNextArrow, b);
	}
	#endregion // method

	#region private method
	/// <summary>
	/// Applies the tint to both icon widgets and skips either one that is unassigned, so it works
	/// whichever widget Refresh enabled.
	/// </summary>
	void SetColorReward(bool bGot)
	{
		Color rewardColor = bGot ? MapUtil.GetFloatColor(100, 112, 164) : Color.white;

		if (_texCtrReward != null)
		{
			WidgetUtil.SafeSetColorWidget(_texCtrReward._uiTex, rewardColor);
		}
		if (_spriteReward != null)
		{
			WidgetUtil.SafeSetColorWidget(_spriteReward, rewardColor);
		}
	}
	#endregion // method

	#region インスペクタ：呼び出しコールバック登録
	/// <summary>
	/// Looks up the widgets by child path when the component is reset in the editor.
	/// </summary>
	void Reset()
	{
		_texCtrReward = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_Reward/Texture");
		_spriteReward = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_Reward/Sprite_icon");
		_spriteNextArrow = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_next");
		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_Reward/Label");

		_goNullClear = WidgetUtil.FindChildGameObject(cachedGameObject, "null_RewardGet");
	}
	#endregion
}
