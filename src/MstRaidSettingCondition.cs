/// <summary>
/// Holds one quest id, which RaidSettingSimple carries as its condition data.
/// </summary>
public class MstRaidSettingCondition
{
	public int quest_id;

	public MstRaidSettingCondition()
	{
	}
}
