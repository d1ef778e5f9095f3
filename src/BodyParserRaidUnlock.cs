/*
 * Forwards each of the four operations on DataManager.raid.raidUnlock to the matching base helper.
 * Override and Remove match entries by the "raid_id" key held in kKey, while Replace and Append
 * take the payload without a key.
 */
using MiniJSON;

public class BodyParserRaidUnlock : BaseBodyParser
{
    const string kKey = "raid_id";
    public BodyParserRaidUnlock() { }
    public override void Replace(object data)
    {
        ReplaceImpl<RaidUnlock>(
            DataManager.raid.raidUnlock, data );
    }
    public override void Override(object data)
    {
        OverrideImpl<RaidUnlock>(
            DataManager.raid.raidUnlock, data, kKey );
    }
    public override void Append(object data)
    {
        AppendImpl<RaidUnlock>(
            DataManager.raid.raidUnlock, data);
    }
    public override void Remove(object data)
    {
        RemoveImpl<RaidUnlock>(
            DataManager.raid.raidUnlock, data, kKey );
    }
}
