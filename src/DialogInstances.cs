/*
 * Three NGUI dialog components for the lottery screen that share one flow. RefreshAndPlay stores
 * the caller's callback, fills labels from a GachaButtonInfo (or from two numbers) and the player
 * data, then starts the CoMain coroutine. CoMain fades the dialog in and polls each frame until
 * OnClickYes or OnClickNo sets _action or the Android back check fires. It then fades out and
 * reports true only for Yes. The click handlers and the coroutine communicate only through the
 * _action field, and Reset, which Unity calls when the component is added or reset in the editor,
 * looks up the child labels, the tweener and the two buttons by path and binds the buttons to the
 * handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LotteryDialogConfirm : BaseObject
{
    /// <summary>
    /// None means no choice yet, and CoMain keeps waiting while it stays None; anything other than
    /// Yes, including None after a back press, is reported to the callback as false.
    /// </summary>
    private enum Action
    {
        None,
        Yes,
        No,
    }

    [SerializeField]
    private UILabel _labelLotTotal;

    [SerializeField]
    private UILabel _labelMoney;

    [SerializeField]
    private UILabel _labelCard;

    [SerializeField]
    private UISprite _spriteIcon;

    [SerializeField]
    private UITweener _twFade;

    /// <summary>
    /// Stored by RefreshAndPlay and invoked once at the end of CoMain; when it is null the result
    /// is simply dropped.
    /// </summary>
    private System.Action<bool> _onClickCallback = null;

    private Action _action = Action.None;

    /// <summary>
    /// Before and after figures depend on the button's pay type: point spends gacha coins, while
    /// ticket and stone_ticket spend from the ticket total. For example, 500 coins and a price of
    /// 300 display 500 ⇒ 200. A pay type outside these three leaves both figures at 0 and the icon
    /// name null.
    /// </summary>
    public void RefreshAndPlay(GachaButtonInfo btnInfo, System.Action<bool> onClick)
    {   
        _onClickCallback = onClick;

        var player     = DataManager.user.player;

        int own        = 0;
        int left       = 0;

        string spriteName = null;

        if (btnInfo.type == GachaButtonInfo.PayType.point)
        {
            own       = player.GetOwnItem(ItemCode.GACHA_COIN);
            left      = own - btnInfo.price;

            spriteName = "com_icon_gachapoint_01";
        }
        else if (btnInfo.type == GachaButtonInfo.PayType.ticket)
        {
            int ticketTotal = LotteryUtil.GetTicketTotal();
            own        = ticketTotal;
            left       = own - btnInfo.price;


            spriteName = "com_icon_ticket_01";
        }
        else if (btnInfo.type == GachaButtonInfo.PayType.stone_ticket)
        {
            int ticketTotal = LotteryUtil.GetTicketTotal();
            own        = ticketTotal;
            // Unlike the ticket branch, the remaining count here is own minus one, whatever
            // btnInfo.price holds.
            left       = own - 1;


            spriteName = "com_icon_ticket_01";
        }

        int mCard  = player.cardMax;

        int oCard  = player.ownedCardTotal;
        // Projected card count after the draw, not capped: 95 owned, 10 draws and a maximum of 100
        // show 95/100 ⇒ 105/100.
        int left_c = oCard + btnInfo.lot_cnt;
        

        WidgetUtil.SafeSetSpriteName(_spriteIcon, spriteName);

        WidgetUtil.SafeSetLabel(_labelLotTotal, string.Format("ガチャを{0}回引きます。", btnInfo.lot_cnt));
        
        WidgetUtil.SafeSetLabel(_labelMoney, string.Format("{0}    ⇒    {1}", own, left ));
        WidgetUtil.SafeSetLabel(_labelCard, string.Format("{0}/{2}    ⇒    {1}/{2}", oCard, left_c, mCard));

        // Each call starts another coroutine, and all of them read the same _action and
        // _onClickCallback fields.
        StartCoroutine(CoMain());
    }

    private IEnumerator CoMain()
    {
        // Cleared here so that a choice left over from an earlier showing does not end the wait at
        // once.
        _action = Action.None;

        // Fade In 
        if (_twFade != null)
        {
            _twFade.PlayForward();

            // Polls once per frame until the forward tween reaches its end; without a tweener both
            // fade steps are skipped.
            while (_twFade.tweenFactor < 1.0f)
            {
                yield return null;
            }
        }

        // 待機
        while (_action == Action.None)
        {
            // A back press ends the wait with _action still None, so the callback receives false.
            if ( SequenceManager.IsAndroidBack() )
            {
                break;
            }

            yield return null;
        }

        // Fade Out
        if (_twFade != null)
        {
            _twFade.PlayReverse();

            // The callback runs only after the reverse tween has returned to 0, so the caller gets
            // the result once the dialog has faded out.
            while (_twFade.tweenFactor > 0.0f)
            {
                yield return null;
            }
        }

        if (_onClickCallback != null)
        {
            _onClickCallback(_action == Action.Yes);
        }
    }

    private void OnClickYes()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _action = Action.Yes;
    }

    private void OnClickNo()
    {
        Sound.SE.PlaySE("SE_CANCEL");

        _action = Action.No;
    }

    /// <summary>
    /// Editor-time wiring: the serialized fields receive whatever these child-path lookups return,
    /// so the paths must match the prefab hierarchy, and each button is bound to its handler.
    /// </summary>
    void Reset()
    {
        _labelLotTotal  = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_01"     );
        _labelMoney     = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Ecube"  );
        _labelCard      = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Revenant");
        _spriteIcon     = WidgetUtil.FindChildByPath<UISprite>(cachedTransform,"Null_Items/Sprite_Ecube");
        _twFade = GetComponent<UITweener>();

        var goButtonOk = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_OK");
        RegisterEventTrigger.ClearAndSetClick(goButtonOk, new EventDelegate(OnClickYes));

        var goButtonNo = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Cancel");
        RegisterEventTrigger.ClearAndSetClick(goButtonNo, new EventDelegate(OnClickNo));
    }
}
// eCube専用のバージョン
public class LotteryDialogConfirmECube : BaseObject
{
    private enum Action
    {
        None,
        Yes,
        No,
    }

    [SerializeField]
    private UILabel _labelLotTotal;

    [SerializeField]
    private UILabel _labelPayedECube;

    [SerializeField]
    private UILabel _labelGivenECube;

    [SerializeField]
    private UILabel _labelCard;

    [SerializeField]
    private UITweener _twFade;

    private System.Action<bool> _onClickCallback = null;

    private Action _action = Action.None;

    /// <summary>
    /// Shows paid and given ECube separately. pay_stone spends only paid ECube, while stone and
    /// stone_ticket spend given ECube first and take any remainder from paid. Any other pay type
    /// leaves both remaining figures at 0.
    /// </summary>
    public void RefreshAndPlay(GachaButtonInfo btnInfo, System.Action<bool> onClick)
    {   
        _onClickCallback = onClick;

        var player     = DataManager.user.player;

        int pay_total      = player.ECubePay;
        int given_total    = player.ECubeGiven;
        int pay_left    = 0;
        int given_left  = 0;

        if (btnInfo.type == GachaButtonInfo.PayType.pay_stone)
        {
            pay_left   = pay_total - btnInfo.price;
            given_left = given_total;
        }
        else if (
            btnInfo.type == GachaButtonInfo.PayType.stone    ||
            btnInfo.type == GachaButtonInfo.PayType.stone_ticket)
        {
            int price = btnInfo.price;
            // Example: 50 given, 200 paid, price 150: given drops to 0, the remaining price
            // becomes 100, and paid shows 200 ⇒ 100. With a price of 30 instead, given shows 50 ⇒
            // 20 and paid stays 200.
            if (given_total >= price)
            {
                given_left = given_total - price;
                pay_left   = pay_total;
            }
            else
            {
                given_left = 0;
                price     -= given_total;
                pay_left   = pay_total - price;
            }
        }

        int mCard  = player.cardMax;

        int oCard  = player.ownedCardTotal;
        int left_c = oCard + btnInfo.lot_cnt;
        

        WidgetUtil.SafeSetLabel(_labelLotTotal, string.Format("ガチャを{0}回引きます。", btnInfo.lot_cnt));
        WidgetUtil.SafeSetLabel(_labelPayedECube, string.Format("{0}    ⇒    {1}", pay_total, pay_left ));
        WidgetUtil.SafeSetLabel(_labelGivenECube, string.Format("{0}    ⇒    {1}", given_total, given_left ));
        WidgetUtil.SafeSetLabel(_labelCard, string.Format("{0}/{2}    ⇒    {1}/{2}", oCard, left_c, mCard));

        StartCoroutine(CoMain());
    }

    private IEnumerator CoMain()
    {
        _action = Action.None;

        // Fade In 
        if (_twFade != null)
        {
            _twFade.PlayForward();

            while (_twFade.tweenFactor < 1.0f)
            {
                yield return null;
            }
        }

        // 待機
        while (_action == Action.None)
        {
            if ( SequenceManager.IsAndroidBack() )
            {
                break;
            }
            yield return null;
        }

        // Fade Out
        if (_twFade != null)
        {
            _twFade.PlayReverse();

            while (_twFade.tweenFactor > 0.0f)
            {
                yield return null;
            }
        }

        if (_onClickCallback != null)
        {
            _onClickCallback(_action == Action.Yes);
        }
    }

    private void OnClickYes()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _action = Action.Yes;
    }

    private void OnClickNo()
    {
        Sound.SE.PlaySE("SE_CANCEL");

        _action = Action.No;
    }

    /// <summary>
    /// Two currency labels here: Text_Ecube_Pay for paid and Text_Ecube for given, the latter being
    /// the path LotteryDialogConfirm uses for its single currency label.
    /// </summary>
    void Reset()
    {
        _labelLotTotal  = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_01"         );
        _labelPayedECube  = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Ecube_Pay");
        _labelGivenECube    = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Ecube"  );
        _labelCard      = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Revenant"    );
        _twFade = GetComponent<UITweener>();

        var goButtonOk = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_OK");
        RegisterEventTrigger.ClearAndSetClick(goButtonOk, new EventDelegate(OnClickYes));

        var goButtonNo = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Cancel");
        RegisterEventTrigger.ClearAndSetClick(goButtonNo, new EventDelegate(OnClickNo));
    }
}



/// <summary>
/// Shortfall dialog with the same fade, wait and callback flow as the confirm dialogs, showing one
/// currency balance before and after.
/// </summary>
public class LotteryDialogLackOf : BaseObject
{
    private enum Action
    {
        None,
        Yes,
        No,
    }

    [SerializeField]
    private UILabel _labelCurrency;

    [SerializeField]
    private UITweener _twFade;

    [SerializeField]
    private Transform _SpriteEcube;


    private System.Action<bool> _onClickCallback = null;

    private Action _action = Action.None;

    /// <summary>
    /// The after value turns red through the NGUI color tags [ff0000]…[-] only when it is negative;
    /// 0 and above stay plain.
    /// </summary>
    public void RefreshAndPlay(int before, int after, System.Action<bool> onClick)
    {   
        _onClickCallback = onClick;

        string str = null;
        if (after >= 0)
        {
            str = string.Format("{0}    ⇒    {1}", before, after);
        }
        else
        {
            str = string.Format("{0}    ⇒    [ff0000]{1}[-]", before, after);
        }

        WidgetUtil.SafeSetLabel(_labelCurrency, str);
        {
            // Places the icon left of the label using the label width after the new text is set:
            // label width 200 and sprite width 40 at scale 1 move x by 100 + 20 + 10 = 130 left of
            // the label's local position.
            var pos  = _labelCurrency.transform.localPosition;
            pos.x   -= (_labelCurrency.localSize.x * 0.5f) + _SpriteEcube.GetComponent<UISprite>().localSize.x * _SpriteEcube.localScale.x * 0.5f + 10;
            _SpriteEcube.localPosition  = pos;
        }
        StartCoroutine(CoMain());
    }

    /// <summary>
    /// Picks the balance from the pay type: point uses gacha coins, pay_stone the paid ECube, and
    /// every other type the ECube total. Here the after value is always red whatever its sign, and
    /// the icon is not moved.
    /// </summary>
    public void RefreshAndPlay(GachaButtonInfo btnInfo, System.Action<bool> onClick)
    {   
        _onClickCallback = onClick;

        int total = 0;
        int left  = 0;

        PlayerInfo player = DataManager.user.player;

        if (btnInfo.type == GachaButtonInfo.PayType.point)
        {
            total = player.GetOwnItem(ItemCode.GACHA_COIN);
            left  = total - btnInfo.price;
        }
        else if (btnInfo.type == GachaButtonInfo.PayType.pay_stone)
        {
            total = player.ECubePay;
            left  = total - btnInfo.price;
        }
        else
        {
            total = player.ECubeTotal;
            left  = total - btnInfo.price;
        }
        
        WidgetUtil.SafeSetLabel(_labelCurrency, string.Format("{0}    ⇒    [ff0000]{1}[-]", total, left ));

        StartCoroutine(CoMain());
    }

    private IEnumerator CoMain()
    {
        _action = Action.None;

        // Fade In 
        if (_twFade != null)
        {
            _twFade.PlayForward();

            while (_twFade.tweenFactor < 1.0f)
            {
                yield return null;
            }
        }

        // 待機
        while (_action == Action.None)
        {
            if ( SequenceManager.IsAndroidBack() )
            {
                break;
            }

            yield return null;
        }

        // Fade Out
        if (_twFade != null)
        {
            _twFade.PlayReverse();

            while (_twFade.tweenFactor > 0.0f)
            {
                yield return null;
            }
        }

        if (_onClickCallback != null)
        {
            _onClickCallback(_action == Action.Yes);
        }
    }

    private void OnClickYes()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        _action = Action.Yes;
    }

    private void OnClickNo()
    {        
        Sound.SE.PlaySE("SE_CANCEL");

        _action = Action.No;
    }

    void Reset()
    {
        _labelCurrency = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Ecube"  );
        // Falls back to the Text_Gacha path when the Text_Ecube lookup yields null.
        if (_labelCurrency == null){
        _labelCurrency = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Items/Text_Gacha"  );
        }
        _twFade = GetComponent<UITweener>();

        var goButtonOk = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_OK");
        RegisterEventTrigger.ClearAndSetClick(goButtonOk, new EventDelegate(OnClickYes));

        var goButtonNo = WidgetUtil.FindChildGameObject(cachedGameObject, "Button_Cancel");
        RegisterEventTrigger.ClearAndSetClick(goButtonNo, new EventDelegate(OnClickNo));

        _SpriteEcube     = WidgetUtil.FindChildByPath<Transform>(cachedTransform, "Null_Items/Sprite_Ecube"  );
    }
}
