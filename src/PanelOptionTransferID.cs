/// <summary>
/// Shows the account's transfer ID and lets the user set a transfer password, driven by a state
/// machine that the owner advances through UpdateOutside. Bringin opens the panel, first fetching
/// transfer account data when none is loaded. In grows the panel, then Idle watches for exit, focus
/// on either password field, or the send button. Leaving a field validates its text, and send posts
/// the first password. Each warning or result appears in a dialog, and closing it moves to a state
/// chosen in advance, usually Idle. Out reverses the animation and ends in End, which IsEnd
/// reports.
/// </summary>
public class PanelOptionTransferID : PanelOptionBase
{
	[UnityEngine.SerializeField] TweenScale _twScale = null;

	private UILabel _labelID = null;
	private UILabel _labelPassword1 = null;
	private UILabel _labelPassword2 = null;
	private UILabel _labelPassLimit = null;
	private UnityEngine.GameObject _passwordLimit = null;
	private UIInput _uiInputPassword1 = null;
	private UIInput _uiInputPassword2 = null;
	private UnityEngine.BoxCollider _boxColPasswordRe = null;
	private NGUIButtonColorRecursive _uiBtnSend = null;

	private string _password1 = null;
	private string _password2 = null;

	private bool _validPassword1 = false;
	private bool _validPassword2 = false;

	private bool _onClickSend = false;

	private StateMachine<State> _stateMachine = null;

	private OptionEffectBtnsFader _effectBtnsFader = null;

	/// <summary>
	/// These bounds drive both the check in ST_EditPassword and the warning text, so the two stay
	/// in step.
	/// </summary>
	const int kPassMin = 6;
	const int kPassMax = 12;

	const string kResPath = "2D_WC/Prefab/Option/TransferID/PanelOptionTransferID";

	/// <summary>
	/// Instantiates the prefab under the parent. The result is null if the prefab's root lacks this
	/// component.
	/// </summary>
	public static PanelOptionTransferID Create(UnityEngine.GameObject goParent)
	{
		UnityEngine.Object obj = WidgetUtil.ResLoad(kResPath);
		UnityEngine.GameObject goInst = NGUITools.AddChild(goParent, obj as UnityEngine.GameObject);
		PanelOptionTransferID panel = goInst.GetComponent<PanelOptionTransferID>();
		return panel;
	}

	public void Bringin()
	{
		cachedGameObject.SetActive(true);

		// With no account loaded, the account is fetched before animating in, because Idle reads
		// its ID and validity time.
		if (DataManager.user.account == null)
		{
			_stateMachine.SetNextStateImmediate(State.HttpGetTransAccount);
		}
		else
		{
			_stateMachine.SetNextStateImmediate(State.In);
		}
	}

	public void Dismiss()
	{
		// Jumps straight to End and skips the Out animation, so IsEnd is true as soon as this
		// returns.
		_stateMachine.SetNextStateImmediate(State.End);

		cachedGameObject.SetActive(false);
	}

	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	public bool CheckAndroidBackKey()
	{
		if (!SequenceManager.IsAndroidBack(false)) { return false; }
		// The back key is handled only while idle. During animations, edits, dialogs or requests
		// it returns false and leaves the key to the caller.
		if (_stateMachine.CurrentState == State.Idle)
		{
			_stateMachine.SetNextStateImmediate(State.Out);
			return true;
		}

		return false;
	}

	private void ProcSubmitPassword()
	{
		// Re-entry becomes tappable once the first field has any text, and send once the second
		// field has any. No format check happens here, unlike Idle's entry, which uses the
		// validity flags.
		bool b = !string.IsNullOrEmpty(_uiInputPassword1.value);
		EnablePasswordRe(b);

		b = !string.IsNullOrEmpty(_uiInputPassword2.value);
		EnableSendButton(b);
	}

	private void EnablePasswordRe(bool b)
	{
		if (_boxColPasswordRe != null)
		{
			_boxColPasswordRe.enabled = b;
		}
	}

	private void EnableSendButton(bool b)
	{
		if (_uiBtnSend != null)
		{
			_uiBtnSend.isEnabled = b;
		}
	}

	private bool IsSamePassword()
	{
		return _uiInputPassword1.value == _uiInputPassword2.value;
	}

	private void SetUserID(string id)
	{
		if (_labelID != null)
		{
			_labelID.text = id;
		}
	}

	private bool IsValidPasswordTime(int passValidTime)
	{
		// The limit must be strictly later than server time, so a limit equal to the current time
		// counts as expired.
		return (passValidTime) > DataManager.getServerTime();
	}

	const string kConfiguredMsg  = "設定済 (タップで再設定可能)";
	const string kSettingRuleMsg = "半角英数字6文字以上12文字以内";
	private void SetPasswordLimit(int passValidTime)
	{
		if (_labelPassLimit != null)
		{
			// A positive time means a password has been set. Zero or less shows only the rule hint
			// and leaves the limit panel as it was.
			if (passValidTime > 0)
			{
				string strValid = null;
				if (IsValidPasswordTime(passValidTime))
				{
					strValid = string.Format("現在設定されているパスワードは\r\n{0} まで有効です。", DataManager.getTimeString(passValidTime, false, true));

					// The placeholder is written only while the field is empty, so typed text is
					// never replaced.
					if (string.IsNullOrEmpty(_uiInputPassword1.value))
					{
						SetPasswordFirst(kConfiguredMsg);
					}
				}
				else
				{
					strValid = string.Format("{0}現在のパスワードは期限切れです。[-]\r\n再度設定してください。", NGUIFontColorTag.red);
					if (string.IsNullOrEmpty(_uiInputPassword1.value))
					{
						SetPasswordFirst(kSettingRuleMsg);
					}
				}
				_labelPassLimit.text = strValid;
				_passwordLimit.SetActive(true);
			}
			else
			{
				if (string.IsNullOrEmpty(_uiInputPassword1.value))
				{
					SetPasswordFirst(kSettingRuleMsg);
				}
			}
		}
	}

	private void SetPasswordFirst(string sz)
	{
		if (_labelPassword1 != null)
		{
			_labelPassword1.text = sz;
		}
	}

	private void SetPasswordSecond(string sz)
	{
		if (_labelPassword2 != null)
		{
			_labelPassword2.text = sz;
		}
	}

	private void Awake()
	{
		// States with only an enter handler do nothing per update. They wait for an HTTP or dialog
		// callback to choose the next state.
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.In, ST_In_Enter, ST_In, null);
		_stateMachine.Add(State.HttpGetTransAccount, ST_HttpGetTransAccount_Enter, null, null);
		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle, null);
		_stateMachine.Add(State.EditPassword, ST_EditPassword_Enter, ST_EditPassword, null);
		_stateMachine.Add(State.WarningInvalidPass, ST_WarningInvalidPass_Enter, null, null);
		_stateMachine.Add(State.EditPasswordRe,ST_EditPasswordRe_Enter, ST_EditPasswordRe, null);
		_stateMachine.Add(State.WarningNotSamePass, ST_WarningNotSamePass_Enter, null, null);
		_stateMachine.Add(State.HttpPassword, ST_HttpPassword_Enter, null, null);
		_stateMachine.Add(State.PasswordSuccess, ST_PasswordSuccess_Enter, null, null);
		_stateMachine.Add(State.PasswordFail, ST_PasswordFail_Enter, null, null);
		_stateMachine.Add(State.Out, ST_Out_Enter, ST_Out, null);
		_stateMachine.Add(State.End);

		_labelID = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_TransferID/null_transferID/inputForm/LabelID");
		_labelPassword1 = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_TransferID/null_pass/inputForm/LabelID");
		_labelPassword2 = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_TransferID/null_passRe/inputForm/LabelID");
		_labelPassLimit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_TransferID/null_PasswordLimit/LabelPasswordLimit");
		_passwordLimit = WidgetUtil.FindChildByPath<UnityEngine.Transform>(cachedTransform, "null_TransferID/null_PasswordLimit").gameObject;
		_passwordLimit.SetActive(false);

		UIWidget widget = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null_TransferID/null_transferID/btnCopy");
		RegisterEventTrigger.SetClick(widget.cachedGameObject, new EventDelegate(this.OnClickCopy));

		widget = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null_TransferID/btnSend");
		RegisterEventTrigger.SetClick(widget.cachedGameObject, new EventDelegate(this.OnClickSend));

		_uiInputPassword1 = WidgetUtil.FindChildByPath<UIInput>(cachedTransform, "null_TransferID/null_pass");
		_uiInputPassword1.onSubmit.Add(new EventDelegate(this.OnSubmitPassword));
		_uiInputPassword2 = WidgetUtil.FindChildByPath<UIInput>(cachedTransform, "null_TransferID/null_passRe");
		_uiInputPassword2.onSubmit.Add(new EventDelegate(this.OnSubmitPassword));

		_boxColPasswordRe = WidgetUtil.FindChildByPath<UnityEngine.BoxCollider>(cachedTransform, "null_TransferID/null_passRe");

		_uiBtnSend = WidgetUtil.FindChildByPath<NGUIButtonColorRecursive>(cachedTransform, "null_TransferID/btnSend");

		_effectBtnsFader = OptionCommonInterface.instance.GetEffectBtnsFader();

		SetPasswordFirst("---");
	}

	private void Start()
	{
		ProcSubmitPassword();
	}

	public void UpdateOutside()
	{
		// The state machine runs only through this call. Without it being called each frame, no
		// transition or polling happens.
		_stateMachine.Update();
	}

	private void ResetFlg()
	{
		ResetClickExit();
		// Each state entry clears the send flag, so a send click made outside Idle is dropped when
		// the next state begins.
		_onClickSend = false;
	}

	private void ST_HttpGetTransAccount_Enter()
	{
		ResetFlg();
		SendGetTransAccount();
	}

	private void SendGetTransAccount()
	{
		SequenceManager.ShowProgressIcon(true);

		// Success only moves to In. A failure shows the error code and then closes the panel
		// through End.
		DataManager.accessor.getTransAccount((DP_RESULT res) => {

			SequenceManager.ShowProgressIcon(false);

			if (res == DP_RESULT.OK)
			{
				_stateMachine.SetNextState(State.In);
			}
			else
			{
				string strFatalError = string.Format("引き継ぎのための情報が取得できませんでした。\r\n現在このIDは引き継ぎできません。\r\n(Err:{0})", (int)res);
				ShowInfoWindow(strFatalError, State.End);
			}
		});
	}

	private void ST_In_Enter()
	{
		_twScale.PlayForward();
		_effectBtnsFader.FadeoutAll();
	}

	private void ST_In()
	{
		// Idle starts only once the scale tween has fully finished and the other buttons have
		// faded out.
		if ((_twScale.tweenFactor >= 1.0f) && _effectBtnsFader.IsEndAnim())
		{
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
	}

	private void ST_Idle_Enter()
	{
		ResetFlg();

		UserAccount account = DataManager.user.account;
		SetUserID(account.account);
		SetPasswordLimit(account.pass_validtime);

		// Here the buttons follow validity, while ProcSubmitPassword uses only the presence of
		// text, so their state can differ between the two.
		EnablePasswordRe(_validPassword1);
		EnableSendButton(_validPassword1&&_validPassword2);
	}

	private void ST_Idle()
	{
		// The checks run in this order each update, so an exit click wins over a focused field,
		// and both win over send.
		if (IsClickExit())
		{
			_stateMachine.SetNextStateImmediate(State.Out);
		}
		else if (_uiInputPassword1.isSelected)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_stateMachine.SetNextStateImmediate(State.EditPassword);
		}
		else if (_uiInputPassword2.isSelected)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_stateMachine.SetNextStateImmediate(State.EditPasswordRe);
		}
		else if (_onClickSend)
		{
			if(IsSamePassword())
			{
				_stateMachine.SetNextStateImmediate(State.HttpPassword);
			}
			else
			{
				_stateMachine.SetNextStateImmediate(State.WarningNotSamePass);
			}
		}
	}

	private void ST_EditPassword_Enter()
	{
		ResetFlg();
	}

	private void ST_EditPassword()
	{
		// Validation waits until focus leaves the field, then requires ASCII letters and digits
		// only, with a length of 6 to 12. For example, abc12 fails with length 5, abc123 passes,
		// and an empty field fails the pattern.
		if (!_uiInputPassword1.isSelected)
		{
			_password1 = _uiInputPassword1.value;

			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(_password1, "^[a-zA-Z0-9]+$");
			if(m.Success && (kPassMin <= _password1.Length) && (_password1.Length <= kPassMax))
			{
				_validPassword1 = true;

				// When the confirmed copy no longer matches, the second field's label asks for
				// re-entry.
				if(_password1 != _password2)
				{
					SetPasswordSecond("確認のため再入力してください");
				}

				_stateMachine.SetNextStateImmediate(State.Idle);
			}
			else
			{
				_validPassword1 = false;

				_stateMachine.SetNextStateImmediate(State.WarningInvalidPass);
			}
		}
	}

	private void ST_WarningInvalidPass_Enter()
	{
		ResetFlg();

		string strWarning = string.Format("パスワードは、半角英数字\r\n{0}{1}文字以上、{2}文字以内[-]で\r\n設定してください。", NGUIFontColorTag.red, kPassMin, kPassMax);
		ShowInfoWindow(strWarning, State.Idle);
	}

	private void ST_EditPasswordRe_Enter()
	{
		ResetFlg();
	}

	private void ST_EditPasswordRe()
	{
		if (!_uiInputPassword2.isSelected)
		{
			_password2 = _uiInputPassword2.value;
			// The comparison uses the first password as cached when its field was last left, not
			// the field's live value.
			if (_password2 == _password1)
			{
				_validPassword2 = true;
				_stateMachine.SetNextStateImmediate(State.Idle);
			}
			else
			{
				_validPassword2 = false;
				_stateMachine.SetNextStateImmediate(State.WarningNotSamePass);
			}
		}
	}

	private void ST_WarningNotSamePass_Enter()
	{
		ResetFlg();
		ShowInfoWindow(kMisMatchPassword, State.Idle);
	}

	private void ST_HttpPassword_Enter()
	{
		ResetFlg();
		SendPassword(_password1);
	}

	private void SendPassword(string password)
	{
		SequenceManager.ShowProgressIcon(true);

		DataManager.accessor.setTransPassword((DP_RESULT res) => {

			// The progress icon is hidden before the destroyed-panel check, so it is cleared even
			// when the panel is gone.
			SequenceManager.ShowProgressIcon(false);

			// 画面修了済でインスタンスなしならば処理しない
			if (this == null) { return; }

			// Both fields and both validity flags are cleared whatever the result, so the next
			// attempt starts from empty inputs.
			_uiInputPassword1.value = string.Empty;
			_uiInputPassword2.value = string.Empty;

			_password1 = _uiInputPassword1.value;
			_password2 = _uiInputPassword2.value;

			_validPassword1 = false;
			_validPassword2 = false;

			if (res == DP_RESULT.OK)
			{
				_stateMachine.SetNextState(State.PasswordSuccess);
			}
			else
			{
				_stateMachine.SetNextState(State.PasswordFail);
			}

		}, password);
	}

	private void ShowInfoWindow(string msg, State nextState)
	{
		// The dialog's result is ignored, and closing it in any way moves to nextState. Every
		// caller's state has no update handler, so nothing else runs while the dialog is open.
		InfoWindow.Show((bool ret2) => {

			_stateMachine.SetNextState(nextState);

		}, PanelCommonDialog.TitleType.None, null, msg, Message.Get(Message.GameInfo.OK), null, true, true,
		PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	const string kMisMatchPassword = "パスワードが一致しません。\nもう一度入力してください。";
	private void ST_PasswordSuccess_Enter()
	{
		ResetFlg();

		string strValidTime = DataManager.getTimeString(DataManager.user.account.pass_validtime, false, true);
		string informsg = string.Format
						  (
							  "[f8f8f8]引き継ぎ用パスワードを設定しました。\r\n他の端末でアカウントを引き継いでプレイする場合は、\r\n" +
							  "移行先の端末にアプリをダウンロードしたあと、\r\nタイトル画面の「引き継ぎ」メニューから\r\nこのＩＤとパスワードを入力してください。\\n\r\n" +
							  "[12ff72]今回入力されたパスワードは、 [ff0000]{0}[12ff72] まで有効です。\r\n引き継ぎ成功後、このパスワードは無効になります。[-]",
							  strValidTime
						  );
		ShowInfoWindow(informsg, State.Idle);
	}

	private void ST_PasswordFail_Enter()
	{
		ResetFlg();
		const string strPassFirstExpiration = "エラーのためパスワードが設定できませんでした。\r\nもう一度入力してください。";
		ShowInfoWindow(strPassFirstExpiration, State.Idle);
	}


	private void ST_Out_Enter()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		ResetFlg();
		// Reverses the same tween used by In. ST_Out waits for it to reach 0 and for the buttons
		// to fade back in.
		_twScale.PlayReverse();
		_effectBtnsFader.FadeinAll();
	}

	private void ST_Out()
	{
		if( (_twScale.tweenFactor <= 0.0f) && _effectBtnsFader.IsEndAnim())
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
	}

	private void OnSubmitPassword()
	{
		ProcSubmitPassword();
	}

	private void OnClickCopy()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		// Copies a labelled string containing the account ID, not the bare ID.
		string strClip = string.Format("ワールドチェイン引き継ぎID：{0}", DataManager.user.account.account);
		NativePlugin.SetClipBoard(strClip);
	}

	private void OnClickSend()
	{
		Sound.SE.PlaySE("SE_FIX");
		// Only raises a flag, and ST_Idle acts on it during its next update.
		_onClickSend = true;
	}

	private enum State
	{
		/// <summary>
		/// None is the start state and has no handlers, so nothing happens until Bringin picks a
		/// state.
		/// </summary>
		None = 0,
		In,
		HttpGetTransAccount,
		Idle,
		EditPassword,
		WarningInvalidPass,
		EditPasswordRe,
		WarningNotSamePass,
		HttpPassword,
		PasswordSuccess,
		PasswordFail,
		Out,

		End
	}
}
