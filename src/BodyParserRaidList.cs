/*
 * Fills DataManager.raid.settingList from a raid setting payload through the base ReplaceImpl
 * helper; Replace is the only operation here that changes the list.
 */
using System;
using MiniJSON;

public class BodyParserRaidList : BaseBodyParser
{
    const string kIDKey = "raid_id";
    public BodyParserRaidList() { }
    public override void Replace(object data)
    {
        ReplaceImpl<RaidSetting>(
            DataManager.raid.settingList, data );
    }
    public override void Append(object data)
    {
        throw new NotImplementedException();
    }
    public override void Override(object data)
    {
        throw new NotImplementedException();
    }
    public override void Remove(object data)
    {
        throw new NotImplementedException();
    }
}
