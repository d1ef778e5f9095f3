/// <summary>
/// Plain data holders: an event with start, progress and total counts, a banner name, id, quest
/// type and a quest array, where each quest has episode type, mode, story index and quest id.
/// </summary>
public class DispOptionScenarioEvent
{
	public int _start;
	public int _progress;
	public int _total;
	public DispOptionScenarioQuest[]	_diQuestArr;
	public string	_texBannerName;
	public int		_id;
	public QuestType	_qtype = QuestType.None;
}

public class DispOptionScenarioQuest
{
	public enum EpisodeType{
		Normal,
		OP,
		ED,
	}
	public enum Mode{
		Deactive,
		Active,
		New,
		Next,
		Complete,
		Wire,
	}

	public EpisodeType	_epiType;
	public Mode		_mode;
	public int		_storyIdx;
	public string	_unit;
	public string	_storyTitle;
	public int		_qid;
}
