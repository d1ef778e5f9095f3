/*
 * Plays the event on the square where the player stands and picks the next branch. Init posts an
 * entry request only when no moves remain, and alongside it triggers the square's event effect and
 * the random event animation. Three flags record that the connection, the motion and the effect
 * have finished. Tick waits until all three are set. It then ends with MOVE while moves remain;
 * otherwise it applies the last response and picks ENEMY, BRANCH, GOAL or FINISH in that priority,
 * and flattens the square.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
	/// <summary>
	/// フェイズステートマシン：ランダムイベントフェイズ
	/// ランダムイベント発生させたら親に返す
	/// </summary>
	public class RandomEventPhase : Phase
	{
		public const string MOVE = "move";
		public const string ENEMY = "enemy";
		public const string BRANCH = "branch";
		public const string GOAL = "goal";
		public const string FINISH = "finish";
		
		private bool _isConnectEnd;
		private bool _isMotionEnd;
		private bool _isEffectEnd;

		public RandomEventPhase()
		{
		}
		
		public override void Init()
		{
			base.Init();

			var board = GetBoard();
			var player = GetPlayer();

			_isConnectEnd = false;
			_isMotionEnd = false;
			_isEffectEnd = false;

			// The server is contacted only when the player has stopped; with moves left, the
			// connection counts as done at once.
			if (player.remainedMoveCount == 0)
			{
				RequestEvents(() =>
				              {
					_isConnectEnd = true;
				});
			}
			else
			{
				_isConnectEnd = true;
			}
			
			SerialProcessPool processes = new SerialProcessPool();
			// ランダムイベント発生
			processes.Register(caller =>
			{
				player.square.GotEvent(() =>
				                       {
					_isEffectEnd = true;
				});
				RandomEvent randomEvent = RandomEvent.CreateByEventId(player.square.eventId);
				// With no event for the square's id, the motion counts as done; the effect flag
				// still waits for GotEvent.
				if (randomEvent == null)
				{
					_isMotionEnd = true;
					return;
				}
				randomEvent.SetBoard(GetBoard());
				randomEvent.SetPlayer(GetPlayer());

				randomEvent.PlayAnimation(() =>
				                          {
					// The event takes effect only after its animation ends, and the motion flag is
					// set afterwards.
					randomEvent.Occur();
					_isMotionEnd = true;
				});
			},null);
			processes.Flush();
		}
		
		
		public override void Tick()
		{
			base.Tick();
			
			// コネクト・モーション・演出が完了していないと先に進まない
			if(!_isConnectEnd || !_isMotionEnd || !_isEffectEnd)
			{
				return;
			}
			
			Player player = this.GetPlayer();
			
			// 移動があるなら
			if (player.remainedMoveCount != 0)
			{
				End(MOVE);
			}
			// 移動がなくなった時 
			else
			{
				// The response is applied before the checks below, so they see the updated player
				// state.
				MetaDataManager.GetInstance().lastResponse.Apply(GetPlayer());
				
				if (player.HasEnemy())
				{
					End(ENEMY);
				}
				else if (player.HasBranch())
				{
					End(BRANCH);
				}
				else if (player.IsGoal())
				{
					End(GOAL);
				}
				else
				{
					End(FINISH);
				}
			}

			// 演出の最大化解除
			var view = ViewManager.GetInstance();
			// Runs in the same Tick after End has picked the branch.
			view.FlattenSquare(player.square);
			player.square.Flatten();
		}

		private void RequestEvents(System.Action callback)
		{
			SequenceManager.ShowProgressIcon(true);
			DataManager.accessor.postGreatBattleEntry(
				GetPlayer().square.id,
				(Dictionary<string, object> result, DP_RESULT res) =>
				{
					SequenceManager.ShowProgressIcon(false);
					// On an error the callback is not called, so _isConnectEnd stays false and
					// Tick never gets past the wait.
					if (CheckErrors(res)) return;
					callback();
				}
			);
		}
	}
}
