/*
 * Keeps the GreatBattle item array in MetaDataManager up to date. Replace swaps in the parsed
 * array, while override and append merge by item_id; remove does nothing.
 */
using MiniJSON;
using GreatBattle;

public class BodyParserGreatBattleItem :
BaseBodyParser
{
	public BodyParserGreatBattleItem()
	{
	}

	//レスポンス初期化処理
	public override void Replace( object data )
	{
		ReplaceJson( data );
	}

	//initしたリストに対して、差分をOverrideしていく
	public override void Override( object data )
	{
		OverrideJson( data );
	}

	//未更新.サーバー側も未実装
	public override void Append( object data )
	{
		AddJson( data );
	}

	//未更新 リストから削除する仕様はないと思う.
	public override void Remove( object data )
	{

	}

	public void ReplaceJson( object data )
	{
		var metaData = MetaDataManager.GetInstance();
		metaData.itemInfos = Json.ToObjectArray<MetaDataManager.ItemInfo[]>( data );
	}

	public void AddJson( object data )
	{
		OverrideJson( data );
	}

	public void OverrideJson( object data )
	{
		var metaData = MetaDataManager.GetInstance();
		// A null parse leaves the array unchanged.
		var items = Json.ToObjectArray<MetaDataManager.ItemInfo[]>( data );
		if( items != null ) {
			if( metaData.itemInfos == null ) {
				metaData.itemInfos = items;
			}
			else {
				int currentLength = metaData.itemInfos.Length;
				foreach( MetaDataManager.ItemInfo info in items ) {
					// An item_id already present overwrites its slot. A new one grows the array by
					// one and is searched on later, so duplicates within one batch end up in one
					// slot. Example: ids [10, 20] merged with [20, 30] give [10, 20(new), 30].
					int findIndex = System.Array.FindIndex( metaData.itemInfos, ( p ) => { return p.item_id == info.item_id; } );
					if( findIndex < 0 ){
						System.Array.Resize( ref metaData.itemInfos, currentLength + 1 );
						metaData.itemInfos[currentLength] = info;
						currentLength++;
					}else if( findIndex >= 0 && findIndex < currentLength ){
						metaData.itemInfos[findIndex] = info;
					}
				}
			}
		}
	}

	private void Delete( object data )
	{
		// Resets to a one-element array holding the element type's default value.
		MetaDataManager.GetInstance().itemInfos = new MetaDataManager.ItemInfo[1];
	}
}
