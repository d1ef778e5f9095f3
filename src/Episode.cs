/*
 * Plain episode data holders. EpisodeDesc returns index unchanged as _chapter and adds one to step
 * for _story; for example, step 2 gives _story 3.
 */
using UnityEngine.SceneManagement;

public class EpisodeList{
	public int id;
	public QuestType type;
	public EpisodeInfo[] episode;
	public bool hide;
}

public class EpisodeInfo {
	public string name;
	public int[] quest;
	public int[] boss_id;
	public int[] part;
	public string[] title;
	public string[] disp_year;
	public string[] disp_historic_title;
}
public class EpisodeDesc {
	public string name;
	public int index;
	public int step;
	public int id;

	public int _chapter { get { return index; } }
	public int _story { get { return step + 1; } }
}
