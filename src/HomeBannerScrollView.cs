/*
 * Builds the home banner list on the shared scroll view base. Refresh keeps the banner array,
 * creates one element per entry, and refreshes each element with the entry at the same index. It
 * then repositions the layout and shows the great-battle icons. Elements report their index
 * through the callback set in InitElem, and OnClickElem turns that index back into a BannerInfo
 * from the stored array before calling the callback given to Init.
 */
using UnityEngine;

public class HomeBannerScrollView : CommonScrollViewBase<HomeBannerElem>
{
	public struct InitDesc
	{
		public System.Action<BannerInfo> _onClickCallback;
	}

	private InitDesc _initdesc;
	private BannerInfo[] _bannerInfoArr;

	public void PlayRaidEffectIfNeed()
	{
		if ( _bannerInfoArr == null )
		{
			return;
		}
		for ( int i = 0; i < _bannerInfoArr.Length; i++ )
		{
			BannerInfo bannerInfo = _bannerInfoArr[i];
			if ( bannerInfo == null )
			{
				continue;
			}
			if ( bannerInfo.type != BannerType.Raid )
			{
				continue;
			}
			// This relies on elements and banner entries sharing indices, as Refresh sets them up.
			HomeBannerElem elem = _elemList[i];
			if ( elem == null )
			{
				continue;
			}
			elem.PlayRaidEffect();
		}
	}

	public void Init( InitDesc desc )
	{
		_initdesc = desc;
	}

	public void Refresh( BannerInfo[] bannerArr )
	{
		if ( bannerArr == null )
		{
			return;
		}

		_bannerInfoArr = bannerArr;

		int cnt = bannerArr.Length;
		CreateScrollView( cnt );

		if ( _scrollView != null && _scrollView != null )
		{
			// With two banners this gives false and the list stays fixed. With three it gives
			// true.
			_scrollView.enabled = ( cnt >= 3 ); // elemの数が少ない場合はスクロールしない
		}

		for ( int idx = 0; idx < cnt; idx++ )
		{
			HomeBannerElem elem = _elemList[idx];
			if ( elem == null )
			{
				continue;
			}
			BannerInfo info = bannerArr[idx];
			elem.Refresh( info );
		};

		RepositionGridOrTable();
		ResetPosition();

		// The great-battle icons are set after repositioning, once every element has its
		// BannerInfo.
		for ( int i = 0; i < cnt; i++ )
		{
			_elemList[i].ShowGreatBattleIcon();
		}
	}

	protected override string GetResPath()
	{
		return HomeBannerElem.kResPath;
	}

	protected override void InitElem( int idx )
	{
		HomeBannerElem elem = _elemList[idx];
		// Names come out zero-padded to two digits, for example elem00, elem07 and elem12.
		elem.name = string.Format( "elem{0:D2}", idx );
		HomeBannerElem.InitDesc desc;
		desc = new HomeBannerElem.InitDesc();
		desc._index = idx;
		desc._onClickCallback = OnClickElem;
		elem.Init( desc );
	}

	private void OnClickElem( int idx )
	{
		// idx is index on elem num, not data index

		if ( _initdesc._onClickCallback != null )
		{
			// Clicks whose index falls outside the current array are dropped, for example an index
			// of 4 after a Refresh with three banners.
			if ( 0 <= idx && idx < _bannerInfoArr.Length )
			{
				BannerInfo info = _bannerInfoArr[idx];
				_initdesc._onClickCallback( info );
			}
		}
	}
}
