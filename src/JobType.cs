/// <summary>
/// キャラクタータイプ
/// </summary>
public enum CharaType
{
    Player,
    Enemy,
    None,
}

/// <summary>
/// ジョブタイプ
/// </summary>
public enum JobType
{
    Attacker,   //前衛
    Shooter,    //後衛
    Rider,      //突撃
    All,        //全職対象
    Thief,      //敵盗賊
    SummonThief,//召喚盗賊
    PointThief, //ポイント盗賊
    Golem,      //ゴーレム
    Animal,     //動物
    Meta,       //メタスライム
}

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
        // These three thief kinds all count as thieves.
        return type == JobType.SummonThief || type == JobType.PointThief || type == JobType.Thief;
    }
    public static bool IsHuman(this JobType type)
    {
        // Everything except Golem and Animal counts as human, including Meta and All.
        return type != JobType.Golem && type != JobType.Animal;
    }
    public static bool IsSpecial(this JobType type)
    {
        // Everything except Attacker, Shooter and Rider.
        return type == JobType.All || type == JobType.Thief || type == JobType.SummonThief || type == JobType.PointThief ||
            type == JobType.Golem || type == JobType.Animal || type == JobType.Meta;
    }
}
