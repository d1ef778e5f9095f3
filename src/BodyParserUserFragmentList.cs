/*
 * Forwards operations on the player's userFragmentInfoList to the base helpers. Replace and Append
 * take the payload as a whole, and Override matches existing entries by the "item_id" key.
 */
using System;
using MiniJSON;

public class BodyParserUserFragmentList : BaseBodyParser
{
    const string kIDKey = "item_id";
    public BodyParserUserFragmentList() { }
    public override void Replace(object data)
    {
        // The list is read from the current player on each call, so it follows whichever
        // PlayerInfo is installed.
        var player = DataManager.user.player;
        ReplaceImpl<RaidUserFragmentInfo>(
            player.userFragmentInfoList, data );
    }
    public override void Override(object data)
    {
        var player = DataManager.user.player;
        OverrideImpl<RaidUserFragmentInfo>(
            player.userFragmentInfoList, data, kIDKey );
    }
    public override void Append(object data)
    {
        var player = DataManager.user.player;
        AppendImpl<RaidUserFragmentInfo>(
            player.userFragmentInfoList, data);
    }
    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }
}
