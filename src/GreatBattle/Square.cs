/*
 * Represents one board square: it wraps the square's master data, links to successor and
 * predecessor squares, and keeps the route chosen at a branch. Board creates squares from master
 * data, links them with AddNext, and then follows GetNext and GetNextAll to move and plan. Game
 * actions on the square are passed to view code through events that do nothing when nobody
 * subscribes. A single selection callback serves Board.IndicateBranches. Several properties read
 * shared game state from MetaDataManager and DataManager, so their values can change between
 * reads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace GreatBattle
{
    public class Square
    {
        private const int UNSELECTED_INDEX = -1;

        // ゲーム中で何番目にインスタンス化されたか。IDではない(IDではoverされて複数生成しているマスもあるので)
        private int _uniqueId;
        /// <summary>
        /// A single callback, not an event: a new registration replaces the old one.
        /// </summary>
        private Action _onSelected;
        private MasterData.Square _data;
        private bool _isPassed = false;
        private bool _isFlatten = false; // 分かれ道をひとつのマスにする
        private List<Square> _nexts = new List<Square>();
        private List<Square> _prevs = new List<Square>();
        private int _selectedNext = UNSELECTED_INDEX; // _nextsのインデックス(-1で未選択)
        private bool _isEnabled = true;
        /// <summary>
        /// Shared by all Square instances; the constructor increments it before storing, so the
        /// first square gets 1.
        /// </summary>
        static int uniqueCounter = 0;

        public delegate void OnPlayerEnteredHnadler();
        public event OnPlayerEnteredHnadler OnPlayerEntered;
        public delegate void OnPlayerStoppedHnadler();
        public event OnPlayerStoppedHnadler OnPlayerStopped;
        public delegate void OnPlayerLeftHnadler();
        public event OnPlayerLeftHnadler OnPlayerLeft;
        public delegate void OnGotTreasureHnadler(Action callback);
        public event OnGotTreasureHnadler OnGotTreasure;
        public delegate void OnGotEventHnadler(Action callback);
        public event OnGotEventHnadler OnGotEvent;
        public delegate void OnGotDiceHnadler(Action callback);
        public event OnGotDiceHnadler OnGotDice;
        public delegate void OnSetSelectableHnadler(bool selectable);
        public event OnSetSelectableHnadler OnSetSelectable;
        public delegate void OnSetDestinationHnadler();
        public event OnSetDestinationHnadler OnSetDestination;
        public delegate void OnSetBranchHnadler();
        public event OnSetBranchHnadler OnSetBranch;
        public delegate void OnShowInfoHnadler();
        public event OnShowInfoHnadler OnShowInfo;
        public delegate void OnHideInfoHnadler();
        public event OnHideInfoHnadler OnHideInfo;

        public Square(MasterData.Square data)
        {
            _uniqueId = ++uniqueCounter;
            _data = data;
        }

        public int uniqueId
        {
            get { return _uniqueId; }
        }

        /// <summary>
        /// AddNext and AddPrev call each other to keep both sides linked, and the Contains checks
        /// end the recursion. Example: A.AddNext(B) adds B; B.AddPrev(A) adds A; A.AddNext(B) then
        /// finds B present and returns.
        /// </summary>
        public void AddNext(Square next)
        {
            if (_nexts.Contains(next)) {
                return;
            }
            _nexts.Add(next);
            next.AddPrev(this);
        }

        public void AddPrev(Square prev)
        {
            if (_prevs.Contains(prev)) {
                return;
            }
            _prevs.Add(prev);
            prev.AddNext(this);
        }

        /// <summary>
        /// 次のマスを返す
        /// </summary>
        /// <returns>The next.</returns>
        /// <param name="index">Index.</param>
        public Square GetNext(int index)
        {
            // Out-of-range indexes give null instead of throwing, which lets callers loop until
            // null.
            if (index < 0) {
                return null;
            }
            if (index >= _nexts.Count) {
                return null;
            }
            return _nexts[index];
        }

        public Square GetNext()
        {
            // Uses the chosen branch index when one is set, otherwise the first successor; returns
            // null for a goal square or for a chosen index beyond the list.
            return IsSelectedBranch() ? GetNext(_selectedNext) : GetNext(0);
        }

        public ReadOnlyCollection<Square> GetNextAll()
        {
            return _nexts.AsReadOnly();
        }

        public ReadOnlyCollection<Square> GetPrevAll()
        {
            return _prevs.AsReadOnly();
        }

        public bool HasBranch()
        {
            // More than one successor means the player must choose a route.
            return _nexts.Count > 1;
        }

        /// <summary>
        /// ゴールマスかを判定
        /// </summary>
        /// <returns><c>true</c> if this instance is goal; otherwise, <c>false</c>.</returns>
        public bool IsGoal()
        {
            return !HasNext();
        }

        public bool HasNext()
        {
            return _nexts.Count > 0;
        }

        public bool IsPassed()
        {
            return _isPassed;
        }
        public bool IsEnabled()
        {
            return _isEnabled;
        }
        public bool IsFlatten()
        {
            return _isFlatten;
        }

        public void Pass()
        {
            // Set by Pass and cleared by Return; nothing else here changes it.
            _isPassed = true;
        }

        public void Return()
        {
            _isPassed = false;
        }

        public void PlayerEntered()
        {
            // Each raiser checks for subscribers first, so raising with none attached does
            // nothing.
            if (OnPlayerEntered != null) {
                OnPlayerEntered();
            }
        }

        public void PlayerStopped()
        {
            if (OnPlayerStopped != null) {
                OnPlayerStopped();
            }
        }

        public void PlayerLeft()
        {
            if (OnPlayerLeft != null) {
                OnPlayerLeft();
            }
        }

        public void GotTreasure(Action callback)
        {
            // The callback is handed to subscribers, which decide when to run it; with no
            // subscribers it is never run.
            if (OnGotTreasure != null) {
                OnGotTreasure(callback);
            }
        }

        public void GotEvent(Action callback)
        {
            if (OnGotEvent != null) {
                OnGotEvent(callback);
            }
        }

        public void GotDice(Action callback)
        {
            if (OnGotDice != null) {
                OnGotDice(callback);
            }
        }

        public void SetSelectable(bool selectable)
        {
            if (OnSetSelectable != null) {
                OnSetSelectable(selectable);
            }
        }

        public void SetDestination()
        {
            if (OnSetDestination != null) {
                OnSetDestination();
            }
        }

        public void SetBranch()
        {
            if (OnSetBranch != null) {
                OnSetBranch();
            }
        }

        public void ShowInfo()
        {
            if (OnShowInfo != null) {
                OnShowInfo();
            }
        }

        public void HideInfo()
        {
            if (OnHideInfo != null) {
                OnHideInfo();
            }
        }

        /// <summary>
        /// イベントを実行
        /// </summary>
        public void Select()
        {
            // In Board.IndicateBranches this callback records the branch choice and clears
            // selection from all marked squares.
            if (_onSelected != null) {
                _onSelected();
            }
        }

        public void SelectBranch(int index)
        {
            // No range check is done; an index past the successors makes GetNext() return null.
            _selectedNext = index;
        }

        public void UnSelectBranch()
        {
            _selectedNext = UNSELECTED_INDEX;
        }

        public bool IsSelectedBranch()
        {
            return _selectedNext != UNSELECTED_INDEX;
        }

        /// <summary>
        /// エネミーのマス判定
        /// コンテニューの処理でも利用するので、永続マスタと関係ないロジックにしてください。
        /// </summary>
        /// <returns><c>true</c> if this instance is enemy; otherwise, <c>false</c>.</returns>
        public bool IsEnemy()
        {
            // Flattened squares report no enemy because enemyId returns 0 for them.
            return enemyId != 0;
        }

        public bool IsStepped()
        {
            // Looks up this square's id in the server's last response; with no step list the
            // square counts as not stepped.
            var steps = MetaDataManager.GetInstance().lastResponse.squares_step;
            return steps != null && steps.Any(x => x.id == id);
        }

        /// <summary>
        /// 分かれ道を一つのマスにまとめます
        /// </summary>
        public void Flatten()
        {
            _isFlatten = true;
        }

        public void RegisterOnSelectedCallback(Action onSelected)
        {
            _onSelected = onSelected;
        }

        public void UnregisterOnSelectedCallback()
        {
            _onSelected = null;
        }

        public float x
        {
            get {
                // Master coordinates are scaled by a shared setting; for example, x 3 with a
                // factor of 1.5 gives 4.5.
                return _data.x * MetaDataManager.GetInstance().setting.squareIntervalOdds;
            }
        }

        public float y
        {
            get {
                return _data.y * MetaDataManager.GetInstance().setting.squareIntervalOdds;
            }
        }

        public bool isForceStop
        {
            get {
                // A ForceStopOnce square stops the player only while the server reports a goal
                // count of zero; after that it acts as a normal square.
                if (_data.force_stop == MasterData.StopType.ForceStopOnce) {
                    return MetaDataManager.GetInstance().lastResponse.goal_cnt == 0;
                }
                else {
                    return _data.force_stop == MasterData.StopType.ForceStop;
                }
            }
        }

        public bool isStartPoint
        {
            get {
                // Board takes the square with id 1 as the root of the route.
                return id == 1;
            }
        }

        public int id
        {
            get {
                return _data.id;
            }
        }

        public int[] nextIds
        {
            get {
                return _data.next_ids;
            }
        }

        public int enemyId
        {
            get {
                // Flattened squares hide their enemy, treasure, event and dice values by returning
                // 0.
                return _isFlatten ? 0 : _data.enemy_id;
            }
        }

        public int enemyMasterId
        {
            get {
                return _data.cid;
            }
        }

        public int treasureId
        {
            get {
                return _isFlatten ? 0 : _data.treasure_id;
            }
        }

        public TreasureType treasureType
        {
            get {
                return _data.treasure_type;
            }
        }

        public int eventId
        {
            get {
                return _isFlatten ? 0 : _data.event_id;
            }
        }

        public int prevEventId
        {
            // Returns the event id even when the square is flattened, unlike eventId.
            get { return _data.event_id; }
        }

        public int questId
        {
            get {
                return _data.quest_id;
            }
        }

        public int chapterId
        {
            get {
                return _data.chapter_id;
            }
        }

        public string helpMessage
        {
            get {

                // ヘルプ文をランダムに選ぶ
                MasterData.Shimatora data = DataManager.greatBattle.GetShimatora(_data.help_list_id);
                // A message is picked at random on every read, so two reads can differ; a missing
                // or empty help list gives an empty string.
                if (data != null && data.messages != null && data.messages.Length > 0) {
                    int random = UnityEngine.Random.Range(0, data.messages.Length);
                    return data.messages[random].message;
                }

                // 表示しない
                return string.Empty;
            }
        }

        public string infoMessage
        {
            get { return _data.info; }
        }

        public int diceNum
        {
            get { return _isFlatten ? 0 : _data.dice_num; }
        }

        public bool Same(Square square)
        {
            // Compares instance numbers, not master ids, so two squares built from the same master
            // id are different.
            return this.uniqueId == square.uniqueId;
        }

        /// <summary>
        /// Looks up the token amount for the level in the battle's settings, scales it by this
        /// square's rate and rounds down: 10 tokens at rate 0.25 gives 2.
        /// </summary>
        public int GetToken(int greatBattleId, int lv)
        {
            int token = 0;
            MasterData.Setting setting = DataManager.greatBattle.GetSetting(greatBattleId);
            if(setting != null
               && setting.token_distribution_list != null) {

                // Takes the first entry whose lv matches; a missing setting, list or level leaves
                // the token at 0, so the result is 0.
                MasterData.TokenDistributionData data = Array.Find(setting.token_distribution_list, (a) => {
                    return a.lv == lv;
                });
                if (data != null) {
                    token = data.val;
                }
            }

            // マスの分配率にしたがってトークン数を計算する
            return Mathf.FloorToInt(token * _data.rate);
        }

        /// <summary>
        /// Leaves job and rarity untouched unless the quest's first rule set holds a regulation;
        /// only the first rule set is read.
        /// </summary>
        public void GetRegulation(ref JobType job, ref int rarity)
        {
            QuestDigest quest = DataManager.quest.findDigest(questId);
            if(quest == null || quest.rule_set_list == null || quest.rule_set_list.Length == 0) {
                return;
            }
            
            int ruleSetId = quest.rule_set_list[0];
            if(ruleSetId <= 0) {
                return;
            }

            battleRuleSet set = DataManager.ability.GetRuleSet(ruleSetId);
            if (set != null && set.rule_ids != null) {
                // Rules are applied in order, so a later regulation overwrites an earlier one. A
                // regulation with a job type sets the job; any other sets the rarity.
                foreach (var ruleId in set.rule_ids) {
                    if (ruleId <= 0) {
                        continue;
                    }
                    battleRule rule = DataManager.ability.GetRule(ruleId);
                    battleRegulation regulation = rule.regulation;
                    if (regulation != null) {
                        if (regulation.job_type != null) {
                            job = (JobType)regulation.job_type.val;
                        }
                        else {
                            rarity = regulation.rarity.val;
                        }
                    }
                }
            }
        }
    }
}
