/*
 * Applies server updates to a list of QuestCurrent records and mirrors each change into
 * DataManager.quest. Replaced or overridden quests are registered there, new ones are appended and
 * deleted ids are removed. Subclasses can supply their own list through _dataList and react
 * through the PostReplace and PostAppend hooks, which run after the base work. Appends also queue
 * chain-type quests that need an unlock effect.
 */
using System;
using System.Collections.Generic;

public class BaseBodyParserQuest : BaseBodyParser
{
	protected const string kIDKey = "id";


	List<QuestCurrent> _list;

	/// <summary>
	/// The list handed to the constructor; a subclass made without one names its list here.
	/// </summary>
	protected virtual List<QuestCurrent> _dataList { get { return _list; } }

	/// <summary>
	/// For subclasses that override _dataList instead of passing a list; _list stays null here.
	/// </summary>
	protected BaseBodyParserQuest()
	{
	}

	public BaseBodyParserQuest( List<QuestCurrent> dataList )
	{
		_list = dataList;
	}

	public override void Replace( object data )
	{
		QuestCurrent[] arr = ReplaceImpl<QuestCurrent>( _dataList, data );

		foreach( var it in arr ) {
			DataManager.quest.registerQuestCurrent( it, daQuest.RegisterType.Replace );
		}

		this.PostReplace( arr );
	}

	protected virtual void PostReplace( QuestCurrent[] arr )
	{
	}

	public override void Override( object data )
	{
		OverrideImpl<QuestCurrent>( _dataList, data, kIDKey, OnOverride );
	}

	void OnOverride( QuestCurrent qc )
	{
		DataManager.quest.registerQuestCurrent( qc, daQuest.RegisterType.Override );
	}

	public override void Append( object data )
	{
		// AppendImpl returns every parsed quest, so quests already in the list are also passed to
		// appendQuestCurrent and to both follow-up steps.
		QuestCurrent[] arr = AppendImpl<QuestCurrent>( _dataList, data );
		foreach( var it in arr ) {
			DataManager.quest.appendQuestCurrent( it );
		}

		this.PostAppend( arr );
		this.RefreshChainUnlockEffectList( arr );
	}

	protected virtual void PostAppend( QuestCurrent[] arr )
	{
	}

	public override void Remove( object data )
	{
		RemoveImpl<QuestCurrent>( _dataList, data, kIDKey, OnRemove );
	}

	private void OnRemove( long id )
	{
		// The id is narrowed to int for the quest store.
		DataManager.quest.removeQuestCurrent( (int)id );
	}

	/// <summary>
	/// Append時に「解放演出がいる項目リスト」を更新する.
	/// </summary>
	/// <param name="arr">受け取ったappendデータ.</param>
	private void RefreshChainUnlockEffectList( QuestCurrent[] arr )
	{
		daQuest questData = DataManager.quest;
		List<int> chainList = DataManager.localMap._needChainUnlockEffectList;

		foreach( var transmittedQuest in arr ) {
			// Only Chain, ChainCollabo and ChainEvent quests are considered; all others continue
			// to the next item.
			switch( transmittedQuest.type ) {
				case QuestType.Chain:
				case QuestType.ChainCollabo:
				case QuestType.ChainEvent:
					break;
				default:
					continue;
			}

			// 更新王手ストーリーだった

			int questUniqueId = transmittedQuest.id;
			QuestDigest digest = questData.findDigest( questUniqueId );
			QDCondition[] conditions = digest.conditions;
			// A quest is queued only when its digest has at least one condition; a null or empty
			// condition array skips it.
			if( conditions == null ) continue;
			if( conditions.Length <= 0 ) continue;

			chainList.Add( questUniqueId );
		}
	}
}
