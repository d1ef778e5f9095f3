/// <summary>
/// Behaves like MoveNear, but only after the unit has once reached column 8; from then on it stays
/// unlocked.
/// </summary>
public class bhMoveTurn : bhMoveNear {
    bool _start;
    public bhMoveTurn(CharaBehavior chr):base(chr) { mode = BehaviorState.MoveTurn; }
    public override bool CheckEntry() {
        if (!base.CheckEntry()) {
            return false;
        }

        if (_chara.GroundX() == 8) {
            _start = true;
        }
        return _start && base.CheckEntry();
    }
}
