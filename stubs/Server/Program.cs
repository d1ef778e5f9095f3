// Stand-in for the game server: plain HTTP on 127.0.0.1.
public static class Program
{
	public static void Main(string[] args)
	{
	}
}
