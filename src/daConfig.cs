/// <summary>
/// Holds config defaults. GetHelpBonus returns help_bonus[1] for a friend and help_bonus[0]
/// otherwise, so the array needs at least two entries. adventure_discount works out to (100 − 25) ×
/// 0.01 = 0.75.
/// </summary>
public class daConfig {
	public int search_recover = 16 * 60;
	public int stamina_recover = 8 * 60;
	public int card_limit = 300;
	public int weapon_limit = 500;
	public int present_recv = 10;
	public bool resume_update = true;
	public int helper_recycle = 12 * 60 * 60;
	public int friend_recycle = 60 * 60;
	public int friend_last = 24 * 60 * 60;

	public bool friend = false;

	public int[] help_bonus = {
		5, 
		10
	};

	public int chara_ability_lv_limit = 10;

	public float adventure_discount = (100.0f - 25.0f) * 0.01f;

	public int GetHelpBonus(bool isFriend) {
		return help_bonus[ isFriend ? 1 : 0 ];
	}
}
