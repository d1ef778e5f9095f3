/*
 * Runs one battle encounter on the board. Tick first ends with BATTLE_NONE when the player's
 * square is among the response's step squares and no battle is in progress. Otherwise, while still
 * on the map, it prepares once: it turns off map hints, party editing and retire, plays the
 * contact effect (or skips it if already shown) and then calls Battle. Battle queues enemy
 * loading, the party hand-off, the encounter view and a wipe-out check. Pressing start checks the
 * party, may offer ability items, and posts the entry; the response switches to the drama or the
 * battle sequence. While TransitionManager reports a battle, Tick reacts to its win and lose
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GreatBattle
{
	/// <summary>
	/// フェイズステートマシン：バトルフェイズ
	/// バトル終わったら親に返す
	/// </summary>
	public class PlayBattlePhase : Phase
	{
		/// <summary>
		/// Branch names passed to End; the owner maps them to successor phases with RegisterBranch.
		/// </summary>
		public const string BATTLE_WIN = "battle_win";
		public const string BATTLE_LOSE = "battle_lose";
		public const string BATTLE_NONE = "battle_none";
		public const string GIVE_UP = "give_up";
		
		/// <summary>
		/// Seconds counted in Tick before the guide is shown.
		/// </summary>
		private const float TutorialWaitTime = 3f;
		
		/// <summary>
		/// Guards the one-time preparation in Tick; Init clears it so that entering the phase again
		/// replays the preparation.
		/// </summary>
		private bool isPrepared = false;
		/// <summary>
		/// Set by the encounter-view step of Battle when the guide must be shown; while it is set,
		/// Tick adds frame time to timer.
		/// </summary>
		private bool isTutorialWait = false;
		private float timer;
		
		public PlayBattlePhase()
		{
		}
		
		public override void Init()
		{
			base.Init();
			
			Player player = GetPlayer();
			
			isPrepared = false;
			
			ViewManager.GetInstance().SetBattlePosition();
		}
		
		public override void Tick()
		{
			base.Tick();

			TransitionManager transitionManager = TransitionManager.GetInstance();

			// ステップにあるなら終わる(ノーバトル)
			var result = MetaDataManager.GetInstance().lastResponse.squares_step.Any(x => x.id == GetPlayer().square.id);
			// This runs every frame, before the guide wait and the preparation, so a square found
			// in squares_step ends the phase without any encounter.
			if (result && !transitionManager.isBattle)
			{
				End(BATTLE_NONE);
				return;
			}

			// チュートリアル表示待ち
			if (isTutorialWait)
			{
				timer += UnityEngine.Time.deltaTime;
				// After TutorialWaitTime seconds the guide is shown, and the start callback is
				// registered only once the guide closes; the flag is cleared at once so this fires
				// a single time.
				if (timer >= TutorialWaitTime)
				{
					ShowTutorial(() =>
					             {
						RegisterBattleStartCallback();
					});
					isTutorialWait = false;
				}
			}

			// isBattle is false while still on the map, before the entry has moved the game to the
			// battle sequence.
			if (!transitionManager.isBattle)
			{
				if (!isPrepared)
				{
					// 情報表示はオフ
					ViewManager.GetInstance().SetMapHintsEnable(false);
					// パーティ編集ボタンはオフ
					Player player = GetPlayer();
					player.partyEditEnabled = false;
					player.retireEnabled = false;

					// 演出第一段階
					// 接触演出
					if(GlobalAnimationManager.GetInstance().IsAlreadyShowed(GlobalAnimationManager.BEGIN_BATTLE))
					{
						// 演出を再生しない
						ViewManager.GetInstance().PlayPlayerMotion(CharacterMotionManager.MotionName.ENCOUNT_IMMEDIATELY);
						ViewManager.GetInstance().PlayOpponentMotion(CharacterMotionManager.MotionName.ENCOUNT_IMMEDIATELY);
						// Battle is called directly when the contact effect was seen before;
						// otherwise it is called once the effect finishes, after the effect is
						// marked as shown.
						Battle();
					}
					else
					{
						EffectView.PlayEffect(ResourceManager.Prefab.BeginBattle, () =>
						                      {
							GlobalAnimationManager.GetInstance().Showed(GlobalAnimationManager.BEGIN_BATTLE);
							Battle();
						});
					}
					// Set right after the effect starts, not when it ends, so later ticks do not
					// start a second Battle.
					isPrepared = true;
				}
			}
			else
			{
				// バトルに行っている間だけ、ここに入ってくる
				if (transitionManager.isWin)
				{
					// The battle result is applied to the party before Win ends the phase.
					Result();
					Win();
				}
				else if (transitionManager.isLose)
				{
					// A loss only ends the battle transition; the phase is not ended here.
					Lose();
				}
			}
		}
		
		public override void OnHitNothing()
		{
			// Tapping empty space brings the encounter view back only after the preparation has
			// started.
			if (isPrepared)
			{
				ViewManager.GetInstance().ShowBattleEncountView();
			}
		}
		
		private void Win()
		{
			// End runs before EndBattle, so the successor is chosen while the battle state is
			// still set.
			End(BATTLE_WIN);
			TransitionManager.GetInstance().EndBattle();
		}
		
		private void Lose()
		{
			TransitionManager.GetInstance().EndBattle();
		}
		
		private void GameOver()
		{
			// Reached only from the wipe-out dialog queued in Battle.
			End(GIVE_UP);
			TransitionManager.GetInstance().EndBattle();
		}

		private void ShowConfirmDialog()
		{
			var view = ViewManager.GetInstance();
			
			// 敵情報表示
			view.ShowBattleEncountView();
		}

		private void RegisterBattleStartCallback()
		{
			var player = GetPlayer();
			// Turns editing and retire back on after the preparation turned them off, for as long
			// as the start button is waiting.
			player.partyEditEnabled = true;
			player.retireEnabled = true;

			var view = ViewManager.GetInstance();
			view.SetMapHintsEnable(true, 1.8f);
			view.RegisterBattleStartCallback(() =>
			                           {
				// 構築チェック
				var message = "";
				
				// The checks run in order and only the first failure's message is shown; closing
				// the dialog returns without sending any entry.
				if (!player.IsRewriterSetRevenant())
					message = Message.Get(Message.GameInfo.GBPartyRevenantEmpty);
				else if(!player.IsRevenantSetRewriter())
					message = Message.Get(Message.GameInfo.GBPartyRewriterEmpty);
				else if(!player.ExistLivingRevenant())
					message = Message.Get(Message.GameInfo.GBPartyDeadRevenant);
				
				// エラーなら表示する
				if (message.Length > 0)
				{
					InfoWindow.Show(
						(bool sel) =>
						{
						},
						PanelCommonDialog.TitleType.None,
						null,
						message,
						"OK",
						null,
						true,true,
						PanelCommonDialog.WindowType.Type04);
					return;
				}
				// A rematch is detected from the last response's battle_status being Entry.
				if (IsRematch())
				{
					SelectRematch();
				}
				else
				{
					SelectBattle();
				}
			});

		}

		private void SelectRematch()
		{
			var abilities = MetaDataManager.GetInstance().lastResponse.ability_status_list;
			// When an ability is already in the Using state, the player must confirm before
			// re-entry; cancelling sends nothing.
			if (abilities != null && abilities.Any(a => a == MetaDataManager.AbilityStatus.Using))
			{
				var abilityName = MetaDataManager.GetInstance().GetAbilityNames(MetaDataManager.AbilityStatus.Using);
				GreatBattleItemDialog dialog = WidgetUtil.Create<GreatBattleItemDialog>("2D_WC/Prefab/GreatBattle/GreatBattle_Item_Dialog");
				dialog.Show((isOK) =>
				            {
					if (isOK)
					{
						SendEntryBattle();
					}
				}, GreatBattleItemDialog.Type.RematchConfirm, abilityName);
			}
			else
			{
				SendEntryBattle();
			}
		}

		/// <summary>
		/// Pairs a slot position in the response's ability lists with the ability id at that slot.
		/// </summary>
		private class SelectAbility
		{
			public int idx;
			public int abilityId;
		}

		private void SelectBattle()
		{
			var abilities = MetaDataManager.GetInstance().lastResponse.ability_status_list;
			// Only Available abilities are offered; when there are none, the entry is sent with no
			// usage list.
			if (abilities != null && abilities.Any(a => a == MetaDataManager.AbilityStatus.Available))
			{
				var abilityIds = MetaDataManager.GetInstance().lastResponse.ability_id_list;
				var selectableAbilities = new List<SelectAbility>();
				var selectableAbilityIds = new List<int>();

				// ability_status_list and ability_id_list are read in parallel by index, and idx
				// keeps the slot in the original lists.
				for (var i=0; i < abilities.Length ;++i)
				{
					if (abilities[i] == MetaDataManager.AbilityStatus.Available)
					{
						var ability = new SelectAbility();
						ability.idx = i;
						ability.abilityId = abilityIds[i];
						selectableAbilities.Add(ability);
						selectableAbilityIds.Add(ability.abilityId);
					}
				}
				GreatBattleItemSelectDialog dialog = WidgetUtil.Create<GreatBattleItemSelectDialog>("2D_WC/Prefab/GreatBattle/GreatBattle_Item_Menu");
				// The returned indexes point into selectableAbilities, not into the slots. For
				// example, statuses [other, Available, Available] make the dialog's index 0 map to
				// slot 1 and index 1 map to slot 2.
				dialog.Show((indexes) =>
				            {
					if (indexes.Length == 0)
					{
						SendEntryBattle();
					}
					else
					{
						string message = String.Empty;
						foreach (var idx in indexes)
						{
							var ability = DataManager.ability.GetAbility(selectableAbilities[idx].abilityId);
							if (ability != null)
							{
								if (!message.IsNullOrEmpty())
								{
									message += "\n";
								}
								message += ability.name;
							}
						}
						// 次のステータスで使わないステータスの通知をサーバーにしなければいけないのでIDのリストを用意する。
						int[] useList = new int[3] { 0, 0, 0 };
						// Each chosen slot is set to 1 in a three-slot array, so slot indexes must
						// lie from 0 to 2. In the example above, choosing dialog index 1 gives {0,
						// 0, 1}.
						foreach (var idx in indexes)
						{
							useList[selectableAbilities[idx].idx] = 1;
						}
						SendEntryBattle(useList);
					}
				}, GreatBattleItemSelectDialog.Type.SelectConfirm, selectableAbilityIds.ToArray(), GetPlayer());
			}
			else
			{
				SendEntryBattle();
			}
		}

		private void Battle()
		{
			var player = GetPlayer();
			// Steps run in order, and each must call Finish before the next starts.
			SerialProcessPool processes = new SerialProcessPool();

			// 敵データ取得・セット
			processes.Register(caller =>
			                   {
				SequenceManager.ShowProgressIcon(true);
				DataLoader.GetInstance().GetEnemyData(player.square, (enemyData) =>
				                                      {
					SequenceManager.ShowProgressIcon(false);

					// A zero enemy master id on the square falls back to a fixed id.
					Enemy enemy = new Enemy(player.square.enemyMasterId != 0 ? player.square.enemyMasterId : 80001);
					enemy.SetData(enemyData);
					
					// リマッチなら敵の体力にペナルティ計算をかける
					if (IsRematch())
						enemy.Rematch();

					// The enemy is handed to the battle bridge only after any rematch adjustment.
					BattleManagerBridge.GetInstance().SetEneset(enemy);
					
					// 敵情報を更新
					ViewManager.GetInstance().UpdateBattleEncountInfo(enemy);
					
					// Coin、Tokenをステータスに反映
					MetaDataManager.GetInstance().lastResponse.Apply(player);
					
					caller.Finish(processes);
				});
			},null);
			
			// パーティ情報をセット
			processes.Register(caller =>
			                   {

				var bm = BattleManagerBridge.GetInstance();
				
				var initialStatuses = new System.Collections.Generic.List<PlayerPartyCharacter>();
				
				// Initial statuses are always taken for slots 0 to 3, whether or not a slot holds
				// a character.
				initialStatuses.Add(player.GetParty().GetCharacter(0));
				initialStatuses.Add(player.GetParty().GetCharacter(1));
				initialStatuses.Add(player.GetParty().GetCharacter(2));
				initialStatuses.Add(player.GetParty().GetCharacter(3));
				bm.SetInitialStatuses(initialStatuses);
				
				
				// パーティのデータをバトルシステムに受け渡す
				var party = new System.Collections.Generic.List<PlayerParty.Pair>();
				// The party list keeps four entries, with null for empty slots, so list positions
				// match party slots.
				for (var i = 0; i < 4; ++i)
				{
					if (!player.GetParty().Exists(i))
					{
						party.Add(null);
						continue;
					}
					
					var pair = new PlayerParty.Pair();
					pair.revenant = player.GetParty().GetCharacter(i);
					pair.rewriter = player.GetParty().GetRewriter(i);
					party.Add(pair);
				}
				
				// PartyModelで管理しているデータをバトルシステムに渡す
				BattleManagerBridge.GetInstance().SetPartyCharacters(party);
				
				player.SavePartyInfo();
				
				caller.Finish(processes);
			},null);
			
			// 敵の情報を表示
			processes.Register(caller =>
			                   {
				ShowConfirmDialog();
				// When the guide is pending, editing stays off and the start callback is left to
				// Tick's timed wait; otherwise the start callback is registered now.
				if (IsNeedFirstTips())
				{
					isTutorialWait = true;
					player.partyEditEnabled = false;
					player.retireEnabled = false;
				}
				else
				{
					RegisterBattleStartCallback();
				}
				// Finish is called in both cases, so the wipe-out check runs even while the guide
				// wait is pending.
				caller.Finish(processes);
			},null);
			
			// 全滅チェック
			processes.Register(caller =>
			                   {
				// 全滅
				if (player.IsWipedOut())
				{
					// On wipe-out the pool is not advanced; the dialog's callback ends the phase
					// with GIVE_UP.
					ShowWipedOutDialog(() =>
					                   {
						GameOver();
					});
					return;
				}
				
				caller.Finish(processes);
			},null);
			
			// Flush starts running the queued steps.
			processes.Flush();
		}
		
		private void Result()
		{
			GetPlayer().GetParty().ApplyBattleResult();
		}

		private bool IsRematch()
		{
			// リマッチならtrue
			return (MetaDataManager.GetInstance().lastResponse.battle_status == MetaDataManager.BattleStatus.Entry);
		}

		private bool IsNeedFirstTips()
		{
			// リザルト1チュートリアルの終了フラグが立ってる、かつ、
			// リザルト2チュートリアルの終了フラグが立ってない。
			return (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE3) &&
			        !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE4));
		}

		private void ShowTutorial(System.Action callback)
		{
			// The condition is checked again at display time, so the callback runs directly when
			// the guide is no longer needed.
			if (IsNeedFirstTips())
			{
				FirstDesc.ShowFirstDesc(() =>
				                        {
					if (this == null) return;
					if (callback != null)
					{
						callback();
					}
				},
				eFirstDescID.GREAT_BATTLE_GUIDE4);
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
			}
		}

		private void SendEntryBattle(int[] abilityUse = null)
		{
			var player = GetPlayer();
			// A null abilityUse means the entry is posted without ability usage.
			DataManager.accessor.postGreatBattleEntryBattle(
				player.square.id, abilityUse,
				(Dictionary<string, object> result, DP_RESULT res) =>
				{
					// Only this error code shows a dialog and stops; every other result goes on to
					// the scene change.
					if (res == DP_RESULT.ERR_GBBATTLE_ENTRY_ERROR)
					{
						// エントリーに失敗した場合はダイアログを表示
						InfoWindow.Show((bool sel) => {
						},
							PanelCommonDialog.TitleType.None,
							null,
							Message.GetErrorMsg(Message.Error.GBBattleEntryFailed, res),
							"OK",
							null,
							true, true,
							PanelCommonDialog.WindowType.Type04);
						return;
					}
					
					var abilities = MetaDataManager.GetInstance().lastResponse.ability_status_list;
					if (abilityUse != null && abilities != null)
					{
						// Marks the response's statuses as Using for the slots flagged in
						// abilityUse, limited by both lengths, so a later rematch sees those
						// abilities as in use.
						for (var i=0; i < abilities.Length; ++i)
						{
							if (i < abilityUse.Length && abilityUse[i] > 0)
							{
								abilities[i] = MetaDataManager.AbilityStatus.Using;
							}
						}
					}
					
					// 最初の1回のバトルならドラマがはさまるのでチェックする
					if (DramaDataBridge.GetInstance().hasOpeningDrama && !IsRematch())
					{
						// ドラマへ
						TransitionManager.GetInstance().GoToDrama();

						// ドラマデータをセットする
						DramaDataBridge.GetInstance().SetDramaInfo();

						// ドラマシーケンスに移行
						SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);

						// Records that a battle follows the opening drama.
						DramaDataBridge.GetInstance().hasBattle = true;

						// メモリー破棄
						ResourceCache.Instance.ForceDestroy();
					}
					else
					{
						// 戦闘へ
						TransitionManager.GetInstance().GoToBattle();
						
						// 戦闘シーケンスに移行
						SequenceManager.ChangeSequence("Battle", TransitionType.FadeWait);

						// 演出用のキャラクターを削除
						GlobalAnimationManager.GetInstance().Clear(GlobalAnimationManager.BEGIN_BATTLE);
						GlobalAnimationManager.GetInstance().Clear(GlobalAnimationManager.BEGIN_BATTLE_INFO_VIEW);
						
						// Editing and retire stay off while the battle sequence loads.
						player.partyEditEnabled = false;
						player.retireEnabled = false;

						// メモリー破棄
						ResourceCache.Instance.ForceDestroy();
					}
				}
			);
		}
	}
}
