/*
 * Shows one home-screen banner. Refresh stores a BannerInfo, loads its image into the texture
 * controller, and shows either the raid appeal group or the normal button depending on the banner
 * type. ShowGreatBattleIcon reads that stored info, so it only acts after a Refresh. Init stores
 * an index and a callback, and the click handler passes that index back so the owner can map the
 * click to data. Reset finds the serialized children by path and registers the click on both
 * button objects.
 */
using UnityEngine;

public class HomeBannerElem : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Home/HomeBannerElem";

	public struct InitDesc
	{
		public int _index;
		public System.Action<int> _onClickCallback;
	}

	public BannerInfo _bannerInfo { get; private set; }

	[SerializeField] private TextureController _texCtr;
	[SerializeField] private GameObject _goNullShimatoraAppeal;
	[SerializeField] private GameObject _goBtnNormal;
	[SerializeField] private Animation _animRaidEffect;
	[SerializeField] private GameObject _goNullGreatBattle;

	private InitDesc _initdesc;

	public void PlayRaidEffect()
	{
		if ( _animRaidEffect != null )
		{
			_animRaidEffect.Play();
		}
	}

	public void Init( InitDesc desc )
	{
		_initdesc = desc;
	}

	public void Refresh( BannerInfo info )
	{
		// A null info returns early, so the previous banner, texture and button state all stay as
		// they were.
		if ( info == null )
		{
			return;
		}

		_bannerInfo = info;

		SetTexture( info.img );

		WidgetUtil.SafeSetActive( _goNullShimatoraAppeal, info.type == BannerType.Raid ); // チカラを与える、とそれ以外のケースを分ける
		WidgetUtil.SafeSetActive( _goBtnNormal, info.type != BannerType.Raid );
	}

	public void ShowGreatBattleIcon()
	{
		// Until Refresh has stored a banner this returns early, and the icon keeps whatever active
		// state it had.
		if ( _bannerInfo == null ) { return; }
		WidgetUtil.SafeSetActive( _goNullGreatBattle, _bannerInfo.type == BannerType.GrandBattle && GreatBattle.MetaDataManager.GetInstance().IsLeftGreatBattle() );
	}

	private void SetTexture( string name )
	{
		if ( _texCtr != null )
		{
			// The banner is requested from the TextureManager before the controller waits for it
			// and sets it. Without a texture controller nothing is loaded.
			TextureManager.LoadBanner( name );
			_texCtr.LoadWaitAndSet( name );
		}
	}

	private void OnClickElem()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		if ( _initdesc._onClickCallback != null )
		{
			// This passes back the stored index, not banner data. The owner resolves the index to
			// a banner.
			_initdesc._onClickCallback( _initdesc._index );
		}
	}

	private void Reset()
	{
		_texCtr = WidgetUtil.FindChildByPath<TextureController>( transform, "Texture_banner" );
		_goNullShimatoraAppeal = WidgetUtil.FindChildGameObject( this.gameObject, "Panel_Banner_Simatora" );
		_animRaidEffect = WidgetUtil.FindChildByPath<Animation>( transform, "Panel_Banner_Simatora" );
		_goBtnNormal = WidgetUtil.FindChildGameObject( this.gameObject, "btnBg" );
		RegisterEventTrigger.ClearAndSetClick( _goBtnNormal, new EventDelegate( OnClickElem ) );
		GameObject goBtnNormal2 = WidgetUtil.FindChildGameObject( this.gameObject, "btnBg_01" );
		// The btnBg_01 object and the normal button both route to the same handler, so either one
		// reports the same index.
		RegisterEventTrigger.ClearAndSetClick( goBtnNormal2, new EventDelegate( OnClickElem ) );
	}
}
