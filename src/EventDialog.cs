/*
 * Drives a dialogue window that types out a message one step at a time and shows a speaker name, a
 * next-page icon and an optional portrait window. SetMessageText loads a string and resets the
 * offset. Each Update then calls UpdateMessage, which appends the next character or markup tag to
 * the label, waits for a delay from GetWaitTime, and passes the partial text through
 * RubiTextUpdate so ruby markup stays closed. The message status comes from the text and the
 * offset alone, so the Idle, Writing and Finished properties need no separate state. Scale changes
 * go through PlayScaleAnimation, or through a reserved scale that Update applies once the tween
 * has stopped.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class EventDialog : BaseObject
{
	private enum MessageStatus
	{
		Idle,
		Writing,
		Finished
	}

	public enum ScalePattern
	{
		Show,
		Hide,
		Small
	}

	[SerializeField]
	private UIWidget _rootWidget;

	[SerializeField]
	private Transform _nullWindowTransform;

	[SerializeField]
	private UIPanel _nullWindowPanel;

	[SerializeField]
	private GameObject _messageWindow;

	[SerializeField]
	private GameObject _nameWindow;

	[SerializeField]
	private GameObject _shimatoraWindow;

	[SerializeField]
	private GameObject _shimatoraTexture;

	[SerializeField]
	private GameObject _windowTail;

	[SerializeField]
	private GameObject _nextIcon;

	[SerializeField]
	private UILabel _messageLabel;

	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private UILabel _nameRubiLabel;

	[SerializeField]
	private TweenScale _tweenScale;

	[SerializeField]
	private NGUIWidgetScaleHelper _widgetScale;

	/// <summary>
	/// Pattern the window was last animated to. PlayScaleAnimation uses it as the tween start and
	/// ignores a request for the same pattern, and SetActive(false) resets it to Hide.
	/// </summary>
	private ScalePattern _currentScale;

	private string _currentText;

	/// <summary>
	/// Number of characters of _currentText already copied to the label; it grows until it reaches
	/// the text length.
	/// </summary>
	private int _currentOffset;

	/// <summary>
	/// Seconds left before the next step is emitted; UpdateMessage emits once this reaches zero or
	/// below.
	/// </summary>
	private float _putCounter;

	private float _putWaitTIme;

	private bool _isSpAuto;

	/// <summary>
	/// Panel depth for each ScalePattern, indexed by the enum value: Show gets 5, Hide and Small
	/// get 4.
	/// </summary>
	private readonly System.Collections.ObjectModel.ReadOnlyCollection<int> _scaleDepths = Array.AsReadOnly(new int[3] { 5, 4, 4 });

	/// <summary>
	/// Scale waiting to be applied by UpdateWidgetScale; a negative value means nothing is pending.
	/// </summary>
	private float _reservedSetScaleSize = -1f;

	private Vector3 _originalNameLabelPosition = Vector3.zero;

	private Vector3 _centerNameLabelPosition = Vector3.zero;

	public Transform rootWindowTransform
	{
		get
		{
			return _nullWindowTransform;
		}
	}

	public bool activeSelf
	{
		get
		{
			return cachedGameObject.activeSelf;
		}
	}

	public bool isShimatoraActive
	{
		get
		{
			return _shimatoraWindow.activeSelf;
		}
	}

	public bool isIdleMessage
	{
		get
		{
			return GetMessageStatus() == MessageStatus.Idle;
		}
	}

	public bool isWritingMessage
	{
		get
		{
			return GetMessageStatus() == MessageStatus.Writing;
		}
	}

	public bool isFinishedMessage
	{
		get
		{
			return GetMessageStatus() == MessageStatus.Finished;
		}
	}

	private void Awake()
	{
		// Initialize runs before the object is deactivated because its Hide calls act only while
		// the object is active.
		Initialize();
		_currentScale = ScalePattern.Hide;
		_originalNameLabelPosition = _nameLabel.transform.localPosition;
		// When a name has no ruby reading, the name label moves up 8 units to this position.
		_centerNameLabelPosition = _originalNameLabelPosition + new Vector3(0f, 8f, 0f);
		_putCounter = 0.5f;
		SetActive(false);
	}

	private void Update()
	{
		UpdateWidgetScale();
		UpdateMessage();
	}

	private void UpdateWidgetScale()
	{
		if (_reservedSetScaleSize < 0f)
		{
			return;
		}
		// A reserved scale waits while the tween runs and is applied on the first frame after the
		// tween stops.
		if (_tweenScale.enabled)
		{
			return;
		}
		_widgetScale.SetScale(_reservedSetScaleSize);
		_reservedSetScaleSize = -1f;
	}

	private void UpdateMessage()
	{
		if (!isWritingMessage)
		{
			return;
		}
		if (_putCounter <= 0f)
		{
			string text = _currentText.Substring(0, _currentOffset);
			if (_currentOffset == 0)
			{
				text = string.Empty;
			}
			string text2 = _currentText.Substring(_currentOffset);
			char[] separator = new char[2] { '\r', '\n' };
			// The remainder is split on line breaks with empty pieces dropped, so array[0] is the
			// next run of text.
			string[] array = text2.Split(separator, StringSplitOptions.RemoveEmptyEntries);
			// Only line-break characters remain, so the whole text is shown and the offset is set
			// to the end, which makes the status Finished.
			if (array.Length == 0)
			{
				_messageLabel.text = text + text2;
				_currentOffset = _currentText.Length;
				return;
			}
			string text3 = string.Empty;
			// A markup tag is emitted whole so the label never shows half a tag. A tag starting
			// with [- takes 3 characters, and any other tag takes 8, as an NGUI colour tag such as
			// [ff0000] does. The counter is zeroed so the next step follows on the next frame.
			if (array[0].Length > 0 && array[0][0] == '[')
			{
				if (array[0][1] == '-')
				{
					text3 = array[0].Substring(0, 3);
					// A closing tag that fills its whole piece ends that line, so the line break
					// dropped by Split is restored.
					if (array[0].Length == 3)
					{
						text3 += Environment.NewLine;
					}
				}
				else
				{
					text3 = array[0].Substring(0, 8);
				}
				_putCounter = 0f;
			}
			else
			{
				int num = 1;
				string empty = string.Empty;
				// When this character is the last in its piece, the dropped line break is appended
				// after it and the wait is computed as a line end.
				if (array[0].Length <= num)
				{
					num = array[0].Length;
					empty = Environment.NewLine;
				}
				text3 = array[0].Substring(0, num) + empty;
				_putCounter = GetWaitTime(text3, array[0], empty.Length > 0);
			}
			text += text3;
			_currentOffset += text3.Length;
			// This may extend both the text and the offset when the new character opens ruby
			// markup or sits inside it.
			RubiTextUpdate(ref _currentText, ref _currentOffset, ref text);
			_messageLabel.text = text;
		}
		// The counter falls on every writing frame, including the frame that emitted, so that
		// frame already counts toward the new wait.
		_putCounter -= PauseManager.GetDeltaTime();
	}

	public void Initialize()
	{
		_windowTail.SetActive(false);
		_messageLabel.text = string.Empty;
		_nameLabel.text = string.Empty;
		_nameRubiLabel.text = string.Empty;
		HideName();
		HideNextIcon();
		HideShimatora();
		_currentText = string.Empty;
		_currentOffset = 0;
	}

	public void SetActive(bool isActive)
	{
		if (!isActive)
		{
			_currentScale = ScalePattern.Hide;
		}
		cachedGameObject.SetActive(isActive);
	}

	public void SetPosition(float position)
	{
		cachedTransform.localPosition = new Vector3(cachedTransform.localPosition.x, position, cachedTransform.localPosition.z);
	}

	public void SetScalePivot(UIWidget.Pivot pivot)
	{
		_widgetScale.SetPivot(pivot);
	}

	public void SetScale(float scale)
	{
		_reservedSetScaleSize = scale;
	}

	public void SetMessageText(string text, float waitTime, bool isSpAuto)
	{
		_currentText = text;
		_currentOffset = 0;
		// A negative counter makes the first character appear on the next Update with no wait.
		_putCounter = -1f;
		_putWaitTIme = waitTime;
		_isSpAuto = isSpAuto;
		_messageLabel.text = string.Empty;
	}

	public void SkipMessage()
	{
		// Does nothing once the message has finished. Otherwise it shows the full text and the
		// next icon, which UpdateMessage never shows itself.
		if (_currentOffset < _currentText.Length)
		{
			_messageLabel.text = _currentText;
			_currentOffset = _currentText.Length;
			ShowNextIcon();
		}
	}

	private MessageStatus GetMessageStatus()
	{
		if (string.IsNullOrEmpty(_currentText))
		{
			return MessageStatus.Idle;
		}
		if (_currentOffset < _currentText.Length)
		{
			return MessageStatus.Writing;
		}
		return MessageStatus.Finished;
	}

	public void SetMessageFontSize(int size)
	{
		_messageLabel.fontSize = size;
	}

	/// <summary>
	/// Keeps ruby markup of the form {base:reading} balanced in the partial text. While the base is
	/// being typed, a temporary :} is appended to the shown text only, so a typed a{B becomes
	/// a{B:}. Once the colon is typed, the rest of the reading up to and including the next } is
	/// copied at once and the offset moves past it, so {AB:xy} typed as far as {AB: becomes
	/// {AB:xy}. If no } follows in the source, one is appended.
	/// </summary>
	internal static void RubiTextUpdate(ref string _currentTxt, ref int _currentOffset, ref string dialog)
	{
		Regex regex = new Regex("(.*?)\\{([^:\\}]*$)");
		if (regex.IsMatch(dialog))
		{
			dialog += ":}";
			return;
		}
		Regex regex2 = new Regex("\\{(.*?):([^\\}]*?$)");
		if (regex2.IsMatch(dialog))
		{
			StringBuilder stringBuilder = new StringBuilder();
			for (int i = _currentOffset; i < _currentTxt.Length; i++)
			{
				stringBuilder.Append(_currentTxt[i]);
				if (_currentTxt[i] == '}')
				{
					break;
				}
			}
			dialog += stringBuilder.ToString();
			_currentOffset += stringBuilder.Length;
			if (regex2.IsMatch(dialog))
			{
				dialog += "}";
			}
		}
	}

	private float GetWaitTime(string addStr, string lineStr, bool nextLine)
	{
		// In auto mode every step waits the fixed time given to SetMessageText. Otherwise
		// DramaUtil derives the wait from the added text, its line, and whether a line ended.
		if (_isSpAuto)
		{
			return _putWaitTIme;
		}
		return DramaUtil.GetWaitTimeImpl(addStr, lineStr, nextLine, _putWaitTIme);
	}

	public void ShowName(string name, string rubi)
	{
		// Like the other Show and Hide methods, this does nothing while the dialog object is
		// inactive.
		if (!activeSelf)
		{
			return;
		}
		_nameLabel.text = name;
		// With a reading, the rubi label is enabled and the name keeps its original position.
		// Without one, the rubi label is disabled and the name moves to the raised position.
		if (!string.IsNullOrEmpty(rubi))
		{
			_nameRubiLabel.enabled = true;
			_nameRubiLabel.text = rubi;
			_nameLabel.cachedTransform.localPosition = _originalNameLabelPosition;
		}
		else
		{
			_nameRubiLabel.enabled = false;
			_nameLabel.cachedTransform.localPosition = _centerNameLabelPosition;
		}
		_nameWindow.SetActive(true);
	}

	public void HideName()
	{
		if (activeSelf)
		{
			_nameWindow.SetActive(false);
		}
	}

	public void ShowNextIcon()
	{
		if (!activeSelf)
		{
			return;
		}
		_nextIcon.SetActive(true);
	}

	public void HideNextIcon()
	{
		if (!activeSelf)
		{
			return;
		}
		_nextIcon.SetActive(false);
	}

	public void ShowShimatora(Drama.TextureResource resource)
	{
		if (!activeSelf)
		{
			return;
		}
		_shimatoraWindow.SetActive(true);
		// The portrait is the first UITexture under the window, and it is locked to its aspect
		// ratio after the resource is applied.
		UITexture componentInChildren = _shimatoraWindow.transform.GetComponentInChildren<UITexture>();
		DramaUtil.ApplyToTextureResource(componentInChildren, resource, true);
		componentInChildren.fixedAspect = true;
		componentInChildren.MarkAsChanged();
	}

	public void HideShimatora()
	{
		if (activeSelf)
		{
			_shimatoraWindow.SetActive(false);
		}
	}

	private void HolographyIn()
	{
		// Adds a Holography component only while the portrait window is active and none is
		// attached yet, so repeated calls add at most one.
		if (!(!_shimatoraWindow.activeSelf) && !(_shimatoraTexture.GetComponent<Holography>() != null))
		{
			_shimatoraTexture.AddComponent<Holography>();
		}
	}

	private void HolographyOut()
	{
		// The component is removed only while the portrait window is active.
		if (_shimatoraWindow.activeSelf)
		{
			Holography component = _shimatoraTexture.GetComponent<Holography>();
			if (component != null)
			{
				UnityEngine.Object.Destroy(component);
			}
		}
	}

	public void PlayScaleAnimation(ScalePattern toScale)
	{
		if (toScale == _currentScale)
		{
			return;
		}
		// Reserves a scale of 1 and applies it at once if no tween is running, before the new
		// tween starts.
		SetScale(1f);
		UpdateWidgetScale();
		Animation component = _rootWidget.GetComponent<Animation>();
		string text = "event_drama_active";
		if (toScale == ScalePattern.Small)
		{
			text = "event_drama_notactive";
		}
		component.Play(text);
		// The tween runs from the current pattern's scale to the target's, with Small at 0.75 on x
		// and y.
		switch (_currentScale)
		{
		case ScalePattern.Show:
			_tweenScale.from = Vector3.one;
			break;
		case ScalePattern.Hide:
			_tweenScale.from = Vector3.zero;
			break;
		case ScalePattern.Small:
			_tweenScale.from = new Vector3(0.75f, 0.75f, 1f);
			break;
		}
		switch (toScale)
		{
		case ScalePattern.Show:
			_tweenScale.to = Vector3.one;
			break;
		case ScalePattern.Hide:
			_tweenScale.to = Vector3.zero;
			break;
		case ScalePattern.Small:
			_tweenScale.to = new Vector3(0.75f, 0.75f, 1f);
			break;
		}
		_tweenScale.ResetToBeginning();
		_tweenScale.PlayForward();
		_nullWindowPanel.depth = _scaleDepths[(int)toScale];
		// Recorded after the tween starts so the next call tweens from this target.
		_currentScale = toScale;
	}
}
