/*
 * Fills DataManager.user.offeredList from the list member of the server payload and calls update
 * on each entry; the other operations do nothing.
 */
using System.Collections.Generic;
using MiniJSON;


public class BodyParserFriendOfferedList : BaseBodyParser
{
	public BodyParserFriendOfferedList()
	{
	}

	public override void Replace( object data )
	{
		Dictionary<string, object> json = data as Dictionary<string, object>;

		List<FriendInfo> list = DataManager.user.offeredList;

		FriendInfo[] arr = ReplaceImpl<FriendInfo>( list, json[ "list" ] );
		foreach( FriendInfo it in arr ) {
			it.update();
		}
		object validtime = null;
		// validtime is optional here; when it is absent the stored expiry is left as it was.
		if( json.TryGetValue( "validtime", out validtime ) ) {
			DataManager.user.OfferedListExpire = int.Parse( validtime.ToString() );
		}
	}

	public override void Append( object data )
	{
	}

	public override void Override( object data )
	{
	}

	public override void Remove( object data )
	{
	}
}
