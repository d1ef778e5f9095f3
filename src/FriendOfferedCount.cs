/// <summary>
/// Plain data holder pairing a count with a validtime value; it has no logic.
/// </summary>
public class FriendOfferedCount
{
	public int cnt;
	public int validtime;
}
