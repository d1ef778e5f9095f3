/// <summary>
/// 期間限定クエスト情報.
/// </summary>
public class BodyParserDailyBattleList : BaseBodyParser
{
	/// <summary>
	/// Key under which override and remove read each setting's id.
	/// </summary>
	const string kIDKey = "id";

	public BodyParserDailyBattleList()
	{
	}
	public override void Replace( object data )
	{
		daDailyBattle daily = DataManager.dailyBattle;
		// The setting list is refilled in place, so other holders of settingList see the new
		// contents.
		ReplaceImpl<DailyBattleSetting>( daily.settingList, data );
	}

	public override void Override( object data )
	{
		OverrideImpl<DailyBattleSetting>( DataManager.dailyBattle.settingList, data, kIDKey );
	}

	public override void Append( object data )
	{
		// Settings whose _uniqueKey is already present are skipped.
		AppendImpl<DailyBattleSetting>( DataManager.dailyBattle.settingList, data );
	}

	public override void Remove( object data )
	{
		RemoveImpl<DailyBattleSetting>( DataManager.dailyBattle.settingList, data, kIDKey );
	}
}
