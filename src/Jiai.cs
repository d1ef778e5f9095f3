/*
 * Display records for the next bond quest, with its current and maximum progress, and for an era
 * entry shown normally or locked.
 */
using UnityEngine;

//-------------------------------------------------------------
// 次の絆クエスト情報
//-------------------------------------------------------------
public struct DispTDBondQuestInfo
{
	public heroCharaParameter _heroParam;
	public int _qid;
	public int _curProgress;
	public int _maxProgress;
}

public struct DispTDEraInfo
{
	public enum Mode
	{
		Normal = 0,
		Lock,
	}

	public daAreaInfo _areaInfo;
	public Mode _mode;
}
