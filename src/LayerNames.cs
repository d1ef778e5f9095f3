/// <summary>
/// レイヤー名. Names of the layers the battle GUI, ability UI, tutorial UI and cut-in models are put on.
/// </summary>
public static class LayerNames
{
	public const string GUI = "GUI";
	public const string BattleAbilityUI = "BattleAbilityUI";
	public const string BattleTutorialUI = "BattleTutorialUI";
	public const string BattleEvent = "BattleEvent";
}
