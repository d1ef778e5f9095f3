// Stand-in for the UI library (NGUI): value controls (UIProgressBar, UISlider, UIScrollBar) and the text field UIInput.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A value from 0 to 1; a change runs onChange, and so does its start (its listeners see the value it starts with).
/// </summary>
public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;
	[SerializeField] float mAlpha = 1f;

	public float value {
		get { return mValue; }
		set {
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			EventDelegate.Execute(onChange);
		}
	}

	public float alpha { get { return mAlpha; } set { mAlpha = value; } }

	protected void Start()
	{
		EventDelegate.Execute(onChange);
	}
}

/// <summary>
/// A slider: a finger on its thumb drags the value along the bar (the widget it sits on), from 0 at the left end to
/// 1 at the right.
/// </summary>
public class UISlider : UIProgressBar
{
	void OnDrag(Vector2 delta)
	{
		UIWidget bar = GetComponent<UIWidget>();
		float length = bar == null ? 0f : bar.width * bar.cachedTransform.lossyScale.x;
		if (enabled && length > 0f) value += delta.x / length;
	}
}

/// <summary>
/// A scroll bar: the value is the scroll position, barSize the part of the content in view.
/// </summary>
public class UIScrollBar : UIProgressBar
{
	[SerializeField] float mSize = 1f;

	public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}

/// <summary>
/// A text field. A touch (OnClick) or isSelected gives it the focus. The host types by setting value
/// (which runs onChange) and calling Submit (which runs onSubmit), then takes the focus away
/// (isSelected = false). The label shows the value, or defaultText while it is empty.
/// </summary>
public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public UILabel label;

	/// <summary>
	/// Checks each typed character; returning 0 drops it.
	/// </summary>
	public OnValidate onValidate;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	public string value {
		get { return mValue; }
		set {
			string val = value ?? "";
			if (mValue == val) return;
			mValue = val;
			UpdateLabel();
			EventDelegate.Execute(onChange);
		}
	}

	public string defaultText {
		get { return mDefaultText; }
		set {
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	public bool isSelected {
		get { return UICamera.selectedObject == gameObject; }
		set {
			if (value) UICamera.selectedObject = gameObject;
			else if (isSelected) UICamera.selectedObject = null;
		}
	}

	void UpdateLabel()
	{
		if (label != null) label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}

	public void Submit() { EventDelegate.Execute(onSubmit); }

	/// <summary>
	/// A touch on the field gives it the focus.
	/// </summary>
	void OnClick()
	{
		if (enabled) isSelected = true;
	}

	/// <summary>
	/// The host's typing ends here: the text is submitted and the field loses the focus.
	/// </summary>
	void OnSubmit()
	{
		Submit();
		isSelected = false;
	}

	void OnSelect(bool selected)
	{
		if (selected) UICamera.selectedObject = gameObject;
		else if (UICamera.selectedObject == gameObject) UICamera.selectedObject = null;
	}
}
