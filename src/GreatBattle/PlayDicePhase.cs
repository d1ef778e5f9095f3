/*
 * Handles the dice-rolling turn. Init records whether the game is over, whether no rolls remain
 * and whether the ability limit is reached. It shows the dice button, subscribes OnDiced to the
 * player's dice event, and enables party editing and retire only when no moves are pending. Tick
 * checks game over, no dice, pending moves and the ability limit, in that order. Failing all of
 * these, it counts idle time and notifies the player once. A roll runs a focus step and the
 * rolling effect through a serial pool, then EndDice unsubscribes, hides the square info, shows
 * the pip view and ends with CLICK_DICE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
	/// <summary>
	/// フェイズステートマシン：サイコロフェイズ
	/// サイコロ振ったら親に返す
	/// </summary>
	public class PlayDicePhase : Phase
	{
		/// <summary>
		/// Branch names for End; within this class only CLICK_DICE and GIVE_UP are passed.
		/// </summary>
		public const string CLICK_DICE = "click_dace";
		public const string CLICK_BACK = "click_back";
		public const string CLICK_PARTY_EDIT = "click_party_edit";
		public const string GIVE_UP = "give_up";
		
		private bool isGameOver;
		private bool isNoDice;
		private bool isAbilityOver;
		private int _initialDicePip;
		private float _elaspedTime;
		private bool _notifiedWithoutAction = false;

		/// <summary>
		/// Once-only guards, so dialogs opened from Tick are not reopened every frame.
		/// </summary>
		private bool _isGameOvered = false;
		private bool _isNoDiced = false;
		private bool _isAbilityOverd = false;

		public PlayDicePhase()
		{
		}
		
		public bool IsNoDice
		{
			get
			{
				return isNoDice;
			}
		}
		
		public override void Init()
		{
			base.Init();

			Player player = GetPlayer();
			
			isGameOver = player.IsGameOver();
			isNoDice = !player.HasRemainingDiceRollNum();
			isAbilityOver = MetaDataManager.GetInstance().IsAbilityOver();

			// Init resets only the ability guard.
			_isAbilityOverd = false;

			// ビュー
			SetUpViews();
		
			// ハンドラ
			SetUpHandlers();

			// 状態の初期化
			_initialDicePip = GetPlayer().remainedMoveCount;
			// For example, a remainedMoveCount of 0 enables both buttons; a count of 3 disables
			// them, and Tick then goes straight to EndDice.
			player.partyEditEnabled = player.retireEnabled = (_initialDicePip == 0);

			GetBoard().UpdateSquareInfos(player.square);

			// ランダムイベントのビューを閉じる
			ViewManager.GetInstance().CloseRandomEventViews();

			_elaspedTime = 0.0f;
			// Clearing the timer and the notified flag lets the idle notice fire once per entry
			// into the phase.
			_notifiedWithoutAction = false;
		}
		
		
		public override void Tick()
		{
			base.Tick();
			
			// The order decides priority: game over comes before no dice, and pending moves come
			// before the ability limit.
			if (isGameOver)
			{
				GameOver();
				return;
			}
			
			if (isNoDice)
			{
				NoDice();
				return;
			}

			// サイコロを振り終わったら自動的に次に移行する
			if (_initialDicePip > 0)
			{
				EndDice();
				return;
			}
			
			if (isAbilityOver)
			{
				AbilityOver();
				return;
			}
			
			Player player = GetPlayer();
			
			// 時間計測
			_elaspedTime += Time.deltaTime;
			
			// アクション無しで指定時間が経過していたら
			if (_elaspedTime > MetaDataManager.GetInstance().setting.durationWithoutActionDicePhase &&
			    !_notifiedWithoutAction)
			{
				player.NotifyTimeElaspedWithoutAction();
				_notifiedWithoutAction = true;
			}
		}
		
		
		public void OnDiced()
		{
			Player player = GetPlayer();
			
			// パーティ編集ボタンをオフにする
			player.partyEditEnabled = player.retireEnabled = false;
			
			SerialProcessPool processes = new SerialProcessPool();
			
			// 振った所にフォーカス
			processes.Register(caller =>
			{
				player.Focus(() =>
				{
					caller.Finish(processes);
				});
			},null);
			
			// エフェクト演出
			processes.Register(caller =>
			{
				ViewManager.GetInstance().ShowBlackLayer();
				string bgImageName = string.Empty;
				var random = new System.Random();
				// Next(4) returns 0 to 3, which picks one of the four background names.
				switch (random.Next(4))
				{
					case 0:
						bgImageName = "r_rolling01";
						break;
					case 1:
						bgImageName = "r_rolling02";
						break;
					case 2:
						bgImageName = "r_rolling03";
						break;
					case 3:
						bgImageName = "r_rolling04";
						break;
				}
				// The effect is given the move count, and the black layer is hidden in its
				// completion callback before the pool advances.
				var effect = DiceRollEffectView.PlayEffect(player.remainedMoveCount, () => 
				{
					ViewManager.GetInstance().HideBlackLayer();
					caller.Finish(processes);
				}, bgImageName);
				effect.transform.localPosition = new Vector3(0, -5f, 0);
				effect.transform.localScale = new Vector3(0.5f,0.5f,0.5f);
			},null);

			// 振った出目の消化を始める
			processes.Register(caller =>
			{
				// This last step does not call Finish; EndDice ends the phase instead.
				EndDice();
			},null);
			
			processes.Flush();
		}
		
		
		private void GameOver()
		{
			if (_isGameOvered) return;

			_isGameOvered = true;
			Player player = GetPlayer();

			InfoWindow.Hide();
			Action callback = () => {
				TearDownViews();
				TearDownHandlers();
				
				End(GIVE_UP);
			};

			// 全滅
			if (player.IsWipedOut()) {
				ShowWipedOutDialog(callback);
			}
		}

		private void NoDice()
		{
			if (_isNoDiced) return;
			_isNoDiced = true;

			Player player = GetPlayer();

			InfoWindow.Hide();
			// Checked again, so the dialog appears only if there are still no rolls left.
			if (!player.HasRemainingDiceRollNum())
			{
				ShowNoRemainingDiceNumDialog();
			}
		}
		
		private void AbilityOver()
		{
			if (_isAbilityOverd) return;
			_isAbilityOverd = true;
			var player = GetPlayer();
			var abilities = MetaDataManager.GetInstance().lastResponse.ability_id_list;
			GreatBattleItemSelectDialog dialog = WidgetUtil.Create<GreatBattleItemSelectDialog>("2D_WC/Prefab/GreatBattle/GreatBattle_Item_Menu");
			dialog.Show((indexes) => 
			{
				// Only the first selected index is used.
				var name = MetaDataManager.GetInstance().GetAbilityName(indexes[0], player);
				GreatBattleItemDialog showDialog = WidgetUtil.Create<GreatBattleItemDialog>("2D_WC/Prefab/GreatBattle/GreatBattle_Item_Dialog");
				showDialog.Show((isOK) =>
				                {
					if (!isOK)
					{
						// Cancelling clears the guard, so the next Tick opens the menu again.
						_isAbilityOverd = false;
					}
					else
					{
						DataManager.accessor.postGreatBattleEntryAbility(
							player.square.id, indexes[0],
							(Dictionary<string, object> result, DP_RESULT res) =>
							{
								// The flag is cleared whatever res is, which lets Tick move past
								// the ability check; the guard stays set.
								isAbilityOver = false;
							}
						);
					}
				}, GreatBattleItemDialog.Type.DeleteConfirm, name);
			}, GreatBattleItemSelectDialog.Type.DeleteConfirm, abilities, player);
		}
		
		private void EndDice()
		{
			Player player = GetPlayer();
			
			// The player finishes the dice state before the pip view is added and the handlers are
			// removed.
			player.DiceEnd();
			
			// ダイスピップ表示
			AddModalView(ResourceManager.Prefab.DicePip);
			
			// 移動先候補の非表示
			GetBoard().HideAllSquareInfos();
			
			// ハンドラ解除
			TearDownHandlers();
			
			End(CLICK_DICE);
		}
		
		private void SetUpViews()
		{
			ViewManager.GetInstance().ShowDiceButton();
		}
		
		
		private void TearDownViews()
		{
			ViewManager.GetInstance().HideDiceButton();
		}
		
		private void SetUpHandlers()
		{
			Player player = GetPlayer();
			// Added once per Init and removed in EndDice and in the game-over callback, so a roll
			// after the phase ends does not reach OnDiced.
			player.OnDiced += OnDiced;
		}
		
		private void TearDownHandlers()
		{
			Player player = GetPlayer();
			player.OnDiced -= OnDiced;
		}
		
		
		protected void AddModalView(string modalViewName)
		{
			// ビューアイレム
			var item = (GameObject)GameObject.Instantiate(
				ResourceManager.GetInstance().GetPrefabFromResouces(modalViewName));

			// The prefab must carry a GreatBattleShowDicePip component, which gets the current
			// player.
			GreatBattleShowDicePip script = item.GetComponent<GreatBattleShowDicePip>();
			script.SetPlayer(GetPlayer());

			ViewManager.GetInstance().AddModalViewTop(item);
		}
	}
}
