/*
 * A generic message dialog. SetCommonDialog stores a bool callback, and CreateMsgWindow lays out
 * the title, message and buttons, sizing the base sprite from the measured text before it plays
 * the panel tween. TweenEventReceiver clears the tween flag and enables the visible buttons, and
 * only then does Update map the Android back key to Cancel or OK. OK and Cancel invoke the
 * callback at most once per opening through _decided, which CreateMsgWindow resets.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public class PanelCommonDialog : MonoBehaviour
{
	public enum TextAlignment
	{
		Left,
		Center,
		Right,
		Max
	}

	public enum TitleType
	{
		Texture,
		TextOnly,
		SimpleTexture,
		None,
		Max
	}

	public enum WindowType
	{
		Type00,
		Type01,
		Type02,
		Type03,
		Type04,
		Type05,
		Type06,
		Type07,
		TypeHome,
		Max
	}

	public static readonly Vector2 _defaultWindowSize = new Vector2(700f, 550f);
	public GameObject _nullPanel;
	public UISprite _baseSprite;
	public Transform _nullItems;
	public UISprite _fadeBG;
	public Collider _touchBlock;
	public Transform _nullButtons;
	public UIButton _buttonOK;
	public UIButton _buttonCancel;
	public UILabel _txtButtonOK;
	public UILabel _txtButtonCancel;
	public UITexture _titleTex;
	public UISprite _titleSprite;
	public UILabel _titleLabel;
	public UILabel _txtMessage;
	private UITweener _panelTweener;
	private Action<bool> _callback;
	private string _okButtonTxt;
	private string _cancelButtonTxt;
	/// <summary>
	/// When false, the back key skips Cancel and falls through to OK, provided OK is visible and
	/// enabled.
	/// </summary>
	private bool _androidBackCancel;
	private bool _decided;
	/// <summary>
	/// Set when the window opens and cleared by TweenEventReceiver; the back key is ignored while
	/// it is true.
	/// </summary>
	private bool _isPlayingTween;
	private PanelCommonDialog.WindowType _windowType;

	private void Awake()
	{
		_decided = false;
		_panelTweener = _nullPanel.GetComponent<UITweener>();
		_okButtonTxt = "OK";
		_cancelButtonTxt = "CANCEL";
		_androidBackCancel = true;
		_isPlayingTween = false;
	}

	/// <summary>
	/// Acts only when the back key is pressed, input is not blocked, the panel is visible and the
	/// tween has finished.
	/// </summary>
	private void Update()
	{
		if (SequenceManager.IsAndroidBack(true) && !SequenceManager.GetBlockFlag(false) && _nullPanel.activeSelf && !_isPlayingTween)
		{
			// A visible Cancel that is disabled swallows the back key; control does not fall
			// through to OK.
			if (_buttonCancel.gameObject.activeSelf && _androidBackCancel)
			{
				if (_buttonCancel.isEnabled)
				{
					Sound.SE.PlaySE("SE_CANCEL");
					Cancel();
				}
			}
			else if (_buttonOK.gameObject.activeSelf && _buttonOK.isEnabled)
			{
				// The home window plays the cancel sound even though it confirms with OK.
				if (_windowType == PanelCommonDialog.WindowType.TypeHome)
				{
					Sound.SE.PlaySE("SE_CANCEL");
				}
				else
				{
					Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
				}
				OK();
			}
		}
	}

	public void EnableFadeBG(bool enable)
	{
		_fadeBG.enabled = enable;
	}

	/// <summary>
	/// When turning the tween off, the scale is forced to one so the panel is not left at a partly
	/// tweened scale.
	/// </summary>
	public void EnableTweener(bool flag)
	{
		if (flag)
		{
			_panelTweener.ResetToBeginning();
		}
		else
		{
			Vector3 localScale = _nullPanel.transform.localScale;
			localScale = Vector3.one;
			_nullPanel.transform.localScale = localScale;
		}
		_panelTweener.enabled = flag;
	}

	/// <summary>
	/// The defaults are WindowType.Type04, no offset and centered text.
	/// </summary>
	public void SetCommonDialog(Action<bool> callback, PanelCommonDialog.TitleType titleType, string title, string message, bool okButton, bool cancelButton, [Optional, DefaultParameterValue(PanelCommonDialog.WindowType.Type04)] PanelCommonDialog.WindowType windowType, [Optional, DefaultParameterValue(0)] int offsetX, [Optional, DefaultParameterValue(0)] int offsetY, [Optional, DefaultParameterValue(PanelCommonDialog.TextAlignment.Center)] PanelCommonDialog.TextAlignment alignment)
	{
		_callback = callback;
		CreateMsgWindow(titleType, title, message, okButton, cancelButton, alignment, windowType, offsetX, offsetY);
	}

	public void SetOKButtonTxt(string txt)
	{
		_okButtonTxt = txt;
		_txtButtonOK.text = _okButtonTxt;
	}

	public void SetCancelButtonTxt(string txt)
	{
		SetCancelButtonTxt(txt, true);
	}

	public void SetCancelButtonTxt(string txt, bool androidBack)
	{
		_cancelButtonTxt = txt;
		_txtButtonCancel.text = _cancelButtonTxt;
		_androidBackCancel = androidBack;
	}

	/// <summary>
	/// Later OK or Cancel calls do nothing until the next CreateMsgWindow. The callback runs before
	/// the buttons are disabled.
	/// </summary>
	public void OK()
	{
		if (_decided)
		{
			return;
		}
		_decided = true;
		if (this._callback != null)
		{
			this._callback(true);
		}
		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;
	}

	public void Cancel()
	{
		if (_decided)
		{
			return;
		}
		_decided = true;
		if (this._callback != null)
		{
			this._callback(false);
		}
		_buttonOK.isEnabled = false;
		_buttonCancel.isEnabled = false;
	}

	private void TweenEventReceiver()
	{
		_isPlayingTween = false;
		if (_buttonOK.gameObject.activeSelf)
		{
			_buttonOK.isEnabled = true;
		}
		if (_buttonCancel.gameObject.activeSelf)
		{
			_buttonCancel.isEnabled = true;
		}
	}

	/// <summary>
	/// Returns the vertical space the title uses and outputs its width. For TextOnly with fontSize
	/// 32 and two lines, the height is 30 + 64 = 94. Texture width is capped at 850 and its height
	/// is the sprite height plus 20. SimpleTexture uses the texture height plus 40. None returns 30
	/// with width 0, and an unmatched type returns 0 with width 500.
	/// </summary>
	private float SetTitle(PanelCommonDialog.TitleType titleType, string title, out float titleWidth)
	{
		titleWidth = 500f;
		switch (titleType)
		{
		case PanelCommonDialog.TitleType.Texture:
		{
			_titleSprite.gameObject.SetActive(true);
			_titleLabel.gameObject.SetActive(false);
			_titleTex.gameObject.SetActive(false);
			_titleSprite.spriteName = title;
			_titleSprite.MakePixelPerfect();
			Vector3 size = _titleSprite.localSize;
			titleWidth = size.x;
			if (titleWidth > 850f)
			{
				titleWidth = 850f;
			}
			Vector3 localPosition = _titleSprite.transform.localPosition;
			localPosition.y = -35f;
			_titleSprite.transform.localPosition = localPosition;
			return size.y + 20f;
		}
		case PanelCommonDialog.TitleType.TextOnly:
		{
			_titleSprite.gameObject.SetActive(false);
			_titleLabel.gameObject.SetActive(true);
			_titleTex.gameObject.SetActive(false);
			float num = WcGfx.GetMaxTxtWidth(title, _titleLabel.fontSize);
			num += 20f;
			titleWidth = num;
			_titleLabel.text = title;
			_titleLabel.width = (int)num;
			Transform trans = _titleLabel.transform;
			Vector3 localPosition = trans.localPosition;
			localPosition.y = -47f;
			trans.localPosition = localPosition;
			float num2 = 30f;
			string[] array = _titleLabel.processedText.Split(new char[]
			{
				'\n'
			});
			num2 += _titleLabel.fontSize * (float)array.Length;
			return num2;
		}
		case PanelCommonDialog.TitleType.SimpleTexture:
		{
			_titleSprite.gameObject.SetActive(false);
			_titleLabel.gameObject.SetActive(false);
			_titleTex.gameObject.SetActive(true);
			TextureManager.ApplyTo(_titleTex, title, false);
			_titleTex.MakePixelPerfect();
			titleWidth = (float)_titleTex.width;
			Vector3 localPosition = _titleTex.transform.localPosition;
			localPosition.y = -30f;
			_titleTex.transform.localPosition = localPosition;
			return 30f + (float)_titleTex.height + 10f;
		}
		case PanelCommonDialog.TitleType.None:
			_titleSprite.gameObject.SetActive(false);
			_titleLabel.gameObject.SetActive(false);
			_titleTex.gameObject.SetActive(false);
			titleWidth = 0f;
			return 30f;
		}
		return 0f;
	}

	/// <summary>
	/// num is the running height from the top and num2 is the width. The width starts at 550, grows
	/// to fit the title and message, is capped at 850, and then gets a 50 margin.
	/// </summary>
	private void CreateMsgWindow(PanelCommonDialog.TitleType titleType, string title, string message, bool okButton, bool cancelButton, PanelCommonDialog.TextAlignment alignment, PanelCommonDialog.WindowType windowType, int offsetX, int offsetY)
	{
		this._nullPanel.SetActive(true);
		// A zero offset leaves the panel wherever an earlier call placed it.
		if (offsetX != 0 || offsetY != 0)
		{
			this._nullPanel.transform.localPosition = new Vector3((float)offsetX, (float)offsetY, 0f);
		}
		this._decided = false;
		float num = 0f;
		float num2 = 550f;
		// TypeHome and Max leave the base sprite name unchanged.
		switch (windowType)
		{
		case PanelCommonDialog.WindowType.Type00:
			this._baseSprite.spriteName = "com_gui_PostWindow00";
			break;
		case PanelCommonDialog.WindowType.Type01:
			this._baseSprite.spriteName = "com_gui_PostWindow01";
			break;
		case PanelCommonDialog.WindowType.Type02:
			this._baseSprite.spriteName = "com_gui_PostWindow02";
			break;
		case PanelCommonDialog.WindowType.Type03:
			this._baseSprite.spriteName = "com_gui_PostWindow03";
			break;
		case PanelCommonDialog.WindowType.Type04:
			this._baseSprite.spriteName = "com_gui_PostWindow04";
			break;
		case PanelCommonDialog.WindowType.Type05:
			this._baseSprite.spriteName = "com_gui_PostWindow05";
			break;
		case PanelCommonDialog.WindowType.Type06:
			this._baseSprite.spriteName = "com_gui_PostWindow06";
			break;
		case PanelCommonDialog.WindowType.Type07:
			this._baseSprite.spriteName = "com_gui_present_owninfo_base00";
			break;
		}
		float num3 = 0f;
		num += this.SetTitle(titleType, title, out num3);
		if (num3 > num2)
		{
			num2 = num3;
		}
		if (num2 > 850f)
		{
			num2 = 850f;
		}
		num += 15f;
		// Turns literal backslash-n sequences from data into real line breaks.
		message = message.Replace("\\n", "\n");
		this._txtMessage.text = message;
		// An empty message adds no height and leaves the label's enabled state as it was.
		if (message.Length > 0)
		{
			int fontSize = this._txtMessage.fontSize;
			this._txtMessage.enabled = true;
			Transform transform = this._txtMessage.transform;
			Vector3 localPosition = transform.localPosition;
			// The message sits 20 below the accumulated title height.
			localPosition.y = -num - 20f;
			transform.localPosition = localPosition;
			this._txtMessage.overflowMethod = UILabel.Overflow.ClampContent;
			this._txtMessage.spacingY = 4;
			float num4 = WcGfx.GetMaxTxtWidth(message, fontSize);
			num4 += 70f;
			if (num4 > num2)
			{
				num2 = num4;
			}
			if (num2 > 850f)
			{
				num2 = 850f;
			}
			this._txtMessage.width = (int)num2;
			string[] array = this._txtMessage.text.Split(new char[]
			{
				'\n'
			});
			// Lines are counted only from explicit breaks, not from wrapping. For example, 3 lines
			// at fontSize 24 with spacing 4 add 84 and then 45 more.
			num += (fontSize + this._txtMessage.spacingY) * array.Length;
			num += 45f;
			this._txtMessage.height += this._txtMessage.spacingY * array.Length;
			NGUIText.Alignment alignment2 = NGUIText.Alignment.Center;
			switch (alignment)
			{
			case PanelCommonDialog.TextAlignment.Left:
				alignment2 = NGUIText.Alignment.Left;
				break;
			case PanelCommonDialog.TextAlignment.Right:
				alignment2 = NGUIText.Alignment.Right;
				break;
			}
			this._txtMessage.alignment = alignment2;
		}
		num += 40f;
		if (okButton)
		{
			this._buttonOK.gameObject.SetActive(true);
			this._buttonOK.isEnabled = true;
			this._txtButtonOK.text = this._okButtonTxt;
		}
		else
		{
			this._buttonOK.gameObject.SetActive(false);
		}
		if (cancelButton)
		{
			this._buttonCancel.gameObject.SetActive(true);
			this._buttonCancel.isEnabled = true;
			this._txtButtonCancel.text = this._cancelButtonTxt;
		}
		else
		{
			this._buttonCancel.gameObject.SetActive(false);
		}
		// The home type replaces the measured size with a fixed 240 by 670 (720 after the margin)
		// and skips button placement.
		if (windowType == PanelCommonDialog.WindowType.TypeHome)
		{
			this._txtMessage.overflowMethod = UILabel.Overflow.ShrinkContent;
			this._txtMessage.pivot = UIWidget.Pivot.Center;
			num = 240f;
			num2 = 670f;
			Transform transform2 = this._txtMessage.transform;
			Vector3 localPosition2 = transform2.localPosition;
			localPosition2.y = -146f;
			transform2.localPosition = localPosition2;
		}
		else if (okButton || cancelButton)
		{
			Vector3 localPosition2 = this._nullButtons.localPosition;
			localPosition2.y = -num;
			this._nullButtons.localPosition = localPosition2;
			num += this._buttonOK.transform.localScale.y + 10f;
			num += 10f;
			float num5 = 0f;
			float num6 = 0f;
			// With both buttons, OK sits at x 120 and Cancel at x -120; a single button is
			// centered at 0.
			if (okButton && cancelButton)
			{
				float num7 = 120f;
				num5 = num7;
				num6 = -num7;
			}
			if (okButton)
			{
				Transform transform3 = this._buttonOK.transform;
				Vector3 localPosition3 = transform3.localPosition;
				localPosition3.x = num5;
				transform3.localPosition = localPosition3;
			}
			if (cancelButton)
			{
				Transform transform4 = this._buttonCancel.transform;
				Vector3 localPosition4 = transform4.localPosition;
				localPosition4.x = num6;
				transform4.localPosition = localPosition4;
			}
			num += 50f;
		}
		num2 += 50f;
		this._baseSprite.width = (int)num2;
		this._baseSprite.height = (int)num;
		Vector3 localPosition5 = this._nullItems.localPosition;
		// Children are placed at negative y from the top, so lifting the root by half the height
		// centers the content vertically.
		localPosition5.y = num / 2f;
		this._nullItems.localPosition = localPosition5;
		this._fadeBG.enabled = true;
		this._touchBlock.enabled = true;
		this._nullPanel.SetActive(true);
		this._panelTweener.Play(true);
		this._isPlayingTween = true;
		this._windowType = windowType;
		this.ChangeIcon(this._txtMessage);
	}

	private void ChangeIcon(UILabel label)
	{
	}
}
