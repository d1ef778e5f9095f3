/*
 * Runs the title screen as a per-frame state machine: Update reads _mode, does one step of work,
 * and moves to the next state. Taps, dialog callbacks, login results and download callbacks also
 * change _mode, so many states just idle until such a callback arrives. The main path goes from
 * entry, through the agreement or account-transfer panels, to login and settings download. It then
 * loads user data, checks rewards, waits for asset bundles and hands off to a tutorial, battle,
 * event or map sequence. Helper methods clear cached files and PlayerPrefs keys at set points
 * along that path.
 */
using UnityEngine;
using System;
using System.IO;
using System.Runtime.InteropServices;
using SmartBeat;

public class SeqTitle : MonoBehaviour
{
    /// <summary>
    /// States are named in rough order of use, but transitions are set explicitly and do not follow
    /// the declaration order. CheckAgreement, OnTransAccount, WaitUserData, CheckAtomRewardWait,
    /// CheckPlaybitRewardWait, Terminate and ToDataCheck have no case in Update, so they fall
    /// through to default and idle until a callback moves _mode.
    /// </summary>
    enum TitleSeq
    {
		CheckStorage,
		CheckStorageWait,
		StartEntry,
		WaitEntry,
        RemoveDialog,
        CheckAgreement,
        CheckTransAccount,
        OnTransAccount,
		LoginRequest,
        WaitResponse,
		QueryRetry,
        WaitUserData,
		LoginOK,
        SendMessageCounter,
        DataDownload,
        DataDownloadWait,
        DataDownloadOK,
        CheckAtomReward,
        CheckAtomRewardWait,
        CheckPlaybitReward,
        CheckPlaybitRewardWait,
        CommonDownload,
        WaitCommonDownload,
        StartGame,
        Terminate,
        ToDataCheck,
        ServiceEnd,
    }
	
	private readonly int NeedStorageSize = 200;	// MB
    private const string kPlayerPrefKeyNewGame = "FlgNewGame";
	
    public GameObject	_nullTouchScreen;
    public GameObject	_objLogo;
    public GameObject	_btnTransfer;
    public GameObject	_btnCacheClear;
    public GameObject[] _debugButtons;
    public GameObject	_progressBar;
    public UISlider		_progressSlider;
    public UILabel		_txtProgress;
    public UILabel		_waitMessage;
    public UILabel		_txtVersion;
    public UILabel		_txtYourID;
    public UILabel		_txtUUID;
    public GameObject	_nullDialog;
    public TitleLogo    _titleLogo;
	
    /// <summary>
    /// Current state; Update and the callback methods below are the only writers.
    /// </summary>
    TitleSeq _mode = TitleSeq.CheckStorage;
    /// <summary>
    /// Passed negated to SettingFiles in the DataDownload state; StartEntry resets it to false, and
    /// both OnTouchScreen and CloseTransAccountPanel set it to true.
    /// </summary>
    bool     _isContinue = false;

    /// <summary>
    /// Set by OnClickTransfer so that RemoveDialog and CloseAgreementMessage route to the transfer
    /// panel instead of straight to login.
    /// </summary>
    bool _checkTransAccount = false;
    /// <summary>
    /// Set only when the transfer panel closes with a start request; the updateAllData callback
    /// then clears prefs and copies server option flags into PlayerPrefs.
    /// </summary>
    bool _isTransAccount = false;
    bool _isATOMRewardExist = false;
    bool _isPlaybitRewardExist = false;
    TutorialManager.Step _tutorialStep = TutorialManager.Step.End;
    SettingFiles _settings;
    /// <summary>
    /// Gate for OnTouchScreen: true only while the title waits for a tap, so a second tap or a tap
    /// behind a dialog does nothing.
    /// </summary>
    bool _enableNextSequence = false;
    PanelTransAccount _panelTransAcnt;
    PanelAgreement _panelAgreement;
    PanelServiceEnd _panelServiceEnd;
    
    /// <summary>
    /// Resets UI and flags on scene load; CheckVersion runs here, before any state step, so stale
    /// cache files are gone before the download states read the documents folder.
    /// </summary>
    void Start()
    {
        _txtUUID.enabled = false;
        _mode = TitleSeq.CheckStorage;
        _nullTouchScreen.SetActive(false);
        _btnTransfer.SetActive(false);
        _btnCacheClear.SetActive(false);
        SetDebugButtonsActive(false);
        _waitMessage.gameObject.SetActive(false);
        _waitMessage.text = string.Empty;
        _waitMessage.gameObject.SetActive(false);
        _txtVersion.text = "ver " + AppInit.relVersion;

        string yourid = PlayerPrefs.GetString("YourID", string.Empty);		
        _txtYourID.text = yourid;

        CheckVersion();
        
        Sound.SetSavedVolume();
        Sound.BGM.Play("BGM_TITLE");

        _tutorialStep = TutorialManager.Step.End;
        _isContinue = false;

        _checkTransAccount = false;
        _isTransAccount = false;
        _enableNextSequence = false;
        _panelTransAcnt = null;
        // The session id is set to a placeholder until the login in the LoginRequest state sets a
        // real one.
        DataManager.session.setSID("INVALID");

        ShowNoahBanner();
    }

    /// <summary>
    /// Detects a first launch or a changed build and wipes cached data files when either is found.
    /// </summary>
    private void CheckVersion()
    {
        bool flg_update = false;

        string appkey = "AppVer";
        // The fingerprint combines the device model with the release version, so a new build or a
        // restored backup on another device model both give a mismatch.
        string str = SystemInfo.deviceModel != null ? "CC" + SystemInfo.deviceModel + "VC" : "CC___VC";
        // The HMAC of the model string, keyed by relVersion, is stored and compared as an opaque
        // string.
        string appvalue = NativePlugin.HMACSHA1(str, AppInit.relVersion);

        //初期起動
        if (!PlayerPrefs.HasKey(appkey))
        {
            flg_update = true;
        }
        else
        {
            string verinfo = PlayerPrefs.GetString(appkey);

            if (verinfo != appvalue)
            {
                flg_update = true;
            }
            else
            {
                flg_update = false;
            }
        }


        if (flg_update)
        {
            // Only the top level of the documents folder is scanned; subfolders such as Bundle are
            // left alone here and are removed only by ClearBundleData.
            string[] strDataFile2 = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data2*", SearchOption.TopDirectoryOnly);
            if (strDataFile2 != null)
            {
                foreach (string f in strDataFile2)
                {
                    File.Delete(f);
                }
            }

            string[] strDataFile = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data*", SearchOption.TopDirectoryOnly);
            if (strDataFile != null)
            {
                foreach (string f in strDataFile)
                {
                    File.Delete(f);
                }
            }

            string[] strBinFile = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.bin*", SearchOption.TopDirectoryOnly);
            if (strBinFile != null)
            {
                foreach (string f in strBinFile)
                {
                    File.Delete(f);
                }
            }

            string[] strDatFile = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.dat*", SearchOption.TopDirectoryOnly);
            if (strDatFile != null)
            {
                foreach (string f in strDatFile)
                {
                    File.Delete(f);
                }
            }

            // The new fingerprint is stored only after deletion, so a launch cut short during the
            // wipe repeats it next time.
            PlayerPrefs.SetString(appkey, appvalue);
        }
    }

    /// <summary>
    /// Centres a banner horizontally and pins it to the top edge. For a 2048-wide screen, 2048 &gt;
    /// 1366, so px = (2048 - 1920) / 2 = 64; for a 1136-wide screen, px = (1136 - 960) / 2 = 88.
    /// Math.Max keeps px at 0 on narrower screens.
    /// </summary>
    void ShowNoahBanner()
    {
        bool flag = 1366 < Screen.width;
        int px = Math.Max(Screen.width - 960 * (flag ? 2 : 1), 0) / 2;
        int py = 0;
        // Tablets get the wide, short banner size; other devices get the taller one.
        NoahUnity.Noah.BannerSize size = NGUIRootCustom.IsTablet() ? NoahUnity.Noah.BannerSize.BannerSize_1024x64 : NoahUnity.Noah.BannerSize.BannerSize_640x128;
        NoahUnity.Noah.Instance.SetBannerEffect(NoahUnity.Noah.BannerEffect.SlideDown);
        NoahUnity.Noah.Instance.GetBannerView(size, px, py);
    }
	
	/// <summary>
	/// Runs at hand-off in StartGame to reset static caches held by other sequences, so the next
	/// scene does not see data from an earlier play session.
	/// </summary>
	private void InitStaticVariables()
	{
        //チュートリアル以外だったら、削除
        if (!SequenceManager.IsTutorial())
        {
            SeqMap.ClearMapStaticValues();
            DataManager.ClearLocalData();
        }

        SeqReward.ClearNewCardList();
        SeqPresent.ClearPresentCounts();
        SeqOption.ClearStaticValues();
        PartyManager.InitSortType();
        DataManager.lottery.RefreshPastMap();
        GreatBattle.TransitionManager.GetInstance().LeaveGreatBattle();
    }
	
	/// <summary>
	/// Runs inside the updateAllData callback, after user data exists, because it writes an option
	/// flag on DataManager.user.player.
	/// </summary>
	private void CheckVersionUpSettings()
	{
        // The missing "PushRecover" key marks a one-time migration: it turns on the full-recover
        // notify flag, sends it with an ignored result, and deletes top-level .dat files. Delete
        // failures are swallowed so a locked file cannot stop the title flow.
        if (!PlayerPrefs.HasKey("PushRecover"))
		{
			PlayerPrefs.SetInt("PushRecover", 1);
            DataManager.user.player.SetOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER, true);
            DataManager.accessor.updateOptionFlag(new Action<DP_RESULT>((DP_RESULT res) => { }));

            string[] strDatFile = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.dat", SearchOption.TopDirectoryOnly);
            foreach (string file in strDatFile)
            {
                try
                {
                    File.Delete(file);
                }
                catch (Exception)
                {
                }
            }
        }

        // Removes legacy card filter keys: 10 plain keys CardFilter_0..9 plus 30 indexed keys
        // CardFilter_i_j for j 0..2, on every call.
        for (int i = 0; i < 10; i++)
        {
            string key = "CardFilter_" + i;

            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }

            for (int j = 0; j < 3; j++)
            {
                key = "CardFilter_" + i + "_" + j;

                if (PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.DeleteKey(key);
                }
            }
        }
    }
	
    /// <summary>
    /// One state step per frame. strDontTouch and dot are used only by WaitResponse.
    /// </summary>
    void Update()
	{
        string strDontTouch = string.Empty;
        long dot = 0;
        switch (_mode) 
		{
		case TitleSeq.CheckStorage:
			// No storage check is done; the state moves straight on to entry.
			_mode = TitleSeq.StartEntry;
			break;
		case TitleSeq.StartEntry:
			_nullTouchScreen.SetActive(true);
			_btnTransfer.SetActive(true);
			_btnCacheClear.SetActive(true);
			_waitMessage.gameObject.SetActive(false);
            _isContinue = false;
            _checkTransAccount = false;
            _isTransAccount = false;
            // From here on, a tap (OnTouchScreen) or the transfer button (OnClickTransfer)
            // advances the flow.
            _enableNextSequence = true;
            _mode = TitleSeq.WaitEntry;
			break;
		case TitleSeq.WaitEntry:
            // The Android back key opens a native yes/no dialog only when no InfoWindow is up and
            // input is not blocked; the answer returns through QuitCallback, found by this
            // object's name.
            if (!InfoWindow.IsShow() && SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag(false))
            {
                NativePlugin.ShowAlert2("確認", "ゲームを終了しますか？", "はい", "いいえ", gameObject.name, "QuitCallback");
            }
			break;
		case TitleSeq.RemoveDialog:
			_nullTouchScreen.SetActive(false);
			_btnTransfer.SetActive(false);
			_btnCacheClear.SetActive(false);
            SetDebugButtonsActive(false);
            // The banner is closed before any dialog or login, and ShowNoahBanner brings it back
            // only when an agreement decline returns to StartEntry.
            NoahUnity.Noah.Instance.CloseBanner();

            if (!PlayerPrefs.HasKey("ReadAgreement"))
            {
                // The new-game flag marks a first play; DataDownloadOK reads it later to wipe
                // stale prefs once.
                PlayerPrefs.SetInt(kPlayerPrefKeyNewGame, 1);

                _enableNextSequence = false;

                // The agreement panel is created only once and reused if the player declines and
                // taps again; CloseAgreementMessage moves _mode on.
                if (_panelAgreement == null)
                {
                    GameObject prefab = Resources.Load("2D_WC/Prefab/Common/Panel_Agreement") as GameObject;
                    GameObject container = NGUITools.AddChild(_nullDialog, prefab);
                    _panelAgreement = container.GetComponent<PanelAgreement>();
                }

                _panelAgreement.Initialize(this.gameObject);
                _mode = TitleSeq.CheckAgreement;
            }
            else
            {
                _mode = _checkTransAccount ? TitleSeq.CheckTransAccount : TitleSeq.LoginRequest;
            }
            break;

        case TitleSeq.CheckTransAccount:
            _enableNextSequence = false;

            // _panelTransAcnt is reset to null in CloseTransAccountPanel, so each entry into this
            // state builds a fresh panel under _nullDialog.
            if (_panelTransAcnt == null)
            {
                GameObject prefab = Resources.Load("2D_WC/Prefab/Common/Panel_TransAccount") as GameObject;
                GameObject container = NGUITools.AddChild(_nullDialog, prefab);
                _panelTransAcnt = container.GetComponent<PanelTransAccount>();
            }
            _panelTransAcnt.Initialize(this.gameObject);
            _mode = TitleSeq.OnTransAccount;
            break;

        case TitleSeq.LoginRequest:
            // Both scheme checks are cached before login, so the reward states later act only on
            // what was present at this moment.
            _isATOMRewardExist = ATOMUtil.CheckScheme();
            _isPlaybitRewardExist = PlaybitUtil.CheckScheme();

            _waitMessage.gameObject.SetActive(true);
            SequenceManager.ShowProgressIcon(true);
            // Login is asynchronous; OnLoginResult changes _mode, and until then WaitResponse
            // keeps animating.
            DataManager.accessor.startLogin(new System.Action<DP_RESULT>(OnLoginResult), false);
            _mode = TitleSeq.WaitResponse;
            break;
        case TitleSeq.WaitResponse:
            NoahUnity.Noah.Instance.CloseBanner();
            strDontTouch = "ログインしています";
            // DateTime ticks are 100 ns, so the value changes every 0.1 s and cycles 0, 1, 2. With
            // dot = 1, slots 0 and 1 get a dot and slot 2 a blank.
            dot = DateTime.Now.Ticks / (int)(1E+06f) % 3;
            for (int i = 0; i < 3; i++)
            {
                strDontTouch += (i <= dot) ? "・" : "　";
            }
            _waitMessage.text = strDontTouch;
            break;
        case TitleSeq.QueryRetry:
            // Idles while the login error window is open; its callback returns to StartEntry.
            break;
        case TitleSeq.LoginOK:
            // The id send ignores its result, so a failure there does not block the flow.
            DataManager.accessor.sendNoahID(new System.Action<DP_RESULT>((DP_RESULT res) => { }), NoahUnity.Noah.Instance.GetNoahID());
            NoahUnity.Noah.Instance.SetGUID(DataManager.session.uid.ToString());

            _mode = TitleSeq.SendMessageCounter;
            break;
        case TitleSeq.SendMessageCounter:
            NativePlugin.SendMessageCounter();
            _mode = TitleSeq.DataDownload;
            break;

        case TitleSeq.DataDownload:
			_waitMessage.gameObject.SetActive(false);
            _progressBar.SetActive(true);

            _progressSlider.value = 0;
            _txtProgress.text = "0";
            _mode = TitleSeq.DataDownloadWait;
            // Download settings are built once per entry into this state; AvoidIdleTimer keeps the
            // device awake until DataDownloadOK turns it off again.
            _settings = new SettingFiles(!_isContinue);
            NativePlugin.AvoidIdleTimer(true);
            break;

        case TitleSeq.DataDownloadWait:
            NoahUnity.Noah.Instance.CloseBanner();
            _progressSlider.value = _settings.StateProgress;
            // The label clamps to "100" above 1 and otherwise truncates: a slider value of 0.457
            // shows "45".
            _txtProgress.text = (_progressSlider.value > 1f ) ? "100" : ((int)((float)_progressSlider.value * 100)).ToString();
            // SettingFiles.Update is called every frame and drives the download; only State.Done
            // ends the wait.
            if (_settings.Update() == SettingFiles.State.Done)
            {
                _mode = TitleSeq.DataDownloadOK;
                _progressBar.SetActive(false);
            }
            break;
        case TitleSeq.DataDownloadOK:
            DataManager.ClearProgress();
            NativePlugin.AvoidIdleTimer(false);

            // 利用規約同意フラグ
            if(PlayerPrefs.HasKey(kPlayerPrefKeyNewGame) && PlayerPrefs.GetInt(kPlayerPrefKeyNewGame) == 1)
            {
                PlayerPrefs.SetInt(kPlayerPrefKeyNewGame, 0);
                // On a first play, prefs left by an earlier install or account are wiped once, and
                // the flag is reset so later launches skip this.
                ClearPlayerPref();
                PlayerPrefs.Save();
            }

            // チュートリアル中かの判定もここでおこなう
            _mode = TitleSeq.WaitUserData;
            DataManager.accessor.updateAllData(new System.Action<DP_RESULT>((DP_RESULT result) =>
            {
                // The callback can arrive after the scene is gone; Unity's overloaded null check
                // on the destroyed component stops it from touching the UI.
                if (this == null)
                {
                   return;
                }

                // The result value is not inspected; the flow continues to the reward checks in
                // every case.
                DataManager.user.player.deck.CalcTotalPower();

				CheckVersionUpSettings();
				

                if (this._isTransAccount)
                {
                    ClearPlayerPref();

                    // After an account transfer, local push settings are rebuilt from the server
                    // option flags as 1/0 ints.
                    int e1 = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.USE_PUSH_NOTIFY) ? 1 : 0;
                    PlayerPrefs.SetInt("PushEnable", e1);
                    int e2 = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_RAID_RESCUE) ? 1 : 0;
                    PlayerPrefs.SetInt("PushRaid", e2);
                    int e3 = DataManager.user.player.CheckOptionFlag(OPTION_FLAGS.NOTIFY_FULL_RECOVER) ? 1 : 0;
                    PlayerPrefs.SetInt("PushRecover", e3);

                }

                long id = DataManager.user.player.open_id;
                // The "#,0" format groups thousands, so open_id 1234567 gives "ID:1,234,567" (the
                // separator follows the current culture). The value is cached in "YourID" so Start
                // can show it on the next launch before login.
                string strid = "ID:" + id.ToString("#,0");

                PlayerPrefs.SetString("YourID", strid);
                _txtYourID.text = strid;

                if (SequenceManager.IsTutorial())
                {
                    _tutorialStep = (TutorialManager.Step)DataManager.user.player.tutorial;
					
					// A stored step of 0 or below means no tutorial progress yet, so it starts at
					// Prologue.
					if(_tutorialStep <= 0)
					{
						DataManager.user.player.tutorial = 0;
						_tutorialStep = TutorialManager.Step.Prologue;
					}
					
                    TutorialManager.StartTutorial();
                }			
			
				_mode = TitleSeq.CheckAtomReward;
				
             }));
            break;

        case TitleSeq.CheckAtomReward:
            if (!_isATOMRewardExist)
            {
                _mode = TitleSeq.CheckPlaybitReward;
                break;
            }

            _mode = TitleSeq.CheckAtomRewardWait;
            // The wait state holds until the callback fires; the callback's bool is ignored and
            // the flow moves on either way.
            ATOMUtil.CheckReward(
                delegate(bool res)
                {
                    _mode = TitleSeq.CheckPlaybitReward;
                });
            break;

        case TitleSeq.CheckPlaybitReward:
            if (!_isPlaybitRewardExist)
            {
                _mode = TitleSeq.CommonDownload;
                break;
            }

            _mode = TitleSeq.CheckPlaybitRewardWait;
            PlaybitUtil.CheckReward(
                delegate(bool res)
                {
                    _mode = TitleSeq.CommonDownload;
                });
            break;

        case TitleSeq.CommonDownload:
            _mode = TitleSeq.WaitCommonDownload;
            break;

        case TitleSeq.WaitCommonDownload:
            // Waits for pending asset bundle loads to drain, then warms shaders once before the
            // scene change.
            if (AssetBundleManager.Instance.GetLoadRequestNum() <= 0)
            {
			    Shader.WarmupAllShaders();
                _mode = TitleSeq.StartGame;
            }
			
            break;

        case TitleSeq.StartGame:
            SequenceManager.ShowProgressIcon(false);
            // Routing: tutorial quest steps enter a battle through StartTutorialQuest, the final
            // step goes through NextTutorialSequence, other tutorial steps open their own
            // sequence, and normal play goes to "Map".
            if (SequenceManager.IsTutorial())
            {
                if (TutorialManager.IsQuestStart(_tutorialStep))
                {
                    StartTutorialQuest();
                }
                else if (TutorialManager.IsFinalStep(_tutorialStep))
                {
                    TutorialManager.NextTutorialSequence();
                }
                else
                {
                    // チュートリアルシーケンスに移動
                    string seqName = TutorialManager.GetTutorialSeqName(_tutorialStep);
                    TransitionType transType = TransitionType.Fade;
                    if (_tutorialStep == TutorialManager.Step.Prologue)
                    {
                        // 新規プレイ開始時は前回プレイの設定を解除
                        ClearPlayerPref();
                        transType = TransitionType.FadeWait;
                    }
                    else if(_tutorialStep == TutorialManager.Step.NameEntry)
                    {
                        transType = TransitionType.FadeWait;
                    }

                    SequenceManager.ChangeSequence(seqName, transType);
                }
            }
            else
            {
                // マップシーンに移動
                SequenceManager.ChangeSequence("Map", TransitionType.FadeWait);
            }

            // Terminate has no case, so Update idles while the sequence change runs; statics are
            // reset after the change is requested.
            _mode = TitleSeq.Terminate;
            InitStaticVariables();
            break;

        case TitleSeq.ServiceEnd:
            break;

        default:
            break;
        }
    }

    /// <summary>
    /// Called from the agreement panel. On accept, "ReadAgreement" is stored so later RemoveDialog
    /// passes skip the panel.
    /// </summary>
    public void CloseAgreementMessage(bool accept)
    {
        if (accept)
        {
            _mode = _checkTransAccount ? TitleSeq.CheckTransAccount : TitleSeq.LoginRequest;
            PlayerPrefs.SetInt("ReadAgreement", 1);
        }
        else
        {
            // 利用規約に同意できない場合はデータが消去される可能性がある
            string msg = "ワールドチェインをプレイするには\n"
                 + "利用規約に同意していただく\n"
                 + "必要がございます";

            // On decline, an info window explains the requirement, and its callback returns to
            // StartEntry with the banner shown again.
            InfoWindow.Show(new InfoWindow.InitParam
            {
                message = msg,
                okButton = "戻る",
                callback = (ret) =>
                {
                    Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
                    _mode = TitleSeq.StartEntry;
                    ShowNoahBanner();
                }
            });
        }
    }

    // チュートリアルクエストを開始する
    private void StartTutorialQuest()
    {
        // パーティリセット
        DataManager.battle.selectedHelper = null;
        // クエスト開始
        SequenceManager.ShowProgressIcon(true);

        // Quest id stays 0 unless the tutorial is active, in which case it comes from the current
        // tutorial step.
        int tutorialQuestId = 0;
        // チュートリアルから呼ばれている場合のみ来る
        if (SequenceManager.IsTutorial())
        {
            tutorialQuestId = TutorialManager.GetQuestID(TutorialManager.GetCurrentTutorialStep());
        }
        DataManager.accessor.EntryQuest((result, errorText) =>
        {
            // 通信中アイコンを非表示に
            SequenceManager.ShowProgressIcon(false);

            // SeqTitleが無くなっている場合はここで処理終了
            if (this == null) return;

            if (result != DP_RESULT.OK)
            {
                // A failed entry throws from inside the callback rather than returning an error.
                throw new System.Exception("ReturnToTitle");
            }

            // エントリー後、ドラマがここで挟まる可能性あり
            if (DataManager.hasDrama)
            {
                SeqEvent.SetDramaInfo(
                    DataManager.drama.dramaID,
                    DataManager.drama.chapter,
                    DataManager.drama,
                    0); // ドラマからバトルに実行する
                SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
            }
            else
            {
                SequenceManager.ChangeSequence("Battle");
            }
        }, tutorialQuestId);
    }

    /// <summary>
    /// Flushes PlayerPrefs and frees unused assets and memory when the title scene is torn down.
    /// </summary>
    void OnDestroy()
    {
        PlayerPrefs.Save();
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }


    /// <summary>
    /// Login callback. Success needs both an OK result and no pending soft update; otherwise the
    /// error branch runs.
    /// </summary>
    public void OnLoginResult(DP_RESULT result)
    {
        if (result == DP_RESULT.OK && (AppInit.needSoftUpdate == false))
        {
            // ログイン成功
            DataManager.session.news = string.Empty;
            if(DataManager.gameinfo != null &&
                DataManager.gameinfo.settings != null &&
                DataManager.gameinfo.settings.purchase == false)
            {
            	AppInit.ClearPurchaseNotification();
            }
            // A "die" flag from game info means the service has ended: input is disabled, the end
            // panel is shown and _mode parks in ServiceEnd, which idles.
            if(DataManager.gameinfo != null &&
                DataManager.gameinfo.die)
            {
                _nullTouchScreen.SetActive(false);
                _btnTransfer.SetActive(false);
                _btnCacheClear.SetActive(false);
                SetDebugButtonsActive(false);
                _enableNextSequence = false;
                SequenceManager.ShowProgressIcon(false);
                NoahUnity.Noah.Instance.CloseBanner();

                if (_panelServiceEnd == null)
                {
                    GameObject prefab = Resources.Load("2D_WC/Prefab/Common/Panel_ServiceEnd") as GameObject;
                    GameObject container = NGUITools.AddChild(_nullDialog, prefab);
                    _panelServiceEnd = container.GetComponent<PanelServiceEnd>();
                }
                _mode = TitleSeq.ServiceEnd;
            }
            else
            {
                _mode = TitleSeq.LoginOK;
                // The session uid is registered with setUserId only on a normal successful login.
                SmartBeat.SmartBeat.setUserId(DataManager.session.uid.ToString());
            }
        }
        else
        {
            SequenceManager.ShowProgressIcon(false);
			string msg = "[D61900]ログインエラー[-]\n" +
						"ログイン中に不明なエラーが発生しました\n";
            if (result == DP_RESULT.ERR_USER_NON_EXIST_SERVICE_END)
            {
                msg = "このゲームはサービスを終了しています";
            }
            else
            {
                msg += "(Err: " + (int)result + ")";
            }

            bool needUpdate = false;
            // A pending soft update is treated as an invalid-version error even after an OK
            // result, so the store button is offered.
            if(AppInit.needSoftUpdate)
            {
                result = DP_RESULT.ERR_API_INVALID_VERSION;
            }

            // For server errors, the fixed text is replaced by the server's message, which is then
            // cleared so it is not shown again; only an invalid-version error switches the button
            // to update.
            if(WebClient.isServerError(result))
            {
                // サーバーからバージョンエラーが返ってきた場合は固定文言ではなくサーバーから返ってきたメッセージを表示する
                msg = AppInit.serverErrorMsg;
                AppInit.serverErrorMsg = string.Empty;

            	if(result == DP_RESULT.ERR_API_INVALID_VERSION)
                {
                    needUpdate = true;
                }
            }

            SystemWindow.SetErrorWindow(
                    (bool res) =>
                    {
                        if (this == null) return;

                        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
                        if (needUpdate)
                        {
						    Application.OpenURL(AppInit.StoreURL);
                        }
						// Both buttons return to StartEntry; the update button also opens the
						// store URL first.
						_mode = TitleSeq.StartEntry;
                    },
                    msg,
                    needUpdate ? "アップデート" : "OK");

			// Parks the machine in QueryRetry until the error window's callback sets StartEntry.
			_mode = TitleSeq.QueryRetry;
		}
    }

    /// <summary>
    /// Deletes per-player UI prefs: three map keys per area, card sort and filter keys for indexes
    /// 0..9 with sub-indexes 0..2, and PartyName_00..PartyName_08. For example, i = 3 formats to
    /// "PartyName_03". It then resets volume and the local map save.
    /// </summary>
    private void ClearPlayerPref()
    {
        // Depends on DataManager.map already holding areas; the callers run after the settings
        // download.
        daAreaInfo[] areas = DataManager.map.getAreas();
        foreach (daAreaInfo area in areas)
        {
            string key = "LastFrom" + area.areaId;
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }

            key = "LastTo" + area.areaId;
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }

            key = "LastRatio" + area.areaId;
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        if (PlayerPrefs.HasKey ("CappedArea")) {
            PlayerPrefs.DeleteKey ("CappedArea");
        }

        for (int i = 0; i < 10; i++)
        {
            string key = "CardSortNormal_" + i;

            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }

            for (int j = 0; j < 3; j++)
            {
                key = "CardFilter_" + i + "_" + j;

                if (PlayerPrefs.HasKey(key))
                {
                    PlayerPrefs.DeleteKey(key);
                }
            }
        }

        for (int i = 0; i < 9; i++)
        {
            string key = string.Format("PartyName_{0:D2}", i);
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        // 音設定もデフォルトに戻す
        Sound.SetDefaultVolume();

        MapLocalSave.Clear();
    }

    void OnClickNewGame()
    {

    }

    // キャッシュクリア
    void OnClickBundleClear()
    {
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        // The callback runs only on confirmation; it stops BGM and releases BGM resources before
        // the bundle files are deleted.
        InfoWindow.Show((bool sel) =>
        {
            if (sel)
            {
                Sound.BGM.Stop();
                Sound.ClearBgmResources();

                ClearBundleData();

                _enableNextSequence = false;

                // ToDataCheck idles while the DataCheck sequence loads and downloads data again.
                _mode = TitleSeq.ToDataCheck;
                SequenceManager.ChangeSequence("DataCheck", TransitionType.FadeWait);
            }
        },
                            PanelCommonDialog.TitleType.None,
                            string.Empty,
                            "キャッシュをクリアします。\nよろしいでしょうか？",
                            "はい", "いいえ",
                            true, true,
                            PanelCommonDialog.WindowType.Type04);
    }

    /// <summary>
    /// Static, so it can wipe caches without a title instance. It removes the Bundle and
    /// AtlasBundle folders recursively, then the top-level data files.
    /// </summary>
    public static void ClearBundleData()
    {
        if (Directory.Exists(FileLoader.GetDocumentsPath() + "/Bundle"))
        {
            Directory.Delete(FileLoader.GetDocumentsPath() + "/Bundle", true);
        }

        if (Directory.Exists(FileLoader.GetDocumentsPath() + "/AtlasBundle"))
        {
            Directory.Delete(FileLoader.GetDocumentsPath() + "/AtlasBundle", true);
        }

        // All file lists are collected before any deletion; a file matched by two patterns is
        // harmless because File.Delete does not throw for a missing file.
        string[] datafiles = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.dat", SearchOption.TopDirectoryOnly);
        string[] binfiles = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.bin", SearchOption.TopDirectoryOnly);
        string[] datafiles2 = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data", SearchOption.TopDirectoryOnly);
        string[] datafiles3 = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data2*", SearchOption.TopDirectoryOnly);
        string[] datafiles4 = Directory.GetFiles(FileLoader.GetDocumentsPath(), "*.data3*", SearchOption.TopDirectoryOnly);
        
        foreach (string f in datafiles)
        {
            File.Delete(f);
        }
        foreach (string f in binfiles)
        {
            File.Delete(f);
        }
        foreach (string f in datafiles2)
        {
            File.Delete(f);
        }
        foreach (string f in datafiles3)
        {
            File.Delete(f);
        }
        foreach (string f in datafiles4)
        {
            File.Delete(f);
        }
    }
	
	/// <summary>
	/// Starts the same RemoveDialog path as a tap, but with _checkTransAccount set so the transfer
	/// panel opens after the agreement.
	/// </summary>
	void OnClickTransfer()
	{
        Sound.SE.PlaySE("SE_FIX");
        _checkTransAccount = true;
        _mode = TitleSeq.RemoveDialog;
	}

    /// <summary>
    /// Called when the transfer panel closes. Starting the game skips the agreement checks and goes
    /// straight to login as a transferred account; cancelling returns to entry.
    /// </summary>
    private void CloseTransAccountPanel(bool startGame)
    {
        if (startGame)
        {
            _mode = TitleSeq.LoginRequest;
            _isContinue = true;
            _isTransAccount = true;
        }
        else
        {
            _mode = TitleSeq.StartEntry;
        }
        _panelTransAcnt = null;
    }

    /// <summary>
    /// A tap first skips the logo's opening animation, and that tap is consumed; only a later tap,
    /// while entry is enabled, starts the flow.
    /// </summary>
    private void OnTouchScreen()
    {
        if (_titleLogo != (TitleLogo)null)
        {
            if (_titleLogo.Skip())
            {
                return;
            }
        }

        if (!_enableNextSequence)
        {
            return;
        }

        // Clearing the flag before changing state blocks a second tap in the same wait from
        // re-entering RemoveDialog.
        _enableNextSequence = false;

        Sound.SE.PlaySE("SE_FIX");
        _mode = TitleSeq.RemoveDialog;

        _isContinue = true;
    }

    /// <summary>
    /// Only the "Index0" reply from the native alert quits the app; other replies leave the title
    /// running.
    /// </summary>
    void QuitCallback(string param)
    {
        if(param == "Index0")
        {
            Application.Quit();
        }
    }

    private void SetDebugButtonsActive(bool flag)
    {
        // Only element 0 is toggled, so _debugButtons needs at least one slot; a null slot is
        // skipped.
        for (int i = 0; i < 1; i++)
        {
            var obj = _debugButtons[i];
            if (null != obj)
            {
                obj.SetActive(flag);
            }
        }
    }
}
