/*
 * One row in the past-place select list; it shows the place name, an enabled state and, depending
 * on the mode, a boss-name strip or a small icon. In boss mode with two or more heroes, a
 * coroutine cycles the boss name: it fades the label out, swaps the text, and slides it back in.
 * Refresh stops any running cycle and restores the label before it sets up the new mode, so
 * reusing a row never leaves two cycles running. Clicks report the row index from Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PastSelectPlaceElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Past/PastSelectPlaceElem";
	public struct InitDesc
	{
		public int _index;
		public System.Action<int> _onClickBtn;
	}
	PastSelectPlaceElem.InitDesc _initdesc;
	[SerializeField]
	UILabel _labelPlaceName;
	[SerializeField]
	NGUIButtonColorRecursive _btnColor;
	[SerializeField]
	GameObject _goNullBossBattle;
	[SerializeField]
	UILabel _labelBossName;
	[SerializeField]
	UISprite _spriteBossNameBG;
	[SerializeField]
	TweenPosition _twForIN;
	[SerializeField]
	TweenAlpha _twForOut;
	[SerializeField]
	UISprite _spriteMiniIcon;

	/// <summary>
	/// Handle to the running name cycle, kept so Refresh can stop it; it is null when no cycle is
	/// running.
	/// </summary>
	System.Collections.IEnumerator _coBossNameScroll; //名前ローテーションコール

	public void Init( PastSelectPlaceElem.InitDesc desc )
	{
		_initdesc = desc;
	}
	public void Refresh( DispPastPlaceSelectInfo diInfo )
	{
		EnableButton( diInfo._enable );
		WidgetUtil.SafeSetLabel( _labelPlaceName, diInfo._name );

		// A cycle stopped partway may leave the label faded, so the fade is disabled and alpha is
		// set back to 1.
		if( _coBossNameScroll != null )
		{
			StopCoroutine(_coBossNameScroll); _coBossNameScroll = null;
			if( _twForOut != null ){ _twForOut.enabled = false; }
			if( _labelBossName != null ){ _labelBossName.alpha = 1.0f; }
		}
		// FreeBoss reads heroArr[0] directly, so this mode needs at least one hero. Only one hero
		// shows a fixed name; two or more start the cycle.
		if( diInfo._mode == DispPastPlaceSelectInfo.Mode.FreeBoss )
		{
			var heroArr = diInfo._heroArr;
			WidgetUtil.SafeEnableWidget( _labelBossName, true );
			WidgetUtil.SafeEnableWidget( _spriteBossNameBG, true );
			WidgetUtil.SafeEnableWidget( _spriteMiniIcon, true );
			SetBossName( heroArr[0] );
			if( 2 <= heroArr.Length )
			{
				_coBossNameScroll = CoBossNameLoop( heroArr );
				StartCoroutine( _coBossNameScroll );
			}
			WidgetUtil.SafeSetSpriteName( _spriteMiniIcon, "MAP_Gui__extra_point" );
		}
		else if( diInfo._mode == DispPastPlaceSelectInfo.Mode.FreeWeapon)
		{
			WidgetUtil.SafeEnableWidget( _labelBossName, false );
			WidgetUtil.SafeEnableWidget( _spriteBossNameBG, false );
			WidgetUtil.SafeEnableWidget( _spriteMiniIcon, true );
			WidgetUtil.SafeSetSpriteName( _spriteMiniIcon, "MAP_Gui_weapon_point" );
		}
		else
		{
			WidgetUtil.SafeEnableWidget( _labelBossName, false );
			WidgetUtil.SafeEnableWidget( _spriteBossNameBG, false );
			WidgetUtil.SafeEnableWidget( _spriteMiniIcon, false );
		}
	}
	void EnableButton( bool b )
	{
		if( _btnColor != null )
		{
			_btnColor.isEnabled = b;
		}
	}
	/// <summary>
	/// Text is a star, then the rarity, then the name with no space between them. A null entry
	/// leaves the label unchanged.
	/// </summary>
	void SetBossName( heroCharaParameter param )
	{
		if( param == null ){ return; }

		WidgetUtil.SafeSetLabel( _labelBossName, string.Format( "★{0}{1}", param.rarity, param.name ) );
	}
	/// <summary>
	/// Runs until it is stopped. Each pass fades out, moves to the next hero and slides in. The
	/// index wraps with modulo, so with 3 heroes the names go 0, 1, 2, 0, and so on; hero 0 is
	/// already shown by Refresh before the first pass.
	/// </summary>
	System.Collections.IEnumerator CoBossNameLoop( heroCharaParameter[] heroParamArr )
	{
		if( heroParamArr == null ){ yield break; }
		if( _twForIN == null ){ yield break; }
		if( _twForOut == null ){ yield break; }

		int idx = 0;
		while(true)
		{

			if( _twForOut != null )
			{
				_twForOut.tweenFactor = 0.0f;
				_twForOut.PlayForward();
			}
			// Waits frame by frame until the fade tween reaches its end, before the text changes.
			while( _twForOut.tweenFactor < 1.0f ){ yield return null; }
			{
				idx = (idx+1) % heroParamArr.Length;
				SetBossName( heroParamArr[idx] );

				if( _twForIN != null )
				{
					_twForIN.tweenFactor = 0.0f;
					// The slide tween is sampled at its start before playing, so the new name
					// begins at the start position rather than where the last slide ended.
					_twForIN.Sample( 0.0f, false ); //位置補正しておかないと枠からはみ出る可能がある
					if( _labelBossName != null )
					{
						// The fade has just finished, so alpha is set back to 1 so the new name
						// can be seen while it slides in.
						_labelBossName.alpha = 1.0f;
					}
					_twForIN.PlayForward();
				}
			}
			while( _twForIN.tweenFactor < 1.0f ){ yield return null; }
			{
				// One more frame after the slide ends, before the next fade starts.
				yield return null;//IN時にカウントされるようにすこし挟んでおく
			}
		}
	}
	void OnClickBtn()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		if( _initdesc._onClickBtn != null )
		{
			_initdesc._onClickBtn( _initdesc._index );
		}
	}
	/// <summary>
	/// Editor-time setup: both tweens are looked up on the same boss-name label, and the click is
	/// bound to the whole row.
	/// </summary>
	void Reset()
	{
		_labelPlaceName = WidgetUtil.FindChildByPath<UILabel>(gameObject.transform, "Panel_btn/Label");
		_labelBossName = WidgetUtil.FindChildByPath<UILabel>(gameObject.transform, "null_extra/Label_name");
		_goNullBossBattle = WidgetUtil.FindChildGameObject(gameObject, "null_extra");
		_spriteBossNameBG = WidgetUtil.FindChildByPath<UISprite>(gameObject.transform, "null_extra/Sprite");
		_btnColor = WidgetUtil.GetComponentWarn<NGUIButtonColorRecursive>(this);
		_twForIN = WidgetUtil.FindChildByPath<TweenPosition>(gameObject.transform, "null_extra/Label_name");
		_twForOut = WidgetUtil.FindChildByPath<TweenAlpha>(gameObject.transform, "null_extra/Label_name");
		RegisterEventTrigger.ClearAndSetClick( gameObject, new EventDelegate( OnClickBtn ) );
		_spriteMiniIcon = WidgetUtil.FindChildByPath<UISprite>( gameObject.transform, "null_extra/Sprite_icon" );
	}
}
