/*
 * Two stacked sliders, one showing the current value and one showing the new value; the
 * single-argument Refresh sets the delta slider to 0. Reset takes the main slider from this object
 * and the delta slider from the child "SpriteDelta".
 */
using UnityEngine;

public class SearchCompabilitySlider : BaseObject
{
	[SerializeField]
	private UISlider _sliderParam = null;
	[SerializeField]
	private UISlider _sliderDelta = null;

	public void Refresh(float curValue)
	{
		//	Set orignal parameter.
		Refresh(curValue,0.0f);
	}
	
	public void Refresh(float oldValue, float newValue)
	{
		//	Set orignal parameter.
		if (_sliderParam!=null){
			_sliderParam.value = oldValue;
		}

		//	Set delta parameter.
		if (_sliderDelta!=null){
			_sliderDelta.value = newValue;
		}

	}

	private void Reset()
	{
		_sliderParam = WidgetUtil.GetComponentWarn<UISlider>(this);
		_sliderDelta = WidgetUtil.FindChildByPath<UISlider>(cachedTransform, "SpriteDelta");
	}


}
