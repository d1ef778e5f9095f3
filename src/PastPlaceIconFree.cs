/*
 * Free-play variant of a place icon; it shows the place name and a landmark sprite taken from the
 * shared atlas, and reports clicks by index.
 */
using UnityEngine;

public class PastPlaceIconFree : _BasePastPlaceIcon
{
	[SerializeField]
	UISprite _spriteLandmarkIcon;
	[SerializeField]
	UILabel _labelPlaceName;
	PastPlaceIcon.InitDesc _initdesc;
	/// <summary>
	/// Keeps the settings, whose area ID Refresh uses to build the sprite name, and gives the
	/// shared landmark atlas to the sprite.
	/// </summary>
	public override void Init( PastPlaceIcon.InitDesc desc )
	{
		_initdesc = desc;
		if( _spriteLandmarkIcon != null )
		{
			_spriteLandmarkIcon.atlas = desc._atlasLandmark;
		}
	}
	public override void Refresh( DispPastPlaceLandmarkInfo diInfo )
	{
		WidgetUtil.SafeSetLabel( _labelPlaceName, diInfo._name );

		string sz = PastUtil.GetSpriteIconName( _initdesc._areaID, diInfo._iconmode );
		WidgetUtil.SafeSetSpriteName( _spriteLandmarkIcon, sz );
	}
	void OnClickIcon()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		if( _initdesc._onClickCallback != null )
		{
			_initdesc._onClickCallback( _initdesc._index );
		}
	}
	/// <summary>
	/// Editor-time setup that looks up the sprite and label by child path and binds btnRoot's click
	/// to OnClickIcon.
	/// </summary>
	void Reset()
	{
		_spriteLandmarkIcon = WidgetUtil.FindChildByPath<UISprite>( gameObject.transform, "plece_icon/Sprite_icon" );
		_labelPlaceName = WidgetUtil.FindChildByPath<UILabel>(gameObject.transform, "Panel_Flag/Label_Name");

		var btnRoot = WidgetUtil.FindChildGameObject(gameObject, "btnRoot");
		RegisterEventTrigger.ClearAndSetClick( btnRoot, new EventDelegate( OnClickIcon ) );
	}
}
