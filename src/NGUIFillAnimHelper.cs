/*
 * Each frame, and also in edit mode, calls MarkAsChanged on the UISprite when its fillAmount
 * differs from the last frame. Without a UISprite the component turns itself off.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
public class NGUIFillAnimHelper : MonoBehaviour {
	UISprite _widget;
	float _oldFillAmount;
	bool _updateColor;

	void OnEnable() {
		_widget = GetComponent<UISprite>();
		if (_widget == null) {
			_updateColor = false;
			enabled = false;
		} else {
			_oldFillAmount = _widget.fillAmount;
			_updateColor = true;
			enabled = true;
		}
	}

	void Update()
	{
		if (!_updateColor || _widget == null) return;

		float c_fillAmount = _widget.fillAmount;
		if (_oldFillAmount != c_fillAmount) {
			_widget.MarkAsChanged();
		}
		_oldFillAmount = c_fillAmount;
	}
}
