/*
 * Runs app startup on Android as a MonoBehaviour. Awake sets the frame rate, native plugins, the
 * data manager and the device API level. When the logo fade ends, Initialize makes the object
 * persistent, sets up sound and purchase handling, and starts the Update state machine. Update
 * fills in the server hosts, then waits for both the logo-finished flag and a usable UUID before
 * switching to the DataCheck sequence. Pausing and quitting schedule a local full-AP notification
 * through the Java activity, while Start and resuming cancel it.
 */
using System;
using UnityEngine;

public class AppInit : MonoBehaviour
{
	public static string serverErrorMsg = "";


	/// <summary>
	/// The enum values are also the notification IDs sent to the Java side, so scheduling and
	/// cancelling a kind must use the same number.
	/// </summary>
	public enum RecoverNotify
	{
		AP_FULL = 105,
		PREMIUM_CONTINUE = 106,
		PREMIUM_END = 107
	}

	public static bool isDebugMode;
	public static string userAgent = "Worcha";
	public static string relVersion = "1.8.0";
	public static string appVersion = "1.80";
	private static string revision = string.Empty;

	public static string StoreName = "Playストア";
	public static string StoreURL = "https://play.google.com/store/apps/details?id="
		+ "com.dorbetor.worldchain";

	public static string Revision { get { return revision; } }
	public static bool needSoftUpdate;

	/// <summary>
	/// Update ignores WaitInitialize, so nothing advances until DoneFadeLogo calls Initialize.
	/// </summary>
	private SeqState _state = SeqState.WaitInitialize;
	public GameObject _confList;

	private bool isLogoFinish = false;

	private static int apiLevel;
	/// <summary>
	/// Millisecond deadline on the DateTime.Now clock, checked in the WaitServerList state.
	/// </summary>
	private long _timeout;

	/// <summary>
	/// Cancels only the AP notification (ID 105) and leaves the premium ones pending.
	/// </summary>
	private void ClearRecoverNotification()
	{
		AndroidJavaClass cls = new AndroidJavaClass("com.dorbetor.worldchain.MainActivity");
		AndroidJavaObject instance = cls.GetStatic<AndroidJavaObject>("instance");
		instance.CallStatic<int>("cancelLocalPushNotification", 105);
	}

	/// <summary>
	/// Cancels both premium notifications only when game info and its settings are loaded and the
	/// purchase setting is false; if any of these is missing it returns without calling Java.
	/// </summary>
	public static void ClearPurchaseNotification()
	{
		if (DataManager.gameinfo == null)
			return;

		if (DataManager.gameinfo.settings == null)
			return;

		if (DataManager.gameinfo.settings.purchase)
			return;

		AndroidJavaClass cls = new AndroidJavaClass("com.dorbetor.worldchain.MainActivity");
		AndroidJavaObject instance = cls.GetStatic<AndroidJavaObject>("instance");
		instance.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.PREMIUM_CONTINUE);
		instance.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.PREMIUM_END);
	}

	/// <summary>
	/// apiLevel is read in Awake, so before Awake runs it is 0 and this returns false; level 18 or
	/// below also returns false.
	/// </summary>
	public static bool EnableSSL()
	{
		if (apiLevel <= 18)
			return false;
		return true;
	}

	public static void SetRecoverNotification(int refillTime, RecoverNotify mode)
	{
		AndroidJavaClass cls = new AndroidJavaClass("com.dorbetor.worldchain.MainActivity");
		AndroidJavaObject instance = cls.GetStatic<AndroidJavaObject>("instance");
		string mes = string.Empty;
		switch (mode)
		{
			case RecoverNotify.AP_FULL:
				{
					mes = "ＡＰが全回復したよ！\nさっそくクエストを再開しよう！";
				}
				break;

			// Any earlier premium notifications are removed first, so only the newly scheduled one
			// stays pending.
			case RecoverNotify.PREMIUM_CONTINUE:
				{
					//古い通知を削除
					instance.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.PREMIUM_CONTINUE);
					instance.CallStatic<int>("cancelLocalPushNotification", (int)RecoverNotify.PREMIUM_END);

					mes = "【継続特典あり】30日ボーナスパック継続購入ができるようになったのである！";
				}
				break;

			case RecoverNotify.PREMIUM_END:
				{
					mes = "【継続特典本日まで】30日ボーナスパックの期限が本日で切れてしまうのである！";
				}
				break;
		}

		string title = "ワールドチェイン";
		string ticker = mes;
		string content = ticker;
		int serverTime = (int)DataManager.getServerTime();
		// The delay is the number of seconds to refillTime, converted to milliseconds; for
		// example, refill 1000 at server time 940 gives 60000. Multiplying by 1000L widens the
		// value to long, so a large gap does not overflow int.
		long showTime = (refillTime - serverTime) * 1000L;
		instance.CallStatic<int>("localPushNotification", title, ticker, content, showTime, (int)mode);
	}

	/// <summary>
	/// Runs only when a user and player are loaded. It first cancels any pending AP notification,
	/// then schedules a new one only if the full-recover option is on and the refill time is still
	/// ahead, so a player already at full AP ends up with nothing pending.
	/// </summary>
	private void ManageRecoverNotification()
	{
		if (DataManager.user != null && DataManager.user.player != null)
		{
			ClearRecoverNotification();

			// The future check uses this clock, while SetRecoverNotification computes the delay
			// from server time.
			int now = DataManager.getUnixTime();

			//AP回復
			if (DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER))
			{
				int refillTime = DataManager.user.player.stmRefillTime;
				if (refillTime > now)
				{
					SetRecoverNotification(refillTime, RecoverNotify.AP_FULL);
				}
			}
		}
	}

	void Awake()
	{
		AppConfig.ApplyAssetBundleLocation();
		string tmp = "NATIVE_INIT_KEY_PLACEHOLDER";

		NativePlugin.initializeNative(tmp);

		Application.targetFrameRate = 30;
		Time.timeScale = 1.0f;

		DataManager.CreateInstance();

		// Reads Build.VERSION.SDK_INT, which EnableSSL compares against.
		AndroidJavaClass ajc = new AndroidJavaClass("android.os.Build$VERSION");
		apiLevel = ajc.GetStatic<int>("SDK_INT");

		NGUIRootCustom.InitNGUIRoot();

		FoxSupport.Start();

		NativePlugin.InitBreakKey();
	}

	void OnApplicationQuit()
	{
		NativePlugin.AvoidIdleTimer(false);
		NativePlugin.TerminateBreakKey();
		ManageRecoverNotification();
	}

	private void OnGUI()
	{
	}


	/// <summary>
	/// Removes any notification scheduled by a previous pause or quit, because the player is now in
	/// the game.
	/// </summary>
	void Start()
	{
		ClearRecoverNotification();
	}

	/// <summary>
	/// The second Collect reclaims objects that were released by finalizers during the first pass;
	/// after that, assets with no remaining references are unloaded.
	/// </summary>
	public static void CleanupMemory()
	{
		GC.Collect();
		GC.WaitForPendingFinalizers();
		GC.Collect();
		Resources.UnloadUnusedAssets();
	}

	void OnApplicationPause(bool pause)
	{
		FoxSupport.OnPause(pause);

		if (pause)
		{
			ManageRecoverNotification();
			CleanupMemory();
		}
		else
		{
			//起動後すぐにゲームに戻ってきた場合は
			//退避されなかったのでここで削除する
			ClearRecoverNotification();
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Initialize()
	{
		//シーンをまたいでも残す設定    
		DontDestroyOnLoad(this.gameObject);
		// For example, version 1.8.0 with an empty revision gives "Worcha/1.8.0 (OS)"; a revision
		// adds " Rev/x" before the parenthesis.
		userAgent = "Worcha/" + relVersion
					+ (revision == string.Empty ? string.Empty : " Rev/" + revision)
					+ " (" + SystemInfo.operatingSystem + ")";

		var _instance = AssetBundleManager.Instance;
		Sound.Init();

		//add component purchase deelgate maintain
		var purchaseDelegate = this.gameObject.AddComponent<PurchaseDelegate>();
		PurchasePlugin.Install(this.gameObject.name);
		PurchaseDelegate.SetParent(DataManager.accessor.gameObject);

		// This is the only place that moves the machine out of WaitInitialize.
		_state = SeqState.InitServerList;
	}

	private void Update()
	{
		switch (_state)
		{
			// The state is set to StartGame in the same step, so the LoadContentsRoot value
			// assigned above is replaced before Update returns.
			case SeqState.InitServerList:
				{
					_state = SeqState.LoadContentsRoot;
					_timeout = 0;

					DataManager.accessor.provider.ServerHost = "http://game-api.example";
					DataManager.accessor.provider.SSLServerHost = "https://game-api.example";
					DataManager.accessor.provider.APIVer = 2;

					_state = SeqState.StartGame;
				}
				break;

			case SeqState.WaitServerList:
				{
					// The state moves on once the current millisecond time passes _timeout; if
					// _timeout is 0, that happens on the first check.
					if (_timeout < DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond)
					{
						_state = SeqState.LoadContentsRoot;
					}
				}
				break;

			// After the request the state waits in WaitContentsRoot, which Update does not handle;
			// only an OK callback in OnGetContentsRoot moves it on.
			case SeqState.LoadContentsRoot:
				{
					DataManager.accessor.GetContentsRoot(OnGetContentsRoot, false);
					_state = SeqState.WaitContentsRoot;
				}
				break;

			case SeqState.StartGame:
				{
					// Both conditions are polled every frame; the switch happens once, because
					// OnGame is not handled here.
					if (isLogoFinish && DataManager.IsEnableUUID())
					{
						SequenceManager.ChangeSequence("DataCheck", TransitionType.None);
						_state = SeqState.OnGame;
					}
				}
				break;
		}
	}

	public void OnGetContentsRoot(DP_RESULT result)
	{
		if (result == DP_RESULT.OK)
		{
			_state = SeqState.StartGame;
		}
	}

	void LateUpdate()
	{
		// The back flag is cleared every frame and set again only when Escape was pressed, so it
		// stays true for just one frame.
		SequenceManager.SetAndroidBack(false);

		if (Input.GetKeyDown(KeyCode.Escape)) OnAndroidKeyDown(string.Empty);
	}

	void OnDestroy()
	{
	}

	void OnServerList()
	{
		//60秒後にタイムアウト
		_timeout = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) + 60000;
	}

	void ChangeServerList()
	{
		////0.5秒後にgotoビュー
		_timeout = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) + 500;
		SeqTitle.ClearBundleData();
	}

	public void DoneFadeLogo()
	{
		Initialize();
	}

	public void SetFinishLogo()
	{
		isLogoFinish = true;
	}

	public void OnAndroidKeyDown(string param)
	{
		// The back key is ignored during the tutorial.
		if (!SequenceManager.IsTutorial())
		{
			SequenceManager.SetAndroidBack(true);
		}
	}

	public void SetError()
	{
		// A stored server message takes precedence; an empty one falls back to the generic system
		// error text.
		var errorMessage = serverErrorMsg != string.Empty
			? serverErrorMsg
			: "[D61900]不明なシステムエラーが発生しました[-]\n一度ゲームを中断して、タイトル画面へ戻ります。\n\n恐れ入りますが、問題が解消しない場合は\n「各種お知らせ」よりお問い合わせください。";

		SequenceManager.ShowProgressIcon(false);

		SystemWindow.SetErrorWindow(
			(result) =>
			{
				// Only a positive result returns the machine to StartGame and clears the stored
				// message, so the next error falls back to the default text.
				if (result)
				{
					_state = SeqState.StartGame;
					serverErrorMsg = string.Empty;
				}
			},
			errorMessage, "OK");
	}

	private enum SeqState
	{
		WaitInitialize,
		InitServerList,
		WaitServerList,
		LoadContentsRoot,
		WaitContentsRoot,

		StartGame,
		OnGame,
	}
}
