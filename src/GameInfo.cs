/*
 * Server-supplied game info: banners, compose and player campaigns, incentive windows, global
 * settings and per-dataset version numbers, all gathered in daGameInfo. Most availability checks
 * pass a start/end pair to DataManager.IsOpen, and daGameInfo's queries return fixed defaults
 * (false, null, 0 or 1f) when the sub-object they need is missing.
 */
using UnityEngine;

public class BannerInfo
{
	public BannerType	type;
	public string		img;
	public string 		param;
	public int 			start;
	public int 			end;
	public int 			id;
	public int 			limit;
	/// <summary>
	/// StartDash banners check the window from 0 to create_time plus limit days, counting a day as
	/// 86400 units; Beginner banners show while the login total is under limit, so limit 7 covers
	/// totals 0 to 6; every other type uses start and end.
	/// </summary>
	public bool			IsHolding()
	{
		if( type == BannerType.StartDash ) {
			int	ct = DataManager.user.player.create_time;
			return DataManager.IsOpen( 0, ct + limit * 60 * 60 * 24 );
		}
        else if( type == BannerType.Beginner )
        {
            int loginTotal = DataManager.user.player.loginTotal;
            return loginTotal < limit;
        }
        return DataManager.IsOpen( start, end );
	}
}

public class CampaignInfo
{
	public CampaignCompose compose;				//合成素材キャラ確率UP
	public CampaignPlayer player;				//プレイヤーポイント上昇
}

public class CampaignCompose
{
	public BaseUP base_up;				//潜在開放合成ベースUP
	
	public class BaseUP
	{
		public float rate;
		public int[] cid_list;
		public long start;
		public long end;
		public bool IsOpen()
		{
			return DataManager.IsOpen( start, end );
		}
	}
}

public class CampaignPlayer
{
	public float rate;
	public long start;
	public long end;
	public bool IsOpen()
	{
		return DataManager.IsOpen( start, end );
	}
}

public class IncentiveInfo
{
	public int start ;
	public int end ;
}

public class GlobalInfo
{
    public int tmp_interval;
    public bool purchase;
    public bool review_guide;
	public bool btl_option;
};

public class VersionInfo 
{
	public int charainfo;
	public int weaponlist;
	public int abilitylist;
	public int worldinfo;
	public int episodeinfo;
	public int questdigest;
	public int itemlist;
	public int motionlist;
	public int servertime;
	public int raidinfo;
	public int battleaiinfo;
	public int missionlist;
	public int tipsinfo;
	public int gachainfo;
	public int chainstoryinfo;
	public int subjugationinfo;
	public int greatbattleinfo;
	public int chainstoryBginfo;
    public int regulationinfo;
    public int purchaseinfo;
}

public class daGameInfo
{
	public 	GlobalInfo	settings;	
	public	VersionInfo version;
	public	BannerInfo[] banner;
	public	CampaignInfo campaigninfo;
	public	IncentiveInfo[] incentiveinfo ;

	public decimal apiVer;

	public bool die = false;


	/// <summary>
	/// Yields 0 when settings were never supplied.
	/// </summary>
	public	int	TmpDataRefreshInterval
	{
		get{
			if( settings != null ) return settings.tmp_interval;
			return 0;
		}
	}


    //有効なインセンティブキャンペーンが存在するか
    public bool IsAnyIncentiveOpened()
    {
        // Null entries are skipped, and the first open window returns true.
        if( incentiveinfo == null ) return false;
        foreach( IncentiveInfo info in incentiveinfo ) {
            if( info == null ) continue;
            if( DataManager.IsOpen( info.start, info.end ) ) return true;
        }
        return false;
    }

    //有効な合成ベースキャンペーンが存在するか
    public bool IsComposCampaignOpened()
    {
    	if( campaigninfo != null && campaigninfo.compose != null && campaigninfo.compose.base_up != null && campaigninfo.compose.base_up.IsOpen() ) return true;
    	return false;
    }
    //合成ベースキャンペーン対象キャラィがあるか
    public int[] GetComposeCampaignTarget()
    {
    	// Does not check the campaign window; callers that need it pair this with
    	// IsComposCampaignOpened.
    	if( campaigninfo != null && campaigninfo.compose != null && campaigninfo.compose.base_up != null ) {
    		return campaigninfo.compose.base_up.cid_list;
    	}
    	return null;
    }
    //キャラ素材の対象か
    public bool IsComposeCampaignTarget( int cid )
    {
    	// With the campaign open but no cid list, every character counts as a target; with a list,
    	// only the listed ids do.
    	if( IsComposCampaignOpened() ) {
    		int[]	cids = GetComposeCampaignTarget();
    		if( cids != null ) {
    			return System.Array.FindIndex( cids, (int p) => p == cid ) >= 0;
    		}
    		return true;
    	}
    	return false;
    }
    //キャンペーン率
    public float GetCampaignRate()
    {
    	// Returns the configured rate whether or not the campaign window is open, and 1f when no
    	// base-up data exists.
    	if( campaigninfo != null && campaigninfo.compose != null && campaigninfo.compose.base_up != null ) {
    		return campaigninfo.compose.base_up.rate;
    	}
    	return 1f;           
    }
}
