/*
 * Wraps a UISlider for a volume setting. When the slider changes, it updates the label and
 * forwards the value to the callback given to Init. Before Init, or after DisableDelegate, changes
 * are ignored.
 */
using System;
using UnityEngine;

public class OptionConfigSoundSlider : BaseObject
{
	public struct InitDesc
	{
		public Action<float> _onChangeVal;

		public InitDesc(Action<float> p)
		{
			_onChangeVal = p;
		}
	}

	[SerializeField]
	private UILabel _labelVol;

	[SerializeField]
	private UISlider _uiSlider;

	private InitDesc _initdesc;

	private bool _delegateEnabled;

	public float GetValue()
	{
		return _uiSlider.value;
	}

	public void SetValue(float f)
	{
		_uiSlider.value = f;
	}

	public void Init(InitDesc desc)
	{
		// Enables forwarding; the callback in desc may be null, in which case only the label
		// updates.
		_delegateEnabled = true;
		_initdesc = desc;
	}

	public void SetVolumeText(float f)
	{
		if (_labelVol != null)
		{
			// Scales the 0 to 1 slider value to a 0 to 10 display; for example, 0.7 becomes 7.
			int num = WcMath.MidpointRound(f * 10f);
			_labelVol.text = num.ToString();
		}
	}

	public void DisableDelegate()
	{
		_delegateEnabled = false;
	}

	private void Awake()
	{
		_uiSlider.onChange.Add(new EventDelegate(OnChangeVal));
	}

	private void OnChangeVal()
	{
		if (_delegateEnabled)
		{
			SetVolumeText(_uiSlider.value);
			if (_initdesc._onChangeVal != null)
			{
				_initdesc._onChangeVal(_uiSlider.value);
			}
		}
	}
}
