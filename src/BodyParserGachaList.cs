/*
 * Applies server data to the gacha list in DataManager.lottery, matching entries on three keys at
 * once.
 */
using MiniJSON;


public class BodyParserGachaList : BaseBodyParser
{
	public BodyParserGachaList()
	{
	}


	public enum Key
	{
		/// <summary>
		/// Members are in the same order as s_KeyNameArr.
		/// </summary>
		gacha_id,
		type,
		kind
	}
	private static readonly string[] s_KeyNameArr = new string[] { "gacha_id", "type", "kind" };


	public override void Replace( object data )
	{
		ReplaceImpl<GachaSimpleInfo>( DataManager.lottery.gacha_simple_info, data );
	}

	public override void Append( object data )
	{
		// Entries matching all three keys of an existing item are ignored; override instead
		// refills such items.
		AppendImpl<GachaSimpleInfo>( DataManager.lottery.gacha_simple_info, data, s_KeyNameArr );
	}

	public override void Override( object data )
	{
		OverrideImpl<GachaSimpleInfo>( DataManager.lottery.gacha_simple_info, data, s_KeyNameArr );
	}

	public override void Remove( object data )
	{
	}
}
