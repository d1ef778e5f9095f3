/// <summary>
/// Maps each information toggle to its heading text; any value outside the four handled cases
/// yields "Unknown".
/// </summary>
public static class ToggleInformationExtentions
{
	public static string GetTitle(this RaidBookPageAll.ToggleInformation toggle)
	{
		switch (toggle)
		{
			case RaidBookPageAll.ToggleInformation.Card:
				return "入手枚数";
			case RaidBookPageAll.ToggleInformation.Fragment:
				return "フラグメント数";
			case RaidBookPageAll.ToggleInformation.Core:
				return "獲得できるコア";
			case RaidBookPageAll.ToggleInformation.WeaponType:
				return "獲得できる武器種";
			default:
				return "Unknown";
		}
	}
}
