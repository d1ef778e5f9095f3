/*
 * Each frame, and also in edit mode, calls MarkAsChanged on the UIWidget when any colour channel
 * differs from the last frame, so the widget is redrawn.
 */
using UnityEngine;

[RequireComponent(typeof(UIWidget))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/Custom/ColorAnimHelper")]
public class NGUIColorAnimHelper : MonoBehaviour {
	UIWidget _widget;
	Color _lastColor;
	bool _updateColor;

	/// <summary>
	/// With no widget the component turns itself off. Otherwise the current colour is saved here so
	/// the first Update sees no change.
	/// </summary>
	void OnEnable() {
		_widget = GetComponent<UIWidget>();
		if (_widget == null) {
			_updateColor = false;
			enabled = false;
		} else {
			_lastColor = _widget.color;
			_updateColor = true;
			enabled = true;
		}
	}

	void Update()
	{
		if (!_updateColor || _widget == null) return;
		Color w_color = _widget.color;

		//色情報が変更されたら変更通知のメソッドを呼び出す。
		if (!_lastColor.r.Equals(w_color.r) || !_lastColor.g.Equals(w_color.g) ||
			!_lastColor.b.Equals(w_color.b) || !_lastColor.a.Equals(w_color.a) )
		{
			_widget.MarkAsChanged();
		}

		_lastColor = w_color;
	}
}
