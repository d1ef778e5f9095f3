/// <summary>
/// キャラ行動ログ. The debug log each CharaBehavior keeps of itself.
/// </summary>
public class CharaBehaviorLog
{
	private CharaBehavior _chara;

	public CharaBehaviorLog(CharaBehavior chara)
	{
		_chara = chara;
	}
}
