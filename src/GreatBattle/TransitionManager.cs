/*
 * Tracks, across scene changes, whether the board game has handed off to a battle, a story scene
 * or party editing, and holds one teardown action for the board scene. Each GoTo method first
 * calls LeaveGreatBattle, which resets all three statuses and runs the registered teardown, and
 * only then sets its own status. WinBattle, LoseBattle and the End methods change a single status
 * without running teardown. Returning scenes read the is-properties to learn where they came from
 * and how a battle ended.
 */
namespace GreatBattle
{
    public class TransitionManager
    {
        private TransitionManager() { }

        private static TransitionManager _instance = null;
        public static TransitionManager GetInstance()
        {
            if (_instance == null) {
                _instance = new TransitionManager();
            }
            return _instance;
        }

        public enum BattleStatus
        {
            None,
            Battle,
            Win,
            Lose,
        }

        public enum DramaStatus
        {
            None,
            Drama,
        }

        public enum EditPartyStatus
        {
            None,
            Edit,
            EditRewriter,
        }

        private BattleStatus _battleStatus;
        private DramaStatus _dramaStatus;
        private EditPartyStatus _editPartyStatus;
        /// <summary>
        /// Single slot: RegisterTearDown replaces any earlier action instead of chaining to it.
        /// </summary>
        private System.Action _teadDown;

        public void GoToBattle()
        {
            LeaveGreatBattle();
            _battleStatus = BattleStatus.Battle;
        }

        public void GoToDrama()
        {
            LeaveGreatBattle();
            _dramaStatus = DramaStatus.Drama;
        }

        public void GoToEditParty()
        {
            LeaveGreatBattle();
            _editPartyStatus = EditPartyStatus.Edit;
        }

        public void GoToEditPartyRewriter()
        {
            LeaveGreatBattle();
            _editPartyStatus = EditPartyStatus.EditRewriter;
        }

        public void WinBattle()
        {
            _battleStatus = BattleStatus.Win;
        }

        public void LoseBattle()
        {
            _battleStatus = BattleStatus.Lose;
        }

        public void EndBattle()
        {
            _battleStatus = BattleStatus.None;
        }

        public void EndDrama()
        {
            _dramaStatus = DramaStatus.None;
        }

        public void EndEditParty()
        {
            _editPartyStatus = EditPartyStatus.None;
        }

        public void OnEnterGreatBattle()
        {
        }

        /// <summary>
        /// Statuses are reset before the teardown runs, so the teardown sees them all as None. The
        /// teardown registered by SeqGreatBattle calls ClearTearDown itself, so a later call here
        /// only resets statuses.
        /// </summary>
        public void LeaveGreatBattle()
        {
            _battleStatus = BattleStatus.None;
            _dramaStatus = DramaStatus.None;
            _editPartyStatus = EditPartyStatus.None;

            if (_teadDown != null) {
                _teadDown();
            }
        }

        public void RegisterTearDown(System.Action teadDown)
        {
            _teadDown = teadDown;
        }

        public void ClearTearDown()
        {
            _teadDown = null;
        }

        /// <summary>
        /// Any status other than None counts, so this stays true after WinBattle or LoseBattle
        /// until EndBattle or LeaveGreatBattle.
        /// </summary>
        public bool isBattle
        {
            get
            {
                return _battleStatus != BattleStatus.None;
            }
        }

        public bool isWin
        {
            get
            {
                return _battleStatus == BattleStatus.Win;
            }
        }

        public bool isLose
        {
            get
            {
                return _battleStatus == BattleStatus.Lose;
            }
        }

        public bool isDrama
        {
            get
            {
                return _dramaStatus != DramaStatus.None;
            }
        }

        /// <summary>
        /// True for both Edit and EditRewriter; the two properties below each match exactly one of
        /// them.
        /// </summary>
        public bool isEditParty
        {
            get
            {
                return _editPartyStatus != EditPartyStatus.None;
            }
        }

        public bool isEditPartyRewriter
        {
            get
            {
                return _editPartyStatus == EditPartyStatus.EditRewriter;
            }
        }

        public bool isEditPartyRevenant
        {
            get
            {
                return _editPartyStatus == EditPartyStatus.Edit;
            }
        }

    }
}
