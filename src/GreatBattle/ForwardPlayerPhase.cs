/*
 * Moves the player piece one square at a time. Each Tick with no animation running picks one
 * action: stop when a token event is pending or no moves remain, step back when the count is
 * negative, or leave the square and animate forward. Forward and back moves set isAnimating, and
 * the ViewManager completion callbacks clear it, so Tick idles in between. At a stop, EndMove
 * picks the end label from what the square holds. Leaving a branch or goal square ends the phase
 * before any move.
 */
using UnityEngine;

namespace GreatBattle
{
    public class ForwardPlayerPhase : Phase
    {
        // ---------------------------------------------------------
        public const string STOP_EMPTY_SQUARE  = "stop_empty_square";
        public const string STOP_ENEMY_SQUARE  = "stop_enemy_square";
        public const string STOP_TRESURE_SQUARE  = "stop_tresure_square";
        public const string STOP_BRANCH_SQUARE = "stop_branch_square";
        public const string STOP_EVENT_SQUARE  = "stop_event_square";
        public const string STOP_GOAL_SQUARE   = "stop_goal_square";
        public const string STOP_DICE_SQUARE   = "stop_dice_square";

        // ---------------------------------------------------------
        bool isAnimating = false;

        // ---------------------------------------------------------
        // Implementation.
        // ---------------------------------------------------------
        public ForwardPlayerPhase()
        {
        }

        // ---------------------------------------------------------
        // Phase.
        public override void Init()
        {
            base.Init();
            // If the phase is entered again while the flag is still set, the step in progress is
            // completed here through OnEnteredSquare.
            if (isAnimating)
            {
                OnEnteredSquare();
                isAnimating = false;
            }
            Player player = GetPlayer();
            player.partyEditEnabled = false;
            player.retireEnabled = false;
        }
        // --------------------------------------------------------
        public override void Tick()
        {
            base.Tick();
            if (isAnimating)
            {
                return;
            }
            Player player = GetPlayer();
            // A token event is checked first, so it stops the piece even when moves remain.
            if ( player.HasTokenEvent())
            {
                OnStoppedSquare();
            }
            else if (player.remainedMoveCount < 0)
            {
                PlayGoBack();
            }
            else if (player.remainedMoveCount == 0)
            {
                OnStoppedSquare();
            }
            else
            {
                OnLeaveSquare();
            }
        }

        // --------------------------------------------------------
        void OnEnteredSquare()
        {
            Player player = GetPlayer();
            // Advances the player, then forces a stop on a forced-stop or goal square.
            player.GoAhead();
            if (player.IsForceStop() || player.IsGoal())
            {
                player.ForceStop();
            }
            // SEが二重に鳴る事があるので調整
            if(player.remainedMoveCount > 0)
            {
                player.square.PlayerEntered();
            }
            isAnimating = false;
        }

        // ---------------------------------------------------------
        void OnStoppedSquare()
        {
            Player player = GetPlayer();
            player.square.PlayerStopped();
            player.Focus(null);
            EndMove();
        }

        // ---------------------------------------------------------
        void OnLeaveSquare()
        {
            Player player = GetPlayer();
            // A branch square ends the phase before PlayerLeft, so the piece stays put until a
            // branch is taken.
            if (player.HasBranch())
            {
                player.Focus(null);
                End(STOP_BRANCH_SQUARE);
            }
            else if (player.IsGoal())
            {
                End(STOP_GOAL_SQUARE);
            }
            else
            {
                player.square.PlayerLeft();
                PlayGoAhead();
            }
        }

        // ---------------------------------------------------------
        void EndMove()
        {
            Player player = GetPlayer();
            // The first match wins, in the order enemy, treasure, event, dice, goal, empty; a
            // square with both an enemy and a treasure gives STOP_ENEMY_SQUARE.
            if (player.HasEnemy())
            {
                End(STOP_ENEMY_SQUARE);
            }
            else if (player.HasTreasure())
            {
                End(STOP_TRESURE_SQUARE);
            }
            else if (player.HasEvent())
            {
                End(STOP_EVENT_SQUARE);
            }
            else if (player.HasDice())
            {
                End(STOP_DICE_SQUARE);
            }
            else if (player.IsGoal())
            {
                End(STOP_GOAL_SQUARE);
            }
            else
            {
                End(STOP_EMPTY_SQUARE);
            }
        }

        // --------------------------------------------------------
        void PlayGoAhead()
        {
            Player player = GetPlayer();
            float duration = MetaDataManager.GetInstance().setting.moveDuration;
            player.Focus(null);
            // The jump motion plays first; its callback starts the move, and the move's callback
            // restores the neutral motion and calls OnEnteredSquare.
            ViewManager.GetInstance().PlayPlayerMotion(
                CharacterMotionManager.MotionName.MOVE_JUMP,
                () =>
                {
                    ViewManager.GetInstance().MovePlayer(
                        new Vector2(player.nextX, player.nextY),
                        duration,
                        () =>
                        {
                            ViewManager.GetInstance().PlayPlayerMotion(
                                CharacterMotionManager.MotionName.NEUTRAL, null);
                            OnEnteredSquare();
                            isAnimating = false;
                        });
                });
            isAnimating = true;
        }

        // --------------------------------------------------------
        void PlayGoBack()
        {
            Player player = GetPlayer();
            player.Focus(null);
            ViewManager.GetInstance().PlayPlayerMotion(
                CharacterMotionManager.MotionName.MOVE_BACK, null);
            // Going back uses a fixed 0.7 s and does not wait for the back motion; GoBack is
            // applied only when the move completes.
            ViewManager.GetInstance().MovePlayer(
                new Vector2(player.prevX, player.prevY),
                0.7f,
                () =>
                {
                    player.GoBack();
                    player.Focus(null);
                    isAnimating = false;
                    // Neutral is restored only at zero, so further steps back keep the back
                    // motion.
                    if (player.remainedMoveCount == 0)
                    {
                        ViewManager.GetInstance().PlayPlayerMotion(
                            CharacterMotionManager.MotionName.NEUTRAL, null);
                    }
                });
            isAnimating = true;
        }
    }
} // namespace GreatBattle
