/*
 * Handles a stop on a treasure square. The first Tick starts the square's GotTreasure, posts the
 * entry request and sets _isConnect so neither runs again. A successful reply sets
 * _isShowEffectStart. ShowEffects runs once after _waitTime has passed, and its last pool step
 * calls EndTreasure, which flattens the square and ends with EVENT, BRANCH, GOAL or FINISH.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GreatBattle
{
    public class GetTreasurePhase : Phase
    {
        // ---------------------------------------------------------
        public const string EVENT = "event";
        public const string ENEMY = "enemy";
        public const string BRANCH = "branch";
        public const string GOAL = "goal";
        public const string FINISH = "finish";

        // ---------------------------------------------------------
        // variable
        // ---------------------------------------------------------
        bool _isShowEffectStart;
        bool _isShowEffectFinish;
        bool _isConnect;
        /// <summary>
        /// Counts down from the first Tick, not from the reply. With treasureWaitTime 1.0 and a
        /// reply after 1.5 s, the effects start on the first Tick after the reply.
        /// </summary>
        float _waitTime;

        // ---------------------------------------------------------
        // Implementation.
        // ---------------------------------------------------------
        public GetTreasurePhase()
        {
        }

        // ---------------------------------------------------------
        // Phase.
        public override void Init()
        {
            base.Init();
            _isConnect = false;
            _isShowEffectStart = false;
            _isShowEffectFinish = false;
            _waitTime = MetaDataManager.GetInstance().setting.treasureWaitTime;
        }

        // --------------------------------------------------------
        public override void Tick()
        {
            base.Tick();
            if(_isConnect == false)
            {
                Player player = GetPlayer();
                player.square.GotTreasure(() =>
                {
                });

                DataManager.accessor.postGreatBattleEntry(GetPlayer().square.id,
                    delegate(Dictionary<string, object> result, DP_RESULT res)
                {
                    if (CheckErrors(res))
                    {
                        // On an error the start flag stays false, so ShowEffects never runs and
                        // the phase does not end.
                        return;
                    }
                    _isShowEffectStart = true;
                });
                _isConnect = true;
            }

            // 演出を遅延させる。
            _waitTime -= Time.deltaTime;
            // The finish flag keeps ShowEffects to one call, since _waitTime keeps falling below
            // zero.
            if(_isShowEffectStart == true
                && _isShowEffectFinish == false
                && _waitTime < 0)
            {
                ShowEffects();
                _isShowEffectFinish = true;
            }
        }

        // --------------------------------------------------------
        void ShowEffects()
        {
            SerialProcessPool processPool = new SerialProcessPool();
            // Passes false here where BattleWinPhase passes true, and EndTreasure is registered
            // after whatever GetTreasure adds.
            GetTreasure(processPool, false);
            processPool.Register((caller) => {
                EndTreasure();
            }, null);
            processPool.Flush();
        }

        // --------------------------------------------------------
        void EndTreasure()
        {
            Player player = GetPlayer();
            ViewManager.GetInstance().FlattenSquare(player.square);
            // The first match wins, in the order event, branch, goal, finish.
            if (player.HasEvent())
            {
                End(EVENT);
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
    }
} // namespace GreatBattle
