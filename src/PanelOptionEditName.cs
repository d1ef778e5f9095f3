/*
 * Lets the player change both the player name and the hero name through a state machine, which the
 * owner advances by calling UpdateOutside each frame. Bringin starts the open tween and fades out
 * the option buttons, and Idle then polls click flags and input focus. Leaving an input field
 * passes through an edit state that restores an emptied field, converts the text and updates the
 * Send button. Send checks both names before calling playerRename, and the server result leads to
 * a success or failure dialog that returns to Idle. Closing plays the tween in reverse until End,
 * which IsEnd reports.
 */
using System;
using UnityEngine;

public class PanelOptionEditName : PanelOptionBase
{
	private enum State
	{
		None = 0,
		In = 1,
		Idle = 2,
		WarningInvalidName = 3,
		EditPlayerName = 4,
		EditHeroName = 5,
		HttpName = 6,
		RenameSuccess = 7,
		RenameFail = 8,
		Out = 9,
		End = 10
	}

	/// <summary>
	/// Maximum name length. IsValidName and GetInvalidNameErrorMsg each use the literal value 7.
	/// </summary>
	private const int kNameLengthMax = 7;

	private const string kResPath = "2D_WC/Prefab/Option/EditName/PanelOptionEditName";

	private TweenScale _twScale;

	private UIInput _uiInputPlayerName;

	private UIInput _uiInputHeroName;

	/// <summary>
	/// Click flags set by the button handlers and read by ST_Idle; ResetFlg clears them on entry to
	/// most states.
	/// </summary>
	private bool _onClickClose;

	private bool _onClickSend;

	private StateMachine<State> _stateMachine;

	private OptionEffectBtnsFader _effectBtnsFader;

	/// <summary>
	/// Kept from a failed rename so that ST_RenameFail_Enter can pick its message.
	/// </summary>
	private DP_RESULT _resultCode;

	private bool _btnEnable;

	private NGUIButtonColorRecursive _btnSend;

	public static PanelOptionEditName Create(GameObject goParent)
	{
		UnityEngine.Object original = WidgetUtil.ResLoad("2D_WC/Prefab/Option/EditName/PanelOptionEditName");
		GameObject gameObject = NGUITools.AddChild(goParent, original as GameObject);
		return gameObject.GetComponent<PanelOptionEditName>();
	}

	public void Bringin()
	{
		cachedGameObject.SetActive(true);
		_stateMachine.SetNextStateImmediate(State.In);
	}

	public void Dismiss()
	{
		_stateMachine.SetNextStateImmediate(State.End);
		cachedGameObject.SetActive(false);
	}

	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	public bool CheckAndroidBackKey()
	{
		// The back key is taken only while Idle; in any other state this returns false and the
		// panel is left as it is.
		if (!SequenceManager.IsAndroidBack(false))
		{
			return false;
		}
		if (_stateMachine.CurrentState == State.Idle)
		{
			_stateMachine.SetNextStateImmediate(State.Out);
			return true;
		}
		return false;
	}

	private string GetInvalidNameErrorMsg()
	{
		string path = Message.Get(Message.Error.OptionInvalidName);
		string arg = 7.ToString();
		return string.Format(path, arg.ToZenkaku());
	}

	private void SetPlayerName(string sz)
	{
		if (_uiInputPlayerName != null)
		{
			_uiInputPlayerName.value = sz;
		}
	}

	private void SetHeroName(string sz)
	{
		if (_uiInputHeroName != null)
		{
			_uiInputHeroName.value = sz;
		}
	}

	private string GetPlayerName()
	{
		return (!(_uiInputPlayerName != null)) ? null : _uiInputPlayerName.value;
	}

	private string GetHeroName()
	{
		return (!(_uiInputHeroName != null)) ? null : _uiInputHeroName.value;
	}

	private void Awake()
	{
		// The warning, HTTP, success and fail states act only on entry. They then wait for a
		// dialog or the server callback to choose the next state.
		_stateMachine = new StateMachine<State>(State.None, ToString());
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.In, ST_In_Enter, ST_In);
		_stateMachine.Add(State.Idle, ST_Idle_Enter, ST_Idle);
		_stateMachine.Add(State.WarningInvalidName, ST_WarningName_Enter);
		_stateMachine.Add(State.EditPlayerName, ST_EditPlayerName_Enter, ST_EditPlayerName);
		_stateMachine.Add(State.EditHeroName, ST_EditHeroName_Enter, ST_EditHeroName);
		_stateMachine.Add(State.HttpName, ST_HttpName_Enter);
		_stateMachine.Add(State.RenameSuccess, ST_RenameSuccess_Enter);
		_stateMachine.Add(State.RenameFail, ST_RenameFail_Enter);
		_stateMachine.Add(State.Out, ST_Out_Enter, ST_Out);
		_stateMachine.Add(State.End);
		UIWidget uIWidget = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null_Edit/btnSend");
		RegisterEventTrigger.SetClick(uIWidget.cachedGameObject, new EventDelegate(OnClickSend));
		_btnSend = uIWidget.GetComponent<NGUIButtonColorRecursive>();
		// Send starts disabled, and OnNameUpdated enables it only when a field differs from the
		// stored names.
		_btnEnable = false;
		_btnSend.isEnabled = _btnEnable;
		_uiInputPlayerName = WidgetUtil.FindChildByPath<UIInput>(cachedTransform, "null_Edit/null_playerName");
		_uiInputHeroName = WidgetUtil.FindChildByPath<UIInput>(cachedTransform, "null_Edit/null_heroName");
		_twScale = WidgetUtil.FindChildByPath<TweenScale>(cachedTransform, "null_Edit");
		// Needs OptionCommonInterface.instance to exist when this panel awakes.
		_effectBtnsFader = OptionCommonInterface.instance.GetEffectBtnsFader();
	}

	private void Start()
	{
		// The fields are filled in Start, after Awake has found the input widgets.
		PlayerInfo player = DataManager.user.player;
		SetPlayerName(player.name);
		SetHeroName(player.heroName);
	}

	public void UpdateOutside()
	{
		_stateMachine.Update();
	}

	private void ResetFlg()
	{
		_onClickClose = false;
		_onClickSend = false;
		ResetClickExit();
	}

	private void ShowInfoWindow(string msg, State nextState)
	{
		InfoWindow.Show(delegate
		{
			// The next state is set from the dialog's callback, so the machine stays in its
			// current state until the dialog is dismissed.
			_stateMachine.SetNextState(nextState);
		}, PanelCommonDialog.TitleType.None, null, msg, "OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
	}

	private void ST_In_Enter()
	{
		_twScale.PlayForward();
		_effectBtnsFader.FadeoutAll();
		ConvertToFullWidth();
	}

	private void ST_In()
	{
		// Input is accepted only after the tween reaches full scale and the button fade has
		// finished.
		if (_twScale.tweenFactor >= 1f && _effectBtnsFader.IsEndAnim())
		{
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
	}

	private void ST_Idle_Enter()
	{
		ResetFlg();
	}

	private void ST_Idle()
	{
		// The branch order sets priority: exit and close win over focus changes, and focus wins
		// over a pending send in the same frame.
		if (IsClickExit())
		{
			_stateMachine.SetNextStateImmediate(State.Out);
		}
		else if (_onClickClose)
		{
			_stateMachine.SetNextStateImmediate(State.Out);
		}
		else if (_uiInputPlayerName.isSelected)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_stateMachine.SetNextStateImmediate(State.EditPlayerName);
		}
		else if (_uiInputHeroName.isSelected)
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
			_stateMachine.SetNextStateImmediate(State.EditHeroName);
		}
		else if (_onClickSend)
		{
			// The text is converted before validation, so the check sees the same text that is
			// sent.
			ConvertToFullWidth();
			if (IsValidName(GetPlayerName()) && IsValidName(GetHeroName()))
			{
				_stateMachine.SetNextStateImmediate(State.HttpName);
			}
			else
			{
				_stateMachine.SetNextStateImmediate(State.WarningInvalidName);
			}
		}
	}

	private bool IsValidName(string name)
	{
		// Spaces, including U+3000, are removed only for the emptiness test, while the limit
		// counts the original text. So "   " fails as empty, and an 8-character name fails even if
		// some of its characters are spaces.
		string text = name.Replace(" ", string.Empty);
		text = text.Replace("\u3000", string.Empty);
		return text.Length > 0 && name.Length <= 7;
	}

	private void ST_WarningName_Enter()
	{
		ResetFlg();
		string invalidNameErrorMsg = GetInvalidNameErrorMsg();
		ShowInfoWindow(invalidNameErrorMsg, State.Idle);
	}

	private void ST_EditPlayerName_Enter()
	{
		ResetFlg();
	}

	private void ST_EditPlayerName()
	{
		if (!_uiInputPlayerName.isSelected)
		{
			// A field left empty reverts to the stored name instead of staying blank.
			if (_uiInputPlayerName.value == string.Empty)
			{
				PlayerInfo player = DataManager.user.player;
				_uiInputPlayerName.value = player.name;
			}
			ConvertToFullWidth();
			OnNameUpdated();
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
	}

	private void ST_EditHeroName_Enter()
	{
		ResetFlg();
	}

	private void ST_EditHeroName()
	{
		if (!_uiInputHeroName.isSelected)
		{
			if (_uiInputHeroName.value == string.Empty)
			{
				PlayerInfo player = DataManager.user.player;
				_uiInputHeroName.value = player.heroName;
			}
			ConvertToFullWidth();
			OnNameUpdated();
			_stateMachine.SetNextStateImmediate(State.Idle);
		}
	}

	private void ST_HttpName_Enter()
	{
		ResetFlg();
		SendName(GetPlayerName(), GetHeroName());
	}

	private void SendName(string userName, string heroName)
	{
		SequenceManager.ShowProgressIcon(true);
		DataManager.accessor.playerRename(delegate(DP_RESULT res)
		{
			// If the panel was destroyed before the reply, Unity's overloaded == reports it as
			// null and the callback does nothing.
			if (!(this == null))
			{
				SequenceManager.ShowProgressIcon(false);
				if (res == DP_RESULT.OK)
				{
					_stateMachine.SetNextState(State.RenameSuccess);
				}
				else
				{
					_resultCode = res;
					_stateMachine.SetNextState(State.RenameFail);
				}
			}
		}, userName, heroName);
	}

	private void ST_RenameSuccess_Enter()
	{
		ResetFlg();
		// This runs while the stored names still hold the old values, so Send ends up enabled here
		// until the next edit recomputes it.
		OnNameUpdated();
		string playerName = GetPlayerName();
		string heroName = GetHeroName();
		PlayerInfo player = DataManager.user.player;
		player.name = playerName;
		player.heroName = heroName;
		string msg = $"プレイヤー名を『{playerName}』\r\n主人公名を『{heroName}』に変更しました！\r\n";
		ShowInfoWindow(msg, State.Idle);
	}

	private void ST_RenameFail_Enter()
	{
		// On failure both fields are reset to the stored names, which discards the edit.
		PlayerInfo player = DataManager.user.player;
		SetPlayerName(player.name);
		SetHeroName(player.heroName);
		string msg = null;
		if (_resultCode == DP_RESULT.ERR_USER_INVALID_NAME)
		{
			msg = GetInvalidNameErrorMsg();
		}
		else
		{
			msg = "エラーが発生しました。\r\nもう一度設定してください。";
		}
		ShowInfoWindow(msg, State.Idle);
	}

	private void ST_Out_Enter()
	{
		Sound.SE.PlaySE("SE_CANCEL");
		ResetFlg();
		_twScale.PlayReverse();
		_effectBtnsFader.FadeinAll();
	}

	private void ST_Out()
	{
		// Mirrors ST_In by waiting for the tween to shrink to zero and the buttons to fade back in
		// before End.
		if (_twScale.tweenFactor <= 0f && _effectBtnsFader.IsEndAnim())
		{
			_stateMachine.SetNextStateImmediate(State.End);
		}
	}

	private void OnClickSend()
	{
		Sound.SE.PlaySE("SE_FIX");
		_onClickSend = true;
	}

	private void OnClickClose()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_onClickClose = true;
	}

	private void OnNameUpdated()
	{
		PlayerInfo player = DataManager.user.player;
		// For example, stored names left unchanged but the hero field edited gives true.
		_btnSend.isEnabled = (player.heroName != GetHeroName() || player.name != GetPlayerName());
	}

	private void ConvertToFullWidth()
	{
		string text = GetPlayerName();
		string text2 = GetHeroName();
		// A name comes back null only when its input widget is missing, in which case
		// SetPlayerName or SetHeroName ignores it.
		if (text != null)
		{
			text = text.ToZenkaku();
		}
		if (text2 != null)
		{
			text2 = text2.ToZenkaku();
		}
		SetPlayerName(text);
		SetHeroName(text2);
	}
}
