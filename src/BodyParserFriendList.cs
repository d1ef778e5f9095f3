/*
 * Applies server friend data to DataManager.user.friendList. Each payload is an object whose list
 * member holds the friend entries and whose validtime member holds the list's expiry. Every
 * operation applies the list through the shared helpers, then sets the player's friend count from
 * the list size and stores the expiry.
 */
using System.Collections.Generic;
using MiniJSON;


public class BodyParserFriendList : BaseBodyParser
{
	private const string kIDKey = "uid";
	private const string kListKey = "list";
	private const string kValidTimeKey = "validtime";

	public BodyParserFriendList()
	{
	}

	public override void Replace( object data )
	{
		List<FriendInfo> list = DataManager.user.friendList;

		FriendInfo[] arr = ReplaceImpl<FriendInfo>( list, GetListObject( data ) );
		for( int i = 0; i < arr.Length; i++ ) {
			RefreshFriend( arr[i] );
		}
        // The count is taken after the list has changed, so it matches what the list now holds.
        DataManager.user.player.friendCnt = list.Count;

		ParseValidTime( data );
	}

	public override void Append( object data )
	{
		List<FriendInfo> list = DataManager.user.friendList;

		// RefreshFriend runs on every parsed entry, including ones skipped as already in the list.
		FriendInfo[] arr = AppendImpl<FriendInfo>( list, GetListObject( data ) );
		for( int i = 0; i < arr.Length; i++ ) {
			RefreshFriend( arr[i] );
		}

		DataManager.user.player.friendCnt = list.Count;

		ParseValidTime( data );
	}

	public override void Override( object data )
	{
		List<FriendInfo> list = DataManager.user.friendList;
		// Friends are matched by uid, and RefreshFriend runs on each updated or newly created one.
		OverrideImpl<FriendInfo>( list, GetListObject( data ), kIDKey, RefreshFriend );
		DataManager.user.player.friendCnt = list.Count;

		ParseValidTime( data );
	}

	public override void Remove( object data )
	{
		List<FriendInfo> list = DataManager.user.friendList;
		RemoveImpl<FriendInfo>( list, GetListObject( data ), kIDKey );
		DataManager.user.player.friendCnt = list.Count;

		ParseValidTime( data );
	}

	private void RefreshFriend( FriendInfo friend )
	{
		if( friend == null ) {
			return;
		}

		friend.update();
		// Marks the entry as a friend helper after update.
		friend.helperType = FriendInfo.HelperType.Friend;
	}

	private object GetChildObject( object data, string key )
	{
		Dictionary<string, object> json = data as Dictionary<string, object>;

		// The indexer throws KeyNotFoundException when the key is absent, so both list and
		// validtime are required.
		return json[key];
	}

	private object GetListObject( object data )
	{
		return GetChildObject( data, kListKey );
	}

	private object GetValidTimeObject( object data )
	{
		return GetChildObject( data, kValidTimeKey );
	}

	private void ParseValidTime( object data )
	{
		object objValidTime = GetValidTimeObject( data );
		string inStr = objValidTime.ToString();
		// The expiry must parse as an int, or int.Parse throws.
		DataManager.user.FriendListExpire = int.Parse( inStr );
	}
}
