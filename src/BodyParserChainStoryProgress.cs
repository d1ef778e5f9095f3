/*
 * Applies server data to a caller-supplied list of GameChainStoryInfo through the shared list
 * helpers. Override and remove locate items by the story_id field, while append skips items whose
 * _uniqueKey is already present.
 */
using System.Collections.Generic;

public class BodyParserChainStoryProgress : BaseBodyParser
{
	const string kIDKey = "story_id";

	List<GameChainStoryInfo> _dataList;

	public BodyParserChainStoryProgress( List<GameChainStoryInfo> dataList )
	{
		_dataList = dataList;
	}
	public override void Replace( object data )
	{
		ReplaceImpl<GameChainStoryInfo>( _dataList, data );
	}

	public override void Override( object data )
	{
		OverrideImpl<GameChainStoryInfo>( _dataList, data, kIDKey );
	}

	public override void Append( object data )
	{
		AppendImpl<GameChainStoryInfo>( _dataList, data );
	}

	public override void Remove( object data )
	{
		RemoveImpl<GameChainStoryInfo>( _dataList, data, kIDKey );
	}
}
