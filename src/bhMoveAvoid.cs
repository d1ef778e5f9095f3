/*
 * Walks a character toward the enemy goal along an A* path that CalcLineOver computes from its
 * current ground cell. CheckEntry recomputes the path at most every 3 seconds and enters only when
 * a path was found. While moving, a nearby enemy triggers a recompute every 0.5 seconds. Execute
 * follows the path node by node through CheckNextTarget and ends when no path exists or the final
 * target is reached.
 */
using System.Collections.Generic;
using UnityEngine;

public class bhMoveAvoid : bhMoveBase {
    float _timer;
    float _nearTimer;
    AStar _aStar = new AStar();

    public bhMoveAvoid(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveAvoid;
        _aStar.Initialize(chr._type);
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) return false;
        // This timer only runs down while CheckEntry is being polled. It starts at 0, so the first
        // poll computes a path.
        _timer -= Time.deltaTime;
        if (_timer < 0f) {
            CalcPath();
            _timer = 3f;
        }

        if (!_aStar.IsFind) {
            return false;
        }

        return true;
    }

    public override void StartTask() {
        SetTarget(GroundManager.GetEnemyGoalPos(_chara.GroundZ()));
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
        _nearTimer = 0f;
    }
    public override bool Execute() {
        if (_chara.GetNearEnemy() != null) {
            _nearTimer -= Time.deltaTime;
            if (_nearTimer < 0f) {
                CalcPath();
                _nearTimer = 0.5f;
            }
        }

        if (!_aStar.IsFind) {
            return true;
        }


        // 次の目標地点への移動
        if (CheckNextTarget()) {
            MoveTo(GetTarget());
        }
        // 目標地点へ到着
        else if (MoveTo(GetTarget()) < Constants.PositionDiffThres) {
            return true;
        }

        return false;
    }


    // 次のPosを変更
    bool CheckNextTarget() {
        Vector3 pos = _chara.transform.position;
        int gX = GroundManager.GetGroundX(pos.x);
        int gZ = GroundManager.GetGroundZ(pos.z);

        List<AStar.Node> path = _aStar.Path;
        // Finds the node the character stands on and aims at the node after it. Standing on the
        // last node, or off the path, returns false, and Execute then moves toward the current
        // target and ends on arrival.
        for (int i = 0; i < path.Count; ++i) {
            AStar.Node node = path[i];
            if (node.x == gX && node.z == gZ) {
                if (i != path.Count - 1) {
                    AStar.Node n = path[i + 1];
                    SetTarget(GroundManager.GetPos(n.x, n.z));
                    return true;
                }
            }
        }
        return false;
    }

    // A*での経路算出
    void CalcPath() {
        Vector3 pos = _chara.transform.position;
        int gX = GroundManager.GetGroundX(pos.x);
        int gZ = GroundManager.GetGroundZ(pos.z);

        _aStar.CalcLineOver(gX, gZ);
    }
}
