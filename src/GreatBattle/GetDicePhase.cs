/*
 * Handles a stop on a dice square. Init posts the entry request, and in one pool step it starts
 * the square's GotDice effect and plays the dice event effect with its text. Three flags record
 * request success, the end of the event effect and the GotDice callback. Tick waits for all three,
 * applies the last response to the player, ends with ENEMY, BRANCH, GOAL or FINISH, and flattens
 * the square.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
    public class GetDicePhase : Phase
    {
        // ---------------------------------------------------------
        public const string ENEMY    = "enemy";
        public const string BRANCH   = "branch";
        public const string GOAL     = "goal";
        public const string FINISH   = "finish";

        /// <summary>
        /// Set by SendRequest's callback, which runs only on a successful reply.
        /// </summary>
        bool _isConnectEnd;
        /// <summary>
        /// Set when the event effect calls back.
        /// </summary>
        bool _isMotionEnd;
        /// <summary>
        /// Set by the square's GotDice callback.
        /// </summary>
        bool _isEffectEnd;

        // ---------------------------------------------------------
        // Implementation.
        // ---------------------------------------------------------
        public GetDicePhase()
        {
        }

        // ---------------------------------------------------------
        // Phase.
        public override void Init()
        {
            base.Init();
            Board board = GetBoard();
            Player player = GetPlayer();
            _isConnectEnd = false;
            _isMotionEnd = false;
            _isEffectEnd = false;
            // The request is sent before the effects start, so the reply and the effects run at
            // the same time.
            SendRequest(() => { _isConnectEnd = true; });
            SerialProcessPool processPool = new SerialProcessPool();

            // 初期化
            processPool.Register(
                (caller) =>
                {
                    player.square.GotDice(() => { _isEffectEnd = true; });
                    string effect = ResourceManager.Prefab.RandomEventDice;
                    GameObject effectObj = EffectView.PlayEffect(effect, () =>
                    {
                        Sound.SE.PlaySE("SE_GBT_RESULT_SHINE_01", null);
                        Vector3 from = ViewManager.
                            GetInstance().GetPlayerPiecePositionGUI(true);
                        Vector3 to = ViewManager.
                            GetInstance().GetDicePosition();
                        GreatBattleTokenEffectView.Create(from, to, () =>
                        {
                            ViewManager.GetInstance().DiceGetEffect();
                        });
                        // Set as soon as the token effect is created, without waiting for its
                        // DiceGetEffect callback.
                        _isMotionEnd = true;
                    }, String.Empty);
                    // The count goes into the label, so a diceNum of 3 gives "サイコロを3個獲得".
                    effectObj.GetComponent<GreatBattleShowEventRevenantParam>().
                        SetText("サイコロを" + player.square.diceNum + "個獲得");
                },
                null);
            processPool.Flush();
        }

        // --------------------------------------------------------
        public override void Tick()
        {
            base.Tick();
            // A failed request never sets _isConnectEnd, so Tick keeps waiting here.
            if (_isConnectEnd == false ||
                _isMotionEnd == false||
                _isEffectEnd == false)
            {
                return;
            }
            // Applied only after all three flags are set, so the player state reflects the reply
            // before the exit label is chosen.
            MetaDataManager.GetInstance().lastResponse.Apply(this.GetPlayer());

            Player player = GetPlayer();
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

            // Flattening happens after End is called, both in the view and on the square.
            ViewManager.GetInstance().FlattenSquare(player.square);
            player.square.Flatten();
        }

        private void SendRequest(Action callback)
        {
            SequenceManager.ShowProgressIcon(true);
            DataManager.accessor.postGreatBattleEntry(GetPlayer().square.id, 
                delegate(Dictionary<string, object> result, DP_RESULT res) 
                {
                // The icon is hidden before the error check, so it also goes away when the request
                // fails.
                SequenceManager.ShowProgressIcon(false);
                if (CheckErrors(res))
                {
                    return;
                }
                // The callback is not null-checked, so callers must pass one.
                callback.Invoke();
            });
        }
    }
} // namespace GreatBattle
