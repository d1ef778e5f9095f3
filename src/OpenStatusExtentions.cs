/// <summary>
/// True only when the status is opening, whether by raid key or by schedule.
/// </summary>
public static class OpenStatusExtentions
{
	public static bool IsOpening(this DispRaidBookBannerInfo.OpenStatus openStatus)
	{
		if (openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningByRaidKey ||
			openStatus == DispRaidBookBannerInfo.OpenStatus.OpeningBySchedule)
		{
			return true;
		}

		return false;
	}
}
