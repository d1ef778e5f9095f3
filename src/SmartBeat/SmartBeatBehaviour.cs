using UnityEngine;
using SmartBeat;

namespace SmartBeat
{
	public class SmartBeatBehaviour : MonoBehaviour
	{
		private const string APP_KEY = "YOUR_SMARTBEAT_APP_KEY";

		private void Awake()
		{
			// The screenshot, log and extra data settings in init are applied only after
			// SmartBeat.init.
			SmartBeat.init (APP_KEY, enabled ());
			init ();
		}

		private void init()
		{
			SmartBeat.enableScreenshot ();

			// Enable the log on the Debug Control Panel
			SmartBeat.enableLog ();

			// Adding extra data to be presented on the Debug Control Panel and the Feedback report as well.
			SmartBeat.addExtraData ("ver", "Google " + AppInit.appVersion);
		}

		/// <summary>
		/// Always returns true; this is the value passed to SmartBeat.init.
		/// </summary>
		private bool enabled()
		{
			bool enabled = true;
			return enabled;
		}

		// Pause status change event handler of the application.
		void OnApplicationPause(bool pauseStatus)
		{
			SmartBeat.onPause (pauseStatus);
		}
	}
}
