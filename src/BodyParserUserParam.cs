/*
 * Reads the friend_offered entry of a dictionary payload into DataManager.user.offeredCount, for
 * both Replace and Override.
 */
using MiniJSON;
using System;
using System.Collections.Generic;

public class BodyParserUserParam : BaseBodyParser
{
    public BodyParserUserParam() { }

    public override void Replace(object objData)
    {
		Parse(objData);
    }

    public override void Append(object data)
    {
        throw new NotImplementedException();
	}

    public override void Override(object objData)
    {
		Parse(objData);
    }

    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }

	private void Parse(object objData)
	{
		Dictionary<string, object> obj = objData as Dictionary<string, object>;
		
		object outdata = null;
		// A new FriendOfferedCount is built each time the key is present; without the key, the
		// previous value stays.
		if (obj.TryGetValue("friend_offered", out outdata))
		{
			DataManager.user.offeredCount = new FriendOfferedCount();
			Json.ToObject(DataManager.user.offeredCount, outdata);
		}
	}
}
