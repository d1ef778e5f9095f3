/// <summary>
/// Map kinds: None first at 0, then ten modes numbered 1 to 10.
/// </summary>
public enum MapType
{
    None,
    ChainStory,
    DailyBattle,
    Home,
    Search,
    Past,
    Raid,
    RaidBook,
    Subjugation,
    TimeDrive,
    GreatBattle,
}
