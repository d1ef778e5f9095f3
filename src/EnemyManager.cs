/*
 * Runs the enemy side of a battle as a per-frame state machine: interlude states set up a wave,
 * Generate spawns its enemies on a timer, and Battle and InterludeWait hold until the field is
 * clear before the next wave begins. The wave list is shared static data set by SetEneset and read
 * through GetWaveList. CreateBattleParam must run after SetEneset, because it sorts each wave and
 * fills _enemeis in that sorted order. StartGenerate then resets per-enemy runtime fields and
 * enters InterludeWave1, and InitWave hands out _enemeis entries in order through _idxEnemy.
 * Update steps the machine only while unpaused, refreshes the cached wave-interval flag and hides
 * expired spawn warnings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Singleton that holds the wave cursor (_nNowWave, zero-based, -1 before any wave starts) and the
/// spawn cursor within the wave (_nNowEnemy).
/// </summary>
public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
{
    /// <summary>
    /// Standby is the initial state. Only InterludeWave1, InterludeContinue, InterludeMove and
    /// InterludeStay count as interlude for IsInterlude. Empty is entered once the last wave has
    /// finished generating.
    /// </summary>
    public enum State
    {
        Standby = 0,
        Generate,
        Battle,
        InterludeWait,
        InterludeWave1,
        InterludeContinue,
        InterludeMove,
        InterludeStay,
        Empty,
    }

    /// <summary>
    /// Instantiated only when a WarningWork slot first needs it, then reused by toggling it active.
    /// </summary>
    [SerializeField] private GameObject _fallSignPrefab;
    [SerializeField] private GameObject _fallSignLastPrefab;

    private StateMachine<State> _stateMachine;
    /// <summary>
    /// Index of the next _enemeis entry that InitWave gives to a new character. It keeps counting
    /// across waves, and StartGenerate sets it to the total enemy count of the skipped waves.
    /// </summary>
    private int _idxEnemy = 0;
    /// <summary>
    /// Recomputed by InitWave for each wave. It enables the boss warning on entering Generate and
    /// suppresses the last-enemy marker in DispEnemyLineWarning.
    /// </summary>
    private bool _onBossMode = false;
    private int _nNowWave;
    /// <summary>
    /// Index into the current wave's sorted enemy array of the next entry to spawn. It equals the
    /// array length once every entry has been handled.
    /// </summary>
    private int _nNowEnemy;
    /// <summary>
    /// Set by FinishGenerate and cleared by InitWave. While set, Generate treats the wave as fully
    /// spawned and CreateThief does nothing.
    /// </summary>
    private bool _isEndGenerate;
    /// <summary>
    /// Battle time from which each enemy's wait is measured. The shortcut in GenerateEnemy can move
    /// it earlier, and SetTutorialWaveTime can move it later.
    /// </summary>
    private float _waveStartTime;
    /// <summary>
    /// Limits the schedule pull-forward in GenerateEnemy to once per pending spawn. It is cleared
    /// whenever an enemy spawns and on Continue.
    /// </summary>
    private bool _isWaveShortCut;
    private BattleManager _battleManager;

    /// <summary>
    /// Warning slots are indexed by lane pz for advent 0 and by 4 + px + pz * 8 for other advent
    /// types. Update and ClearEnemyWarning read every entry, so each slot is expected to hold an
    /// instance.
    /// </summary>
    public WarningWork[] _warningWork = new WarningWork[36];
    /// <summary>
    /// In PVP, CreateBattleParam replaces this with the hp values of the last wave's sorted enemies
    /// and uses them as hero ids. The array takes that wave's length.
    /// </summary>
    public int[] _pvpIds = new int[4];

    public bool IsEndGenerate { get { return _isEndGenerate; } }
    public float WaveStartTime { get { return _waveStartTime; } }

    /// <summary>
    /// Holds one BattleParam per wave enemy, in sorted wave order, with the thief param appended
    /// last.
    /// </summary>
    private List<BattleParam> _enemeis = new List<BattleParam>();
    public List<BattleParam> EnemyParams { get { return _enemeis; } }

    /// <summary>
    /// Static, so SetEneset can store the enemy set without an instance, and every caller of
    /// GetWaveList sees the same waves.
    /// </summary>
    private static int _enesetID = 0;
    public static int EnesetID { get { return _enesetID; } }
    private static EnesetInfo _eneset;

    /// <summary>
    /// One-based. It reads 0 before the first wave because _nNowWave starts at -1.
    /// </summary>
    public int GetCurrentWave()
    {
        return _nNowWave + 1;
    }

    /// <summary>
    /// For example, with 3 waves and _nNowWave at 2, GetCurrentWave returns 3 and this returns
    /// true.
    /// </summary>
    public bool IsFinalWave()
    {
        return GetCurrentWave() == GetWaveList().Length;
    }

    public int GetMaxWave()
    {
        WaveInfo[] waveArray = GetWaveList();
        return waveArray != null ? waveArray.Length : 0;
    }

    /// <summary>
    /// Cached once per unpaused frame by Update, so callers get the value computed after that
    /// frame's state update.
    /// </summary>
    private bool _isWaveInterval = false;
    public bool IsWaveInterval()
    {
        return _isWaveInterval;
    }

    /// <summary>
    /// Returns true during interludes, InterludeWait, Standby, after FinishGenerate, or when the
    /// wave index is out of range. Otherwise it is true only when no enemy of the wave has spawned
    /// yet, or all have spawned and none is alive.
    /// </summary>
    private bool CheckWaveInterval()
    {
        if (IsInterlude())
        {
            return true;
        }

        if (_stateMachine.CurrentState == State.InterludeWait
            || _stateMachine.CurrentState == State.Standby)
        {
            return true;
        }

        if (_isEndGenerate)
        {
            return true;
        }

        WaveInfo[] waveArray = GetWaveList();
        if (waveArray == null ||
            _nNowWave >= waveArray.Length ||
            _nNowWave < 0)
        {
            return true;
        }

        List<CharaBehavior> enemyList = CharacterManager.Instance.GetEnemies();
        bool existsLiveEnemy = enemyList.Any(a => a.IsAlive());

        WaveInfo wave = waveArray[_nNowWave];
        int eneCnt = wave.enemy.Length;
        // Example: in a wave of 5, _nNowEnemy at 5 with no living enemy gives true. _nNowEnemy at
        // 3 gives false even when the field is empty, because more spawns are still pending.
        return (_nNowEnemy == 0 || _nNowEnemy >= eneCnt) && !existsLiveEnemy;
    }

    /// <summary>
    /// Always false in a wave interval. In PVP it is true for the whole of wave 3. Otherwise it is
    /// true only on the final wave while some boss can still act.
    /// </summary>
    public bool IsSRECTime()
    {
        if (IsWaveInterval())
        {
            return false;
        }

        if (BattleSettingManager.Instance.PVP && GetCurrentWave() == 3)
        {
            return true;
        }

        var enemies = CharacterManager.Instance.GetEnemies();
        return IsFinalWave() && enemies.Any(a => a.IsBoss() && a.CanAction());
    }

    public bool IsInterlude()
    {
        return _stateMachine.CurrentState == State.InterludeWave1 ||
               _stateMachine.CurrentState == State.InterludeContinue ||
               _stateMachine.CurrentState == State.InterludeMove ||
               _stateMachine.CurrentState == State.InterludeStay;
    }

    public State GetState()
    {
        return _stateMachine.CurrentState;
    }

    /// <summary>
    /// The state handlers are registered here, before any Update can step the machine. _nNowWave
    /// starts at -1 so GetCurrentWave reports 0 until a wave begins.
    /// </summary>
    private void Awake()
    {
        _stateMachine = new StateMachine<State>(State.Standby, this.ToString());

        SetupState();

        _idxEnemy = 0;
        _nNowWave = -1;
        _nNowEnemy = 0;
        _onBossMode = false;
    }

    /// <summary>
    /// Update and most state handlers dereference _battleManager, so they depend on this cached
    /// reference.
    /// </summary>
    private void Start()
    {
        _nNowWave = -1;
        _battleManager = BattleManager.Instance;
    }

    #region Setup State

    /// <summary>
    /// Each Add takes the state, an action run on entering it and an action run on each update, as
    /// the enter and update markers in Generate show. A null enter action means nothing runs on
    /// entry.
    /// </summary>
    private void SetupState()
    {
        // Entering Generate restarts the wave clock through UpdateWaveTime, so enemy waits count
        // from this point rather than from the interlude that called InitWave.
        _stateMachine.Add(State.Generate, () =>
        {
            //------ begin enter
            if ( !BattleTutorialManager.Instance.IsWaveStop )
            {
                // The boss warning is skipped while the tutorial holds waves, matching the update
                // action, which also returns early in that case.
                SetBossWarning();
            }

            bool isRouletteDisable = BattleTutorialManager.Instance.IsRouletteDisable;
            InterfaceManager.Instance.GetBattleGUI().SetCutInGUI( false, isRouletteDisable ); // End Cut-In.
            GroundManager.Instance.SetScroll( 0f );
            GroundManager.Instance.SetDispEndLine( true );
            //------ end enter

            //------ begin next update
            UpdateWaveTime();
            //------ end next update
        }, 
        () =>
        {
            if ( BattleTutorialManager.Instance.IsWaveStop )
            {
                return;
            }

            // Generate is left once GenerateEnemy reports that the wave is exhausted or
            // FinishGenerate has run. Example with 3 waves: at _nNowWave 1, 1 < 2 leads to Battle.
            // At _nNowWave 2 it leads to Empty, which IsFinalWaveFinish reports.
            if( _isEndGenerate ||
                GenerateEnemy() )
            {
                if( _nNowWave < GetWaveList().Length-1 )
                {
                    _stateMachine.SetNextState( State.Battle );
                }
                else
                {
                    _stateMachine.SetNextState( State.Empty );
                }
            }
        });

        // Battle waits until the game is unpaused, a non-helper player is alive and no enemy is
        // alive. It then turns the cut-in GUI on and advances with SetNextStateImmediate without
        // naming a target.
        _stateMachine.Add( State.Battle,
		null,
		() => {
            if ( BattleTutorialManager.Instance.IsWaveStop )
            {
                return;
            }

            var playerList = CharacterManager.Instance.GetPlayers();
			var enemyList = CharacterManager.Instance.GetEnemies();

			int enemyCount = enemyList.Count( a => a.IsAlive() );
            bool existsPlayer = playerList.Any(a => !a.IsHelperSummon && a.IsAlive());

			if ( !_battleManager.IsPause() && existsPlayer && enemyCount <= 0 )
			{
				InterfaceManager.Instance.GetBattleGUI().SetCutInGUI( true, true );
				// 次の状態へ・・・
				_stateMachine.SetNextStateImmediate();
			}
		} );

        // InterludeWait uses a stricter check than Battle: enemies that are merely active still
        // count, and it also waits for the wave gimmick and the treasure effect to finish.
        _stateMachine.Add( State.InterludeWait,
		null,
		() => {
            if ( BattleTutorialManager.Instance.IsWaveStop )
            {
                return;
            }

            var playerList = CharacterManager.Instance.GetPlayers();
			var enemyList = CharacterManager.Instance.GetEnemies();

			int enemyCount = enemyList.Count( a => a.IsAlive() || a.IsActive() );
			bool isEndWaveGimmick = BattlePointManager.Instance.IsFinished();
			bool isTreasureEffectFinish = InterfaceManager.Instance.GetTreasureInfo().IsEndEffect();

			bool existsPlayer = playerList.Any(a => !a.IsHelperSummon && a.IsAlive());

			if ( !_battleManager.IsPause() && existsPlayer && enemyCount <= 0 && isEndWaveGimmick && isTreasureEffectFinish )
			{
                // The index is advanced before the wave is read, so move_type comes from the
                // upcoming wave and decides between Stay and Move.
                ++_nNowWave;

                BulletManager.Instance.DeleteBullets();

                var waveArray = GetWaveList();
                var wave = waveArray[_nNowWave];
                if (wave.move_type == WaveMoveType.Stay)//stay
                {
                    _stateMachine.SetNextStateImmediate(State.InterludeStay);
                }
                else//forward or back
                {
                    _stateMachine.SetNextStateImmediate(State.InterludeMove);
                }
			}
		} );

        // StartGenerate enters this state. GenerateEnemy runs right after InitWave, so enemies
        // that are due at once (advent 2 or wait already passed) appear during the cut-in.
        _stateMachine.Add(State.InterludeWave1, () =>
        {
            PlayerManager.Instance.AppearBattleStart( false, false );

            InitWave();

            GenerateEnemy();
        }, 
        () =>
        {
            if(IsFinishWaveCutIn())
            {
                _stateMachine.SetNextState( State.Generate );
            }
        });

        // Unlike the other interludes, this state does not call InitWave, so the continued enemies
        // and _idxEnemy are kept. Only the wave display, with the continue flag, and the clock are
        // refreshed.
        _stateMachine.Add(State.InterludeContinue, () =>
        {
            PlayerManager.Instance.AppearBattleStart( false, false );

            UpdateWaveNum(true);
            UpdateWaveTime();

            GenerateEnemy();
        },
        () =>
        {
            if ( IsFinishWaveCutIn() )
            {
                _stateMachine.SetNextState( State.Generate );
            }
        } );

        // Players that can act run off in the wave's direction, the end line is hidden and the GUI
        // transition starts. The ground scroll itself is driven by the update action.
        _stateMachine.Add( State.InterludeMove, () =>
        {
            var waveArray = GetWaveList();
            var wave = waveArray[_nNowWave];
            bool isBack = wave.move_type == WaveMoveType.Back;

            var players = CharacterManager.Instance.GetPlayers();
            foreach( var player in players )
            {
                if( player.CanAction() )
                {
                    var result = player.SetExBehaviorState( BehaviorState.exRunAway );
                    var play = result as exRunAway;
                    if( play != null )
                    {
                        play.Initialize( isBack );
                    }
                }
            }

            GroundManager.Instance.SetDispEndLine( false );
            InterfaceManager.Instance.GetBattleGUI().StartWaveTransition( isBack );
        },
        () =>
        {
            var waveArray = GetWaveList();
            var wave = waveArray[_nNowWave];
            bool isBack = wave.move_type == WaveMoveType.Back;
            
            // State time is capped at 1. Forward example: time 0.3 gives scroll 0.3, time 0.7
            // gives -0.3 and time 1 gives 0. Back mirrors this (-0.3, 0.3, 0), so the sign
            // switches at 0.5.
            float time = Mathf.Min(1f, _stateMachine.Time);
            if(_stateMachine.Time < 0.5f)
            {
                GroundManager.Instance.SetScroll( isBack ? -time : time );
            }
            else
            {
                GroundManager.Instance.SetScroll( isBack ? 1f - time : time - 1f);
            }
            
            // Players reappear, the transition ends and the new wave is set up and spawned once
            // the state passes 0.5, halfway through the scroll.
            if(_stateMachine.IsTimeOver( 0.5f ))
            {
                PlayerManager.Instance.AppearBattleStart( isBack, false );
                InterfaceManager.Instance.GetBattleGUI().FinishWaveTransition();

                InitWave();

                GenerateEnemy();
            }

            if(_stateMachine.IsTimeOver( 1f ))
            {
                PlayerManager.Instance.ExecWaveBonus();
            }

            // This check does not wait for the 0.5 or 1 second marks. It only needs the wave
            // cut-in to report finished.
            if ( IsFinishWaveCutIn() )
            {
                _stateMachine.SetNextState( State.Generate );
            }
        } );

        // Players that are away from _startPos and can act are sent back. Players already there or
        // unable to act are left alone. The wave is then set up at once with no scroll.
        _stateMachine.Add( State.InterludeStay, () =>
        {
            var players = CharacterManager.Instance.GetPlayers();
            foreach( var player in players )
            {
                if( player._move.IsArrived( player._startPos ) )
                {
                    // 既に戻り済み
                }
                else if( player.CanAction() )
                {
                    player.RequestMoveTarget( player._startPos, MoveReqType.Target );
                    player.SetExBehaviorState( BehaviorState.exRunReturn );
                }
            }

            InitWave();
            PlayerManager.Instance.ExecWaveBonus();
        },
        () =>
        {
            if ( IsFinishWaveCutIn() )
            {
                _stateMachine.SetNextState( State.Generate );
            }
        } );
    }

    /// <summary>
    /// In demo battles this is true as soon as any player is not walking. Otherwise the battle
    /// GUI's cut-in state decides.
    /// </summary>
    private bool IsFinishWaveCutIn()
    {
        if(BattleTutorialManager.Instance.IsDemoBattle)
        {
            //始まり演出後、プレイヤーキャラの移動終了で、次のウェーブ生成
            List<CharaBehavior> playerList = CharacterManager.Instance.GetPlayers();
            return playerList.Any( a => a.GetMotion().IsWalk() == false );
        }else
        {
            return InterfaceManager.Instance.GetBattleGUI().IsEndWaveCutIn();
        }
    }

    /// <summary>
    /// InitWave prepares the current wave. It removes the previous enemies, updates the display,
    /// picks boss mode and restarts the clock. It then creates, without activating, a character for
    /// each entry not generated yet, and finally clears cooldowns and frees memory.
    /// </summary>
    private void InitWave()
    {
        _isEndGenerate = false;
        _nNowEnemy = 0;
        List<CharaBehavior> list = CharacterManager.Instance.GetEnemies();
        // Iterating from the end keeps the remaining indices valid if deletion shrinks the list.
        for ( int i=list.Count-1; i>=0; i-- )
        {
            CharacterManager.Instance.DeleteCharaBehavior( list[i] );
        }
	    CharacterManager.Instance.ClearRepeat();
		WaveInfo[] waveArray = GetWaveList();

        // The continue flag from CreateBattleParam reaches the wave display only once and is then
        // cleared.
        UpdateWaveNum(_isContinue);
        _isContinue = false;

        // Boss mode is on when any entry of the wave is a Middle or Big boss.
        _onBossMode = waveArray[_nNowWave].enemy.Any( e => e.boss_flag == BossFlag.Middle || e.boss_flag == BossFlag.Big );
        // In PVP only wave 3 can be in boss mode.
        if( BattleSettingManager.Instance.PVP && GetCurrentWave() != 3 ) { _onBossMode = false; }

        UpdateWaveTime();

		WaveInfo wave = waveArray[_nNowWave];
        for ( int j=0; j<wave.enemy.Length; j++ )
        {
            EnemyInfo enemy = wave.enemy[j];
            // AddEnemy writes the index back into generateIdx, so an entry is only created once
            // per StartGenerate.
            if ( enemy.generateIdx < 0 ) 
            {
				// This depends on _enemeis having the same sorted order as the waves. Example:
				// with waves of 3 and 4 enemies, wave 0 takes params 0 to 2 and wave 1 takes
				// params 3 to 6.
				BattleParam param = _enemeis[_idxEnemy];
                AddEnemy( enemy, param, _idxEnemy);
                _idxEnemy++;
            }
        }

        PlayerManager.Instance.ClearCoolTime();
        SummonManager.Instance.ClearShimatoraBonusCount();

        // メモリ解放する
        Resources.UnloadUnusedAssets();
        // The second collection picks up objects released by finalizers during
        // WaitForPendingFinalizers.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
    
    /// <summary>
    /// Relies on _onBossMode having been set by InitWave for the current wave.
    /// </summary>
    private void SetBossWarning()
    {
        if(_onBossMode)
        {
            var gui = InterfaceManager.Instance.GetBattleGUI();
            gui.SetBossWarning();
        }
    }
    /// <summary>
    /// Demo battles leave the wave counter untouched. nax is the total number of waves.
    /// </summary>
    private void UpdateWaveNum(bool isContinue)
    {
        if(BattleTutorialManager.Instance.IsDemoBattle)
        {
            return;
        }

        int current = GetCurrentWave();
        int nax = GetMaxWave();
        InterfaceManager.Instance.GetBattleGUI().SetWaveNum(current, nax, isContinue);
    }

    private void UpdateWaveTime()
    {
        _waveStartTime = _battleManager.GetBattleTime();
    }

    /// <summary>
    /// With isGenerated true this counts entries that AddEnemy has given an index of 0 or more.
    /// With false it counts every entry of every wave. The thief's info is never stored in a wave,
    /// so it is not counted.
    /// </summary>
    public int GetTotalEnemyNum( bool isGenerated )
    {
        int count = 0;

        WaveInfo[] waveArray = GetWaveList();
        foreach( WaveInfo wave in waveArray )
        {
            for( int i=0; i<wave.enemy.Length; i++ )
            {
                EnemyInfo enemy = wave.enemy[i];
                if( isGenerated )
                {
                    if( enemy.generateIdx >= 0 )
                    {
                        count++;
                    }
                }else
                {
                    count++;
                }
            }
        }

        return count;
    }

    #endregion Setup State


#region Update

    /// <summary>
    /// Returning while paused freezes state timers, spawning and warning expiry together.
    /// </summary>
    private void Update()
    {
        if ( _battleManager.IsPause() )
        {
            return;
        }

        _stateMachine.Update();

        // Computed after the state update, so it reflects transitions made this frame.
        _isWaveInterval = CheckWaveInterval();

        // 警告
        float battleTime = _battleManager.GetBattleTime();
        for ( int i=0; i<_warningWork.Length; i++ )
        {
            WarningWork warning = _warningWork[i];
            if ( warning._flag )
            {
                // _time holds the enemy's wait, so a warning expires at the wave start plus that
                // wait. Example: start 20 and wait 5 hide it once battle time passes 25. A
                // non-positive sum hides it at once.
                float time = warning._time + _waveStartTime;
                if ( time <= 0f || time < battleTime )
                {
                    if ( warning._objNormal != null ) { warning._objNormal.SetActive( false ); }
                    if ( warning._objLast   != null ){ warning._objLast.SetActive( false );   }
                    warning._flag = false;
                }
            }
        }
    }

	/// <summary>
	/// Returns true only when the wave was already exhausted on entry. A call that spawns the last
	/// enemy still returns false, so Generate leaves on the following call.
	/// </summary>
	private bool GenerateEnemy()
	{
		bool result = false;

        if ( _nNowEnemy >= GetWaveList()[_nNowWave].enemy.Length )
        {
            result = true; // 次のウェーブへ
        }
        else
        {
            float time = _battleManager.GetBattleTime();
			WaveInfo[] waveArray = GetWaveList();
			WaveInfo wave = waveArray[_nNowWave];
			int eneCnt = wave.enemy.Length;

			// Once at least one enemy has spawned and none on the field can act, the clock is
			// pulled forward so the next spawn is 2 seconds away. Example: start 10, wait 8, time
			// 12 gives warningTime 16, so the start becomes 6 and the spawn falls due at 14.
			if (_nNowEnemy > 0 && !_isWaveShortCut)
			{
				int enemyCount = CharacterManager.Instance.GetEnemies().Where(a => a.CanAction()).Count();
				if (enemyCount == 0)
				{
					EnemyInfo ene = wave.enemy[_nNowEnemy];
					float warningTime = _waveStartTime + ene.wait - 2.0f;
					if (time < warningTime)
					{
						_waveStartTime -= (warningTime - time);
						_isWaveShortCut = true;
					}
				}
			}
            // Shows a warning for each pending entry whose pre-created character is alive, not yet
            // warned and within 2 seconds of its spawn time.
            for ( int i = _nNowEnemy; i < eneCnt; i++ )
            {
                EnemyInfo en = wave.enemy[i];
                CharaBehavior me = CharacterManager.Instance.FindEnemy(en.generateIdx);
                if (me != null && me.IsAlive()
                    && !en.warningInfo                  //エネミー出現前の残タイム警告中で無ければ
                    && time > _waveStartTime + en.wait - 2.0f)  //出現まで2秒以内
                {
                    // True when this entry's wait is at least every wait in the wave, meaning it
                    // is among the last to appear.
                    var eneHead = System.Linq.Enumerable.All(wave.enemy, a => en.wait >= a.wait);
                    DispEnemyLineWarning(en, en.wait, false, last: eneHead);
                }
            }
			// The loop can stop at the first entry that is not due because the comparer sorts by
			// wait. Advent 2 entries spawn whatever the time.
			while( true )
			{
				if ( _nNowEnemy >= eneCnt )
				{
                    break;
                }

                EnemyInfo enemyInfo = wave.enemy[_nNowEnemy];
                if ( enemyInfo.advent == 2 || time > _waveStartTime + enemyInfo.wait )
                {
                    _nNowEnemy++;
                    // The counter advances before the lookup. If InitWave created no character for
                    // the entry, GenerateEnemyImpl returns without effect.
                    CharaBehavior charaBehavior = CharacterManager.Instance.FindEnemy(enemyInfo.generateIdx);
                    GenerateEnemyImpl( charaBehavior, enemyInfo );
                    _isWaveShortCut = false;
                }
                else
				{
                    break;
                }
            }
        }

        return result;
    }

    //逃げるシーフの出現情報
    private EnemyInfo CreateThiefInfo()
    {
        // The thief uses fixed stats. CreateBattleParam also appends a param built from this same
        // info.
        return new EnemyInfo() { eneid = 4, hp = 100, attack = 100 };
    }

    private BattleParam CreateThiefParam(EnemyInfo info)
    {
        BattleParam param = new BattleParam();
        param.CreateEnemy(info);
        param.aiType = AIType.Escape;
        return param;
    }

    //プレイヤーが全滅するか、もしくはシーフの時間切れで次に出現するように
    //CreateThiefで追加
    public void CreateThief(bool isDead)//isDeadがtrueならプレイヤー全滅
    {
        // Thieves are not spawned after a PVP wipeout, in tutorials, after generation has ended,
        // or when no non-helper player can act.
        if (BattleSettingManager.Instance.PVP && isDead)
        {
            return;
        }
        if (BattleTutorialManager.Instance.IsTutorial)
        {
            return;
        }

        if (IsEndGenerate)
        {
            return;
        }

        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
        if (!players.Any(a => a.CanAction() && !a.IsHelperSummon))
        {
            return;
        }

        EnemyInfo info = CreateThiefInfo();
        BattleParam parm = CreateThiefParam(info);

        // Random.Range with int bounds excludes the max, so pz is 0 to 3 and a surviving-party
        // thief gets px 2 to 4. After a wipeout px is fixed at 4.
        info.pz = Random.Range(0, 4);
        if (isDead)
        {
            info.px = 4;
        }
        else
        {
            //ゲーム内情報と合わせてみた
            info.px = Random.Range(2, 5);
        }

        // Index -1 is the mark Continue uses, together with IsSummonThief, to delete the thief.
        CharaBehavior enemy = AddEnemy(info, parm, -1);

        var behavior = enemy.GetBehavior<bhMoveEscape>();
        if (behavior != null)
        {
            // The escape timer is set before the thief appears.
            behavior.Timer = 7.0f;//ゲーム内情報合わせ
        }

        GenerateEnemyImpl(enemy, info);
    }

	/// <summary>
	/// Places the character at grid px, pz under the enemy group and records the index and info on
	/// it. It writes generateIdx and generateWave back into the info so FindEnemy and
	/// GetTotalEnemyNum can find it.
	/// </summary>
	public CharaBehavior AddEnemy( EnemyInfo info, BattleParam param, int idx )
    {
        GameObject obj = CharacterFactory.CreateCharacter(CharaType.Enemy, param, null, "Enemy #"+idx, info.px, info.pz);

        obj.transform.parent = _battleManager.Group_Enemy;

        CharaBehavior cb = obj.GetComponent<CharaBehavior>();
        cb._index = idx;
        cb._enemyInfo = info;

		// The gauge is shown from the start only for enemies that begin below full HP, such as
		// continued ones.
		if( param != null && param.hp < param.hpMax )
		{ 
			cb._statusGauge.SetDisp( true );
			cb._statusGauge.Reset();
		}
		
        CharacterManager.Instance.AddCharaBehavior(cb);

        info.generateIdx = idx;
		info.generateWave = _nNowWave;

        return cb;
    }

    /// <summary>
    /// Activates and shows a pre-created enemy. Missing characters and characters with no HP are
    /// skipped.
    /// </summary>
    private void GenerateEnemyImpl( CharaBehavior cb, EnemyInfo info )
    {
        if( cb == null || cb._param.hp <= 0 ) { return; }

        cb.SetActive( true );

        if( info.warning_flag > 0 )
        {
            InterfaceManager.Instance.GetBattleGUI().SetEnemyWarning();
        }
        if (!BattleSettingManager.Instance.PVP)
        {
            InterfaceManager.Instance.StartEnemyInfoCutIn(cb);
        }

        cb.AppearEnemy( info, false );
        // The boss cut-in appears outside PVP, and in PVP only before wave 3.
        if (!BattleSettingManager.Instance.PVP || GetCurrentWave() < 3)
        {
            if (cb.IsBoss())
            {
                var gui = InterfaceManager.Instance.GetBossCutIn();
                gui.SetCutIn(cb);
            }
        }
    }

    // 最後のエネミーかどうかは引数から判断する
    public void DispEnemyLineWarning( EnemyInfo info, float genTime, bool repeat = false, bool last = false )
    {
        // Each EnemyInfo warns at most once per StartGenerate, since warningInfo is only reset
        // there.
        if ( info == null ) return;
        if ( info.warningInfo ) return;

        // ボスモードであれば最後の敵の警告は出さない
        if (_onBossMode) { last = false; }

        // Boss mode always drops the last-enemy marker.
        int adventType = info.advent;

        // Repeat敵の場合は通常の警告位置を使う
        if ( repeat && adventType <= 10 ) { adventType = 0; }

        // Advent 0, and repeat enemies with advent 10 or less, use the lane slot pz. Advent 2 gets
        // no slot. Other types use a grid slot.
        WarningWork ww = null;
        if ( adventType == 0 )
        {
            ww = _warningWork[info.pz];
        }
        else if( adventType == 2 )
        {
            // 即時出現はスルー
        }
        else
        {
            // Example: px 2, pz 1 gives 4 + 2 + 8 = 14. Indices of 36 or more show no warning.
            int idx = 4 + info.px + info.pz * 8;
            if ( idx < _warningWork.Length )
            {
                ww = _warningWork[ idx ];
            }
        }

        if ( ww != null )
        {
            if ( ww._objNormal != null )
            {
                ww._objNormal.SetActive( true );
            }
            else
            {
                // The offset is removed while the sign is placed, the child's screen x is aligned
                // with the parent's, and then the offset is added back.
                Vector3 offset = CameraManager.Instance.GetOffsetPosition();

                // 大きい方の線警告
                ww._objNormal = GameObject.Instantiate( _fallSignPrefab ) as GameObject;
                Transform trans = ww._objNormal.transform;
                trans.SetParent( GroundManager.Instance._nullEnemySign );
                trans.position = GroundManager.GetPos( info.px, info.pz ) - offset;

                // 奥から飛び出る空き範囲の文字警告
                var child = trans.FindChild("enemy_sign");
                if (child != null)
                {
                    var a = CameraManager.Instance.GetPositionWorldToScreen(trans.position);
                    var b = CameraManager.Instance.GetPositionWorldToScreen(child.position);
                    b.x = a.x;
                    b = CameraManager.Instance.GetPositionScreenToWorld(b);
                    child.SetPositionX(b.x);
                }

                trans.position = trans.position + offset;
            }
            // Stores the enemy's wait, not an absolute time. Update adds the wave start to it.
            ww._time = genTime;
            ww._flag = true;

            if( last )
            {
                if ( ww._objLast != null )
                {
                    ww._objLast.SetActive( true );
                }
                else
                {
                    ww._objLast = GameObject.Instantiate( _fallSignLastPrefab ) as GameObject;
                    Transform trans = ww._objLast.transform;
                    trans.SetParent( GroundManager.Instance._nullEnemySign );
                    trans.position = GroundManager.GetPos( info.px, info.pz );
                }
            }
        }
        // Set even when no slot was used, so advent 2 or out-of-range entries are not retried on
        // every call.
        info.warningInfo = true;
    }

    /// <summary>
    /// start_wave is one-based. Every entry's runtime fields are reset and its advent type
    /// normalised before the first wave is set up.
    /// </summary>
    public void StartGenerate(int start_wave)
    {
		_nNowWave = 0;
		WaveInfo[] waveArray = GetWaveList();
		int waveCnt = 0;
		foreach( WaveInfo wave in waveArray )
		{
			waveCnt++;
			for( int i=0; i<wave.enemy.Length; i++ )
			{
				EnemyInfo enemy = wave.enemy[i];
				enemy.generateIdx  = -1;
				enemy.generateWave = -1;
				enemy.warningInfo = false;

                // Bosses use advent 1 unless they are 3. Otherwise a negative wait becomes an
                // immediate spawn (wait 0, advent 2), and advent 2 with a nonzero wait falls back
                // to 0.
                if ( enemy.boss_flag != BossFlag.None && enemy.advent != 3 )
				{
					enemy.advent = 1;
				}
				else if( enemy.wait < 0f )
				{
					enemy.wait = 0f;
					enemy.advent = 2;
				}
				else if( enemy.advent == 2 && enemy.wait != 0 )
				{
					enemy.advent = 0;
				}

                // PVP overrides all of this: wave 3 spawns immediately and the others use advent
                // 1.
                if (BattleSettingManager.Instance.PVP)
                {
                    enemy.advent = waveCnt == 3 ? 2 : 1;
                }
			}
		}

        _nNowWave = start_wave - 1;
        // A start wave past the end falls back to the first wave.
        if( waveArray.Length <= _nNowWave ) { _nNowWave = 0; }

        _idxEnemy = 0;
        // Skips the params of earlier waves. Example: start_wave 3 with waves of 4 and 5 enemies
        // gives _nNowWave 2 and _idxEnemy 9.
        for( int i=0; i<_nNowWave; i++ )
        {
            _idxEnemy += waveArray[ i ].enemy.Length;
        }

        _stateMachine.SetNextStateImmediate( State.InterludeWave1 );
    }

    public void FinishGenerate()
    {
        // ダミーパラメータを予め記録しておく
        int time = Mathf.FloorToInt( _battleManager.GetBattleTime() * 1000f );
        // Records the wave and the battle time in milliseconds. Example: 12.3456 s gives 12345.
        RecordManager.Instance.SetDummyT( _nNowWave, time );

        ClearEnemyWarning();
        _isEndGenerate = true;
    }

    private void ClearEnemyWarning()
    {
        for ( int i=0; i<_warningWork.Length; i++ )
        {
            WarningWork warning = _warningWork[i];
            if ( warning._objNormal != null ) { warning._objNormal.SetActive( false ); }
            if ( warning._objLast   != null ) { warning._objLast.SetActive( false );   }
            warning._flag = false;
        }
    }

    /// <summary>
    /// Resets the spawn cursor to the wave's first entry, deletes summoned thieves, continues every
    /// other enemy and clears warnings before entering InterludeContinue.
    /// </summary>
    public void Continue()
    {
        _nNowEnemy = 0;
        _isWaveShortCut = false;
        SummonManager.Instance.ClearShimatoraBonusCount();
        List<CharaBehavior> eneList = CharacterManager.Instance.GetEnemies();
        for ( int i=eneList.Count-1; i>=0; i-- )
        {
            CharaBehavior cb = eneList[i];
			if( cb._param.IsSummonThief() && cb._index < 0 )  //シーフは削除、それ以外はコンティニュー
			{
				CharacterManager.Instance.DeleteCharaBehavior( cb );
				// The reverse loop keeps the remaining indices valid after removal.
				eneList.Remove(cb);
			}
            else
			{
				cb.ContinueEnemy();
			}
        }
        ClearEnemyWarning();
		
		
        _stateMachine.SetNextState( State.InterludeContinue );
    }

    /// <summary>
    /// Set by CreateBattleParam when the bridge reports a continue, and cleared by the first
    /// InitWave.
    /// </summary>
    private bool _isContinue = false;

    public bool IsFinalWaveFinish()
    {
        return GetState() == State.Empty;
    }

    public bool IsBossMode()
    {
        return _onBossMode;
    }
    
    /// <summary>
    /// A positive elapsed delays spawns. Example: elapsed 3 makes an enemy with wait 2 appear 5
    /// seconds from now.
    /// </summary>
    public void SetTutorialWaveTime( float elapsed )
    {
        _waveStartTime = _battleManager.GetBattleTime() + elapsed;
    }

#endregion

    /// <summary>
    /// Stores the enemy set statically. In any wave that has a Big boss, Middle bosses become
    /// Small, and dummyParam takes the hp of the last Big boss found.
    /// </summary>
    public static void SetEneset( int enesetID, EnesetInfo eneset )
    {
        _enesetID = enesetID;
        _eneset = eneset.DeepCopy();

        if ( _eneset != null && _eneset.wave != null )
        {
            foreach( var waveInfo in _eneset.wave )
            {
                if ( waveInfo.enemy != null )
                {
                    // ドラゴンがいるかどうか
                    bool isDragon = false;
                    foreach( var enemyInfo in waveInfo.enemy )
                    {
                        if ( enemyInfo.boss_flag == BossFlag.Big ) 
                        {
                            isDragon = true;

                            // ダミーパラメータを設定
                            RecordManager.dummyParam = enemyInfo.hp;
                        }
                    }

                    // ドラゴンがいるwaveの中ボスは小ボスとして扱う
                    if ( isDragon )
                    {
                        foreach( var enemyInfo in waveInfo.enemy )
                        {
                            if ( enemyInfo.boss_flag == BossFlag.Middle ) 
                            {
                                enemyInfo.boss_flag = BossFlag.Small;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null until SetEneset has stored a set.
    /// </summary>
    public static WaveInfo[] GetWaveList()
    {
        if (_eneset == null) { return null; }
        return _eneset.wave;
    }

	/// <summary>
	/// Loads each distinct cid once. It needs CreateBattleParam to have filled _enemeis first.
	/// </summary>
	public void RequestAssetBundle()
	{
		List<int> cidList = new List<int>();
		foreach( BattleParam battleParam in _enemeis )
		{
			if( !cidList.Contains( battleParam.cid ) )
			{
				CharacterFactory.LoadCharacter( battleParam, CharaType.Enemy );
				cidList.Add( battleParam.cid );
			}
		}
	}

	/// <summary>
	/// Rebuilds _enemeis. In PVP it also replaces the waves with a fixed three-wave layout.
	/// </summary>
	public void CreateBattleParam()
	{
		_enemeis.Clear();

        if( BattleSettingManager.Instance.PVP )
        {
            // The loop replaces these defaults and _pvpIds on every wave, so only the last wave's
            // sorted hp and attack values remain.
            int[] atks = { 100, 100, 100, 100 };

            WaveInfo[] waveArray = GetWaveList();
            CompareEneset compare = new CompareEneset();

            foreach (var wave in waveArray)
            {
                System.Array.Sort(wave.enemy, compare);
                _pvpIds = new int[wave.enemy.Length];
                atks = new int[wave.enemy.Length];
                for ( int i=0; i<wave.enemy.Length; ++i )
                {
                    _pvpIds[i] = wave.enemy[i].hp;
                    atks[i] = wave.enemy[i].attack;
                }
            }

            // The first four ids fill eight slots by i % 4, giving the order 0,1,2,3,0,1,2,3.
            int[] cids = new int[8];
            int[] _atks = new int[8];
            for ( int i = 0; i < 8; ++i )
            {
                cids[i] = _pvpIds[i % 4];
                _atks[i] = atks[i % 4];
            }

            //対戦相手のパーティは自分のパーティと鏡合わせ
            //その為はMEのenemyにBattleParamとして配置することで実現する


            //CreateHero()が使えそうなのだが、敵の情報には置き換えられないので、cidから情報を持ってくるようにする
            for ( int i=0; i<cids.Length; ++i )
            {
                int cid = cids[i];
                // A non-positive id adds no param for that slot.
                if( cid <= 0 ) { continue; }

                CardInfo ci = new CardInfo();
                ci.ID = cid;
    
                heroCharaParameter h = DataManager.hero.get(cid);

                ci.idx = cid;
                ci.HP       = h.inihp;
                ci.ATK      = h.iniap;
                ci.weapons = new CardInfo.WeaponData[3];
                ci.weapons[0] = new CardInfo.WeaponData();

                ci.skillid = new int[h.ability_id.Length];

                ci.potentialLv = new int[ci.weapons.Length];

                for ( int j=0; j<h.ability_id.Length; ++j )
                {
                    ci.skillid[j] = h.ability_id[j];
                }
                // A positive attack value sets potential level 20 on all three weapons.
                if ( _atks[i] > 0 )
                {
                    for ( int j=0; j<ci.weapons.Length; ++j )
                    {
                        ci.potentialLv[j] = 20;
                    }
                }

                if( h != null )
                {
                    // Example: maxhp 1000, limit_break 2, limit_break_bonus_hp 50, and a level 10
                    // above maxlv with limithp 20 give HP 1000 + 100 + 200 = 1300.
                    ci.lv = h.maxlv + h.limit_break * heroCharaParameter.kLimitBreakBonusLV;
                }

                ci.HP  = h.maxhp + h.limit_break * h.limit_break_bonus_hp;
                ci.ATK = h.maxap + h.limit_break * h.limit_break_bonus_atk;
                ci.HP += (ci.lv - h.maxlv) * h.limithp;
                ci.ATK+= (ci.lv - h.maxlv) * h.limitap;

                var param = new BattleParam();
                param.CreateHero(null, ci, true);

                param.isHero = false; // Heroだと色々チェックされるので、一応falseにして扱う

                // Attackers use Near and Shooters use Around. Riders use HitAndAway unless any of
                // their ability effects is an attack, which switches them to Near. Other job types
                // keep the default from CreateHero.
                switch (param.jobType)
                {
                    case JobType.Attacker:
                        param.aiType = AIType.Near;
                        break;
                    case JobType.Rider:
                        param.aiType = AIType.HitAndAway;
                        foreach (var ability in param.AbilityInfos)
                        {
                            foreach (var effect in ability.Param.Effects)
                            {
                                if (effect != null && effect.ability_effect_type.IsAttack())
                                {
                                    param.aiType = AIType.Near;
                                }
                            }
                        }
                        break;
                    case JobType.Shooter:
                        param.aiType = AIType.Around;
                        break;
                }


                _enemeis.Add( param );
            }

            //生成データを配る
            _eneset.wave = new WaveInfo[3];
            // The PVP waves take _enemeis in order: entries 0 and 1 form wave 1, entries 2 and 3
            // form wave 2, and entries 4 to 7 form wave 3.
            _eneset.wave[0] = new WaveInfo();
            _eneset.wave[0].enemy = new EnemyInfo[2];
            for( int i=0; i<2; ++i )
            {
                EnemyInfo info = new EnemyInfo();
                switch (_enemeis[i].jobType)
                {
                    case JobType.Attacker:
                        info.px = 1;
                        break;
                    case JobType.Rider:
                        info.px = 1;
                        break;
                    case JobType.Shooter:
                        info.px = 0;
                        break;
                }
                // Melee jobs use column 1 and Shooters column 0. Lanes 1 and 2 are used here, with
                // waits 0 and 1 staggering the spawns.
                info.pz = i + 1;
                info.advent = 1;
                info.hp = 100;
                info.attack = 100;
                info.wait = i;
                info.boss_flag = BossFlag.Middle;
                _enemeis[i].bossFlag = BossFlag.Middle;
                _eneset.wave[0].enemy[i] = info;
            }
            _eneset.wave[1] = new WaveInfo();
            _eneset.wave[1].enemy = new EnemyInfo[2];
            for (int i = 0; i < 2; ++i)
            {
                EnemyInfo info = new EnemyInfo();
                switch (_enemeis[2 + i].jobType)
                {
                    case JobType.Attacker:
                        info.px = 1;
                        break;
                    case JobType.Rider:
                        info.px = 1;
                        break;
                    case JobType.Shooter:
                        info.px = 0;
                        break;
                }
                info.pz = i + 1;
                info.advent = 1;
                info.hp = 100;
                info.attack = 100;
                info.wait = i;
                info.boss_flag = BossFlag.Middle;
                _enemeis[2 + i].bossFlag = BossFlag.Middle;
                _eneset.wave[1].enemy[i] = info;
            }
            _eneset.wave[2] = new WaveInfo();
            _eneset.wave[2].enemy = new EnemyInfo[4];
            for (int i = 0; i < 4; ++i)
            {
                EnemyInfo info = new EnemyInfo();
                switch (_enemeis[4 + i].jobType)
                {
                    case JobType.Attacker:
                        info.px = 1;
                        break;
                    case JobType.Rider:
                        info.px = 1;
                        break;
                    case JobType.Shooter:
                        info.px = 0;
                        break;
                }
                info.pz = i;
                // Wave 3 fills lanes 0 to 3 and spawns immediately.
                info.advent = 2;
                info.hp = 100;
                info.attack = 100;
                info.boss_flag = BossFlag.Middle;
                _enemeis[4 + i].bossFlag = BossFlag.Middle;
                _eneset.wave[2].enemy[i] = info;
            }
        }
        else
        {
            WaveInfo[] waveArray = GetWaveList();

            CompareEneset compare = new CompareEneset();

            foreach (var wave in waveArray)
            {
                System.Array.Sort(wave.enemy, compare);

                foreach (var info in wave.enemy)
                {
                    // When the bridge reports a continue, the param takes its saved status from
                    // the bridge and the continue flag is raised.
                    if( GreatBattle.TransitionManager.GetInstance().isBattle )
                    {             
                        var battle = GreatBattle.BattleManagerBridge.GetInstance();
                        if ( battle.IsContinue() )
                        {               
                            _isContinue = true; // コンティニューフラグ
                            BattleParam param = new BattleParam();
                            param.CreateEnemy(info);
                            battle.SetEnemyStatus( param );                       
                            _enemeis.Add( param );
                            continue;
                        }
                    }

                    BattleParam param2 = new BattleParam();
                    param2.CreateEnemy(info);
                    _enemeis.Add( param2 );                                          
                }
            }
        }

        // シーフ生成情報の登録
        var thiefInfo = CreateThiefInfo();
        // The thief param goes after all wave params, so its cid is included in
        // RequestAssetBundle.
        var thiefParam = CreateThiefParam( thiefInfo );
        _enemeis.Add(thiefParam);
	}

    /// <summary>
    /// Serializable, so the inspector can store the 36 slots.
    /// </summary>
    [System.Serializable]
    public class WarningWork
    {
        public float _time;
        public bool _flag;
        public GameObject _objNormal;
        public GameObject _objLast;      // このwaveの最後の敵が出現する位置に表示
    }

    /// <summary>
    /// Orders entries by ascending wait, then descending advent, then ascending group_id, px and
    /// pz. Example: two entries with wait 3 put advent 2 before advent 0. The spawn loop and
    /// InitWave's param matching both rely on this order.
    /// </summary>
    public class CompareEneset : IComparer<EnemyInfo>
    {
        public int Compare(EnemyInfo x, EnemyInfo y)
        {
            if (x.wait == y.wait)
            {
                if (y.advent == x.advent)
                {
                    if (x.group_id == y.group_id)
                    {
                        if (x.px == y.px)
                        {
                            return (x.pz - y.pz);
                        }
                        return (x.px - y.px);
                    }
                    return (x.group_id - y.group_id);
                }
                return (y.advent - x.advent);
            }
            return x.wait.CompareTo(y.wait);
        }
    }
}
