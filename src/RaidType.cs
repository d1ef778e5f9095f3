/// <summary>
/// Pairs a raid type id with a comment; it has no behaviour.
/// </summary>
public class RaidType
{
	public int id;

	public string comment;

	public RaidType()
	{
	}
}
