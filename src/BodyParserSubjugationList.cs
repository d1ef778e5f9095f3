/*
 * Forwards all four operations on DataManager.subjugation.settingList to the base helpers.
 * Override and Remove match settings by "subjugation_id", while Replace and Append take the
 * payload as a whole list.
 */
using MiniJSON;

public class BodyParserSubjugationList : BaseBodyParser
{
    const string kIDKey = "subjugation_id";
    public BodyParserSubjugationList() { }
    public override void Replace(object data)
    {
        var subMgr = DataManager.subjugation;
        ReplaceImpl<SubjugationSetting>(
            subMgr.settingList, data);
    }
    public override void Override(object data)
    {
        OverrideImpl<SubjugationSetting>(
            DataManager.subjugation.settingList, data, kIDKey);
    }
    public override void Append(object data)
    {
        AppendImpl<SubjugationSetting>(
            DataManager.subjugation.settingList, data );
    }

    public override void Remove(object data)
    {
        RemoveImpl<SubjugationSetting>(
            DataManager.subjugation.settingList, data, kIDKey );
    }
}
