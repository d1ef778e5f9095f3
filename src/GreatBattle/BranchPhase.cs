/*
 * Handles a branch square. Init asks the board to indicate the branches when none is selected yet,
 * disables the dice button, enables the item button and refreshes the square info. Each Tick calls
 * SetBranch while moves remain and no branch is selected. Once a branch is selected, or no moves
 * remain, EndBranch ends the phase with CONTINUE or FINISH.
 */
using UnityEngine;

namespace GreatBattle
{
    public class BranchPhase : Phase
    {
        // ---------------------------------------------------------
        public const string CONTINUE = "continue";
        public const string FINISH   = "finish";

        // ---------------------------------------------------------
        // Implementation.
        // ---------------------------------------------------------
        public BranchPhase()
        {
        }

        // ---------------------------------------------------------
        // Phase.
        public override void Init()
        {
            base.Init();
            Player player = GetPlayer();
            if (player.square.IsSelectedBranch() == false)
            {
                GetBoard().IndicateBranches(player.square,
                                            player.remainedMoveCount);
            }
            ViewManager.GetInstance().SetDiceButtonEnable(false);
            ViewManager.GetInstance().SetItemButtonEnable(true);
            GetBoard().UpdateSquareInfos(player.square);
        }

        // --------------------------------------------------------
        public override void Tick()
        {
            base.Tick();
            Player player = GetPlayer();
            // With no moves left no branch is needed, so Tick goes straight to EndBranch.
            if (player.remainedMoveCount > 0 &&
                player.square.IsSelectedBranch() == false)
            {
                player.square.SetBranch();
                return;
            }
            EndBranch();
        }

        private void EndBranch()
        {
            Player player = GetPlayer();
            if (player.remainedMoveCount > 0)
            {
                // The item button is disabled only when moving goes on; with FINISH it stays
                // enabled from Init.
                ViewManager.GetInstance().SetItemButtonEnable(false);
                End(CONTINUE);
            }
            else
            {
                End(FINISH);
            }
        }
    }
} // namespace GreatBattle
