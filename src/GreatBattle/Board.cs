/*
 * Holds the game board as a graph of squares built from master data, along with treasure,
 * random-event and hint tables. Init loads the squares and links each to its successors by id. It
 * then builds per-square hints from those squares, so the squares must exist first. Movement
 * helpers walk the graph forward from a square: GetDestination resolves a roll, GetInRangedSquares
 * gives a look-ahead window, and IndicateBranches lets the player pick a route. GetSteppedSquares
 * rebuilds the route taken from the start square, using the server's list of stepped squares to
 * infer which way each branch went.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace GreatBattle
{
    public class Board
    {
        /// <summary>
        /// The square whose id is 1, set while loading; it keeps its earlier value when the loaded
        /// data has no such square.
        /// </summary>
        private Square _rootSquare;
        private List<Square> _squares = new List<Square>();
        /// <summary>
        /// Treasure data by id; a later entry with the same id replaces an earlier one.
        /// </summary>
        private Dictionary<int, Treasure.Data> _treasures = new Dictionary<int, Treasure.Data>();
        private List<RandomEvent> _randomEvents = new List<RandomEvent>();
        private MapHints _hints = new MapHints();

        public Board()
        {
        }

        public void Init()
        {
            // Squares are loaded before hints because the hint list is built from AllSquares; with
            // the calls swapped, hints would come from the previous, possibly empty, square list.
            SetSquareData(DataLoader.GetInstance().GetSquares());
            SetTipsData(MapHints.MakeListFromSquares(AllSquares()));
        }

        /// <summary>
        /// マスのデータを登録します
        /// </summary>
        public void SetSquareData(List<MasterData.Square> data)
        {
            _squares.Clear();

            // The first pass creates every square before any link is made, so a next id can refer
            // to a square that appears later in the data.
            foreach (var masterDataSquare in data) {
                var square = new Square(masterDataSquare);
                _squares.Add(square);
                // Only id 1 counts as a start point; if several squares carry that id, the last
                // one becomes the root.
                if (square.isStartPoint) {
                    _rootSquare = square;
                }
            }
            foreach (var square in _squares) {
                // Squares with no next ids stay unlinked and act as goal squares.
                if (square.nextIds == null) {
                    continue;

                }
                foreach (var nextId in square.nextIds) {
                    var foundSquare = FindSquare(nextId);
                    // Next ids with no matching square are skipped rather than linked.
                    if (foundSquare == null) {
                        continue;
                    }
                    // AddNext also records this square as the predecessor of the found one.
                    square.AddNext(foundSquare);
                }
            }
        }

        /// <summary>
        /// お宝データを登録
        /// </summary>
        /// <param name="data">Data.</param>
        public void SetTreasureData(List<Treasure.Data> data)
        {
            // Entries are added or replaced but never cleared, so data from an earlier call stays
            // unless overwritten.
            foreach (var treasureData in data) {
                _treasures[treasureData.id] = treasureData;
            }
        }

        /// <summary>
        /// ランダムイベントを登録
        /// </summary>
        /// <param name="data">Data.</param>
        public void SetRandomEventData(List<RandomEvent> data)
        {
            // The caller's list is kept by reference, replacing any earlier list.
            _randomEvents = data;
        }

        /// <summary>
        /// 天の声
        /// </summary>
        public void SetTipsData(List<MapHints.Data> data)
        {
            // Register keys by square id, so a later hint for the same square replaces the earlier
            // one.
            foreach (var datum in data) {
                _hints.Register(datum);
            }
        }



        /// <summary>
        /// 分岐をプレイヤーに示す
        /// </summary>
        /// <param name="forwardCount">マス数</param>
        public void IndicateBranches(Square banchRoot, int forwardCount)
        {
            // Collects every square marked selectable, so that the first selection can clear them
            // all.
            List<Square> indicatedSquares = new List<Square>();

            // Declared as null first so the lambda can call itself recursively.
            Action<Square, int, int> IndicateSquare = null;
            IndicateSquare = (target, remainedCount, branchIndex) => {
                // Recursion ends once the remaining count is spent; with forwardCount 3, squares
                // one, two and three steps ahead of the root are marked.
                if (remainedCount <= 0) {
                    return;
                }

                // Follows up to five successors per square and stops at the first missing one.
                for (int i = 0; i < 5; ++i) {
                    Square next = target.GetNext(i);
                    if (next == null) {
                        break;
                    }

                    // 最初の選択の場合
                    int squareBranchIndex = (branchIndex == -1) ? i : branchIndex;
                    next.SetSelectable(true);
                    // Selecting any marked square records on the root the index of the first-level
                    // route it lies on, then clears selection state on every marked square. The
                    // list is complete by then because the callback runs only after the walk. A
                    // square reached by two routes keeps the callback registered last.
                    next.RegisterOnSelectedCallback(() => {
                        banchRoot.SelectBranch(squareBranchIndex);
                        foreach (var square in indicatedSquares) {
                            square.SetSelectable(false);
                            square.UnregisterOnSelectedCallback();
                        }
                    });

                    // 選ばれる可能性があるマス
                    if (remainedCount == forwardCount) {
                        // Only the root's immediate successors get the destination marker, since
                        // only the first level runs with the full count.
                        next.SetDestination();
                    }

                    // 再帰していく
                    indicatedSquares.Add(next);
                    if (IndicateSquare != null) {
                        IndicateSquare(next, remainedCount - 1, squareBranchIndex);
                    }
                }
            };

            // 起動
            IndicateSquare(banchRoot, forwardCount, -1);
        }

        /// <summary>
        /// Shows info only for enemy squares within four steps ahead that the server has not
        /// recorded as stepped; every other square is told to hide its info.
        /// </summary>
        public void UpdateSquareInfos(Square currentSquare)
        {
            int range = 4;
            ReadOnlyCollection<Square> squares = GetInRangedSquares(currentSquare, range);
            foreach (var square in _squares) {
                // Contains compares by reference; the range list can hold the same square twice
                // where paths merge, which does not change the result.
                if (square.IsEnemy() && squares.Contains(square) && !square.IsStepped()) {
                    square.ShowInfo();
                }
                else {
                    square.HideInfo();
                }
            }
        }

        public void HideAllSquareInfos()
        {
            foreach (var square in _squares) {
                square.HideInfo();
            }
        }


        /// <summary>
        /// Linear scan returning the first square with the id, or null.
        /// </summary>
        public Square FindSquare(int id)
        {
            foreach (var square in _squares) {
                if (square.id == id) {
                    return square;
                }
            }
            return null;
        }
        /// <summary>
        /// 移動先のマスを算出
        /// </summary>
        public Square GetDestination(Square from, int moveCount)
        {
            // The stop tests also apply to the square passed in, so the walk halts on a force-stop
            // square, a branch where the player must choose, or the goal. Example: moving 3 from A
            // through B to a force-stop C returns C after two steps, leaving one step unused.
            if (moveCount <= 0 || from.isForceStop || from.HasBranch() || !from.HasNext()) {
                return from;
            }
            // Here from has exactly one successor, so GetNext returns it.
            return GetDestination(from.GetNext(), moveCount - 1);
        }

        public ReadOnlyCollection<Square> GetInRangedSquares(Square from, int range)
        {
            // The starting square is always included, so range 0 yields just that square.
            List<Square> squares = new List<Square>() { from };
            if (range <= 0 || !from.HasNext())
            {
                return squares.AsReadOnly();
            }

            foreach (Square next in from.GetNextAll()) {
                // A force-stop square ends the window on its path: it is added, but nothing beyond
                // it is.
                if (next.isForceStop)
                {
                    squares.Add(next);
                    continue;
                }
                // With range 4, recursion reaches squares up to four steps ahead; a square
                // reachable by more than one path appears once per path.
                ReadOnlyCollection<Square> rangedSquares = GetInRangedSquares(next, range - 1);
                foreach (Square rangedSquare in rangedSquares)
                {
                    squares.Add(rangedSquare);
                }
            }
            return squares.AsReadOnly();
        }

        public ReadOnlyCollection<Square> AllSquares()
        {
            return _squares.AsReadOnly();
        }

        public Square GetRootSquare()
        {
            return _rootSquare;
        }

        /// <summary>
        /// Returns the route walked from the start square up to, but not including, currentSquare.
        /// The server list is used only to decide which way each branch went.
        /// </summary>
        public List<Square> GetSteppedSquares(Square currentSquare)
        {
            List<Square> steppedSquares = new List<Square>();

            var serverSteppedSquares = MetaDataManager.GetInstance().lastResponse.squares_step;
            // With no server step data the result is empty rather than a route.
            if (serverSteppedSquares == null) {
                return steppedSquares;
            }

            int length = serverSteppedSquares.Length;
            for (int i = 0; i < length; ++i) {
                // An unknown id adds null, which GetSelectedIndexesBySteps then skips because
                // GetLastBranch finds no branch for it.
                var square = FindSquare(serverSteppedSquares[i].id);
                steppedSquares.Add(square);
            }

            return FillPassedSquares(currentSquare, steppedSquares);
        }

        public float GetMapMinX()
        {
            // On an empty board this stays float.MaxValue, and the maximum methods return
            // float.MinValue; coordinates are the scaled x and y of Square.
            float min = float.MaxValue;
            foreach (var square in _squares) {
                if (square.x < min) {
                    min = square.x;
                }
            }
            return min;
        }
        public float GetMapMaxX()
        {
            float max = float.MinValue;
            foreach (var square in _squares) {
                if (square.x > max) {
                    max = square.x;
                }
            }
            return max;
        }

        public float GetMapMinY()
        {
            float min = float.MaxValue;
            foreach (var square in _squares) {
                if (square.y < min) {
                    min = square.y;
                }
            }
            return min;
        }
        public float GetMapMaxY()
        {
            float max = float.MinValue;
            foreach (var square in _squares) {
                if (square.y > max) {
                    max = square.y;
                }
            }
            return max;
        }

        public Treasure.Data FindTreasure(int id)
        {
            // A copy is returned so callers cannot change the stored entry; an unknown id yields a
            // fresh Data with id -1 and a wooden chest.
            if (_treasures.ContainsKey(id)) {
                return _treasures[id].AsReadOnly();
            }
            else {
                return new Treasure.Data();
            }
        }

        public string GetDifficultyText()
        {
            return RaidUtil.GetDifficultyStr(MetaDataManager.GetInstance().GetDifficulty());
        }

        public MapHints hints
        {
            get { return _hints; }
        }

        /// <summary>
        /// 分岐の選択から通過点を求める
        /// </summary>
        private List<Square> FillPassedSquares(Square currentSquare, List<Square> stoppedSquares)
        {
            List<Square> passedSquares = new List<Square>();

            // 始点から終点までをつなぐ直線
            List<Square> linerSquares =
                GetLinerSquares(_rootSquare, currentSquare, GetSelectedIndexesBySteps(stoppedSquares));
            // Copies the route into a new list.
            foreach (var square in linerSquares) {
                passedSquares.Add(square);
            }

            return passedSquares;
        }

        /// <summary>
        /// 始点から終点までをつなぐ
        /// </summary>
        private List<Square> GetLinerSquares(Square from, Square to, List<int> selectedIndexes)
        {
            List<Square> squares = new List<Square>();

            // Built in the same order GetSelectedIndexesBySteps used, so a branch's position here
            // matches its slot in selectedIndexes.
            List<Square> branches = GetBranches();
            Square cur = from;
            // The loop stops before adding to, so the destination is left out. If to is never met,
            // the walk follows the inferred route to a goal, adds it, and ends when no next square
            // exists.
            while (cur != null && cur.id != to.id) {
                squares.Add(cur);

                //次を求める
                var nexts = cur.GetNextAll();
                Square next = null;
                if (nexts.Count == 1) {
                    next = nexts[0];
                }
                else if (nexts.Count > 1) {
                    // Each branch met takes the inferred index at its position in the GetBranches
                    // list.
                    next = nexts[selectedIndexes[branches.IndexOf(cur)]];
                }
                if (next == null) {
                    break;
                }

                cur = next;
            }

            return squares;
        }

        /// <summary>
        /// 歩数停止点から分岐点の選択インデックスを確定する
        /// </summary>
        /// <returns>The selected indexes by steps.</returns>
        /// <param name="stoppedSquares">Stopped squares.</param>
        private List<int> GetSelectedIndexesBySteps(List<Square> stoppedSquares)
        {
            // Parallel lists: branches[q] is a branch square and indexes[q] the index of its
            // chosen successor.
            List<Square> branches = new List<Square>();

            // 未知のマスを認識するために、分岐をデフォルト値０で埋める
            List<int> indexes = new List<int>(); // return value.
            List<Square> branchLines = GetBranches();
            foreach (var branch in branchLines) {
                if (!branches.Contains(branch)) {
                    branches.Add(branch);
                    // A branch with no stop recorded after it defaults to successor 0.
                    indexes.Add(0);
                }
            }

            // 歩数停止点を使って、分岐に番号をつける
            foreach (var stopped in stoppedSquares) {

                // その歩数で登録地点がどの分岐に属するかを求める
                var branch = GetLastBranch(stopped);

                // Stops that lie before every branch give no branch and are skipped, as are null
                // entries.
                if (branch == null) { continue; }

                // 登録地点がどの道を通って分岐に着くかをしらべる
                var nexts = branch.GetNextAll();
                // Example: branch 5 has successors [6, 10] and there is a stop at 12 reached via
                // 10 and 11. The test fails for 6 and succeeds for 10, so the branch gets index 1.
                // A later stop behind the same branch overwrites this.
                for (int i = 0; i < nexts.Count; ++i) {

                    //次ブランチでループ
                    if (IsForwardSquare(nexts[i], stopped)) {

                        //分岐配列の添え字を求める
                        int q = branches.IndexOf(branch);

                        indexes[q] = i;
                        break;
                    }
                }
            }
            return indexes;
        }

        /// <summary>
        /// その地点が指定した次の地点に向かうかを判定する
        /// </summary>
        /// <returns><c>true</c> if this instance is forward square the specified from to; otherwise, <c>false</c>.</returns>
        /// <param name="from">From.</param>
        /// <param name="to">To.</param>
        private bool IsForwardSquare(Square from, Square to)
        {
            bool ret = false;
            // Walks forward along GetNext. At the first branch it tries each successor recursively
            // and goes no further, so the result is true if to lies on any route from there;
            // without a branch it runs until the goal.
            for (Square cur = from; cur != null; cur = cur.GetNext()) {
                if (cur.id == to.id) {
                    ret = true;
                    break;
                }
                if (cur.HasBranch()) {
                    ReadOnlyCollection<Square> nexts = cur.GetNextAll();
                    foreach (Square next in nexts) {
                        if (IsForwardSquare(next, to)) {
                            ret = true;
                            break;
                        }
                    }
                    break;
                }
                else {
                    // Any square, branch or not, can match to.
                    if (cur.id == to.id) {
                        ret = true;
                        break;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// 最も近いその上の分岐を求める
        /// </summary>
        /// <returns>The last branch.</returns>
        /// <param name="from">From.</param>
        private Square GetLastBranch(Square from)
        {
            Square branch = null;
            // Steps back through the first predecessor of each square only, so where a square has
            // several predecessors just one way back is checked.
            for (Square cur = from; cur != null; cur = cur.GetPrevAll()[0]) {
                // The starting square is excluded even if it is a branch itself.
                if (cur != from && cur.HasBranch()) {
                    branch = cur;
                    break;
                }
                // Checked before the loop advances, so GetPrevAll()[0] is never read on a square
                // with no predecessors; reaching the start without finding a branch returns null.
                if (cur.GetPrevAll().Count == 0) {
                    break;
                }
            }
            return branch;
        }

        /// <summary>
        /// 分岐箇所のリストを返す
        /// </summary>
        /// <returns>The branches.</returns>
        private List<Square> GetBranches()
        {
            List<Square> branches = new List<Square>();
            // Lists every branch square on the board, in the order of the square list.
            foreach (Square cur in _squares) {
                // A square with more than one successor counts as a branch.
                if (cur.HasBranch()) {
                    branches.Add(cur);
                }
            }
            return branches;
        }
    }
}
