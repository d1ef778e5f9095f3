// The host's part: boots the engine stand-in on the first scene, pumps frames, reads a script of user actions.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
