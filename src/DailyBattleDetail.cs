/*
 * Shows a daily battle's detail panel. Refresh stores the DailyBattleSetting it gets, swaps the
 * banner and title textures by the setting's image names, and picks the event message by the
 * setting's sub type. Each texture swap requests the texture from TextureManager, clears the
 * controller's current texture and then asks it to load and set the named one. Reset fills the
 * three serialized references by child path.
 */
using UnityEngine;

public class DailyBattleDetail : BaseObject
{
    //==========================================================
    // const,enum

    private const float kUpdateInterval = 1.0f;

    //==========================================================
    // var
    [SerializeField]
    private UILabel _labelEventMsg;// イベントメッセージ.
    [SerializeField]
    private TextureController _texCtrMainBanner; // メインバナー画像
    [SerializeField]
    private TextureController _texCtrTitle;// タイトル画像.

    /// <summary>
    /// Holds the last non-null setting passed to Refresh.
    /// </summary>
    private DailyBattleSetting _cachedDailyBtlSetting;

    /// <summary>
    /// Indexed by the integer value of setting.sub_type, so that value must be 0 to 4, one per
    /// entry.
    /// </summary>
    private readonly string[] s_eventMsgArr = {
        "強力な武器を手に入れて、レブナントをよりパワーアップさせよう！",
        "合成チップを獲得してレブナントを強化しよう",
        "マネーを集めて、レブナントを強化しよう",
        "バトルでのレブナントの獲得経験値が大幅アップ",
        " Eキューブざっくざくなのである！！",
    };

    // =========================================================
    // func

    private float _updateDuration = kUpdateInterval;

    /// <summary>
    /// UI更新.
    /// </summary>
    /// <param name="setting"></param>
    public void Refresh(DailyBattleSetting setting)
    {
        // A null setting returns early and leaves the label and textures as they were.
        if(setting == null)
        {
            return;
        }

        _cachedDailyBtlSetting = setting;

        SetMainBannerTex(setting.main_img);
        SetTitleTex(setting.info_img);

        // イベントの説明文を入れ替え.
        WidgetUtil.SafeSetLabel(_labelEventMsg, s_eventMsgArr[(int)setting.sub_type]);

    }

    /// <summary>
    /// メインテクスチャ差し替え.
    /// </summary>
    /// <param name="sz"></param>
    private void SetMainBannerTex(string sz)
    {
        if (_texCtrMainBanner != null)
        {
            TextureManager.LoadDailyBattleTexture(sz);

            // Setting null first removes the previous image before the newly requested one is set.
            _texCtrMainBanner.SetMainTexture(null);
            _texCtrMainBanner.LoadWaitAndSet(sz, null);
        }
    }

    private void SetTitleTex(string sz)
    {
        if (_texCtrTitle != null)
        {
            TextureManager.LoadDailyBattleTexture(sz);

            _texCtrTitle.SetMainTexture(null);
            _texCtrTitle.LoadWaitAndSet(sz, null);
        }
    }

    /// <summary>
    /// 子オブジェクトを探す.
    /// </summary>
    private void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor. If a path does not
        // match the hierarchy, that field is left null, and the texture setters then skip that
        // controller.
        this._labelEventMsg = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_TopLeft/PanelTitle/Label_Massege");
        this._texCtrMainBanner = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "anchor_Left/PanelSubjugationDetail/TextureBanner");
        this._texCtrTitle = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "anchor_TopLeft/PanelTitle/Texture_title");
        
    }

}
