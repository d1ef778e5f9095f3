/*
 * Keeps the player's card array, DataManager.user.player.card, in step with server data, matching
 * cards by idx and calling update on each card it writes. Appended cards are also recorded in the
 * local reward card list.
 */
using System.Collections.Generic;
using MiniJSON;


public class BodyParserCardList :
BaseBodyParser
{
	public override void Replace( object data )
	{
		// The array is replaced outright and update runs on each new card.
		DataManager.user.player.card = ReplaceImpl<CardInfo>( data );
		foreach( CardInfo card in DataManager.user.player.card ) {
			card.update();
		}
	}

	public override void Override( object data )
	{
		List<object> arrCharas = data as List<object>;
		if( arrCharas != null ) {
			foreach( object one in arrCharas ) {
				Dictionary<string, object> chara = one as Dictionary<string, object>;
				object idx;
				if( chara.TryGetValue( "idx", out idx ) ) {

					// The card is looked up by idx and filled in place from the entry; entries
					// without idx are skipped.
					CardInfo target = DataManager.user.player.GetCardInfoByIndex( long.Parse( idx.ToString() ) );
					Json.ToObject( target, chara );

					target.update();
				}
			}
		}

	}

	public override void Append( object data )
	{
		CardInfo[] arr = Json.ToObjectArray<CardInfo[]>( data );

		foreach( CardInfo card in arr ) {
			card.update();
		}

		//リストに結果を追加する.
		if( arr != null ) {
			if( DataManager.user.player.card == null ) {
				DataManager.user.player.card = arr;
			}
			else {
				// A card whose idx already exists overwrites that slot; any other card grows the
				// array by one. currentLength counts the added cards too, so a later card in the
				// same batch can match one added earlier. Example: idx [1, 2] plus incoming [2, 3]
				// gives [1, 2(new), 3].
				int currentLength = DataManager.user.player.card.Length;
				foreach( CardInfo info in arr ) {
					bool bReplaced = false;
					for( int i = 0; i < currentLength; i++ ) {
						if( DataManager.user.player.card[i].idx == info.idx ) {
							DataManager.user.player.card[i] = info;
							bReplaced = true;
							break;

						}
					}
					if( bReplaced ) {
						continue;
					}
					System.Array.Resize( ref DataManager.user.player.card, currentLength + 1 );
					DataManager.user.player.card[currentLength] = info;
					currentLength++;
				}
			}
		}

		// カードゲットのリストも更新対象にする...基本獲得以外ではAppendされないはず
		List<CardInfo> rewardCardList = DataManager.localReward._rewardCardList;
		// Every parsed card is added, including those that replaced an existing slot.
		foreach( CardInfo it in arr ) {
			rewardCardList.Add( it );
		}
	}

	public override void Remove( object data )
	{
		List<long> removes = new List<long>();

		List<object> arrEvents = data as List<object>;
		if( arrEvents != null ) {
			foreach( object vart in arrEvents ) {
				Dictionary<string, object> props = vart as Dictionary<string, object>;
				object idx;
				if( props.TryGetValue( "idx", out idx ) ) {
					removes.Add( long.Parse( idx.ToString() ) );
				}
			}
		}
		// All idx values are collected first and removed in a single call.
		DataManager.user.player.RemoveCards( removes.ToArray() );
	}
}
