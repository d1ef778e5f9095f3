/*
 * Stores the GreatBattle response info array in MetaDataManager, replacing it whole on replace,
 * override and append.
 */
using MiniJSON;
using GreatBattle;

public class BodyParserGreatBattleList :
BaseBodyParser
{
	public BodyParserGreatBattleList()
	{

	}

	//レスポンス初期化処理
	public override void Replace( object data )
	{
		Parse( data );
	}

	//initしたリストに対して、差分をOverrideしていく
	public override void Override( object data )
	{
		Parse( data );
	}

	//未更新.サーバー側も未実装
	public override void Append( object data )
	{
		Parse( data );
	}

	//未更新
	public override void Remove( object data )
	{
		Delete( data );
	}

	public void Parse( object data )
	{
		var metaData = MetaDataManager.GetInstance();
		metaData.lastResponseInfos = Json.ToObjectArray<MetaDataManager.ResponseInfo[]>( data );
	}

	private void Delete( object data )
	{
		// Remove leaves a one-element array with the element type's default value, not an empty
		// one.
		MetaDataManager.GetInstance().lastResponseInfos = new MetaDataManager.ResponseInfo[1];
	}
}
