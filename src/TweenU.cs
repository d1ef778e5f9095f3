/*
 * Tweens the horizontal UV offset, uvRect.x, of this object's UITexture.
 */
using UnityEngine;

/// <summary>
/// TweenUVBaseの派生クラス
/// </summary>
[AddComponentMenu("NGUI/Tween/Tween U")]
public class TweenU : TweenUVBase
{
	public override float value
	{
		get { return uiTex.uvRect.x; }
		set
		{
			Rect rect = uiTex.uvRect;
			rect.x = value;
			uiTex.uvRect = rect;
		}
	}
}
