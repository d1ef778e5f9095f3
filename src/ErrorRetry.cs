/// <summary>
/// Named retry settings: -1 Infinite, 0 Never, 3 Normal, 10 Long.
/// </summary>
public enum ErrorRetry
{
    Infinite = -1,
    Never = 0,
    Normal = 3,
    Long = 10,
}
