/*
 * Parses an event script into quests, each a tagged list of EventItem rows, along with a list of
 * character IDs and names. The input is either text, read line by line by ParseData, or a daDrama
 * object, read by ParseDataArray. Both fill the same lists, add characters the same way, and pass
 * each event row to ParseLine, which appends it to the quest added most recently. Quests are then
 * found by index or tag. The Is...Command methods map a command string to an enum value and return
 * Max when nothing matches. IsSameCharacter relies on the ID-to-base map built while characters
 * are read.
 */
using System;
using System.Collections.Generic;

public class EventParser
{
	public enum Chara_CommandType
	{
		In,
		Out,
		Damage,
		DeadEnemy,
		DeadZako,
		DeadFriend,
		Shake_V,
		Shake_H,
		Shake_Random,
		SlowSlide_L,
		SlowSlide_R,
		FastSlide_L,
		FastSlide_R,
		SlowSlide_L_Short,
		SlowSlide_R_Long,
		FastSlide_L_Short,
		FastSlide_R_Long,
		Fall,
		Hide,
		Show,
		Near,
		SlideTo_L,
		SlideTo_C,
		SlideTo_R,
		OutTo_L,
		OutTo_R,
		InFrom_L,
		InFrom_R,
		JumpIn,
		Tilt,
		Hover,
		FriendshipUp,
		SawtoothWaveIn,
		SawtoothWaveOut,
		FadeInFrom_L,
		FadeInFrom_R,
		ReverseShake_V,
		FreeFall,
		BalloonPanic,
		BalloonAngry,
		BalloonJoy,
		BalloonHappy,
		Max
	}

	public enum Normal_CommandType
	{
		BGM,
		SE,
		VOICE,
		BG,
		FadeIn,
		FadeOut,
		MulCharaOut,
		Flash,
		Wait,
		Item,
		ItemBG,
		ItemOut,
		Quake,
		QuakeStart,
		QuakeEnd,
		Issen,
		Slash,
		Claw,
		Atk,
		PastScene,
		Music,
		Rain,
		Snow,
		DarkAura,
		Fire,
		Smoke,
		Heart,
		RevenantDarkAura,
		DialogShow,
		DialogHide,
		Place,
		Year,
		MulCharaSlideTo_L,
		MulCharaSlideTo_R,
		MulCharaOutTo_L,
		MulCharaOutTo_R,
		CameraPan,
		CameraReset,
		CameraReposition,
		CameraMove,
		Spark,
		Correct,
		Eyecatch,
		Max
	}

	public enum SP_CommandType
	{
		Select,
		SelectA,
		SelectB,
		SelectC,
		SelectLoop,
		SelectEnd,
		Null,
		Auto,
		Empty,
		Max
	}

	public enum Window_CommandType
	{
		None,
		Roud,
		TutorialPilica,
		FadeFront,
		Dialog_Fastest,
		Dialog_Faster,
		Dialog_Fast,
		DontClearDialog,
		Max
	}

	public enum Tutorial_CommandType
	{
		SetWindowPosition,
		ExecSeqCommand,
		SetTutorialTitle,
		SetPointer,
		SetPointerNotHidePanel,
		SetFinger,
		HoldDrama,
		WaitOnTap,
		DisableInputExcept,
		EnableTouchBlock,
		EnableFadeBG,
		Max
	}

	public enum Direction
	{
		ToLeft = -1,
		ToRight = 1,
		ToUp,
		ToDown
	}

	public enum CharaPosType
	{
		Left,
		Center,
		Right,
		Max
	}

	private enum DataType
	{
		CharacterData,
		QuestData,
		EventItem,
		Max
	}

	/// <summary>
	/// One parsed event row: the speaker ID and nickname, the dialog with &lt;br&gt; already turned
	/// into line breaks, the screen position, and the window type from the fifth column.
	/// </summary>
	public struct EventItem
	{
		public int _charaID;

		public string _charaNickName;

		public string _dialog;

		public CharaPosType _charaPosType;

		public int _windowType;

		public EventItem(int id, string nickName, string dialog, CharaPosType type, int window)
		{
			_charaID = id;
			_charaNickName = nickName;
			_dialog = dialog;
			_charaPosType = type;
			_windowType = window;
		}
	}

	/// <summary>
	/// A tag plus the event rows added to it, in the order they were read.
	/// </summary>
	public class QuestData
	{
		public string _tag;

		public List<EventItem> _eventList;

		public QuestData(string tag)
		{
			_tag = tag;
			_eventList = new List<EventItem>();
		}

		public void AddEvent(EventItem item)
		{
			_eventList.Add(item);
		}
	}

	/// <summary>
	/// Character IDs in the order read, kept index-aligned with _charaNameList; no ID is added
	/// twice.
	/// </summary>
	public List<int> _charaList;

	public List<string> _charaNameList;

	private List<QuestData> _questList;

	/// <summary>
	/// Maps a character ID to the ID of the first earlier character with the same name, so variants
	/// that share a name point to one base ID. An ID whose name was new when it was read has no
	/// entry.
	/// </summary>
	private Dictionary<int, int> _baseCharaList;

	private int _dramaID;

	private int _chapter;

	private readonly string[] _tutorialCommand = new string[11]
	{
		"setWindowPosition", "execSeqCommand", "setTutorialTitle", "setPointer", "setPointerNotHidePanel", "setFinger", "hold", "waitOnTap", "disableInputExcept", "disableAllInput",
		"enableFadeBG"
	};

	public EventParser(string eventTxt)
	{
		_charaList = new List<int>();
		_charaNameList = new List<string>();
		_questList = new List<QuestData>();
		_baseCharaList = new Dictionary<int, int>();
		ParseData(eventTxt);
	}

	public EventParser(daDrama drama)
	{
		_charaList = new List<int>();
		_charaNameList = new List<string>();
		_questList = new List<QuestData>();
		_baseCharaList = new Dictionary<int, int>();
		ParseDataArray(drama);
	}

	public List<int> GetCharaList()
	{
		return _charaList;
	}

	public int GetDramaID()
	{
		return _dramaID;
	}

	public int GetChapterID()
	{
		return _chapter;
	}

	public int GetQuestNum()
	{
		return _questList.Count;
	}

	public int GetQuestIndex(string name)
	{
		int num = 0;
		foreach (QuestData quest in _questList)
		{
			if (quest._tag == name)
			{
				return num;
			}
			num++;
		}
		return -1;
	}

	public string GetQuestName(int idx)
	{
		if (idx < 0 || idx >= _questList.Count)
		{
			return string.Empty;
		}
		QuestData questData = _questList[idx];
		// A tag containing E is replaced by the next quest's tag; this covers ending tags such as
		// 3E and the before and after battle tags. For the last quest the result is empty.
		if (questData._tag.Contains("E"))
		{
			if (idx == _questList.Count - 1)
			{
				return string.Empty;
			}
			questData = _questList[idx + 1];
		}
		return questData._tag;
	}

	public QuestData GetQuestData(int idx)
	{
		if (idx < 0 || idx >= _questList.Count)
		{
			// An index out of range yields a new quest tagged empty, which is not added to the
			// list.
			return new QuestData("empty");
		}
		return _questList[idx];
	}

	public QuestData GetQuestData(string name)
	{
		// With no name, the quest tagged 1 is returned if it exists; otherwise the search below
		// runs with the empty name.
		if (string.IsNullOrEmpty(name))
		{
			foreach (QuestData quest in _questList)
			{
				if (quest._tag == "1")
				{
					return quest;
				}
			}
		}
		foreach (QuestData quest2 in _questList)
		{
			if (quest2._tag == name)
			{
				return quest2;
			}
		}
		return new QuestData("empty");
	}

	public bool IsQuestExist(string name)
	{
		foreach (QuestData quest in _questList)
		{
			if (quest._tag == name)
			{
				return true;
			}
		}
		return false;
	}

	public SP_CommandType IsSpCommand(string cmd)
	{
		foreach (SP_CommandType value in Enum.GetValues(typeof(SP_CommandType)))
		{
			if (cmd == value.ToTag())
			{
				return value;
			}
		}
		return SP_CommandType.Max;
	}

	public Chara_CommandType IsCharaCommand(string cmd)
	{
		// Only the text before the first colon is compared, so anything after a colon does not
		// affect the match.
		string[] array = cmd.Split(':');
		foreach (Chara_CommandType value in Enum.GetValues(typeof(Chara_CommandType)))
		{
			if (array[0] == value.ToTag())
			{
				return value;
			}
		}
		return Chara_CommandType.Max;
	}

	public Normal_CommandType IsNormalCommand(string cmd)
	{
		foreach (Normal_CommandType value in Enum.GetValues(typeof(Normal_CommandType)))
		{
			if (cmd == value.ToTag())
			{
				return value;
			}
		}
		return Normal_CommandType.Max;
	}

	public Tutorial_CommandType IsTutorialCommand(string cmd)
	{
		foreach (Tutorial_CommandType value in Enum.GetValues(typeof(Tutorial_CommandType)))
		{
			if (cmd == value.ToTag())
			{
				return value;
			}
		}
		return Tutorial_CommandType.Max;
	}

	public bool IsSameCharacter(int chara1, int chara2)
	{
		// Two IDs match when both map to the same base, or when one maps to the other. An ID with
		// no entry can only match through the other ID's entry.
		if (_baseCharaList.ContainsKey(chara1) && _baseCharaList.ContainsKey(chara2))
		{
			if (_baseCharaList[chara1] == _baseCharaList[chara2])
			{
				return true;
			}
		}
		else if (_baseCharaList.ContainsKey(chara1))
		{
			if (_baseCharaList[chara1] == chara2)
			{
				return true;
			}
		}
		else if (_baseCharaList.ContainsKey(chara2) && _baseCharaList[chara2] == chara1)
		{
			return true;
		}
		return false;
	}

	private void ParseData(string data)
	{
		// Empty input adds nothing to any list.
		if (data.Length == 0)
		{
			return;
		}
		char[] separator = new char[2] { '\r', '\n' };
		// Each line is handled by the mode set by the last marker. <QuestData=tag> starts a quest
		// and sends later lines to ParseLine, <CharacterData> sends them to the character reader,
		// and <END> stops reading. Lines before any marker are ignored.
		string[] array = data.Split(separator, StringSplitOptions.RemoveEmptyEntries);
		string empty = string.Empty;
		int num = -1;
		_dramaID = 0;
		DataType dataType = DataType.Max;
		string[] array2 = array;
		foreach (string text in array2)
		{
			num++;
			if (text == null || text.Length == 0)
			{
				continue;
			}
			if (text == "<END>")
			{
				break;
			}
			if (text.Contains("<DramaID="))
			{
				// The value is the text after the first = with its last character removed, so
				// <DramaID=12> gives 12. int.Parse throws if the value is not a number.
				empty = text.Remove(0, text.IndexOf('=') + 1);
				empty = empty.Substring(0, empty.Length - 1);
				_dramaID = int.Parse(empty);
			}
			else if (text.Contains("<QuestData="))
			{
				dataType = DataType.QuestData;
				empty = text.Remove(0, text.IndexOf('=') + 1);
				empty = empty.Substring(0, empty.Length - 1);
				AddQuest(empty);
			}
			else if (text == "<CharacterData>")
			{
				dataType = DataType.CharacterData;
			}
			else if (dataType == DataType.CharacterData)
			{
				string[] array3 = text.Split(',');
				// A character row needs exactly three comma fields: the second is the ID and the
				// third is the name. Rows with an unparsable or already seen ID are skipped.
				if (array3.Length != 3)
				{
					continue;
				}
				int result = 0;
				bool flag = int.TryParse(array3[1], out result);
				if (!flag || IsCharaExist(result))
				{
					continue;
				}
				_charaList.Add(result);
				// The name is cut at the first full-width opening parenthesis, and the text before
				// it serves as the base name shared by variants.
				string[] array4 = array3[2].Split('（');
				string text2 = array4[0].Replace("\r", string.Empty);
				if (!_baseCharaList.ContainsKey(result))
				{
					// Links the new ID to the earliest ID with the same name; because the lists
					// are index-aligned, _charaList[j] is that character's ID. The name is added
					// after this search, so a row never matches itself.
					for (int j = 0; j < _charaNameList.Count; j++)
					{
						if (text2 == _charaNameList[j])
						{
							_baseCharaList.Add(result, _charaList[j]);
							break;
						}
					}
				}
				_charaNameList.Add(text2);
			}
			else if (dataType == DataType.QuestData)
			{
				ParseLine(text, num);
			}
		}
	}

	private void ParseDataArray(daDrama data)
	{
		_dramaID = data.dramaID;
		_chapter = data.chapter;
		if (data.charaList != null)
		{
			// Character rows are read as in ParseData, but the ID goes through int.Parse, which
			// throws on a non-number.
			string[] charaList = data.charaList;
			foreach (string obj in charaList)
			{
				string[] array = obj.Split(',');
				int num = int.Parse(array[1]);
				if (!IsCharaExist(num))
				{
					_charaList.Add(num);
					string[] array2 = array[2].Split('（');
					string text = array2[0].Replace("\r", string.Empty);
					if (!_baseCharaList.ContainsKey(num))
					{
						for (int j = 0; j < _charaNameList.Count; j++)
						{
							if (text == _charaNameList[j])
							{
								_baseCharaList.Add(num, _charaList[j]);
								break;
							}
						}
					}
					_charaNameList.Add(text);
				}
			}
		}
		int num2 = -1;
		// A quest is added only for a part that has lines. The opening is tagged with the chapter
		// number, such as 3, and the ending with that number plus E, such as 3E. The quest is
		// added before the lines are parsed because ParseLine appends to the last quest.
		if (data.opening != null && data.opening.Length > 0)
		{
			num2++;
			AddQuest(_chapter.ToString());
			string[] opening = data.opening;
			foreach (string line in opening)
			{
				ParseLine(line, num2);
			}
		}
		num2 = -1;
		if (data.ending != null && data.ending.Length > 0)
		{
			num2++;
			AddQuest(_chapter.ToString() + "E");
			string[] ending = data.ending;
			foreach (string line2 in ending)
			{
				ParseLine(line2, num2);
			}
		}
		if (data.battleDrama == null || data.battleDrama.Length <= 0)
		{
			return;
		}
		BattleDrama[] battleDrama = data.battleDrama;
		foreach (BattleDrama battleDrama2 in battleDrama)
		{
			num2 = -1;
			// A null or empty battle drama adds no quest.
			if (battleDrama2 == null || battleDrama2.drama.Length <= 0)
			{
				continue;
			}
			num2++;
			string battleDramaEventName = GetBattleDramaEventName(_chapter, battleDrama2);
			AddQuest(battleDramaEventName);
			string[] drama = battleDrama2.drama;
			foreach (string line3 in drama)
			{
				ParseLine(line3, num2);
			}
		}
	}

	/// <summary>
	/// Builds a battle quest tag. Chapter 3, wave 2 and enemy 105 give 3BB2W105E before the fight
	/// and 3BA2W105E after it; a win gives 3BS, and any other type gives just 3.
	/// </summary>
	public static string GetBattleDramaEventName(int chapter, BattleDrama drama)
	{
		string text = chapter.ToString();
		switch ((DebugBattleManager.DramaFlagItem.CondCategory)drama.dramaType)
		{
		case DebugBattleManager.DramaFlagItem.CondCategory.Before:
			text += "BB";
			text += drama.wave;
			text += "W";
			text += drama.enemyId;
			text += "E";
			break;
		case DebugBattleManager.DramaFlagItem.CondCategory.After:
			text += "BA";
			text += drama.wave;
			text += "W";
			text += drama.enemyId;
			text += "E";
			break;
		case DebugBattleManager.DramaFlagItem.CondCategory.Win:
			text += "BS";
			break;
		}
		return text;
	}

	private void ParseLine(string line, int lineCnt)
	{
		EventItem item = default(EventItem);
		string[] array = line.Split(',');
		// An event row has five comma fields: nickname, character ID, dialog, position letter and
		// window type. A row with any other count, including one whose dialog contains a comma, is
		// dropped.
		if (array.Length != 5)
		{
			return;
		}
		item._charaNickName = array[0];
		int result = 0;
		bool flag = int.TryParse(array[1], out result);
		// The ID must parse. A positive ID must also be a listed character unless the nickname is
		// null; zero and negative IDs pass.
		if (!flag || (result > 0 && item._charaNickName != "null" && !_charaList.Contains(result)))
		{
			return;
		}
		item._charaID = result;
		string text = array[2];
		text = text.Replace("<br>", Environment.NewLine);
		item._dialog = text;
		item._charaPosType = GetCharaPosType(array[3]);
		int result2 = 0;
		flag = int.TryParse(array[4], out result2);
		// A row is stored only if its window type parses. It goes to the last quest added, so a
		// quest must exist before any row is parsed.
		if (flag)
		{
			item._windowType = result2;
			int index = _questList.Count - 1;
			QuestData questData = _questList[index];
			questData.AddEvent(item);
		}
	}

	private QuestData AddQuest(string tag)
	{
		QuestData questData = new QuestData(tag);
		_questList.Add(questData);
		return questData;
	}

	private bool IsCharaExist(int id)
	{
		foreach (int @char in _charaList)
		{
			if (@char == id)
			{
				return true;
			}
		}
		return false;
	}

	private CharaPosType GetCharaPosType(string type)
	{
		if (type == "L")
		{
			return CharaPosType.Left;
		}
		if (type == "C")
		{
			return CharaPosType.Center;
		}
		if (type == "R")
		{
			return CharaPosType.Right;
		}
		// Any letter other than L, C or R gives Max.
		return CharaPosType.Max;
	}
}
