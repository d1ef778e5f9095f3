/*
 * Changes the player's battle level as a random board event. Occur does only the base work, and
 * PlayAnimation chains three steps through a SerialProcessPool: the up or down banner, then the
 * gain-level player effect, then applying the last server response and refreshing the battle-level
 * view. For a positive value, the callback waits for the battle-level reward effect to finish;
 * otherwise it runs at once.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventBattleLevel : RandomEvent
	{
		public int value;

		public static RandomEventBattleLevel Create(int id, int value)
		{
			var random = new RandomEventBattleLevel();
			random.id = id;
			random.value = value;
			return random;
		}

		public override void Occur()
		{
			base.Occur();
		}

		public override void PlayAnimation(Action callback)
		{
			var effectName = IsPositive() ? ResourceManager.Prefab.RandomEventBattleLevelUp : ResourceManager.Prefab.RandomEventBattleLevelDown;

			var processes = new SerialProcessPool();
			processes.Register(caller =>
			{
				var effect = EffectView.PlayEffect(effectName, () =>
				{
					caller.Finish(processes);
				});

				var showEvent = effect.GetComponent<GreatBattleShowEventBattleLevel>();
				showEvent.SetText(GetText());
			});

			processes.Register(caller =>
			{
				PlayerEffectView.PlayEffect(ResourceManager.Prefab.GainBattleLevel, () =>
				{
					caller.Finish(processes);
				});
			});

			processes.Register(caller =>
			{
				var response = MetaDataManager.GetInstance().lastResponse;
				response.Apply(GetPlayer());
				ViewManager.GetInstance().UpdateBattleLevel();

				if (IsPositive())
				{
					ViewManager.GetInstance().RegisterBattleLevelEffectFinishedCallback(() =>
					{
						callback.Invoke();
					});
					ViewManager.GetInstance().ShowBattleLevelRewardEffect();
				}
				else
				{
					callback.Invoke();
				}
			});

			processes.Flush();
		}

	    public override bool IsGoodEvent()
	    {
	        return IsPositive();
	    }

	    /// <summary>
	    /// Zero is not positive, so a value of 0 plays the level-down banner, counts as not good
	    /// and skips the reward effect.
	    /// </summary>
	    private bool IsPositive()
	    {
	        return value > 0;
	    }
	}
}
