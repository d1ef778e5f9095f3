/*
 * Base class for tweeners that animate one float of a UITexture's uvRect. A subclass maps value to
 * a uvRect field, and OnUpdate interpolates it between _from and _to using the tweener's factor.
 * The context-menu commands copy the current value into either end, or apply an end value to the
 * texture.
 */
using UnityEngine;

// UITextureのUVをTween化する
[RequireComponent(typeof(UITexture))]
public abstract class TweenUVBase : UITweener
{
	public abstract float value { get; set; }

	[SerializeField]
	private float _from = 0.0f;

	[SerializeField]
	private float _to = 1.0f;

	protected TweenUVBase()
	{
	}

	/// <summary>
	/// UITexture
	/// </summary>
	protected UITexture uiTex
	{
		get
		{
			// Looked up on first access and then cached; RequireComponent keeps a UITexture on the
			// object.
			if (_uiTex == null) {
				_uiTex = GetComponent<UITexture>();
			}
			return _uiTex;
		}
	}
	private UITexture _uiTex = null;

	/// <summary>
	/// 更新処理
	/// </summary>
	/// <param name="factor"></param>
	/// <param name="isFinished"></param>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		// With the defaults 0 and 1, a factor of 0.25 sets value to 0.25.
		value = Mathf.Lerp(_from, _to, factor);
	}

	/// <summary>
	/// [From]をセットする.
	/// </summary>
	[ContextMenu("Set 'From' to current value")]
	public override void SetStartToCurrentValue()
	{
		_from = value;
	}

	/// <summary>
	/// [To]をセットする.
	/// </summary>
	[ContextMenu("Set 'To' to current value")]
	public override void SetEndToCurrentValue()
	{
		_to = value;
	}

	/// <summary>
	/// [From]をセットする.
	/// </summary>
	[ContextMenu("Assume value of 'From'")]
	void SetCurrentValueToStart()
	{
		value = _from;
	}

	/// <summary>
	/// [To]をセットする.
	/// </summary>
	[ContextMenu("Assume value of 'To'")]
	void SetCurrentValueToEnd()
	{
		value = _to;
	}
}
