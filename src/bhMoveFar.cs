/// <summary>
/// A search-based move that selects its target with AITargetType.Far.
/// </summary>
public class bhMoveFar : bhMoveSearch {
    public bhMoveFar(CharaBehavior chr):base(chr) {
        mode = BehaviorState.MoveFar;
    }

    protected override CharaBehavior SearchTarget() {
        return SearchTarget(AITargetType.Far);
    }
}
