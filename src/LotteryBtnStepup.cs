/*
 * Fills a step-up lottery button with the current step, a 1-draw or 10-draw number sprite chosen
 * from lot_cnt, the price, the first-draw SSR balloon, and either an SSR-guaranteed panel or a
 * panel naming the step where the guarantee is reached. Refresh always sets the two SSR panels as
 * a pair, one on and one off. EnableSpriteLotNum10 switches the two sprites of the "10" display
 * together, and Reset fills every reference from fixed child paths.
 */
using UnityEngine;

/// <summary>
/// ステップアップボタン
/// </summary>
public class LotteryBtnStepup : _BaseLotteryBtn {
    [SerializeField]
    UILabel _labelStepCnt;
    [SerializeField]
    UILabel _labelStepLeft;
    [SerializeField]
    UILabel _labelPrice;
    [SerializeField]
    GameObject _goFirstSSR;
    [SerializeField]
    GameObject _goNullSSRReady;
    [SerializeField]
    GameObject _goNullSSRDetermination;
    [SerializeField]
    UISprite _spriteLotNum1;
    [SerializeField]
    UISprite[] _spriteLotNum10Arr;

    public override void Refresh(GachaButtonInfo btnInfo)
    {
        if (btnInfo == null) {
            return;
        }

        WidgetUtil.SafeSetLabel(_labelStepCnt, string.Format("[b]ステップ{0}[/b]", btnInfo.step));
        // 引く数
        int lotCnt = btnInfo.lot_cnt;
        // Any count of 10 or more uses the fixed 10-draw sprites; e.g. lot_cnt 1 instead shows the
        // single sprite with the name LotteryUtil.GetLotNumSpriteName returns for 1.
        if (lotCnt >= 10) {
            // 10回バージョン
            WidgetUtil.SafeEnableWidget(_spriteLotNum1, false);
            EnableSpriteLotNum10(true);
        }
        else {
            // 1回バージョン
            WidgetUtil.SafeEnableWidget(_spriteLotNum1, true);
            WidgetUtil.SafeSetSpriteName(_spriteLotNum1, LotteryUtil.GetLotNumSpriteName(lotCnt));
            EnableSpriteLotNum10(false);
        }
        // 書いてある値段
        string priceStr = string.Format("[b]{0}[/b]{1}", btnInfo.price, "個");
        WidgetUtil.SafeSetLabel(_labelPrice, priceStr);

        // 1回目の確定SSR
        WidgetUtil.SafeSetActive(_goFirstSSR, btnInfo.IsFirstSSRDetermination());
        // ステップアップでSSR確定の場合
        if (btnInfo.IsStepupSSRDetermination()) {
            WidgetUtil.SafeSetActive(_goNullSSRDetermination, true);
            WidgetUtil.SafeSetActive(_goNullSSRReady, false);
        }
        else {
            // Shows the sum ssr_confirm_step + step; e.g. step 2 with ssr_confirm_step 3 shows
            // step 5. _labelStepLeft is written only in this branch, so it keeps its earlier text
            // while the determination panel is shown.
            WidgetUtil.SafeSetLabel(_labelStepLeft, string.Format("[b]ステップ{0}[/b]", btnInfo.ssr_confirm_step + btnInfo.step));
            WidgetUtil.SafeSetActive(_goNullSSRDetermination, false);
            WidgetUtil.SafeSetActive(_goNullSSRReady, true);
        }
    }

    void EnableSpriteLotNum10(bool b)
    {
        // A missing array is skipped, and every sprite in it gets the same enabled state.
        if (_spriteLotNum10Arr != null) {
            foreach (var sprite in _spriteLotNum10Arr) {
                WidgetUtil.SafeEnableWidget(sprite, b);
            }
        }
    }

    void Reset()
    {
        _labelStepCnt = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Step up_A/Label");
        _labelStepLeft = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Step up_B/Label_B");
        _labelPrice = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "gacha_Ecube/Label");
        _goFirstSSR = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_balloon_first_SSR");
        _goNullSSRReady = WidgetUtil.FindChildGameObject(cachedGameObject, "Step up_B");
        _goNullSSRDetermination = WidgetUtil.FindChildGameObject(cachedGameObject, "Step up_C");
        _spriteLotNum1 = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "text/text_1");
        // The 10-draw number is made of two sprites, so the array is sized to exactly these two
        // child paths.
        _spriteLotNum10Arr = new UISprite[2];
        _spriteLotNum10Arr[0] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "text/text_10_0");
        _spriteLotNum10Arr[1] = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "text/text_10_1");
    }
}
