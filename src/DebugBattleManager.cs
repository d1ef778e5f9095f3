/// <summary>
/// バトルデバッグ. Holds the categories of the battle drama conditions (the drama's dramaType).
/// </summary>
public class DebugBattleManager
{
	public class DramaFlagItem
	{
		public enum CondCategory
		{
			Before,		// ボス登場前
			After,		// ボス登場後
			Win,		// 勝利
		}
	}
}
