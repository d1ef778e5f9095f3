/*
 * Panel that shows current and next ticket and AP counts with OK and close buttons. Init stores
 * the two callbacks and Refresh writes the four labels. Bringin and Dismiss play the window tween
 * forward or back, while IsDoneBringin and IsDoneDismiss poll for its end.
 */
using UnityEngine;

public class MapQuestSkip : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/Quest/Panel_Quest_SkipInfo";

    [SerializeField] UILabel _NowTicket;
    [SerializeField] UILabel _NextTicket;
    [SerializeField] UILabel _NowAp;
    [SerializeField] UILabel _NextAp;
    [SerializeField] UITweener _twFade;

    System.Action _onClickOk;
    System.Action _onClickClose;

    public void Init(System.Action onClickOk, System.Action onClickClose)
    {
        _onClickOk = onClickOk;
        _onClickClose = onClickClose;
    }

    /// <summary>
    /// There are no null checks here, so all four labels must be bound.
    /// </summary>
    public void Refresh(int nowTicket, int nextTicket, int nowAp, int nextAp)
    {
        _NowTicket.text = nowTicket.ToString();
        _NextTicket.text = nextTicket.ToString();
        _NowAp.text = nowAp.ToString();
        _NextAp.text = nextAp.ToString();
    }

    public void Bringin()
    {
        if (_twFade != null) _twFade.PlayForward();
    }
    public bool IsDoneBringin()
    {
        // Bring-in is done when the tween factor reaches 1. With no tween it reports done at once.
        if (_twFade != null) return _twFade.tweenFactor >= 1f;
        return true;
    }

    public void Dismiss()
    {
        if (_twFade != null) _twFade.PlayReverse();
    }
    public bool IsDoneDismiss()
    {
        // Dismiss is done once the factor is back to 0.
        if (_twFade != null) return _twFade.tweenFactor <= 0f;
        return true;
    }

    public void OnClickOk()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if (_onClickOk != null) _onClickOk();
    }

    /// <summary>
    /// Close plays the cancel sound, not the touch sound used by OK. Either callback may be null.
    /// </summary>
    public void OnClickClose()
    {
        Sound.SE.PlaySE("SE_CANCEL");
        if (_onClickClose != null) _onClickClose();
    }

    void Reset()
    {
        _NowTicket = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_Message/Ticket/NowTicket");
        _NextTicket = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_Message/Ticket/NextTicket");
        _NowAp = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_Message/Ap/NowAp");
        _NextAp = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Window/null_Message/Ap/NextAp");
         // The fade field is filled with the TweenScale on Window.
         _twFade = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "Window");
    }
}
