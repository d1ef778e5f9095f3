/// <summary>
/// Groups job types through extension methods. The three thief variants form the thief group, and
/// every job except Golem and Animal counts as human. IsSpecial covers All, Meta, the thief jobs,
/// Golem and Animal, leaving Attacker, Rider and Shooter outside it.
/// </summary>
public static class JobTypeExt
{
    public static bool IsAttacker(this JobType type)
    {
        return type == JobType.Attacker;
    }
    public static bool IsRider(this JobType type)
    {
        return type == JobType.Rider;
    }
    public static bool IsShooter(this JobType type)
    {
        return type == JobType.Shooter;
    }
    public static bool IsThief(this JobType type)
    {
        return type == JobType.SummonThief || type == JobType.PointThief || type == JobType.Thief;
    }
    public static bool IsHuman(this JobType type)
    {
        return type != JobType.Golem && type != JobType.Animal;
    }
    public static bool IsSpecial(this JobType type)
    {
        return type == JobType.All || type == JobType.Thief || type == JobType.SummonThief || type == JobType.PointThief ||
            type == JobType.Golem || type == JobType.Animal || type == JobType.Meta;
    }
}
