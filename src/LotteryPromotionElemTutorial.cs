/*
 * Shows a fixed tutorial gacha background, loaded once when the component starts.
 */
using UnityEngine;

// 提供のチュートリアルガチャ情報.
public class LotteryPromotionElemTutorial : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryPromoTutorial";

	private const string kBannerBGName = "gacha_tutorial_bg_02";

    [SerializeField] private TextureController _texCtrTutorial  = null;

    void Start()
    {
        // With no controller wired, no picture is requested.
        if (this._texCtrTutorial != null)
        {
            TextureManager.LoadLotteryBannerTexture(LotteryPromotionElemTutorial.kBannerBGName);
            this._texCtrTutorial.LoadWaitAndSet(LotteryPromotionElemTutorial.kBannerBGName, null);
        }
    }

	// ============================================================
	// for unity
	void Reset()
	{
		// Takes the first TextureController on this object or its children.
		this._texCtrTutorial = this.GetComponentInChildren<TextureController>();
	}
}
