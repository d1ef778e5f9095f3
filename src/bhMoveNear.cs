
/// <summary>
/// A search-based move that selects its target with AITargetType.Near.
/// </summary>
public class bhMoveNear : bhMoveSearch {
    public bhMoveNear(CharaBehavior chr)
    : base(chr) {
        mode = BehaviorState.MoveNear;
    }

    protected override CharaBehavior SearchTarget()
    {
        return SearchTarget(AITargetType.Near);
    }
}
