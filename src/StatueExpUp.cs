/// <summary>
/// 自相棒がステータスアップ効果を出すための条件情報クラス
/// </summary>
public class StatueExpUp
{
	// 取得経験値増加効果消失までの時間
	public int validtime;

	// 現在の所持経験値からの上昇比率
	public float rate;
}
