/*
 * Runs a result window from one coroutine. Bringin starts CoMain, which tweens the window in,
 * waits for the OK button or the Android back key, tweens it out, and ends in State.End. Callers
 * poll IsIdle and IsEnd to follow progress. The button collider is off while a tween runs, so taps
 * register only in Idle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ShopResultExchange : BaseObject
{
    void Awake()
    {
        Transform trWindow = cachedTransform.FindChild("Window");
        _tweener = trWindow.GetComponent<UITweener>();
        _itemView = GetComponentInChildren<ShopCommonItemView>();

        UIEventTrigger etbtn = WidgetUtil.FindChildByPath<UIEventTrigger>(trWindow, "Null_Buttons/Button_ok");
        etbtn.onClick.Add(new EventDelegate(this.OnClickYes));
    }

    public void Bringin()
    {
        // Calls made while a run is in progress are ignored; a run restarts only from None or End.
        if (_state != State.None && _state != State.End)
        {
            return;
        }

        if (_coMain != null)
        {
            StopCoroutine(_coMain);
        }

        _coMain = CoMain();
        StartCoroutine(_coMain);
    }

    IEnumerator CoMain()
    {
        _onClickYes = false;

        _state = State.In;
        EnableBtnCollider(false);
        // The factor is reset to 0 first, so a finished earlier run cannot end the wait at once.
        _tweener.tweenFactor = 0.0f;
        _tweener.PlayForward();
        while (_tweener.tweenFactor < 1.0f)
        {
            yield return null;
        }
        _state = State.Idle;
        EnableBtnCollider(true);

        while (!_onClickYes && !SequenceManager.IsAndroidBack())
        {
            yield return null;
        }

        // The back flag is cleared so the same press is not read again, and the press then counts
        // as OK.
        if (SequenceManager.IsAndroidBack())
        {
            SequenceManager.SetAndroidBack(false);
            _onClickYes = true;
        }

        _state = State.Out;
        EnableBtnCollider(false);
        _tweener.tweenFactor = 1.0f;
        _tweener.PlayReverse();
        while (_tweener.tweenFactor > 0.0f)
        {
            yield return null;
        }
        _state = State.End;
    }

    public bool IsEnd()
    {
        return (_state == State.End);
    }
    public bool IsIdle()
    {
        return (_state == State.Idle);
    }

    public void Refresh(ShopItemDesc desc)
    {
        _itemView.Refresh(desc);
    }

    public void OnClickYes()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        _onClickYes = true;
    }

    void EnableBtnCollider(bool b)
    {
        if (_col != null)
        {
            _col.enabled = b;
        }
    }


    private ShopCommonItemView  _itemView;
    [SerializeField]
    UnityEngine.BoxCollider _col;
    UITweener _tweener;

    bool _onClickYes;

    State _state;
    System.Collections.IEnumerator _coMain;
    enum State
    {
        None,
        In,
        Idle,
        Out,
        End,
    }
};
