/*
 * Stores GreatBattle dice information in MetaDataManager, replacing the whole array on replace,
 * override and append.
 */
using MiniJSON;
using GreatBattle;

public class BodyParserGreatBattleDice :
BaseBodyParser
{
	public BodyParserGreatBattleDice()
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
		metaData.diceInfos = Json.ToObjectArray<MetaDataManager.DiceInfo[]>( data );
	}

	private void Delete( object data )
	{
		// Remove leaves a one-element array holding the element type's default value rather than
		// an empty one.
		MetaDataManager.GetInstance().diceInfos = new MetaDataManager.DiceInfo[1];
	}
}
