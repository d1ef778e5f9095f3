/*
 * Plain data for one board square: its position, the ids of what happens there, help and info
 * text, flags, and the ids of the squares reachable next.
 */
using System;
using System.Collections.Generic;

namespace GreatBattle
{
	public class SquareData
	{
		public const int INVALID_ID = 0;
		public const int INVALID_TYPE = 0;
		
		public int id;
		public float x;
		public float y;
		public int enemyId;
		public int enemyMasterId;
		public int dramaId;
		public int treasureId;
		public int eventId;
		public int questId;
		public int chapterId;
		public int treasureType;
		public string helpMessage = string.Empty;
		public string infoMessage = string.Empty;
		public bool isForceStop;
		public bool isStartPoint;
		public List<int> nextIds;
		
		public bool Equals(SquareData data)
		{
			// Compared field by field; enemyMasterId, treasureType and infoMessage do not take
			// part, so squares differing only in those count as equal.
			return (id == data.id && x == data.x && y == data.y && enemyId == data.enemyId
		        && dramaId == data.dramaId && treasureId == data.treasureId && eventId == data.eventId
		        && questId == data.questId && chapterId == data.chapterId && isForceStop == data.isForceStop
		        && isStartPoint == data.isStartPoint && isStartPoint == data.isStartPoint && helpMessage == data.helpMessage
			    && nextIds.Equals(data.nextIds));
		}

		public string ToString()
		{
			// Writes one name:value pair per line, each ending with a newline, including the last.
			return "id:" + id + "\n" +
				"x:" + x + "\n" +
				"y:" + y + "\n" +
				"enemyId:" + enemyId + "\n" +
				"dramaId:" + dramaId + "\n" +
				"treasureId:" + treasureId + "\n" +
				"eventId:" + eventId + "\n" +
				"questId:" + questId + "\n" +
				"chapterId:" + chapterId + "\n" +
				"isForceStop:" + isForceStop + "\n" +
				"isStartPoint:" + isStartPoint + "\n" +
				"nextIds:" + nextIds.ToString() + "\n";
		}
	}
}
