/*
 * Locked variant of a place icon; it shows only the landmark sprite, with no name label and no
 * click handling.
 */
using UnityEngine;

public class PastPlaceIconLock : _BasePastPlaceIcon
{
	[SerializeField]
	UISprite _spriteLandmarkIcon;
	PastPlaceIcon.InitDesc _initdesc;
	public override void Init( PastPlaceIcon.InitDesc desc )
	{
		_initdesc = desc;
		if( _spriteLandmarkIcon != null )
		{
			_spriteLandmarkIcon.atlas = desc._atlasLandmark;
		}
	}
	/// <summary>
	/// The sprite name is built from the area ID stored by Init and the icon mode from the data.
	/// </summary>
	public override void Refresh( DispPastPlaceLandmarkInfo diInfo )
	{
		string sz = PastUtil.GetSpriteIconName( _initdesc._areaID, diInfo._iconmode );
		WidgetUtil.SafeSetSpriteName( _spriteLandmarkIcon, sz );
	}
	void Reset()
	{
		_spriteLandmarkIcon = WidgetUtil.FindChildByPath<UISprite>( gameObject.transform, "plece_icon/Sprite_icon" );
	}
}
