/*
 * Boss-battle variant of a place icon: it shows the place name and the landmark sprite, loops its
 * idle animations, and plays a pin-in animation when a boss battle appears. _efHideGoArr lets the
 * landmark panel and circles be hidden or shown as a group. Init must run before Refresh or the
 * appear animation, because the atlas and area ID it stores are used to resolve the sprite name.
 */
using UnityEngine;

//NGUIButtonColorRecursiveでスライドに変えてくれるので、ステートはいじらないようにしておこう
public class PastPlaceIconBoss : _BasePastPlaceIcon
{
	const string kAnimCircleLoop = "map_circle_01";
	const string kAnimPinLoop = "map_past_pin_loop";
	[SerializeField]
	UISprite _spriteLandmarkIcon;
	[SerializeField]
	UILabel _labelPlaceName;
	[SerializeField]
	Animation _animCtr;
	PastPlaceIcon.InitDesc _initdesc;

	//birth 終了時に隠したいオブジェクト
	[SerializeField]
	GameObject[] _efHideGoArr;

	const string kAnimEfPinIn = "map_past_pin_in";

	/// <summary>
	/// Null entries are passed to SafeSetActive as they are; Reset fills the array with the
	/// landmark panel and the circle objects.
	/// </summary>
	public void VisibleBossBtlPinAndCircle( bool b )
	{
		if( _efHideGoArr != null )
		{
			foreach( var val in _efHideGoArr )
			{
				WidgetUtil.SafeSetActive( val, b );
			}
		}
	}
	/// <summary>
	/// Sets the same name and sprite as Refresh, then plays the pin-in clip with StopAll, so the
	/// idle loops stop while it runs.
	/// </summary>
	public void PlayAnimAppearBossBtl( DispPastPlaceLandmarkInfo diInfo )
	{
		WidgetUtil.SafeSetLabel( _labelPlaceName, diInfo._name );

		string sz = PastUtil.GetSpriteIconName( _initdesc._areaID, diInfo._iconmode );
		WidgetUtil.SafeSetSpriteName( _spriteLandmarkIcon, sz );

		if( _animCtr != null )
		{
			_animCtr.Play( kAnimEfPinIn, PlayMode.StopAll );
		}
	}
	/// <summary>
	/// Done means no clip is playing; with no Animation component, it reports done at once.
	/// </summary>
	public bool IsDoneAnimApeearBossBtl()
	{
		return _animCtr != null ? !_animCtr.isPlaying : true;
	}
	/// <summary>
	/// The circle clip's layer is set to 1 before the pin clip starts. Play's default mode stops
	/// only clips on the same layer, so both loops keep running together.
	/// </summary>
	public void PlayAnimNormal()
	{
		if( _animCtr != null )
		{
			_animCtr.Play( kAnimCircleLoop );
			_animCtr[kAnimCircleLoop].layer = 1;
			_animCtr.Play( kAnimPinLoop );
			_animCtr[kAnimPinLoop].layer = 0;
		}
	}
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

		PlayAnimNormal();
	}
	/// <summary>
	/// Plays the touch sound, then reports this icon's index to the callback from Init, if one was
	/// set.
	/// </summary>
	void OnClickIcon()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		if( _initdesc._onClickCallback != null )
		{
			_initdesc._onClickCallback( _initdesc._index );
		}
	}
	/// <summary>
	/// Editor-time setup: it finds the widgets by child path and binds the click on btnRoot,
	/// clearing any handlers already there.
	/// </summary>
	void Reset()
	{
		_spriteLandmarkIcon = WidgetUtil.FindChildByPath<UISprite>( gameObject.transform, "plece_icon/Sprite_icon" );
		_labelPlaceName = WidgetUtil.FindChildByPath<UILabel>(gameObject.transform, "Panel_Flag/Label_Name");
		_animCtr = GetComponent<Animation>();

		_efHideGoArr = new GameObject[2];
		//透明度を下げているのを直すやり方はいくつかありますが、もっとも簡単なSetActiveで対処します
		_efHideGoArr[0] = WidgetUtil.FindChildGameObject( gameObject, "Panel_landmark" );
		_efHideGoArr[1] = WidgetUtil.FindChildGameObject( gameObject, "Clear_circles" );

		var btnRoot = WidgetUtil.FindChildGameObject(gameObject, "btnRoot");
		RegisterEventTrigger.ClearAndSetClick( btnRoot, new EventDelegate( OnClickIcon ) );
	}
}
