/*
 * Collects a transfer ID and password, and enables the start button only when both pass the length
 * and letter-digit checks. Start sends the pair to DataManager.accessor.transAccount. Initialize
 * must be called first; it stores the sequence object that later receives CloseTransAccountPanel,
 * with true on success or false on cancel. Closing plays the panel tween backwards, and
 * TweenEventReceiver destroys the panel when that reverse tween ends.
 */
using System.Text.RegularExpressions;
using UnityEngine;

public class PanelTransAccount : MonoBehaviour
{
	public UITweener _tweenPanel;

	public UIInput _inputID;

	public UIInput _inputPassword;

	public UIButton _btnCancel;

	public UIButton _btnGameStart;

	public UIEventTrigger _evTriggerStart;

	public UIEventTrigger _evTriggerCancel;

	public UILabel _labelStart;

	private GameObject _seqObj;

	private string _id;

	private string _password;

	/// <summary>
	/// Guards Cancel and StartGame so only one of them runs; EnableInputs(true) clears it after a
	/// failed transfer.
	/// </summary>
	private bool _isDecided;

	/// <summary>
	/// True while the panel tween runs; Update ignores the Android back key during that time.
	/// </summary>
	private bool _isPlayingTween;

	private void Start()
	{
		_evTriggerCancel.onClick.Add(new EventDelegate(Cancel));
		_evTriggerStart.onClick.Add(new EventDelegate(StartGame));
	}

	public void Initialize(GameObject seqObj)
	{
		_seqObj = seqObj;
		_id = string.Empty;
		_password = string.Empty;
		_btnGameStart.isEnabled = false;
		_labelStart.color = Color.gray;
		_isDecided = false;
		_tweenPanel.Play();
		_isPlayingTween = true;
		_inputID.onSubmit.Add(new EventDelegate(SetID));
		_inputPassword.onSubmit.Add(new EventDelegate(SetPassword));
	}

	private void Update()
	{
		// Back acts as Cancel only when input is not blocked, no tween is playing and cancel is
		// enabled, so it does nothing while a transfer is pending.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag() && !_isPlayingTween && _btnCancel.isEnabled)
		{
			Cancel();
		}
	}

	private void EnableInputs(bool enable)
	{
		_btnCancel.isEnabled = enable;
		_btnGameStart.isEnabled = enable;
		_inputID.enabled = enable;
		_inputPassword.enabled = enable;
		if (enable)
		{
			_isDecided = false;
		}
	}

	private void SetID()
	{
		_id = _inputID.value;
		// The check uses both stored values: the ID needs at least 6 characters, the password 6 to
		// 12, and both only ASCII letters and digits. For example, ID "abc123" with password
		// "pass1" has a password length of 5, so start stays disabled.
		if (_id.Length >= 6 && _password.Length >= 6 && _password.Length <= 12)
		{
			Match match = Regex.Match(_id, "^[a-zA-Z0-9]+$");
			Match match2 = Regex.Match(_password, "^[a-zA-Z0-9]+$");
			if (match.Success && match2.Success)
			{
				_btnGameStart.isEnabled = true;
				_labelStart.color = Color.white;
			}
			else
			{
				_btnGameStart.isEnabled = false;
				_labelStart.color = Color.gray;
			}
		}
		else
		{
			_btnGameStart.isEnabled = false;
			_labelStart.color = Color.gray;
		}
	}

	private void SetPassword()
	{
		_password = _inputPassword.value;
		// Same check as SetID, run after the password changes, so the button reflects the latest
		// submitted pair whichever field was submitted last.
		if (_id.Length >= 6 && _password.Length >= 6 && _password.Length <= 12)
		{
			Match match = Regex.Match(_id, "^[a-zA-Z0-9]+$");
			Match match2 = Regex.Match(_password, "^[a-zA-Z0-9]+$");
			if (match.Success && match2.Success)
			{
				_btnGameStart.isEnabled = true;
				_labelStart.color = Color.white;
			}
			else
			{
				_btnGameStart.isEnabled = false;
				_labelStart.color = Color.gray;
			}
		}
		else
		{
			_btnGameStart.isEnabled = false;
			_labelStart.color = Color.gray;
		}
	}

	private void Cancel()
	{
		if (!_isDecided)
		{
			Sound.SE.PlaySE("SE_CANCEL");
			EnableInputs(enable: false);
			_tweenPanel.Play(forward: false);
			_isPlayingTween = true;
			_isDecided = true;
			_seqObj.SendMessage("CloseTransAccountPanel", false);
		}
	}

	private void StartGame()
	{
		if (!_isDecided)
		{
			Sound.SE.PlaySE("SE_FIX");
			EnableInputs(enable: false);
			_isDecided = true;
			// On OK the callback shows a success notice whose button closes the panel with true.
			// Any other result shows an error text chosen by result code; the generic and wrong
			// ID/password texts also append the numeric code.
			DataManager.accessor.transAccount(delegate(DP_RESULT res)
			{
				if (res == DP_RESULT.OK)
				{
					InfoWindow.Show(new InfoWindow.InitParam
					{
						message = "アカウントの引き継ぎに成功しました。\n以前のデータでゲームを再開します。",
						okButton = "OK",
						callback = delegate
						{
							Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
							_tweenPanel.Play(forward: false);
							_isPlayingTween = true;
							_seqObj.SendMessage("CloseTransAccountPanel", true);
						}
					});
				}
				else
				{
					string message = "アカウントの引き継ぎエラーが発生しました。\nもう一度入力してください。\n(Err:" + (int)res + ")";
					if (res == DP_RESULT.ERR_USER_INVALID_PASSWORD || res == DP_RESULT.ERR_USER_NON_EXIST_ACCOUNT)
					{
						message = "IDもしくはパスワードが違います。\nもう一度入力してください。\n(Err:" + (int)res + ")";
					}
					else if (res == DP_RESULT.ERR_USER_EXPIRED_PASSWORD)
					{
						message = "このID・パスワードは期限切れのため使用出来ません。\nもう一度引き継ぎIDの発行からやりなおしてください。";
					}
					else if (res == DP_RESULT.ERR_USER_ALREADY_TAKEOVER)
					{
						message = "このIDは既に引き継ぎ済みのため使用出来ません。\nもう一度引き継ぎIDの発行からやりなおしてください。";
					}
					InfoWindow.Show(new InfoWindow.InitParam
					{
						type = PanelCommonDialog.TitleType.None,
						title = string.Empty,
						message = message,
						okButton = "OK",
						callback = delegate
						{
							Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
							// Re-enabling the inputs also enables start, so it is disabled again
							// until a new submit passes the checks.
							EnableInputs(enable: true);
							_btnGameStart.isEnabled = false;
							_labelStart.color = Color.gray;
						}
					});
				}
			}, _id, _password);
		}
	}

	private void TweenEventReceiver()
	{
		_isPlayingTween = false;
		// Only a reverse tween, started by Cancel or by success, ends in destroying the panel; the
		// forward tween from Initialize just clears the flag.
		if (_tweenPanel.direction != AnimationOrTween.Direction.Forward)
		{
			_seqObj = null;
			base.gameObject.SetActive(false);
			Object.Destroy(base.gameObject);
		}
	}
}
