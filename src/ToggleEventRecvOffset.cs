/*
 * Lets a tab toggle raise its child widgets in draw order while it is selected and restore them
 * when it is not. Awake records each child widget's depth and the starting local position, finds
 * the tab sprite and label, and hooks OnClickTab to the toggle's onChange. Init must supply an
 * InitDesc before the toggle changes, because OnClickTab reads it. When turned on, the tab adds
 * the depth offset, shows the active sprite and passes its index to the callback. When turned off,
 * it restores the depths, shows the inactive sprite and makes the label white.
 */
using UnityEngine;
using System;

////////////////////////////////////////////////
// base(Tween系以外)スクリプトで持たせる。
[RequireComponent(typeof(UIToggle))]
public class ToggleEventRecvOffset : BaseObject
{
	/// <summary>
	/// Keeps each child widget with the depth it had at Awake, so offsets are always applied to
	/// that depth and never stack.
	/// </summary>
	class WidgetInfo
	{
		public UIWidget _widget;
		public int _orgDepth;
	}
	WidgetInfo[] _widgetInfoArr;
	UISprite _spriteTab;
	UILabel  _labelTab;
	UIToggle _toggle;

	public class InitDesc
	{
		public int _index;
		public Action<int> _onClickCallback;
		public int _depthOffset;
	}
	InitDesc _initdesc;
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public ToggleEventRecvOffset()
	{
	}

	//元のposition。Toggleのチャイルドに画像とかあるとレイアウトが崩れるので、モーションでpositionを移動するようにしたらOffsetで保持しておく必要がある。
	Vector2 _orgPos;

	void Awake()
	{
		// 子のUIWidgetを取ってきて、元々持っていたdepthを保持しておく。

		UIWidget[] widgetArr = GetComponentsInChildren<UIWidget>();
		int widgetCount = widgetArr.Length;
		_widgetInfoArr = new WidgetInfo[widgetCount];
		for (int i = 0; i < widgetCount; ++i)
		{
			UIWidget widget = widgetArr[i];
			WidgetInfo info = new WidgetInfo();
			info._widget = widget;
			info._orgDepth = widget.depth;

			_widgetInfoArr[i] = info;
		}

		// 初期状態のposition保持
		_orgPos = this.cachedTransform.localPosition;

		// These return the first match in this object or its children; either may be null, and the
		// setters below check for that.
		_spriteTab = GetComponentInChildren<UISprite>();
		_labelTab = GetComponentInChildren<UILabel>();

		UIToggle toggle = GetComponent<UIToggle>();	// 自分についているはず
		toggle.onChange.Add(new EventDelegate(OnClickTab));

		_toggle = toggle;
	}


	void SetDepthOffset(int offset)
	{
		// Example: a widget that started at depth 5 becomes 15 with an offset of 10, and
		// SetDepthOffset(0) puts it back to 5.
		Array.ForEach(_widgetInfoArr, info => info._widget.depth = info._orgDepth + offset);
	}
	void ResetDepth()
	{
		SetDepthOffset(0);
	}

	void SetPosOffset(Vector2 offset)
	{
		this.cachedTransform.localPosition = _orgPos + offset;
	}
	void ResetPos()
	{
		SetPosOffset(Vector2.zero);
	}

	void SetTabSprite(string sz)
	{
		if (_spriteTab != null)
		{
			_spriteTab.spriteName = sz;
		}
	}

	void SetTabLabelColor(Color c)
	{
		if (_labelTab != null)
		{
			_labelTab.color = c;
		}
	}

	/// <summary>
	/// Runs from the toggle's onChange and branches on the toggle's new value.
	/// </summary>
	void OnClickTab()
	{
		if (_toggle.value == true)
		{
			SetDepthOffset(_initdesc._depthOffset);

			SetTabSprite("map_btn_active");

			if (_initdesc._onClickCallback != null)
			{
				// The callback receives the index given in InitDesc, not a value read from the
				// toggle.
				_initdesc._onClickCallback(_initdesc._index);
			}
		}
		else
		{
			ResetDepth();

			SetTabSprite("map_btn_tab_noactive");
			SetTabLabelColor(Color.white);
		}
	}

}
