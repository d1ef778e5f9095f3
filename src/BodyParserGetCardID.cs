/*
 * Maintains the player's owned card list and calls update on every non-null parsed card.
 */
using System.Collections.Generic;

public class BodyParserGetCardID : BaseBodyParser
{
	public BodyParserGetCardID()
	{
	}

	public override void Replace( object data )
	{
		// The list is refilled in place, and update then runs on each non-null item.
		ReplaceImpl<OwnedCard>( DataManager.user.player.ownedCard, data );
		if( DataManager.user.player.ownedCard != null ) {
			foreach( OwnedCard it in DataManager.user.player.ownedCard ) {
				if( it == null ) continue;
				it.update();
			}
		}
	}

	public override void Append( object data )
	{
		OwnedCard[] replaceDatas = MiniJSON.Json.ToObjectArray<OwnedCard[]>( data );
		foreach( var replace in replaceDatas ) {
			if( replace == null ) continue;
			replace.update();
		}
		// Appends everything parsed, with no duplicate check.
		DataManager.user.player.ownedCard.AddRange( replaceDatas );
	}

	public override void Override( object data )
	{
		OwnedCard[] replaceDatas = MiniJSON.Json.ToObjectArray<OwnedCard[]>( data );
		foreach( var replace in replaceDatas ) {
			if( replace == null ) continue;
			replace.update();
		}
		List<OwnedCard> ownedCardList = DataManager.user.player.ownedCard;
		for( int i = 0; i < replaceDatas.Length; i++ ) {
			int id = replaceDatas[i].ID;
			// Cards are matched by ID. For a known card only Lv is copied and the stored object is
			// kept; an unknown card is added as parsed.
			OwnedCard replaceOwnedCard = ownedCardList.Find( ( p ) => { return p.ID == id; } );
			if( replaceOwnedCard == null ) {
				ownedCardList.Add( replaceDatas[i] );
			}
			else {
				replaceOwnedCard.Lv = replaceDatas[i].Lv;
			}
		}
	}

	public override void Remove( object data )
	{
	}
}
