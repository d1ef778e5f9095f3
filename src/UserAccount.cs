/// <summary>
/// Plain data holder pairing an account string with its pass_validtime value.
/// </summary>
public class UserAccount
{
	public string account;
	public int pass_validtime;
}
