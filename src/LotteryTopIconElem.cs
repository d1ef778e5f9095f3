/*
 * Shows one lottery entry in the top icon list. The normal and era categories get a fixed sprite;
 * every other category gets a banner texture loaded by gacha ID. Time-limited entries also show a
 * remaining-time label. Refresh hides the selection marker each time, and the owning list turns it
 * back on through EnableSelectMarker.
 */
using UnityEngine;

public class LotteryTopIconElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryTopIconElem";

	#pragma warning disable 0649
	[SerializeField]	TextureController	_texCtrIcon;
	[SerializeField]	UISprite			_spriteMarker;
	[SerializeField]	UISprite			_spriteIcon;
	[SerializeField]	GameObject			_goNullLeftTime;
	[SerializeField]	UILabel				_labelLeftTime;
	#pragma warning restore 0649

	public void Refresh( DispLotteryTopIcon diInfo )
	{
		SetIcon( diInfo );

		WidgetUtil.SafeEnableWidget( _spriteMarker, false );

		// 残り時間
		WidgetUtil.SafeSetActive( _goNullLeftTime, diInfo.IsTimeLimited() );
		if( diInfo.IsTimeLimited() )
		{
			string	leftTimeStr	= DataManager.getDiffTime( diInfo._endTime, /*showZero*/true );
			WidgetUtil.SafeSetLabel( _labelLeftTime, leftTimeStr );
		}
	}

	public void EnableSelectMarker( bool b )
	{
		WidgetUtil.SafeEnableWidget( _spriteMarker, b );
	}

	private void SetIcon( DispLotteryTopIcon diInfo )
	{
		// Both icon widgets are hidden first, so only the one chosen by category ends up enabled.
		WidgetUtil.SafeEnableWidget( _spriteIcon,		false );
		WidgetUtil.SafeEnableWidget( _texCtrIcon._uiTex,false );

		switch( diInfo._category )
		{
		case DispLotteryTopIcon.Category.Normal:
			if( _spriteIcon != null )
			{
				_spriteIcon.enabled		= true;
				_spriteIcon.spriteName	= "gacha_normal_button";
			}
			break;
		case DispLotteryTopIcon.Category.Era :
			if( _spriteIcon != null )
			{
				_spriteIcon.enabled		= true;
				_spriteIcon.spriteName	= "gacha_history_button";
			}
			break;
		default:
		{
			if( _texCtrIcon != null )
			{
				_texCtrIcon._uiTex.enabled	= true;

				// Gacha ID 12 gives gacha_event_button_0012. The banner is requested, and
				// OnTexStrLoadDone runs once the texture is set.
				string	texStr				= string.Format( "gacha_event_button_{0:D4}", diInfo._gachaID );	
				TextureManager.LoadLotteryBannerTexture( texStr );	// バナー用TextureManager
				_texCtrIcon.LoadWaitAndSet( texStr, OnTexStrLoadDone );
			}
		}
			break;
		}
	}

	private void OnTexStrLoadDone()
	{
		if( _texCtrIcon != null )
		{
			UITexture	uiTex	= _texCtrIcon._uiTex;
			if( uiTex != null )
			{
				// Sizes the texture widget to the loaded texture's pixels.
				uiTex.MakePixelPerfect();
			}
		}
	}

	void Reset()
	{
		_texCtrIcon			= WidgetUtil.GetComponentInChildrenWarn<TextureController>(this);
		_spriteMarker		= WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "null_/active_marker" );
		_spriteIcon			= WidgetUtil.FindChildByPath<UISprite>( cachedTransform, "null_/SpriteIcon"  );
		_goNullLeftTime		= WidgetUtil.FindChildGameObject( cachedGameObject, "Panel_Remaining time" );
		_labelLeftTime		= WidgetUtil.FindChildByPath<UILabel>( cachedTransform, "Panel_Remaining time/Label" );
	}
}
