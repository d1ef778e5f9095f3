/*
 * Extension methods that move an Animation's playhead. Each finds the first enabled state in
 * enumeration order, sets its time or its clamped normalized time, and samples so the pose updates
 * at once.
 */
using UnityEngine;

public static class AnimationExtensions
{
	public static void Seek( this Animation animCtr, float time)
	{
		foreach( AnimationState state in animCtr )
		{
			if( state.enabled)
			{
				state.time = time;
				animCtr.Sample();
				// Stopping here means that when several states are enabled, only the first one is
				// moved.
				break;
			}
		}
	}

	/// <summary>
	/// 再生位置を normalized[0.0 ～ 1.0] を指定してシークする
	/// </summary>
	/// <param name="animCtr"></param>
	/// <param name="normalizedTime"></param>
	public static void SeekNormalized( this Animation animCtr, float normalizedTime )
	{
		normalizedTime = Mathf.Clamp01( normalizedTime );

		foreach( AnimationState state in animCtr )
		{
			if( state.enabled)
			{
				state.normalizedTime = normalizedTime;
				animCtr.Sample();
				break;
			}
		}
	}
}
