/*
 * Base class for the phases of a state machine that drives a board game turn. Each phase gets a
 * board and a player through setters. It runs Init once and then Tick every frame, and it receives
 * tap callbacks. It reports completion through End, which looks up the given name in the branch
 * table the owner registered, stores the match (or null) as next, and then runs the one registered
 * end callback. So branches and the callback must be registered before the phase can end. Shared
 * helpers show fixed dialogs, turn an error result into a stop decision, and queue the treasure
 * and token reward presentation as steps in a serial process pool.
 */
using GreatBattle;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
	/// <summary>
	/// フェイズステートマシン：フェイズ
	/// フェイズの共通のインタフェースを定義する
	/// </summary>
	public class Phase
	{
		/// <summary>
		/// Successor chosen by the last End call; null when the name passed to End had no
		/// registered branch.
		/// </summary>
		protected Phase _next = null;
		/// <summary>
		/// Only one callback is held; registering again replaces the previous one.
		/// </summary>
		protected Action _endCallback = null;
		/// <summary>
		/// Keyed by branch name; the default End("") matches only if a branch was registered under
		/// the empty string.
		/// </summary>
		protected Dictionary<string, Phase> _branches = new Dictionary<string, Phase>();
		
		private Board _board;
		private Player _player;
		
		
		/// <summary>
		/// マップ入場後に最初に1回呼ばれる
		/// </summary>
		virtual public void Init()
		{
		}
		
		
		/// <summary>
		/// Updatメソッドみたいな
		/// 内部で状態を遷移させて、毎フレーム終了判定をする
		/// </summary>
		virtual public void Tick()
		{
		}
		
		/// <summary>
		/// 何もない場所がタップされた時
		/// </summary>
		virtual public void OnHitNothing()
		{
		}
		
		/// <summary>
		/// 指がタップされた時
		/// </summary>
		virtual public void OnFingerDown(int fingerIndex, Vector2 fingerPos)
		{
		}
		
		
		/// <summary>
		/// 指がタップされた時
		/// </summary>
		virtual public void OnFingerTap(int fingerIndex, Vector2 fingerPos)
		{
		}
		
		
		/// <summary>
		/// 終了通知
		/// </summary>
		virtual protected void End(string nextName = "")
		{
			// An unknown name, including the default empty string, clears _next rather than
			// keeping an older successor, so next always reflects this call alone.
			if (_branches.ContainsKey(nextName))
			{
				_next = _branches[nextName];
			}
			else
			{
				_next = null;
			}
			
			// _next is assigned before the callback runs, so the callback can read next to pick
			// the successor.
			if (_endCallback != null)
			{
				_endCallback();
			}
		}
		
		
		/// <summary>
		/// エラーが出てたら、エラーを表示する
		/// 
		/// 返り値
		/// true  : エラーがあるため、フェイズの終了を指示するべき
		/// false : エラーがないため、フェイズを継続して良い
		/// </summary>
		virtual protected bool CheckErrors(DP_RESULT res)
		{
			// Returns true at the first check that reports a problem; the termination check runs
			// only when the result itself passed.
			if (Errors.GetInstance().CheckError(res))
			{
				return true;
			}
			
			if (Errors.GetInstance().CheckTerm())
			{
				return true;
			}
			
			return false;
		}
		
		
		/// <summary>
		/// ゲッタ／セッタ
		/// </summary>
		protected Board GetBoard()
		{
			return _board;
		}
		
		protected Player GetPlayer()
		{
			return _player;
		}
		
		public void RegisterEndCallback(Action callback)
		{
			_endCallback = callback;
		}
		
		
		public void RegisterBranch(string name, Phase branchPhase)
		{
			// Indexer assignment, so registering the same name twice overwrites the earlier phase
			// instead of throwing.
			_branches[name] = branchPhase;
		}
		
		
		public void SetBoard(Board board)
		{
			_board = board;
		}
		
		public void SetPlayer(Player player)
		{
			_player = player;
		}
		
		
		/// <summary>
		/// プロパティ
		/// </summary>
		public Phase next
		{
			get
			{
				return _next;
			}
		}
		
		protected void ShowNoRemainingDiceNumDialog()
		{
			InfoWindow.Show(
				(bool sel) =>
				{
					if (this == null) return;
					InfoWindow.Hide();
				},
				PanelCommonDialog.TitleType.None,
				null,
				"残り回数が0になりました。\nサイコロは期間中毎日配布されます。",
				"OK",
				null,
				true,true,
				PanelCommonDialog.WindowType.Type04);
		}
		
		protected void ShowWipedOutDialog(Action callback)
		{
			InfoWindow.Show(
				(bool sel) =>
				{
					if (this == null) return;
					// The caller's callback runs before the window is hidden.
					callback();
					InfoWindow.Hide();
				},
				PanelCommonDialog.TitleType.None,
				null,
				"参加可能なレブナントがいなくなりました。\n大決戦を終了します。",
				"OK",
				null,
				true,true,
				PanelCommonDialog.WindowType.Type04);
		}
		
		// エラー管理
		private void SetUpErrorManagement()
		{
		}
		
		protected void GetTreasure(SerialProcessPool processes, bool isWin)
		{
			var rewriterCount = GetPlayer().GetBattleLevel();
			var getToken = 0;
			var curToken = GetPlayer().GetToken();
			var treasure = MetaDataManager.GetInstance().lastResponse.treasure;
			// Only a great-battle item that belongs to the current great battle and has the token
			// item type contributes; in every other case getToken stays 0.
			if (treasure != null && treasure.type == TreasureKind.greatbattle_item)
			{
				var itemMaster = DataManager.greatBattle.GetItem(treasure.id);
				if( itemMaster != null )
				{
					// トークンアイテムかどうか
					var curGBId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
					if( itemMaster.greatbattle_id == curGBId &&
					    itemMaster.type == MasterData.ItemType.TokenItem )
					{
						getToken = treasure.val;
					}
				}
			}
			// On a win the token is first lowered by the gain, and the token step below raises it
			// again. For example, with 50 tokens and a gain of 10: a win sets 40 here and later
			// 50; without a win the value stays 50 here and later becomes 60.
			if (isWin)
			{
				curToken -= getToken;
				GetPlayer().SetToken(curToken);
			}
			
			// 宝箱の演出
			processes.Register(caller =>
			                   {
				// お宝の演出
				if(treasure != null)
				{
					// The square's treasure type is copied onto the response's treasure before
					// ViewManager plays it.
					treasure.treasure = GetPlayer().square.treasureType;
					ViewManager.GetInstance().Treasure(treasure, () =>
					                                   {
						// Each queued step must call Finish for the pool to start the next one;
						// both branches here do.
						caller.Finish(processes);
					});
				}
				else
				{
					caller.Finish(processes);
				}
			},null);

			// トークンの演出
			processes.Register(caller =>
			                   {
				// トークンの経験値演出
				if(getToken > 0)
				{
					// Both the displayed and the real token count are set to the total after the
					// gain.
					GetPlayer().SetToken(curToken + getToken);
					GetPlayer().SetRealToken(curToken + getToken);
					var gbId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
					// Rewards are looked up from the starting token count and the gained amount.
					var rewards = MetaDataManager.GetInstance().GetRewards(gbId, curToken, getToken);
					if (rewards != null && rewards.Count > 0)
					{
						// 報酬予約をする
						foreach (var r in rewards)
						{
							MetaDataManager.GetInstance().RegisterTokenReward(r);
						}
						// When there are rewards, advancing waits for the effect-finished
						// callback, and the return skips the immediate Finish below.
						ViewManager.GetInstance().RegisterTokenEffectFinishedCallback(()=>
						                                                              {
							caller.Finish(processes);
						});
						ViewManager.GetInstance().ShowTokenRewardEffect();
						return;
					}
				}
				caller.Finish(processes);
			},null);

			// トークンアイコンの変更
			processes.Register(caller =>
			                   {
				ViewManager.GetInstance().ChangeTokenReward(()=>
				                                            {
					caller.Finish(processes);
				});
			},null);

			// ステータス更新
			processes.Register(caller =>
			                   {
				// The last step applies the latest server response to the player, after all the
				// presentation steps.
				MetaDataManager.GetInstance().lastResponse.Apply(GetPlayer());
				caller.Finish(processes);
			},null);
		}	
	}
}
