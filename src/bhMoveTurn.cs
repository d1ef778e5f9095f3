/// <summary>
/// A near-target move that becomes available only after the character has stood at ground x 8 at
/// least once. From then on, the inherited entry check decides.
/// </summary>
public class bhMoveTurn : bhMoveNear {
    bool _start;
    public bhMoveTurn(CharaBehavior chr):base(chr) { mode = BehaviorState.MoveTurn; }
    public override bool CheckEntry() {
        if (_chara.GroundX() == 8) {
            _start = true;
        }

        if (!base.CheckEntry()) {
            return false;
        }
        return _start && base.CheckEntry();
    }
}
