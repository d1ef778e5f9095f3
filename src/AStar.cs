/*
 * Finds a route on a 10 by 4 grid of cells for a character, treating cells under opposing
 * characters as blocked. Initialize builds the nodes once. CalcGrid or CalcLineOver then run Calc,
 * which resets the nodes, closes occupied cells and walks greedily from the start. Each step goes
 * through Open to the lowest-scoring unclosed neighbour, and the walk backs up along parent links
 * at dead ends. Player types stop at the stored goal cell, other types at the last column; on
 * success Path holds the nodes from start to end and IsFind is true.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A*でのキャラの最短ルート探索用 行動パス決定要クラス
/// </summary>
public class AStar
{
    public enum Status : int
    {
        None,
        Open,
        Closed,
    }

    public class Node
    {
        public Status status;
        public int cost;             // 実コストg
        public Node parent;
        public int heuristic;        // 推定コストh 
        public int x, z;             // グリッドの各座標

        public int GetScore()
        {
            return cost + heuristic; // Scoreをf(n) = g(n) + h(n)と定義する
        }
    }

    CharaType _type;
    Node[]    _grid;

    int _w = 0;
    int _h = 0;

    int _startX = 0;
    int _startZ = 0;
    int _goalX = 0;
    int _goalZ = 0;

    List<Node> _path = new List<Node>();
    public List<Node> Path { get { return _path; } }
    public bool IsFind { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="type"></param>
    public void Initialize(CharaType type)
    {
        _type = type;
        _w = 10;
        _h = 4;
        _grid = new Node[_w * _h];
        for (int i = 0; i < _grid.Length; i++)
        {
            Node node = new Node();
            // Row-major layout: index 23 gives x=3, z=2; GetNode and Close use the same z*_w+x
            // mapping.
            node.x = i % _w;
            node.z = i / _w;
            // Non-player types keep this column-based estimate, so cells nearer the last column
            // score lower: x=0 gives 1000, x=9 gives 100. Player types overwrite it when a node is
            // opened.
            node.heuristic = 100 * (_w - node.x);
            _grid[i] = node;
        }
    }

    /// <summary>
    /// クリア
    /// </summary>
    public void Clear()
    {
        // Only status and parent are reset; Open sets cost, and for players heuristic, again
        // whenever a node moves from None to Open.
        _path.Clear();
        foreach (var node in _grid)
        {
            node.status = Status.None;
            node.parent = null;
        }
    }


    /// <summary>
    /// マップの端の検出
    /// </summary>
    public bool CalcLineOver(int startX, int startZ)
    {
        // Sets no goal, so a non-player type stops on reaching column _w-1, while a player type
        // uses the goal stored by the last CalcGrid.
        return Calc(startX, startZ);
    }

    /// <summary>
    /// 移動パスを計算する(プレイヤーの探索用になるよ）
    /// </summary>
    /// <param name="startX"></param>
    /// <param name="startZ"></param>
    /// <param name="goalX"></param>
    /// <param name="goalZ"></param>
    /// <returns></returns>
    public bool CalcGrid(int startX, int startZ, int goalX, int goalZ)
    {
        _goalX = goalX;
        _goalZ = goalZ;
        return Calc(startX, startZ);
    }

    /// <summary>
    /// 計算
    /// </summary>
    /// <param name="startX"></param>
    /// <param name="startZ"></param>
    /// <returns></returns>
    bool Calc(int startX, int startZ)
    {
        _startX = startX;
        _startZ = startZ;
        Clear();
        // Cells under opposing characters are closed before the walk, so Open never steps onto
        // them; this has to follow Clear, which would reset them to None.
        var objs = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(_type.GetOpposition());
        foreach (var chara in objs)
        {
            Vector3 pos = chara._transform.position;
            int groundX = GroundManager.GetGroundX(pos.x);
            int groundZ = GroundManager.GetGroundZ(pos.z);
            Close(groundX, groundZ);
        }

        Node node = null;
        Node bestNode = null;
        int x = startX;
        int z = startZ;
        // Each pass moves forward until Open finds no unclosed neighbour, then either finishes,
        // steps back one node, or gives up.
        while (true)
        {
            bool Finished = false;

            /// open
            while ((node = Open(x, z)) != null)
            {
                x = node.x;
                z = node.z;
                bestNode = node;

                // goalList
                if (_type.IsPlayer())
                {
                    // プレイヤー側はゴールまでの探索
                    if (node.x == _goalX && node.z == _goalZ)
                    {
                        Finished = true;
                        break;
                    }
                }
                else
                {
                    // 敵側は一番遠い場所
                    if (node.x == _w - 1)
                    {
                        Finished = true;
                        break;
                    }
                }
            }

            if (Finished)
            {
                // The start node's parent is null after Clear, so the chain ends at the start and
                // Reverse puts it first.
                Node pathnode = bestNode;
                _path.Add(pathnode);
                while ((pathnode = pathnode.parent) != null)
                {
                    _path.Add(pathnode);
                }
                _path.Reverse();
                IsFind = true;
                return true;
            }

            /// 一番評価が小さいノードが閉じていたら
            if (bestNode != null && bestNode.parent != null)
            {
                x = bestNode.parent.x;
                z = bestNode.parent.z;
                bestNode = bestNode.parent;
            }
            else if (IsAllClosed(x, z))
            {
                IsFind = false;
                return false;
            }
        }
    }

    Node Open(int x, int z)
    {
        /// 開く
        int best = 10000;
        Node bestNode = null;
        Node parent = GetNode(x, z);
        // Closing the cell being expanded keeps the walk from returning to it.
        parent.status = Status.Closed;

        int[] escX = new int[] { -1, +1, +0, +0 };
        int[] escZ = new int[] { +0, +0, -1, +1 };

        for (int i = 0; i < escX.Length; ++i)
        {
            int escapeX = x + escX[i];
            int escapeZ = z + escZ[i];

            Node node = GetNode(escapeX, escapeZ);
            if (node == null)
            {
                continue;
            }

            if (node.status == Status.None)
            {
                node.status = Status.Open;
                node.parent = parent;
                // Cost is the Manhattan distance from the start cell, not the steps taken along
                // the path; e.g. start (2,1) and neighbour (3,0) give 2.
                node.cost = Mathf.Abs(_startX - escapeX) + Mathf.Abs(_startZ - escapeZ);
                if (_type.IsPlayer())
                {
                    // E.g. goal (7,2) and neighbour (3,1) give 10*(4+1)=50.
                    node.heuristic = 10 * (Mathf.Abs(_goalX - escapeX) + Mathf.Abs(_goalZ - escapeZ));
                }
            }

            // 閉じている場所は無視する
            if (node.status != Status.Closed)
            {
                int score = node.GetScore();
                // Strict < keeps the first of equal scores, in the -x, +x, -z, +z order of the
                // offset arrays.
                if (score < best)
                {
                    best = score;
                    bestNode = node;
                }
            }
        }
        return bestNode;
    }

    void Close(int x, int z)
    {
        int index = z * _w + x;
        if (index >= 0 && index < _grid.Length)
        {
            _grid[index].status = Status.Closed;
        }
    }
    Node GetNode(int x, int z)
    {
        // Off-grid coordinates return null, which Open and IsAllClosed skip.
        if (x < 0 || x >= _w || z < 0 || z >= _h)
        {
            return null;
        }

        int index = z * _w + x;
        return _grid[index];
    }

    /// 全部閉じているか
    bool IsAllClosed(int x, int z)
    {
        int[] escX = new int[] { -1, +1, +0, +0 };
        int[] escZ = new int[] { +0, +0, -1, +1 };

        for (int i = 0; i < escX.Length; ++i)
        {
            int escapeX = x + escX[i];
            int escapeZ = z + escZ[i];
            Node node = GetNode(escapeX, escapeZ);
            // Off-grid neighbours are ignored, so a corner cell needs only its two on-grid
            // neighbours closed.
            if (node != null)
            {
                if (node.status != Status.Closed)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
