/*
 * Wraps a Unity WWW request with request signing, header setup and response handling for a game
 * server API. Get and Post append a millisecond counter and a server timestamp to the URL, then
 * build the request; Post also signs the form and query parameters with createSignature and sends
 * the session cookie. Callers then either drive Download, which only watches for stalls, or
 * WaitAPIResponse, a state machine that decompresses and parses the JSON on a worker thread,
 * optionally verifies a checksum header, shows retry dialogs and resends through retryWWW. Error
 * state lives in the private fields that setAPIResponseError fills and in jsonData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Owns one WWW at a time; _www is replaced on every retry and can be null after Dispose or a
/// failed construction, which is why every property below checks it.
/// </summary>
public class WebClient : System.IDisposable
{
    /// <summary>
    /// One key=value pair taken from a query string or form body, kept as separate strings so the
    /// pairs can be sorted before signing.
    /// </summary>
    private class SignParam
    {
        public string key;
        public string val;
    }
    
    private class SignParamComp : IComparer<SignParam>
    {
        /// <summary>
        /// Orders by key, and by value when keys are equal, so repeated keys such as a=2 and a=1
        /// always come out as a=1, a=2.
        /// </summary>
        public int Compare(SignParam a, SignParam b)
        {
            if (a.key == b.key)
                return string.Compare(a.val, b.val);
            return string.Compare(a.key, b.key);
        }
    }
    
    private WWW _www;
    private WWWForm _form;

    private string _decodedText = null;
    private string _sid;
    private bool disposed = false;

    /// <summary>
    /// Seconds the download may go without any change in progress before it counts as a timeout;
    /// stalls, not total time, are measured.
    /// </summary>
    private float TIMEOUT_TIME = 30;
    /// <summary>
    /// Seconds to wait before retrying after response code -2001.
    /// </summary>
    private float PROCESSING_WAITTIME = 10;
    /// <summary>
    /// Polling interval, in seconds, while waiting for a relogin to give the session a new SID.
    /// </summary>
    private float RELOGIN_WAITTIME = 2;
    private bool _bTimeout = false;
    
    public  float progress;
    public  object jsonData;
    
    /// <summary>
    /// Background threads for decompression plus JSON parsing and for checksum checking; the
    /// coroutine polls IsAlive instead of blocking the frame.
    /// </summary>
    private System.Threading.Thread zipWorker = null;
    private System.Threading.Thread sumWorker = null;
    
    /// <summary>
    /// Retry budget from ErrorRetry; a negative value becomes Int32.MaxValue in WaitAPIResponse.
    /// </summary>
    private int _retryNum;
    private int _processingRetry;
    
    private DP_RESULT _APIResult;
    private int _ErrorCode;
    private string _ErrorDesc;
    private string _ErrorMsg;
    private string _CustomErrorMsg;

    public WebClient(string host, string path) {
        _www = new WWW(host + path);
        _form = null;
        progress = 0;
        _bTimeout = false;
        _decodedText = null;
    }

    /// <summary>
    /// The "nature" field is signed over path alone without the timestamp, before the field is
    /// added, so it does not sign itself. The "nat" header is signed afterwards over host+path with
    /// the timestamp, so it does cover the nature field. If the WWW constructor throws, the
    /// exception is swallowed and _www stays null.
    /// </summary>
    public WebClient(string host, string path, WWWForm form) {
        if (form == null) {
            form = new WWWForm();
        }

        form.AddField("nature", createSignature(path, form, false));
        Dictionary<string, string> headers = form.headers;

        string sid = (DataManager.session == null) ? "INVALID" : DataManager.session.getSID();

        headers["Accept-Encoding"] = "identity";
        headers["AppVersion"] = AppInit.appVersion;
        headers["Cookie"] = "sid=" + sid;
        headers["Platform"] = ApolloUtil.PlatformID.ToString();
        headers["Device"] = ApolloUtil.DeviceID.ToString();
        headers["user-agent"] = AppInit.userAgent;
        headers["nat"] = createSignature(host + path, form, true);

        _form = form;
        try {
            _www = new WWW(host + path, _form.data, headers);
        } catch (Exception) {
        }
        progress = 0;
        _bTimeout = false;
        _decodedText = null;
    }

    /// <summary>
    /// Dispose(true) releases the WWW; the finalizer path calls Dispose(false), which only sets the
    /// flag and leaves _www alone.
    /// </summary>
    public void Dispose() {
        GC.SuppressFinalize(this);
        Dispose(true);
    }

    ~WebClient() {
        Dispose(false);
    }

    protected virtual void Dispose(bool disposing) {
        if (disposed) {
            return;
        }
        
        disposed = true;
        if (disposing) {
            _www.Dispose();
            _www = null;
        }
    }

    protected void ThrowExceptionIfDisposed() {
        if (disposed) {
            throw new ObjectDisposedException(GetType().FullName);
        }
    }

    void InitializeDisposeFinalizePattern() {
        disposed = false;
    }

    /// <summary>
    /// Builds the canonical string for NativePlugin.makeWebClientString. Query text after the first
    /// '?' and the ASCII form body are joined by '&amp;', split into pairs, sorted by key then
    /// value, and rejoined. Example: path "x?cnt=ff&amp;timestamp=5" with body "b=2" and
    /// withTimeStamp false drops timestamp and yields "b=2&amp;cnt=ff"; with true it yields
    /// "b=2&amp;cnt=ff&amp;timestamp=5".
    /// </summary>
    private string createSignature(string path, WWWForm form, bool withTimeStamp)
    {
        string[] split = path.Split(new char[] {'?'});
        string _qsOrigin = split.Length > 1 ? split[1] : string.Empty;
        var enc = new System.Text.ASCIIEncoding();
        string _qsStutter = enc.GetString(form.data);
        string[] paramList = (_qsOrigin + (_qsStutter == string.Empty ? string.Empty : "&" + _qsStutter)).Split(new char[] {'&'});
        if (paramList.Length <= 0) return string.Empty;
        
        int parseCount = 0;
        SignParam[] signParams = new SignParam[paramList.Length];
        foreach (string param in paramList)
        {
            SignParam signParam = new SignParam();
            // Only the text between the first and second '=' becomes the value; a piece without
            // '=' is skipped.
            string[] pair = param.Split(new char[] {'='});
            if (pair.Length < 2) continue;

            signParam.key = pair[0];
            signParam.val = pair[1];
            
            if (!withTimeStamp && signParam.key == "timestamp") {
                // Shrinking by one drops the last slot, so the timestamp pair leaves no entry in
                // the sorted output.
                Array.Resize(ref signParams, paramList.Length - 1);
            } else {
                signParams[parseCount++] = signParam;
            }
        }
        
        Array.Sort(signParams, new SignParamComp());

        string convertedParam = string.Empty;
        for (int i = 0; i < signParams.Length; i++)
        {
            SignParam p = signParams[i];
            string signedText = p.key + "=" + p.val;
            if (i > 0)
                convertedParam += "&";
            convertedParam += signedText;
        }

        string sum = NativePlugin.makeWebClientString(convertedParam);
        return sum;
    }

    /// <summary>
    /// Coroutine that waits one frame per loop until the request finishes or fails. Going offline
    /// or a stall longer than TIMEOUT_TIME sets _bTimeout, which getLastError reports. Progress
    /// below 1 is forwarded to SequenceManager under the caller's handle.
    /// </summary>
    public IEnumerator Download(int handle = -1) {
        float time = 0;
        while (_www.isDone == false && _www.hasError() == false) {
            if (NativePlugin.IsConnectNetwork() == false) {
                _bTimeout = true;
                yield break;
            }

            if (progress == _www.progress) {
                time += Time.deltaTime;
                if (time > TIMEOUT_TIME) {
                    _bTimeout = true;
                    yield break;
                }
            } else {
                progress = _www.progress;
                time = 0;
                if(progress < 1.0f)
                    SequenceManager.UpdateDownloadProgress(handle, progress);
            }
            yield return null;
        }
    }
	
	
    #region JSON Text
    /// <summary>
    /// A timeout takes precedence over a WWW error; both are checked against the current _www.
    /// </summary>
    public DP_RESULT getLastError() {
        if (_bTimeout) {
            return DP_RESULT.ERR_TIMEOUT;
        }

        if (_www.hasError()) {
            return DP_RESULT.ERR_NOT_FOUND;
        }

        return DP_RESULT.OK;
    }

    /// <summary>
    /// When check() returns bytes they are treated as gzip; a decompression failure gives null
    /// rather than raw text. Otherwise the plain response text is returned.
    /// </summary>
    public static string getResponseText(WWW www) {
        if (www.hasError()) {
            return null;
        }

        byte[] bytezip = www.check();
        if (bytezip != null)
        {
            byte[] byteText = null;
            try {
                byteText = Ionic.Zlib.GZipStream.UncompressBuffer(bytezip);
            } catch (Exception) {
                return null;
            }
            if (byteText != null) {
                string text = Encoding.UTF8.GetString(byteText);
                return text;
            }
        }
        return www.text;
    }
    #endregion


    #region Factory
    public static void addTimeCount (ref string url, bool isGet) {
        if (url.Contains("file://")) return;
        int urlLastPosition = url.Length - 1;
        int lastAmperPosition = url.LastIndexOf('&', urlLastPosition);
        int lastQuestionPosition = url.LastIndexOf('?', urlLastPosition);
        if (lastQuestionPosition == -1) {
            url = url + "?";
        } else if(urlLastPosition != lastAmperPosition) {
            url = url + "&";
        }
        string cnt = Convert.ToString((System.DateTime.UtcNow.Ticks - DataManager.unixEpoch.Ticks) / 10000L,16);
        url = url + "cnt=" + cnt;
        url = url + "&timestamp=" + DataManager.getServerTimeMsec().ToString();
    }


    public bool hasError() {
        return _www.hasError();
    }

    /// <summary>
    /// The object initializer sets _retryNum after the constructor has started the request. Get
    /// leaves _sid null.
    /// </summary>
    public static WebClient Get(string host, string url, ErrorRetry retryNum) {
        addTimeCount (ref url, true);
        return new WebClient(host, url){_retryNum = (int)retryNum};
    }

    /// <summary>
    /// Records the SID at creation time. CheckResponse5 later compares it against the live session
    /// to detect a relogin.
    /// </summary>
    public static WebClient Post(string host, string url, WWWForm form, ErrorRetry retryNum) {
        addTimeCount (ref url, false);
        return new WebClient(host, url, form){_sid = DataManager.session.getSID(), _retryNum = (int)retryNum};
    }

    public void SetCustomErrorMessage(string msg) {
        _CustomErrorMsg = msg;
    }
    #endregion
 


    #region ErrorUtill
    /// <summary>
    /// Resends the same request with the same form data. The timestamp in the URL is replaced with
    /// the current server time and the "nat" header is signed again, but the "nature" field added
    /// at construction is reused. Callers pass the url property, which is read before _www is set
    /// to null here.
    /// </summary>
    private void retryWWW(string url)
    {
        progress = 0;
        _decodedText = null;
        _bTimeout = false;
        _www = null;
        url = Regex.Replace(url, "timestamp?=[0-9]+", "timestamp=" + DataManager.getServerTimeMsec().ToString());
        if(this._form != null)
        {
            Dictionary<string, string> headers = _form.headers;
            string sid = (DataManager.session == null) ? "INVALID" : DataManager.session.getSID();

            headers["Accept-Encoding"] = "identity";
            headers["AppVersion"] = AppInit.appVersion;
            headers["Cookie"] = "sid=" + sid;
            headers["Platform"] = ApolloUtil.PlatformID.ToString();
            headers["Device"] = ApolloUtil.DeviceID.ToString();
            headers["user-agent"] = AppInit.userAgent;
            headers["nat"] = createSignature(url, _form, true);

            _www = new WWW(url, _form.data, headers);
        }
        else {
            _www = new WWW(url);
        }
    }

    /// <summary>
    /// Sets AppInit.serverErrorMsg only while it is still empty, so an earlier message is never
    /// overwritten. Returns true for exactly the four listed codes.
    /// </summary>
    public static bool isServerError(DP_RESULT result) {
        switch(result) {
        case DP_RESULT.ERR_API_INVALID_SESSION:
            if(AppInit.serverErrorMsg == string.Empty)
                AppInit.serverErrorMsg = "サーバセッションエラーが発生しました。\nゲームを中断してタイトルに戻ります。";
            return true;
        case DP_RESULT.ERR_API_INVALID_VERSION:
            if(AppInit.serverErrorMsg == string.Empty)
                AppInit.serverErrorMsg = "アプリが更新されています。\n" + AppInit.StoreName + "でバージョンアップしてください。";
            return true;
        case DP_RESULT.ERR_API_MAINTENANCE:	
            if(AppInit.serverErrorMsg == string.Empty)
                AppInit.serverErrorMsg = "大変申し訳ございません。\nただいまサーバメンテナンス中です。\nタイトル画面へ戻ります。";
            return true;
		case DP_RESULT.ERR_USER_BAN:
			if(AppInit.serverErrorMsg == string.Empty)
				AppInit.serverErrorMsg = "現在ログイン頂いているプレイヤーＩＤは\n利用規約に基づき、ゲームのご利用を\n停止させていただいております";
			return true;
        }
        return false;
    }
    
    /// <summary>
    /// True for -99 through -91; both bounds are exclusive.
    /// </summary>
    public static bool isServerMessage(int res)
    {
        if (-90 > res && -100 < res) return true;
        return false;
    }
    
    /// <summary>
    /// True for -99 through -1, plus -2001. The -99 to -91 range overlaps isServerMessage, so
    /// WaitAPIResponse checks isServerMessage first.
    /// </summary>
    private bool isResponseError(int res)
    {
        if(-100 < res && res < 0) return true;
        if(res == -2001) return true;
        return false;
    }
    
    private enum DownloadStep {
        GetWWW = 0,
        TimeoutDialog,
        CheckResponse,
        CheckResponse2,
        CheckResponse3,
        CheckResponse4,
        CheckResponse5,
        ResponseErrDialog,
        WaitDialog,
        Done
    }
    
    // 通信に対するエラー処置も含めたレスポンス待ち
    public IEnumerator WaitAPIResponse(bool processException) {
        // while(!_www.isDone)待ちの最大時間
        float wwwTimeout = TIMEOUT_TIME;
        
        // リトライできないエラーメッセージ
        string FatalErrorMsg = "[D61900]復旧できない通信エラーが発生しました[-]\n\nゲームを終了して、タイトルに戻ります";
        
        // 規定回数までリトライ。負数なら無限リトライ
        int retryNum = _retryNum;
        // Example: ErrorRetry cast to 3 gives two retry-only dialogs (3→2→1), then a retry/give-up
        // dialog on every later failure, because the count is not decremented in the retryNum == 1
        // branch.
        if (retryNum < 0) retryNum = Int32.MaxValue;

        // DB排他エラーのリトライ回数
        _processingRetry = 2;
        
        // レスポンスコード
        int response = 0;
        bool sumError = false;

        float downElapse = 0;
        
        // Each loop pass yields at its top and bottom, so a step advances at most every two
        // frames. Exits come from Done (the user gave up), yield break after a handled response,
        // or a thrown "ReturnToTitle".
        DownloadStep step = DownloadStep.GetWWW;
        DialogChoice _dlgChoice = DialogChoice.WAIT;
        
        Dictionary<string, object> result = null;
        byte[] www_byte;
        string serverSum;
        while (step != DownloadStep.Done)
        {
            yield return null;
            
            switch(step) {
            // Resets the error fields to the generic communication failure message. Later steps
            // overwrite them only when they detect something more specific.
            case DownloadStep.GetWWW:
                _APIResult  = DP_RESULT.ERR_UNKNOWN;
                _ErrorCode  = (int)_APIResult;
                _ErrorDesc  = "Unknown Error";
                _ErrorMsg   = "[D61900]サーバとの通信に失敗しました[-]\n\n電波状況を確認し、改善されない場合は\nサーバが混み合っている可能性があります。\n時間をあけて再度お試しください。";
                downElapse = 0;
                while (_www.isDone == false && _www.hasError() == false) {
                    if (NativePlugin.IsConnectNetwork() == false) {
                        setAPIResponseError(DP_RESULT.ERR_NETWORK_OFFLINE, null);
                        step = DownloadStep.ResponseErrDialog;
                        _dlgChoice = DialogChoice.WAIT;
                        break;
                    }
        
                    if (progress == _www.progress) {
                        downElapse += Time.deltaTime;
                        if (downElapse > wwwTimeout) {
                            // Timeout処理
                            step = DownloadStep.TimeoutDialog;
                            break;
                        }
                    } else {
                        progress = _www.progress;
                        downElapse = 0;
                    }
                    yield return null;
                }
                // If the inner loop stopped on an error before isDone, the step stays GetWWW and
                // the next pass polls again.
                if (_www.isDone && step == DownloadStep.GetWWW) step = DownloadStep.CheckResponse;
                break;
            
            // retryNum 0 gives up without a dialog. With 1 left, the user may give up; if a custom
            // message is set, a second yes/no dialog follows in which "yes" (r2 true) gives up and
            // "no" retries. Otherwise only retry is offered and the budget shrinks by one.
            case DownloadStep.TimeoutDialog:
                setAPIResponseError(DP_RESULT.ERR_TIMEOUT, null);
                step = DownloadStep.WaitDialog;
                _dlgChoice = DialogChoice.WAIT;
                if(retryNum == 0){
                    _dlgChoice = DialogChoice.NO;
                }else if(retryNum == 1) {
                    SystemWindow.SetErrorWindow(delegate(bool ret) {
                        if(!ret && _CustomErrorMsg != null) {
                            SystemWindow.SetErrorWindow(delegate(bool r2) {
                                _dlgChoice = r2 ? DialogChoice.NO : DialogChoice.YES;
                        }, _CustomErrorMsg, "はい", "いいえ");
                        } else {
                            _dlgChoice = ret ? DialogChoice.YES : DialogChoice.NO;
                        }
                    }, _ErrorMsg + _ErrorDesc, "リトライ", "あきらめる");
                } else {
                    retryNum--;
                    SystemWindow.SetErrorWindow(delegate(bool ret) {
                        _dlgChoice = DialogChoice.YES;
                    }, _ErrorMsg + _ErrorDesc, "リトライ");
                }
                break;
            
            case DownloadStep.CheckResponse:
                if (_www.hasError()) {
                    setAPIResponseError(DP_RESULT.ERR_NOT_FOUND, _www.error);
                    step = DownloadStep.ResponseErrDialog;
                } else {
                    // A null from check() means the body is used as plain text and the worker only
                    // parses it; otherwise the worker gunzips first.
                    www_byte = _www.check();
                    _decodedText = null;
                    if(www_byte == null) {
                        _decodedText = _www.text;
                    }
                    zipWorker = new System.Threading.Thread(delegate() {
                        if(_decodedText == null) {
                            byte[] byteText = Ionic.Zlib.GZipStream.UncompressBuffer(www_byte);
                            if (byteText != null) {
                                _decodedText = Encoding.UTF8.GetString(byteText);
                            }
                        }
                        jsonData = Json.Deserialize(_decodedText);
                    });
                    zipWorker.Start();
                    // Sleep(0) only gives up the rest of the time slice so the worker can start.
                    // Completion is polled in CheckResponse2 without blocking the frame.
                    System.Threading.Thread.Sleep(0);
                    step = DownloadStep.CheckResponse2;
                }
                break;

            case DownloadStep.CheckResponse2:
                if(zipWorker.IsAlive == false) {
                    zipWorker = null;
                    step = DownloadStep.CheckResponse3;
                }
                break;
                
            case DownloadStep.CheckResponse3:
                if (jsonData == null) {
                    setAPIResponseError(DP_RESULT.ERR_INVALID_RESPONSE, "レスポンス不正");
                    step = DownloadStep.ResponseErrDialog;
                } else {
                    // From here on jsonData may be replaced: setAPIResponseError swaps it for a
                    // minimal {"res": code} object for any code other than 0 and 3601.
                    result = jsonData as Dictionary<string, object>;
                    if (result.ContainsKey("res") == false) {
                        setAPIResponseError(DP_RESULT.ERR_RESULT_MISSING, "リザルトコード不正");
                        step = DownloadStep.ResponseErrDialog;
                    } else {
                        // Versions are compared as floats, so "1.10" counts as lower than "1.9".
                        if (result.ContainsKey("aVer")) {
                            string ver = result["aVer"].ToString();
                            if(float.Parse(ver) > float.Parse(AppInit.appVersion))
                                AppInit.needSoftUpdate = true;
                        }
                        response = (int)result["res"];

                        string errMsg = result.ContainsKey ("msg") ? result ["msg"].ToString() : "Unknown Error";
                        setAPIResponseError((DP_RESULT)response, errMsg);
                        // Without a DATA-CHECKSUM header the checksum step is skipped entirely.
                        // With one, NativePlugin.CheckHashM compares it to the decoded text on a
                        // worker thread.
                        if(!_www.responseHeaders.ContainsKey("DATA-CHECKSUM")){
                            step = DownloadStep.CheckResponse5;
                        } else {
                            sumError = false;
                            serverSum = _www.responseHeaders["DATA-CHECKSUM"];
                            sumWorker = new System.Threading.Thread(delegate() {
                                if(NativePlugin.CheckHashM(serverSum, _decodedText) == false) {
                                    setAPIResponseError(DP_RESULT.ERR_API_BAD_CHECKSUM, "データSUM不正");
                                    sumError = true;
                                }
                            });
                            sumWorker.Start();
                            System.Threading.Thread.Sleep(0);
                            step = DownloadStep.CheckResponse4;
                        }
                    }
                }
                break;
                
            case DownloadStep.CheckResponse4:
                if (sumWorker.IsAlive == false) {
                    step = (sumError) ? DownloadStep.ResponseErrDialog : DownloadStep.CheckResponse5;
                    sumWorker = null;
                }
                break;
                
            case DownloadStep.CheckResponse5:
                // Response 1 while a login is in progress, or after the SID has changed since
                // Post, waits in RELOGIN_WAITTIME steps until no login is running and the SID
                // differs from _sid. It then adopts the new SID and resends. If the SID already
                // differs and no login is running, one wait suffices.
                if(response == 1 &&
                    (ServerProvider.onLogin || DataManager.session.getSID() != _sid)) {
                    while (true) {
                        yield return new WaitForSeconds (RELOGIN_WAITTIME);
                        if(!ServerProvider.onLogin && DataManager.session.getSID() != _sid) {
                            _sid = DataManager.session.getSID();
                            break;
                        }
                    }
                    // リトライ
                    retryWWW(url);
                    step = DownloadStep.GetWWW;
                    break;
                }

                // servertime and reload are read from the optional mVer object before the code is
                // dispatched, so code 9 can use the time below.
                int nowServerTime = 0;
                if(result.ContainsKey("mVer")) {
                    Dictionary<string, object> mVer = result["mVer"] as Dictionary<string, object>;
                    if(mVer.ContainsKey("servertime")) {
                        nowServerTime = int.Parse(mVer["servertime"].ToString());
                    }

                    if(mVer.ContainsKey("reload")) {
                        DataManager.accessor.provider.CheckForceRelogin(int.Parse(mVer["reload"].ToString()));
                    }
                }

                // These codes only replace the global message with the server's text; the
                // isServerError check at the end then decides whether to throw.
                if(response == 5 || response == 6 || response == 107 || AppInit.needSoftUpdate) {
                    // サーバーからのメッセージをエラーとして表示(メンテ、アプリバージョンアップ必要、BAN)
                    if(result.ContainsKey("text")) {
                        AppInit.serverErrorMsg = result["text"].ToString();
                    }
                } else if(response == 9) {
                    // サーバー時間ズレ、サーバー時刻取得成功時はリトライ
                    if(nowServerTime > 0) {
                        DataManager.setServerTime(nowServerTime);
                        // リトライ
                        retryWWW(url);
                        step = DownloadStep.GetWWW;
                        break;
                    }
                } else {
                    // エラーメッセージの表示
                    if(isServerMessage(response)) {
                        // サーバーからのメッセージをエラーとして表示(通常エラー的な)
                        if (result.ContainsKey("text")) {
                            _ErrorMsg = result["text"].ToString();
                        }
                        step = DownloadStep.ResponseErrDialog;
                        break;
                    }
                    else if(isResponseError(response)) {
                        // システムエラー部分をダイアログ出力
                        if (-2001 == response) { //DB排他エラーは二度までリトライ
                            // _processingRetry starts at 2 for each call. The first two -2001
                            // responses (2→1, 1→0) wait PROCESSING_WAITTIME and then show the
                            // dialog; the third (0→-1) waits 2 seconds and ends with the fatal
                            // message.
                            if(--_processingRetry < 0){
                                yield return new WaitForSeconds (2.0f);
                                AppInit.serverErrorMsg = FatalErrorMsg + _ErrorDesc;
                                throw new System.Exception("ReturnToTitle");
                            }else{
                                //リトライの前にwait
                                yield return new WaitForSeconds (PROCESSING_WAITTIME);
                            }
                        }
                        step = DownloadStep.ResponseErrDialog;
                        break;
                    }
                    else if(processException && response < -100) {
                        // よくわからない接続エラー
                        AppInit.serverErrorMsg = FatalErrorMsg + _ErrorDesc;
                        throw new System.Exception("ReturnToTitle");
                    }
                }

                // 戻る
                // リトライできないエラー
                if(processException && isServerError((DP_RESULT)response)) {
                    // Reached for success and for handled codes. The exception is thrown only when
                    // processException is set and the code is one of isServerError's four.
                    throw new System.Exception("ReturnToTitle");
                }
                yield break;

            // Same budget and dialog rules as TimeoutDialog, applied to network, parse, checksum
            // and server errors.
            case DownloadStep.ResponseErrDialog:
                step = DownloadStep.WaitDialog;
                _dlgChoice = DialogChoice.WAIT;
                if(retryNum == 0){
                    _dlgChoice = DialogChoice.NO;
                }else if(retryNum == 1) {
                    SystemWindow.SetErrorWindow(delegate(bool ret) {
                        if(!ret && _CustomErrorMsg != null) {
                            SystemWindow.SetErrorWindow(delegate(bool r2) {
                                _dlgChoice = r2 ? DialogChoice.NO : DialogChoice.YES;
                            }, _CustomErrorMsg, "はい", "いいえ");
                        } else {
                            _dlgChoice = ret ? DialogChoice.YES : DialogChoice.NO;
                        }
                    }, _ErrorMsg + _ErrorDesc, "リトライ", "あきらめる");
                } else {
                    retryNum--;
                    SystemWindow.SetErrorWindow(delegate(bool ret) {
                        _dlgChoice = DialogChoice.YES;
                    }, _ErrorMsg + _ErrorDesc, "リトライ");
                }
                break;
                
            case DownloadStep.WaitDialog:
                if (_dlgChoice == DialogChoice.WAIT) {
                    // ダイアログ待ち
                } else if (_dlgChoice == DialogChoice.YES) {
                    // 同じリクエストをリトライ
                    wwwTimeout ++;
                    // wwwTimeout grows by one second per retry, so after two retries a stall must
                    // last more than 32 seconds to time out.
                    retryWWW(url);
                    step = DownloadStep.GetWWW;
                } else if (_dlgChoice == DialogChoice.NO) {
                    // あきらめる
                    step = DownloadStep.Done;
                }
                
                break;
            }
            yield return null;
        }
        yield break;
    }

    private enum DialogChoice {
        WAIT = 0,
        YES,
        NO
    }
    #endregion
    
    /// <summary>
    /// Codes 0 and 3601 update only _ErrorCode and keep _APIResult, _ErrorDesc and jsonData
    /// unchanged. Any other code sets _ErrorDesc to "\n(Err:code)", which is appended to dialog
    /// text, and replaces jsonData with a parsed {"res": code} object.
    /// </summary>
    private void setAPIResponseError(DP_RESULT ret, string msg) {
        _ErrorCode = (int)ret;
        if(_ErrorCode == 0)
            return;

        if(_ErrorCode == 3601)
            return;

        _APIResult = ret;
        string errorMsg = (msg != null) ? msg : _APIResult.ToString();
        _ErrorDesc = "\n(Err:" + _ErrorCode + ")";
        jsonData = Json.Deserialize(" { \"res\" : " + (int)_APIResult + "} ");
    }


    #region Property
    public string error {
        get {
            return (_www != null ? _www.error : null);
        }
    }

    public Dictionary<string, string> responseHeaders {
        get {
            return (_www != null ? _www.responseHeaders : null);
        }
    }

    public string data {
        get {
            return (_www != null ? _www.text : null);
        }
    }

    public byte[] bytes {
        get {
            return (_www != null ? _www.bytes : null);
        }
    }

    public int size {
        get {
            return (_www != null ? _www.size : 0);
        }
    }

    /// <summary>
    /// Prefers the text decoded in WaitAPIResponse, which may have been gunzipped, over the raw WWW
    /// text.
    /// </summary>
    public string text {
        get {
            if (_decodedText != null) {
                return  _decodedText;
            }
            return (_www != null ? _www.text : string.Empty);
        }
    }

    public Texture2D texture {
        get {
            return (_www != null ? _www.texture : null);
        }
    }

    public AudioClip audioClip {
        get {
            return (_www != null ? _www.audioClip : null);
        }
    }

    public bool isDone {
        get {
            return (_www != null ? _www.isDone : false);
        }
    }

    public float uploadProgress {
        get {
            return (_www != null ? _www.uploadProgress : 0);
        }
    }
    
    public string url {
        get {
            return (_www != null ? _www.url : null);
        }
    }
    #endregion
}
