/*
 * Runs the scripted battle tutorials as a sequence of State values, each registered on a
 * StateMachine in SetupState with a setup delegate, a per-frame check delegate and sometimes a
 * third delegate that undoes the state's settings. Awake builds the machine and registers the
 * states only when TutorialManager reports a tutorial. Start then adds the tutorial party through
 * PlayerManager and picks the first state of the route that matches the current tutorial step
 * (WaitA_1_1, WaitB_1_1, WaitC_1_1 or WaitD_1_1). Update ticks the machine every frame unless the
 * battle is being skipped. States steer the battle mostly through flags on BattleTutorialManager
 * (touch, summon, AI pause, wave stop) and through PanelTutorialDialog, which plays chapters of a
 * drama text asset loaded for each route; OnTapGUI clears the panel and releases a "UserInput"
 * hold so a held drama event can resume.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class SeqBattleTutorial : MonoBehaviour
{
    /// <summary>
    /// Root of the battle UI; it parents the tutorial panel, and its y scale converts world-space
    /// UI positions into the panel's coordinates, so it must be assigned before any route starts.
    /// </summary>
    public Transform _uiRoot = null;

    /// <summary>
    /// Created in Awake with State.None as its start state; only the states registered in
    /// SetupState have behaviour.
    /// </summary>
    private StateMachine<State> _stateMachine = null;
    /// <summary>
    /// Replaced by CreateTutorialDialog at the start of each route; OnTapGUI and Update treat null
    /// as "no panel yet".
    /// </summary>
    private PanelTutorialDialog _panelTutorial = null;				// チュートリアル用UI
    /// <summary>
    /// Drama script for the current route, set by LoadDrama; StartDrama reads its text, so
    /// LoadDrama must run first.
    /// </summary>
    private TextAsset		_drama			= null;					// ドラマ
    /// <summary>
    /// Reason the drama is held; OnTapGUI releases the hold only when this equals "UserInput".
    /// </summary>
    private string			_holdCommand	= null;
    /// <summary>
    /// Touch target over the end line created by DisableInputExcept("Endline") and destroyed by the
    /// WaitB_2_2 check.
    /// </summary>
    private GameObject		_endlineCollision = null;
    /// <summary>
    /// Exists only while RouletteB_3 is active; its third delegate, or Update when the battle is
    /// skipped, destroys it and nulls the field.
    /// </summary>
    private Roulette		_roulette		  = null;
    /// <summary>
    /// Wave time saved by StopWave(true) and handed back to EnemyManager by StopWave(false); it
    /// stays 0 until the first stop.
    /// </summary>
    private float			_waveElapsed      = 0.0f;
    /// <summary>
    /// Touch block for enemy selection, added once to the _nullBattleInfo object and reused on
    /// later calls.
    /// </summary>
    private BoxCollider		_collider         = null;

    // 状態
    private enum State
    {
        /// <summary>
        /// Starting state of the machine; Start moves on to the first state of a route.
        /// </summary>
        None = 0,


        // Wave1
        WaitA_1_1,			// デモバトル・準備
        WaitA_1_2,			// デモバトル・開始
        WaitA_1_3,			// +10秒待つ
        DramaA_1_1,			// ドラマA:WaveごとのSummonバトルの解説
        WaitA_1_4,			// 英雄超覚醒解説
        WaitA_1_5,			// +4.5秒待つ
        DramaA_1_2,			// ドラマA:英雄超覚醒の解説
        WaitA_1_6,			// シンゴサモン
        DramaA_1_3,			// ドラマA:シンゴサモンのまとめ

        WaitA_1_7,			// ナルカサモン
        DramaA_1_4,			// ドラマA:ナギササモンのまとめ

        WaitA_1_8,			// リザサモン
        DramaA_1_5,			// ドラマA:リザサモンのまとめ

        WaitA_1_9,			// レイナサモン

        EndA,				// Ende	


        // Wave2
        WaitB_1_1,			// Pause再開
        WaitB_1_2,			// Wave-1終了待ち
        WaitB_1_3,			// +0.5秒待つ
        DramaB_1_1,			// 敵グループ解説

        ActionB_1_1,		// 主人公D&D指示
        ActionB_1_2,		// 主人公D&D解説
        ActionB_1_3,		// 攻撃対象指示


        WaitB_1_4,			// 敵撃破
        DramaB_1_2,			// 後衛攻撃とポイント獲得

        WaitB_1_5,			// Point待ち
        DramaB_1_3,			// 近接戦の解説

        WaitB_1_6,			// Wave2撃破
        WaitB_2_1,			// +0.5秒
        DramaB_2_1,			// Wave3敵紹介

        WaitB_2_2,			// 外壁レーン点滅まち
        DramaB_2_2,			// 外壁レーン読み上げ

        WaitB_2_3,			// 敵撃破
        WaitB_2_4,			// ドラマ終了、外壁カット

        WaitB_3_1,			// ドラマ用に敵を近接AIに移す
        DramaB_3_1,			// 行動順加算

        RouletteB_3,		// ルーレット開始

        DramaB_3_2,			// 攻撃力低下がかかった主人公を攻撃せよ
        ActionB_3,			// 主人公を攻撃

        DramaB_3_3,			// バディ解説


        WaitB_3_2,			// 絆ボタン解説
        DramaB_3_4,			// 絆解説2

        WaitB_3_3,			// 絆カットイン待ち
        WaitB_3_4,			// Point獲得
        WaitB_3_5,			// +0.5秒
        WaitB_3_6,			// Wave3終了

        DramaB_3_6,			// Wave3終了

        EndB,

        // Wave1ルートのContinue
        ContinueB_1,		// 倒す攻撃のドラマサンプル
        ContinueB_2,		// 倒す攻撃終了まち
        ContinueB_3,		// 倒す攻撃終了後に切り替えて再開

        // Wave3ルートのチュートリアルバトル切り替え
        WaitC_1_1,
        WaitC_1_2,
        WaitC_1_3,
        DramaC_1_1,
        ActionC_1_1,
        ActionC_1_2,
        ActionC_1_3,
        WaitC_1_4,
        WaitC_1_5,
        DramaC_1_2,
        WaitC_1_6,

        WaitC_2_1,
        DramaC_2_1,
        ActionC_2_1,
        ActionC_2_2,
        ActionC_2_3,
        WaitC_2_2,
        DramaC_2_2,
        WaitC_2_3,

        WaitC_3_1,
        DramaC_3_1,
        ActionC_3_1,
        ActionC_3_2,
        ActionC_3_3,
        WaitC_3_2,
        DramaC_3_2,
        WaitC_3_3,

        WaitC_4_1,
        DramaC_4_1,
        WaitC_4_2,
        WaitC_4_3,
        DramaC_4_2,

        EndC,


        // チュートリアルバトル後半
        WaitD_1_1,

        WaitD_1_2,

        WaitD_1_3,
        WaitD_1_4,
        DramaD_1_1,

        WaitD_1_5,
        WaitD_1_6,

        DramaD_1_2,
        
        WaitD_2_1,
        WaitD_2_2,
        DramaD_2_1,

        WaitD_2_3,
        WaitD_2_4,
        WaitD_2_5,

        DramaD_2_2,

        EndD,
    }

    /// <summary>
    /// Command names that SequenceCommand matches by their exact member name.
    /// </summary>
    private enum TutorialCommand
    {
        /// <summary>
        /// Result for any string that is not a member name; no case handles it, so the command does
        /// nothing.
        /// </summary>
        Error = -1,
        // Panelに対する指示
        Clear = 0, 
        HidePanel,
        HidePointer,
        HideFinger,
		DisableTouchBlock,

        // ポーズON/OFF
        PauseOn,
        PauseOff,

        Max
    }

    /// <summary>
    /// Keywords shared by SetFingerIcon, SetPointerIcon and DisableInputExcept; each method handles
    /// only some of them and leaves the rest at its defaults.
    /// </summary>
    private enum PointCommand
    {
        Error = -1,
        // Panelに対する指示
        SelectHero = 0,
        SelectShingo,
        SelectNagisa,
        SelectEnemy,
        BattlePoint,
        SummonShingo,
        SummonRiza,
        Summon,
        Endline,
        Auto,
        Musou,
        Max
    }

    /// <summary>
    /// Runs before Start, so the machine exists and the states are registered before Start picks
    /// the first one.
    /// </summary>
    private void Awake()
    {
        _stateMachine = new StateMachine<State>(State.None, this.ToString());
        // Outside the tutorial, no states are registered and the machine stays in State.None.
        if (!TutorialManager.IsTutorial())
        {
            return;
        }
        SetupState();
    }

    private void Start()
    {
		// The step selects both the party that is created and the route's first state; any other
		// step leaves the party alone and the skip message empty.
		TutorialManager.Step step = TutorialManager.GetCurrentTutorialStep();
        string text = string.Empty;
        switch (step)
        {
            case TutorialManager.Step.Prologue:
                // Arguments follow AddPlayer: live ID, hero ID, HP, ATK, weapon ID; live IDs 3 to
                // 6 are the ones summoned in WaitA_1_6 to WaitA_1_9.
                AddPlayer(3, 3050, 7600, 600, 61014);
                AddPlayer(4, 4002, 6620, 750, 51005);
                AddPlayer(5, 2033, 6200, 850, 31028);
                AddPlayer(6, 2012, 7300, 1200, 11020);
				text = "デモバトルをスキップしますか？";
                _stateMachine.SetNextState(State.WaitA_1_1);
                break;
            case TutorialManager.Step.End_B:
                // The later routes use live ID 1 as the party member that the drag and target
                // states check for the B route.
                AddPlayer(1, 3060, 845, 119, 11000);
				text = "このチュートリアルバトルでは\n" +
						"キャラクターの動かし方などの\n" +
						"基本操作の説明をしています。\n\n" +
						"本当にスキップしますか？";
                _stateMachine.SetNextState(State.WaitB_1_1);
                break;
            case TutorialManager.Step.QuestBtl_03:
                // Live IDs 3 and 2 are the members that the C route unlocks with SetEnableCharaAI
                // and checks in its Action states.
                AddPlayer(1, 3060, 845, 119, 11000);
                AddPlayer(3, 2075, 528, 117, 41000);
                AddPlayer(2, 2002, 310, 145, 51000);
				text = "このチュートリアルバトルでは\n" +
						"キャラクターの持つバトル特性である\n" +
						"「アタッカー、ライダー、シューター」の\n" +
						"特徴を説明をしています。\n\n" +
						"本当にスキップしますか？";
                _stateMachine.SetNextState(State.WaitC_1_1);
                break;
            case TutorialManager.Step.QuestBtl_04:
                AddPlayer(1, 3060, 845, 119, 11000);
                AddPlayer(3, 2075, 528, 117, 41000);
                AddPlayer(2, 2002, 310, 145, 51000);
                // Only this route adds a helper; WaitD_1_5 waits for it to be active when one
                // exists.
                AddHelper(2052, 3670, 591, 12025);
				text = "このチュートリアルバトルでは\n" +
						"サポートキャラの特徴や\n" +
						"“英雄覚醒”と呼ばれる特別な効果の\n" +
						"説明をしています。\n\n" +
						"本当にスキップしますか？";
                _stateMachine.SetNextState(State.WaitD_1_1);
                break;
            default:
                break;
        }

		// The skip confirmation text is set for every step, as string.Empty when no case matched.
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SkipTutorialMessage = text;
    }

    /// <summary>
    /// Registers every state's delegates; the parameterless SetNextState advances the flow, while
    /// ContinueB_3 and Continue() jump to named states.
    /// </summary>
    private void SetupState()
    {
        // Demo route setup: marks the battle as a demo, hides the summon gauge, the wave display,
        // the fast button and the treasure info, and blocks touch and the roulette before loading
        // drama 1.
        _stateMachine.Add(State.WaitA_1_1, () =>
            {
                BattleTutorialManager.Instance.IsDemoBattle = true;
                BattleSettingManager.Instance.SetDemoBattle();
                BattleTutorialManager.Instance.IsRouletteDisable = true;
				InterfaceManager.Instance.GetSummonGauge().gameObject.SetActive(false);
				InterfaceManager.Instance.GetBattleGUI().SetDispWave(false);

                BattleTutorialManager.Instance.IsTouchDisable = true;
                GameObject fastButton = InterfaceManager.Instance.GetBattleGUI()._fastButton;
                fastButton.SetActive(false);

                TreasureInfo treasureInfo = InterfaceManager.Instance.GetTreasureInfo();
                treasureInfo.gameObject.SetActive(false);

				CreateTutorialDialog();
				SetTutorialUI(false);
                LoadDrama(1);
            },
            () =>
            {
                // Waits until BattleManager reports battle time, so the first wave is under way
                // before auto play starts.
                if (BattleManager.Instance.IsBattleTime())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitA_1_2, () =>
            {
                // Auto play drives the party for the whole demo.
                PlayerManager.Instance.SetAutoPlay(true);
                InterfaceManager.Instance.GetBattleGUI().SetDemoBattle();
            },
            () =>
            {
                // Leaves once the wave interval is over, so the next wait counts from the moment a
                // wave is in play.
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitA_1_3, null,
            () =>
            {
                // Gives the demo battle more than 10 units of the state machine's Time before the
                // first drama chapter.
                if (_stateMachine.Time > 10.0f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaA_1_1, () =>
            {
                StartDrama("1");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitA_1_4, () =>
            {
                // Fades the ability UI and fires the musou at once; the check below moves on at
                // the next update.
                InterfaceManager.Instance.GetBattleGUI().SetAbilityFade(true);
                MusouManager.Instance.UseMusou();
            },
            () =>
            {
                _stateMachine.SetNextState();
            });

        _stateMachine.Add(State.WaitA_1_5, null,
            () =>
            {
                // Leaves time for the musou effect (more than 4.5) before chapter 2 pauses the
                // game.
                if (_stateMachine.Time > 4.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaA_1_2, () =>
            {
                StartDrama("2");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitA_1_6, () =>
            {
				// Grants a free summon of live character 3 and shows its cut-in; the other three
				// summon states repeat this for live IDs 4, 5 and 6.
				SingletonMonoBehaviour<SummonManager>.Instance.AddFreeSummon(CharacterManager.Instance.GetLive(3));
				InterfaceManager.Instance.StartSummonCutIn(CharacterManager.Instance.GetLive(3), false);
			},
            () =>
            {
				// Also moves on when every enemy is gone, so the sequence cannot stall on a cut-in
				// that will not finish.
				if(InterfaceManager.Instance.GetSummonCutIn().IsCutInEnd() ||
					IsEnemyZero())
                {
					// Clears any pointer or finger the drama left up before the next chapter
					// starts.
					OnTapGUI();
					_stateMachine.SetNextStateImmediate();
                }
            });

        _stateMachine.Add(State.DramaA_1_3, () =>
            {
                StartDrama("3");
            },
            () =>
            {
                // Unpauses when the chapter ends and uses the immediate transition so the next
                // summon follows without delay.
                WaitDrama(false, true);
            });

        _stateMachine.Add(State.WaitA_1_7, () =>
            {
				SingletonMonoBehaviour<SummonManager>.Instance.AddFreeSummon(CharacterManager.Instance.GetLive(4));
				InterfaceManager.Instance.StartSummonCutIn(CharacterManager.Instance.GetLive(4), false);
			},
            () =>
            {
				if(InterfaceManager.Instance.GetSummonCutIn().IsCutInEnd() ||
					IsEnemyZero())
                {
					OnTapGUI();
					_stateMachine.SetNextStateImmediate();
                }
            });

        _stateMachine.Add(State.DramaA_1_4, () =>
            {
                StartDrama("4");
            },
            () =>
            {
                WaitDrama(false, true);
            });

        _stateMachine.Add(State.WaitA_1_8, () =>
            {
				SingletonMonoBehaviour<SummonManager>.Instance.AddFreeSummon(CharacterManager.Instance.GetLive(5));
				InterfaceManager.Instance.StartSummonCutIn(CharacterManager.Instance.GetLive(5), false);
			},
            () =>
            {
				if(InterfaceManager.Instance.GetSummonCutIn().IsCutInEnd() ||
					IsEnemyZero())
                {
					OnTapGUI();
					_stateMachine.SetNextStateImmediate();
                }
            });

        _stateMachine.Add(State.DramaA_1_5, () =>
            {
                StartDrama("5");
            },
            () =>
            {
                WaitDrama(false, true);
            });

        _stateMachine.Add(State.WaitA_1_9, () =>
            {
				SingletonMonoBehaviour<SummonManager>.Instance.AddFreeSummon(CharacterManager.Instance.GetLive(6));
				InterfaceManager.Instance.StartSummonCutIn(CharacterManager.Instance.GetLive(6), false);
			},
            () =>
            {
				if(InterfaceManager.Instance.GetSummonCutIn().IsCutInEnd() ||
					IsEnemyZero())
                {
					OnTapGUI();
					// The last summon uses the plain transition, unlike the three before it.
					_stateMachine.SetNextState();
                }
            });

        // B route setup: new dialog with the auto button hidden, drama 2, a BattlePointManager
        // count of 4, and the roulette blocked.
        _stateMachine.Add(State.WaitB_1_1, () =>
            {
				CreateTutorialDialog();
				SetTutorialUI(false);
                LoadDrama(2);
				SingletonMonoBehaviour<BattlePointManager>.Instance.Count = 4;
                BattleTutorialManager.Instance.IsRouletteDisable = true;
            },
            () =>
            {
                if (BattleManager.Instance.IsBattleTime())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitB_1_2, () =>
            {
                // Freezes every enemy and takes control from auto play, so the player's actions
                // are the only thing that moves the battle.
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                enemies.ForEach(a => a.ForceChangeAI(AIType.Stop));
                PlayerManager.Instance.SetAutoPlay(false);
                BattleTutorialManager.Instance.IsSummonDisable = true;
                BattleTutorialManager.Instance.IsTouchDisable = true;
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitB_1_3, null,
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_1_1, () =>
            {
                // Starts the chapter without pausing, so the frozen battle keeps running behind
                // the explanation.
                StartDrama("1", false);
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.ActionB_1_1, () =>
            {
                // Touch is opened only here, for the drag the drama asks for.
                BattleTutorialManager.Instance.IsTouchDisable = false;
            },
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                // Proceeds once the drag marker has the leader selected; OnTapGUI then hides the
                // guidance and releases a held drama.
                if (InterfaceManager.Instance.GetDragMarker().ContainsSelectCharacter(leaderChara))
                {
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.ActionB_1_2, () =>
            {
                StartDrama("2");
            },
            () =>
            {
                // Keeps the game paused when the chapter ends, so nothing moves while the enemy
                // selection is set up.
                WaitDrama(true);
            });

        _stateMachine.Add(State.ActionB_1_3, () =>
            {
                // Select-enemy mode pauses AI, allows touch and blocks dragging, so the player can
                // only tap a target.
                SetSelectEnemyMode(true);
            },
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                // A non-null target means the tap landed; the mode is switched off before the
                // guidance is cleared.
                if(leaderChara._enemyTarget != null)
                {
                    SetSelectEnemyMode(false);
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitB_1_4, null,
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                // Moves on when the leader starts a near attack, or when there is no enemy left to
                // attack.
                if (leaderChara.GetBehaviorState() == BehaviorState.AttackNear ||
                    IsEnemyZero())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_1_2, () =>
            {
                StartDrama("3");   
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitB_1_5, () =>
            {
                // Freezes the wave clock while the player collects points, so the wave's time does
                // not run out during the lesson.
                StopWave(true);
            },
            () =>
            {
                // Waits until all enemies are gone before the melee chapter.
                if (IsEnemyZero())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_1_3, () =>
            {
                StartDrama("4");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitB_1_6, () =>
            {
                // Restores the wave time saved by the StopWave(true) in WaitB_1_5.
                StopWave(false);
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitB_2_1, null,
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_2_1, () =>
            {
                // Chapter 5 is played without pausing the battle.
                StartDrama("5", false);
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitB_2_2, null,
            () =>
            {
                // After more than 2.5, removes the end-line touch target created for the previous
                // chapter and clears its guidance.
                if (_stateMachine.Time > 2.5f)
                {
                    WcUtil.SafeDestroy<GameObject>(ref _endlineCollision);
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_2_2, () =>
            {
                StartDrama("6");
            },
            () =>
            {
                WaitDrama();
            },
            () =>
            {
                // Runs when leaving the state and opens touch for the fight that follows.
                BattleTutorialManager.Instance.IsTouchDisable = false;
            });

        _stateMachine.Add(State.WaitB_2_3, null,
            () =>
            {
                // The Continue route also resumes here, via ContinueB_3.
                if (IsEnemyZero())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitB_2_4, () =>
            {
                // Touch is blocked again until the next wave begins.
                BattleTutorialManager.Instance.IsTouchDisable = true;
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.ContinueB_1, null,
            () =>
            {
                // Delay of more than 2.5 after Continue() before the sample chapter.
                if (_stateMachine.Time > 2.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.ContinueB_2, () =>
            {
                // Chapter 13 is used only by the Continue route.
                StartDrama("13");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.ContinueB_3, null,
            () =>
            {
                // Returns to the enemy-clear wait of the B route instead of going on in
                // declaration order.
                _stateMachine.SetNextState(State.WaitB_2_3);
            });

        _stateMachine.Add(State.WaitB_3_1, () =>
            {
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                // Switches every enemy to near AI so the chapter can show them closing in on the
                // party.
                enemies.ForEach(a => a.ForceChangeAI(AIType.Near));
            },
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_3_1, () =>
            {
                StartDrama("7", false);
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.RouletteB_3, () =>
            {
                // Pauses AI, blocks the pause button and enables the roulette cheat flag for the
                // scripted roulette.
                BattleTutorialManager.Instance.IsPauseAI = true;
                BattleTutorialManager.Instance.IsPauseDisable = true;
                BattleTutorialManager.Instance.IsRouletteCheat = true;
                // The roulette is parented to the cut-in node of the battle GUI.
                _roulette = Roulette.Create(InterfaceManager.Instance.GetBattleGUI()._nullCutIn);
                _roulette.Initialize(0, false, 1.0f, 0.0f);
            },
            () =>
            {
                // The null check covers Update having destroyed the roulette during a skip.
                if (_roulette != null && _roulette.IsFinish())
                {
                    _stateMachine.SetNextState();
                }
            },
            () =>
            {
                // Runs when leaving: re-enables pausing and destroys the roulette, which would
                // otherwise stay on screen.
                BattleTutorialManager.Instance.IsPauseDisable = false;
                GameObject.Destroy(_roulette.gameObject);
                _roulette = null;
            }
            );

        _stateMachine.Add(State.DramaB_3_2, () =>
            {
                StartDrama("8");
            },
            () =>
            {
                WaitDrama();
            },
            () =>
            {
                // Opens touch and resumes AI so the player can order the attack the chapter asks
                // for.
                BattleTutorialManager.Instance.IsTouchDisable = false;
                BattleTutorialManager.Instance.IsPauseAI = false;
            });

        _stateMachine.Add(State.ActionB_3, null,
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                // Waits for the leader's near attack; the exit below then freezes AI and sets the
                // cut-in GUI for the next chapter.
                if (leaderChara.GetBehaviorState() == BehaviorState.AttackNear)
                {
                    _stateMachine.SetNextState();
                }
            }, () =>
            {
                BattleTutorialManager.Instance.IsPauseAI = true;

                InterfaceManager.Instance.GetBattleGUI().SetCutInGUI(false, true, true);
            }
            );

        _stateMachine.Add(State.DramaB_3_3, () =>
        {
            StartDrama("9");
        },
        () =>
        {
            WaitDrama();
        });

        _stateMachine.Add(State.WaitB_3_2, () =>
            {
                // Summon and touch are opened but flicks are blocked, and the game is paused so
                // only the panel can react.
                BattleTutorialManager.Instance.IsSummonDisable = false;
                BattleTutorialManager.Instance.IsTouchDisable = false;
                BattleTutorialManager.Instance.IsFlickDisable = true;

                BattleManager.Instance.PauseGame(true, true);
            },
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                PanelSummonChara panel = InterfaceManager.Instance.GetSummon().GetCharaPanel(leaderChara);
                // Moves on when the leader's summon panel shows its ability; the panel can be
                // null, so it is checked first.
                if (panel != null && panel.IsShowAbility)
                {
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaB_3_4, () =>
        {
            StartDrama("10");
        },
        () =>
        {
            WaitDrama();
        });

        _stateMachine.Add(State.WaitB_3_3, () =>
            {
                // Flicks are allowed again so the player can trigger the cut-in from the panel.
                BattleTutorialManager.Instance.IsFlickDisable = false;
                BattleManager.Instance.PauseGame(true, true);
            },
            () =>
            {
				// Moves on as soon as IsCutInEnd reports false, that is, once a summon cut-in is
				// in progress.
				if(!InterfaceManager.Instance.GetSummonCutIn().IsCutInEnd())
				{
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            },
            () =>
            {
                // Runs when leaving and resumes AI paused since ActionB_3.
                BattleTutorialManager.Instance.IsPauseAI = false;
            }
            );

        _stateMachine.Add(State.WaitB_3_4, null,
            () =>
            {
                List<BattlePoint> battlepoints = BattlePointManager.Instance.Points;
                // Waits until at least one battle point exists.
                if (battlepoints.Count > 0)
                {
                    _stateMachine.SetNextState();
                }
            }
            );

        _stateMachine.Add(State.WaitB_3_5, null,
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            }
            );

        _stateMachine.Add(State.WaitB_3_6, () =>
            {
                // Freezes the wave clock until all enemies are defeated.
                StopWave(true);
            },
            () =>
            {
                if (IsEnemyZero())
                {
                    _stateMachine.SetNextState();
                }
            }
            );

        _stateMachine.Add(State.DramaB_3_6, () =>
        {
            StartDrama("12");
        },
        () =>
        {
            WaitDrama();
        }, () =>
        {
            // Runs when leaving the final B chapter and restores the wave time saved in WaitB_3_6.
            StopWave(false);
        }
        );

        // C route setup: new dialog with the auto button hidden and drama 3.
        _stateMachine.Add(State.WaitC_1_1, () =>
            {
				CreateTutorialDialog();
				SetTutorialUI(false);
                LoadDrama(3);
            },
            () =>
            {
                if (BattleManager.Instance.IsBattleTime())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_1_2, () =>
            {
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                enemies.ForEach(a => a.ForceChangeAI(AIType.Stop));
                // Stops the enemies and sets their repeat_type to 1.
                enemies.ForEach(a => a._enemyInfo.repeat_type = 1);
                PlayerManager.Instance.SetAutoPlay(false);
                // Turns auto play off and also stores 0 under the "BattleAutoButton" preference,
                // then refreshes the GUI to match.
                PlayerPrefs.SetInt("BattleAutoButton", 0);
                InterfaceManager.Instance.GetBattleGUI().UpdateUI(false);
                BattleTutorialManager.Instance.IsSummonDisable = true;
                BattleTutorialManager.Instance.IsTouchDisable = true;
                // Pauses the AI and turns off the body colliders of live IDs 1, 2 and 3, so no
                // party member acts or can be touched.
                SetEnableCharaAI(1, false);
                SetEnableCharaAI(2, false);
                SetEnableCharaAI(3, false);
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_1_3, null,
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_1_1, () =>
            {
                StartDrama("1", false);
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.ActionC_1_1, () =>
            {
                // Only live ID 1 is unlocked, so the drag can only select the leader.
                SetEnableCharaAI(1, true);
                BattleTutorialManager.Instance.IsTouchDisable = false;
            },
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                if (InterfaceManager.Instance.GetDragMarker().ContainsSelectCharacter(leaderChara))
                {
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.ActionC_1_2, () =>
            {
                // Chapter 10 is shared by the three drag lessons of this route.
                StartDrama("10");
            },
            () =>
            {
                WaitDrama(true);
            });
        
        _stateMachine.Add(State.ActionC_1_3, () =>
            {
                SetSelectEnemyMode(true);
            },
            () =>
            {
                CharaBehavior leaderChara = CharacterManager.Instance.GetLeader();
                if (leaderChara._enemyTarget != null)
                {
                    SetSelectEnemyMode(false);
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_1_4, () =>
            {
                // Freezes the wave clock and waits for a battle point to appear.
                StopWave(true);
            },
            () =>
            {
                List<BattlePoint> battlepoints = BattlePointManager.Instance.Points;
                if (battlepoints.Count > 0)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_1_5, null,
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        // Chapter 2 pauses the battle; WaitC_1_6 then restores the saved wave time.
        _stateMachine.Add(State.DramaC_1_2, () =>
            {
                StartDrama("2");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitC_1_6, () =>
            {
                StopWave(false);
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_2_1, () =>
            {
                // Locks all enemies and party members again before the second lesson.
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                enemies.ForEach(a => a.ForceChangeAI(AIType.Stop));
                SetEnableCharaAI(1, false);
                SetEnableCharaAI(2, false);
                SetEnableCharaAI(3, false);
            },
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_2_1, () =>
            {
                StartDrama("3", false);
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.ActionC_2_1, () =>
            {
                // Unlocks only live ID 3, which the checks below read.
                SetEnableCharaAI(3, true);
                BattleTutorialManager.Instance.IsTouchDisable = false;
            },
            () =>
            {
                CharaBehavior shingoChara = CharacterManager.Instance.GetLive(3);
                if (InterfaceManager.Instance.GetDragMarker().ContainsSelectCharacter(shingoChara))
                {
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.ActionC_2_2, () =>
            {
                StartDrama("10");
            },
            () =>
            {
                WaitDrama(true);
            });

        _stateMachine.Add(State.ActionC_2_3, () =>
            {
                SetSelectEnemyMode(true);
            },
            () =>
            {
                CharaBehavior shingoChara = CharacterManager.Instance.GetLive(3);
                if (shingoChara._enemyTarget != null)
                {
                    SetSelectEnemyMode(false);
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_2_2, () =>
            {
                StopWave(true);
            },
            () =>
            {
                if (IsEnemyZero())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_2_2, () =>
            {
                StartDrama("4");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitC_2_3, () =>
            {
                StopWave(false);
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_3_1, () =>
            {
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                enemies.ForEach(a => a.ForceChangeAI(AIType.Stop));
                SetEnableCharaAI(1, false);
                SetEnableCharaAI(2, false);
                SetEnableCharaAI(3, false);
                // Sets the shooter stop flag for the third lesson; WaitC_3_3 clears it.
                BattleTutorialManager.Instance.IsShooterStop = true;
            },
            () =>
            {
                if (_stateMachine.Time > 0.5f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_3_1, () =>
            {
                StartDrama("6", false);
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.ActionC_3_1, () =>
            {
                // Unlocks only live ID 2 for the third lesson.
                SetEnableCharaAI(2, true);
                BattleTutorialManager.Instance.IsTouchDisable = false;
            },
            () =>
            {
                CharaBehavior nagisaChara = CharacterManager.Instance.GetLive(2);
                if (InterfaceManager.Instance.GetDragMarker().ContainsSelectCharacter(nagisaChara))
                {
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.ActionC_3_2, () =>
            {
                StartDrama("10");
            },
            () =>
            {
                WaitDrama(true);
            });

        _stateMachine.Add(State.ActionC_3_3, () =>
            {
                SetSelectEnemyMode(true);
            },
            () =>
            {
                CharaBehavior nagisaChara = CharacterManager.Instance.GetLive(2);
                if (nagisaChara._enemyTarget != null)
                {
                    SetSelectEnemyMode(false);
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_3_2, () =>
            {
                StopWave(true);
            },
            () =>
            {
                if (IsEnemyZero())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_3_2, () =>
            {
                StartDrama("7");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitC_3_3, () =>
            {
                BattleTutorialManager.Instance.IsShooterStop = false;
                StopWave(false);
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitC_4_1, () =>
            {
                // Releases all three party members for a free fight.
                SetEnableCharaAI(1, true);
                SetEnableCharaAI(2, true);
                SetEnableCharaAI(3, true);
            },
            () =>
            {
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                // Waits for an active boss while the game is not paused, so the chapter does not
                // start over a pause.
                if (enemies.Any(a => a.IsBoss() && a.IsActive()) && !BattleManager.Instance.IsPause())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_4_1, () =>
            {
                // The auto button, hidden by SetTutorialUI(false), is shown for the auto play
                // lesson.
                GameObject autobutton = InterfaceManager.Instance.GetBattleGUI()._autoButton;
                autobutton.SetActive(true);
                StartDrama("8");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitC_4_2, () =>
            {
                // Pauses AI and opens touch so the player can press the auto button.
                BattleTutorialManager.Instance.IsPauseAI = true;
                BattleTutorialManager.Instance.IsTouchDisable = false;
                
            },
            () =>
            {
                // Moves on once auto play is on; the exit delegate resumes AI.
                if (PlayerManager.Instance.IsAutoPlay())
                {
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            },
            () =>
            {
                BattleTutorialManager.Instance.IsPauseAI = false;
            });

        _stateMachine.Add(State.WaitC_4_3, null,
            () =>
            {
                // Lets auto play run for more than 2.0 before the closing chapter.
                if (_stateMachine.Time > 2.0f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaC_4_2, () =>
            {
                StartDrama("9");
            },
            () =>
            {
                WaitDrama();
            },
            () =>
            {
                // Runs when leaving and unlocks summoning for the rest of the battle.
                BattleTutorialManager.Instance.IsSummonDisable = false;
            });

        _stateMachine.Add(State.WaitD_1_1, () =>
            {
                CreateTutorialDialog();
                // D route setup: new dialog with the auto button kept visible, and drama 4.
                SetTutorialUI(true);
                LoadDrama(4);
            },
            () =>
            {
                if (BattleManager.Instance.IsBattleTime())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitD_1_2, () =>
            {
                // Blocks touch, summon and musou until the lessons that need them.
                BattleTutorialManager.Instance.IsTouchDisable = true;
                BattleTutorialManager.Instance.IsSummonDisable = true;
                BattleTutorialManager.Instance.IsMusouDisable = true;
            },
            () =>
            {
                if (!EnemyManager.Instance.IsWaveInterval())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitD_1_3, () =>
            {
                // Freezes the party and waits for any player to be stunned.
                SetEnableCharaAI(1, false);
                SetEnableCharaAI(2, false);
                SetEnableCharaAI(3, false);
            },
            () =>
            {
                List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
                if (players.Any(a => a._status.IsStun()))
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitD_1_4, () =>
            {
                // Releases the party, then waits more than 0.7 before the chapter.
                SetEnableCharaAI(1, true);
                SetEnableCharaAI(2, true);
                SetEnableCharaAI(3, true);
            },
            () =>
            {
                if (_stateMachine.Time > 0.7f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaD_1_1, () =>
            {
                StartDrama("1");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitD_1_5, null,
            () =>
            {
                CharaBehavior helperChara = PlayerManager.Instance.GetHelper();
                // Waits for the helper to be active, or goes on if there is none, and also for the
                // cut-in to end.
                if (helperChara == null || helperChara.IsActive())
                {
					if(InterfaceManager.Instance.GetSummonCutIn().IsCutInEnd())
					{
						_stateMachine.SetNextState();
                    }
                }
            });

        _stateMachine.Add(State.WaitD_1_6, null,
            () =>
            {
                if (_stateMachine.Time > 2.0f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaD_1_2, () =>
            {
                StartDrama("2");
            },
            () =>
            {
                WaitDrama();
            },
            () =>
            {
                BattleTutorialManager.Instance.IsTouchDisable = false;
            });

        _stateMachine.Add(State.WaitD_2_1, null,
            () =>
            {
                // Runs every update: keeps summoning unlocked while waiting for wave 2 to leave
                // its interval.
                BattleTutorialManager.Instance.IsSummonDisable = false;
                if (EnemyManager.Instance.GetCurrentWave() == 2 &&
                    !EnemyManager.Instance.IsWaveInterval())
                {
                    // On wave 2, pauses AI and blocks touch before the musou chapter.
                    BattleTutorialManager.Instance.IsPauseAI = true;
                    BattleTutorialManager.Instance.IsTouchDisable = true;
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitD_2_2, null,
            () =>
            {
                if (_stateMachine.Time > 1.0f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaD_2_1, () =>
            {
                StartDrama("3");
            },
            () =>
            {
                WaitDrama();
            });

        _stateMachine.Add(State.WaitD_2_3, () =>
            {
                // Unlocks the musou and touch, adds PauseAnimation to the musou gauge and its
                // children, and pauses the game.
                BattleTutorialManager.Instance.IsMusouDisable = false;
                BattleTutorialManager.Instance.IsTouchDisable = false;
                PauseAnimation pauseAnimation = InterfaceManager.Instance.GetMusouGauge().gameObject.AddComponent<PauseAnimation>();
                pauseAnimation.SetIncludeChildren();
                BattleManager.Instance.PauseGame(true, true);
            },
            () =>
            {
                // Moves on as soon as the musou cut-in is in progress; touch is blocked again
                // before the guidance is cleared.
                if (!InterfaceManager.Instance.GetMusouCutIn().IsCutInEnd())
                {
                    BattleTutorialManager.Instance.IsTouchDisable = true;
                    OnTapGUI();
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitD_2_4, () =>
            {
                // Resumes AI and freezes the wave clock until the musou cut-in ends.
                BattleTutorialManager.Instance.IsPauseAI = false;
                StopWave(true);
            },
            () =>
            {
                if (InterfaceManager.Instance.GetMusouCutIn().IsCutInEnd())
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.WaitD_2_5, null,
            () =>
            {
                // Waits more than 3.0 after the cut-in before the last chapter.
                if (_stateMachine.Time > 3.0f)
                {
                    _stateMachine.SetNextState();
                }
            });

        _stateMachine.Add(State.DramaD_2_2, () =>
            {
                StartDrama("4");
            },
            () =>
            {
                WaitDrama();
            },
            () =>
            {
                // Runs when leaving the final chapter: opens touch and restores the wave time
                // saved in WaitD_2_4.
                BattleTutorialManager.Instance.IsTouchDisable = false;
                StopWave(false);
            });
    }

    /// <summary>
    /// Runs a panel or pause command named by param, which is cast to string (any other type
    /// throws).
    /// </summary>
    private void SequenceCommand(System.Object param)
    {
        string str = (string)param;
        TutorialCommand command = TutorialCommand.Error;
        try
        {
            // Enum.Parse also accepts numeric strings, so "1" parses to HidePanel; unknown names
            // and null are caught as ArgumentException and become Error.
            command = (TutorialCommand)Enum.Parse(typeof(TutorialCommand), str);
        }
        catch (ArgumentException)
        {
            command = TutorialCommand.Error;
        }

        switch (command)
        {
            // Clear does the same as a player's tap and can release a "UserInput" hold.
            case TutorialCommand.Clear:
                OnTapGUI();
                break;
            case TutorialCommand.HidePanel:
                _panelTutorial.HidePanel();
                break;
            case TutorialCommand.HidePointer:
                _panelTutorial.HidePointer();
                break;
            case TutorialCommand.HideFinger:
                _panelTutorial.HideFinger();
                break;
			case TutorialCommand.DisableTouchBlock:
				_panelTutorial.EnableTouchBlock(false);
				break;
            case TutorialCommand.PauseOn:
                // PauseOn and PauseOff toggle the battle pause the same way StartDrama and
                // WaitDrama do.
                BattleManager.Instance.PauseGame(true, true);
                break;
            case TutorialCommand.PauseOff:
                BattleManager.Instance.PauseGame(false, true);
                break;
        }
    }

    /// <summary>
    /// Places the tutorial finger on a summon panel or the musou gauge; for any other keyword the
    /// finger gets both points at zero and the TopLeft direction.
    /// </summary>
    private void SetFingerIcon(string keyword)
    {
        Vector2 fingerPos = Vector2.zero;
        Vector2 finger    = Vector2.zero;
        // Turns a UI world position into panel coordinates; for example a root y scale of 0.002
        // and an item scale of 1 give 500, so x 0.4 becomes 200.
        float   scale     = 1.0f / _uiRoot.localScale.y;
        scale /= _panelTutorial._itemsTrans.localScale.y;
        PanelTutorialDialog.PointDir pointDir = PanelTutorialDialog.PointDir.TopLeft;

        PointCommand eCommand = PointCommand.Error;
        try
        {
            eCommand = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (ArgumentException)
        {
            eCommand = PointCommand.Error;
        }

        switch(eCommand)
        {
            case PointCommand.SummonShingo:
            case PointCommand.SummonRiza:
            case PointCommand.Summon:
                CharaBehavior chara = CharacterManager.Instance.GetLeader();
                // Defaults to the leader; the two named commands pick live IDs 3 and 5.
                if (eCommand == PointCommand.SummonShingo)
                {
                    chara = CharacterManager.Instance.GetLive(3);
                }
                else if (eCommand == PointCommand.SummonRiza)
                {
                    chara = CharacterManager.Instance.GetLive(5);
                }
                PanelSummonChara panelChara = InterfaceManager.Instance.GetSummon().GetCharaPanel(chara);
                if (panelChara != null)
                {
                    Vector3 pos = panelChara.transform.position;
                    pos *= scale;
                    fingerPos = pos;
                    finger = fingerPos;
                    // The finger starts 200 units above the target it points to.
                    finger.y += 200.0f;
                }
                // The direction is set even when the panel is missing and both points stay at
                // zero.
                pointDir = PanelTutorialDialog.PointDir.BottomLeft;
                break;
            case PointCommand.Musou:
                MusouGauge gauge = InterfaceManager.Instance.GetMusouGauge();
                if (gauge != null)
                {
                    Vector3 pos = gauge.transform.position;
                    pos *= scale;
                    fingerPos = pos;
                    finger = fingerPos;
                    finger.y += 200.0f;
                }
                pointDir = PanelTutorialDialog.PointDir.BottomLeft;
                break;
        }

        _panelTutorial.SetFinger(fingerPos, finger, 1.0f, pointDir);
    }

    /// <summary>
    /// Places the tutorial pointer on a battle point, an enemy, a party panel, the end line or the
    /// auto button; unmatched keywords leave it at zero with BottomRight and the base arrow on.
    /// </summary>
    private void SetPointerIcon(string keyword)
    {
        Vector2 pointerPos = Vector2.zero;
        float scale = 1.0f / _uiRoot.localScale.y;
        scale /= _panelTutorial._itemsTrans.localScale.y;
        PanelTutorialDialog.PointDir pointDir = PanelTutorialDialog.PointDir.BottomRight;

        PointCommand eCommand = PointCommand.Error;
        try
        {
            eCommand = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (ArgumentException)
        {
            eCommand = PointCommand.Error;
        }

        bool baseArrow = true;

        switch (eCommand)
        {
            case PointCommand.BattlePoint:
                // Points at the first battle point only; with none, the pointer stays at zero but
                // the base arrow is still turned off.
                BattlePoint battlepoint = BattlePointManager.Instance.Points.FirstOrDefault();
                if (battlepoint != null)
                {
                    Vector3 pos = battlepoint.GetPosition();
                    pointerPos = CameraManager.Instance.GetPositionWorldToGui(pos);
                    pointerPos *= scale;

                    // The direction follows the world x: for example 3.5 gives BottomRight and 2.0
                    // gives BottomLeft.
                    if (pos.x > 3.0f)
                    { 
                        pointDir = PanelTutorialDialog.PointDir.BottomRight; 
                    }
                    else                
                    { 
                        pointDir = PanelTutorialDialog.PointDir.BottomLeft; 
                    }
                }
                baseArrow = false;
                break;
            case PointCommand.SelectEnemy:
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                if (enemies.Count > 0)
                {
                    // 中段を取る
                    int enemyId = 0;
                    // With one enemy, index 0 is used and nothing is changed.
                    if (enemies.Count > 1)
                    {
                        for (int i = 0; i < enemies.Count; i++)
                        {
                            // The last enemy with grid px 1 and pz 3 is taken; if none matches,
                            // index 0 is used.
                            if (enemies[i]._enemyInfo.px == 1 && enemies[i]._enemyInfo.pz == 3)
                            {
                                enemyId = i;
                            }
                            else
                            {
                                // The colliders of the other enemies are turned off, so only the
                                // pointed-at enemy can be tapped.
                                enemies[i]._bodyTransform.GetComponent<Collider>().enabled = false;
                            }
                        }
                    }

                    Vector3 pos = enemies[enemyId]._transform.position;
                    pointerPos = CameraManager.Instance.GetPositionWorldToGui(pos);
                    pointerPos *= scale;

                    // Enemies deeper than z 3.0 get a pointer from the top left, nearer ones from
                    // the bottom left.
                    if (pos.z > 3.0f)
                    {
                        pointDir = PanelTutorialDialog.PointDir.TopLeft;
                    }
                    else
                    {
                        pointDir = PanelTutorialDialog.PointDir.BottomLeft;
                    }
                }
                break;
            case PointCommand.SelectHero:
            case PointCommand.SelectShingo:
            case PointCommand.SelectNagisa:
                CharaBehavior chara = CharacterManager.Instance.GetLeader();
                if (eCommand == PointCommand.SelectShingo)
                {
                    chara = CharacterManager.Instance.GetLive(3);
                }
                else if(eCommand == PointCommand.SelectNagisa)
                {
                    chara = CharacterManager.Instance.GetLive(2);
                }
                PanelSummonChara panelChara = InterfaceManager.Instance.GetSummon().GetCharaPanel(chara);
                if (panelChara != null)
                {
                    pointerPos = panelChara.transform.position;
                    pointerPos *= scale;
                    pointDir = PanelTutorialDialog.PointDir.BottomLeft;
                }
                break;
            case PointCommand.Summon:
                // The Summon keyword points at the panel of live ID 1.
                CharaBehavior shingo = CharacterManager.Instance.GetLive(1);
                PanelSummonChara panelShingo = InterfaceManager.Instance.GetSummon().GetCharaPanel(shingo);
                if (panelShingo != null)
                {
                    pointerPos = panelShingo.transform.position;
                    pointerPos *= scale;
                    pointDir = PanelTutorialDialog.PointDir.BottomLeft;
                    baseArrow = false;
                }
                break;
            case PointCommand.Endline:
                // Aims at the midpoint of ground cells (7, 3) and (8, 3).
                Vector3 target = (GroundManager.GetPos(7, 3) + GroundManager.GetPos(8, 3)) * 0.5f;
                pointerPos = CameraManager.Instance.GetPositionWorldToGui(target);
                pointerPos *= scale;
                pointDir = PanelTutorialDialog.PointDir.BottomRight;
                baseArrow = false;
                break;
            case PointCommand.Auto:
                GameObject auto = InterfaceManager.Instance.GetBattleGUI()._autoButton;
                if (auto != null)
                {
                    pointerPos = auto.transform.position;
                    pointerPos *= scale;
                    pointDir = PanelTutorialDialog.PointDir.TopLeft;
                }
                break;

        }

        _panelTutorial.SetPointer(pointerPos, false, pointDir, baseArrow);
    }

    /// <summary>
    /// Restricts touch to one target named by keyword, through SetTouchBlockGameObject, and
    /// enlarges that target so it is easier to hit.
    /// </summary>
    private void DisableInputExcept(string keyword)
    {
        float uiScale = 1.0f / _uiRoot.localScale.y;
        uiScale /= _panelTutorial._itemsTrans.localScale.y;

        PointCommand eCommand = PointCommand.Error;
        try
        {
            eCommand = (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
        }
        catch (ArgumentException)
        {
            eCommand = PointCommand.Error;
        }

        switch (eCommand)
        {
            case PointCommand.SelectEnemy:
                List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
                if (enemies.Count > 0)
                {
                    int enemyId = 0;
                    // Picks the enemy the same way as SetPointerIcon, but leaves the other
                    // colliders alone.
                    if (enemies.Count > 1)
                    {
                        for (int i = 0; i < enemies.Count; i++)
                        {
                            if (enemies[i]._enemyInfo.px == 1 && enemies[i]._enemyInfo.pz == 3)
                            {
                                enemyId = i;
                            }
                        }
                    }
                    if (_collider == null)
                    {
                        _collider = InterfaceManager.Instance.GetBattleGUI()._nullBattleInfo.AddComponent<BoxCollider>();
                    }
                    Vector3 pos = enemies[enemyId]._transform.position;
                    // The block is centred 1.2 world units deeper than the enemy, then flattened
                    // to z 0 in GUI space.
                    pos.z += 1.2f;
                    pos = CameraManager.Instance.GetPositionWorldToGui(pos);
                    pos.z = 0.0f;
                    // A 150 by 150 square in panel units; the collider is disabled and only handed
                    // to the panel as the touch-block shape.
                    _collider.center = pos * uiScale;
                    _collider.size = new Vector3(150.0f, 150.0f, 1.0f);
                    _collider.enabled = false;
                    SetTouchBlockGameObject(_collider.gameObject);

                    // 当たり判定を２倍にする
                    CapsuleCollider cap = enemies[enemyId]._bodyTransform.GetComponent<CapsuleCollider>();
                    // Doubles the radius on each call, so two calls make it four times the
                    // original.
                    cap.radius *= 2.0f;
                }
                break;
            case PointCommand.SelectHero:
            case PointCommand.SelectShingo:
            case PointCommand.SelectNagisa:
                CharaBehavior chara = CharacterManager.Instance.GetLeader();
                if (eCommand == PointCommand.SelectShingo)
                {
                    chara = CharacterManager.Instance.GetLive(3);
                }
                else if(eCommand == PointCommand.SelectNagisa)
                {
                    chara = CharacterManager.Instance.GetLive(2);
                }
                PanelSummonChara panelChara = InterfaceManager.Instance.GetSummon().GetCharaPanel(chara);
                if (panelChara != null)
                {
                    BoxCollider col = panelChara.GetComponentInChildren<BoxCollider>();
                    // Adds 50 to the panel collider's height on each call.
                    col.size = new Vector3(col.size.x, col.size.y + 50.0f ,col.size.z);
                    SetTouchBlockGameObject(panelChara.gameObject);
                }
                break;
            case PointCommand.SummonShingo:
            case PointCommand.SummonRiza:
            case PointCommand.Summon:
                CharaBehavior chara2 = CharacterManager.Instance.GetLeader();
                if (eCommand == PointCommand.SummonShingo)
                {
                    chara2 = CharacterManager.Instance.GetLive(3);
                }
                else if (eCommand == PointCommand.SummonRiza)
                {
                    chara2 = CharacterManager.Instance.GetLive(5);
                }
                PanelSummonChara panelChara2 = InterfaceManager.Instance.GetSummon().GetCharaPanel(chara2);
                if (panelChara2 != null)
                {
                    // The plain Summon keyword keeps the panel's collider size; only the named
                    // summons grow it.
                    if (eCommand != PointCommand.Summon)
                    {
                        BoxCollider col = panelChara2.GetComponentInChildren<BoxCollider>();
                        col.size = new Vector3(col.size.x, col.size.y + 50.0f, col.size.z);
                    }
                    SetTouchBlockGameObject(panelChara2.gameObject);
                }
                break;
            case PointCommand.Endline:
                // A new object is created on every call and stored in the field; WaitB_2_2
                // destroys it.
                _endlineCollision = new GameObject("EndlineBox");
                _endlineCollision.transform.parent = InterfaceManager.Instance.GetBattleGUI()._nullCutIn.transform;
                _endlineCollision.transform.localScale = Vector3.one;
                BoxCollider col2 = _endlineCollision.AddComponent<BoxCollider>();
                // The block is 150 wide and 500 tall, centred 0.75 deeper than ground cell (8, 1).
                Vector3 target = GroundManager.GetPos(8, 1);
                target.z += 0.75f;
                target = CameraManager.Instance.GetPositionWorldToGui(target);
                col2.center = target * uiScale;
                col2.size = new Vector3(150.0f, 500.0f, 1.0f);
                SetTouchBlockGameObject(_endlineCollision);
                break;
            case PointCommand.Auto:
                GameObject auto = InterfaceManager.Instance.GetBattleGUI()._autoButton;
                if (auto != null)
                {
                    SetTouchBlockGameObject(auto.gameObject);
                }
                break;
            case PointCommand.Musou:
                MusouGauge musouGauge = InterfaceManager.Instance.GetMusouGauge();
                if (musouGauge != null)
                {
                    SetTouchBlockGameObject(musouGauge.gameObject);
                }
                break;
        }
    }

    /// <summary>
    /// ドラマ読み進めのコール
    /// </summary>
    public void OnTapGUI()
    {
        if (_panelTutorial == null)
        {
            return;
        }
        // Clears every block, panel, finger and pointer, so the next step starts with no guidance.
        _panelTutorial.EnableTouchBlock(false);
		_panelTutorial.EnableTouchBlocks(false, null, true);
        _panelTutorial.HidePanel();
        _panelTutorial.HideFinger();
        _panelTutorial.HidePointer();

        // 解除可能な保持ならば解除
        if (BattleTutorialManager.Instance.IsHolding && _holdCommand == "UserInput")
        {
            // Only a hold with the "UserInput" reason is released here; a hold with any other
            // reason stays until cleared elsewhere.
            BattleTutorialManager.Instance.IsHolding = false;
            _holdCommand = string.Empty;
            _panelTutorial.ResumeTutorialEvent();
        }
    }

    /// <summary>
    /// While IsHolding is true, WaitDrama lets the machine move on even though the drama event has
    /// not ended.
    /// </summary>
    private void HoldTutorialDrama(string cmd)
    {
        BattleTutorialManager.Instance.IsHolding = true;
        _holdCommand = cmd;
    }

    private void SetTouchBlockGameObject(GameObject obj)
    {
        if (obj != null)
        {
            // Inactive children are searched too, and only the first BoxCollider found becomes the
            // touch block; objects without one are ignored.
            BoxCollider[] col = obj.transform.GetComponentsInChildren<BoxCollider>(true);
            if (col != null && col.Length > 0)
            {
                _panelTutorial.EnableTouchBlocks(true, col[0], true);
            }
        }
    }

	private void CreateTutorialDialog()
	{
		// Each call makes a new panel under _uiRoot and replaces the reference held by the field.
		_panelTutorial = PanelTutorialDialog.Create(_uiRoot.gameObject);
		_panelTutorial.SetLayer("BattleAbilityUI");
		Animation[] anims = _panelTutorial.GetComponentsInChildren<Animation>(true);
		foreach(Animation anim in anims)
		{
			// Adds PauseAnimation to every object with an Animation, including inactive ones.
			anim.gameObject.AddComponent<PauseAnimation>();
		}
	}

	private void SetTutorialUI(bool enableAuto)
	{
		PanelBattleGUI battleGUI = InterfaceManager.Instance.GetBattleGUI();
		// The auto button follows enableAuto, while the pause button is always hidden;
		// TutorialSkip.Create adds the skip control.
		battleGUI._autoButton.SetActive(enableAuto);
		battleGUI._pauseButton.SetActive(false);
		TutorialSkip.Create();

		BattleTutorialManager.Instance.IsTutorial = true;
	}

	private void LoadDrama(int no)
	{
		// Loads "Data/Drama/Tutorial-Battle0" plus the number, so 3 gives "Tutorial-Battle03"; a
		// missing asset leaves _drama null.
		_drama = Resources.Load("Data/Drama/Tutorial-Battle0" + no) as TextAsset;
	}

	private void StartDrama(string chapter, bool pause = true)
	{
		if(pause)
		{
			// The battle is paused by default so the chapter plays over a still field.
			BattleManager.Instance.PauseGame(true, true);
		}

		_panelTutorial.LoadDramaData(_drama.text, chapter);
		_panelTutorial.StartEvent(this.gameObject, null);
		// Starts the chapter's event on this object and marks the battle drama as paused.
		BattleDramaManager.SetPauseDrama();
	}

	private void WaitDrama(bool pause = false, bool immediate = false)
	{
		// Moves on when the chapter ends or a hold is active, and sets the pause to the pause
		// argument, so by default the battle resumes.
		if(_panelTutorial.IsEnd() || BattleTutorialManager.Instance.IsHolding)
		{
			BattleManager.Instance.PauseGame(pause, true);
			if(immediate)
			{
				_stateMachine.SetNextStateImmediate();
			}
			else
			{
				_stateMachine.SetNextState();
			}
		}
	}

    private bool IsEnemyZero()
    {
        List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
        return enemies.Count == 0;
    }

    private void StopWave(bool stop)
    {
        // The flag stops the wave; the elapsed time is saved so the wave can resume from the same
        // point.
        BattleTutorialManager.Instance.IsWaveStop = stop;
        if (stop)
        {
            // For example, battle time 42.0 with a wave start of 30.0 saves 12.0, which is handed
            // back on resume.
            _waveElapsed = BattleManager.Instance.GetBattleTime() - EnemyManager.Instance.WaveStartTime;
        }
        else
        {
            // Calling this without an earlier stop hands back 0 or the time saved by the last
            // stop.
            EnemyManager.Instance.SetTutorialWaveTime(_waveElapsed);
        }
    }

    /// <summary>
    /// Pauses or resumes one party member's AI and turns its body collider on or off to match; an
    /// unknown ID does nothing.
    /// </summary>
    private void SetEnableCharaAI(int cid, bool enable)
    {
        CharaBehavior chara = CharacterManager.Instance.GetLive(cid);
        if (chara != null)
        {
            if (enable)
            {
                BattleTutorialManager.Instance.RemovePauseAIChara(chara);
            }
            else
            {
                BattleTutorialManager.Instance.AddPauseAIChara(chara);
            }
            Collider col = chara._bodyTransform.GetComponent<Collider>();
            col.enabled = enable;
        }
    }

    /// <summary>
    /// Enabling turns on the drag marker, allows touch, blocks dragging and pauses AI; disabling
    /// reverses the flags but leaves the marker on.
    /// </summary>
    private void SetSelectEnemyMode(bool enable)
    {
        if(enable)
        {
            InterfaceManager.Instance.GetDragMarker().enabled = true;
        }
        BattleTutorialManager.Instance.IsTouchDisable = !enable;
        BattleTutorialManager.Instance.IsDragDisable = enable;	// チュートリアルではドラッグしない
        BattleTutorialManager.Instance.IsPauseAI = enable;
    }

    /// <summary>
    /// Restarts the B route at its Continue sequence with auto play off and touch allowed.
    /// </summary>
    public void Continue()
    {
        PlayerManager.Instance.SetAutoPlay(false);
        BattleTutorialManager.Instance.IsTouchDisable = false;
        _stateMachine.SetNextState(State.ContinueB_1);
    }

    /// <summary>
    /// Builds the CharaInfo and CardInfo for one tutorial party member and hands them to
    /// PlayerManager.
    /// </summary>
    private void AddPlayer(int liveId, int heroId, int hp, int atk, int weaponId)
    {
        CharaInfo chara = new CharaInfo();
        chara.idx = liveId;
        chara.ID = liveId;
        // Three ability levels, all 0, and each battle-type parameter set to 100.
        chara.ability_lv = new int[3];
        chara.attacker_param = 100;
        chara.rider_param = 100;
        chara.shooter_param = 100;

        CardInfo card = new CardInfo();
        card.idx = liveId;
        card.ID = heroId;
        card.HP = hp;
        card.ATK = atk;
        // Three -1 skill IDs are the default when the hero has no abilities.
        card.skillid = new int[] { -1, -1, -1 };
        CardInfo.WeaponData wpdata = new CardInfo.WeaponData();
        wpdata.wid = weaponId;
        card.weapons = new CardInfo.WeaponData[1];
        card.weapons[0] = wpdata;

        heroCharaParameter heroParam = DataManager.hero.get(heroId);
        // The hero's ability list replaces the skills; two abilities give a two-element skillid
        // array.
        if (heroParam != null && heroParam.ability_id != null && heroParam.ability_id.Length > 0)
        {
            card.skillid = new int[heroParam.ability_id.Length];
            for (int i = 0; i < heroParam.ability_id.Length; i++)
            {
                card.skillid[i] = heroParam.ability_id[i];
            }
        }

        PlayerManager.Instance.SetTutorialPlayer(chara, card);
    }

    /// <summary>
    /// Builds a helper card with idx 100 and the hero's abilities, and registers it as an Assist
    /// helper.
    /// </summary>
    private void AddHelper(int heroId, int hp, int atk, int weaponId)
    {
        FriendInfo friend = new FriendInfo();
        CardInfo card = new CardInfo();
        card.idx = 100;
        card.ID = heroId;
        card.HP = hp;
        card.ATK = atk;
        card.skillid = new int[] { -1, -1, -1 };

        heroCharaParameter heroParam = DataManager.hero.get(heroId);

        if (heroParam != null && heroParam.ability_id != null && heroParam.ability_id.Length > 0)
        {
            card.skillid = new int[heroParam.ability_id.Length];
            for (int i = 0; i < heroParam.ability_id.Length; i++)
            {
                card.skillid[i] = heroParam.ability_id[i];
            }
        }

        friend.hero = card;
        friend.helperType = FriendInfo.HelperType.Assist;

        PlayerManager.Instance.SetTutorialHelper(friend);
    }

	private void Update()
	{
        // While skipping, the state machine is not updated.
        if (BattleTutorialManager.Instance.IsSkipBattle)
        {
            // Once the battle leaves its Battle state, hides the drama window, stops sounds, and
            // destroys the roulette and the panel if they exist.
            if (BattleManager.Instance.GetState() != BattleManager.State.Battle)
            {
                DramaWindow.Hide();
                if (_roulette != null)
                {
                    Sound.SE.StopAll();
                    GameObject.Destroy(_roulette.gameObject);
                    _roulette = null;
                }
                if (_panelTutorial != null)
                {
                    GameObject.Destroy(_panelTutorial.gameObject);
                    _panelTutorial = null;
                }
            }
        }
        else
        {
            _stateMachine.Update();
        }
	}
}
