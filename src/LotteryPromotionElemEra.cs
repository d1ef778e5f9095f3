/*
 * Builds the promotion screen for a limited gacha. RefreshAndPlay fills the box contents, the
 * banner and title textures keyed by gacha ID, and the card and standing-art textures from the
 * gacha's SSR card list. It caches up to four hero parameters and restarts a looping two-clip
 * animation. Animation events, passed on by LotteryPromotionAnim, call RefreshOneDetail with an
 * index to show that cached hero's name, role, stats, ability icons and Musou panel. Init stores
 * the callback that the reset button runs after its sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ガチャPromotion 即当りイベント告知用のPromotion画面
/// 即当りイベント＝限定ガチャ
/// </summary>
public class LotteryPromotionElemEra : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryPromoEra";
	const string kAnim0 = "LotteryBanner_Op_Box_card";
	const string kAnim1 = "LotteryBanner_Op_Box_chara";
	[SerializeField] UIPanel _panelRoot;
	[SerializeField] LotteryPromotionEraBoxContents _boxContents;
	[SerializeField] private Animation	_animCtr;
	[SerializeField] TextureController _texCtrGachaName;
	[SerializeField] TextureController _texCtrBanner;
	[SerializeField] TextureController[] _texCtrRevenantCardArr;
	[SerializeField] TextureController[] _texCtrRevenantStandArr;
	[SerializeField] UILabel _labelName;
	[SerializeField] UILabel _labelRollExplanation;
	[SerializeField] UILabel _labelHP;
	[SerializeField] UILabel _labelATK;
	[SerializeField] UISprite[] _spriteAbiMaskArr;
	[SerializeField] UISprite _spriteRollType;
	[SerializeField] LotteryPromoViewMuso _viewMuso;

	public struct InitDesc
	{
		public Action _onClickReset;
	}

	heroCharaParameter[] _heroParamArr;
	System.Collections.IEnumerator _coEffect;
	InitDesc _initdesc;

	public void SetActiveImpl( bool b )
	{
		// Only the panel alpha changes, so the object stays active and its animation coroutine
		// keeps running while hidden.
		WidgetUtil.SafeSetAlphaWidget( _panelRoot, b ? 1.0f : 0.0f );
	}

	/// <summary>
	/// 初期化
	/// Prefabから生成したときに一度だけ呼ぶ
	/// </summary>
	/// <param name="init"></param>
	public void Init( InitDesc init )
	{
		// The callback kept here is the one OnClickReset later invokes; before Init it is null and
		// the click only plays the sound.
		_initdesc = init;
	}

	/// <summary>
	/// ガチャ情報を表示する
	/// </summary>
	/// <param name="gachaInfo"></param>
	public void RefreshAndPlay( GachaInfo gachaInfo, DispLotteryCache dispLotteryCache )
	{
		if ( gachaInfo == null || dispLotteryCache == null) return;

		if ( _boxContents != null )
		{
			var boxc = dispLotteryCache.GetBoxContents( gachaInfo.gacha_id );
			_boxContents.Refresh( boxc );
		}

		if ( _texCtrBanner != null )
		{
			// The gacha ID is padded to four digits, so gacha 12 gives gacha_history_bg_0012.
			string texturename = string.Format( "gacha_history_bg_{0:D4}", gachaInfo.gacha_id );
			TextureManager.LoadLotteryBannerTexture( texturename );
			// The old texture is cleared first, so the previous gacha's banner is not shown while
			// the new one loads.
			_texCtrBanner.SetMainTexture( null );
			_texCtrBanner.LoadWaitAndSet( texturename );
		}

		if ( _texCtrGachaName != null )
		{
			string texturename = string.Format( "gacha_history_title_{0:D4}", gachaInfo.gacha_id );
			TextureManager.LoadLotteryBannerTexture( texturename );
			_texCtrGachaName.LoadWaitAndSet( texturename );
		}

		MstGachaCardList cardlist = DataManager.gachainfo.FindSSRCardListForBox( gachaInfo.gacha_id, GachaInfo.LotteryType.Era );
		if ( cardlist != null )
		{
			var card_ary = cardlist.card_ary;
			if ( _texCtrRevenantCardArr != null )
			{
				for ( int i = 0; i < _texCtrRevenantCardArr.Length; i++ )
				{
					var texCtr = _texCtrRevenantCardArr[i];
					if ( texCtr == null ) continue;
					// Slots beyond the card count, or with null cards, are skipped and keep
					// whatever texture they had.
					if ( i >= card_ary.Length ) continue;
					var card = card_ary[i];
					if ( card == null ) continue;

					int cardID = card.id;
					string texturename = TextureManager.GetHeroCardFileName( cardID );
					TextureManager.LoadHeroCardTexture( texturename );
					texCtr.LoadWaitAndSet( texturename );
				}
			}

			if ( _texCtrRevenantStandArr != null )
			{
				for ( int i = 0; i < _texCtrRevenantStandArr.Length; i++ )
				{
					var texCtr = _texCtrRevenantStandArr[i];
					if ( texCtr == null ) continue;
					if ( i >= card_ary.Length ) continue;
					var card = card_ary[i];
					if ( card == null ) continue;

					int cardID = card.id;
					string texturename = TextureManager.GetPartyCharaStandFileName( cardID );
					TextureManager.LoadPartyCharaStand( texturename );
					texCtr.LoadWaitAndSet( texturename );
				}
			}

			// A fresh four-slot array is built on each call, and slots without a card stay null.
			// If the card list is null, the cache from the previous call is kept.
			_heroParamArr = new heroCharaParameter[4];
			for ( int i = 0; i < _heroParamArr.Length; i++ )
			{
				if ( i >= card_ary.Length ) continue;
				var card = card_ary[i];
				if ( card == null ) continue;
				int id = card.id;
				_heroParamArr[i] = DataManager.hero.get( id );
			}
		}

		// Any running loop is stopped first, so only one coroutine ever drives the animation.
		if ( _coEffect != null )
		{
			StopCoroutine( _coEffect );
			_coEffect = null;
		}
		_coEffect = CoEffect();
		StartCoroutine( _coEffect );
	}

	/// <summary>
	/// アニメ ループ
	/// </summary>
	/// <returns></returns>
	IEnumerator CoEffect()
	{
		if ( _animCtr == null ) yield break;

		// The card clip plays to its end, then the chara clip plays to its end, and one extra
		// frame passes before repeating. The loop ends only when it is stopped here or by Unity.
		while ( true )
		{
			_animCtr.Play( kAnim0 );
			while ( _animCtr.isPlaying ) yield return null;

			_animCtr.Play( kAnim1 );
			while ( _animCtr.isPlaying ) yield return null;
			yield return null;
		}
	}

	/// <summary>
	/// 特定のキャラ詳細に切り替える
	/// ガチャ画面対応用
	/// </summary>
	/// <param name="idx"></param>
	public void RefreshOneDetail( int idx )
	{
		if ( _heroParamArr == null) return;
		// Indexes outside 0 to 3 are ignored, and so are empty slots, because the private overload
		// returns on null.
		if ( 0 > idx || _heroParamArr.Length <= idx ) return;
		RefreshOneDetail( _heroParamArr[idx] );
	}

	/// <summary>
	/// 特定のキャラ詳細の表示切り替え
	/// </summary>
	/// <param name="param"></param>
	void RefreshOneDetail( heroCharaParameter param )
	{
		if ( param == null ) return;

		WidgetUtil.SafeSetLabel( _labelName, param.name );
		WidgetUtil.SafeSetSpriteName( _spriteRollType , LotteryUtil.GetRoleIconName( param.role_id ) );
		WidgetUtil.SafeSetLabel( _labelRollExplanation, param.role_text );
		// The role text takes a color chosen by role ID, alongside the matching role icon.
		WidgetUtil.SafeSetColorWidget( _labelRollExplanation, PartyRoleUtil.GetColorCode( param.role_id ) );
		WidgetUtil.SafeSetLabel( _labelHP, param.hpLimitBreakMax.ToString() ); 
		WidgetUtil.SafeSetLabel( _labelATK, param.atkLimitBreakMax.ToString() );

		int[] ability_id_arr = param.ability_id;
		// [0] に武装が入っている
		if ( ability_id_arr != null && _spriteAbiMaskArr != null )
		{
			var abi_ctrl = DataManager.ability;
			for ( int i = 0; i < ability_id_arr.Length; i++ )
			{
				// Abilities beyond the four mask sprites are not shown.
				if ( i < 0 || _spriteAbiMaskArr.Length <= i ) continue;
				UISprite spriteMask = _spriteAbiMaskArr[i];
				if ( spriteMask == null ) continue;

				int abi_id = ability_id_arr[i];
				string icon_str = null;
				// IDs 0 and -1 mean an empty slot. They leave the sprite name null, which clears
				// that icon.
				if ( abi_id != -1 && abi_id != 0 )
				{
					abilityParameter abi_param = abi_ctrl.GetAbility( abi_id );
					icon_str = GlobalUtil.GetAbilityTypeSpName( abi_param, true, false, true );
				}

				spriteMask.spriteName = icon_str;
			}
		}

		if ( _viewMuso != null ) _viewMuso.Refresh( param );
	}

	void OnClickReset()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if ( _initdesc._onClickReset != null ) _initdesc._onClickReset();
	}

	void Reset()
	{
		_panelRoot = WidgetUtil.GetComponentWarn<UIPanel>( this );
		_boxContents = WidgetUtil.GetComponentInChildrenWarn<LotteryPromotionEraBoxContents>( this );
		_animCtr = WidgetUtil.GetComponentWarn<Animation>( this );
		_texCtrBanner = WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Panel_BG/Texture_BG" ) ;
		_texCtrGachaName = WidgetUtil.FindChildByPath<TextureController>( cachedTransform, "Panel_Gacha Title/Texture_title" );

		GameObject btnReset = WidgetUtil.FindChildGameObject( cachedGameObject, "Btn_Reset" );
		// The reset button's click handlers are replaced with OnClickReset.
		RegisterEventTrigger.ClearAndSetClick( btnReset, new EventDelegate( OnClickReset ) );


		GameObject rootCardEvB = WidgetUtil.FindChildGameObject( cachedGameObject, "Panel_chara illust" );
		// GetComponentsInChildren returns hierarchy order, so child i shows card_ary[i].
		_texCtrRevenantStandArr = rootCardEvB.GetComponentsInChildren<TextureController>();
		GameObject rootCardEvA = WidgetUtil.FindChildGameObject( cachedGameObject, "Panel_chara card" );
		_texCtrRevenantCardArr = rootCardEvA.GetComponentsInChildren<TextureController>();
		_labelName = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_status_chara name/Label_chara name" ) ;
		_labelRollExplanation = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_status_chara name/Label_roll" );
		_labelHP = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_status_detail/Panel_detail_HP/Label_number_HP" );
		_labelATK = WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_status_detail/Panel_detail_ATK/Label_number_ATK" );

		// The slots are not in letter order: ability 1 goes to icon C and ability 2 to icon B.
		_spriteAbiMaskArr = new UISprite[4];
		_spriteAbiMaskArr[0] = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_detail/Panel_detail_Ability/Panel_icon_A/Sprite_icon_A" );
		_spriteAbiMaskArr[2] = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_detail/Panel_detail_Ability/Panel_icon_B/Sprite_icon_B" );
		_spriteAbiMaskArr[1] = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_detail/Panel_detail_Ability/Panel_icon_C/Sprite_icon_C" );
		_spriteAbiMaskArr[3] = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_detail/Panel_detail_Ability/Panel_icon_D/Sprite_icon_D" );
		_spriteRollType = WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "Panel_status_chara name/Sprite_roll icon" );

		// The Musou view is taken from this same object and refreshed after the detail fields are
		// set.
		_viewMuso = WidgetUtil.GetComponentWarn<LotteryPromoViewMuso>( this );
	}
}
