/// <summary>
/// Holds one drama's quest, chapter and story identifiers, playback flags and data; IsFirstChapter
/// tests chapter equals 1.
/// </summary>
public struct DramaInfo
{
	public int questID;

	public int chapter;

	public bool isBattleAfter;

	public bool isTutorial;

	public bool isEvent;

	public bool isReplay;

	public int storyID;

	public daDrama dramaData;

	public bool IsFirstChapter()
	{
		return chapter == 1;
	}
}
