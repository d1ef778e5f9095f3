/*
 * Handles a stop on an empty square. The first Tick after Init posts an entry for the current
 * square, and a successful reply applies the last response to the player and ends with FINISH.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace GreatBattle
{
    public class EmptySquarePhase : Phase
    {
        // ---------------------------------------------------------
        public const string FINISH = "finish";

        bool isEnd = false;

        // ---------------------------------------------------------
        // Implementation.
        // ---------------------------------------------------------
        public EmptySquarePhase()
        {
        }

        // ---------------------------------------------------------
        // Phase.
        public override void Init()
        {
            base.Init();
            isEnd = false;


            // 空マスに停まった演出などは特になし
        }

        public override void Tick()
        {
            base.Tick();

            // isEnd is set before the request, so the Ticks that run while the reply is pending do
            // not post again.
            if (isEnd)
                return;

            isEnd = true;

            DataManager.accessor.postGreatBattleEntry(this.GetPlayer().square.id,
                delegate(Dictionary<string, object> result, DP_RESULT res)
                {
                    // On an error End is never called and isEnd stays true, so the phase neither
                    // posts again nor advances.
                    if (CheckErrors(res))
                    {
                        return;
                    }

                    MetaDataManager.GetInstance().lastResponse.Apply(this.GetPlayer());

                    End(FINISH);
                }
            );
        }
    }
} // namespace GreatBattle
