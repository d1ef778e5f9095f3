using UnityEngine;

namespace GreatBattle
{
    /// <summary>
    /// Collider behind the board that catches touches for the finger gestures; SeqGreatBattle
    /// turns it off while it ray-casts for the squares in front of it.
    /// </summary>
    public class GreatBattleTouchReciever : MonoBehaviour
    {
        private Board _board;

        public void SetBoard(Board board)
        {
            _board = board;
        }
    }
}
