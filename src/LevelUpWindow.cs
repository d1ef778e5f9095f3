/*
 * Keeps at most one level-up window at a time in static fields. Show destroys any previous window,
 * instantiates the prefab and passes the result info to its PanelLvUpChara. IsDone and
 * LoadCharaTexture forward to that panel, and Hide destroys the window.
 */
using System;
using UnityEngine;

public static class LevelUpWindow
{
	private static GameObject _window;

	/// <summary>
	/// Hide does not clear this field, but once the window is destroyed, Unity's null comparison
	/// treats the panel as null, so IsDone returns true.
	/// </summary>
	private static PanelLvUpChara _panelCharaLvUp;

	public static void Show(CharaResultInfo info, bool bBG = true)
	{
		Hide();
		_window = (UnityEngine.Object.Instantiate(Resources.Load("2D_WC/Prefab/Common/LevelUpWindow")) as GameObject);
		_panelCharaLvUp = _window.GetComponentInChildren<PanelLvUpChara>();
		_panelCharaLvUp.SetLevelUpInfo(info, bBG);
	}

	public static void Hide()
	{
		if (_window != null)
		{
			UnityEngine.Object.Destroy(_window.gameObject);
			_window = null;
		}
	}

	/// <summary>
	/// True when no panel exists, so callers waiting on it do not block.
	/// </summary>
	public static bool IsDone()
	{
		if (_panelCharaLvUp != null)
		{
			return _panelCharaLvUp.IsDone();
		}
		return true;
	}

	public static bool IsShow()
	{
		return _window != null;
	}

	public static void LoadCharaTexture(int cid)
	{
		if (_panelCharaLvUp != null)
		{
			_panelCharaLvUp.LoadCharaTexture(cid);
		}
	}
}
