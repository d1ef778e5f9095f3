/*
 * Locks the time drive screen during a tutorial. DisableAll hides or destroys the listed objects,
 * hides the map UI, disables the button for the starting era and turns off scrolling, then listens
 * for the scroll view centring. When the centred index is the destination (past, index 1, for
 * Home2Past; home, index 0, for Past2Home), scrolling is disabled again and the map tutorial, if
 * one was found, is told the age selection is finished.
 */
using System;
using UnityEngine;

public class TutorialTimeDrive : BaseObject
{
	public enum Mode
	{
		Home2Past,
		Past2Home
	}

	/// <summary>
	/// Left at its default of 0, the home era's index in the scroll view.
	/// </summary>
	private int kIdxHome;

	private int kIdxPast = 1;

	[SerializeField]
	private GameObject[] _goDisableArr;

	[SerializeField]
	private GameObject[] _goDestroyArr;

	[SerializeField]
	private TDEraScrollView _eraScrollView;

	[SerializeField]
	private ScrollViewWithAutoScroll _autoScrollCtr;

	private Mode _mode;

	private SeqMapTutorial _mapTutorial;

	public void DisableAll(Mode mode)
	{
		// May find nothing; OnCenterImpl checks for that before notifying.
		_mapTutorial = UnityEngine.Object.FindObjectOfType<SeqMapTutorial>();
		_mode = mode;
		if (_goDisableArr != null)
		{
			GameObject[] goDisableArr = _goDisableArr;
			foreach (GameObject gameObject in goDisableArr)
			{
				if (!(gameObject == null))
				{
					gameObject.SetActive(false);
				}
			}
		}
		if (_goDestroyArr != null)
		{
			GameObject[] goDestroyArr = _goDestroyArr;
			foreach (GameObject gameObject2 in goDestroyArr)
			{
				if (!(gameObject2 == null))
				{
					UnityEngine.Object.Destroy(gameObject2);
				}
			}
		}
		MapCommonInterface.VisibleUI(false, false, false);
		if (_eraScrollView != null)
		{
			if (mode == Mode.Home2Past)
			{
				// Disables the era the player is leaving, so only the destination can be picked.
				_eraScrollView.DisableBtn(kIdxHome);
			}
			else
			{
				_eraScrollView.DisableBtn(kIdxPast);
			}
		}
		_eraScrollView.DisableScrollView();
		if (_autoScrollCtr != null)
		{
			_autoScrollCtr._onCenterCallback = OnCenterImpl;
		}
	}

	private void OnCenterImpl(int idx)
	{
		if ((_mode == Mode.Home2Past && idx == kIdxPast) || (_mode == Mode.Past2Home && idx == kIdxHome))
		{
			_eraScrollView.DisableScrollView();
			if (_mapTutorial != null)
			{
				_mapTutorial.AgeSelectFinished();
			}
		}
	}
}
