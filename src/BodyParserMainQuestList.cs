/*
 * Handles main quest list payloads by letting the base quest parser apply each Replace, Override,
 * Append or Remove, then calling DataManager.quest.UpdateMainQuest so main quest state follows the
 * changed list.
 */
using System;
using System.Collections.Generic;
using MiniJSON;

/// <summary>パースしたメインクエストリストのレスポンスを処理する
/// </summary>
public class BodyParserMainQuestList : BaseBodyParserQuest
{
    public BodyParserMainQuestList(List<QuestCurrent> dataList) : base(dataList) { }
    public override void Replace(object data)
    {
        // The base call runs first so UpdateMainQuest sees the list after this payload has been
        // applied.
        base.Replace(data);

        DataManager.quest.UpdateMainQuest();
    }

    public override void Override(object data)
    {
        base.Override(data);

        DataManager.quest.UpdateMainQuest();
    }

    void OnOverride(QuestCurrent qc)
    {
        DataManager.quest.registerQuestCurrent(qc, daQuest.RegisterType.Override);
    }

    public override void Append(object data)
    {
        base.Append(data);

        DataManager.quest.UpdateMainQuest();
    }

    public override void Remove(object data)
    {
        base.Remove(data);

        DataManager.quest.UpdateMainQuest();
    }
}
