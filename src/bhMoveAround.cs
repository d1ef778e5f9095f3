/*
 * Moves a character along z to another ground line, keeping its x fixed while walking. This
 * happens when no targetable enemy shares its line but one stands on a randomly picked line.
 */
using System.Collections.Generic;
using UnityEngine;

public class bhMoveAround : bhMoveBase {

    public bhMoveAround(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveAround;
    }

    public override bool CheckEntry() {
        if (!base.CheckEntry()) return false;

        if (_chara._ability.AttackAbility.IsAllDirShot()) return false;


        // Counts targetable opposing characters per ground z line. The array holds four lines,
        // indices 0 to 3.
        int[] cnt = new int[4];
        int groundZ = _chara.GroundZ();

        CharaType ctype = _chara._type.GetOpposition();
        List<CharaBehavior> list = CharacterManager.Instance.GetCharas(ctype);
        foreach (CharaBehavior chara in list) {
            if (chara.IsTargetable()) {
                cnt[chara.GroundZ()]++;
            }
        }

        // その他の場合
        if (groundZ < 4 && cnt[groundZ] > 0) {
            return false;
        }


        int rand = GroundManager.GetRandomLine(groundZ, 3);
        if (cnt[rand] != 0) {
            SetTarget(GroundManager.GetPos(_chara.GroundX(), rand));
            return true;
        }

        return false;
    }
    public override void StartTask() {
        _chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
    }
    public override bool Execute() {

        var target = GetTarget();
        target.x = _chara.transform.position.x;
        float length = MoveTo(target);
        if (length < Constants.PositionDiffThres) {
            return true;
        }

        return false;
    }
}
