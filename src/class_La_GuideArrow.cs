/*
 * Scroll hint arrows for an NGUI scroll view. ArrowParameter holds the drag limits, computed from
 * the content bounds and the panel size, along with the arrow positions and size.
 * GuideArrow.SetParam places and sizes the arrows. Each UpdateArrow call first moves the view
 * while an arrow is held, then shows each arrow only where content remains in its direction. When
 * content fits the panel, both arrows hide and the scroll view is disabled. Held-arrow movement
 * happens only on the horizontal axis.
 */
using System;
using UnityEngine;

public class ArrowParameter
{
	public enum Direction
	{
		Hol,
		Ver
	}

	public Direction direction { get; private set; }

	public int size;

	/// <summary>
	/// In horizontal setups these are the x limits of the dragged transform; in vertical setups
	/// they are the y limits, with scrollMin fixed at 0.
	/// </summary>
	public float scrollMin;

	public float scrollMax;

	/// <summary>
	/// In vertical setups these hold the top and bottom arrow positions.
	/// </summary>
	public Vector3 leftArrowPos;

	public Vector3 rightArrowPos;

	public Transform dragTrans;

	public UIScrollView scrollView;

	public ArrowParameter(UIScrollView scView, int arrowSize, Vector3 left, Vector3 right)
	{
		SetParamHol(scView, arrowSize, left, right);
	}

	public ArrowParameter(UIScrollView scView, int min, int max, int arrowSize, Vector3 left, Vector3 right)
	{
		SetParamHolDirect(scView, min, max, arrowSize, left, right);
	}

	public ArrowParameter()
	{
	}

	public void SetParamHol(UIScrollView scView, int arrowSize, Vector3 left, Vector3 right)
	{
		direction = Direction.Hol;
		Bounds bounds = scView.bounds;
		// Content wider than the panel gives a negative minimum. For example, a panel of 800 and
		// content of 1000 give -200, so x ranges from -200 to 0.
		scrollMin = Mathf.Round((float)scView.panel.width - bounds.size.x);
		scrollMax = 0f;
		dragTrans = scView.transform;
		leftArrowPos = left;
		rightArrowPos = right;
		size = arrowSize;
		scrollView = scView;
	}

	public void SetParamVer(UIScrollView scView, int arrowSize, Vector3 top, Vector3 btm)
	{
		direction = Direction.Ver;
		Bounds bounds = scView.bounds;
		scrollMin = 0f;
		// Content taller than the panel gives a positive maximum. For example, content of 1000 and
		// a panel of 800 give 200, so y ranges from 0 to 200.
		scrollMax = Mathf.Round(bounds.size.y - (float)scView.panel.height);
		dragTrans = scView.transform;
		leftArrowPos = top;
		rightArrowPos = btm;
		size = arrowSize;
		scrollView = scView;
	}

	public void SetParamHolDirect(UIScrollView scView, int min, int max, int arrowSize, Vector3 left, Vector3 right)
	{
		direction = Direction.Hol;
		// Here max serves as the content width in place of measured bounds; for example, a panel
		// of 800 and a max of 1000 give -200.
		scrollMin = scView.panel.width - max;
		scrollMax = 0f;
		dragTrans = scView.transform;
		leftArrowPos = left;
		rightArrowPos = right;
		size = arrowSize;
		scrollView = scView;
	}
}

public class GuideArrow : MonoBehaviour
{
	/// <summary>
	/// A held arrow's step starts at 15, grows by 5 per update and is capped at 100; the translate
	/// methods write these values as literals.
	/// </summary>
	private const float _scrollWidthMin = 15f;

	private const float _scrollWidthMax = 100f;

	private const float _acceleration = 5f;

	public UISprite _leftArrow;

	public UISprite _rightArrow;

	public GameObject _objLeft;

	public GameObject _objRight;

	public UIEventTrigger _evTriggerL;

	public UIEventTrigger _evTriggerR;

	private bool _pressL;

	private bool _pressR;

	/// <summary>
	/// This is the current step of the held arrow; every press resets it to 15.
	/// </summary>
	private float _width;

	private ArrowParameter _param;

	public Transform TransArrowR
	{
		get
		{
			return _objRight.transform;
		}
	}

	public Transform TransArrowL
	{
		get
		{
			return _objLeft.transform;
		}
	}

	private void Awake()
	{
		// Both arrows stay hidden until SetParam and UpdateArrow decide which to show.
		_leftArrow.enabled = false;
		_rightArrow.enabled = false;
		if (_evTriggerL != null)
		{
			_evTriggerL.onPress.Add(new EventDelegate(OnPressL));
			_evTriggerL.onRelease.Add(new EventDelegate(OnReleaseL));
			_evTriggerL.onDragOut.Add(new EventDelegate(OnDragOutL));
		}
		if (_evTriggerR != null)
		{
			_evTriggerR.onPress.Add(new EventDelegate(OnPressR));
			_evTriggerR.onRelease.Add(new EventDelegate(OnReleaseR));
			_evTriggerR.onDragOut.Add(new EventDelegate(OnDragOutR));
		}
	}

	public void SetParam(ArrowParameter param)
	{
		_leftArrow.enabled = false;
		_rightArrow.enabled = false;
		_param = param;
		_objLeft.transform.localPosition = _param.leftArrowPos;
		_objRight.transform.localPosition = _param.rightArrowPos;
		_leftArrow.SetDimensions(_param.size, _param.size);
		_rightArrow.SetDimensions(_param.size, _param.size);
		UpdateArrow();
	}

	public void Hide(bool hide)
	{
		base.gameObject.SetActive(!hide);
	}

	public void UpdateArrow()
	{
		if (_param == null)
		{
			return;
		}
		UpdateTranslateL();
		UpdateTranslateR();
		if (_param.direction == ArrowParameter.Direction.Hol)
		{
			// The position is rounded to one decimal before it is compared with the limits.
			double num = Math.Round(_param.dragTrans.localPosition.x, 1);
			// A minimum of zero or more means the content fits. Both arrows hide and dragging is
			// switched off until something re-enables the view.
			if (_param.scrollMin >= 0f)
			{
				_leftArrow.enabled = false;
				_rightArrow.enabled = false;
				if (_param.scrollView.enabled)
				{
					_param.scrollView.enabled = false;
				}
			}
			else if (num <= (double)_param.scrollMin)
			{
				_leftArrow.enabled = true;
				_rightArrow.enabled = false;
			}
			else if (num >= (double)_param.scrollMax)
			{
				_leftArrow.enabled = false;
				_rightArrow.enabled = true;
			}
			else
			{
				_leftArrow.enabled = true;
				_rightArrow.enabled = true;
			}
		}
		else
		{
			double num2 = Math.Round(_param.dragTrans.localPosition.y, 1);
			// A maximum of zero or less means the content fits vertically. At the maximum y only
			// the top arrow shows, at the minimum only the bottom arrow, and between them both.
			if (_param.scrollMax <= 0f)
			{
				_leftArrow.enabled = false;
				_rightArrow.enabled = false;
				if (_param.scrollView.enabled)
				{
					_param.scrollView.enabled = false;
				}
			}
			else if (num2 >= (double)_param.scrollMax)
			{
				_leftArrow.enabled = true;
				_rightArrow.enabled = false;
			}
			else if (num2 <= (double)_param.scrollMin)
			{
				_leftArrow.enabled = false;
				_rightArrow.enabled = true;
			}
			else
			{
				_leftArrow.enabled = true;
				_rightArrow.enabled = true;
			}
		}
	}

	public void Fade(float to, float duration = 0.5f)
	{
		TweenAlpha component = GetComponent<TweenAlpha>();
		if (!(component == null))
		{
			// The fade starts from the current alpha, so an interrupted fade continues without a
			// jump.
			component.from = component.value;
			component.to = to;
			component.tweenFactor = 0f;
			component.delay = 0f;
			component.duration = duration;
			component.PlayForward();
		}
	}

	private void OnPressL()
	{
		_pressL = true;
		_width = 15f;
	}

	private void OnReleaseL()
	{
		_pressL = false;
	}

	private void OnDragOutL()
	{
		_pressL = false;
	}

	private void UpdateTranslateL()
	{
		if (!_pressL || _param == null)
		{
			return;
		}
		Vector3 localPosition = _param.scrollView.transform.localPosition;
		if (_param.direction == ArrowParameter.Direction.Hol)
		{
			double num = Math.Round(localPosition.x, 1);
			// A held left arrow moves content toward scrollMax, but only while x is at or above
			// scrollMin.
			if (!(num >= (double)_param.scrollMin))
			{
				return;
			}
			// For example, with scrollMax 0, x of -50 and a step of 15, the view moves by 15 and
			// the step becomes 20. At x of -10 the step would overshoot, so the last move is
			// exactly 10 and lands on 0.
			if (localPosition.x + _width < _param.scrollMax)
			{
				_param.scrollView.MoveRelative(new Vector3(_width, 0f, 0f));
				_width += 5f;
				if (_width > 100f)
				{
					_width = 100f;
				}
				return;
			}
			float num2 = _param.scrollMax - localPosition.x;
			_param.scrollView.MoveRelative(new Vector3(num2, 0f, 0f));
		}
	}

	private void OnPressR()
	{
		_pressR = true;
		_width = 15f;
	}

	private void OnReleaseR()
	{
		_pressR = false;
	}

	private void OnDragOutR()
	{
		_pressR = false;
	}

	private void UpdateTranslateR()
	{
		if (!_pressR || _param == null)
		{
			return;
		}
		Vector3 localPosition = _param.scrollView.transform.localPosition;
		if (_param.direction == ArrowParameter.Direction.Hol)
		{
			double num = Math.Round(localPosition.x, 1);
			if (!(num <= (double)_param.scrollMax))
			{
				return;
			}
			// This mirrors the left arrow: it steps toward scrollMin while it can, and the final
			// move lands exactly on scrollMin.
			if (localPosition.x - _width > _param.scrollMin)
			{
				_param.scrollView.MoveRelative(new Vector3(0f - _width, 0f, 0f));
				_width += 5f;
				if (_width > 100f)
				{
					_width = 100f;
				}
				return;
			}
			float num2 = _param.scrollMin - localPosition.x;
			_param.scrollView.MoveRelative(new Vector3(num2, 0f, 0f));
		}
	}
}
