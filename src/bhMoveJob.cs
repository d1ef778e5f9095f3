/// <summary>
/// A search-based move that selects its target with AITargetType.Job.
/// </summary>
public class bhMoveJob : bhMoveSearch {
    public bhMoveJob(CharaBehavior chr):base(chr) {
        mode = BehaviorState.MoveJob;
    }

    protected override CharaBehavior SearchTarget()
    {
        return SearchTarget(AITargetType.Job);
    }
}
