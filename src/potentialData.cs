//	潜在スキル情報とレベル
public class potentialData
{
	public int ability_id;
	/// <summary>
	/// CalcParamLimitBreakMax adds upgrade_param max_lv-1 times, so max_lv 1 contributes only the
	/// ability's base value.
	/// </summary>
	public int max_lv;
	public int upgrade_param;	// アップグレード値
	public int color_id;
	public int unlock_item_cnt;		// アンロックに必要なアイテムの数
	public int unlock_gold_cnt;		// アンロックに必要なゴールドの数
	public int upgrade_item_cnt;	// 1回のアップグレードに必要なアイテムの数
	public int upgrade_gold_cnt;	// 1回のアップグレードに必要なゴールドの数
}
