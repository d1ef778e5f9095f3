/// <summary>
/// A search-based move that selects its target with AITargetType.Support.
/// </summary>
public class bhMoveSupport : bhMoveSearch {

    public bhMoveSupport(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveSupport;
    }
    protected override CharaBehavior SearchTarget() {
        return SearchTarget(AITargetType.Support);
    }
}
