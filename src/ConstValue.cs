/// <summary>
/// マスターデータで共通に使う定数
/// </summary>
public static class ConstValue
{
	// 条件の範囲指定(0:無し 1:上限 2:下限 3:一致 4:除外)
	public enum Range
	{
		None,
		L,			// 上限: 対象 <= 値
		G,			// 下限: 対象 >= 値
		Only,		// 一致: 対象 == 値
		Except,		// 除外: 対象 != 値
	}
}
