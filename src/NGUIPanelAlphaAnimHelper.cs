/*
 * Compares the panel's alpha each frame with the previous frame's value and calls SetDirty on the
 * panel when it differs.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Custom/NGUIPanelAlphaAnimHelper")]
[RequireComponent(typeof(UIPanel))]
public class NGUIPanelAlphaAnimHelper : MonoBehaviour
{
	UIPanel _panel;
	float _lastAlpha;
	bool _updateColor;
	
	void OnEnable()
	{
		_panel = GetComponent<UIPanel>();

		if (_panel == null)
		{
			_updateColor = false;
			this.enabled = false;
		}
		else
		{
			_lastAlpha = _panel.alpha;
			_updateColor = true;
			this.enabled = true;
		}
	}

	void Update ()
	{
		if (!_updateColor || _panel == null) return;

		var alpha = _panel.alpha;

		if (!_lastAlpha.Equals(alpha))
		{
			_panel.SetDirty();
		}

		// Stored every frame, so one change triggers one SetDirty.
		_lastAlpha = alpha;
    }
}
