/// <summary>
/// Reward-screen constants: prefab root folder, rarity skip time, and voice-type string.
/// </summary>
public static class RewardConstants
{
	public const string kResDirRoot = "2D_WC/Prefab/Reward";
	
	// ガチャの称号等が入ってる'４秒くらい'が、短縮出来るように
	public const float kTimeSkipToRarity = 4.5f;
	
	public const string kNewcommerVoiceType = "gacha";
}
