/*
 * Shows or hides a landmark's circle effect by toggling every child widget, including ones
 * inactive when Awake cached them, and starting or stopping the Animation clip picked by _mode's
 * enum index.
 */
using System;
using UnityEngine;

public class MapPastLandmarkEffect : BaseObject {

	public enum Mode {
		Main,
		Clear,
	}
	[SerializeField] private Mode _mode;

	/// <summary>
	/// Indexed by Mode, so the order must match the enum.
	/// </summary>
	private static readonly string[] s_animNameArr = {
		"map_circle_02",
		"map_circle_01",
	};

	private UIWidget[] _widgetArr;
	private Animation _anim;

	public void EnableEffect(bool b) {
		if(_widgetArr != null) {
			Array.ForEach(_widgetArr, p => {
				if(p != null) {
					p.enabled = b;
				}
			});
		}
		if(_anim != null) {
			if(b) {
				_anim.enabled = true;
				_anim.Play(s_animNameArr[(int)_mode]);
			}
			else {
				_anim.Stop();
				_anim.enabled = false;
			}
		}
	}

	private void Awake() {
		_widgetArr = GetComponentsInChildren<UIWidget>(true);
		_anim = GetComponent<Animation>();
	}
}
