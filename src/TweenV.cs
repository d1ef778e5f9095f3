/*
 * Tweens the vertical UV offset, uvRect.y, of this object's UITexture.
 */
using UnityEngine;

/// <summary>
/// TweenUVBaseの派生クラス
/// </summary>
[AddComponentMenu("NGUI/Tween/Tween V")]
public class TweenV : TweenUVBase
{
	public override float value
	{
		get { return uiTex.uvRect.y; }
		set
		{
			Rect rect = uiTex.uvRect;
			rect.y = value;
			uiTex.uvRect = rect;
		}
	}
}
