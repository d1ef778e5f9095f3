/*
 * Next-place variant of a place icon; it shows the place name and the landmark sprite twice, once
 * as an effect copy, and loops three idle animations. Clicks report the icon's index to the
 * callback from Init.
 */
using UnityEngine;

//NGUIButtonColorRecursiveでスライドに変えてくれるので、ステートはいじらないようにしておこう
public class PastPlaceIconMain : _BasePastPlaceIcon
{
	const string kAnimCircleLoop = "map_circle_02";
	const string kAnimPlaceNameLoop = "map_past_next_loop";
	const string kAnimPinLoop = "map_past_next_pin_loop";
	[SerializeField]
	UISprite _spriteLandmarkIcon;
	[SerializeField]
	UISprite _spriteLandmarkIconEffect;
	[SerializeField]
	UILabel _labelPlaceName;
	[SerializeField]
	Animation _animCtr;
	PastPlaceIcon.InitDesc _initdesc;
	/// <summary>
	/// Unlike the other variants, both sprites are assigned here without null checks, so Init needs
	/// both fields set.
	/// </summary>
	public override void Init( PastPlaceIcon.InitDesc desc )
	{
		_initdesc = desc;
		_spriteLandmarkIcon.atlas = desc._atlasLandmark; //自分にアトラスがないとおかしい
		_spriteLandmarkIconEffect.atlas = desc._atlasLandmark;
	}
	public override void Refresh( DispPastPlaceLandmarkInfo diInfo )
	{
		WidgetUtil.SafeSetLabel( _labelPlaceName, diInfo._name );

		string sz = PastUtil.GetSpriteIconName( _initdesc._areaID, diInfo._iconmode );
		WidgetUtil.SafeSetSpriteName( _spriteLandmarkIcon, sz );
		// The effect sprite gets the same name as the main icon, so the two always show the same
		// landmark.
		WidgetUtil.SafeSetSpriteName( _spriteLandmarkIconEffect, sz );

		// Layers 2, 1 and 0 are set, each right after its clip starts. Because Play's default mode
		// stops only clips on the same layer, the circle, name and pin loops all keep running at
		// once.
		if( _animCtr != null )
		{
			_animCtr.Play( kAnimCircleLoop );
			_animCtr[kAnimCircleLoop].layer = 2;
			_animCtr.Play( kAnimPlaceNameLoop );
			_animCtr[kAnimPlaceNameLoop].layer = 1;
			_animCtr.Play( kAnimPinLoop );
			_animCtr[kAnimPinLoop].layer = 0;
		}
	} //done refresh
	void OnClickIcon()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		if( _initdesc._onClickCallback != null )
		{
			_initdesc._onClickCallback( _initdesc._index );
		}
	}
	void Reset()
	{
		_spriteLandmarkIcon = WidgetUtil.FindChildByPath<UISprite>( gameObject.transform, "plece_icon/Sprite_icon" );
		_spriteLandmarkIconEffect = WidgetUtil.FindChildByPath<UISprite>( gameObject.transform, "Next_circles/Sprite_icon_efe" );
		_labelPlaceName = WidgetUtil.FindChildByPath<UILabel>(gameObject.transform, "Panel_Flag/Label_Name");
		_animCtr = GetComponent<Animation>();

		var btnRoot = WidgetUtil.FindChildGameObject(gameObject, "btnRoot");
		RegisterEventTrigger.ClearAndSetClick( btnRoot, new EventDelegate( OnClickIcon ) );
	}
}
