/// <summary>
/// Gives each derived T one instance, created by the static readonly initializer and returned by
/// Instance.
/// </summary>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
	private static readonly T _instance = new T();

	public static T Instance => _instance;

	protected Singleton()
	{
	}
}
