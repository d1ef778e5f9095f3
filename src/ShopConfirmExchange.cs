/*
 * Runs an exchange confirmation dialog. Refresh fills the item view and the price, and Bringin
 * starts a coroutine that tweens the window in, waits for yes, no or the Android back key, and
 * tweens it out. The caller polls IsIdle and IsEnd to follow progress, and reads IsYes or IsNo for
 * the answer once the state is End.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// ショップ交換確認 
/// </summary>
public class ShopConfirmExchange : BaseObject {
    enum State {
        None,
        In,
        Idle,
        Out,
        End,
    }

    private ShopCommonItemView _itemView = null;

    /// <summary>
    /// Button colliders are switched off while the window animates, so taps count only during Idle.
    /// </summary>
    [SerializeField]
    private BoxCollider[] _colArr = null;

    private UISprite _spriteCurrencyIcon = null;
    private UILabel _labelCurrency = null;
    private UILabel _labelPrice = null;
    private UILabel _labelMessage = null;
    private UITweener _tweener;

    private bool _onClickYes = false;
    private bool _onClickNo = false;
    private State _state = State.None;
	private IEnumerator _coMain;

    public bool IsYes() {
        return _onClickYes;
    }

    public bool IsNo() {
        return _onClickNo;
    }

	/// <summary>
	/// Ignored while a run is in progress; from None or End it stops any old coroutine and starts a
	/// new one.
	/// </summary>
	public void Bringin() {
		if (_state != State.None && _state != State.End) {
			return;
		}

		if (_coMain != null) {
			StopCoroutine (_coMain);
		}
		_coMain = CoMain ();
		StartCoroutine (_coMain);
	}

	public bool IsEnd() {
		return _state == State.End;
	}

	public bool IsIdle() {
		return _state == State.Idle;
	}

    public void Refresh(ShopItemDesc desc)
    {
        _itemView.Refresh(desc);
        SetPrice(desc.payment_type, desc.price);
    }

	private void EnableBtnCollider(bool b) {
        if (_colArr != null) {
            Array.ForEach (_colArr, delegate(BoxCollider p) {
                p.enabled = b;
            });
        }
    }

    // 金額の設定
    private void SetPrice(PaymentType type, int val)
    {
        // Every type except Vip is priced in revenant memory (TOKEN_ITEM).
        ItemCode itemCode = type == PaymentType.Vip ?  ItemCode.VIP_PT : ItemCode.TOKEN_ITEM;
        // 金額
        if (_labelPrice != null)
        {
            // The "#,0" format adds group separators and no decimals, so 12000 gives 12,000 under
            // a culture that groups digits with commas.
            _labelPrice.text = val.ToString("#,0");
        }

        // 金額通貨アイコン
        if (_spriteCurrencyIcon != null) {
            // VIP points get their own currency icon; every other code uses the second icon.
            if (itemCode == ItemCode.VIP_PT) {
                _spriteCurrencyIcon.spriteName = "com_icon_sp_00";
            } else {
                _spriteCurrencyIcon.spriteName = "com_icon_memoy_00";
            }
        }

        // 金額通貨単位
        if (_labelCurrency != null) {
            string sz = DataManager.item.GetUnit((int)itemCode);
			_labelCurrency.text = sz + "で交換！";
        }

        // メッセージ
        if (_labelMessage != null) {
            string name = DataManager.item.GetName((int)itemCode);
            _labelMessage.text = string.Format ("交換には{0}が必要なのだ。\n交換するであるか？", name);
        }
    }

    /// <summary>
    /// Finds widgets under the Window child; Refresh depends on _itemView being found here.
    /// </summary>
    private void Awake() {
        Transform trWindow = cachedTransform.FindChild ("Window");

        _tweener = trWindow.GetComponent<UITweener> ();
        _itemView = GetComponentInChildren<ShopCommonItemView>();

        _spriteCurrencyIcon = trWindow.FindChildByPath<UISprite> ("Null_Price/Sprite_Icon");

        _labelCurrency = trWindow.FindChildByPath<UILabel> ("Null_Price/Label_Price00");

        _labelPrice = trWindow.FindChildByPath<UILabel>("Null_Price/Label_Price");

        _labelMessage = trWindow.FindChildByPath<UILabel>("Null_Message/Label_Message");

        UIEventTrigger eventYes = trWindow.FindChildByPath<UIEventTrigger> ("Null_Buttons/Button_yes");
        eventYes.onClick.Add (new EventDelegate (OnClickYes));

        UIEventTrigger eventNo = trWindow.FindChildByPath<UIEventTrigger> ("Null_Buttons/Button_no");
        eventNo.onClick.Add(new EventDelegate(OnClickNo));
    }

	private IEnumerator CoMain() {
        // Both answers are reset at the start of each run, so an earlier result does not end the
        // wait at once.
        _onClickNo = false;
        _onClickYes = false;

		_state = State.In;

		EnableBtnCollider (false);
        _tweener.tweenFactor = 0.0f; 
        _tweener.PlayForward();
        while(_tweener.tweenFactor < 1.0f) {
            yield return null;
        }

		_state = State.Idle;
        EnableBtnCollider(true);

		while (!_onClickYes && !_onClickNo && !SequenceManager.IsAndroidBack ()) {
			yield return null;
		}
		// The back key is treated as No, and its flag is cleared so it is not seen a second time.
		if ( SequenceManager.IsAndroidBack () ) {
			SequenceManager.SetAndroidBack ( false );
			_onClickYes = false;
			_onClickNo = true;
		}

		_state = State.Out;
		EnableBtnCollider (false);
        // Set to 1 before reversing so that the out tween starts fully open and the loop ends when
        // the factor reaches 0.
        _tweener.tweenFactor = 1.0f;
        _tweener.PlayReverse();
        while( _tweener.tweenFactor > 0.0f) {
            yield return null;
        }

		_state = State.End;
	}

	public void OnClickYes() {
		Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");
		_onClickYes = true;
	}

	public void OnClickNo() {
		Sound.SE.PlaySE ("SE_HANYOU_TOUCH_04");
		_onClickNo = true;
	}

}
