/*
 * Runs the sequence after a battle is won. Init disables party editing and retiring, hides the
 * main UI and plays the win effect, and that effect's callback starts CutInOut. CutInOut runs a
 * tutorial-flag step and then a step that restores the main UI and either finishes at once on a
 * square without treasure or starts the treasure countdown. Tick counts the countdown down and
 * calls ShowEffects once, and ShowEffects' last step calls Finish. Finish destroys the win effect,
 * re-enables the UI flags, clears battle state and ends with BRANCH, GOAL or NEXT.
 */
using System;
using UnityEngine;

namespace GreatBattle
{
    public class BattleWinPhase : Phase
    {
        // ---------------------------------------------------------
        public const string BRANCH = "branch";
        /// <summary>
        /// With BRANCH, these are the labels Finish passes to End, chosen in the order branch,
        /// goal, then next.
        /// </summary>
        public const string GOAL = "goal";
        public const string NEXT = "next";

        // ---------------------------------------------------------
        // variable
        // ---------------------------------------------------------
        EffectView _view       = null;
        /// <summary>
        /// Set by the treasure step of CutInOut; until then Tick does not touch _waitTime.
        /// </summary>
        bool       _isShowEffectStart;
        /// <summary>
        /// Keeps ShowEffects to one call, since _waitTime stays negative on every later Tick.
        /// </summary>
        bool       _isShowEffectFinish;
        /// <summary>
        /// Seconds left before the treasure effects; with treasureWaitTime 1.5 at 60 frames per
        /// second, ShowEffects runs about 90 ticks after the treasure step.
        /// </summary>
        float      _waitTime   = 0;

        //-------------------------------------------
        // メソッド
        //-------------------------------------------
        // ---------------------------------------------------------
        public BattleWinPhase() // ctor
        {
        }

        // ---------------------------------------------------------
        // Phase.
        public override void Init()
        {
            base.Init();
            // Reset here so that an instance entered again plays the treasure delay again.
            _isShowEffectStart  = false;
            _isShowEffectFinish = false;
            _waitTime           = MetaDataManager.GetInstance().setting.treasureWaitTime;

            // Disable other UI.
            GetPlayer().partyEditEnabled = false;
            GetPlayer().retireEnabled    = false;

            ViewManager.GetInstance().HideGreatBattleMainUI();

            // CutInOut is started only by the win effect's completion callback, so the UI stays
            // hidden until the effect calls back.
            GameObject effectObj = EffectView.PlayEffect(ResourceManager.Prefab.WinBattle,
                                                         () => {
                                                             CutInOut();
                                                         },
                                                         String.Empty);

            // Kept so Finish can destroy the effect; Finish reads it without a null check, so Init
            // must run before each Finish.
            _view = effectObj.GetComponentInChildren<EffectView>();
        }

        // --------------------------------------------------------
        public override void Tick()
        {
            base.Tick();
            // 演出を遅延させる。
            if (_isShowEffectStart == true)
            {
                _waitTime -= Time.deltaTime;
                // The delay is measured from the treasure step, not from Init, because the
                // decrement sits inside the start check.
                if (_isShowEffectFinish == false && _waitTime < 0)
                {
                    ShowEffects();
                    _isShowEffectFinish = true;
                }
            }
        }

        // --------------------------------------------------------
        void CutInOut()
        {
            // Each step hands on with caller.Finish(processPool), so the treasure step runs only
            // after the tutorial step's callback.
            SerialProcessPool processPool = new SerialProcessPool();
            // チュートリアルを表示。
            processPool.Register(
                (caller) =>
                {
                    ShowTutorial(
                        () =>
                        {
                            // Called from the tutorial callback, so when the flag has to be stored
                            // the next step waits for the server reply.
                            caller.Finish(processPool);
                        });
                },
                null);
            // 各種Viewの制御、財宝取得。
            processPool.Register(
                (caller) =>
                {
                    Player player = GetPlayer();
                    // Resume other UI.
                    ViewManager.GetInstance().ShowGreatBattleMainUI();
                    ViewManager.GetInstance().SetMapHintsEnable(false, 0f);
                    
                    // 財宝のない場所に止まった場合は終了する。
                    if (player.square.treasureId == 0)
                    {
                        Finish();
                        return;
                    }
                    // The empty callback means the treasure effect is not awaited; only the timer
                    // in Tick controls when ShowEffects runs.
                    player.square.GotTreasure(
                        () =>
                        {
                        });
                    _isShowEffectStart = true;
                    caller.Finish(processPool);
                }, null);
            processPool.Flush();
        }

        // --------------------------------------------------------
        void ShowEffects()
        {
            SerialProcessPool processPool = new SerialProcessPool();
            // The pool goes to GetTreasure before the Finish step is registered, so anything it
            // registers comes before Finish.
            GetTreasure(processPool, true);
            // これは必ず呼ぶ。そうしないとシーケンスが止まる。
            processPool.Register(
                (caller) =>
                {
                    Finish();
                }, null);
            processPool.Flush();
        }

        // --------------------------------------------------------
        void Finish()
        {
            // _view is null after this, so Finish must run only once per Init.
            _view.Destroy();
            _view = null;
            // Enable other UI.
            GetPlayer().partyEditEnabled = true;
            GetPlayer().retireEnabled    = true;

            Player player = GetPlayer();
            ViewManager.GetInstance().FlattenSquare(player.square);

            BattleManagerBridge.GetInstance().ClearEnemyStatus();
            GlobalAnimationManager.GetInstance().Clear(
                GlobalAnimationManager.BEGIN_BATTLE);
            GlobalAnimationManager.GetInstance().Clear(
                GlobalAnimationManager.BEGIN_BATTLE_INFO_VIEW);

            // Branch comes before goal: a branch square with 2 moves left gives BRANCH, and with 0
            // moves left it falls through to the goal check.
            if (player.HasBranch() && player.remainedMoveCount > 0)
            {
                End(BRANCH);
            }
            else if (player.IsGoal())
            {
                End(GOAL);
            }
            else
            {
                End(NEXT);
            }
        }

        //---------------------------
        // 戦場のチュートリアル
        //---------------------------
        void ShowTutorial(Action callback)
        {
            // When the guide flag is already set, the callback runs at once; otherwise it runs
            // after updateUserFlag replies.
            if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE3))
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
            }
            else
            {
                DataManager.accessor.updateUserFlag(
                    (res) =>
                    {
                        if (this == null)
                        {
                            return;
                        }
                        if (callback != null)
                        {
                            callback.Invoke();
                        }
                    },
                    USER_FLAGS.READ_GREATBATTLE_GUIDE3
                );
            }
        }
    }
}
