/*
 * Sets the player's owned item counts from an array of item_id and cnt entries. Replace, append
 * and override all do the same; remove does nothing.
 */
using System;
using System.Collections.Generic;
using MiniJSON;


public class BodyParserItemList : BaseBodyParser
{
	public BodyParserItemList()
	{
	}

	public override void Replace( object data )
	{
		Parse( data );
	}

	public override void Append( object data )
	{
		Parse( data );
	}

	public override void Override( object data )
	{
		Parse( data );
	}

	public override void Remove( object data )
	{
	}

	void Parse( object objData )
	{
		List<object> json = objData as List<object>;
		if( json == null ) {
			return;
		}
		object val = null;

		object objKey;
		PlayerInfo player = DataManager.user.player;
		foreach( object vart in json ) {
			Dictionary<string, object> props = vart as Dictionary<string, object>;
			// Entries need both item_id and cnt; anything else is skipped.
			if( props.TryGetValue( "item_id", out objKey ) &&
				props.TryGetValue( "cnt", out val ) ) {
				int itemId = Int32.Parse( objKey.ToString() );
				// Only ids from 1 to 311001 are stored; any other id is ignored.
				if( 0 < itemId && itemId < 311002 ) {
					player.SetOwnItem( itemId, Int32.Parse( val.ToString() ) );
				}
			}
		}
	}
}
