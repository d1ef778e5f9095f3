/*
 * Grants the current square's tokens and plays the grant as a chain of steps. First comes the
 * token flight. The reward display and reward change follow only if GetRewards returns any
 * entries, and the guide comes last.
 */
using System;

using UnityEngine;

namespace GreatBattle
{
	public class RandomEventToken : RandomEvent
	{
		public static RandomEventToken Create(int id)
		{
			return new RandomEventToken
			{
				id = id
			};
		}
		
		public override void Occur()
		{
			base.Occur();
		}

		public override void PlayAnimation(Action callback)
		{
			SerialProcessPool processes = new SerialProcessPool();
			int greatBattleId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
			int level = GetPlayer().GetBattleLevel();
			int curToken = GetPlayer().GetRealToken();
			int getToken = GetPlayer().square.GetToken(greatBattleId, level);
			// Scales the base amount by the player's token rate and floors it; 7 tokens at rate
			// 1.5 give 10.
			getToken = Mathf.FloorToInt(getToken * GetPlayer().GetTokenSpecialRate(false));

			// Rewards are looked up from the pre-grant total and the grant before either is
			// stored.
			System.Collections.Generic.List<MetaDataManager.ResponseDataTokenReward> rewards = MetaDataManager.GetInstance().GetRewards(greatBattleId, curToken, getToken);
			bool isReward = rewards != null && rewards.Count > 0;

			// The real total is stored at once, before any animation; SetToken updates the shown
			// total only when the flying effect ends.
			GetPlayer().SetRealToken(curToken + getToken);
			processes.Register((SerialProcess caller) => {
				Sound.SE.PlaySE("SE_GBT_RESULT_SHINE_01");
				Vector3 start = ViewManager.GetInstance().GetPlayerPiecePositionGUI(false);
				Vector3 end = ViewManager.GetInstance().GetTokenPosition();
				GreatBattleTokenEffectView.Create(start, end, () => {
					GetPlayer().SetToken(curToken + getToken);
					if (isReward) {
						caller.Finish(processes);
					}
				});
				// Without rewards this step finishes immediately, so the guide step does not wait
				// for the flying effect; with rewards it waits for it.
				if (!isReward) {
					caller.Finish(processes);
				}
			});

			if (isReward) {
				processes.Register((SerialProcess caller) => {
					foreach (MetaDataManager.ResponseDataTokenReward rewardData in rewards) {
						MetaDataManager.GetInstance().RegisterTokenReward(rewardData);
					}
					ViewManager.GetInstance().RegisterTokenEffectFinishedCallback(new Action(()=>{
						caller.Finish(processes);
					}));
					ViewManager.GetInstance().ShowTokenRewardEffect();
				});
				processes.Register((SerialProcess caller) => {
					ViewManager.GetInstance().ChangeTokenReward(() => {
						caller.Finish(processes);
					});
				});
			}
			processes.Register((SerialProcess caller) => {
				ShowTutorial(() => {
					callback();
				});
			});

			processes.Flush();
		}

		//チュートリアル
		private void ShowTutorial(System.Action callback)
		{
			if (!DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE5)) {
				FirstDesc.ShowFirstDesc(() => {
					if(this == null)
					{
						return;
					}
					if (callback != null) {
						callback();
					}
				}, eFirstDescID.GREAT_BATTLE_GUIDE5, null, true);
			} else if (callback != null) {
				callback();
			}
		}
	}
}
