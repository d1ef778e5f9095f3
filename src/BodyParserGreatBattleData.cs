/*
 * Loads the last GreatBattle response into MetaDataManager on replace, override and append, and
 * resets it to a new ResponseData on remove.
 */
using MiniJSON;
using GreatBattle;

public class BodyParserGreatBattleData :
BaseBodyParser
{
	public BodyParserGreatBattleData()
	{
	}

	//レスポンス初期化処理
	public override void Replace( object data )
	{
		AddJson( data );
	}

	//initしたリストに対して、差分をOverrideしていく
	public override void Override( object data )
	{
		AddJson( data );
	}

	//未更新.サーバー側も未実装
	public override void Append( object data )
	{
		AddJson( data );
	}

	//未更新
	public override void Remove( object data )
	{
		Delete( data );
	}

	public void AddJson( object data )
	{
		var metaData = MetaDataManager.GetInstance();

		Json.ToObject( metaData.lastResponse, data );
		// SetParty runs after the response is filled, so it sees the new data.
		metaData.SetParty();

		int diceNum = metaData.lastResponse.dice_get_num;

		// The ticket effect flag is set only when at least one die was gained; zero or a negative
		// count clears it.
		metaData.needEffectGreatBattleTicket = ( diceNum > 0 );
	}


	private void Delete( object data )
	{
		MetaDataManager.GetInstance().lastResponse = new MetaDataManager.ResponseData();
	}
}
