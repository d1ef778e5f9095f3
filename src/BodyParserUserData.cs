/*
 * Sets up the player record from a user payload. Replace builds a new PlayerInfo and installs it
 * on DataManager.user. Override fills the current player in place, or falls back to Replace when
 * there is none. Both use name as heroName when the payload gives no hero name.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

public class BodyParserUserData : BaseBodyParser
{
    public BodyParserUserData() { }

    public override void Replace(object objData)
    {
        PlayerInfo playerInfo = new PlayerInfo();
        Json.ToObject(playerInfo, objData);

        // The player is installed before the defaults below are applied; they still reach it
        // because it is the same object.
        DataManager.user.player = playerInfo;
        if(playerInfo.heroName == null)
        {
            playerInfo.heroName = playerInfo.name;
        }

        Dictionary<string, object> dict = objData as Dictionary<string, object>;
        // Override does not apply this tutorial default, so it only happens when a player is first
        // built.
        if (!dict.ContainsKey("tutorial"))
        {
			playerInfo.tutorial = 1024;
        }
    }

    public override void Append(object data)
    {
        throw new NotImplementedException();
    }

    public override void Override(object objData)
    {
        PlayerInfo ownPlayer = DataManager.user.player;
        if (ownPlayer != null)
        {
            Json.ToObject(ownPlayer, objData);
            if(ownPlayer.heroName == null)
            {
                ownPlayer.heroName = ownPlayer.name;
            }
        }
        else
        {
            Replace(objData);
        }

    }
    public override void Remove(object data) { throw new NotImplementedException(); }
}
