/*
 * Keeps the battle helper array, DataManager.battle.helperMaster, filled from the list member of
 * the payload and records its validity time. Replace takes the whole list; override merges by uid.
 */
using System.Collections.Generic;
using MiniJSON;

public class BodyParserHelpList : BaseBodyParser
{
	public BodyParserHelpList()
	{
	}

	public override void Replace( object data )
	{
		Dictionary<string, object> json = data as Dictionary<string, object>;

		UnityEngine.Debug.Log( json["list"].ToString() );

		// Each helper gets update before the array is stored.
		FriendInfo[] arr = Json.ToObjectArray<FriendInfo[]>( json["list"] );
		foreach( FriendInfo it in arr ) {
			it.update();
		}
		DataManager.battle.helperMaster = arr;

		object validtime = null;
		// Without validtime, the current server time is stored instead.
		if( json.TryGetValue( "validtime", out validtime ) ) {
            DataManager.battle.helperValidTime = int.Parse( validtime.ToString() );
        }
        else {
            DataManager.battle.helperValidTime = DataManager.getServerTime();
        }
    }

	public override void Append( object data )
	{
	}

	public override void Override( object data )
	{
		Dictionary<string, object> json = data as Dictionary<string, object>;

		FriendInfo[] arr = Json.ToObjectArray<FriendInfo[]>( json["list"] );

		List<FriendInfo> list = new List<FriendInfo>();
		// An old helper is kept only if its uid is absent from the incoming list. Example: old
		// uids [1, 2, 3] with incoming [2, 4] keeps 1 and 3, then adds the first incoming entry,
		// 2, giving [1, 3, 2].
		foreach( FriendInfo it1 in DataManager.battle.helperMaster ) {

			bool found = false;
			foreach( FriendInfo it2 in arr ) {
				if( it1.uid == it2.uid ) {
					found = true;
					break;
				}
			}
			if( found == false ) {
				list.Add( it1 );
			}
		}
		foreach( FriendInfo it in arr ) {
			it.update();
			list.Add( it );
			break;//ここで1回だけにしてしまおう
		}

		DataManager.battle.helperMaster = list.ToArray();
		object validtime = null;
		if( json.TryGetValue( "validtime", out validtime ) ) {
            DataManager.battle.helperValidTime = int.Parse( validtime.ToString() );
        }
        else {
            DataManager.battle.helperValidTime = DataManager.getServerTime();
        }
    }

	public override void Remove( object data )
	{
	}
}
