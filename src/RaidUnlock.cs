/// <summary>
/// Raid unlock limit record; its IBodyTargetData key is raid_id widened to long.
/// </summary>
public class RaidUnlock : IBodyTargetData
{
	public int raid_id;

	public int unlock_limit;

	public RaidUnlock()
	{
	}

	public long _uniqueKey
	{
		get
		{
			return (long)this.raid_id;
		}
	}
}
