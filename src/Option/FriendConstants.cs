/*
 * Holds one shared friend-screen constant: the panel tween time, 1.
 */
using UnityEngine;

namespace Option
{
	public static class FriendConstants
	{
		public const float kPanelTweenTime = 1f;
	}
}
