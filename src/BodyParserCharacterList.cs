/*
 * Keeps the player's character array, DataManager.user.player.chara, in step with server data,
 * matching by idx and calling update on each character it writes; remove does nothing.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BodyParserCharacterList : BaseBodyParser
{
	public override void Replace( object data )
	{
		daUser user = DataManager.user;
		PlayerInfo player = user.player;
		// The array is replaced outright, not merged.
		CharaInfo[] operations = ReplaceImpl<CharaInfo>( data );
		//サーバから受け取ったデータを保持.
		player.chara = operations;
		foreach( CharaInfo chara in operations ) {
			chara.update();
		}
	}

	public override void Override( object data )
	{
		List<object> arrCharas = data as List<object>;
		if( arrCharas != null ) {
			foreach( object one in arrCharas ) {
				object idx = null;
				Dictionary<string, object> chara = one as Dictionary<string, object>;
				if( chara.TryGetValue( "idx", out idx ) ) {

					CharaInfo target = DataManager.user.player.GetCharaInfoByIndex( long.Parse( idx.ToString() ) );
					Json.ToObject( target, chara );

					target.update();
				}
			}
		}
	}

	public override void Append( object data )
	{
		CharaInfo[] arr = Json.ToObjectArray<CharaInfo[]>( data );

		foreach( CharaInfo card in arr ) {
			card.update();
		}
		//リストに結果を追加する.
		if( arr != null ) {
			if( DataManager.user.player.chara == null ) {
				DataManager.user.player.chara = arr;
			}
			else {
				// Same merge as for cards: a matching idx overwrites its slot and any other grows
				// the array by one. currentLength tracks the growth, so later entries in the batch
				// can match newly added ones.
				int currentLength = DataManager.user.player.chara.Length;
				foreach( CharaInfo info in arr ) {
					bool bReplaced = false;
					for( int i = 0; i < currentLength; i++ ) {
						if( DataManager.user.player.chara[i].idx == info.idx ) {
							DataManager.user.player.chara[i] = info;
							bReplaced = true;
							break;

						}
					}
					if( bReplaced ) {
						continue;
					}
					Array.Resize( ref DataManager.user.player.chara, currentLength + 1 );
					DataManager.user.player.chara[currentLength] = info;
					currentLength++;
				}
			}
			// 天界図書館専用の検索用データにも格納
			if( SequenceManager.IsTutorial() == false ) {
				// Outside the tutorial, only the first character of the batch is stored as search
				// data.
				DataManager.localMap.SetSearchAppendedCharaInfo( arr[0] );
			}
		}
	}

	public override void Remove( object data )
	{
	}
}
