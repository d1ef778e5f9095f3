/// <summary>
/// A flat raid record that stores key_type as an int and adds a raid type, a condition and a weapon
/// type that defaults to -1.
/// </summary>
public class RaidSettingSimple
{
	public MstRaidSettingCondition condition_data;

	public int fragment_item_id;

	public string name;

	public int raid_id;

	public int key_type;

	public int key_num;

	public int key_time;

	public int unlock_date;

	public int open_date;

	public int raid_type;

	public int weapon_type = -1;

	public int[] potential_item_list;
}
