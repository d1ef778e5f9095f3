/*
 * Drives the promotion banner for an event gacha that features one to three pickup heroes.
 * RefreshAndPlay loads the banner pictures named from the gacha id, fills the per-slot stand
 * pictures and name views, then starts CoEffect, which cycles through the heroes without end. For
 * each hero, CoEffectForOne plays an opening clip chosen by hero count and waits for it. It then
 * fills the detail area through RefreshOneDetail, plays the optional special-effect clip, and
 * finishes with the spread and stop clips. Only one cycle runs at a time: its enumerator is kept
 * in _coEffect and stopped before a new one starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// 提供のイベント限定SSR情報.
public class LotteryPromotionElemEvent : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Lottery/LotteryPromoEvent";

    /// <summary>
    /// Upper bound on the pickup count accepted by RefreshAndPlay, and the size of the name-view
    /// array built in Reset.
    /// </summary>
    private const int kPromoHeroTotal		= 3;

	/// <summary>
	/// Pickup sort_id values double as indexes into _texCtrCardArr and _viewRevenantSimpleArr;
	/// CoEffectForOne looks up kSortRight to find the hero for slot 0.
	/// </summary>
	private const int kSortRight		    = 0;
	private const int kSortCenter		    = 1;
    private const int kSortLeft             = 2;

    /// <summary>
    /// Opening clips picked by pickup count in CoEffectForOne: single for one hero, double for two,
    /// multi otherwise.
    /// </summary>
    private const string kAnim0_multi       = "LotteryBanner_Op_Fes_01";
    private const string kAnim0_single      = "LotteryBanner_Op_Fes_01_1";
    private const string kAnim0_double      = "LotteryBanner_Op_Fes_01_2";
    /// <summary>
    /// kAnimSpEffect plays only when the current pickup has a nonzero special effect id; kAnim1 and
    /// then kAnim2 follow for every hero.
    /// </summary>
    private const string kAnimSpEffect      = "LotteryBanner_Op_Fes_SpEffect";
    private const string kAnim1             = "LotteryBanner_Op_Fes_02";
    private const string kAnim2             = "LotteryBanner_Op_Fes_03";

    /// <summary>
    /// Shown and hidden through its alpha by SetActiveImpl.
    /// </summary>
    [SerializeField] private UIPanel _panelRoot                                     = null;
    
	[SerializeField] private Animation _animCtr						                = null;

	[SerializeField] private TextureController _texCtrBadge                         = null;

    [SerializeField] private TextureController _texCtrTitle                         = null;
    [SerializeField] private TextureController _texCtrBG                            = null;

    [SerializeField] private TextureController _texCtrSaleTextSingle                = null;
    [SerializeField] private TextureController _texCtrSaleTextMulti                 = null;
    
    [SerializeField] private TextureController _texCtrCatchCopy                     = null;

    /// <summary>
    /// Stand picture slots, indexed by pickup sort_id; slot 0 is also reused to show the hero whose
    /// details are on display.
    /// </summary>
    [SerializeField] private TextureController[] _texCtrCardArr                     = null;

    /// <summary>
    /// Name views, also indexed by sort_id; view 0 is rewritten with the current hero during the
    /// effect cycle.
    /// </summary>
    [SerializeField] private LotteryPromoViewEventRevenantSimple[] _viewRevenantSimpleArr  = null;
    
	[SerializeField] private TextureController _texCtrCard							= null;

	[SerializeField] private UILabel _labelName										= null;
    [SerializeField] private UILabel _labelFurigana                                 = null;
    [SerializeField] private UILabel _labelNickname                                 = null;
    [SerializeField] private UILabel _labelRollExplanation                          = null;
    [SerializeField] private UILabel _labelHP										= null;
	[SerializeField] private UILabel _labelATK										= null;
    
	/// <summary>
	/// Ability icons by ability index; Reset wires them in the child order A, C, B, D.
	/// </summary>
	[SerializeField] private UISprite[] _spriteAbiMaskArr							= null;
	[SerializeField] private UISprite _spriteRoleType								= null;
    [SerializeField] private UISprite _spriteRoleTypeBG                             = null;
	[SerializeField] private UISprite _spriteJob									= null;
	[SerializeField] private UISprite _spriteRarity									= null;
	[SerializeField] private UISprite[] _spriteRarityStarArr						= null;

    [SerializeField] private LotteryPromoViewMuso _viewMuso                         = null;

    /// <summary>
    /// Container of the special effect pictures; its alpha follows whether the current pickup has a
    /// special effect.
    /// </summary>
    [SerializeField] private UIWidget _widgetNullSpEffect                           = null;
    [SerializeField] private TextureController _texCtrSpEffectA                     = null;
    [SerializeField] private TextureController _texCtrSpEffectB                     = null;

    /// <summary>
    /// Enumerator of the running CoEffect, kept so the next RefreshAndPlay can stop it before
    /// starting another.
    /// </summary>
    private IEnumerator _coEffect                                                   = null;


    /// <summary>
    /// Changes only the panel alpha; the GameObject stays active, so hiding the banner does not
    /// stop a running CoEffect.
    /// </summary>
    public void SetActiveImpl( bool b )
    {
        WidgetUtil.SafeSetAlphaWidget( _panelRoot, b ? 1.0f : 0.0f );
    }

	public void RefreshAndPlay(GachaInfo diInfo)
	{
        // A null info leaves every widget and any running effect as they were.
        if (diInfo == null)
        {
            return;
        }

        int iEventEndtime   = diInfo.GetEndTime();
        string szEventEndLeft = DataManager.getDiffTime( iEventEndtime, true );
        // The remaining event time goes to a label shared through LotteryCommonInterface, so the
        // most recently refreshed banner sets it.
        WidgetUtil.SafeSetLabel( LotteryCommonInterface._labelEventLeftTime, szEventEndLeft );

        // 背景.
        if (this._texCtrBG != null)
        {
            // The id is zero-padded to four digits: gacha_id 12 gives gacha_event_bg_0012. Each
            // picture is requested from TextureManager before the controller waits for it and sets
            // it.
            string szResName = "gacha_event_bg_" + string.Format("{0:D4}", diInfo.gacha_id);
            TextureManager.LoadLotteryBannerTexture(szResName);
            this._texCtrBG.LoadWaitAndSet(szResName, null);
        }

        // タイトル.
        if (this._texCtrTitle != null)
        {
            string szResName = "gacha_event_title_" + string.Format("{0:D4}", diInfo.gacha_id);
            TextureManager.LoadLotteryBannerTexture(szResName);
            this._texCtrTitle.LoadWaitAndSet(szResName, null);
        }

        // 売文字
        if ( this._texCtrSaleTextMulti != null || this._texCtrSaleTextSingle != null )
        {
            // Single and multi sale text share one picture; each controller that is present gets
            // it.
            string szResName = "gacha_saletext_" + string.Format("{0:D4}", diInfo.gacha_id);
            TextureManager.LoadLotteryBannerTexture(szResName);

            if ( this._texCtrSaleTextSingle != null )
            {
                this._texCtrSaleTextSingle.LoadWaitAndSet(szResName, null);
            }

            if ( this._texCtrSaleTextMulti != null )
            {
                this._texCtrSaleTextMulti.LoadWaitAndSet(szResName, null);
            }
        }

        // キャッチコピー.
        if (this._texCtrCatchCopy != null)
        {
            string szResName = "gacha_catchcopy_" + string.Format("{0:D4}", diInfo.gacha_id);
            TextureManager.LoadLotteryBannerTexture(szResName);
            this._texCtrCatchCopy.LoadWaitAndSet(szResName, null);
        }

        // ピックアップキャラ.
        GachaInfo.Characters chars = diInfo.characters;
        if (chars == null)
        {
            return;
        }
        GachaInfo.PickupChara[] pickupArr = chars.pickup;
        if (pickupArr == null)
        {
            return;
        }
        // Only one to three pickups are accepted; any other count returns here before the old
        // effect is stopped, so a running cycle keeps playing the previous heroes.
        if (1 > pickupArr.Length || pickupArr.Length > kPromoHeroTotal)
        {
            return;
        }

        // 順番ソート.
        pickupArr = pickupArr.OrderBy(p => p.sort_id).ToArray();

        // 立絵
        if (this._texCtrCardArr != null)
        {
            // After sorting by sort_id, slot i takes the pickup whose sort_id equals i; a slot
            // with no such pickup keeps the picture it had. With sort ids 0 and 2, slots 0 and 2
            // load stand pictures and slot 1 is left alone.
            for (int i = 0; i < this._texCtrCardArr.Length; i++)
            {
                TextureController texCtr = this._texCtrCardArr[i];
                if (texCtr == null)
                {
                    continue;
                }

                GachaInfo.PickupChara pickup = Array.Find( pickupArr, p => p != null && p.sort_id == i );
                if ( pickup == null )
                {
                    continue;
                }
                
                string szResName_0 = TextureManager.GetPartyCharaStandFileName(pickup.id);
                TextureManager.LoadPartyCharaStand(szResName_0);
                texCtr.LoadWaitAndSet(szResName_0, null);
            }
        }

        // 入り乱れるテキスト.
        if (this._viewRevenantSimpleArr != null)
        {
            for (int i = 0; i < this._viewRevenantSimpleArr.Length; i++)
            {
                LotteryPromoViewEventRevenantSimple viewHeroSimple = this._viewRevenantSimpleArr[i];
                if (viewHeroSimple == null)
                {
                    continue;
                }

                // Unlike the stand slots, a name view with no matching sort_id is deactivated, so
                // two pickups leave one of the three views hidden.
                GachaInfo.PickupChara pickup = Array.Find( pickupArr, p => p != null && p.sort_id == i );
                if ( pickup != null )
                {
                    viewHeroSimple.cachedGameObject.SetActive( true );
                    heroCharaParameter param_0 = DataManager.hero.get(pickup.id);
                    viewHeroSimple.Refresh( param_0 );
                }
                else
                {
                    viewHeroSimple.cachedGameObject.SetActive( false );
                }
            }
        }

        // Stopping the previous cycle first keeps two loops from driving the same Animation at
        // once.
        if ( this._coEffect != null )
        {
            StopCoroutine( this._coEffect );
            this._coEffect = null;
        }

        // paramArr lines up by index with the sorted pickupArr; a null pickup leaves a null entry.
        heroCharaParameter[] paramArr = new heroCharaParameter[pickupArr.Length];
        for (int i = 0; i < paramArr.Length; i++)
        {
            GachaInfo.PickupChara pickup = pickupArr[i];
            if (pickup == null)
            {
                continue;
            }
            paramArr[i] = DataManager.hero.get(pickup.id);
        }

        // The new cycle gets the sorted arrays; since they hold one to three entries, its inner
        // loop always has a hero to play.
        this._coEffect = this.CoEffect( paramArr, pickupArr );
        StartCoroutine( this._coEffect );
	}

    /// <summary>
    /// Runs CoEffectForOne for index 0, 1, and so on up to the last hero, then starts over with no
    /// exit; only StopCoroutine ends it. Without an Animation nothing plays.
    /// </summary>
    private IEnumerator CoEffect( heroCharaParameter[] paramArr, GachaInfo.PickupChara[] pickupArr )
    {
        if( this._animCtr == null ) { yield break; }

        for( ;; )
        {
            for( int i = 0; i < paramArr.Length; i++ )
            {
                IEnumerator coOne = this.CoEffectForOne( paramArr, pickupArr, i );
                // The inner enumerator is stepped by hand and each value it yields is passed on,
                // so its per-frame waits run inside this coroutine rather than as a nested
                // coroutine.
                while ( coOne.MoveNext() )
                {
                    yield return coOne.Current;
                }
            }
        }
    }

    /// <summary>
    /// Takes pickup idx through the full clip sequence. Slot 0 and view 0 are first put back to the
    /// first hero, and RefreshOneDetail swaps them to hero idx only after the opening clip.
    /// </summary>
    private IEnumerator CoEffectForOne( heroCharaParameter[] paramArr, GachaInfo.PickupChara[] pickupArr, int idx )
    {
        // 1人目.
        if(this._viewRevenantSimpleArr != null && this._viewRevenantSimpleArr.Length >= 1)
        {
            LotteryPromoViewEventRevenantSimple viewHeroSimple = this._viewRevenantSimpleArr[0];
            if (viewHeroSimple != null)
            {
                viewHeroSimple.Refresh( paramArr[0] );
            }
        }
        
        if(this._texCtrCardArr != null && this._texCtrCardArr.Length >= 1)
        {
            // With two or more heroes, slot 0 is reloaded with the hero whose sort_id is 0,
            // undoing the previous pass. Example with sort ids 0, 1, 2 at idx 1: slot 0 shows hero
            // 0 during the opening, then hero 1 after it.
            if ( paramArr.Length >= 2 ) // 2人
            {
                int pickupIdx = Array.FindIndex( pickupArr, p => p.sort_id == kSortRight );
                if ( pickupIdx >= 0 )
                {
                    heroCharaParameter firstParam = paramArr[pickupIdx];
                    string texName = TextureManager.GetPartyCharaStandFileName(firstParam.cid);
                    TextureController texCtr = this._texCtrCardArr[0];
                    if ( texCtr != null )
                    {
                        texCtr.LoadWaitAndSet( texName, null );
                    }
                }
            }
        }

        // All stand slots are turned off, then only slots matching a pickup's sort_id come back
        // on; with a single pickup only slot 0 is shown.
        foreach ( TextureController texCtr in this._texCtrCardArr )
        {
            if ( texCtr != null )
            {
                texCtr.EnableUITexture(false);
            }
        }

        if ( pickupArr.Length >= 2 ) // ２人以上はデフォルトのみ
        {
            foreach (GachaInfo.PickupChara pickup in pickupArr)
            {
                int sortID = pickup.sort_id;
                // Sort ids outside the slot array are skipped.
                if ( 0 <= sortID && sortID < this._texCtrCardArr.Length )
                {
                    TextureController texCtr = this._texCtrCardArr[sortID];
                    if ( texCtr != null )
                    {
                        texCtr.EnableUITexture(true);
                    }
                }
            }
        }
        else
        {
            TextureController texCtr = this._texCtrCardArr[0];
            if ( texCtr != null )
            {
                texCtr.EnableUITexture(true);
            }
        }

        // 演出開始.
        string animName = kAnim0_multi;
        // One pickup plays kAnim0_single, two play kAnim0_double, three play kAnim0_multi.
        if ( pickupArr.Length == 1 )
        {
            animName = kAnim0_single;
        }
        else if ( pickupArr.Length == 2 )
        {
            animName = kAnim0_double;
        }

        this._animCtr.Play( animName );

        // 演出待ち.
        while ( this._animCtr.isPlaying )
        {
            // Yields one frame at a time until the clip ends, so the details below change only
            // after the opening is over.
            yield return null;
        }

        // 演出中の詳細の更新.
        heroCharaParameter param = paramArr[idx];
        GachaInfo.PickupChara pickupChara = pickupArr[idx];
        // A null pickup falls back to badge 0, which hides the badge, and ability id 0.
        int badgeID = (pickupChara != null) ? pickupChara.badge : 0;
        int forceAbiID = (pickupChara != null) ? pickupChara.ability_id : 0;
        this.RefreshOneDetail( param, badgeID, forceAbiID );

        // 特攻
        int spEffectID = pickupChara.battle_special_effect_id;
        // A nonzero special effect id shows the effect widget, loads its pictures and plays
        // kAnimSpEffect; zero hides the widget and goes straight to the spread clip.
        WidgetUtil.SafeSetAlphaWidget( this._widgetNullSpEffect, spEffectID != 0 );
        if ( spEffectID != 0 )
        {
            this.RefreshSpEffect( spEffectID );
            this._animCtr.Play( kAnimSpEffect ); // SpEffectあり.

            // 演出待ち.
            while ( this._animCtr.isPlaying )
            {
                yield return null;
            }
        }

        // 広げる.
        this._animCtr.Play( kAnim1 );

        // 演出待ち.
        while ( this._animCtr.isPlaying )
        {
            yield return null;
        }
        
        // 停止.
        this._animCtr.Play( kAnim2 );

        // 演出待ち.
        while ( this._animCtr.isPlaying )
        {
            // When this last wait ends the pass returns, and CoEffect moves to the next hero,
            // wrapping to the first after the last.
            yield return null;
        }
    }

    /// <summary>
    /// Loads the two special effect pictures named from the id padded to six digits: id 42 gives
    /// gacha_tokko_000042 and gacha_tokko_text_000042.
    /// </summary>
    private void RefreshSpEffect( int spEffectID )
    {
        if ( this._texCtrSpEffectA != null )
        {
            string szResName = "gacha_tokko_" + string.Format( "{0:D6}", spEffectID );
            TextureManager.LoadLotteryBannerTexture( szResName );
            this._texCtrSpEffectA.LoadWaitAndSet( szResName, null );
        }

        if ( this._texCtrSpEffectB != null )
        {
            string szResName = "gacha_tokko_text_" + string.Format( "{0:D6}", spEffectID );
            TextureManager.LoadLotteryBannerTexture( szResName );
            this._texCtrSpEffectB.LoadWaitAndSet( szResName, null );
        }
    }

    /// <summary>
    /// Fills the detail area for one hero: texts, role and job icons, limit-break HP and ATK, card,
    /// badge, rarity, ability icons and the muso view. badgeID picks the badge picture and
    /// forceAbiID goes to the muso view. A null param returns at once and leaves the previous
    /// hero's details showing.
    /// </summary>
    private void RefreshOneDetail( heroCharaParameter param, int badgeID, int forceAbiID )
    {
        // 詳細.
        if (param == null)
        {
            return;
        }
        WidgetUtil.SafeSetLabel(this._labelName, param.name);
        WidgetUtil.SafeSetLabel(this._labelFurigana, param.name_kana);
        WidgetUtil.SafeSetLabel(this._labelNickname, param.title);

        WidgetUtil.SafeSetSpriteName(this._spriteRoleType,      LotteryUtil.GetRoleIconName(param.role_id));
        WidgetUtil.SafeSetSpriteName(this._spriteRoleTypeBG,    LotteryUtil.GetRoleIconBGName(param.role_id));

        WidgetUtil.SafeSetLabel(this._labelRollExplanation, param.role_text);
        // The role text colour comes from the role id, as do both role sprites.
        WidgetUtil.SafeSetColorWidget( this._labelRollExplanation, PartyRoleUtil.GetColorCode(param.role_id) );

        WidgetUtil.SafeSetLabel(this._labelHP, param.hpLimitBreakMax.ToString());
        WidgetUtil.SafeSetLabel(_labelATK, param.atkLimitBreakMax.ToString());

        WidgetUtil.SafeSetSpriteName(this._spriteJob, MapUtil.GetJobIconName(param.job_type, param.main_weapon_id));

        int curHeroID = param.cid;

        // 入り乱れるテキスト.
        if (this._viewRevenantSimpleArr != null && this._viewRevenantSimpleArr.Length >= 1)
        {
            LotteryPromoViewEventRevenantSimple viewHeroSimple = this._viewRevenantSimpleArr[0];
            if (viewHeroSimple != null)
            {
                viewHeroSimple.Refresh(param);
            }
        }

        // 立絵左端.
        if(this._texCtrCardArr != null && this._texCtrCardArr.Length >= 1)
        {
            // Slot 0 is turned back on and loaded with this hero, overriding the sort_id layout
            // until CoEffectForOne reloads it.
            string szResName_0 = TextureManager.GetPartyCharaStandFileName(curHeroID);
            TextureController texCtr = this._texCtrCardArr[0];
            if ( texCtr != null )
            {
                texCtr.EnableUITexture( true );
                texCtr.LoadWaitAndSet(szResName_0, null);
            }
        }

        // カード.
        if (this._texCtrCard != null)
        {
            string szResName_0 = TextureManager.GetHeroCardFileName(curHeroID);
            TextureManager.LoadHeroCardTexture(szResName_0);
            this._texCtrCard.LoadWaitAndSet(szResName_0, null);
        }

        // バッジ取得.
        if ( this._texCtrBadge != null )
        {
            // Badge id 0 disables the badge texture; any other id is padded to two digits, so 3
            // loads gacha_event_badge_03.
            bool bBadge = badgeID != 0;
            WidgetUtil.SafeEnableWidget( this._texCtrBadge._uiTex, bBadge );
            if ( bBadge )
            {
                string textName = "gacha_event_badge_" + string.Format( "{0:D2}", badgeID );
                TextureManager.LoadLotteryBannerTexture( textName );
                this._texCtrBadge.LoadWaitAndSet( textName, null );
            }
        }

        // レアリティ行.
        int nRarity = param.rarity;
        WidgetUtil.SafeSetSpriteName(this._spriteRarity, LotteryUtil.GetRarityIconName( nRarity ));
        if ( this._spriteRarityStarArr != null )
        {
            for (int i = 0; i < this._spriteRarityStarArr.Length; i++)
            {
                // Stars below the rarity are on and the rest are off: rarity 4 with six stars
                // enables stars 0 to 3 and disables 4 and 5.
                WidgetUtil.SafeEnableWidget(this._spriteRarityStarArr[i], i < nRarity);
            }
        }

        // アビリティ.
        int[] p_ablility_Arr = param.ability_id;
        if (p_ablility_Arr != null && this._spriteAbiMaskArr != null)
        {
            daAbility ddAbility = DataManager.ability;
            // Abilities beyond the number of icon sprites are ignored, and icons beyond the number
            // of abilities keep their previous sprite.
            for (int i = 0; i < p_ablility_Arr.Length; i++)
            {
                if (i < 0 || this._spriteAbiMaskArr.Length <= i)
                {
                    continue;
                }
                UISprite sprite = this._spriteAbiMaskArr[i];
                if (sprite == null)
                {
                    continue;
                }
                // ※ -1 は未設定として 0 と同様に扱う.
                int abilityID = p_ablility_Arr[i];

                string spName = null;
                // Both of these cases set a null sprite name, which blanks the icon; other ids are
                // looked up in the ability data for their type sprite.
                if (abilityID == -1 || abilityID == 0)
                {
                }
                else
                {
                    abilityParameter abiParam = ddAbility.GetAbility(abilityID);
                    spName = GlobalUtil.GetAbilityTypeSpName(abiParam, true, false, true);
                }
                sprite.spriteName = spName;
            }
        }

        // 無双.
        if ( this._viewMuso != null )
        {
            this._viewMuso.Refresh( param, forceAbiID );
        }
    }



	// ============================================================
	// for unity
	void Reset()
	{
        // Unity runs Reset in the editor when the component is added or reset; each field is found
        // by its path in the prefab hierarchy.
        this._panelRoot     = WidgetUtil.GetComponentWarn<UIPanel>(this);

		this._animCtr		= WidgetUtil.GetComponentWarn<Animation>(this);

        // 立ち絵.
        GameObject goCharaIllust = WidgetUtil.FindChildGameObject(gameObject,            "Chara illust");
        // Slot order follows the hierarchy order under this child, and that order is what sort_id
        // indexes.
        this._texCtrCardArr     = goCharaIllust.GetComponentsInChildren<TextureController>();

        // 右下バッジ.
        this._texCtrBadge       = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Texture_Badge_A");

        // タイトル.
        this._texCtrTitle               = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Texture_Title");

        // 背景.
        this._texCtrBG                  = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Texture_BG");

        // 売文字.
        this._texCtrSaleTextSingle      = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Text_appeal_1chara/Texture_text_1");
        this._texCtrSaleTextMulti       = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Text_appeal/Texture_text");
        
        // キャッチコピー.
        this._texCtrCatchCopy           = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Text_under/Text_catchcopy");

        // 入り乱れそろ.
        this._viewRevenantSimpleArr         = new LotteryPromoViewEventRevenantSimple[kPromoHeroTotal];
        this._viewRevenantSimpleArr[0]      = WidgetUtil.FindChildByPath<LotteryPromoViewEventRevenantSimple>(this.cachedTransform, "Chara name_00");
        this._viewRevenantSimpleArr[1]      = WidgetUtil.FindChildByPath<LotteryPromoViewEventRevenantSimple>(this.cachedTransform, "Chara name_01");
        this._viewRevenantSimpleArr[2]      = WidgetUtil.FindChildByPath<LotteryPromoViewEventRevenantSimple>(this.cachedTransform, "Chara name_02");

        // カード.
        this._texCtrCard                = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "Texture_Chara card");
        
        // パラメータ.
        this._labelName                 = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Chara_detail_ Name/Label_name");
        this._labelFurigana             = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Chara_detail_ Name/Label_name_furigana");
        this._labelNickname             = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Chara nickname/Label");
        this._labelRollExplanation      = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Chara_detail_Roll/Label");
        this._labelHP                   = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Chara_detail_HP/Label_number_HP");
        this._labelATK                  = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "Chara_detail_ATK/Label_number_ATK");
        // The four ability icons are filled in the order A, C, B, D, so ability index 1 appears in
        // icon C and index 2 in icon B.
        this._spriteAbiMaskArr      = new UISprite[4];
        this._spriteAbiMaskArr[0]   = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_Ability/Sprite_icon_A/Sprite_icon_A");
        this._spriteAbiMaskArr[2]   = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_Ability/Sprite_icon_B/Sprite_icon_B");
        this._spriteAbiMaskArr[1]   = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_Ability/Sprite_icon_C/Sprite_icon_C");
        this._spriteAbiMaskArr[3]   = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_Ability/Sprite_icon_D/Sprite_icon_D");
        this._spriteRoleType            = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_Roll/Sprite_icon_roll");
        this._spriteRoleTypeBG          = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_Roll/Sprite_Roll_base");

        this._spriteJob                 = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_ Name/Sprite_icon_job");

        this._spriteRarity              = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "Chara_detail_ Name/Sprite_rarity");
        Transform traRarityRoot         = WidgetUtil.FindTransform(this.cachedTransform, "Chara_detail_ Name/Rarity_star");
        // Every sprite under the star root counts as one star for the rarity display.
        this._spriteRarityStarArr       = traRarityRoot.gameObject.GetComponentsInChildren<UISprite>();

        this._viewMuso                  = WidgetUtil.GetComponentWarn<LotteryPromoViewMuso>( this );

        this._widgetNullSpEffect        = WidgetUtil.FindChildByPath<UIWidget>(this.cachedTransform, "SpEffect");
        this._texCtrSpEffectA           = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "SpEffect/Texture_Speff_Text_A");
        this._texCtrSpEffectB           = WidgetUtil.FindChildByPath<TextureController>(this.cachedTransform, "SpEffect/Texture_Speff_Text_B");
    }
}
