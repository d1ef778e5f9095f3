/*
 * Rebuilds the global game settings from the global member of the payload on replace or override;
 * append and remove do nothing.
 */
using System.Collections.Generic;


public class BodyParserGameData : BaseBodyParser
{
	public BodyParserGameData()
	{
	}

	public override void Replace( object data )
	{
		Parse( data );
	}

	public override void Append( object data )
	{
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
		Dictionary<string, object> json = objData as Dictionary<string, object>;

		object globalInfo = null;
		if( json.TryGetValue( "global", out globalInfo ) ) {
			// A fresh GlobalInfo is filled each time, so earlier settings are dropped; without a
			// global member the old settings stay.
			DataManager.gameinfo.settings = new GlobalInfo();
			MiniJSON.Json.ToObject( DataManager.gameinfo.settings, globalInfo );
		}
	}
}
