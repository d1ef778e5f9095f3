/*
 * Base for scrolling lists that can reset the list to its start position and slide it in from the
 * right.
 */
using UnityEngine;

public class PartyBaseScrollView : MonoBehaviour
{
	public UIScrollView _scView;

	public UIPanel _dragPanel;

	public UITable _uiTable;

	public TweenPosition _twPos;

	private Vector2 _clipOffset;

	private void Awake()
	{
		// The clip offset at Awake is the start offset that ResetListPosition restores.
		_clipOffset = _dragPanel.clipOffset;
	}

	protected void ResetListPosition()
	{
		if (_uiTable != null)
		{
			_uiTable.Reposition();
		}
		if (_scView != null)
		{
			_scView.enabled = true;
			_scView.DisableSpring();
			_scView.ResetPosition();
		}
		if (_dragPanel != null)
		{
			Vector2 clipOffset = _dragPanel.clipOffset;
			// If the offset already matches within 0.002, it is first shifted by 100 on both axes,
			// so the restore below sets a different value.
			if (Mathf.Abs(clipOffset.x - _clipOffset.x) < 0.002f && Mathf.Abs(clipOffset.y - _clipOffset.y) < 0.002f)
			{
				_dragPanel.clipOffset = new Vector2(clipOffset.x + 100f, clipOffset.y + 100f);
			}
			_dragPanel.clipOffset = _clipOffset;
		}
		if (_scView != null)
		{
			Vector3 localPosition = _scView.transform.localPosition;
			// Moving by the negated local position returns the scroll view's transform to zero.
			localPosition *= -1f;
			_scView.MoveRelative(localPosition);
		}
	}

	protected void ListSlideIn(float delay)
	{
		if (_twPos != null)
		{
			_twPos.delay = delay;
			_twPos.duration = 0.6f;
			// The list slides from x 1800 to 0 over 0.6 seconds, after the given delay.
			_twPos.from.x = 1800f;
			_twPos.to.x = 0f;
			_twPos.ResetToBeginning();
			_twPos.PlayForward();
		}
	}

	protected bool IsEndSlideIn()
	{
		if (_twPos != null)
		{
			// Without a position tween, this always reports false.
			return _twPos.tweenFactor >= 1f;
		}
		return false;
	}
}
