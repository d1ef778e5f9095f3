/*
 * Shows a revenant-parameter event as a two-step animation sequence. Its Occur applies nothing
 * beyond the empty base, and the attribute, parameter type, odds and value are only stored.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
	public class RandomEventRevenantParam : RandomEvent
	{
		public PlayerPartyCharacter.Attribute attribute;
		public PlayerPartyCharacter.ParameterType parameterType;
		public float odds;
		public int val;

		public static RandomEventRevenantParam Create(int id, PlayerPartyCharacter.Attribute attribute, PlayerPartyCharacter.ParameterType parameterType, float odds, int val)
		{
			return new RandomEventRevenantParam
			{
				id = id,
				attribute = attribute,
				parameterType = parameterType,
				odds = odds,
				val = val
			};
		}

		public override void Occur()
		{
			base.Occur();
		}

		public override void PlayAnimation(Action callback)
		{
			// Flush runs only the first registered step; the tutorial step follows once the dice
			// step calls caller.Finish with this pool.
			SerialProcessPool processes = new SerialProcessPool();
			processes.Register((SerialProcess caller) => {
				string prefabName = ResourceManager.Prefab.RandomEventDice;
				GameObject fx = EffectView.PlayEffect(prefabName, () => {
					Sound.SE.PlaySE("SE_GBT_RESULT_SHINE_01");

					Vector3 start = ViewManager.GetInstance().GetPlayerPiecePositionGUI(true);
					Vector3 end = ViewManager.GetInstance().GetItemPosition();
					GreatBattleTokenEffectView.Create(start, end, () => {
						ViewManager.GetInstance().ItemGetEffect();
					});

					// Finish is called right after the token flight starts, not from its end
					// callback, so the tutorial can begin while the flight is still playing.
					caller.Finish(processes);
				});
				fx.GetComponent<GreatBattleShowEventRevenantParam>().SetText(GetText());
			});
			processes.Register((SerialProcess caller) => {
				ShowTutorial(() => {
					callback();
				});
			});
			processes.Flush();
		}
		
		//チュートリアル
		private void ShowTutorial(Action callback)
		{
			// The guide is shown only while its client flag is unset; otherwise the callback runs
			// at once.
			if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE6)) {
				FirstDesc.ShowFirstDesc(() => {
					if(this == null)
					{
						return;
					}
					if (callback != null) {
						callback();
					}
				}, eFirstDescID.GREAT_BATTLE_GUIDE6, null, true);
			} else if (callback != null) {
				callback();
			}
		}
	}
}
