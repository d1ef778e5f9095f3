/// <summary>
/// Move-search behavior that chooses its target with AITargetType.LowHp.
/// </summary>
public class bhMoveWeak : bhMoveSearch {
    public bhMoveWeak(CharaBehavior chr) : base(chr) {
        mode = BehaviorState.MoveWeak;
    }

    protected override CharaBehavior SearchTarget() {
        return SearchTarget(AITargetType.LowHp);
    }
}
