using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The network layer under DataAccessor. Every API call goes out as a POST through WebClient (so the
/// session cookie is sent), waits in WebClient.WaitAPIResponse, and hands the parsed answer to the
/// callback. Bundle files come from contentRoot through WebClient.Get and a download handle.
/// </summary>
public class ServerProvider : MonoBehaviour
{
	public string ServerHost;
	public string SSLServerHost;
	public decimal APIVer;

	// Set while a login request is on its way. WebClient holds back its retry of an
	// invalid-session answer until this is false and the session id has changed.
	public static bool onLogin = false;

	// Server time of the last login or day change, and the flag raised when the server asks every
	// client to log in again.
	private int _loginTime = 0;
	private bool _forceRelogin = false;

	private int _nextHandle = 0;
	private Dictionary<int, DownloadInfo> _downloads = new Dictionary<int, DownloadInfo>();

	// The cookie domain is the host name of the API server.
	public string ServerDomain {
		get { return new Uri(ServerHost).Host; }
	}

	// Until a contents root is received, files are fetched from the API host's "contents" folder.
	public string contentRoot {
		get { return AppConfig.contentRoot ?? (ServerHost + "/contents/"); }
	}

	// Passwords, account transfer and purchases go to the SSL host when the device supports it.
	private string secureHost {
		get { return AppInit.EnableSSL() ? SSLServerHost : ServerHost; }
	}

	private static DP_RESULT getResult(object data) {
		Dictionary<string, object> result = data as Dictionary<string, object>;
		object res;
		if (result != null && result.TryGetValue("res", out res)) {
			return (DP_RESULT)int.Parse(res.ToString());
		}
		return DP_RESULT.ERR_UNKNOWN;
	}

	private IEnumerator request(string host, string url, WWWForm form, ErrorRetry retry, bool processError, Action<WebClient> done) {
		using (WebClient wc = WebClient.Post(host, url, form, retry)) {
			yield return StartCoroutine(wc.WaitAPIResponse(processError));
			done(wc);
		}
	}

	public IEnumerator callAPI(string url, Action<object> callback, WWWForm form = null, ErrorRetry retry = ErrorRetry.Normal) {
		return request(ServerHost, url, form, retry, true, (wc) => callback(wc.jsonData));
	}

	// No retry dialog and no return to the title: a failure reaches the callback as its result code.
	public IEnumerator callAPIErrorIgnore(string url, Action<object> callback) {
		return request(ServerHost, url, null, ErrorRetry.Never, false, (wc) => callback(wc.jsonData));
	}

	////////////////////////////////////////////////////////////////
	// Login
	////////////////////////////////////////////////////////////////
	public IEnumerator login(Action<object> callback, bool processError) {
		onLogin = true;
		string url = "/user/login?uuid=" + Uri.EscapeDataString(DataManager.GetUUID() ?? string.Empty);
		object answer = null;
		yield return StartCoroutine(request(ServerHost, url, null, ErrorRetry.Normal, processError, (wc) => answer = wc.jsonData));
		onLogin = false;
		callback(answer);
	}

	/// <summary>
	/// Takes the session (sid, uid, news, bonuses ...) and the master data versions ("mVer") from a
	/// login answer and returns its result code.
	/// </summary>
	public DP_RESULT checkLogin(object data) {
		DP_RESULT res = getResult(data);
		if (res != DP_RESULT.OK) {
			return res;
		}
		Dictionary<string, object> result = data as Dictionary<string, object>;
		if (!result.ContainsKey("sid")) {
			return DP_RESULT.ERR_DATA_MISMATCH;
		}
		Json.ToObject(DataManager.session, result);
		// uid is in place now, which setSID hands to the native side with the new id.
		DataManager.session.setSID(DataManager.session.sid);

		readVersion(result);
		object die;
		DataManager.gameinfo.die = result.TryGetValue("die", out die) && Convert.ToBoolean(die);
		DataManager.gameinfo.apiVer = APIVer;

		_loginTime = DataManager.getServerTime();
		_forceRelogin = false;
		return res;
	}

	private void readVersion(Dictionary<string, object> result) {
		object mVer;
		if (result != null && result.TryGetValue("mVer", out mVer)) {
			DataManager.gameinfo.version = new VersionInfo();
			Json.ToObject(DataManager.gameinfo.version, mVer);
			DataManager.setServerTime(DataManager.gameinfo.version.servertime);
		}
	}

	// A day change since the last login, or a reload the server asked for, needs a new login.
	public bool isNeedRelogin() {
		if (_loginTime == 0) {
			return false;
		}
		return _forceRelogin || !DataManager.isSameDay(_loginTime);
	}

	// "reload" is the server time from which clients must log in again.
	public void CheckForceRelogin(int reload) {
		if (reload > _loginTime && reload <= DataManager.getServerTime()) {
			_forceRelogin = true;
		}
	}

	public IEnumerator checkDayProceed(Action<object> callback) {
		return request(ServerHost, "/user/day_proceed", null, ErrorRetry.Normal, true, (wc) => {
			DP_RESULT res = getResult(wc.jsonData);
			if (res == DP_RESULT.OK || res == DP_RESULT.ERR_API_NOT_MODIFIED) {
				readVersion(wc.jsonData as Dictionary<string, object>);
				_loginTime = DataManager.getServerTime();
				_forceRelogin = false;
			}
			callback(wc.jsonData);
		});
	}

	////////////////////////////////////////////////////////////////
	// Master data and delivered files
	////////////////////////////////////////////////////////////////
	// The version received is stored as the local one once the data has arrived.
	public IEnumerator masterDataGet(Action<object> callback, string name, int version) {
		return callAPI("/data/" + name + "?ver=" + version, (data) => {
			if (getResult(data) == DP_RESULT.OK) {
				DataManager.SetLocalMasterVersion(name, version);
			}
			callback(data);
		});
	}

	public IEnumerator GetContentsRoot(Action<object> callback, bool processError) {
		return request(ServerHost, "/data/contents_root", null, ErrorRetry.Normal, processError, (wc) => {
			DP_RESULT res = getResult(wc.jsonData);
			Dictionary<string, object> result = wc.jsonData as Dictionary<string, object>;
			object root;
			if (res == DP_RESULT.OK && result.TryGetValue("root", out root)) {
				AppConfig.contentRoot = root.ToString();
			}
			callback(new Dictionary<string, object> { { "res", (int)res } });
		});
	}

	// The hash handed on is the SHA-1 of the file list received, so an unchanged list can be told apart.
	public IEnumerator getDeliverList(Action<object, string> callback, ErrorRetry retry) {
		return request(ServerHost, "/data/deliver_list", null, retry, true, (wc) => {
			Dictionary<string, object> result = wc.jsonData as Dictionary<string, object>;
			object files;
			string hash = null;
			if (result != null && result.TryGetValue("files", out files)) {
				hash = CalcSHA1.CheckData(System.Text.Encoding.UTF8.GetBytes(Json.Serialize(files)));
			}
			callback(wc.jsonData, hash);
		});
	}

	public IEnumerator getTutorialFiles(Action<object> callback) {
		return callAPI("/data/tutorial_files", callback);
	}

	public int requestDownload(DeliverFileInfo fileinfo) {
		int handle = _nextHandle++;
		_downloads[handle] = new DownloadInfo { index = handle, info = fileinfo };
		return handle;
	}

	public DownloadInfo getDownloadInfo(int handle) {
		DownloadInfo info;
		_downloads.TryGetValue(handle, out info);
		return info;
	}

	public IEnumerator downloadFile(Action<DP_RESULT> callback, int handle) {
		DownloadInfo info = getDownloadInfo(handle);
		info.www = WebClient.Get(contentRoot, AppConfig.AssetBundleRoot + info.info.dir, ErrorRetry.Never);
		yield return StartCoroutine(info.www.Download(handle));
		callback(info.www.getLastError());
	}

	// The caller owns the WebClient it is handed and disposes it.
	public IEnumerator downloadFileUnmanaged(Action<WebClient> callback, DeliverFileInfo info) {
		WebClient wc = WebClient.Get(contentRoot, AppConfig.AssetBundleRoot + info.dir, ErrorRetry.Never);
		yield return StartCoroutine(wc.Download());
		callback(wc);
	}

	public void releaseDownload(int handle) {
		DownloadInfo info;
		if (_downloads.TryGetValue(handle, out info)) {
			if (info.www != null) {
				info.www.Dispose();
			}
			_downloads.Remove(handle);
		}
	}

	////////////////////////////////////////////////////////////////
	// Store and account transfer
	////////////////////////////////////////////////////////////////
	public IEnumerator stonePurchase(Action<object> callback, bool isAndroid, string transactionID, string receipt, string signature) {
		WWWForm form = new WWWForm();
		form.AddField("tid", transactionID ?? string.Empty);
		form.AddField("receipt", receipt ?? string.Empty);
		form.AddField("signature", signature ?? string.Empty);
		string url = "/shop/stone_purchase?os=" + (isAndroid ? "android" : "ios");
		return request(secureHost, url, form, ErrorRetry.Normal, true, (wc) => callback(wc.jsonData));
	}

	public IEnumerator checkStoneListUnityEditor(Action<object> callback) {
		return callAPI("/shop/purchase?os=editor", callback);
	}

	public IEnumerator transPassword(Action<object> callback, string passwd) {
		WWWForm form = new WWWForm();
		form.AddField("pass", passwd);
		return request(secureHost, "/user/set_password", form, ErrorRetry.Normal, true, (wc) => callback(wc.jsonData));
	}

	// The account found by transferID and passwd is moved to this device's UUID.
	public IEnumerator transAccount(Action<object> callback, string transferID, string passwd) {
		WWWForm form = new WWWForm();
		form.AddField("id", transferID);
		form.AddField("pass", passwd);
		form.AddField("uuid", DataManager.GetUUID() ?? string.Empty);
		return request(secureHost, "/user/trans_account", form, ErrorRetry.Normal, true, (wc) => callback(wc.jsonData));
	}
}
