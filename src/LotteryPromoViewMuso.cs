/*
 * Shows one ability of a character in a status panel. Refresh chooses an ability ID and looks it
 * up; for a Musou ability it shows the Musou node, and for any other ability it shows the normal
 * node with a type icon and a background. It then loads the name and appeal textures, whose names
 * are built from that ID. Reset binds the widgets through child paths that depend on this object's
 * name, so one script serves the two layouts.
 */
using UnityEngine;

/// <summary>
/// 限定ガチャPromotion 幻影 装備武装 簡易/Detail  性能欄
/// </summary>
public class LotteryPromoViewMuso : BaseObject
{
	const string kEraNew = "LotteryPromoEraNew";
	const string kEventNew = "LotteryPromoEventNew";

	[SerializeField] GameObject _goNullMuso;
	[SerializeField] GameObject _goNullNormal;
	[SerializeField] UISprite _spriteAbilityType;
	[SerializeField] UISprite _spriteAbilityBG;

	[SerializeField] TextureController	_texCtrMusoAppeal;
	[SerializeField] TextureController _texCtrMusoName;

	/// <summary>
	/// 特定の武装を反映する
	/// </summary>
	/// <param name="param"></param>
	/// <param name="forceAbiID"></param>
	public void Refresh( heroCharaParameter param, int forceAbiID = 0 )
	{
		if ( param == null ) return;

		int[] ability_id_arr = param.ability_id;
		// Without an ability array the method stops before any widget changes.
		if ( ability_id_arr == null ) return;
		// A nonzero forceAbiID is used as given; otherwise the Musou ID is tried first. While the
		// ID is -1, the attack, action and field IDs are tried in that order. A forceAbiID of -1
		// therefore skips the Musou lookup and starts at attack.
		int abi_id =  forceAbiID;
		if ( abi_id == 0 )
		{
			abi_id = param.GetAbilityIDMusou();// 武装たちのID
		}
		if ( abi_id == -1 )
		{
			abi_id = param.GetAbilityIDAttack();
		}
		if ( abi_id == -1 )
		{
			abi_id = param.GetAbilityIDAction();
		}
		if ( abi_id == -1 )
		{
			abi_id = param.GetAbilityIDField();
		}
		abilityParameter abi_param = DataManager.ability.GetAbility( abi_id );
		// When no ability data is found, the panel keeps what it showed before.
		if ( abi_param == null ) return;


		// The two nodes are always toggled as a pair, so exactly one layout is visible.
		if ( abi_param.ability_type == AbilityType.Musou )
		{
			WidgetUtil.SafeSetActive( _goNullMuso, true );
			WidgetUtil.SafeSetActive( _goNullNormal, false );
		}
		else
		{
			WidgetUtil.SafeSetActive( _goNullMuso, false );
			WidgetUtil.SafeSetActive( _goNullNormal, true );

			string icon_str = GlobalUtil.GetAbilityTypeSpName( abi_param, true, false, true );
			WidgetUtil.SafeSetSpriteName( _spriteAbilityType, icon_str );
			string ability_bg = GetAbilityBGName( abi_param.ability_type);
			WidgetUtil.SafeSetSpriteName( _spriteAbilityBG, ability_bg );
		}

		if ( _texCtrMusoName != null )
		{
			// The ID is padded to five digits, so ID 123 gives gacha_ability_00123. The load is
			// requested first and the controller then waits for it before setting the texture.
			string texturename = string.Format( "gacha_ability_{0:D5}", abi_id );
			TextureManager.LoadLotteryBannerTexture( texturename );
			_texCtrMusoName.LoadWaitAndSet( texturename );
		}

		if ( _texCtrMusoAppeal != null )
		{
			string texturename = string.Format( "gacha_ability_text_{0:D5}", abi_id );
			TextureManager.LoadLotteryBannerTexture( texturename );
			_texCtrMusoAppeal.LoadWaitAndSet( texturename );
		}
	}

	/// <summary>
	/// Attack maps to 03 and Field to 04. Every other type, Action included, falls to 05; Refresh
	/// never passes Musou here.
	/// </summary>
	string GetAbilityBGName( AbilityType e )
	{
		if ( e == AbilityType.Attack )
		{
			return "GTY_Gui_panel_ability_03";
		}
		else
		if ( e == AbilityType.Field )
		{
			return "GTY_Gui_panel_ability_04";
		}
		else
		{	// とりあえず。アクションスキル用
			return "GTY_Gui_panel_ability_05";
		}
	}

	void Reset()
	{
		_goNullMuso = WidgetUtil.FindChildGameObject( cachedGameObject, "null_kakusei" );
		_goNullNormal = WidgetUtil.FindChildGameObject( cachedGameObject, "null_ability" );

		// Only the two known object names bind these four fields. Under any other name they stay
		// unset, and Refresh skips the textures because of its null checks.
		if ( name == kEraNew )
		{
			_spriteAbilityType = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_kakusei_A/null_ability/Sprite_Ability_icon" ) ;
			_spriteAbilityBG = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_kakusei_A/null_ability/Sprite_kakusei_base_A_02" );
			_texCtrMusoAppeal = WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Panel_status_kakusei_B/Texture_kakusei_hosoku" );
			_texCtrMusoName = WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Panel_status_kakusei_A/Texture_kakusei_text" );
		}
		else
		if ( name == kEventNew )
		{
			_spriteAbilityType = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Status_kakusei_A/null_ability/Sprite_ability_icon" );
			_spriteAbilityBG = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Status_kakusei_A/null_ability/Sprite_kakusei_base_A_02" );
			_texCtrMusoAppeal = WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Status_kakusei_B/Texture_kakusei_hosoku" );
			_texCtrMusoName = WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Status_kakusei_A/Texture_kakusei_text" );
		}
	}
}
