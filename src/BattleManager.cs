/*
 * Runs one battle scene as a state machine ticked from Update. Awake registers a handler per
 * state, and the scene moves from Init through loading, a minimum tips display, party and enemy
 * setup and the battle loop to win or lose handling and a scene change. Each handler polls manager
 * singletons and calls SetNextState when its condition is met; callbacks registered beside some
 * states do one-off work such as voice playback, memory cleanup and dialogs. Results are posted
 * through DataManager.accessor, whose reply callbacks pick the following state, and a GreatBattle
 * path chosen by TransitionManager.isBattle replaces the usual result panels and scene targets.
 * Pause and speed share Time.timeScale through _gameSpeed and PauseManager.IsPause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Scene-wide singleton; other objects reach it through
/// SingletonMonoBehaviour&lt;BattleManager&gt;.Instance to report deaths, treasure, escapes,
/// give-ups and speed changes.
/// </summary>
public class BattleManager : SingletonMonoBehaviour<BattleManager>
{
	public enum State
	{
		DebugSelect,
		DebugSelectWait,

		Init,
		LoadingPre,
		Loading,
		BattleReady,
		BattleWait,
		Battle,
		WinWait,
		LoseWait,
		ResultWin,
		ResultLose,
		ReportWait,
		EditConfirm,
		NextScene,
	}

	/// <summary>
	/// Battle means the fight is still going; Defeat means every enemy was beaten, which is the
	/// win. AllDead and LineOver are the two losing outcomes and are mapped to BattleResult values
	/// when results are posted.
	/// </summary>
	public enum ResultType
	{
		Battle,
		Defeat,
		AllDead,
		LineOver,
	}
	
	public Transform Group_Chara;
	public Transform Group_Enemy;
	public Transform Group_Bullet;
	public Transform Group_Other;
	public Transform Group_Effect;

	/// <summary>
	/// When non-empty, UpdateBGM plays this track ahead of the boss and main loops; clearing it
	/// lets the table track return on the next update.
	/// </summary>
	public string AbilityBGMName
	{
		get
		{
			return _abilityBgmName;
		}
		set
		{
			_abilityBgmName = value;
		}
	}

	private StateMachine<State>		_stateMachine = null;
	private ResultType				_resultType;
	/// <summary>
	/// Fast-forward speed from the battle options, applied by SetBattleFastSpeed.
	/// </summary>
	private float					_gameFastSpeed;
	/// <summary>
	/// Time scale to use whenever the game is not paused; PauseGame(false) restores it.
	/// </summary>
	private float					_gameSpeed;
	/// <summary>
	/// Scaled seconds spent in Battle, excluding pause and wave intervals; sent to the server in
	/// milliseconds.
	/// </summary>
	private float					_battleTime;
	
	private int						_playerDeadNum;
	/// <summary>
	/// Seconds spent in the Loading state, subtracted from the 3-second minimum of BattleReady.
	/// </summary>
	private float					_tipsWaitTime;
	private PanelResultWin			_resultWin;
	private PanelResultLose			_resultLose;
	
	/// <summary>
	/// BGM entry for this battle, chosen in UpdateInit from DataManager.battle.bgm.
	/// </summary>
	private BattleBGM				_bgmTable;
	/// <summary>
	/// Last track name requested, so UpdateBGM only calls Play when the wanted track changes.
	/// </summary>
	private string					_playingBgmName;
	private string					_abilityBgmName;
	
	/// <summary>
	/// Number of continues used in this battle; copied into DataManager.battle.tryCount when a
	/// result is sent.
	/// </summary>
	private int						_nNumTry;
	/// <summary>
	/// Read by NextScene on a GreatBattle loss to choose party editing over returning to the
	/// GreatBattle sequence.
	/// </summary>
	private bool					_bGotoParty;	// GreatBattle用 パーティ編成に遷移するか
		
	private EnemyManager			_enemyManager;
	private PlayerManager			_playerManager;
	private InterfaceManager		_interfaceManager;
	private GroundManager			_groundManager;
	
	public void IncContinueCount()
	{
		_nNumTry++;
	}
	
	public int GetContinueCount()
	{
		return _nNumTry;
	}
	
	//===============================================
	// 実装
	//===============================================
	private void Awake()
	{
		// The machine starts in Init, so the first Update runs UpdateInit.
		_stateMachine = new StateMachine<State>( State.Init, this.ToString() );
		SetupState();

		// Reseeds Unity's random generator from the tick count so each battle gets a different
		// sequence, such as the opening voice variant.
		UnityEngine.Random.seed = Environment.TickCount;
		Application.targetFrameRate = 30;

		_gameSpeed = 1.0f;
		_battleTime = 0.0f;

		// Options must be loaded before the fast speed is read. Because _gameSpeed was just set to
		// 1.0, SetFastSpeedValue only stores the value: a saved speed of 2 gives _gameFastSpeed 2
		// while _gameSpeed stays 1.
		Singleton<BattleOptionManager>.Instance.Load();
		float speed = Singleton<BattleOptionManager>.Instance.BattleSpeed;
		SetFastSpeedValue(speed);

		// Clears result fields left over from a previous battle before this one reports its own.
		DataManager.battle.tryCount = 0;
		DataManager.battle.waveMax = 0;
		
		CheckBackground();
	}
	
	private void Start()
	{
		SequenceManager.FinishTransition();

		// Cached here and used by every state handler, which all run from Update and so after
		// Start.
		_enemyManager = SingletonMonoBehaviour<EnemyManager>.Instance;
		_playerManager = SingletonMonoBehaviour<PlayerManager>.Instance;
		_interfaceManager = SingletonMonoBehaviour<InterfaceManager>.Instance;
		_groundManager = SingletonMonoBehaviour<GroundManager>.Instance;

		// 先行ロード
		ResourceManager resMgr = SingletonMonoBehaviour<ResourceManager>.Instance;
		resMgr.Load( "2D_WC/Prefab/Battle/PauseInfo" );
		resMgr.Load( "2D_WC/Prefab/Battle/StatusGauge_Rew" );
		resMgr.Load( "2D_WC/Prefab/Battle/StatusGauge_Rev" );
		resMgr.Load( "2D_WC/Prefab/Battle/StatusGauge_Enemy" );
		resMgr.Load( "2D_WC/Prefab/Battle/StatusGauge_Boss" );
		resMgr.Load( "2D_WC/Prefab/Battle/TreasureIcon" );
		resMgr.Load( "2D_WC/Prefab/Battle/Panel_WaveInfo" );
		resMgr.Load( "2D_WC/Prefab/Battle/Panel_Roulette" );
		resMgr.Load( "2D_WC/Prefab/Battle/Panel_Roulette_Eff" );
		resMgr.Load( "2D_WC/Prefab/Battle/Panel_BossWarning" );
		resMgr.Load( "2D_WC/Prefab/Battle/Panel_SummonChara" );
		resMgr.Load( "2D_WC/Prefab/Battle/SummonIcon" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_battle_point_special" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_hit_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_hit_b" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_hit_c" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_hit_d" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_slash_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_thrust_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_slash_cross_horizon_b" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_slash_cross_vertical_b" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_slash_cross_finish_b" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_revenant_summons_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_boss_enter_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_shockwave_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_post_flash_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_guard_a" );
		resMgr.Load( "Effect_WC/Prefab/Battle/be_heal_a" );
	}
	
	private void OnDestroy()
	{
		// Leaves the global pause flag cleared so the next scene does not start paused.
		PauseManager.IsPause = false;
		PlayerPrefs.Save ();

		_enemyManager = null;
		_playerManager = null;
		_interfaceManager = null;
		_groundManager = null;

		AppInit.CleanupMemory();

		base.OnDestroy();
	}
	
	private void Update()
	{
		_stateMachine.Update();
	}

	private void SetupState()
	{
		// Each Add gives a state, an optional callback, the update handler and, for some states, a
		// further callback; LoadingPre shows the progress icon and Loading's extra callback hides
		// it again.
		_stateMachine.Add( State.Init,			null, UpdateInit );
		_stateMachine.Add( State.LoadingPre,	() =>
		{
			SequenceManager.ShowProgressIcon( true );
		},
			UpdateLoadingPre
		);
		_stateMachine.Add( State.Loading,		null, UpdateLoading,
		() =>
		{
			SequenceManager.ShowProgressIcon( false );
		}
		);
		_stateMachine.Add( State.BattleReady,	null, UpdateBattleReady,
			() =>
			{
				// メモリ解放。
				AppInit.CleanupMemory();
			}
		);
		_stateMachine.Add( State.BattleWait,	null, UpdateBattleWait,
			() =>
			{
				// Plays an opening voice line for the first active player. Character id 1 picks
				// variant 1 to 3 at random (Range(0, 3) adds 0, 1 or 2); every other id always
				// uses btl_str_1.
				List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
				CharaBehavior charaBehavior = players.Where(a => a.IsActive()).First();
				if (charaBehavior != null)
				{
					int cid = charaBehavior._liveWork._battleParam.cid;

					int antognistaStrtID = 1;
					
					if(cid == antognistaStrtID)
					{
						antognistaStrtID = antognistaStrtID + UnityEngine.Random.Range(0, 3);
					}
					
					Sound.Voice.PlayVoice(cid, $"btl_str_{antognistaStrtID.ToString()}");
				}
			}
		);
		_stateMachine.Add( State.Battle,		null, UpdateBattle,
			() =>
			{
				// バトル前減らなかったのでここで開放する
				SingletonMonoBehaviour<ResourceManager>.Instance.Clear();
				// Clears the drag selection, pushes ground shader globals and resets every
				// player's status, recording each player's base attack by party index in
				// RecordManager.
				_interfaceManager.GetDragMarker().UnselectCharacter( false );
				_groundManager.SetShaderGlobalParam();

				List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
				for( int i=0; i<players.Count; ++i )
				{
					players[i].ResetStatus();
					RecordManager.Instance.SetDummyA(i, players[i]._param.baseAtk);
				}
				
				// メモリ解放。
				AppInit.CleanupMemory();
			}
		);
		_stateMachine.Add( State.WinWait,		null, UpdateWinWait );
		_stateMachine.Add( State.ResultWin,		null, UpdateResultWin );
		_stateMachine.Add( State.LoseWait,		null, UpdateLoseWait );
		_stateMachine.Add( State.ResultLose,	null, UpdateResultLose );
		_stateMachine.Add( State.EditConfirm,
		() =>
		{
			// Asks whether to edit the party now. OK sets _bGotoParty and leaves through
			// NextScene(false) to the Party sequence; cancel jumps to LoseWait, which moves on at
			// once because _resultLose is null on the GreatBattle path.
			var param = new InfoWindow.InitParam()
			{
				type = PanelCommonDialog.TitleType.TextOnly,
				title = string.Empty,
				message = "すぐにパーティを編成しますか？",
				okButton = "パーティ編成へ",
				cancelButton = "マップへ",
				callback = ( bool ret ) =>
				{
					if( ret )
					{
						_bGotoParty = true;
						NextScene( false );
					}
					else
					{
						_stateMachine.SetNextStateImmediate( State.LoseWait );
					}
				},
			};
			
			InfoWindow.Show( param );
		},
		null, null );
	}

	private void UpdateInit()
	{
		// Runs once: clears the character factory, starts tips, selects the BGM and sets up battle
		// rules.
		CharacterFactory.Clear();
		
		// Tipsの表示開始
		_interfaceManager.ShowTips();

		_stateMachine.SetNextState( State.LoadingPre );

		// Defaults to the first BGM entry, then takes any entry whose id matches; with duplicate
		// ids the last match wins, and with no match entry 0 stays.
		_bgmTable = Constants._battleBGMList[0];
		foreach( var bgm in Constants._battleBGMList )
		{
			if( bgm._bgmID == DataManager.battle.bgm )
			{
				_bgmTable = bgm;
			}
		}
		
		SingletonMonoBehaviour<BattleSettingManager>.Instance.InitRule();
	}

	private void UpdateLoadingPre()
	{
		// AssetBundleManagerのロードが完了してからやらないといけない処理
		if( AssetBundleManager.Instance.IsLoadFinish() )
		{
			// ロードが開始されたら進む
			_interfaceManager.ShowTipsComic();
			_playerManager.CreateBattleParam();
			_enemyManager.CreateBattleParam();
			CharacterFactory.CheckUseAnime();

			_playerManager.RequestAssetBundle();
			_enemyManager.RequestAssetBundle();
			_groundManager.RequestAssetBundle();

			_stateMachine.SetNextState( State.Loading );
		}

		// While waiting, memory cleanup runs each time the state's Count reaches a multiple of 15.
		if( (_stateMachine.Count % 15) == 0 )
		{
			AppInit.CleanupMemory();
		}
	}
	private void UpdateLoading()
	{
		// そのシーン固有の必要なリソースのAssetBundleのロードが完了したこと
		if( AssetBundleManager.Instance.IsLoadFinish() )
		{
			// Remembers how long loading took so BattleReady only tops up the remaining tips time.
			_tipsWaitTime = _stateMachine.Time;

			_stateMachine.SetNextState( State.BattleReady );
		}

		if( (_stateMachine.Count % 15) == 0 )
		{
			AppInit.CleanupMemory();
		}
	}

	private void UpdateBattleReady()
	{
		// リソースロードが完了しても、さっさと進まないシーケンス
		// 3秒スルー。Tipsの開始とリソースロード
		if( _stateMachine.Time >= (3f - _tipsWaitTime) )
		{
			_stateMachine.SetNextState( State.BattleWait );

			// Tipsの表示終了
			_interfaceManager.HideTips();
			_groundManager.Initialize();
			
			// 最初のBGM再生だけ場の初期化が終わってからBGM
			// ほかは気にならないのでここ
			UpdateBGM();
		}
	}

	private void UpdateBattleWait()
	{
		// Tipsが消え終わるのを待ってること
		if( _interfaceManager.IsHideTips() )
		{
			// Normal battles start at wave 1; a GreatBattle resumes from the wave the bridge
			// reports.
			int wave = 1;
			
			if (GreatBattle.TransitionManager.GetInstance().isBattle)
			{
				var bridge = GreatBattle.BattleManagerBridge.GetInstance();
				wave = bridge.GetContinueWave();
			}

			SingletonMonoBehaviour<SummonManager>.Instance.Initialize();
			// The party must exist before RecordManager.Initialize, which is sized by the current
			// player count and the enemy wave count; enemy generation is started last.
			_playerManager.GenerateParty();
			SingletonMonoBehaviour<MusouManager>.Instance.Initialize();
			_interfaceManager.Initialize();
			// ここらへんの順番はかなり重要で難しい
			SingletonMonoBehaviour<RecordManager>.Instance.Initialize(
				SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers().Count,
				_enemyManager.GetMaxWave() );
			SingletonMonoBehaviour<BattleDramaManager>.Instance.Initialize();
			SingletonMonoBehaviour<BattleSettingManager>.Instance.SetSummonRule();
			_enemyManager.StartGenerate(wave);
			
			_stateMachine.SetNextState( State.Battle );
		}
	}

	private void UpdateBattle()
	{
		// While paused nothing advances: no timer, no BGM change and no end-of-battle checks.
		if( IsPause() )
		{
			return;
		}

		if( !_enemyManager.IsWaveInterval() )
		{
			// ウェーブ間インターバル中はタイマー進まない
			UpdateTime();
		}
		
		UpdateBGM();

		// Reset every frame, then checked in priority order: defeat of all enemies, then an enemy
		// over the line, then all players down.
		_resultType = ResultType.Battle;

		var players = CharacterManager.Instance.GetPlayers();
		var enemies = CharacterManager.Instance.GetEnemies();

		// Win needs both no living enemy and the final wave finished, so clearing an earlier wave
		// does not end the battle.
		if( !enemies.Any( e=>e.IsAlive() ) &&
			_enemyManager.IsFinalWaveFinish() )
		{
			_resultType = ResultType.Defeat;
		}
		else if( LineOver() )
		{
			_resultType = ResultType.LineOver;
		}
		else if( players.All( p=>!p.IsActive() || p.IsHelperSummon ) &&
				SingletonMonoBehaviour<InterfaceManager>.Instance.GetDeadCutIn().IsCutInEnd() )
		{
			_resultType = ResultType.AllDead;
		}

		// 戦闘終了チェック
		if( _resultType == ResultType.Defeat )
		{
			Win();
		}
		else if( _resultType != ResultType.Battle )
		{
			Lose();
		}
	}

	/// <summary>
	/// Called every frame once the win is decided; the state stays Battle until no enemy is active
	/// and the tutorial is not holding waves, and then switches to WinWait immediately.
	/// </summary>
	private void Win()
	{
		// 戦闘終了
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetDragMarker().SetTouchEnable( false );
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().EndScoreCutIn();

		// 最後に表示されているはずのボスの死亡を待ってから
		var enemies = CharacterManager.Instance.GetEnemies();
		bool alive = enemies.Any( e=>e.IsActive() );
		
		if( !alive &&
			!SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsWaveStop )
		{
			_stateMachine.SetNextStateImmediate( State.WinWait );
		}
	}
	private void Lose()
	{
		// Only normal battles create the lose panel here; on the GreatBattle path _resultLose
		// stays unset until UpdateResultLose clears it.
		if( !GreatBattle.TransitionManager.GetInstance().isBattle )
		{
			_resultLose = _interfaceManager.SetPanelResultLose( _resultType );
		}
		
		
		_interfaceManager.GetBattleGUI().SetCutInGUI( true, true, true );
		_interfaceManager.GetBattleGUI().EndScoreCutIn();

		// 負けの時は残ってるエフェクトを掃除する
		var charas = CharacterManager.Instance.GetCharas();
		// Clears lingering effects on every character so they do not play behind the lose screen.
		foreach( var chara in charas )
		{
			chara._effect.Clear( false );
		}
		
		// 負け記録
		RecordManager.Instance.GameOver( _resultType );

		_stateMachine.SetNextStateImmediate( State.ResultLose );
	}

	private void UpdateWinWait()
	{
		// 最後に表示されているはずのボスの死亡を待ってから
		var enemies = CharacterManager.Instance.GetEnemies();
		bool alive = enemies.Any( e=>e.IsAlive() );
		bool treasureEff = _interfaceManager.GetTreasureInfo().IsEndEffect();
		
		// Proceeds once enemies are dead and the treasure effect has ended, or after 15 seconds in
		// this state regardless.
		if( (!alive && treasureEff) || _stateMachine.Time >= 15f )
		{
			DataManager.battle.tryCount = GetContinueCount();
			DataManager.battle.waveMax = _enemyManager.GetMaxWave();
			
			if (GreatBattle.TransitionManager.GetInstance().isBattle)
			{
				DataManager.battle.waveMax = _enemyManager.GetMaxWave();
				
				var players = CharacterManager.Instance.GetPlayers();
				
				GreatBattle.BattleManagerBridge.GetInstance().SetResultStatusesWin(players);

				DataManager.accessor.postGreatBattleResult(BattleResult.Win, (result, res) =>
				{
					// The reply can arrive after this object is destroyed; Unity's overloaded null
					// check makes the callback stop then.
					if (this == null)
					{
						return;
					}
					
					// GreatBattle results show a panel built from an empty earning object instead
					// of server earnings.
					_resultWin = _interfaceManager.SetPanelResultWin(new daBattleEarning());
				
					Sound.BGM.Play("BGM_WIN", 0.0f);

					SingletonMonoBehaviour<CameraManager>.Instance.SetResultCamera();

					ClearAll(false);

					_stateMachine.SetNextState(State.ResultWin);
				});
				
				_stateMachine.SetNextState(State.ReportWait);
				
				_resultWin = null;
			}
			else
			{
				// 勝利！集計し終わって、勝利画面へGo
				RequestWin( false );
			}
		}
	}
	private void UpdateResultWin()
	{
		if (GreatBattle.TransitionManager.GetInstance().isBattle)
		{
			// On the GreatBattle path the panel is only created by the reply callback, so it may
			// still be null here.
			if (_resultWin != null && _resultWin.IsDone())
			{
				NextScene( true );
			}
	
			return;
		}
	
		// Normal battles reach this state from the RequestWin reply callback, which has already
		// assigned the panel.
		if (_resultWin.IsDone() )
		{
			NextScene( true );
		}
	}

	private void UpdateResultLose()
	{
		if (GreatBattle.TransitionManager.GetInstance().isBattle)
		{
			// Runs once on the GreatBattle path: it reports the current wave, hands player and
			// enemy status to the bridge, posts the result and moves to ReportWait.
			DataManager.battle.waveMax = _enemyManager.GetCurrentWave();

			GreatBattle.BattleManagerBridge.GetInstance().SetResultStatusesLose();

			var enemyParams = _enemyManager.EnemyParams;
			
			// Drops the last entry of the enemy parameter list before passing the rest to
			// SetEnemyHp; with three entries, the first two are passed.
			if (enemyParams.Count > 0)
			{
				enemyParams.RemoveAt(enemyParams.Count - 1);
			}
			
			GreatBattle.BattleManagerBridge.GetInstance().SetEnemyHp(enemyParams);

			BattleResult type = BattleResult.AllDead;
			
			if (_resultType == ResultType.LineOver)
			{
				type = BattleResult.LineOver;
			}
			
			DataManager.accessor.postGreatBattleResult(type, (result, res) =>
			{
				if (this == null)
				{
					return;
				}

				// A wiped-out GreatBattle goes straight to LoseWait; otherwise the player is
				// offered party editing.
				if (GreatBattle.DataLoader.GetInstance().IsWipedOut())
				{
					_stateMachine.SetNextState(State.LoseWait);
				}
				else
				{
					_stateMachine.SetNextState(State.EditConfirm);
				}
			});
			
			_resultLose = null;
			
			_stateMachine.SetNextState(State.ReportWait);
	
			return;
		}
		
		if(_resultLose.IsContinue())
		{
			// In the tutorial, continuing is only honoured at step End_B on wave 2, where the
			// tutorial sequence also continues; any other tutorial continue leaves through
			// NextScene(false), which reloads the Battle sequence.
			if( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTutorial )
			{
				TutorialManager.Step step = TutorialManager.GetCurrentTutorialStep();
				if( step == TutorialManager.Step.End_B &&
					_enemyManager.GetCurrentWave() == 2 )
				{
					// コンティニュー実行
					Continue();
					
					var seq = GetComponent<SeqBattleTutorial>();
					seq.Continue();
				}
				else
				{
					NextScene( false );
				}
			}
			else
			{
				// コンティニュー実行
				Continue();
			}
		}
		else if(_resultLose.IsGiveUp())
		{
			// Passes the current result type so the give-up dialog can match the cause of the
			// loss.
			RequestGiveUp(_resultType);
		}
	}
	private void UpdateLoseWait()
	{
		// ギブアップ時もこっちを通る
		if( _resultLose == null ||
			_resultLose.IsDone() )
		{
			NextScene( false );
		}
	}

	// 経過時間更新
	private void UpdateTime()
	{
		// Uses scaled delta time, so fast-forward also speeds up the recorded battle time.
		float deltaTime = Time.deltaTime;

		_battleTime += deltaTime;
	}

	private void UpdateBGM()
	{
		string bgmName = null;
		
		// Track priority is ability BGM, then the boss loop while in boss mode, then the main
		// loop.
		if( !_abilityBgmName.IsNullOrEmpty() )
		{
			// 能力使用中
			bgmName = _abilityBgmName;
		}
		else if( _enemyManager.IsBossMode() )
		{
			// ボス戦
			bgmName = _bgmTable._bossLoop;
		}
		else
		{
			// 通常
			bgmName = _bgmTable._mainLoop;
		}
		
		// Play is only called on a change, so calling this every frame does not restart the track.
		// A null name plays nothing but is still stored, so the next non-null name plays.
		if( bgmName != null && _playingBgmName != bgmName )
		{
			Sound.BGM.Play( bgmName, 0 );
		}

		_playingBgmName = bgmName;
	}

	private bool LineOver()
	{
		// PVP battles never end by line crossing.
		if( SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP )
		{
			return false;
		}

		List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
		for( int i = enemies.Count - 1; i >= 0; --i )
		{
			CharaBehavior enemy = enemies[i];
			// Null and dead enemies are skipped, so only living enemies can trigger the loss.
			if( enemy == null ) continue;
			if( !enemy.IsAlive() ) continue;

			if( GroundManager.IsLineOver( enemy._transform.position ) )
			{
				CharaBehavior helper = SingletonMonoBehaviour<PlayerManager>.Instance.GetHelper();
				
				// Any crossing while a helper exists re-enables summoning in the tutorial manager,
				// even if the helper cannot be summoned now.
				if( helper != null )
				{
					SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsSummonDisable = false;	
				}
				
				
				// A summonable, inactive helper saves the line once: the cut-in plays at x 12.75,
				// the crossing enemy is moved to x 12.0 on its own z, and every enemy at x 10.5 or
				// more is knocked back 2.0 to the left with a damage reaction. The scan then
				// continues without reporting a loss.
				if( helper != null &&
					helper.CanHelperSummon &&
					!helper.IsActive() )
				{
					Vector3 cutinPos = new Vector3( 12.75f, 0.0f, enemy._transform.position.z - 0.1f );
					Vector3 spawnPos = new Vector3( 12.0f, 0.0f, enemy._transform.position.z );

					// ヘルパー召喚＋シールド展開
					SingletonMonoBehaviour<InterfaceManager>.Instance.StartHelperSummonCutIn( helper, cutinPos );
					helper.RequestEnemyTarget( enemy, false );
					enemy._move.MoveTo( spawnPos, true );

					foreach (var chara in enemies)
					{
						if (chara._transform.position.x >= 10.5f)
						{
							chara._move.Knockback( 2.0f, Vector3.left, true );
							chara.ReqReaction( bhReaction.eReactionType.Damage, CharaMotionType.DamageM, 1 );
						}
					}
				}
				else
				{
					// カメラ演出
					SingletonMonoBehaviour<CameraManager>.Instance.SetShake( 1.0f, 1.0f );
					
					// Without a helper the loss is shown by shaking the camera and zooming on the
					// crossing enemy's clamped position, and the method reports true at once.
					Vector3 pos = BattleUtil.ClampZoom(enemy._transform.position);

					// 強制ズーム入る
					SingletonMonoBehaviour<CameraManager>.Instance.SetZoom( pos, 2.0f, 0.1f, 30.0f );
					
					return true;	
				}
			}
		}
		
		return false;
	}
	
	public void BossFinish(CharaBehavior boss)
	{
		// Runs as a coroutine so the GUI cut-in can follow the boss effects after a short delay.
		StartCoroutine(BossFinishImpl(boss));
	}

	private IEnumerator BossFinishImpl(CharaBehavior boss)
	{
		// ボスバトルの終わりの演出
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().BossFinish();
		Sound.SE.PlaySE( "SE_BATTLE_BOSS_FINISH", null );

		if( boss != null )
		{
			// ボス死亡位置でずっとズームしておく
			Vector3 pos = BattleUtil.ClampZoom(boss._transform.position);

			SingletonMonoBehaviour<CameraManager>.Instance.SetZoom( pos, 2.0f, 0.1f, 30.0f );
			SingletonMonoBehaviour<CameraManager>.Instance.SetShake( 1.0f, 1.0f );
		}

		// WaitForSeconds uses scaled time, so the delay stretches or shrinks with the battle speed
		// and stops while timeScale is 0.
		yield return new WaitForSeconds(0.2f);

		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI( true, true, true );
		yield return null;
	}
	
	private void Continue()
	{
		// Destroys the lose panel and counts the continue before each manager restores its own
		// side for another attempt.
		DestroyObject(_resultLose.gameObject);
		_resultLose = null;
		
		IncContinueCount();
		
		SingletonMonoBehaviour<BulletManager>.Instance.DeleteBullets();
		SingletonMonoBehaviour<CharacterManager>.Instance.ClearResurrect();
		
		_playerManager.Continue();
		_enemyManager.Continue();
		_interfaceManager.Continue();
		_groundManager.Continue();

		// Unpauses before returning to Battle; if the tutorial disables pausing, this call changes
		// nothing.
		PauseGame( false );

		_stateMachine.SetNextState( State.Battle );
	}
	
	public void ClearAll( bool bClear )
	{
		// Resets pause and speed to normal and hides the battle GUI. Passing true also deletes
		// players, bullets and loaded resources and hides the ground.
		PauseGame( false );
		SetBattleSpeed( 1.0f );
		_interfaceManager.GetBattleGUI().EnableGUI( false );
		
		if( bClear == true )
		{
			SingletonMonoBehaviour<CharacterManager>.Instance.DeletePlayers();
			SingletonMonoBehaviour<BulletManager>.Instance.DeleteBullets();
			SingletonMonoBehaviour<GroundManager>.Instance.gameObject.SetActive( false );
			SingletonMonoBehaviour<ResourceManager>.Instance.Clear();
		}

		// メモリ解放。
		AppInit.CleanupMemory();
	}

	public void RequestGiveUp( ResultType resType, string overRideTitle = null )
	{
		// Moves to ReportWait before sending, so no battle or result handler runs while the server
		// reply is pending.
		_stateMachine.SetNextState( State.ReportWait );

		Sound.BGM.Stop( 0.0f );

		DataManager.battle.tryCount = GetContinueCount();
		DataManager.battle.waveMax = _enemyManager.GetCurrentWave();
		
		BattleResult type = BattleResult.Giveup;

		// The result type posted comes from _resultType: Giveup unless the battle had ended by all
		// dead or line over. The resType parameter only selects the dialog.
		if( _resultType == ResultType.AllDead )
		{
			type = BattleResult.AllDead;
		}
		else if( _resultType == ResultType.LineOver )
		{
			type = BattleResult.LineOver;
		}
		
		RecordManager.SendData sendData = new RecordManager.SendData();
		// Battle time is sent in whole milliseconds: 83.4567 s becomes 83456.
		sendData.battleTime		= Mathf.FloorToInt(GetBattleTime() * 1000 );

		DataManager.accessor.battleResult(
			( result, earning ) =>
			{
				if( this == null )
				{
					return;
				}
				
				if( result != DP_RESULT.OK )
				{
					SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().CreateErrorDialog( result );
				}
				else
				{
					// The choice of give-up dialog depends on whether the selected party's total
					// power is below the battle score.
					int partyIndex = MapLocalSave.GetBattlePartyIndex();
					PartyDeck.DeckStatus status = DataManager.user.player.deck.getDeckStatus( partyIndex );
					status.CalcTotalPower();
					
					if( status.totalPower < DataManager.battle.score )
					{
						SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().CreateGiveUpResultDialog( resType, overRideTitle );
					}
					else
					{
						SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().CreateGiveUpResultPictureDialog( resType );
					}
				}
			},
			type,
			sendData,
			SingletonMonoBehaviour<RecordManager>.Instance.CreateBattleLog() );
	}

	public void RequestGiveUpGreatBattle()
	{
		// Lose switches immediately to ResultLose; pausing afterwards freezes time while the
		// GreatBattle result is handled.
		Lose();
		
		Sound.BGM.Stop(0.0f);

		PauseGame(true);
	}
	
	public void RequestSkip()
	{
		// Skipping is only allowed in the tutorial.
		if( !SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTutorial )
		{
			// チュートリアル中のみ
			return;
		}

		// Outside demo battles, every enemy index that carries treasure in any wave is added to
		// the treasure owner list, skipping indexes already present.
		if( !SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle )
		{
			// 宝箱対象の町人にマーク付け
			if( DataManager.battle.treasureOwnerIndex != null )
			{
				WaveInfo[] waveInfos = EnemyManager.GetWaveList();
				foreach( WaveInfo waveInfo in waveInfos )
				{
					foreach( EnemyInfo enemyInfo in waveInfo.enemy )
					{
						if( enemyInfo.treasure != TreasureType.None )
						{
							if( !DataManager.battle.treasureOwnerIndex.Contains(enemyInfo.enemyIdx) )
							{
								DataManager.battle.treasureOwnerIndex.Add( enemyInfo.enemyIdx );
							}
						}
					}
				}
			}
			
			if(!SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDemoBattle)
			{
				// Guarantees at least 5 battle points: a total of 3 becomes 5, while 7 stays 7.
				if(SingletonMonoBehaviour<BattlePointManager>.Instance.TotalPoint < 5 )
				{
					// 5未満の場合は5にしてあげる。最低保証
					SingletonMonoBehaviour<BattlePointManager>.Instance.TotalPoint = 5;
				}
			}
		}
		
		// 敵は全滅させとく
		SingletonMonoBehaviour<CharacterManager>.Instance.DeleteEnemies();
		// ウェーブ 進行禁止
		SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsWaveStop = true;
		
		// とどめのキャラいないとあれなので
		if( _playerManager.LastHit == null )
		{
			List<CharaBehavior> players =  SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
			foreach( var player in players )
			{
				if( !player.IsHelperSummon &&
					player.CanAction() )
				{
					_playerManager.LastHit = player;
					break;
				}
			}
		}
		
		TutorialManager.Step step = TutorialManager.GetCurrentTutorialStep();
		if(step == TutorialManager.Step.QuestBtl_03)
		{
			PlayerPrefs.SetInt("BattleAutoButton",1);	
		}
		
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SkipTutorial();

		// A skipped win reports no continues and the full wave count.
		DataManager.battle.tryCount = 0;
		DataManager.battle.waveMax = _enemyManager.GetMaxWave();
		RequestWin( true );
	}

	private void RequestWin( bool skip )
	{
		// 報酬カード
		SeqReward.ClearNewCardList();

		// 各キャラへ経験値ボーナスをセットする
		int[] expBonus = SingletonMonoBehaviour<PlayerManager>.Instance.GetExpBonus();
		
		// 各種ボーナス抽選
		bool[] res = RecordManager.Instance.CreateBattleBonus();
		// A skip forces all three bonus results to succeed instead of using the drawn ones.
		if( skip )
		{
			res = new bool[]{ true, true, true };
		}

		RecordManager.SendData sendData = new RecordManager.SendData();
		sendData.battleTime		= Mathf.FloorToInt(GetBattleTime() * 1000 );
		sendData.battlePoint	= SingletonMonoBehaviour<BattlePointManager>.Instance.TotalPoint;
		sendData.bonusResult	= res;
		sendData.expBonus		= expBonus;

		// リザルト送信
		DataManager.accessor.battleResult(
			( result, earning ) =>
			{
				if( this == null )
				{
					return;
				}
				
				// On an error the error dialog is shown and no result panel is created; ClearAll
				// still runs either way.
				if( result != DP_RESULT.OK )
				{
					SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().CreateErrorDialog( result );
				}
				else
				{
					_resultWin = _interfaceManager.SetPanelResultWin( earning );
				
					Sound.BGM.Play( "BGM_WIN", 0.0f );

					_stateMachine.SetNextState( State.ResultWin );
					
					SingletonMonoBehaviour<CameraManager>.Instance.SetResultCamera();
				}
				
				ClearAll( false );
			},
			BattleResult.Win,
			sendData,
			SingletonMonoBehaviour<RecordManager>.Instance.CreateBattleLog());
		// Moves to ReportWait after sending; the reply callback selects ResultWin on success.
		_stateMachine.SetNextState( State.ReportWait );
	}
	
	public void NextScene( bool isWin = false )
	{
		// Restores normal time scale so the next scene does not start paused or fast-forwarded.
		Time.timeScale = 1;
		
		DataManager.battle.eneset = null;
		
		if( isWin )
		{
			SeqEvent.SetBattleAfter();
			
			// Win routing: dummy battles go to Event or Map depending on the ending drama;
			// GreatBattle wins go to a drama or back to GreatBattle and then call WinBattle; all
			// other wins open the BattleResult sequence.
			if( TutorialManager.IsDummyBattle() )
			{
				if( DataManager.hasEndingDrama )
				{
					SequenceManager.ChangeSequence( "Event" );
				}
				else
				{
					SequenceManager.ChangeSequence( "Map" );
				}
			}
			else if (GreatBattle.TransitionManager.GetInstance().isBattle)
			{
				if (GreatBattle.DramaDataBridge.GetInstance().hasEndingDrama)
				{
					GreatBattle.TransitionManager.GetInstance().GoToDrama();
	
					GreatBattle.DramaDataBridge.GetInstance().SetDramaInfo();

					SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);

					GreatBattle.DramaDataBridge.GetInstance().hasBattle = false;
					
					SeqEvent.SetBattleAfter();
				}
				else
				{
					SequenceManager.ChangeSequence("GreatBattle", TransitionType.FadeWait);
				}
	
				GreatBattle.TransitionManager.GetInstance().WinBattle();
			}
			else
			{
				// リザルト画面へGO
				SequenceManager.ChangeSequence( "BattleResult" );
			}
		}
		else
		{
			// Loss routing: the tutorial reloads Battle, GreatBattle goes to party editing or back
			// to GreatBattle, and everything else returns to Map.
			if( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTutorial )
			{
				SequenceManager.ChangeSequence( "Battle" );
			}
			else if (GreatBattle.TransitionManager.GetInstance().isBattle)
			{
				if (_bGotoParty)
				{
					GreatBattle.DataLoader.GetInstance().SetPartyInfo();
	
					GreatBattle.TransitionManager.GetInstance().GoToEditParty();
	
					SequenceManager.ChangeSequence("Party", TransitionType.FadeWait);
				}
				else
				{
					GreatBattle.TransitionManager.GetInstance().LoseBattle();
	
					SequenceManager.ChangeSequence("GreatBattle", TransitionType.FadeWait);
				}
			}
			else
			{
				// マップへ戻る
				SequenceManager.ChangeSequence( "Map" );
			}
			
			//上記処理でマップに飛ぶか飛ばないかが決まるので、その時点での撤退BGMをストップするべき
			Sound.BGM.Stop( 0.0f );
		}

		_stateMachine.SetNextState( State.NextScene );
	}
	
	// ポーズ制御
	public void PauseGame( bool pause, bool resetPad = true )
	{
		// While the tutorial disables pausing, both pausing and unpausing are ignored.
		if( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsPauseDisable )
		{
			// ポーズ禁止
			return;
		}

		if( !pause )
		{
			// Unpausing restores the stored speed rather than 1, so fast-forward survives a pause.
			Time.timeScale = _gameSpeed;
		}
		else
		{
			Time.timeScale = 0;
		}

		PauseManager.IsPause = pause;

		// 操縦棒リセット
		if( resetPad )
		{
			// The drag marker is disabled while paused so input cannot move characters; passing
			// false for resetPad leaves it unchanged.
			_interfaceManager.GetDragMarker().enabled = !pause;
		}
	}
	
	public bool IsPause()
	{
		return PauseManager.IsPause;
	}
	
	// ステート取得
	public State GetState()
	{
		// Before Awake has created the machine, callers see Init.
		if( _stateMachine == null )
		{
			return State.Init;
		}
		
		return _stateMachine.CurrentState;
	}

	public bool IsBattleTime()
	{
		if( GetState() != State.Battle ||
			IsPause() )
		{
			// 戦闘中以外は出しちゃダメ。ついでにポーズ中もね
			return false;
		}

		return true;
	}

	public void SetFastSpeedValue( float val )
	{
		// Optionから呼ばれる
		// 現在速度が早送り速度だったら、そっちも更新しとく
		_gameFastSpeed = val;
		// A speed other than 1.0 is treated as fast-forward in use, so the new value replaces
		// _gameSpeed. With speed 2 active and the option set to 3, _gameSpeed becomes 3, but
		// timeScale keeps 2 until the next SetBattleSpeed or unpause.
		if( GetBattleSpeed() != 1.0f )
		{
			_gameSpeed = val;
		}
	}
	
	public void SetBattleFastSpeed()
	{
		SetBattleSpeed( _gameFastSpeed );
	}
	
	public void SetBattleSpeed( float val )
	{
		_gameSpeed = val;
		// While paused only the stored speed changes; PauseGame(false) applies it later.
		if( !IsPause() )
		{
			Time.timeScale = _gameSpeed;
		}
	}

	public float GetBattleSpeed()
	{
		return _gameSpeed;
	}

	public float GetBattleTime()
	{
		return _battleTime;
	}
	
	private void CheckBackground()
	{
		// A background id of zero or below is replaced with 1.
		if( DataManager.battle.bg <= 0 )
		{
			DataManager.battle.bg = 1;
		}
	}

	public void ProduceTreasureBox( Vector3 pos, TreasureType type, int index )
	{
	    //SE呼びだしを先行
		_interfaceManager.GetTreasureInfo().ProduceBox( pos, type );

		// 出したことを登録する (クリーンアップ用)
		if( DataManager.battle.treasureOwnerIndex != null )
		{
			// The index is only recorded when the owner list exists, and it is added without a
			// duplicate check.
			DataManager.battle.treasureOwnerIndex.Add( index );
		}
	}

	public void PlayerDead()
	{
		// 味方死亡数をカウント
		_playerDeadNum++;
	}

	public void EscapeEnemy( CharaBehavior chara )
	{
		// 撤退処理
		if( chara._enemyInfo != null &&
			chara._enemyInfo.repeat_type > 0 )
		{
			// まだ戦場に残すだけのパターン
			// 消すと再出撃が狂うので消さないことに
			chara.SetActive( false );
			chara._param.hp = 0;
		}
		else
		{
			SingletonMonoBehaviour<CharacterManager>.Instance.DeleteCharaBehavior( chara, false );
		}
	}

	public bool CanContinue()
	{
		// Battles flagged no_continue, such as boss battles, forbid continuing.
		if( DataManager.battle.no_continue )
		{
			// ボスバトルなど
			return false;
		}
		
		return true;
	}
}
