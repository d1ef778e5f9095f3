// Stand-in for the crash reporter SDK (SmartBeat): offline, it collects nothing and sends no report.
namespace SmartBeat
{
	public static class SmartBeat
	{
		public static void init(string appKey, bool enabled)
		{
		}

		public static void enableScreenshot()
		{
		}

		public static void enableLog()
		{
		}

		public static void addExtraData(string key, string value)
		{
		}

		public static void setUserId(string userId)
		{
		}

		public static void onPause(bool pause)
		{
		}
	}
}
