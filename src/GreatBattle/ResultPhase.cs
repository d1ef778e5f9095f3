/*
 * Runs the result step: Init posts the battle end and, on success, either marks the phase done at
 * once when the player is wiped out or plays the clear effects and waits for a tap; on failure it
 * shows an error dialog that returns to the title. _state moves from PlayStartEffect to TapWait
 * when the clear scene hands over, to PlayEndEffect on a tap, and to Done when the exit
 * animation's callback fires, and Tick ends the phase with FINISH once Done.
 */
namespace GreatBattle
{
	using System;
	using UnityEngine;



	public class ResultPhase : Phase
	{
		// 終了原因の種類
		public const string FINISH = "finish";

		private enum State{
			PlayStartEffect,
			TapWait,
			PlayEndEffect,
			Done,
		}
		/// <summary>
		/// Starts as PlayStartEffect, the enum's default value.
		/// </summary>
		private State _state;


		private GameObject clearPanel;
		private GameObject controlView;
		private static Action<bool> anv;

		public override void Init()
		{
			base.Init();

			// 再戦確認ダイアログで利用する為レベルをセッターのみじゃなく
			// ゲッターの使えるフィールドにも保存する...
			MetaDataManager.GetInstance().PrevDifficulty = MetaDataManager.GetInstance().GetCurrentDifficulty();
			DataManager.accessor.postGreatBattleEnd((res, result) => {
				if(res == DP_RESULT.OK)
				{
					// A wiped-out player skips all clear effects.
					if(GetPlayer().IsGameOver())
						_state = State.Done;
					else
					{
						var metaData = MetaDataManager.GetInstance().lastResponse;
						int prevLevel = MetaDataManager.GetInstance().PrevDifficulty;
						// The stored difficulty is used as an index into difficulty_list.
						MasterData.Difficulty difficulty = DataManager.greatBattle.GetSetting(metaData.greatbattle_id).difficulty_list[prevLevel];
						// Both levels are capped at the difficulty's maximum: before 8, now 12,
						// max 10 gives 8 and 10, so 10 is saved; if both exceed the max they are
						// equal and nothing is saved.
						int prevBattleLevel = Math.Min(metaData.battle_lv_max_before, difficulty.battle_lv_max);
						int battleLevelMax = Math.Min(metaData.battle_lv_max, difficulty.battle_lv_max);
						int battleLevel = battleLevelMax;
						// 移動上限チェック.
						if(battleLevel > prevBattleLevel) {
							MapLocalSave.SetLastPlayedGreatBattleLevel(metaData.greatbattle_id, difficulty.difficulty, battleLevel);
							MapLocalSave.Save();
						}

						GetPlayer().Zoom();
						ViewManager.GetInstance().AddPlayerEffect(ResourceManager.Effect.CharacterJoyLarge);
						ViewManager.GetInstance().AddPlayerEffect(ResourceManager.Effect.CharacterFinish);
						ViewManager.GetInstance().PlayPlayerMotion(CharacterMotionManager.MotionName.CLEAR_START);

						Sound.SE.PlaySE("JINGLE_GBT_CLEAR");

						ViewManager.GetInstance().HideGreatBattleMainUI();

						// Kept so OnFingerTap can find its EffectView and play the exit animation.
						clearPanel = EffectView.PlayEffect(
								ResourceManager.Prefab.GoalEffect,
								animationName: "gbt_greatbattle_goal_in");

						// 星をタップする事を促すテキストの表示制御
						Action handover = () =>
						{
							if(controlView != null)
							{
								var m = controlView.transform.FindChild("Null_Message");
								if(m != null) {
									m.gameObject.SetActive(true);
								}
							}
							_state = State.TapWait;
						};

						controlView = EffectView.PlayEffect(
								ResourceManager.Prefab.ClearScene,
								handover);

					}
				}
				else
				{
					InfoWindow.Show((result1) => {
						SequenceManager.ChangeSequence("TitleTop");
					},
					PanelCommonDialog.TitleType.None,
					null,
					Message.GetErrorMsg(Message.Error.GBBattleNoUserDataError, res),
					"OK", null, true, true, PanelCommonDialog.WindowType.Type04, 0, 0, true, true);
				}
			});
		}


		public override void Tick()
		{
			base.Tick();
			if(_state == State.Done)
			{
				End(FINISH);
			}
		}


		/// <summary>
		/// Handles <see cref="FingerGestures"/> event.
		/// 指タップイベントのハンドリング
		/// </summary>
		/// <param name="fingerIndex">Finger index.</param>
		/// <param name="fingerPos">Finger position.</param>
		public override void OnFingerTap(int fingerIndex, Vector2 fingerPos)
		{
			base.OnFingerDown(fingerIndex, fingerPos);
			// Taps are ignored outside TapWait, so repeated taps do not restart the exit.
			if(_state != State.TapWait) {
				return;
			}

			_state = State.PlayEndEffect;

			if(controlView != null)
			{
				var m = controlView.transform.FindChild("Null_Message");
				if(m != null) {
					m.gameObject.SetActive(false);
				}
			}

			EffectView view = clearPanel.GetComponentInChildren<EffectView>();
			
			// 終了アニメーションを再生し、完了後に終了させる
			view.SetCalback(() => 
			{
				_state = State.Done;
			});
			// The callback is set before the animation is queued, so finishing it sets Done.
			view.root.GetComponentInChildren<Animation>().PlayQueued("gbt_greatbattle_goal_out", QueueMode.CompleteOthers);
		}

	}
}
