/// <summary>
/// Holds the log text gathered for an error report; the sequence manager clears it at each scene
/// change so a report only carries the current scene's messages.
/// </summary>
public static class ExceptionHandler
{
	public static string logMsg = string.Empty;
}
