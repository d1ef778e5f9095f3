/*
 * Shows the banner for a normal or premium gacha in one texture. Normal gachas get a fixed
 * background, loaded only while the flag says it is not already showing. Event gachas show the
 * picture named by the gacha info. Both paths restart the default clip.
 */
using UnityEngine;

// 提供の通常召喚情報.
public class LotteryPromotionElemNormal : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryPromoNormal";

	private const string kBannerBGName = "gacha_normal_bg";

    [SerializeField] private Animation _animCtr                 = null;

    [SerializeField] private TextureController _texCtrNormal    = null;

    /// <summary>
    /// Set after the normal background load. A premium picture clears it, so the next normal gacha
    /// loads the normal background again.
    /// </summary>
    private bool _bRefreshDone                                  =   false;

	public void RefreshAndPlay(GachaInfo gachaInfo)
	{
		// Event gachas take the premium path; normal gachas and any other kind take the normal
		// path.
		if ( gachaInfo.IsNormalGacha() )
		{
            this.RefreshAndPlayNormal(gachaInfo);
		}
        else if (gachaInfo.IsEventGacha())
        {
            this.RefreshAndPlayPremium(gachaInfo);
        }
        else
        {
            this.RefreshAndPlayNormal(gachaInfo);
        }
	}
	void RefreshAndPlayNormal(GachaInfo gachaInfo)
    {
        // アニメ再生.
        if (this._animCtr != null)
        {
            // Plays the default clip, stopping any clip that is running.
            this._animCtr.Play(PlayMode.StopAll);
        }

        if (this._texCtrNormal != null && this._bRefreshDone == false)
        {
            this._bRefreshDone = true;
            // The fixed normal background is loaded once until a premium picture replaces it.
            TextureManager.LoadLotteryBannerTexture(LotteryPromotionElemNormal.kBannerBGName);
            this._texCtrNormal.LoadWaitAndSet(LotteryPromotionElemNormal.kBannerBGName, null);
        }
    }

	void RefreshAndPlayPremium(GachaInfo gachaInfo)
	{
		int iEventEndtime 		= gachaInfo.GetEndTime();
		string szEventEndLeft	= DataManager.getDiffTime( iEventEndtime, true );
		// The remaining event time goes to the label shared through LotteryCommonInterface.
		WidgetUtil.SafeSetLabel( LotteryCommonInterface._labelEventLeftTime, szEventEndLeft );

        // 背景画像.
        string picture = gachaInfo.picture;

        // アニメ再生.
		if( this._animCtr != null )
		{
			this._animCtr.Play(PlayMode.StopAll);
		}

        if (this._texCtrNormal != null)
        {
            // 次の通常表示で通常背景を読み直す.
            this._bRefreshDone = false;

            // The picture name comes straight from the gacha info and is loaded on every call.
            TextureManager.LoadLotteryBannerTexture(picture);
            this._texCtrNormal.LoadWaitAndSet(picture, null);
        }
	}

	// ============================================================
	// for unity
	void Reset()
	{
		this._animCtr		= this.GetComponent<Animation>();

		// Takes the first TextureController on this object or its children.
		this._texCtrNormal	= this.GetComponentInChildren<TextureController>();
	}
}
