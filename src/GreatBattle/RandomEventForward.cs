/*
 * Force-moves the player by value as a random event. A positive value plays the forward effect and
 * counts as good, while zero or a negative value plays the backward effect. The last server
 * response is applied when the effect ends, then the callback runs.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventForward : RandomEvent
	{
		public int value;

		public static RandomEventForward Create(int id, int value)
		{
			var random = new RandomEventForward();
			random.id = id;
			random.value = value;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
			GetPlayer().ForceMove(value);
		}

		public override void PlayAnimation(Action callback)
		{
			var effectName = (value > 0) ? ResourceManager.Prefab.RandomEventForward : ResourceManager.Prefab.RandomEventBackward;
 
			var effect = EffectView.PlayEffect(effectName, () =>
			{
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				callback.Invoke();
			});

			var showEvent = effect.GetComponent<GreatBattleShowEventForward>();
			showEvent.SetText(GetText());
		}

	    public override bool IsGoodEvent()
	    {
	        return value > 0;
	    }
	}
}
