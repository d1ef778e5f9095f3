/// <summary>
/// Values several screens share.
/// </summary>
public static class GlobalConstants
{
	/// <summary>
	/// A card's rarity as the master data numbers it; the reward tables are indexed by this value.
	/// </summary>
	public enum Rarity
	{
		R = 3,
		SR = 4,
		SSR = 5,
		UR = 6,
	}
}
