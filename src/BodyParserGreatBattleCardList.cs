/*
 * Hands character data lists to the GreatBattle DataLoader. Replace and append send the whole list
 * to SetAllCharacters, override sends it to OverrideCharacters, and remove does nothing.
 */
using GreatBattle;
using System.Collections.Generic;

public class BodyParserGreatBattleCardList : BaseBodyParser
{
	public BodyParserGreatBattleCardList()
	{
	}

	//レスポンス初期化処理
	public override void Replace( object data )
	{
		AddList( data );
	}

	//initしたリストに対して、差分をOverrideしていく
	public override void Override( object data )
	{
		// The cast throws InvalidCastException unless data is a List<object>.
		var overrideCharaList = (List<object>)data;
		DataLoader.GetInstance().OverrideCharacters( overrideCharaList );
	}

	//未更新.サーバー側も未実装
	public override void Append( object data )
	{
		AddList( data );
	}

	//未更新
	public override void Remove( object data )
	{
		
	}

	public void AddList( object data )
	{
		var charaList = (List<object>)data;

		DataLoader.GetInstance().SetAllCharacters( charaList ); 
	}
}
