/*
 * Plays a scripted drama scene: an EventParser supplies quest data whose event list is walked one
 * item at a time by the cursor _currentDramaIdx. Initialize preloads the character, item,
 * background, voice and eyecatch assets the list refers to, and StartEvent resets the screen.
 * Update then waits for textures to be ready before making the first SetEvent call. SetEvent sends
 * each item to the tutorial, special, normal or character handler, trying them in that order, and
 * sends it to ExecWords for a spoken line when none of them match. A handler either advances at
 * once (increment the cursor, call SetEvent again) or records a pending command field and starts a
 * tween or coroutine. The completion of that tween or coroutine is queued, drained in Update,
 * clears the field and advances. Taps reach Next through OnClickDialog, auto mode calls Next on a
 * timer, and EndEvent moves the cursor past the end and marks the drama done, unless it first
 * starts the scenario-end panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drama;

/// <summary>
/// ドラマパート
/// </summary>
public class EventPlayer : MonoBehaviour
{
    /// <summary>
    /// パネルの種類
    /// </summary>
    private enum EventPanelId
    {
        Fixed,        // 固定
        Mobile,        // 移動
        Scroll,      // カメラ
        Max,
    }

    /// <summary> パネルのリスト </summary>
    [SerializeField]
    private Transform[] _transEventPanels;
    
    /// <summary>
    /// Activated only while a background texture is set; SetBgTexture turns it off for negative
    /// IDs.
    /// </summary>
    [SerializeField] private GameObject _nullBgPlane;
    /// <summary>
    /// Parent for spawned particle effects and the reminiscence overlay; a child named "Null_Fade"
    /// is kept when effects are cleared.
    /// </summary>
    [SerializeField] private GameObject _nullEffect;
    /// <summary>
    /// Parent under which an eyecatch prefab is instantiated by the Eyecatch command.
    /// </summary>
    [SerializeField] private GameObject _nullEyecatch;
    /// <summary>
    /// Passed to PanelScenarioEnd.Create when the drama is the last main-story episode.
    /// </summary>
    [SerializeField] private GameObject _nullEnding;

    /// <summary>
    /// These three panel roots are switched off when the scenario-end panel starts playing.
    /// </summary>
    [SerializeField] private GameObject _nullFixedPanels;
    [SerializeField] private GameObject _nullMobilePanels;
    [SerializeField] private GameObject _nullScrollPanels;
    /// <summary>ドラマ読み飛ばしボタン</summary>
    public GameObject _btnSkip;
    /// <summary>
    /// Shown and hidden together with the skip button; its UIButton components are cached in Awake
    /// so OnAuto can swap the background sprite.
    /// </summary>
    public GameObject _btnAuto;

// ----------------------------------------
// プロパティ
// ----------------------------------------
    
    /// <summary>通常時のメッセージ速度</summary>
    public static readonly float _msgWaitTime = 0.04f;
    /// <summary>全読み用メッセージ速度</summary>
    private static readonly float _msgWaitTimeFastest = 0.01f;
	/// <summary>全読み用メッセージ速度(倍速)</summary>
	private static readonly float _msgWaitTimeFaster = 0.02f;
	/// <summary>全読み用メッセージ速度(1.5倍程度)</summary>
	private static readonly float _msgWaitTimeFast = 0.03f;
    /// <summary>ドラマをタップで次に進むのを長押しで次に進むように変更するまでの時間</summary>
    private static readonly float _tapWaitTime = 0.2f;
    /// <summary>通常時の文字の大きさ</summary>
    private static readonly int _fontSizeNormal = 28;
    /// <summary>混乱ウインドウエフェクト使用時の文字の大きさ</summary>
    private static readonly int _fontSizeBig = 28;

	/// <summary>ダメージエフェクト色</summary>
	private static readonly Color _effectColorRed = new Color(0.8f, 0.17f, 0.17f, 1.0f);

	/// <summary>アイテム追加・削除/キャラ追加・削除で使用する透明色</summary>
	private static readonly Color _colorClear = new Color(1, 1, 1, 0);

	/// <summary>オート再生時の、テキスト送りの待ち時間</summary>
    private static readonly float	AUTO_COUNT_TIME = 2.0f;

    /// <summary>
    /// Swapped against _labelSkipLater by ChangeSkipBtnLogo.
    /// </summary>
    [SerializeField] private UILabel _labelSkipDefault;
    [SerializeField] private UILabel _labelSkipLater;

    /// <summary>
    /// Background sprite and ON/OFF labels of the auto button, all switched together by OnAuto.
    /// </summary>
    [SerializeField] private UISprite _spriteAutoBackground;
    [SerializeField] private UILabel _labelAutoOff;
    [SerializeField] private UILabel _labelAutoOn;

// ----------------------------------------
// メンバ変数(publicアクセス可能）
// ----------------------------------------

	/// <summary>振動値（小）</summary>
	private readonly float  _shakeCharaS = 3f;
	/// <summary>振動値（中）</summary>
	private readonly float  _shakeCharaM = 10f;
	/// <summary>振動値（大）</summary>
	private readonly float  _shakeCharaL = 30f;

	/// <summary>キャラの位置:左</summary>
	private readonly float  _leftPositionX = -250;

	/// <summary>キャラの位置:中央</summary>
	private readonly float  _centerPositionX = 0;

	/// <summary>キャラの位置:右</summary>
	private readonly float  _rightPositionX = 250;

    /// <summary>シマトラのID</summary>
    public readonly int[] ShimatoraId = new[] { 100, 90001, 90002, 90003, 90004, 90005, 90010, 90011 };

	// ボタンObject
	public GameObject       _btnLog;
	/// <summary>
	/// Opened by OnSelectLog and closed by HideBackLog; while it is active, Update does not
	/// auto-advance.
	/// </summary>
	public GameObject       _nullBackLog;

	//BackLog用
	public UIScrollView     _dragPanel;                   //!< ドラッグするパネル
	/// <summary>
	/// Receives a copy of _backLogTxt each time the log is opened.
	/// </summary>
	public UILabel          _txtBkLog;                   //!< テキスト
	/// <summary>
	/// Its height is set to 42 units per log line when the log opens, with its centre moved so it
	/// grows downward.
	/// </summary>
	public BoxCollider      _scrollCollider;             //!< スクロール範囲
	/// <summary>
	/// Set to 1 when the log has more than 14 lines and to 0 otherwise.
	/// </summary>
	public UIScrollBar      _scrollBar;                  //!< バーの表示(D&D用）

	//表示
	public UITexture        _bgTex;                //!< 背景の画像
	/// <summary>
	/// Single item image shared by the Item, ItemBG and ItemOut commands.
	/// </summary>
	public UITexture	    _itemTex;              // アイテムの画像

	// キャラクター
	public GameObject[]     _nullCharacter;       // キャラクターInstance用のGameObject配列
	/// <summary>
	/// Indexed by character slot, parallel to _nullCharacter; the slot index matches the
	/// CharaPosType value.
	/// </summary>
	public GameObject[]     _charaSprite;         // キャラの表示スプライトの配列

	//会話イベントまわり
	[SerializeField] private BoxCollider			_dialogCollider;		//!< 会話データ（表示/非表示用）
	/// <summary>
	/// Ordered left, centre, right; Awake instantiates one dialog into each and pairs it with the
	/// pivot at the same index.
	/// </summary>
	[SerializeField] private GameObject[]			_nullDialogs;			// 左、中、右のメッセージウィンドウ親オブジェクト
	public GameObject               _nullSelectButton;    //!< 選択肢イベントの親
	public Transform[]              _selectBtn;           //!< 選択肢スプライト
	public BoxCollider[]            _btnCollider;         //!< 選択肢のトリガー
	/// <summary>
	/// Filled by SetSelectCommand and read back by Select to write the chosen label into the
	/// backlog.
	/// </summary>
	public UILabel[]                _buttonLabel;         //!< 選択肢のラベル
	/// <summary>
	/// Jittered by ShakeBG and moved back to x = 0, y = 0 by EndEvent.
	/// </summary>
	public Transform                _bgTrans;             //!< 背景Sprite用のtrans
	/// <summary>
	/// One full-screen colour tween shared by FadeIn, FadeOut and Flash, so only one of these can
	/// run at a time.
	/// </summary>
	public TweenColor               _effectTweener;       //!< エフェクトのTweener
	/// <summary>
	/// Its depth and render queue are switched by FadeIn to put the fade in front of or behind
	/// other layers.
	/// </summary>
	public UIPanel                  _nullFade;
	public GameObject               _nullYearPlace;
	public UILabel                  _yearLabel;
	public UILabel                  _placeLabel;
	public UISprite                 _yearBase;
	public UISprite                 _placeBase;

    // ----------------------------------------
    // メンバ変数(privateアクセス可能）
    // ----------------------------------------

    private EventParser _eventParser = null;

    /// <summary>
    /// Keys are "&lt;TextureResourceType&gt;_&lt;name&gt;", built by the three cache helpers;
    /// entries persist across Initialize calls until UnloadResources.
    /// </summary>
    private Dictionary<string, TextureResource> _textureResourcesCache = null;
    /// <summary>
    /// Filled by PrefabLoadWait and released through the asset bundle manager in UnloadResources.
    /// </summary>
    private Dictionary<string, GameObject> _prefabCache = null;
    /// <summary>
    /// IsResourceReady waits for this list and the voice list to be empty; LoadBGMFile removes
    /// names as they finish.
    /// </summary>
    private List<string> _preloadingBGMFileNames = null;
    /// <summary>
    /// Voice files queued by Initialize; LoadVoiceFile removes each one once Sound.Voice reports it
    /// loaded.
    /// </summary>
    private List<string> _preloadingVoiceFileNames = null;
    /// <summary>
    /// Eyecatch prefabs still loading; PrefabLoadWait moves each into _prefabCache when it exists.
    /// </summary>
    private List<string> _preloadingPrefabNames = null;

    /// <summary>
    /// Taken from _itemTex in Awake and started by TweenItemColor.
    /// </summary>
    private TweenColor _itemTweener;

    /// <summary>
    /// These four arrays are filled in Awake from _charaSprite and _nullCharacter, one entry per
    /// slot.
    /// </summary>
    private UITexture[]       _charaTex;                  //!< キャラの画像
    private TweenColor[]      _charaTweenCol;             //!< キャラのTweener
    private TweenPosition[]   _charaTweenPos;             //!< キャラのPosition移動用Tweener
    /// <summary>
    /// Animations live on the _nullCharacter holders, so they move the whole slot rather than the
    /// texture.
    /// </summary>
    private Animation[]       _charaAnim;                 //!< キャラの移動用のアニメーション

    /// <summary>
    /// Set by Initialize; every handler that advances checks the cursor against
    /// _questData._eventList.Count.
    /// </summary>
    private EventParser.QuestData _questData = null;
    /// <summary>
    /// Character ID drawn in each of the three slots, or -1 when the slot is empty.
    /// </summary>
    private int[]           _eventChara;                    //!< 表示中キャラクタ
    
    /// <summary>
    /// Texture names queued for LoadCharaTexture; it also keeps a name from being queued twice.
    /// </summary>
    private List<string>	_charaTexNames;
    /// <summary>
    /// Empty when no background is set; IsBgSet tests only its length.
    /// </summary>
    private string          _bgTexName;
    /// <summary>
    /// False while LoadCharaTexture runs; SetEvent, Next and Update all do nothing until it is
    /// true.
    /// </summary>
    private bool			_isCharaTexReady;
    /// <summary>
    /// False only while a background load started by SetBgTexture is still running.
    /// </summary>
    private bool			_isBGTexReady;
    /// <summary>
    /// True from Awake until StartEvent, and again after EndEvent; Update returns at once while it
    /// is true.
    /// </summary>
    private bool            _isEventDone;
    
    /// <summary>
    /// Substituted for the placeholder marks in names, choices and messages.
    /// </summary>
    private string          _playerName;
    /// <summary>
    /// Cursor into _questData._eventList; every finished command increments it and calls SetEvent,
    /// and EndEvent sets it to Count.
    /// </summary>
    private int             _currentDramaIdx;               //!< 現在のシナリオ
    /// <summary>
    /// Name passed to Initialize; HasIntermission appends "I" to it.
    /// </summary>
    private string          _currentDramaName;
    
    /// <summary>
    /// Index of the most recent Select line, where a SelectLoop command jumps back to.
    /// </summary>
    private int             _selectCommandIdx;              //!< 選択肢の開始位置情報
    /// <summary>
    /// Backlog text built by ExecWords and Select, with a blank line between entries and colour
    /// markup on chosen options.
    /// </summary>
    private string          _backLogTxt;
    /// <summary>
    /// True while a choice is replayed through SelectLoop; backlog text is not appended during that
    /// time.
    /// </summary>
    private bool            _isSelectLoop;
    /// <summary>
    /// Zero-based index of the last chosen option, -1 before any choice.
    /// </summary>
    private int             _selIdx;                        //!< 選択中のインデックス
    /// <summary>
    /// Character delay for the next message; SetWindowEffect resets it to _msgWaitTime for each
    /// line and lowers it only in Auto skip mode.
    /// </summary>
    private float           _curMsgWaitTime;                //!< 現在のハンドリングタイム(_msgWaitTimeと同じもの or _msgWaitTimeFast)
    /// <summary>
    /// Set to _tapWaitTime when a line is shown and counted down in Update; a tap arriving while it
    /// is still positive is swallowed once.
    /// </summary>
    private float           _tapCounter = 0.0f;             //!< このカウンターが0未満の場合は長押しを行わない
    /// <summary>
    /// Number of slot tweens still running for a multi-character command; each completion
    /// decrements it and the drama advances at zero.
    /// </summary>
    private int             _mulOutNum;
    /// <summary>
    /// True after FadeIn or Flash and false after FadeOut, so EffectEventReceiverImpl can tell
    /// which phase just ended.
    /// </summary>
    private bool            _isEffectIn;

	/// <summary>
	/// Loop condition of ShakeBG; QuakeStart sets it and QuakeEnd or EndEvent clears it.
	/// </summary>
	private bool            _shakeBG;                       //!< 背景の振動
	/// <summary>
	/// Amplitude read by ShakeCharacter and KeepShakeCharacter when they pick each random offset.
	/// </summary>
	private float           _shakeCharaAmount;              //!< キャラの振動値

    /// <summary>
    /// Per-slot loop command; KeepShakeCharacter runs while its slot holds Shake_Random.
    /// </summary>
    private EventParser.Chara_CommandType[] _curCharaCmd;
    /// <summary>
    /// One EventDialog per slot, created in Awake.
    /// </summary>
    private EventDialog[]                _dialogs;               // 左、中、右のメッセージウィンドウ
    
    /// <summary>
    /// Eyecatch now playing; Update polls isDone and advances once it finishes.
    /// </summary>
    private DramaEyecatch _currentEyecatch = null;
    /// <summary>
    /// Set by StartEvent; Update makes the first SetEvent call once textures are ready, then clears
    /// it.
    /// </summary>
    private bool _startEvent = false;

    /// <summary>
    /// Last heart effect created by ShowEmotionEffect.
    /// </summary>
    private GameObject _emotionEffect = null;

	/// <summary>
	/// In these command fields, Max means nothing is pending. Next refuses to advance while the
	/// character, normal or tutorial field is not Max.
	/// </summary>
	private EventParser.SP_CommandType      _spCommand;                     //!< 現在のスペシャルコマンド
	private EventParser.SP_CommandType      _spCommandBefore;               //!< １つ前のコマンド
	private EventParser.Chara_CommandType   _charaCommand;                  //!< 現在のキャラコマンド
	private EventParser.Normal_CommandType  _normalCommand;                 //!< 現在のノーマルコマンド
    /// <summary>
    /// Non-Max while a tutorial command is holding the drama; GetTutorialCommand exposes it to
    /// callers.
    /// </summary>
    private EventParser.Tutorial_CommandType _tutorialCommand = EventParser.Tutorial_CommandType.Max;  // チュートリアル用

    /// <summary>チュートリアルコマンド実行後に呼ばれるコールバック</summary>
    private Action<EventParser.EventItem, EventParser.Tutorial_CommandType> _tutorialAction = null;

    /// <summary>オートフラグ </summary>
	private bool			_auto;
    /// <summary>オート再生の経過時間 </summary>
    private float           _autoCountTime = 0.0f;
    /// <summary>オートボタンのUIButton配列</summary>
    private List<UIButton>  _btnAutoUIButtons;

	/// <summary>
	/// Counts effect-tween completions; Update runs EffectEventReceiverImpl that many times and
	/// resets it.
	/// </summary>
	private int				_eventReceive = 0;

    /// <summary>
    /// Scenario-end panel created by Initialize for a last main episode; EndEvent starts it and
    /// Update waits for it to finish.
    /// </summary>
    private PanelScenarioEnd _panelScenarioEnd = null;
    /// <summary>
    /// True when Initialize was called with isMainLast; it makes EndEvent play the end panel before
    /// finishing.
    /// </summary>
    private bool _mainScenarioEnd = false;
    /// <summary>
    /// Set by the Wait coroutine once its time has passed; Update then clears the Wait command and
    /// advances.
    /// </summary>
    private bool _waitNext = false;
    /// <summary>
    /// Log button visibility saved when Auto skip starts, restored when it ends.
    /// </summary>
    private bool _logBtnPrevActiveState = true;

    /// <summary>
    /// Dialog index of the previous spoken line; ExecWords compares it with the new index to choose
    /// window transitions.
    /// </summary>
    private int _previousDialogIndex = -1;

    /// <summary>
    /// Index of the window used by the current spoken line, -1 before any line is spoken.
    /// </summary>
    private int _currentDialogIndex = -1;

    /// <summary>
    /// Null until the first spoken line has chosen a window.
    /// </summary>
    private EventDialog currentDialog
    {
        get {
            return _currentDialogIndex != -1 ? _dialogs[_currentDialogIndex] : null;
        }
    }

    /// <summary>
    /// Play handles of looping SEs keyed by sound name; PlaySE adds them, and StopLoopSE, EndEvent
    /// and the Eyecatch command stop them.
    /// </summary>
    private Dictionary<string, CriAtomPlayValue> _mapPlayingLoopSE = new Dictionary<string, CriAtomPlayValue>();
    
    /// <summary>
    /// Stays true from StartEvent until Update has made its first SetEvent call.
    /// </summary>
    public bool StartEventFlag
    {
        get {
            return _startEvent;
        }
    }

    /// <summary>
    /// Set by SetEvent when auto mode reaches the end without a dialog tap, so a later SetEvent
    /// call ends the drama; Next also accepts taps while it is set even if no dialog exists.
    /// </summary>
    private bool _isWaitTap { get; set; }

    /// <summary>
    /// True only for the duration of the Next call made by OnClickDialog.
    /// </summary>
    private bool _isAdvanceByDialogTap { get; set; }

    /// <summary>
    /// Set by Skip so callers can tell the drama was skipped rather than read to the end.
    /// </summary>
    public bool isSkipped { get; set; }

    public string dramaName {
        get { return _currentDramaName; }
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Awake()
    {
        // Slot count comes from _nullCharacter; _charaSprite must have at least as many entries.
        int num = _nullCharacter.Length;

        _charaAnim = new Animation[num];
        _charaTex = new UITexture[num];
        _charaTweenCol = new TweenColor[num];
        _charaTweenPos = new TweenPosition[num];
        _curCharaCmd = new EventParser.Chara_CommandType[num];

        // Tweeners start disabled so nothing animates until a command configures and plays them.
        _itemTweener = _itemTex.GetComponent<TweenColor>();
        _itemTweener.enabled = false;

        for ( int i = 0; i < num; ++i )
        {
            _charaAnim[i] = _nullCharacter[i].GetComponent<Animation>();
            _charaTex[i] = _charaSprite[i].GetComponent<UITexture>();
            _charaTweenCol[i] = _charaSprite[i].GetComponent<TweenColor>();
            _charaTweenCol[i].enabled = false;
            _charaTweenPos[i] = _nullCharacter[i].GetComponent<TweenPosition>();
            _charaTweenPos[i].enabled = false;
            // Max marks that no looping command runs in the slot.
            _curCharaCmd[i] = EventParser.Chara_CommandType.Max;
        }

        // Pivot order matches _nullDialogs: left-anchored, centred, right-anchored.
        UIWidget.Pivot[] pivots = new [] { UIWidget.Pivot.Left, UIWidget.Pivot.Center, UIWidget.Pivot.Right };
        _dialogs = new EventDialog[3];
        // One prefab is loaded and instantiated three times, once under each dialog parent.
        GameObject prefabDialog = LoadUtil.ResourcesLoad("2D_WC/Prefab/Event/Drama_Dialog") as GameObject;
        for (int i = 0; i < 3; ++i) {
            GameObject go = NGUITools.AddChild(_nullDialogs[i], prefabDialog);
            _dialogs[i] = go.GetComponent<EventDialog>();
            _dialogs[i].SetScalePivot(pivots[i]);
        }

        // Panels stay hidden until PreExecuteCommand sees a background or StartEvent runs.
        foreach (Transform trans in _transEventPanels) {
            trans.gameObject.SetActive(false);
        }

        _nullEffect.SetActive(false);
        _nullEyecatch.SetActive(false);

        // HideSkipButton also hides the auto button.
        HideSkipButton(true);
    	HideLogButton(true);
    	_nullBackLog.SetActive( false );

        // -----------------------

        _txtBkLog.text = string.Empty;
        _backLogTxt = string.Empty;
        _isSelectLoop = false;
        _selIdx = -1;
        _curMsgWaitTime = _msgWaitTime;

        _eventChara = new int[3];
        _bgTexName = string.Empty;
        _isCharaTexReady = false;
        _isBGTexReady = false;
        _isEffectIn = false;
		_shakeBG = false;

        // Keeps Update idle until StartEvent is called.
        _isEventDone = true;

        _textureResourcesCache = new Dictionary<string, TextureResource>();
        _prefabCache = new Dictionary<string, GameObject>();
        _preloadingBGMFileNames = new List<string>();
        _preloadingVoiceFileNames = new List<string>();
        _preloadingPrefabNames = new List<string>();
        _charaTexNames = new List<string>();

        _questData = null;

        _mulOutNum = 0;

		// Medium amplitude is the default until a Shake_Random option changes it.
		_shakeCharaAmount = _shakeCharaM;

        isSkipped = false;

        // Copied into a list so OnAuto can search the components with Find.
        _btnAutoUIButtons = _btnAuto.GetComponents<UIButton>().ToList();

    }

    /// <summary>
    /// Releases texture references and stops animations and coroutines; asset bundle objects are
    /// released only by UnloadResources.
    /// </summary>
    private void OnDestroy()
    {
        // Stops coroutines before tearing down state so none of them touch the cleared fields
        // afterwards.
        StopAllCoroutines();

        if (_textureResourcesCache != null) {
            _textureResourcesCache.Clear();
            _textureResourcesCache = null;
        }

        if (_prefabCache != null)
        {
            _prefabCache.Clear();
            _prefabCache = null;
        }

        if (_preloadingBGMFileNames != null)
        {
            _preloadingBGMFileNames.Clear();
            _preloadingBGMFileNames = null;
        }

        if (_preloadingVoiceFileNames != null)
        {
            _preloadingVoiceFileNames.Clear();
            _preloadingVoiceFileNames = null;
        }

        if (_preloadingPrefabNames != null)
        {
            _preloadingPrefabNames.Clear();
            _preloadingPrefabNames = null;
        }

        if (_charaTexNames != null)
        {
            _charaTexNames.Clear();
            _charaTexNames = null;
        }

		if (_bgTex != null)
		{
            // Clears the texture references held by the background widget.
            _bgTex.ClearTextureResource();
		}
		
        if( _charaTex != null )
        {
            for ( int i = 0; i < _charaTex.Length; ++i )
            {
                if( _charaTex[i] != null)
                {
                    _charaTex[i].ClearTextureResource();
                }
            }
        }

        // Stops each slot animation so it no longer moves its holder.
        if (_charaAnim != null)
        {
            for (int i = 0; i < _charaAnim.Length; ++i)
            {
                if (_charaAnim[i] != null)
                {
                    _charaAnim[i].Stop();
                }
            }
        }

        if( _panelScenarioEnd != null )
        {
            // Lets the scenario-end panel release what it holds.
            _panelScenarioEnd.Clear();
        }

        _eventParser = null;
    }

    /// <summary>
    /// 会話データ設定
    /// </summary>
	public void LoadDramaData( string eventData )
	{
        // Both overloads replace the parser, so quest data from a previous load must be fetched
        // again through Initialize.
        _eventParser = new EventParser(eventData);
	}
    public void LoadDramaData(daDrama eventData)
    {
        _eventParser = new EventParser(eventData);
    }

    /// <summary>
    /// 選択肢の情報を取得
    /// </summary>
    public int GetSelect()
    {
        // 選択肢は1～3で返すように
        return _selIdx + 1;
    }

    /// <summary>
    /// Resolves the quest name by index and hands it to the string overload.
    /// </summary>
    public bool Initialize(int eventIdx, bool isEnding = false, bool isMainLast = false)
    {
        // Returns false when no drama data has been loaded.
        if (_eventParser == null) { return false; }
        
        string dramaIdx = _eventParser.GetQuestName(eventIdx);
        
        /// エンディング読み込み
        if (isEnding) {
            // The ending variant is the same quest name with "E" appended, so a name N becomes NE.
            dramaIdx = dramaIdx + "E";
        }

        // The isEnding flag only affects the name; the string overload handles the rest.
        return Initialize(dramaIdx, isMainLast);
    }

    /// <summary>
    /// Returns false for missing data or an empty drama; otherwise it starts the asset loads and
    /// returns true at once, before loading finishes.
    /// </summary>
    public bool Initialize(string eventName, bool isMainLast = false)
    {
        // Both flags are set to true first so early returns leave nothing waiting; they drop to
        // false only when a load actually starts.
        _isCharaTexReady = true;
        _isBGTexReady = true;

        if (_eventParser == null) { return false; }
        
        _questData = _eventParser.GetQuestData(eventName);
        
        // 空タグチェック
        if (_questData._tag == "empty" || _questData._eventList.Count == 0)
        {
            // A quest tagged "empty" or with no events is not played.
            return false;
        }

        // charaNickName が空の場合は空とする
        if( _questData._eventList[0]._charaNickName == "empty")
        {
            // A first event whose nick name is "empty" also marks the drama as empty.
            return false;
        }

        // メインストーリーの最終話は最後に特別な演出を入れる
        // エンディング再生中にスキップで終了した場合は演出無しで終
        if (isMainLast) {
            _mainScenarioEnd = true;
            // Created now so the panel can load while the drama plays; Update holds the drama
            // until the panel reports it has finished loading.
            _panelScenarioEnd = PanelScenarioEnd.Create(_nullEnding);
        }

        _currentDramaName = eventName;
        
        // Resets the cursor, hides the dialogs and clears every pending command.
        InitEvent();
        
        // The old background is dropped; a BG command applies the new one later.
        _bgTex.enabled = false;
        _bgTex.ClearTextureResource();
        _bgTexName = string.Empty;
        
        int charaTexNum = _charaTex.Length;

        for( int i = 0; i < charaTexNum; ++i ) 
        {
            _charaTex[i].enabled = false;
        }

        _nullBgPlane.SetActive(false);

        // ------

        List<Int32> charaList = _eventParser.GetCharaList();

        string texName = string.Empty;
        int charaID = 0;
        int bgBeforeId = -1;

        // Preload lists are cleared before the scan so each load coroutine only waits on this
        // drama's files.
        _preloadingBGMFileNames.Clear();
        _preloadingVoiceFileNames.Clear();
        _preloadingPrefabNames.Clear();

        // Walks every event once so assets are requested before playback reaches them.
        foreach ( EventParser.EventItem eve in _questData._eventList )
        {
        	string charaName = eve._charaNickName;
        	
        	// The command type is read from the nick name column, the same way SetEvent reads it.
        	EventParser.Normal_CommandType type = _eventParser.IsNormalCommand( charaName );
            if (type == EventParser.Normal_CommandType.BG)
            { 
                // 背景の場合には事前にリソース読み込みを行う
                var scriptOption = new DramaUtil.DramaScriptOption(eve._dialog);
                // "black" and "white" map to IDs 10001 and 10002; any other first option is read
                // as an integer ID.
                if (scriptOption.Length > 0)
                {
                    int bgID = 0;
                    string option = scriptOption.GetString(0);
                    if(option == "black")
                    {
                        bgID = 10001;
                    }else if(option == "white")
                    {
                        bgID = 10002;
                    }else{
                        bgID = scriptOption.GetInteger(0);
                    }
                    
                    // Negative IDs mean no background, so nothing is preloaded for them.
                    if (bgID >= 0)
                    {
                        PreloadBgTexture(bgID);
                        bgBeforeId = bgID;
                    }
                }
            }
			else if (type == EventParser.Normal_CommandType.VOICE) 
            {
                var scriptOption = new DramaUtil.DramaScriptOption(eve._dialog);
				var fileName = scriptOption.GetString(0);
				// Each voice file is requested once per drama even when several lines use it.
				if (!fileName.IsNullOrEmpty() && !_preloadingVoiceFileNames.Contains(fileName))
				{
					Sound.Voice.LoadDramaVoice(fileName);
					_preloadingVoiceFileNames.Add(fileName);
				}
            }
			else if (type == EventParser.Normal_CommandType.Item ||
			         type == EventParser.Normal_CommandType.ItemBG)
			{
                // ITEM情報からファイル名を取得する
                string[] dialog = eve._dialog.Split(':');
                // The texture name is the text before the first ':', so "name:512:256" gives
                // "name".
                texName = dialog[0];
                // Item textures share _charaTexNames with character textures, so LoadCharaTexture
                // caches both under the CharacterOrItem type.
                if (texName.Length > 0 && !_charaTexNames.Contains(texName))
				{
					_charaTexNames.Add(texName);
					TextureManager.LoadDramaItemTexture(texName);
				}
			}
            else if (type == EventParser.Normal_CommandType.Eyecatch)
            {
                var scriptOption = new DramaUtil.DramaScriptOption(eve._dialog);
                var fileName = scriptOption.GetString(0);
                // Skips eyecatches already cached from an earlier drama or already queued.
                if (!fileName.IsNullOrEmpty() && !_prefabCache.ContainsKey(fileName) && !_preloadingPrefabNames.Contains(fileName))
                {
                    DramaUtil.LoadEyecatch(fileName);
                    _preloadingPrefabNames.Add(fileName);
                }
            }
            else
            {
                // Any other event is a spoken line or character command; only positive IDs that
                // the parser lists as characters get a texture.
                charaID = eve._charaID;
                
                if (eve._charaID <= 0 || !charaList.Contains(charaID))
                {
                    continue;
                }

                texName = TextureManager.GetPartyCharaStandFileName(charaID);
            	// Skips textures already cached from an earlier drama or already queued.
            	if (!ExistsTextureResourceCache(TextureResourceType.CharacterOrItem, texName) && !_charaTexNames.Contains(texName))
                {
					_charaTexNames.Add(texName);
                    TextureManager.LoadPartyCharaStand(texName);
                }
            }
        }

        // Spoken lines and character commands wait until LoadCharaTexture has cached every queued
        // texture.
        if (_charaTexNames.Count > 0)
        {
            _isCharaTexReady = false;
            // Started by name.
            StartCoroutine( "LoadCharaTexture" );
        }

        if (_preloadingBGMFileNames.Count > 0)
        {
            StartCoroutine(LoadBGMFile());
        }

        if (_preloadingVoiceFileNames.Count > 0)
        {
            StartCoroutine(LoadVoiceFile());
        }

        if (_preloadingPrefabNames.Count > 0)
        {
            StartCoroutine(PrefabLoadWait());
        }

        // Callers poll IsCharaTexReady, IsBgTexReady and IsResourceReady to learn when loading is
        // over.
        return true;
    }

    public void SetBgTexture(int bgID, int width, int height)
    {
        // A negative ID clears the background and counts as ready, which the Eyecatch command uses
        // to show a black screen.
        if (bgID < 0)
        {
            _bgTex.enabled = false;
            _isBGTexReady = true;
            _bgTexName = string.Empty;
            _nullBgPlane.SetActive(false);
            
            return;
        }
        
        _nullBgPlane.SetActive(true);
        
        _bgTex.enabled = true;
        
        // The file name is derived from the ID by TextureManager.
        _bgTexName = TextureManager.GetEventBGFileName( bgID );

		// If the widget already shows this texture, nothing needs loading.
		if (_bgTex.IsSetTextureResource(_bgTexName))
		{
			_isBGTexReady = true;
		}
		else
		{
            _isBGTexReady = false;

            // A cached resource is applied at once, so the BG command can advance immediately.
            TextureResource resource = GetTextureResourceCache(TextureResourceType.Background, _bgTexName);
            if (resource != null) {
                DramaUtil.ApplyToTextureResource(_bgTex, resource);
                _bgTex.width = width;
                _bgTex.height = height;
                _bgTex.MarkAsChanged();
                _isBGTexReady = true;
            } else
            {
                // Otherwise the load is started and LoadBGTexture applies the texture once it
                // arrives; ExecNormalCommand sees _isBGTexReady false and waits.
                TextureManager.LoadEventBGTexture(_bgTexName);
                StartCoroutine(LoadBGTexture(width, height));
            }
		}
    }

    /// <summary>
    /// 背景テクスチャが設定されているかチェック
    /// </summary>
    public bool IsBgSet()
    {
        // Only checks whether a name is set, not whether the texture has finished loading.
        return _bgTexName.Length > 0;
    }

    /// <summary>
    /// 背景テクスチャの事前ロード開始
    /// </summary>
    public void PreloadBgTexture(int bgID)
    {
        // Negative IDs have no texture, so they are ignored.
        if (bgID < 0)
        {
            return;
        }

        string filename = TextureManager.GetEventBGFileName(bgID);
        TextureManager.LoadEventBGTexture(filename);
    }

    /// <summary>
    /// 先頭が背景コマンド、BGMコマンドかどうかを返す
    /// </summary>
    public bool IsRequiredPreExecutionCommand()
    {
        bool result = false;

        // Returns false until Initialize has produced quest data.
        if (_eventParser == null || _questData == null) { return result; }

        if (_questData._tag == "empty" || _questData._eventList.Count <= 0)
        {
            return result;
        }
        
        EventParser.EventItem eve = _questData._eventList[0];
        string charaName = eve._charaNickName;

        EventParser.Normal_CommandType command = _eventParser.IsNormalCommand(charaName);

        // Only BG and BGM at index 0 count; FadeIn is run by PreExecuteCommand but does not make
        // this return true.
        if (command == EventParser.Normal_CommandType.BG || command == EventParser.Normal_CommandType.BGM)
        { 
            result = true;
        }

        return result;
    }

    /// <summary>
    /// 先頭の背景コマンドとBGMコマンドを実行する
    /// </summary>
    public void PreExecuteCommand()
    {
        // Runs BG, BGM and FadeIn commands found at the head of the list before StartEvent, so the
        // scene is set up before the screen appears.
        List<EventParser.Normal_CommandType> effectiveCommand = new List<EventParser.Normal_CommandType>();
        effectiveCommand.Add(EventParser.Normal_CommandType.BG);
        effectiveCommand.Add(EventParser.Normal_CommandType.BGM);
        effectiveCommand.Add(EventParser.Normal_CommandType.FadeIn);
        
        // At most the first three events are checked, and the scan stops at the first event of
        // another type; for BG, BGM, then a spoken line, two commands run and the cursor ends at
        // 2.
        for (int i = 0; i < 3; ++i)
        {
            if (i >= _questData._eventList.Count) { break; }
            
            EventParser.EventItem eve = _questData._eventList[i];
            string charaName = eve._charaNickName;

            EventParser.Normal_CommandType command = _eventParser.IsNormalCommand(charaName);

            if ( effectiveCommand.Any( effectiveType => effectiveType == command ) )
            {
                // isNotShowNext stops ExecNormalCommand from advancing by itself, so this loop
                // moves the cursor instead.
                ExecNormalCommand( eve, command, true );
                // Clearing the field keeps Next unblocked and stops LoadBGTexture or the fade
                // callback from advancing a second time.
                _normalCommand = EventParser.Normal_CommandType.Max;
                _currentDramaIdx++;
                
                if (command == EventParser.Normal_CommandType.BG)
                {
                    // Panels are shown as soon as a background has been set.
                    foreach (Transform trans in _transEventPanels) {
                        trans.gameObject.SetActive(true);
                    }
                }
            }else{
                break;
            }
        }
    }

    /// <summary>
    /// イベント開始
    /// </summary>
    public void StartEvent()
    {
        // With nothing loaded, the drama is ended at once.
        if (_eventParser == null || _questData == null) { EndEvent(); return; }

        if (_questData._tag == "empty") { EndEvent(); return; }

        // StartEvent does not reset the cursor, so lines already run by PreExecuteCommand are not
        // repeated.
        foreach (Transform trans in _transEventPanels) {
            trans.gameObject.SetActive(true);
        }
        _nullEffect.SetActive(true);
        _nullEyecatch.SetActive(true);

        HideSkipButton(false);

        // Clears the backlog and any earlier choice for the new run.
        _dragPanel.DisableSpring();
        _scrollBar.value = 0.0f;
        _scrollBar.alpha = 0.0f;
        _txtBkLog.text = string.Empty;
        _backLogTxt = string.Empty;
        _isSelectLoop = false;
        _selIdx = -1;

        _mulOutNum = 0;
		
        _nullBackLog.SetActive(false);
        HideLogButton(false);

        // Removes leftover effects and puts every character holder back at rest.
        ClearEffects();
        _shakeBG = false;
        _isEffectIn = false;
        
        // Every slot starts empty and hidden.
        for (int i = 0; i < _charaTex.Length; ++i)
        {
            InitCharaTransform(i);
            _charaSprite[i].SetActive(false);
            _eventChara[i] = -1;
        }
        
        _itemTex.gameObject.SetActive( false );
        
        _nullSelectButton.SetActive(false);

        // From here Update runs; the first SetEvent call still waits for the textures.
        _isEventDone = false;
        
        _startEvent = true;
    }

    /// <summary>スキップボタン表示/非表示</summary>
    public void HideSkipButton(bool hide)
    {
        // Skip and auto buttons always change visibility together here; HideAutoButton changes
        // only the auto button.
        _btnSkip.SetActive(!hide);
        _btnAuto.SetActive(!hide);
    }
    /// <summary>オートボタン表示/非表示</summary>
    public void HideAutoButton(bool hide)
    {
        _btnAuto.SetActive(!hide);
    }

	/// <summary>ログボタンの表示/非表示</summary>
	public void HideLogButton(bool hide)
	{
		_btnLog.SetActive( !hide );
    }

    // =============================================

    /// <summary>
    /// イベント数の取得
    /// </summary>
    public int GetEventNum()
    {
        // Returns 0 when no drama data is loaded.
        if (_eventParser == null){ return 0; }

        return _eventParser.GetQuestNum();
    }
    
    /// <summary>
    /// 終了しているかのチェック
    /// </summary>
    public bool IsDone()
    {
        return _isEventDone;
    }

    /// <summary>
    /// 中断メッセージがあるかどうかのチェック
    /// </summary>
    public bool HasIntermission()
    {
        // 中断メッセージは命名規則 <ドラマ名> + "I"
        string intermissionDramaName = _currentDramaName + "I";

        // An intermission exists when a quest named after the current drama plus "I" is present.
        if (_eventParser.IsQuestExist(intermissionDramaName))
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// キャラクターのテクスチャが読み込まれているかチェック
    /// </summary>
    public bool IsCharaTexReady()
    {
        return _isCharaTexReady;
    }
    
    /// <summary>
    /// 背景のテクスチャが読み込まれているかチェック
    /// </summary>
    public bool IsBgTexReady()
    {
        return _isBGTexReady;
    }
    
    /// <summary>
    /// BGMやボイスなどのロードが終わったかチェック
    /// </summary>
    public bool IsResourceReady()
    {
        // Eyecatch prefabs are not part of this check.
        return _preloadingVoiceFileNames.Count == 0 && _preloadingBGMFileNames.Count == 0;
    }

    /// <summary>
    /// Reset panels.
    /// </summary>
    public void HidePanels()
    {
        // Hides the dialogs, the characters and the item but leaves the background alone.
        HideDialogAll();
        
        for (int i = 0; i < _charaSprite.Length; i++) {
            _charaSprite[i].SetActive(false);
            _eventChara[i] = -1;
        }      
        _itemTex.gameObject.SetActive( false );
    }

    //! テクスチャリソースキャッシュを登録
    private void RegisterTextureResourceCache(TextureResourceType type, string name, TextureResource resource)
    {
        // Dictionary.Add throws on a duplicate key, so each type and name pair may only be
        // registered once until the cache is cleared.
        string key = type + "_" + name;
        _textureResourcesCache.Add(key, resource);
    }

    //! テクスチャリソースキャッシュを取得
    private TextureResource GetTextureResourceCache(TextureResourceType type, string name)
    {
        string key = type + "_" + name;
        // Key format matches RegisterTextureResourceCache, so the type keeps backgrounds and
        // character or item textures apart.
        return _textureResourcesCache.GetValue(key);
    }

    //! テクスチャリソースキャッシュが存在するかチェック
    private bool ExistsTextureResourceCache(TextureResourceType type, string name)
    {
        string key = type + "_" + name;
        // Same key format as the other two helpers.
        return _textureResourcesCache.ContainsKey(key);
    }


    /// <summary>
    /// イベント追加
    /// </summary>
    public void AddDialog(EventParser.EventItem item)
    {
        // Appends an event to the current quest data; Initialize must have run first.
        _questData.AddEvent(item);
    }
    
    /// <summary>
    /// 全てのエフェクトを削除
    /// </summary>
    private void ClearEffects()
    {
        int childCount = _nullEffect.transform.childCount;
        Transform child = null;
        // Iterates backwards because DestroyImmediate removes the child at once and shifts the
        // indices after it.
        for (int i = childCount - 1; i >= 0; i--)
        {
            child = _nullEffect.transform.GetChild(i);
            // The fade object is kept because the effect tweener draws through it.
            if (child.name == "Null_Fade") { continue; }

            DestroyImmediate(child.gameObject);
        }

        // Stops slot animations and resets each holder transform.
        for (int i = 0; i < _charaAnim.Length; ++i)
        {
            _charaAnim[i].Stop();
            InitCharaTransform(i);
        }

        // Disables and hides the shared fade tweener.
        _effectTweener.enabled = false;
        _effectTweener.gameObject.SetActive(false);
    }

    //! キャラの Transformを初期化
    private void InitCharaTransform(int pos)
    {
        // Applies the Identity extension to the holder transform, the object that animations and
        // position tweens move.
        _nullCharacter[pos].transform.Identity();
    }

	/// <summary>
    /// FadeIn用Tweener実装
    /// </summary>
	public void FadeIn(Color col, float duration, bool isFront)
    {
        // Fades from the colour at alpha 0 to the colour at full alpha; for black that is
        // (0,0,0,0) to (0,0,0,1).
        _effectTweener.gameObject.SetActive(true);

        // isFront selects depth 3 with render queue 3010; otherwise depth 1 with render queue
        // 3004.
        _nullFade.depth = isFront ? 3 : 1;
        _nullFade.renderQueue = UIPanel.RenderQueue.StartAt;
        _nullFade.startingRenderQueue = isFront ? 3010 : 3004;

        Color color = col;
        Color colClear = color;
        colClear.a = 0f;
        //色の演出の内容は初期化時点で全て確定する必要がある
        _effectTweener.value = colClear;
        // value, from and to are all set before Play so a reused tweener does not start from its
        // old colour.
        _effectTweener.from = colClear;
        _effectTweener.to = color;
        _effectTweener.duration = duration;
        _effectTweener.delay = 0f;
        _effectTweener.steeperCurves = false;
        _effectTweener.enabled = true;
        // Rewinds to from so the tween replays even if it already finished once.
        _effectTweener.ResetToBeginning();
        _effectTweener.Play(true);

        // Marks the in phase for EffectEventReceiverImpl.
        _isEffectIn = true;
    }

	/// <summary>
	/// FadeOut用Tweener実装(フェードアウト終了まで時間をかけて処理を待つ場合)
	/// </summary>
	public void FadeOut(float duration)
    {
		// Runs with no delay.
		FadeOut (duration, 0f);
    }

	/// <summary>
	/// FadeOut用Tweener実装（フェードアウト終了まで一瞬で戻り時間をかけずにドラマを先に進める場合）
	/// </summary>
	public void FadeOut (float duration, float delay)
	{
		// Plays the last fade in reverse: after a white FadeIn it tweens (1,1,1,1) down to
		// (1,1,1,0).
		_effectTweener.gameObject.SetActive(true);
		_effectTweener.duration = duration;
		// A positive delay holds the full-cover colour before fading, as PastScene and DeadFriend
		// use.
		_effectTweener.delay = delay;
		_effectTweener.steeperCurves = false;

		// The alpha is forced to 0 on the target and 1 on the start, whatever the previous tween
		// left behind.
		Color from = _effectTweener.from;
		from.a = 0f;
		Color to = _effectTweener.to;
		to.a = 1f;
		//色の演出の内容は初期化時点で全て確定する必要がある
		_effectTweener.value = to;
		_effectTweener.from = to;
		_effectTweener.to = from;
		_effectTweener.enabled = true;
		_effectTweener.ResetToBeginning();
		_effectTweener.Play(true);

		// The out phase tells EffectEventReceiverImpl to advance FadeOut, Flash and PastScene
		// commands.
		_isEffectIn = false;
	}

	/// <summary>
	/// Flash用Tweener実装
	/// </summary>
	public void Flash(Color col, float duration)
    {
        // Brings the flash layer forward to z = -7.
        _effectTweener.gameObject.SetActive(true);
        Vector3 pos = _effectTweener.transform.localPosition;
        pos.z = -7.0f;
        _effectTweener.transform.localPosition = pos;

        Color color = col;
        Color colClear = color;
        colClear.a = 0f;
        // Like FadeIn, it tweens from clear to the colour; delay is not set here, so it keeps the
        // last value given by FadeOut.
        _effectTweener.value = colClear;
        _effectTweener.from = colClear;
        _effectTweener.to = color;
        _effectTweener.duration = duration;
        // steeperCurves makes the ramp sharper than a plain fade.
        _effectTweener.steeperCurves = true;
        _effectTweener.enabled = true;
        _effectTweener.ResetToBeginning();
        _effectTweener.Play(true);

        // EffectEventReceiverImpl follows a finished Flash with a 0.5 s FadeOut.
        _isEffectIn = true;
    }

    /// <summary>
    /// キャラの色のTween（FadeIn/FadeOut、ダメージエフェクトなど）
    /// </summary>
    private void TweenCharaColor(EventParser.CharaPosType posType, Color to, float duration, bool callCallback = true)
    {
        // Starts from the slot's current colour.
        Color from = _charaTex[(int)posType].color;
        TweenCharaColor(posType, from, to, duration, callCallback);
    }

    /// <summary>
    /// キャラの色のTween（FadeIn/FadeOut、ダメージエフェクトなど）(from,to指定版)
    /// </summary>
    private void TweenCharaColor(EventParser.CharaPosType posType, Color from, Color to, float duration, bool callCallback = true)
    {
        // Shows the slot and sets the start colour at once so the first frame has no flicker.
        int charaPos = (int)posType;
        _charaSprite[charaPos].SetActive(true);
        _charaTex[charaPos].enabled = true;
        _charaTex[charaPos].color = from;

        _charaTweenCol[charaPos].value = from;
        _charaTweenCol[charaPos].from = from;
        _charaTweenCol[charaPos].to = to;
        _charaTweenCol[charaPos].duration = duration;
        _charaTweenCol[charaPos].enabled = true;
        // Rewinds before Play so a tween that has run before restarts.
        _charaTweenCol[charaPos].ResetToBeginning();
        _charaTweenCol[charaPos].Play(true);

        if (callCallback)
        {
            // When the tween finishes it calls the named method, which queues the tweener for
            // CharaEventReceiverImpl.
            _charaTweenCol[charaPos].callWhenFinished = "CharaEventReceiver";
        }
        else
        {
            // With no callback, this tween never advances the drama; FadeInFrom relies on its
            // position tween for that.
            _charaTweenCol[charaPos].callWhenFinished = string.Empty;
        }
    }
    
    /// <summary>
    /// アイテムの色のTween（FadeIn/FadeOut）
    /// </summary>
    public void TweenItemColor(Color from, Color to, float duration)
    {
        // Shows the item widget and fades its colour; ItemEventReceiverImpl hides it once alpha
        // ends at 0.1 or below.
        _itemTex.gameObject.SetActive(true);
        _itemTex.enabled = true;
        _itemTex.color = from;

        _itemTweener.value = from;
        _itemTweener.from = from;
        _itemTweener.to = to;
        _itemTweener.duration = duration;
        _itemTweener.enabled = true;
        _itemTweener.ResetToBeginning();
        _itemTweener.Play(true);
    }

    /// <summary>
    /// キャラの位置のTween
    /// </summary>
    public void TweenCharaPosition(EventParser.CharaPosType target, float toPosX, float duration)
    {
        // Positions are offsets of the slot holder from its rest point at 0.
        TweenCharaPosition(target, 0, toPosX, duration);
    }

    /// <summary>
    /// キャラの位置のTween (from, to指定版)
    /// </summary>
    public void TweenCharaPosition(EventParser.CharaPosType target, float fromPosX, float toPosX, float duration)
    {
        Vector3 from = Vector3.zero;
        from.x = fromPosX;
        Vector3 to = Vector3.zero;
        to.x = toPosX;
        int pos = (int)target;
        // The holder jumps to the start position before the tween so it never shows a frame at the
        // old place.
        _charaTweenPos[pos].transform.localPosition = from;
        _charaTweenPos[pos].value = from;
        _charaTweenPos[pos].from = from;
        _charaTweenPos[pos].to = to;
        _charaTweenPos[pos].duration = duration;
        _charaTweenPos[pos].enabled = true;
        _charaTweenPos[pos].ResetToBeginning();
        _charaTweenPos[pos].Play(true);

        // Stops the slot animation so it cannot overwrite the tweened position.
        _charaAnim[pos].Stop();
    }

    /// <summary>
    /// Has an empty body, so calling it starts no tween and queues no callback.
    /// </summary>
    public void TweenBalloonPosition(EventParser.CharaPosType target, float duration)
    {
    }


    /// <summary>
    /// キャラウィンドウ演出完了コールバック（tuple配列に追加し、Update()内で処理）
    /// </summary>
    private void CharaEventReceiver(UITweener tweener)
    {
        // Completions are queued and processed in Update, one pass per frame.
        _charaReceives.Add(tweener);
    }

    /// <summary>
    /// キャラウィンドウ演出完了コールバック
    /// </summary>
    private void CharaEventReceiverImpl(UITweener tweener)
    {
        // The slot is found from the tweener object's name: "CharacterCenter" is 1,
        // "CharacterRight" is 2, any other name is 0.
        int pos = 0;
        if (tweener.name == "CharacterCenter")
        {
            pos = 1;
        }
        else if (tweener.name == "CharacterRight")
        {
            pos = 2;
        }

        // Disables the finished tween.
        _charaTweenCol[pos].enabled = false;

        // OUT時は表示をOFF
        if( _charaTex[ pos ].color.a > 0.1f )
        {
            // An alpha above 0.1 means the slot ended visible; after Damage its red tint is reset
            // to white.
            if (_charaCommand == EventParser.Chara_CommandType.Damage)
            {
                _charaTex[pos].color = Color.white;
            }
        }
        else
        {
            // Otherwise the slot has faded out, so it is hidden and marked empty.
            _charaSprite[pos].SetActive(false);
            _eventChara[pos] = -1;

            if (_charaCommand == EventParser.Chara_CommandType.DeadFriend)
            {
                // A DeadFriend fade-out is followed by fading the white cover out over 0.2 s after
                // a 0.5 s delay.
                FadeOut(0.2f, 0.5f);
            }
        }
        
        // A pending character command is finished and the drama advances.
        if (_charaCommand != EventParser.Chara_CommandType.Max)
        { 
            _charaCommand = EventParser.Chara_CommandType.Max;
            _currentDramaIdx++;
            SetEvent();
        }else if (_normalCommand == EventParser.Normal_CommandType.MulCharaOut)
        {
            // For MulCharaOut, each slot fade counts down; when L and R fade, the first callback
            // leaves 1 and the second reaches 0 and advances.
            _mulOutNum--;
            if (_mulOutNum <= 0)
            {
                _normalCommand = EventParser.Normal_CommandType.Max;
                _currentDramaIdx++;
                SetEvent();
            }
        }
    }

    //TweenItem実行tuple用配列
    private List<UITweener> _itemReceives = new List<UITweener>();

    /// <summary>
    /// アイテムウィンドウ演出完了コールバック(tuple配列に追加し、Update()内で処理）
    /// </summary>
    private void ItemEventReceiver(UITweener tweener)
    {
        // Queued like the character callbacks and handled in Update.
        _itemReceives.Add(tweener);
    }
    /// <summary>
    /// アイテムウィンドウ演出完了コールバック
    /// </summary>
    private void ItemEventReceiverImpl(UITweener tweener)
    {
        // Disables the item tween.
        _itemTweener.enabled = false;
        
        // FadeOut時は表示をOFF
        if (_itemTex.color.a > 0.1f)
        {
            
        }
        else
        {
            // Alpha at 0.1 or below means the item faded out, so its object is hidden.
            _itemTex.gameObject.SetActive( false );
        }
        
        // The pending Item, ItemBG or ItemOut command finishes and the drama advances.
        if (_normalCommand != EventParser.Normal_CommandType.Max)
        {
            _normalCommand = EventParser.Normal_CommandType.Max;
            _currentDramaIdx++;
            SetEvent();
        }
    }

    /// <summary>
    /// エフェクト演出完了コールバック
    /// </summary>
    private void EffectEventReceiver()
    {
        // Only counts completions, because this callback receives no tweener.
        _eventReceive++;
    }

    /// <summary>
    /// エフェクト演出完了コールバック
    /// </summary>
    private void EffectEventReceiverImpl()
    {
        // Decides what follows a finished full-screen tween from the phase flag and the pending
        // command.
        _effectTweener.enabled = false;
        if (_isEffectIn)
        {
            // A flash covers the screen and then fades straight back out over 0.5 s.
            if (_normalCommand == EventParser.Normal_CommandType.Flash)
            {
                FadeOut( 0.5f );
            }
            else if (_normalCommand == EventParser.Normal_CommandType.FadeIn)
            {
                // After FadeIn the screen stays covered and the drama advances.
                _normalCommand = EventParser.Normal_CommandType.Max;
                _currentDramaIdx++;
                SetEvent();
            }else if (_normalCommand == EventParser.Normal_CommandType.PastScene)
            {
                // PastScene toggles the reminiscence overlay while the screen is covered: it
                // removes an existing one or adds a new one, then fades back in view after 0.5 s.
                Transform pastSeceneTrans = _nullEffect.transform.FindChild("Effect_PastScene");
                if( pastSeceneTrans )
                {
                    DestroyImmediate( pastSeceneTrans.gameObject );
                }
                else
                {
                    GameObject pastScene = NGUITools.AddChild(_nullEffect, Resources.Load("2D_WC/Prefab/Event/Null_reminiscene") as GameObject);
                    pastScene.name = "Effect_PastScene";
                }
                
                FadeOut( 0.5f, 0.5f );
            }
        }
        else
        {
            // Out phase: the fade layer is hidden.
            _effectTweener.gameObject.SetActive(false);
            if (_normalCommand == EventParser.Normal_CommandType.FadeOut || _normalCommand == EventParser.Normal_CommandType.Flash || _normalCommand == EventParser.Normal_CommandType.PastScene)
            {
                // These commands finish only when their fade-out ends.
                _normalCommand = EventParser.Normal_CommandType.Max;
                _currentDramaIdx++;
                SetEvent();
            }else{
                // Any other pending normal command is cleared without advancing.
                _normalCommand = EventParser.Normal_CommandType.Max;
            }
        }
    }

    //TweenPos実行tuple用配列
    private List<UITweener> _posReceives = new List<UITweener>();
    
    /// <summary>
    /// 位置移動終了コールバック (tuple配列に追加し、Update()内で処理）
    /// </summary>
    public void TweenPosReceiver(UITweener tweener)
    {
        // Queued like the other completions and handled in Update.
        _posReceives.Add(tweener);
    }

    /// <summary>
    /// 位置移動終了コールバック
    /// </summary>
    public void TweenPosReceiverImpl(UITweener tweener)
    {
        // Only forward completions finish a move.
        if (tweener.direction != AnimationOrTween.Direction.Forward)
        {
            return;
        }
        int pos = 0;
        // The slot is found from the holder name: "Null_Chara_C" is 1, "Null_Chara_R" is 2, any
        // other name is 0.
        if (tweener.name == "Null_Chara_C")
        {
            pos = 1;
        }
        else if (tweener.name == "Null_Chara_R")
        {
            pos = 2;
        }

        if (_normalCommand == EventParser.Normal_CommandType.MulCharaSlideTo_L ||
            _normalCommand == EventParser.Normal_CommandType.MulCharaSlideTo_R ||
            _normalCommand == EventParser.Normal_CommandType.MulCharaOutTo_L||
            _normalCommand == EventParser.Normal_CommandType.MulCharaOutTo_R)
        {
            // Multi-character moves act only on the last completion.
            _mulOutNum--;
            if (_mulOutNum > 0) { return; }
            
            // MulCharaSlideToの場合、位置、表示を調整
            if (_normalCommand == EventParser.Normal_CommandType.MulCharaSlideTo_L)
            {
                // For a left shift, each visible centre or right character is redrawn one slot to
                // the left and its old slot is cleared; ascending order empties slot i-1 before it
                // is filled.
                for (int i = 0; i < 3; ++i)
                {
                    if (_charaSprite[i].activeSelf == false) { continue; }
                    
                    EventParser.CharaPosType type = (EventParser.CharaPosType)i;
                    
                    if (type == EventParser.CharaPosType.Center || type == EventParser.CharaPosType.Right)
                    {
                        ShowCharacter(_eventChara[i], (int)type - 1);
                    }
                    HideCharacter(type);
                }
            }
            else if (_normalCommand == EventParser.Normal_CommandType.MulCharaSlideTo_R)
            {
                // The right shift runs in descending order for the same reason: slot i+1 is
                // cleared before it is filled.
                for (int i = 2; i >= 0; --i)
                {
                    if (_charaSprite[i].activeSelf == false) { continue; }
                    
                    EventParser.CharaPosType type = (EventParser.CharaPosType)i;
                    
                    if (type == EventParser.CharaPosType.Center || type == EventParser.CharaPosType.Left)
                    {
                        ShowCharacter(_eventChara[i], (int)type + 1);
                    }
                    HideCharacter(type);
                }
            }
            else
            {
                // For an out move, every visible slot is cleared once all slides end.
                for (int i = 0; i < 3; ++i)
                {
                    if (_charaSprite[i].activeSelf == false) { continue; }
                    
                    EventParser.CharaPosType type = (EventParser.CharaPosType)i;
                    
                    HideCharacter(type);
                }
            }
            
            // The multi command finishes and the drama advances.
            _normalCommand = EventParser.Normal_CommandType.Max;
            _currentDramaIdx++;
            SetEvent();
            
            return;
        }
        
        // Single-slot moves reset the holder to rest once the character has been redrawn in place.
        tweener.enabled = false;
        tweener.transform.localPosition = Vector3.zero;
        
        if (_charaCommand == EventParser.Chara_CommandType.SlideTo_L ||
            _charaCommand == EventParser.Chara_CommandType.SlideTo_C ||
            _charaCommand == EventParser.Chara_CommandType.SlideTo_R)
        {
            // Subtracting 21 turns the SlideTo command value into its destination slot, so the
            // character from the source slot is drawn there in full colour.
            int pos2 = (int)_charaCommand - (int)21;
            int charaID = _eventChara[pos];
            SetCharaTexture(pos2, charaID);
            _charaSprite[pos2].SetActive(true);
            _charaTex[pos2].enabled = true;
            _charaTex[pos2].color = Color.white;
        }
        
        // Apart from the In variants, the source slot is emptied because its character slid away
        // or left the screen.
        if (_charaCommand != EventParser.Chara_CommandType.InFrom_L &&
            _charaCommand != EventParser.Chara_CommandType.InFrom_R &&
            _charaCommand != EventParser.Chara_CommandType.FadeInFrom_L &&
            _charaCommand != EventParser.Chara_CommandType.FadeInFrom_R)
        {
            _charaSprite[pos].SetActive(false);
            _eventChara[pos] = -1;
        }
        
        // The character command finishes and the drama advances.
        _charaCommand = EventParser.Chara_CommandType.Max;
        _currentDramaIdx++;
        SetEvent();
    }

    /// <summary>
    /// ドラマで読まれたリソースを解放する。ドラマ終了後に呼ぶことが前提
    /// </summary>
    public void UnloadResources()
    {
        // Releases every cached material, texture and prefab through the asset bundle manager and
        // empties the caches.
        AssetBundleManager instance = AssetBundleManager.Instance;

        if (_textureResourcesCache != null) {
            foreach (KeyValuePair<string, TextureResource> pair in _textureResourcesCache) {
                TextureResource resource = pair.Value;
                if (resource._material != null) {
                    instance.ReleaseObject(resource._material.name);
                }
                if (resource._texture != null) {
                    instance.ReleaseObject(resource._texture.name);
                }
            }
            _textureResourcesCache.Clear();
        }

        if (_prefabCache != null) {
            foreach (KeyValuePair<string, GameObject> pair in _prefabCache) {
                GameObject value = pair.Value;
                instance.ReleaseObject(value.name); 
            }
            _prefabCache.Clear();
        }
        
        // Clearing the names lets the next Initialize queue those textures again.
        if (_charaTexNames != null) {
            _charaTexNames.Clear();
        }
    }

	//! イベントのリセット
    private void InitEvent()
    {
        // Restarts the cursor and the choice anchor.
        _currentDramaIdx = 0;
        _selectCommandIdx = 0;

        foreach (EventDialog dialog in _dialogs) {
            dialog.SetActive(false);
        }

        // Every line starts at normal text speed.
        _curMsgWaitTime = _msgWaitTime;
        
        // Falls back to fixed placeholder strings when there is no user data or the hero name is
        // empty.
        _playerName = "プレーヤー名";
        if( DataManager.user != null && DataManager.user.player != null )
        {
            _playerName = DataManager.user.player.heroName;
            if (_playerName == null || _playerName.Length == 0)
            {
                _playerName = "●●●●●●●";
            }
        }

        // Sets every command field to Max so nothing is pending.
        _spCommand = EventParser.SP_CommandType.Max;
        _spCommandBefore = EventParser.SP_CommandType.Max;
        _charaCommand = EventParser.Chara_CommandType.Max;
        _normalCommand = EventParser.Normal_CommandType.Max;
        _tutorialCommand = EventParser.Tutorial_CommandType.Max;
    }

    private void Update()
    {
        // Does nothing before StartEvent or after EndEvent.
        if (_isEventDone) {
            return;
        }
        
        // When the scenario-end panel finishes, EndEvent runs again and this time marks the drama
        // done.
        if( _mainScenarioEnd && _panelScenarioEnd != null && _panelScenarioEnd.IsPlayEnd() )
        {
            EndEvent();
        }

        // Deferred completions are drained in a fixed order: character fades, item fades,
        // full-screen effects, then position tweens.
        foreach (var charaReceives in _charaReceives)
        {
            CharaEventReceiverImpl(charaReceives);
        }
        _charaReceives.Clear();

        foreach (var itemReceives in _itemReceives)
        {
            ItemEventReceiverImpl(itemReceives);
        }
        _itemReceives.Clear();

        // The count is read once, so a completion arriving during processing is kept for the next
        // frame rather than lost.
        int effectReceiveNum = _eventReceive;
        if (effectReceiveNum > 0)
        {
            for( int i = 0; i < effectReceiveNum; ++i )
            {
                EffectEventReceiverImpl();
            }
            _eventReceive = 0;
        }

        foreach (var posReceives in _posReceives)
        {
            TweenPosReceiverImpl(posReceives);
        }
        _posReceives.Clear();

        // 演出完了のチェック
        if( _currentEyecatch != null && _currentEyecatch.isDone )
        {
            // A finished eyecatch is destroyed, the buttons come back and the drama advances.
            UnityEngine.Object.Destroy( _currentEyecatch.cachedGameObject );
            _currentEyecatch = null;
            _btnSkip.SetActive( true );
            _btnAuto.SetActive( true );
            _btnLog.SetActive( true );
            _normalCommand = EventParser.Normal_CommandType.Max;
            _currentDramaIdx++;
            SetEvent();
        }

        if( _waitNext )
        {
            // Finishes a Wait command once its coroutine has set the flag.
            _waitNext = false;
            _normalCommand = EventParser.Normal_CommandType.Max;
            _currentDramaIdx++;
            SetEvent();
        }

        // シナリオ終了演出の読み込みが終わるまで更新を保留
        if( _mainScenarioEnd && _panelScenarioEnd != null && !_panelScenarioEnd.IsLoadFinished() )
        {
            // Holds everything below until the end panel has loaded.
            return;
        }

        // キャラと背景の情報も未取得だとSetが何もしないのでここで判定してしまう
        // ※「予めインスタンスだけ生成しておいて、裏でウィンドウ関係をTWeenしておく」ということをしており、
        //  それが読み込んだまま終了する失敗を起こしている。修正をかけて、キャラやウィンドウなどのTweenはキャラの準備が終了するまで行わないように修正
        if( _startEvent && _isCharaTexReady && _isBGTexReady )
        {
            // First SetEvent call, made only once character and background textures are ready.
            SetEvent();
            _startEvent = false;
        }

        if (currentDialog == null)
        {
            // Nothing below applies until a spoken line has chosen a window.
            return;
        }
               
        // Waits while the dialog reports an idle message or textures are still loading.
        if (_currentDramaIdx < 0 || !_isCharaTexReady || currentDialog.isIdleMessage)  // メッセージ表示待つ
        {
            return;
        }

        // 長押し継続
        _tapCounter -= PauseManager.GetDeltaTime();

        if (currentDialog != null && currentDialog.isFinishedMessage)
        {
			//ウェイト中以外はステートの存在チェック
			if (_normalCommand != EventParser.Normal_CommandType.Wait)
			{
                // Auto skip mode advances as soon as each message has finished writing, with no
                // tap.
                if (_spCommand == EventParser.SP_CommandType.Auto)
				{
					_currentDramaIdx++;
					
					if (_currentDramaIdx >= _questData._eventList.Count)
					{
						EndEvent();
					}
					else
					{
						SetEvent();
					}
				}
				else
				{
                    // Auto mode waits AUTO_COUNT_TIME (2 s) after the text finishes, only while
                    // the log is closed and never past the last line; with 10 events it stops at
                    // index 9.
                    if( !_nullBackLog.activeSelf
                        && _auto
                        && _currentDramaIdx < _questData._eventList.Count - 1 )// 最終行はオートでは送らない
                    {
                        _autoCountTime += PauseManager.GetDeltaTime();
                        if( _autoCountTime > AUTO_COUNT_TIME )
                        {
                            // If Next refuses because a command is pending, the timer stays over
                            // the limit and Next is tried again each frame.
                            Next();
                        }
                    }
					// The next-line icon is shown whenever text is complete and no automatic
					// advance happened.
					currentDialog.ShowNextIcon();
				}
			}
		}
	}

    // 会話ウィンドウ表示中はダイアログのコライダを有効にする
    private void LateUpdate()
    {
        // Only enables the collider; turning it off is left to SetEnabledDialogCollider.
        if (_dialogs.Any(dialog => dialog.activeSelf == true) && _dialogCollider.enabled == false)
        {
            _dialogCollider.enabled = true;
        }
    }
	    
    private List<UITweener> _charaReceives = new List<UITweener>();

    /// <summary>
    /// 次のテキストへ
    /// </summary>
    private void Next()
    {
        // Does nothing once the drama is done.
        if (_isEventDone) {
            return;
        }
		
		// Taps are ignored while the cursor is invalid or textures are loading.
		if (_currentDramaIdx < 0 || !_isCharaTexReady)
		{
			return;
		}

		// スペシャルコマンド系
		if (_spCommand == EventParser.SP_CommandType.Select ||
			_spCommand == EventParser.SP_CommandType.Auto)
		{
			// Choices wait for a button press, and Auto skip advances by itself.
			return;
		}

		// キャラクターアニメーション中
		if (_charaCommand != EventParser.Chara_CommandType.Max)
		{
			// Any running character command must finish first.
			return;
		}

		// 達成演出中は演出を送る
		if (_normalCommand == EventParser.Normal_CommandType.Eyecatch)
		{
            // A tap during an eyecatch steps the eyecatch; the drama itself advances only when
            // Update sees it done.
            if (_currentEyecatch != null)
            {
                _currentEyecatch.SkipNext();
            }
		}

		// フェードイン、フラッシュインは完了させておく
		if (_normalCommand != EventParser.Normal_CommandType.Max && _normalCommand != EventParser.Normal_CommandType.QuakeStart)
		{
			// Pending normal commands other than QuakeStart block the tap.
			return;
		}

        if (_tutorialCommand != EventParser.Tutorial_CommandType.Max)
        {
            // A held tutorial command blocks the tap until TutorialTap or ResumeTutorialEvent
            // clears it.
            return;
        }

        if (currentDialog == null && ! _isWaitTap) {
            // With no window and no pending end, there is nothing to advance.
            return;
        }

        if (currentDialog != null && currentDialog.isWritingMessage)
        {
            // 文字の書き出し中はテキスト表示の終了
            currentDialog.SkipMessage();
            _tapCounter = -1f;
        }
        else
        {
            // 長押し中は送らない
            if (_tapCounter > 0)
            {
                // A tap within _tapWaitTime of the line appearing is swallowed: shown at t, tapped
                // at t+0.1, the counter is 0.1, so nothing happens, and the counter is set to -1.
                _tapCounter = -1f;
                return;
            }

            // Moves to the next event, or ends when the list is exhausted.
            _currentDramaIdx++;

            if (_currentDramaIdx >= _questData._eventList.Count)
            {
                EndEvent();
            }
            else
            {
                SetEvent();
            }

            if (currentDialog != null) {
                // Hides the icon left over from the line just finished.
                currentDialog.HideNextIcon();
            }
        }
    }

    /// <summary>
    /// ドラマスキップボタンを押した時の処理
    /// </summary>
    public void Skip()
    {
        // Ends the drama at once, whatever state it is in.
        Sound.SE.PlaySE( "SE_CANCEL" );

        // エンディング達成演出再生中だった場合、直接スキップ
        if (_currentEyecatch != null)
        {
            // A running eyecatch is removed and the buttons restored before ending.
            UnityEngine.Object.Destroy(_currentEyecatch.cachedGameObject);
            _currentEyecatch = null;
            _btnSkip.SetActive(true);
            _btnAuto.SetActive(true);
            _btnLog.SetActive(true);
        }

        // If a scenario-end panel is pending, this starts it instead of marking the drama done.
        EndEvent ();

        //読み飛ばしたQuestIDを取得する。
        int skipquestID = -1;

        if (DataManager.quest != null && DataManager.quest.lastPlayedQuest != null) {
            skipquestID = DataManager.quest.lastPlayedQuest.quest_id;
        }

        // Recorded for callers that need to know the drama was skipped.
        isSkipped = true;
    }

    /// <summary>
    /// ドラマの画面（パネル）を押した時の処理
    /// </summary>
    private void OnClickDialog()
    {
        // 背景押下による次の会話と判定（長押し実装前であれば単押しと言える）
        _isAdvanceByDialogTap = true;
        // The flag is true only during this call, so SetEvent can tell a tap apart from a timed
        // advance.
        Next();
        _isAdvanceByDialogTap = false;
    }

    private void OnAuto()
    {
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

        string spriteName = string.Empty;

        // Toggles auto mode and swaps the button sprite and labels to match.
        if( _auto )
        {
            _auto = false;
            spriteName = "com_btn_bass_01";
        }
        else
        {
            _auto = true;
            spriteName = "com_btn_bass_02";
        }

        // 背景スプライトを差し替え
        _spriteAutoBackground.spriteName = spriteName;

        // 色変更用の UIButton を探して差し替え
        UIButton uiButton = _btnAutoUIButtons.Find(button => button.tweenTarget.name == "Background");
        // Also updates the normal sprite of the button whose tween target is named "Background",
        // so hover and press states keep the new look.
        if (uiButton != null) {
            uiButton.normalSprite = spriteName;
        }

        // OFF/ON ラベルの表示切替
        if( _auto )
        {
            // Shows the label that matches the new state.
            _labelAutoOff.cachedGameObject.SetActive(false);
            _labelAutoOn.cachedGameObject.SetActive(true);
        }else{
            _labelAutoOn.cachedGameObject.SetActive(false);
            _labelAutoOff.cachedGameObject.SetActive(true);
        }
    }
    
    /// <summary>
    ///　会話ログを開く
    /// </summary>
    private void OnSelectLog()
    {
        // スキップ中は開かない
        if (_spCommand == EventParser.SP_CommandType.Auto)
        {
            // The log cannot be opened while Auto skip runs.
            return;
        }

        // Opening the log finishes the line being written.
        if (currentDialog != null && currentDialog.isWritingMessage)
        {
            // 文字の書き出し中はテキスト表示の終了
            currentDialog.SkipMessage();
            _tapCounter = -1f;
        }
        
        _nullBackLog.SetActive( true );
        _txtBkLog.text = _backLogTxt;
        
        // 高さ設定
        char[] splitLF			= {'\r', '\n'};	//!< 改行文字
        // Each '\r' or '\n' is a separator and empty entries are kept, so "a\n\nb" counts as 3
        // lines.
        string[] lines			= _backLogTxt.Split( splitLF );
        int lenLine			    = lines.Length;
        
        Vector3 scrlColLsize = _scrollCollider.size;
        // 42 units per counted line; 20 lines give a height of 840 with the centre at -420, so the
        // collider extends down from the top.
        scrlColLsize.y = 42 * lenLine;
        _scrollCollider.size = scrlColLsize;
        
        Vector3 scrlColLcenter = _scrollCollider.center;
        scrlColLcenter.y = scrlColLsize.y * -0.5f;
        _scrollCollider.center = scrlColLcenter;
        
        // Resets the drag position before the bar value is set.
        _dragPanel.ResetPosition();// スクロールバーの移動量のリセット
        
        //ドラッグするか否か
        if ( lenLine > 14 )
        {
            // Logs longer than 14 lines put the bar at 1, the far end of its range.
            _scrollBar.value = 1.0f;
        }
        else
        {
            _scrollBar.value = 0.0f;
        }
    }

    
    /// <summary>
    ///　会話ログを閉じる
    /// </summary>
    private void OnSelectBack()
    {
        HideBackLog();
    }

    /// <summary>
    /// バックログを閉じる
    /// </summary>
    public void HideBackLog()
    {
        // Stops the spring and resets and hides the scroll bar before closing.
        _dragPanel.DisableSpring();
        _scrollBar.value = 0.0f;
        _scrollBar.alpha = 0.0f;
        _nullBackLog.SetActive( false );
    }
    
    /// <summary>
    /// 終了時の処理
    /// </summary>
    private void EndEvent()
    {
        // Moving the cursor to Count makes every later SetEvent or Next see the end.
        _currentDramaIdx = _questData._eventList.Count;
        _normalCommand = EventParser.Normal_CommandType.Max;
        _charaCommand = EventParser.Chara_CommandType.Max;
        _spCommand = EventParser.SP_CommandType.Max;
        _spCommandBefore = EventParser.SP_CommandType.Max;
        _tutorialCommand = EventParser.Tutorial_CommandType.Max;

		_shakeBG = false;
		// These coroutines were started by name, so stopping by name ends them; the positions they
		// moved are reset below.
		StopCoroutine("ShakeCamera");
		StopCoroutine("ShakeBG");

		// 演出ロック用のパネルのポジションをデフォルトに戻す
        foreach (Transform trans in _transEventPanels) {
            // Puts every event panel back to its default transform.
            trans.Identity();
        }
		
		// 背景Sprite用も位置を戻す
		Vector3 posBg = _bgTrans.localPosition;
		// ShakeBG is stopped before it can restore the background, so its position is reset here.
		posBg.x = posBg.y = 0f;
		_bgTrans.localPosition = posBg;

        // シナリオ終了演出
        if( _mainScenarioEnd
            && _panelScenarioEnd != null
            && !_panelScenarioEnd.IsPlayStart() )
        {
            // First call with an end panel: the drama panels are hidden and the end panel starts;
            // Update calls EndEvent again when it finishes.
            _nullFixedPanels.SetActive(false);
            _nullMobilePanels.SetActive(false);
            _nullScrollPanels.SetActive(false);
            _panelScenarioEnd.PlayStart();
            return;
        }

        // From here Update stops running.
        _isEventDone = true;

        // コルーチンが生きていた場合に、捨てられて止まってしまうためここで消す
        foreach (KeyValuePair<string, CriAtomPlayValue> pair in _mapPlayingLoopSE)
        {
            // Stops looping SEs that are still playing.
            CriAtomPlayValue value = pair.Value;
            if (value != null) {
                value.Stop();
            }
        }

        // Empties the looping SE map.
        _mapPlayingLoopSE.Clear();
    }

    /// <summary>
    /// テキスト表示の処理
    /// </summary>
    private void SetEvent()
    {
        // Nothing runs after the end or while character textures load.
        if (_isEventDone || !_isCharaTexReady) {
            return;
        }
		
        // Past the last event: ends the drama, except in auto mode without a dialog tap, where the
        // first call only sets _isWaitTap and a later call ends.
        if (_currentDramaIdx >= _questData._eventList.Count)
        {
            bool endFlag = false;
            
            // オート再生でもシナリオ端の場合、一回クリックしないと終了出来ないように修正
            // (最終行の場合押した時にSetEventが先に呼ばれていると判定
            if (_auto == true)
            {
                // 直上でのNext()による終了か判定
                if (_isAdvanceByDialogTap == true)
                {
                    endFlag = true;
                }
                else if (_isWaitTap == false)
                {
                    _isWaitTap = true;
                }
                else
                {
                    endFlag = true;
                }
            }
            else
            {
                endFlag = true;
            }
            
            if (endFlag == true)
            {
                EndEvent();
            }
            
            return;
        }

        // オート再生用のカウンタをリセットする
        _autoCountTime = 0;

        // The event at the cursor.
        EventParser.EventItem eve = _questData._eventList[_currentDramaIdx];

        string charaName = eve._charaNickName;
		// Tracks whether any command handler took the event; if none did, it is a spoken line.
		bool usedEvent = false;     //!< このセットで実行されたかのフラグ

		// チュートリアル系コマンドの実行
        EventParser.Tutorial_CommandType tutorialCommand = _eventParser.IsTutorialCommand(charaName);


		// スペシャルコマンドの実行
		EventParser.SP_CommandType spCommand = _spCommand;
        // Handlers are tried in priority order: tutorial, special, normal, then character. Each
        // lower level is parsed only if the one above did not match. When a level matched, the
        // next level's variable keeps the current field value instead of a parsed one.
        if (tutorialCommand != EventParser.Tutorial_CommandType.Max)
        {
            ExecTutorialCommand(eve, tutorialCommand);
            usedEvent = true;
        }
        else
        {
            spCommand = _eventParser.IsSpCommand(charaName);
        }
        
        // ノーマルコマンドの実行
        EventParser.Normal_CommandType normalCommand = _normalCommand;
        // The Null special command is not run as a command; it falls through and, at the end,
        // makes ExecWords hide the speaker name.
        if (spCommand != EventParser.SP_CommandType.Max && spCommand != EventParser.SP_CommandType.Null)
        {
            ExecSpCommand(eve, spCommand);
            usedEvent = true;
        }
        else
        {
            normalCommand = _eventParser.IsNormalCommand(charaName);
        }
        
        // キャラコマンドの実行
        EventParser.Chara_CommandType charaCommand = _charaCommand;
        // Runs the normal command.
        if (normalCommand != EventParser.Normal_CommandType.Max)
        {
            ExecNormalCommand(eve, normalCommand);
            usedEvent = true;
        }
        else
        {
            // Character commands are read from the dialog text, not the nick name.
            charaCommand = _eventParser.IsCharaCommand(eve._dialog);
        }
        
        // 単語コマンドの実行
        if (charaCommand != EventParser.Chara_CommandType.Max)
        {
            ExecCharaCommand(eve, charaCommand);
            usedEvent = true;
        }
        
        // 会話コマンドの実行
        if (!usedEvent)
        {
            // A spoken line for the named character.
            ExecWords(eve, charaName, spCommand);
        }

    }

    /// <summary>
    /// Returns false when the text already starts with 『 and its first 』 is the last character, so
    /// the backlog does not wrap it in 「」: "『abc』" gives false, "『a』b" and "abc" give true.
    /// </summary>
    private bool CheckBackLogQuote(string dialog)
    {
        // 始めに「』が来たら最後に」』をつける
        if(dialog.IndexOf("『") == 0)
        {
            int lastIndex = dialog.IndexOf("』");
            if(lastIndex + 1 == dialog.Length)
            {
                return false;
            }
        }
        
        return true;
    }

    private bool SetCharaTexture(int index, int charaID)
    {
        // Characters whose ID is in ShimatoraId are never drawn in a slot; the slot is cleared and
        // false returned, and ExecWords shows them in the dialog instead.
        if (IsShimatoraId(charaID) == true)
        {
            HideCharacter((EventParser.CharaPosType)index);
            return false;
        }
        
        string texName = string.Empty;
        
        // IDs of 0 or less set no texture; ID 123 becomes "cha_2d_whole_00123" and is looked up in
        // the cache.
        if (charaID > 0)
        {
            texName = string.Format("cha_2d_whole_{0:D5}", charaID);
            
            TextureResource resource = GetTextureResourceCache(TextureResourceType.CharacterOrItem, texName);
            DramaUtil.ApplyToTextureResource(_charaTex[index], resource); 
        }
        
        // The ID is recorded even if the texture turns out to be missing.
        _eventChara[index] = charaID;
        
        // SawtoothWave を Destroy することで以後 update もされないようにして、CPU 負荷を軽く
        SawtoothWave wave = _charaTex[index].gameObject.GetComponent<SawtoothWave>();
        // Destroying the component ends any sawtooth effect on the slot.
        if (wave != null) {
            UnityEngine.Object.Destroy(wave);
        }
        
        // With no texture set, the widget is disabled and false is returned.
        if ( ! _charaTex[index].IsSetTextureResource()) {
            _charaTex[index].enabled = false;
            return false;
        }
        _charaTex[index].MarkAsChanged();
        
        return true;
    }

    private bool SetItemTexture(string itemTexInfo, Vector3 pos)
    {
        // Offsetと解像度
        int texWidth = 256;
        // Default size is 256 by 256.
        int texHeight = 256;
        
        // Accepts "name", "name:w:h" or "name:w:h:x:y"; "key:512:256:10:-20" draws 512 by 256
        // shifted by (10, -20). Any other field count keeps the defaults.
        string[] dialog = itemTexInfo.Split(':');
        string texName = dialog[0];
        
        // オフセットが指定されていれば位置をずらす
        if (dialog.Length == 5)
        {
            int transX = 0;
            int transY = 0;
            // A failed TryParse sets its output to 0, so a bad size fails the size check below and
            // the item is not shown.
            int.TryParse(dialog[1], out texWidth);
            int.TryParse(dialog[2], out texHeight);
            int.TryParse(dialog[3], out transX);
            int.TryParse(dialog[4], out transY);
            pos.x += transX;
            pos.y += transY;
        }
        // 解像度の取得
        else if (dialog.Length == 3)
        {
            int.TryParse(dialog[1], out texWidth);
            int.TryParse(dialog[2], out texHeight);
        }
        
        // The widget stays disabled until a texture and size are confirmed.
        _itemTex.gameObject.SetActive(true);
        _itemTex.enabled = false;

        // The texture must already be in the cache, put there by the preload in Initialize.
        TextureResource resource = GetTextureResourceCache(TextureResourceType.CharacterOrItem, texName);
        DramaUtil.ApplyToTextureResource(_itemTex, resource);
        
        if (_itemTex.IsSetTextureResource() && texWidth > 0 && texHeight > 0)
        {
            _itemTex.transform.localPosition = pos;
            _itemTex.width = texWidth;
            _itemTex.height = texHeight;
            // Fades the item in over 0.3 s; the command waits for the item callback.
            TweenItemColor(_colorClear, Color.white, 0.3f);
            return true;
        }
        
        // On failure the item stays hidden and the command advances immediately.
        _itemTex.enabled = false;
        return false;
    }

	/// <summary>
	/// スペシャルコマンドの実行
	/// </summary>
	private void ExecSpCommand( EventParser.EventItem eventItem , EventParser.SP_CommandType command )
	{
		// Leaves only the current window visible while the choices are shown.
		if (command == EventParser.SP_CommandType.Select)
		{
            if (currentDialog != null) {
                for (int i = 0; i < _dialogs.Length; ++i) {
                    if (i != _currentDialogIndex) {
                        HideDialog(i);
                    }
                }
            }
            SetSelectCommand( eventItem );
		}
		else if (command == EventParser.SP_CommandType.SelectLoop )
		{
			// Jumps back to the saved Select line and shows its choices again; while _isSelectLoop
			// is set, the replay adds nothing to the backlog.
			_currentDramaIdx = _selectCommandIdx;
			EventParser.EventItem eve = _questData._eventList[_currentDramaIdx];
			_isSelectLoop = true;
			SetSelectCommand( eve );
		}
		else if (command == EventParser.SP_CommandType.Null )
		{
            // Hides the speaker name on the current window.
            currentDialog.HideName();
		}
		else if (command == EventParser.SP_CommandType.Auto )
		{
            // Auto skip starts on "start" and ends on any other text. Starting saves the previous
            // special command and hides the log button, and ending restores both and resets the
            // text speed.
            if (eventItem._dialog == "start")
            {
                _spCommandBefore = _spCommand;
                _spCommand = EventParser.SP_CommandType.Auto;

                _logBtnPrevActiveState = _btnLog.activeSelf;
                HideLogButton(true);

                _currentDramaIdx++;
                SetEvent();
            }
            else
            {
                _spCommand = _spCommandBefore;
                _spCommandBefore = EventParser.SP_CommandType.Max;

                _curMsgWaitTime = _msgWaitTime;

                HideLogButton(!_logBtnPrevActiveState);

                _currentDramaIdx++;
                SetEvent();
            }
		}
		else if( _spCommand == EventParser.SP_CommandType.SelectA && command == EventParser.SP_CommandType.SelectB ||
				 _spCommand == EventParser.SP_CommandType.SelectB && command == EventParser.SP_CommandType.SelectC )
		{
			// Reaching the next branch marker means the chosen branch is over, so the cursor skips
			// ahead to SelectEnd; after choosing A, the SelectB marker jumps past the other
			// branches.
			_spCommand = EventParser.SP_CommandType.Max;
			_isSelectLoop = false;

			// Without a SelectEnd the drama ends.
			while( command != EventParser.SP_CommandType.SelectEnd )
			{
				_currentDramaIdx++;
				if (_currentDramaIdx >= _questData._eventList.Count)
				{
					EndEvent();
					return;
				}

				eventItem = _questData._eventList[_currentDramaIdx];
				command = _eventParser.IsSpCommand( eventItem._charaNickName );
			}

			// Continues with the line after SelectEnd.
			_currentDramaIdx++;
			SetEvent();
		}
		else if( _spCommand == EventParser.SP_CommandType.SelectB && command == EventParser.SP_CommandType.SelectEnd ||
				 _spCommand == EventParser.SP_CommandType.SelectC && command == EventParser.SP_CommandType.SelectEnd )
		{
			// Branch B or C reaching SelectEnd just continues past it.
			_spCommand = EventParser.SP_CommandType.Max;
			_isSelectLoop = false;

			_currentDramaIdx++;
			SetEvent();
		}
	}

    /// <summary>
    /// 選択肢を表示する
    /// </summary>
    private void SetSelectCommand( EventParser.EventItem item )
    {
        // Shows the choice buttons; Next stays blocked until Select runs.
        _nullSelectButton.SetActive( true );

        char[] splitLF			= {'\r', '\n'};	//!< 改行文字
        // One button per non-empty line of the dialog text; lines beyond the available labels are
        // ignored.
        string[] btnLabels		= item._dialog.Split(splitLF, StringSplitOptions.RemoveEmptyEntries);

        int label_max_size = 10;  // 12文字は入力出来ない仕様のため + 2

        for( int i = 0, length = btnLabels.Length; i < length; ++i )
        {
            if (i >= _buttonLabel.Length) { break; }

            string btnLabel = btnLabels[i];
            // The longer placeholder is replaced first; otherwise the shorter pattern would match
            // inside it and leave a stray mark.
            btnLabel = btnLabel.Replace( "※※※※※※※", _playerName );
            btnLabel = btnLabel.Replace( "※※※※※※", _playerName );

            _buttonLabel[i].text = btnLabel;

            // ボタンラベルの文字数が最大値の場合は保持しておく
            if( btnLabels[i].Length > label_max_size )
            {
                label_max_size = btnLabels[i].Length;
            }
        }

        // Saved so a SelectLoop can return here.
        _selectCommandIdx = _currentDramaIdx;
        // Set after the labels are filled, which makes Next refuse taps until a button is pressed.
        _spCommand = EventParser.SP_CommandType.Select;
    }

	/// <summary>
	/// キャラコマンドの実行
	/// </summary>
	private void ExecCharaCommand( EventParser.EventItem eventItem , EventParser.Chara_CommandType command )
	{
        // The event's slot selects which texture, sprite and tweeners are used.
        EventParser.CharaPosType charaPosType = eventItem._charaPosType;
        int type = (int)charaPosType;
		// コマンド格納
		_charaCommand = command;
        // Set to true for commands that finish at once; the others wait for a tween callback.
        bool immediate = false;

        // Commands that need a drawn character are skipped when the slot has no texture; only
        // commands that can put a character there are let through.
        if (_charaTex[type].IsSetTextureResource() == false
            && command != EventParser.Chara_CommandType.In
            && command != EventParser.Chara_CommandType.SawtoothWaveIn
            && command != EventParser.Chara_CommandType.Hide
            && command != EventParser.Chara_CommandType.Show
            && command != EventParser.Chara_CommandType.InFrom_L
            && command != EventParser.Chara_CommandType.InFrom_R
            && command != EventParser.Chara_CommandType.JumpIn
            && command != EventParser.Chara_CommandType.FadeInFrom_L
            && command != EventParser.Chara_CommandType.FadeInFrom_R) 
        {
            _charaCommand = EventParser.Chara_CommandType.Max;
            _currentDramaIdx++;
            SetEvent();
            return;
        }

		switch (command)
		{
			case EventParser.Chara_CommandType.SawtoothWaveIn:	// ノコギリ波のキャラクターワイプ表示
			case EventParser.Chara_CommandType.In:				// キャラクターワイプ表示
            {
                // In and SawtoothWaveIn draw the character and fade it in.
                int charaID = eventItem._charaID;
                _charaSprite[type].SetActive(true);
                _charaAnim[type].Stop();
                InitCharaTransform(type);

                // 優先して手前に表示して良いキャラを決定する
                for (int i = 0; i < 3; ++i) {
                    // The acting slot is drawn at depth 2 and the others at 1, so it appears in
                    // front.
                    int depth = (i == type) ? 2 : 1;
                    _charaSprite[i].GetComponent<UIWidget>().depth = depth;
                }

                bool isSetTexture = false;
                // The texture is reloaded only when a different character is in the slot.
                if (_eventChara[type] != charaID) {
                    isSetTexture = SetCharaTexture(type, charaID);
                }
                else {
                    isSetTexture = _charaTex[type].IsSetTextureResource();
                }

                if (isSetTexture) {
					
					// The fade lasts 0.2 s unless a time follows ':'; text that cannot be parsed
					// gives 0.
					float duration = 0.2f;
					
					string[] dialog = eventItem._dialog.Split(':');	// inの時間が指定されていれば当値を取得する
					if(dialog.Length > 1)
					{
						float.TryParse(dialog[1], out duration);
					}
                    //色の変更以外の演出のパラメータを途中で変更することをサポートしない前提で作られていたため、このような実装
                    //今後はこのロジックでサポートしていない演出を実装することがある場合になったら個別に設定
                    TweenCharaColor(charaPosType, _colorClear, Color.white, duration, true);
				}
				else {
					// Without a texture there is nothing to fade, so the command finishes at once.
					immediate = true;
				}
				
				// Dialog windows are hidden during the entrance.
				HideDialogAll();
				
                if (command == EventParser.Chara_CommandType.SawtoothWaveIn)
                {
                    // Adds the sawtooth component on top of the fade.
                    SawtoothWaveIn(type);
                }

				break;
            }
				
			case EventParser.Chara_CommandType.SawtoothWaveOut:	// ノコギリ波のキャラクターワイプ非表示
            {
                // Redrawing the texture through SetCharaTexture destroys the sawtooth component.
                SawtoothWaveOut(type);
				immediate = true;
                break;
            }
				
			// キャラクターワイプ非表示
			case EventParser.Chara_CommandType.Out:
			{
				// Out fades the slot out over 0.4 s, or over the time given after ':'.
				int charaID = eventItem._charaID;

				// If another character is in the slot, the requested one is drawn first so the
				// right character fades.
				if(_eventChara[type] != charaID)
				{
					SetCharaTexture(type, eventItem._charaID);
				}
                else if (_charaTex[type].enabled == false)
                {
                    int pos = (int)charaPosType;
                    _charaSprite[pos].SetActive(false);
                    _eventChara[pos] = -1;

                    HideDialogAll();
                    immediate = true;
                    
                    break;
                }
					
				HideDialogAll();
				
				float removeTime = 0.4f;
				string[] dialog = eventItem._dialog.Split(':');		// OUTの時間を指定されていれば取得する
				if(dialog.Length > 1)
				{
					float.TryParse(dialog[1], out removeTime);
				}
                //色の変更以外の演出のパラメータを途中で変更することをサポートしない前提で作られていたため、このような実装
                //今後はこのロジックでサポートしていない演出を実装することがある場合になったら個別に設定
                TweenCharaColor( charaPosType, _colorClear, removeTime, true );
				break;
			}

			// キャラクターワイプ振動
			case EventParser.Chara_CommandType.Damage:
				// Tints white to red over 0.2 s while shaking three times; the callback restores
				// white.
				TweenCharaColor( charaPosType, Color.white, _effectColorRed, 0.2f, true );
				_shakeCharaAmount = _shakeCharaM;  // 必ず振幅「中」とする
				StartCoroutine( "ShakeCharacter" , charaPosType );
				PlaySE("SE_BATTLE_DAMAGE_01");
				break;

			// キャラクターワイプ敵死亡
			case EventParser.Chara_CommandType.DeadEnemy:
				// Snaps to red, then fades from red to clear over 0.4 s.
				_charaTex[ type ].color = _effectColorRed;
				TweenCharaColor( charaPosType, _colorClear, 0.4f, true );
				HideDialogAll();
				break;

			// キャラクターワイプザコ死亡
			case EventParser.Chara_CommandType.DeadZako:
				// Same as DeadEnemy but fades out over 0.1 s.
				_charaTex[ type ].color = _effectColorRed;
				TweenCharaColor( charaPosType, _colorClear, 0.1f, true );
				HideDialogAll();
				break;

			// キャラクターワイプ死亡
			case EventParser.Chara_CommandType.DeadFriend:
                // A white cover fades in while the character fades out over the same 1.5 s; the
                // character callback then fades the cover away.
                float removeDuration = 1.5f;
                FadeIn( Color.white, removeDuration, true );
                TweenCharaColor( charaPosType, _colorClear, removeDuration, true );
				HideDialogAll();
				break;

			// キャラクターワイプ震われ(random)
			case EventParser.Chara_CommandType.Shake_Random:
                // Options after ':' control shaking: "end" stops a loop, "start" begins one, and
                // "S" or "L" pick amplitude 3 or 30 instead of 10; "x:start:L" loops at 30 with
                // 0.08 s steps.
                string[] shakes = eventItem._dialog.Split(':');
                
                // 連続振動オプション処理
                if (shakes.Length > 1)
                {
                    if (shakes[1] == "end")
                    {
                        // 終了コマンド
                        _curCharaCmd[type] = EventParser.Chara_CommandType.Max;
                    }
                    else
                    {
                        // オプション取得
                        bool startLoop = false;
                        _shakeCharaAmount = _shakeCharaM; 
                        
                        for (int i = 0; i < shakes.Length; ++i)
                        {
                            if (shakes[i] == "start") { startLoop = true; }
                            else if (shakes[i] == "S") { _shakeCharaAmount = _shakeCharaS; }
                            else if (shakes[i] == "L") { _shakeCharaAmount = _shakeCharaL; }
                        }
                        
                        // Marking the slot keeps KeepShakeCharacter running until an "end" option
                        // clears it.
                        if (startLoop) {
                            _curCharaCmd[type] = EventParser.Chara_CommandType.Shake_Random;
                            StartCoroutine("KeepShakeCharacter", charaPosType);
                        }
                        else {
                            StartCoroutine("ShakeCharacter", charaPosType);
                        }
                    }
                }
                else
                {
				    // With no options, the slot shakes three times at medium amplitude.
				    _shakeCharaAmount = _shakeCharaM;  // 必ず振幅「中」とする
				    StartCoroutine( "ShakeCharacter" , charaPosType );
                }
                
                // Shaking never holds the drama.
                immediate = true;
				break;
			
            // キャラクターワイプ非表示
			case EventParser.Chara_CommandType.Hide:
            {
                // Hide disables the texture but keeps the sprite active and the slot ID.
                int charaID = eventItem._charaID;
                
                if(_eventChara[type] != charaID)
                {
                    SetCharaTexture(type, eventItem._charaID);
                }
                
                _charaTex[type].enabled = false;

				immediate = true;

                break;
            }
			
			// キャラクターワイプ表示
			case EventParser.Chara_CommandType.Show:
                // Shows the character at once at full colour.
                int id = eventItem._charaID;
                ShowCharacter(id, type);
				immediate = true;
                break;
			
			case EventParser.Chara_CommandType.Shake_V:
			case EventParser.Chara_CommandType.Shake_H:
			case EventParser.Chara_CommandType.SlowSlide_L:
			case EventParser.Chara_CommandType.SlowSlide_R:
			case EventParser.Chara_CommandType.FastSlide_L:
			case EventParser.Chara_CommandType.FastSlide_R:
			case EventParser.Chara_CommandType.SlowSlide_L_Short:
			case EventParser.Chara_CommandType.SlowSlide_R_Long:
			case EventParser.Chara_CommandType.FastSlide_L_Short:
			case EventParser.Chara_CommandType.FastSlide_R_Long:
			case EventParser.Chara_CommandType.Fall:
			case EventParser.Chara_CommandType.Near:
			case EventParser.Chara_CommandType.JumpIn:
			case EventParser.Chara_CommandType.ReverseShake_V:
			case EventParser.Chara_CommandType.FreeFall:
                // JumpIn draws the character before its animation.
                if (command == EventParser.Chara_CommandType.JumpIn)
                {
                    int charaID = eventItem._charaID;
                    ShowCharacter(charaID, type);
                    HideDialogAll();
                }
                else if (command == EventParser.Chara_CommandType.Fall)
                {
                    HideDialogAll();
                }

                // -1 means normal clip speed; a number after ':' gives the clip's duration in
                // seconds.
                float temporarilySpeed = -1f;

                string[] animationSpeed = eventItem._dialog.Split(':');
                if(animationSpeed.Length > 1)
                {
                    float.TryParse(animationSpeed[1], out temporarilySpeed);
                }
                // The clip name comes from the command through the ToAnimationName extension; the
                // drama does not wait for the animation.
                PlayCharaAnim(type, command.ToAnimationName(), temporarilySpeed);

				immediate = true;
                break;

			// キャラクターを表示位置にスライドさせる
			case EventParser.Chara_CommandType.SlideTo_L:
			case EventParser.Chara_CommandType.SlideTo_C:
			case EventParser.Chara_CommandType.SlideTo_R:
				// 移動先の位置を計算
				EventParser.CharaPosType to = (EventParser.CharaPosType)((int)command - (int)21);
				if (charaPosType == to)
				{
					immediate = true;
					break;
				}
				
                // The holder moves by the distance between the two sprites' local x positions over
                // 0.3 s; the position callback redraws the character at the destination and
                // empties the source.
                float fromX = _charaSprite[type].transform.localPosition.x;
                float toX = _charaSprite[(int)to].transform.localPosition.x;
				TweenCharaPosition(charaPosType, toX - fromX, 0.3f);
				HideDialogAll();
				break;

			// キャラクター非表示（画面外へスライドさせる）
			case EventParser.Chara_CommandType.OutTo_L:
			case EventParser.Chara_CommandType.OutTo_R:
				// Off-screen target x is 900 for right or -900 for left, made relative to the
				// sprite; a sprite at x = 250 moving right gets an offset of 650.
				float toPos = 900;
				
				if (command == EventParser.Chara_CommandType.OutTo_L){
					toPos = -900;
				}

                float fromPhPos = _charaSprite[type].transform.localPosition.x;
                toPos -= fromPhPos;

                TweenCharaPosition(charaPosType, toPos, 0.4f);
				HideDialogAll();
				break;

			case EventParser.Chara_CommandType.InFrom_L:
			case EventParser.Chara_CommandType.InFrom_R:
			{
                int charaID = eventItem._charaID;
                // InFrom draws the character first, then slides its holder in from off-screen to 0
                // over 0.4 s, or the time after ':'.
                ShowCharacter(charaID, type);
				
				float fromPos = 900;
				if (command == EventParser.Chara_CommandType.InFrom_L){
					fromPos = -900;
				}

                float fromPhPos2 = _charaSprite[type].transform.localPosition.x;
                fromPos -= fromPhPos2;
				
				float duration = 0.4f;
				
				string[] dialog = eventItem._dialog.Split(':');	// inの時間が指定されていれば当値を取得する
				if(dialog.Length > 1)
				{
					float.TryParse(dialog[1], out duration);
				}

				TweenCharaPosition(charaPosType, fromPos, 0, duration);
				HideDialogAll();
				break;
			}

			// キャラクター傾き
			case EventParser.Chara_CommandType.Tilt:
				// "x:out" plays only the tilt-out clip and any other option only the tilt-in clip;
				// with no option, the tilt-out clip is queued after the tilt-in clip.
				string tiltAnimationName = command.ToAnimationName();
                string[] tiltOptions = eventItem._dialog.Split(':');

                if (tiltOptions.Length > 1 && tiltOptions[1] == "out")
                {
                    tiltAnimationName += "_out_00";
                }
                else
                {
                    tiltAnimationName += "_in_00";
                }

                // A speed argument of 1 makes PlayCharaAnim fit the clip into one second, not play
                // it at normal rate.
                PlayCharaAnim(type, tiltAnimationName, 1f);

                // オプション指定がない場合は戻りのアニメーションを続けて再生する
                if (tiltOptions.Length == 1)
                {
                    string tiltEndAnimationName = command.ToAnimationName() + "_out_00";
                    _charaAnim[type].CrossFadeQueued(tiltEndAnimationName);
                }
				immediate = true;
                break;

			// キャラクター宙にふわふわ
			case EventParser.Chara_CommandType.Hover:
				// "x:start" starts hovering; anything else stops it and puts the holder back at 0.
				string[] hoverIn = eventItem._dialog.Split(':');
				if (hoverIn.Length > 1 && hoverIn[1] == "start")
                {
                    PlayCharaAnim(type, command.ToAnimationName(), 1f);
                }
				else
				{
					_charaAnim[type].Stop();
					_nullCharacter[type].transform.localPosition = Vector3.zero;
				}
				immediate = true;
				break;

			// キャラクター好感度演出
			case EventParser.Chara_CommandType.FriendshipUp:
				// Spawns a heart effect over the slot and finishes at once.
				ShowEmotionEffect(true, charaPosType);
				immediate = true;
				break;
			// キャラクター位置移動フェードイン
			case EventParser.Chara_CommandType.FadeInFrom_L:
			case EventParser.Chara_CommandType.FadeInFrom_R:
                // Fades and slides in together over 1.0 s, or the time after ':'; only the
                // position tween has a callback, so the drama advances once.
                int charaID2 = eventItem._charaID;
                ShowCharacter(charaID2, type);

                float fromPos2 = 900;
                if (command == EventParser.Chara_CommandType.FadeInFrom_L){
                    fromPos2 = -900;
                }

                float fromPhPos3 = _charaSprite[type].transform.localPosition.x;
                fromPos2 -= fromPhPos3;

                float duration2 = 1.0f;

                string[] dialog2 = eventItem._dialog.Split(':'); // inの時間が指定されていれば当値を取得する
                if (dialog2.Length > 1)
                {
                    float.TryParse(dialog2[1], out duration2);
                }

                TweenCharaColor( charaPosType, _colorClear, Color.white, duration2, false );
                TweenCharaPosition(charaPosType, fromPos2, 0, duration2);

                HideDialogAll();
                break;

			// 吹き出し
			case EventParser.Chara_CommandType.BalloonPanic:
			// Balloon commands call TweenBalloonPosition and leave immediate false.
			case EventParser.Chara_CommandType.BalloonAngry:
			case EventParser.Chara_CommandType.BalloonJoy:
			case EventParser.Chara_CommandType.BalloonHappy:
				TweenBalloonPosition(charaPosType, 0.5f);
				break;

			default:
				// Unknown commands finish at once.
				immediate = true;
				break;
		}

		// 即時で処理する場合はそのまま実行
		if (immediate)
		{
			// Immediate commands finish and the next event runs in the same frame.
			_charaCommand = EventParser.Chara_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
	}

	/// <summary>
	/// ノーマルコマンドの実行
	/// </summary>
	private void ExecNormalCommand( EventParser.EventItem eventItem , EventParser.Normal_CommandType command, bool isNotShowNext = false )
	{
		// The slot is used by Item, ItemBG and the attack effects.
		EventParser.CharaPosType charaPosType = eventItem._charaPosType;
        int type = (int)charaPosType;
		// コマンド格納ノーマル
		_normalCommand = command;
		// Normal commands finish at once unless a case sets this to false.
		bool immediate = true;

		switch( command )
		{
			// BGMコマンド
			case EventParser.Normal_CommandType.BGM:
				// "stop" stops the BGM at once, "fade:1.5" fades it out over 1.5 s, and any other
				// text is played as a BGM name.
				string[] bgmOption = eventItem._dialog.Split(':');

				if ( bgmOption.Length == 0 )
				{
					Sound.BGM.Stop(0.0f);
				}
				else if( bgmOption[0] == "stop" )
				{
					Sound.BGM.Stop(0.0f);
				}
				else if ( bgmOption[0] == "fade" )
				{
					float fadeTime = 0.0f;

					if( bgmOption.Length == 2 )
					{
						float.TryParse(bgmOption[1], out fadeTime);
					}

					Sound.BGM.Stop( fadeTime );
				}
				else
				{
					Sound.BGM.Play( bgmOption[0] , 0.0f );
				}
				break;

			// SEコマンド
			case EventParser.Normal_CommandType.SE:
				// The whole dialog text is the SE name; empty text plays nothing.
				string soundFileName = eventItem._dialog;

				if (soundFileName.Length > 0)
				{
					Sound.SE.PlaySE( soundFileName );
				}
				break;

            case EventParser.Normal_CommandType.VOICE:
                // Needs exactly two options, a file and a cue; file "A" with cue "B" plays cue
                // "A_B". A voice that has not finished preloading is skipped.
                DramaUtil.DramaScriptOption voiceOption = new DramaUtil.DramaScriptOption(eventItem._dialog);
                if (voiceOption.Length == 2)
                {
                    string fileName = voiceOption.GetString(0);
                    
                    // 事前読み込みが完了していない場合は再生しない
                    if (Sound.Voice.IsFinishLoadDramaVoice(fileName))
                    {
                        string cueName = voiceOption.GetString(1);
                        if (fileName.IsNullOrEmpty() == false && cueName.IsNullOrEmpty() == false)
                        {
                            Sound.Voice.Stop();
                            Sound.Voice.PlayDramaVoice(fileName, fileName + "_" + cueName);
                        }
                    }
                }
                break;

			// 表示
			case EventParser.Normal_CommandType.DialogShow:
				// DialogShow, Year and Place do nothing and finish at once.
				break;
			
			// 非表示
			case EventParser.Normal_CommandType.DialogHide:
				HideDialogAll();
				break;

            // 年代表示：未使用
			case EventParser.Normal_CommandType.Year:
				break;
				
            // 地名表示：未使用
			case EventParser.Normal_CommandType.Place:
				break;

			// 背景表示
			case EventParser.Normal_CommandType.BG:
                // BG accepts "id", "black", "white" or "id:w:h"; the size defaults to 1140 by 640
                // and also falls back to that when parsing fails.
                HideDialogAll();
                
                List <string> option = eventItem._dialog.Split(':').ToList();
                
                int bgID = 0;
                int width = 1140;
                int height = 640;
                // noBgID stays true when an ID was read; non-numeric text sets it to false and
                // only disables the background.
                bool noBgID = true;
                
                if (option.Count > 0)
                {
                    if (option[0] == "black")
                    {
                        bgID = 10001;
                    }
                    else if (option[0] == "white")
                    {
                        bgID = 10002;
                    }
                    else if (!int.TryParse(option[0], out bgID))
                    {
                        bgID = 0;
                        noBgID = false;
                    }
                    
                    if (option.Count > 2)
                    {
                        if (!int.TryParse(option[1], out width))
                        {
                            width = 1140;
                        }
                        if (!int.TryParse(option[2], out height))
                        {
                            height = 640;
                        }
                    }
                }
                else
                {
                    noBgID = false;
                }

                if (noBgID == true)
                {
                    // The command finishes at once only if the texture was already available;
                    // otherwise LoadBGTexture advances it.
                    SetBgTexture(bgID, width, height);
                    immediate = _isBGTexReady;
                }
                else
                {
                    _bgTex.enabled = false;
                }
                break;

			case EventParser.Normal_CommandType.FadeIn:
				HideDialogAll();

				// The fade colour is red unless the text says "white" or "black".
				Color col = _effectColorRed;
				if( eventItem._dialog == "white" )  // フェードカラー変更(white)
				{
					col = Color.white;
				}
				else if( eventItem._dialog == "black" )  // フェードカラー変更(black)
				{
					col = Color.black;
				}

                bool isFront = false;
                // A negative window type or type 3 puts the fade in front.
                if (eventItem._windowType < 0 || eventItem._windowType == 3) // 3: クエスト演出なエフェクト(連撃とか) 前に
                {
                    isFront = true;
                }
                
				// Waits for the 0.5 s fade; the effect callback advances.
				FadeIn( col, 0.5f, isFront );
				immediate = false;
				break;

			// フェードアウト
			case EventParser.Normal_CommandType.FadeOut:
				HideDialogAll();
				// Waits for the 0.5 s fade-out; the effect callback advances.
				FadeOut( 0.5f );
				immediate = false;
				break;
			
			// キャラクターフェードアウト
			case EventParser.Normal_CommandType.MulCharaOut:
				// Empty text or "all" selects every slot; otherwise tokens "L", "C" and "R" after
				// ':' pick slots.
				bool[] outFlag = new bool[3];
				_mulOutNum = 0;

				string outCharas = eventItem._dialog;

				if( outCharas.Length == 0 || outCharas == "all" )
				{
					for( int outIndex = 0; outIndex < 3; outIndex++ )
					{
						outFlag[ outIndex ] = true;
					}
				}
				else
				{
					for( int outIndex = 0; outIndex < 3; outIndex++ )
					{
						outFlag[ outIndex ] = false;
					}

					string[] outPosList = outCharas.Split(':');
					for( int outIndex = 0, length = outPosList.Length; outIndex < length; ++outIndex )
					{
						if (outPosList[outIndex] == "L"){
							outFlag[0] = true;
						}else if (outPosList[outIndex] == "C"){
							outFlag[1] = true;
						}else if (outPosList[outIndex] == "R"){
							outFlag[2] = true;
						}
					}
				}

				// Only visible selected slots fade; with "L:R" and only R visible, one fade runs
				// and _mulOutNum is 1.
				for( int outIndex = 0; outIndex < 3; ++outIndex )
				{
					if( outFlag[ outIndex ] && _charaSprite[ outIndex ].activeSelf )
					{
						_mulOutNum++;
                        //色の変更以外の演出のパラメータを途中で変更することをサポートしない前提で作られていたため、このような実装
                        //今後はこのロジックでサポートしていない演出を実装することがある場合になったら個別に設定
                        TweenCharaColor( ( EventParser.CharaPosType ) outIndex, _colorClear, 0.4f, true );
					}
				}

				// If nothing was visible, the command finishes at once.
				if( _mulOutNum != 0 )
				{
					HideDialogAll();
					immediate = false;
				}

				break;

			// 画面フラッシュ
			case EventParser.Normal_CommandType.Flash:
				// Red flash unless the text says "white" or "black"; 0.1 s each way.
				Color flashCol = _effectColorRed;
				if( eventItem._dialog == "white" )
				{
					flashCol = Color.white;
				}
				else if( eventItem._dialog == "black" )
				{
					flashCol = Color.black;
				}

				Flash( flashCol, 0.1f );
				immediate = false;
				break;

			// 時間経過演出
			case EventParser.Normal_CommandType.Wait:
				// Waits 1 s by default; otherwise the text is read as a float, then as an int, and
				// falls back to 1 s.
				float waitTime = 1.0f;
				if( eventItem._dialog != null && eventItem._dialog.Length > 0 )
				{
					string waitSecStr = eventItem._dialog;
					bool isSuccess = float.TryParse( waitSecStr, out waitTime );
					if( !isSuccess )
					{
						int tempWaitTime = 0;
						isSuccess = int.TryParse( waitSecStr, out tempWaitTime );
						if ( isSuccess )
						{
							waitTime = tempWaitTime;
						}
						else
						{
							waitTime = 1.0f;
						}
					}
				}

				// The coroutine sets _waitNext and Update advances; Next stays blocked meanwhile.
				StartCoroutine("Wait", waitTime);
				immediate = false;
				break;
			
			// 画面上にアイテムを表示してフェードイン
			case EventParser.Normal_CommandType.Item:
                // The item is placed at the slot's texture x, with y 0 and z 0.5.
                var texWithPos = _charaTex[type].transform.localPosition;

                Vector3 pos = new Vector3(texWithPos.x, 0, 0.5f);
                bool isSetTexture = SetItemTexture(eventItem._dialog, pos);
                if (isSetTexture)
                {
                    immediate = false;
                }
                
                break;

			// 背景の手前に画面上にアイテムを表示してフェードイン
			case EventParser.Normal_CommandType.ItemBG:
				var texWithPos2 = _charaTex[type].transform.localPosition;

                // ItemBG uses z 2.5 instead of 0.5; the rest matches Item.
                Vector3 pos2 = new Vector3(texWithPos2.x, 0, 2.5f);
                bool isSetTexture2 = SetItemTexture(eventItem._dialog, pos2);
                if (isSetTexture2)
                {
                    immediate = false;
                }
                
                break;

			// 表示中の画像をフェードアウト
			case EventParser.Normal_CommandType.ItemOut:
                // Fades out only when an item is shown; otherwise the command finishes at once.
                if (_itemTex.enabled && _itemTex.IsSetTextureResource())
                {
                    TweenItemColor( _itemTex.color, _colorClear, 0.3f );
                    immediate = false;
                }
				break;
            
            // 画面を揺らす
            case EventParser.Normal_CommandType.Quake:
                // The shake count comes from the text as an int, or as a truncated float ("2.7"
                // gives 2), and defaults to 1. The drama continues while the screen shakes.
                int shakeNumber = 1;
                if (eventItem._dialog != null && eventItem._dialog.Length > 0) {

                    bool isSuccess = int.TryParse(eventItem._dialog, out shakeNumber);
                    if (!isSuccess) {
                        // move scroll item is using dialog as float value
                        float tempShakeNumber = 0.0f;

                        isSuccess = float.TryParse(eventItem._dialog, out tempShakeNumber);
                        if (isSuccess) {
                            shakeNumber = (int)tempShakeNumber;
                        } else {
                            shakeNumber = 1;
                        }
                    }
                }
                StartCoroutine("ShakeCamera", shakeNumber);
                break;

            // 背景をゆらすの開始コマンド;
			case EventParser.Normal_CommandType.QuakeStart:
				// The background shakes until QuakeEnd or EndEvent clears the flag.
				_shakeBG = true;
				StartCoroutine("ShakeBG");
				break;

            // 背景をゆらすの終了コマンド;
			case EventParser.Normal_CommandType.QuakeEnd:
				// ShakeBG sees the flag on its next step and restores the position.
				_shakeBG = false;
				break;
				
			// 斬撃・攻撃エフェクト
			case EventParser.Normal_CommandType.Issen:
			case EventParser.Normal_CommandType.Slash:
			case EventParser.Normal_CommandType.Claw:
			case EventParser.Normal_CommandType.Atk:
				
				// Issen uses these defaults; Slash, Claw and Atk change the effect and SE, and
				// Claw plays no SE.
				string effectName = "de_slash_a";
				string effectSeName = "SE_DRAMA_CUT_01";
				
				if (command == EventParser.Normal_CommandType.Slash)
				{
					effectName = "Effect_Slash";
					effectSeName = "SE_DRAMA_CUT_02";
				}
				else if (command == EventParser.Normal_CommandType.Claw)
				{
					effectName = "Effect_claw";
					effectSeName = string.Empty;
				}
				else if (command == EventParser.Normal_CommandType.Atk)
				{
					effectName = "de_impact_a";
					effectSeName = "SE_DRAMA_HIT_01";
				}

                bool isReverse = false;
                string[] paramsStr = eventItem._dialog.Split(':');

                // "reverse" rotates the particles 180.
                if (paramsStr.Length > 0 && paramsStr[0] == "reverse") {
                    isReverse = true;
                }

                // フロント表示
            	GameObject effect = CreateEffect( effectName, effectSeName, true, isReverse);

            	// 全粒子系にShader適用
            	ParticleSystem[] systems = effect.GetComponentsInChildren<ParticleSystem>( true );
            	// Particles render at queue 4000 so they draw over the characters.
            	if( systems != null ) {
            		foreach( ParticleSystem system in systems ) {
            			system.GetComponent<Renderer>().material.renderQueue = 4000;
            		}
            	}

                Vector3 effectPos = effect.transform.localPosition;
                // Placed at y 30, z -3, over the event slot's x of -250, 0 or 250.
                effectPos.y = 30;
                effectPos.z = -3.0f;

				if( charaPosType == EventParser.CharaPosType.Left ) {
					effectPos.x = _leftPositionX;
				} else if( charaPosType == EventParser.CharaPosType.Right ) {
					effectPos.x = _rightPositionX;
				} else {
					effectPos.x = _centerPositionX;
				}
                effect.transform.localPosition = effectPos;
            	// Removed after 2 s; the command does not wait for it.
            	Destroy( effect, 2.0f );

				break;

			// 回想演出
			case EventParser.Normal_CommandType.PastScene:
				// "start" and "end" cover the screen in white (1 s and 0.5 s); the effect callback
				// then toggles the overlay and fades back in view.
				if( eventItem._dialog == "start" )
				{
                    FadeIn( Color.white, 1.0f, true );

                    immediate = false;
				} 
				else if( eventItem._dialog == "end" )
				{
                    FadeIn( Color.white, 0.5f, true );

                    immediate = false;
				}
                else if (eventItem._dialog == "show")
                {
                    // "show" adds the overlay with no fade and finishes at once.
                    GameObject pastScene = NGUITools.AddChild(_nullEffect, Resources.Load("2D_WC/Prefab/Event/Null_reminiscene") as GameObject);
                    pastScene.name = "Effect_PastScene";
                }
				else
				{
					// Any other text removes the overlay at once.
					Transform pastSeceneTrans = _nullEffect.transform.FindChild("Effect_PastScene");
					
					if ( pastSeceneTrans )
					{
						DestroyImmediate( pastSeceneTrans.gameObject );
					}
				}
                
				break;

			// 音符エフェクト
			case EventParser.Normal_CommandType.Music:
			// 雨
			case EventParser.Normal_CommandType.Rain:
			// 雪
			case EventParser.Normal_CommandType.Snow:
			// 闇のオーラ
			case EventParser.Normal_CommandType.DarkAura:
			// 炎
			case EventParser.Normal_CommandType.Fire:
			// 煙
			case EventParser.Normal_CommandType.Smoke:
			// ハート
			case EventParser.Normal_CommandType.Heart:
			// 凶化オーラ
			case EventParser.Normal_CommandType.RevenantDarkAura:
			// 瞬き
			case EventParser.Normal_CommandType.Spark:
			// Correct
			case EventParser.Normal_CommandType.Correct:
				// Each of these commands maps to one effect prefab; only Rain and Fire have an SE,
				// and PlaySE loops both.
				string effectFileName = string.Empty;
				string effectSoundName = string.Empty;

				if ( command == EventParser.Normal_CommandType.Music )
				{
					effectFileName = "Effect_music";
				}
				else if ( command == EventParser.Normal_CommandType.Rain )
				{
					effectFileName = "Effect_Rain";
					effectSoundName = "SE_DRAMA_RAIN";
				}
				else if ( command == EventParser.Normal_CommandType.Snow )
				{ 
					effectFileName = "Effect_Snow";
				}
				else if ( command == EventParser.Normal_CommandType.DarkAura )
				{ 
					effectFileName = "Effect_DarkAura";
				}
				else if ( command == EventParser.Normal_CommandType.Fire )
				{ 
					effectFileName = "Effect_fire";
					effectSoundName = "SE_DRAMA_FLAME_01";
				}
				else if ( command == EventParser.Normal_CommandType.Smoke )
				{ 
					effectFileName = "Effect_smoke";
				}
				else if ( command == EventParser.Normal_CommandType.Heart )
				{ 
					effectFileName = "Effect_heart";
				}
				else if ( command == EventParser.Normal_CommandType.RevenantDarkAura )
				{ 
					effectFileName = "de_darkaura_a";
				}
				else if ( command == EventParser.Normal_CommandType.Spark )
				{ 
					effectFileName = "de_tutorial_spark_a";
				}
				else if ( command == EventParser.Normal_CommandType.Correct )
				{
					effectFileName = "de_heart_a";
				}

				// "start" spawns the effect behind the characters; "end" stops its emitters and
				// lets particles die out; any other text destroys it at once.
				if( eventItem._dialog == "start" )
				{
					// back表示
					CreateEffect( effectFileName, effectSoundName, false, false );
				}
				else if( eventItem._dialog == "end" )
				{
					//強制終了なし
					StopEffect( effectFileName, effectSoundName, false );
				}
				else
				{
					//強制終了あり
					StopEffect( effectFileName, effectSoundName, true );
				}
				break;

			// キャラクターを位置を送りながら表示位置にスライドさせる
			case EventParser.Normal_CommandType.MulCharaSlideTo_L:
			case EventParser.Normal_CommandType.MulCharaSlideTo_R:
				
				// Shifts every visible character one slot in the direction given, sliding the edge
				// character off-screen.
				EventParser.Direction direction = EventParser.Direction.ToLeft;
				
				if (command == EventParser.Normal_CommandType.MulCharaSlideTo_R)
				{
					direction = EventParser.Direction.ToRight;
				}
				
				float duration3 = 0.4f;
				
				// The duration is the first option here, not the second, and defaults to 0.4 s.
				string[] dialog3 = eventItem._dialog.Split(':');	// スライドの時間が指定されていれば当値を取得する
				if(dialog3.Length > 0 && !dialog3[0].IsNullOrEmpty())
				{
					float.TryParse(dialog3[0], out duration3);
				}
				
				// Counts the tweens started below; each completion decrements it.
				_mulOutNum = 0;
                
                // 同時滑らせる
                for (int i = 0; i < 3; ++i)
                {
                    // Empty slots are skipped.
                    if (_charaSprite[i].activeSelf == false) { continue; }
                    
                    EventParser.CharaPosType from = (EventParser.CharaPosType)i;
                    
                    MulCharaSlideTo(from, direction, duration3);
                }
				
				// With no visible characters, the command finishes at once.
				if( _mulOutNum != 0 )
				{
					HideDialogAll();
					immediate = false;
				}

				break;

			// キャラクターを位置を送りながら画面外へスライドさせる
			case EventParser.Normal_CommandType.MulCharaOutTo_L:
			case EventParser.Normal_CommandType.MulCharaOutTo_R:
				// Slides every visible character off-screen to the given side.
				EventParser.Direction outDirection = EventParser.Direction.ToLeft;
				if (command == EventParser.Normal_CommandType.MulCharaOutTo_R)
				{
					outDirection = EventParser.Direction.ToRight;
				}
				
				// The duration is the first option and defaults to 0.4 s.
				float outDuration = 0.4f;

				string[] mulCharaOutDialog = eventItem._dialog.Split(':');	// キャラOut時間が指定されていれば当値を取得する
				if(mulCharaOutDialog.Length > 0 && !mulCharaOutDialog[0].IsNullOrEmpty())
				{
					float.TryParse(mulCharaOutDialog[0], out outDuration);
				}

				// Counts the started tweens, as for MulCharaSlideTo.
				_mulOutNum = 0;

                for (int i = 0; i < 3; ++i)
                {
                    if (_charaSprite[i].activeSelf == false) { continue; }
                    
                    EventParser.CharaPosType from = (EventParser.CharaPosType)i;
                    
					MulCharaOutTo(from, outDirection, outDuration);
                }

				if( _mulOutNum != 0 )
				{
					HideDialogAll();
					immediate = false;
				}

				break;
            
            // カメラを動かす
            case EventParser.Normal_CommandType.CameraPan:
                // Expects "direction:amount:time"; with the panels at (0,0), "left:100:0.5" tweens
                // them to (100,0) over 0.5 s. Up and right move negative, down and left positive,
                // and an unknown direction keeps the current position.
                string[] pan = eventItem._dialog.Split(':');
                if (pan.Length == 3)
                {
                    float panParam;
                    if (!float.TryParse(pan[1], out panParam))
                    {
                        panParam = 0;
                    }
                    
                    string direction1 = pan[0].ToLower();
                    
                    Vector3 moveValue = Vector3.zero;
                    switch (direction1)
                    {
                        case "up": moveValue.y -= panParam; break;
                        case "down": moveValue.y = panParam; break;
                        case "left": moveValue.x = panParam; break;
                        case "right": moveValue.x -= panParam; break;
                        default: break;
                    }
                    
                    float time;
                    if (!float.TryParse(pan[2], out time))
                    {
                        time = 0;
                    }
                    
                    // Both tweens start from the position of panel 1's parent, so panel 2's parent
                    // jumps to match it.
                    Vector3 currentPos = _transEventPanels[1].parent.localPosition;
                    moveValue.x += currentPos.x;
                    moveValue.y += currentPos.y;
                    
                    // The pan does not hold the drama.
                    HideDialogAll();

                    TweenPosition trans = _transEventPanels[1].parent.gameObject.GetComponent<TweenPosition>();
                    trans.from = currentPos;
                    trans.to = moveValue;
                    trans.duration = time;
                    trans.ResetToBeginning();
                    trans.PlayForward();

                    TweenPosition trans2 = _transEventPanels[2].parent.gameObject.GetComponent<TweenPosition>();
                    trans2.from = currentPos;
                    trans2.to = moveValue;
                    trans2.duration = time;
                    trans2.ResetToBeginning();
                    trans2.PlayForward();

                }
                break;

            // カメラを戻す
			case EventParser.Normal_CommandType.CameraReset:
				// Puts the parents of panels 1 and 2 back at their defaults.
				_transEventPanels[1].parent.Identity();
                _transEventPanels[2].parent.Identity();
				break;

            // カメラを初期化する
            case EventParser.Normal_CommandType.CameraReposition:
                // Clears all three characters and resets only the parent of panel 1.
                HideDialogAll();

                for (int i = 0; i < 3; ++i)
                {
                    HideCharacter((EventParser.CharaPosType)i);
                }
                
                _transEventPanels[1].parent.Identity();
                break;

            // カメラを動かす(値指定)
			case EventParser.Normal_CommandType.CameraMove:
				// Two floats are negated and applied at once, with no tween: (100, 50) becomes
				// (-100, -50).
				DramaUtil.DramaScriptOption cameraOption = new DramaUtil.DramaScriptOption(eventItem._dialog);
				
				if (cameraOption.Length == 2)
				{
					float left = cameraOption.GetFloat(0);
					float top = cameraOption.GetFloat(1);
					
					left *= -1.0f;
					top *= -1.0f;
					
					Vector3 newPos = new Vector3(left, top, 0.0f);
					
					_transEventPanels[1].parent.localPosition = newPos;
                    _transEventPanels[2].parent.localPosition = newPos;
				}
				break;

            // 達成演出
			case EventParser.Normal_CommandType.Eyecatch:
				// Needs exactly one option, the eyecatch name; the prefab comes from DramaUtil.
				DramaUtil.DramaScriptOption eyecatchOption = new DramaUtil.DramaScriptOption(eventItem._dialog);
				if (eyecatchOption.Length == 1)
				{
					string fileName = eyecatchOption.GetString(0);

					GameObject prefab = DramaUtil.GetEyecatch(fileName);
					
					GameObject eyecatch = _nullEyecatch.InstantiateChild(prefab, null);
					
					_currentEyecatch = eyecatch.GetComponent<DramaEyecatch>();
					_currentEyecatch.StartAnimation(fileName);

                    // Buttons stay hidden until Update sees the eyecatch finish.
                    _btnSkip.SetActive(false);
                    _btnAuto.SetActive(false);
                    _btnLog.SetActive(false);
                    
                    // 達成演出時は背景を黒表示とする
                    SetBgTexture(-1, 1140, 640);

                    // キャラ、背景以外のドラマ演出で表示されているものを初期化する
                    HidePanels();
					Transform effectParent = _nullEffect.transform;
					// Destroy takes effect at the end of the frame, so forward iteration does not
					// skip children.
					for (int i = 0; i < effectParent.childCount; ++i)
					{
						Transform child = effectParent.GetChild(i);
						
						if (child.name.Equals("Null_Fade"))
						{
							continue;
						}
						
						ParticleSystem[] childSystems = child.GetComponentsInChildren<ParticleSystem>( true );
						foreach (ParticleSystem childSystem in childSystems)
						{
							if(childSystem.isPlaying)
							{
								childSystem.Stop();
							}
						}
						Destroy( child.gameObject );
					}

					// ループ中のSEが止まらない場合があるのでここで消す
					foreach (KeyValuePair<string, CriAtomPlayValue> pair in _mapPlayingLoopSE)
					{
						// Looping SEs are stopped here as well.
						CriAtomPlayValue value = pair.Value;
						if (value != null)
						{
							value.Stop();
						}
					}
					_mapPlayingLoopSE.Clear();
				}
				// Update advances once the eyecatch reports isDone.
				immediate = false;
				break;
			
			default:
				break;
		}

        // Called from PreExecuteCommand, which advances by itself.
        if (isNotShowNext == true) {
            immediate = false;
        }

		// 即時で処理する場合
		if ( immediate )
		{
			// The command finishes and the next event runs in the same frame.
			_normalCommand = EventParser.Normal_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
	}

	
	//! キャラを位置を送りながら画面外へスライドさせる演出
	private void MulCharaOutTo( EventParser.CharaPosType from, EventParser.Direction dir, float duration )
	{
		// Target x is 900 times the integer value of the direction, made relative to the sprite's
		// x as OutTo_L and OutTo_R do.
		float toPos = (float)900 * (int)dir;

        float fromPhPos = _charaSprite[(int)from].transform.localPosition.x;
        toPos -= fromPhPos;

		TweenCharaPosition( from, toPos, duration );
		_mulOutNum++;
	}

	//! キャラを位置を送りながら表示位置にスライドさせる演出
	private void MulCharaSlideTo( EventParser.CharaPosType from, EventParser.Direction dir, float duration )
	{
        // The slot at the leading edge (left when moving left, right when moving right) has no
        // neighbour and slides off-screen; moving left sends right to centre, centre to left, and
        // left off.
        EventParser.CharaPosType to = EventParser.CharaPosType.Max;
        
        if (dir == EventParser.Direction.ToLeft) {
            switch (from) {
                case EventParser.CharaPosType.Right: to = EventParser.CharaPosType.Center; break;
                case EventParser.CharaPosType.Center: to = EventParser.CharaPosType.Left; break;
                default: break;
            }
        }
        else {
            switch (from) {
                case EventParser.CharaPosType.Left: to = EventParser.CharaPosType.Center; break;
                case EventParser.CharaPosType.Center: to = EventParser.CharaPosType.Right; break;
                default: break;
            }
        }

		if (to == EventParser.CharaPosType.Max) {
			MulCharaOutTo( from, dir, duration );
			return;
		}

        // The offset is the distance between the two slots' sprite x positions.
        float fromPhPos = _charaSprite[(int)from].transform.localPosition.x;
        float toPhPos = _charaSprite[(int)to].transform.localPosition.x;
        
        float toPos = toPhPos - fromPhPos;
		TweenCharaPosition(  from, toPos, duration );
		// Each started slide adds one to the count TweenPosReceiverImpl waits for.
		_mulOutNum++;
	}

	/// <summary>
	/// チュートリアルコマンドの実行
	/// </summary>
	private void ExecTutorialCommand( EventParser.EventItem eventItem , EventParser.Tutorial_CommandType command )
	{
		// コマンド格納チュートリアル用
		_tutorialCommand = command;
		// False for commands that hold the drama until outside code resumes it.
		bool isExecuteNextDrama = true;

		switch (command)
		{
			// メッセージウィンドウの表示位置を変更
			case EventParser.Tutorial_CommandType.SetWindowPosition:	// メッセージウィンドウの表示位置を変更
				string messageWindowY = eventItem._dialog;
                // The dialog text must be a number; it sets the current window's position.
                currentDialog.SetPosition(float.Parse(messageWindowY));
				break;
				
			case EventParser.Tutorial_CommandType.SetTutorialTitle:	// チュートリアル用タイトルを設定
				// The drama stops here and the dialog is cleared.
				isExecuteNextDrama = false;
				break;
				
			// HoldDrama
			case EventParser.Tutorial_CommandType.HoldDrama:	// ドラマ一時停止
				// Holds until ResumeTutorialEvent.
				isExecuteNextDrama = false;
				break;
				
			// 次の行が処理されるまで表示を固定
			case EventParser.Tutorial_CommandType.WaitOnTap:	// タップ待ち
            {
                // Shows the next icon and waits until TutorialTap clears the command so a tap can
                // advance.
                currentDialog.ShowNextIcon();
				isExecuteNextDrama = false;
                break;
            }
		}

        // コールバック呼び出し
        if (_tutorialAction != null) {
            // The callback sees every tutorial command before any advance.
            _tutorialAction(eventItem, command);
        }

		// 即時で処理する場合はそのまま実行
		if (isExecuteNextDrama)
		{
			// Commands that do not hold finish and the next event runs.
			_tutorialCommand = EventParser.Tutorial_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
        else if (command != EventParser.Tutorial_CommandType.HoldDrama &&
                 command != EventParser.Tutorial_CommandType.WaitOnTap)
        {
			// SetTutorialTitle is the only stopping command whose dialog is cleared.
			ClearDialog();
		}
	}

	/// <summary>
	/// 会話コマンドの実行
	/// </summary>
	private void ExecWords(EventParser.EventItem eventItem, string charaName, EventParser.SP_CommandType spCommand)
	{
        int charaID = eventItem._charaID;
        EventParser.CharaPosType charaPosType = eventItem._charaPosType;
        // The previous window index is kept to choose window transitions below.
        _previousDialogIndex = _currentDialogIndex;
        // The speaker's slot also picks the window used.
        _currentDialogIndex = (int)eventItem._charaPosType;

        int curDiaPosition = (int)charaPosType;
        // The slot is reset unless the same character's animation is still playing.
        if (_charaAnim[curDiaPosition].isPlaying == false || _eventChara[curDiaPosition] != charaID)
        {
            _charaAnim[curDiaPosition].Stop();
            InitCharaTransform(curDiaPosition);
        }

        // キャラクター表示非表示処理
        for ( int i = 0; i < 3; ++i )
        {
            GameObject sprite = _charaSprite[i];
            UIWidget widget = sprite.GetComponent<UIWidget>();
            int depth = widget.depth;

            // The speaking slot draws the character; a "null" name is narration, so no one is
            // drawn.
            if ( i == curDiaPosition && charaName != "null" ) // 表示キャラ
            {
                if ( _eventChara[i] != charaID )
                {
					// Checked before SetCharaTexture overwrites the slot's ID.
					bool isSameChara = _eventParser.IsSameCharacter(_eventChara[i], charaID);
                    bool isSetTexture = SetCharaTexture(i, charaID);
                    
                    if (isSetTexture)
                    {
						// 前のウィンドウと同一のキャラで表示中の場合は切り替え演出を行わない
						if (isSameChara && _charaSprite[i].activeSelf)
						{
							// A variant of the same visible character swaps in at once with no
							// fade.
							_charaTex[i].enabled = true;
							_charaTex[i].color = Color.white;
						}
						else
						{
                            //色の変更以外の演出のパラメータを途中で変更することをサポートしない前提で作られていたため、このような実装
                            //今後はこのロジックでサポートしていない演出を実装することがある場合になったら個別に設定
                            TweenCharaColor( charaPosType, _colorClear, Color.white, 0.2f, false);

							// FadeがWindow Tweenと中途半端に被る場合があるので
							// 中央の場合が怪しいので一応チェックしておく
							HideDialog(curDiaPosition);
						}
					}
                }
				else
				{
					// The same character already in the slot is returned to full colour.
					_charaTex[i].color = Color.white;
				}
                
                // The speaker is drawn at depth 2.
                depth = 2;
            }
			// 非表示キャラ
            else if ( i != curDiaPosition &&  _eventChara[i] == charaID )
            {
				// The same character in another slot is removed from there, so it appears in one
				// place only.
				_charaSprite[i].SetActive(false);
				_eventChara[i] = -1;
				HideDialog(i);
            }
            else if ( _eventChara[i] >= 0 ) // 隠キャラ
            {
                // Other present characters are greyed and drawn behind.
                _charaTex[i].color = Color.gray;
                depth = 1;
            }
            
            // Applies the computed depth.
            widget.depth = depth;
        }
        
        // シマトラの場合は吹き出しを表示する
        bool isShimatora = IsShimatoraId(charaID);
        // For a ShimatoraId speaker, its window is closed unless it is already in that mode, and
        // the other windows are closed if they are in that mode.
        if (true == isShimatora) {
            for (int i = 0; i < 3; i++)
            {
                if ( i == curDiaPosition ) {
                    // シマトラなら非表示にしない
                    if (_dialogs[i].isShimatoraActive == false) {
                        HideDialog(i);
                    }
                }else{
                    // シマトラ以外で表示中なら閉じる
                    if (_dialogs[i].isShimatoraActive == true) {
                        HideDialog(i);
                    }
                }
            }
        }

        // When the speaker's window changes, the centre window hides both side windows, and a side
        // window hides the centre one.
        if (_currentDialogIndex != _previousDialogIndex)
        {
            if (_currentDialogIndex == 1)
            {
                //今まで中央以外が表示されていた場合+シマトラを表示する場合は強制的に非表示
                if(_previousDialogIndex != 1)
                {
                    HideDialog(0);
                    HideDialog(2);
                }
            }
            else
            {
                // 中央用のウインドウが残っていたらちらついてしまうのでここで消しておく
                HideDialog(1);

                // 引っ込める演出
                bool isProtrude = false;

                // Swapping directly between left and right plays the shrink animation on the
                // window being left.
                if (_currentDialogIndex == 2 && _previousDialogIndex == 0)
                {
                    isProtrude = true;
                }
                else if (_currentDialogIndex == 0 && _previousDialogIndex == 2)
                {
                    isProtrude = true;
                }

                if (isProtrude && _dialogs[_previousDialogIndex].activeSelf) {
                    _dialogs[_previousDialogIndex].PlayScaleAnimation(EventDialog.ScalePattern.Small);
                }
            }
        }

        // メッセージウィンドウ処理
        ShowDialog(_currentDialogIndex);
		
        // シマトラ以外は非表示
        if (isShimatora)
        {
            // The dialog shows the character's texture from the cache instead of a slot.
            string texName = string.Format("cha_2d_whole_{0:D5}", eventItem._charaID);
            TextureResource resource = GetTextureResourceCache(TextureResourceType.CharacterOrItem, texName);
            currentDialog.ShowShimatora(resource);
        }
        else
        {
            currentDialog.HideShimatora();
        }
		
		string[] charaSplit;
		string charaNameText = string.Empty;
		string charaReadingText = string.Empty;
		
		if(charaName.Length > 0)
		{
			
			// A blank line separates backlog entries, except during a SelectLoop replay.
			if ( !_isSelectLoop && _backLogTxt.Length > 0)
			{
				_backLogTxt += "\n\n"; 
			}

			// "null" or the Null special command hides the speaker name.
			if ( charaName == "null" || spCommand == EventParser.SP_CommandType.Null)
			{
                currentDialog.HideName();
			}
			else
			{
				// Player placeholders in the name are replaced by the player's name.
				if ( charaName == "※※※※※※※")
                {
                    charaName = _playerName;
                }
                if ( charaName == "※※※※※※")
                {
                    charaName = _playerName;
                }
                
                // A full-width or ASCII colon splits name and reading: "Name：Reading" shows both
                // and logs "Name（Reading）".
                charaSplit = charaName.Split(new[] { '：', ':' });
                charaNameText = charaSplit[0];
                charaReadingText = charaSplit.Length > 1 ? charaSplit[1] : string.Empty;
                
                currentDialog.ShowName(charaNameText, charaReadingText);
				
				if( !charaReadingText.IsNullOrEmpty() )
				{
					if ( !_isSelectLoop )
                    {
						_backLogTxt += charaSplit[0] + "（" + charaSplit[1] + "）\n";
                    }
				}
				else
				{
					if ( !_isSelectLoop ) {
						_backLogTxt += charaName + "\n";
                    }
				}
				
			}
		}

		//メッセージウィンドウ
		SetWindowEffect( (EventParser.Window_CommandType) eventItem._windowType , _currentDramaIdx );
		
		// Player placeholders in the message are replaced, the longer one first.
		string messageText = eventItem._dialog;
        messageText = messageText.Replace( "※※※※※※※", _playerName );
        messageText = messageText.Replace( "※※※※※※", _playerName );

        // The last argument is true in Auto skip mode.
        currentDialog.SetMessageText(messageText, _curMsgWaitTime, _spCommand == EventParser.SP_CommandType.Auto);

		// 会話送りをタップで行った時に、感度を押されてコマンド送りになるのを防ぐため、スキップではない&オートモードではないなら長押しを一定時間無しにする
        _tapCounter = _tapWaitTime;
		
		// The message body is added to the backlog, indented with an ideographic space.
		if ( !_isSelectLoop )
		{
			// Unless the text is already quoted with 『』, it is wrapped in 「」.
			bool checkQuote = CheckBackLogQuote( messageText );
			
			if( checkQuote )
			{ 
				_backLogTxt += "\u3000「";
			}
			else
			{
				_backLogTxt += "\u3000";
			}

			char[] splitLF			= {'\r', '\n'};	//!< 改行文字
			string[] lines			= messageText.Split(splitLF, StringSplitOptions.RemoveEmptyEntries);

			for( int j = 0, length = lines.Length; j < length; ++j )
			{
				if (j > 0)
				{
					if (checkQuote)
					{
                        _backLogTxt += "\n" + "\u3000\u3000";
					}
					else
					{
                        _backLogTxt += "\n" + "\u3000";
					}
				}
				
				_backLogTxt += lines[j];
			}
			
			if ( checkQuote )
			{ 
				_backLogTxt += "」";
			}
		}
    }
	
	/// <summary>
	/// リトライ時に会話ウィンドウを閉じて再演出しない
	/// </summary>
	private void ClearDialog() 
	{
		// Does nothing before any window has been used.
		if (_currentDialogIndex == -1)
		{
			return;
		}

        currentDialog.Initialize();
	}

    private void ShowCharacter(int charaID, int posType)
    {
        // Shows the slot only when a texture exists; a failed load still leaves the new ID
        // recorded by SetCharaTexture.
        bool isSetTexture = false;

        if( _eventChara[posType] != charaID )
        {
            isSetTexture = SetCharaTexture( posType, charaID );
        }
        else
        {
            isSetTexture = _charaTex[posType].IsSetTextureResource();
        }
        
        if ( isSetTexture == true )
        {
            _charaSprite[posType].SetActive(true);
            _charaTex[posType].enabled = true;
            _charaTex[posType].color = Color.white;
        }
    }

    private void HideCharacter(EventParser.CharaPosType position)
    {
        // Releases the texture, hides the slot and marks it empty.
        _charaTex[(int)position].ClearTextureResource();
        _charaTex[(int)position].enabled = false;
        _charaSprite[(int)position].SetActive(false);
        _eventChara[(int)position] = -1;
    }

    private void PlayCharaAnim( int pos, string animName, float speed )
    {
		// Does nothing if the holder has no clip by that name.
		AnimationClip clip = _charaAnim[pos].GetClip(animName);
		AnimationState state = _charaAnim[pos][ animName ];
		if( clip == null || state == null )
		{
			return;
		}
		// A negative value means normal playback speed.
		if( speed < 0 )
		{
			state.speed = 1;
		}
		else
		{
			// Scales the clip to last speed seconds: a 1.0 s clip with 0.5 gives speed 2.
			float tweeningSpeed = state.length / speed;
			state.speed = tweeningSpeed;
		}

        // Rewinds so the clip always restarts from the beginning.
        _charaAnim[ pos ].clip = clip;
        _charaAnim[ pos ].Rewind();
        _charaAnim[ pos ].Play();
    }

    //! ノコギリ波
    private void SawtoothWaveIn(int posType)
    {
        // Adds the sawtooth component only once.
        if(_charaTex[posType] != null && _charaTex[posType].GetComponent<SawtoothWave>() == null)
        {
            _charaTex[posType].gameObject.AddComponent<SawtoothWave>();
        }
    }
	
    // ! ノコギリ波解除
    private void SawtoothWaveOut(int posType)
    {
        if(_charaTex[posType] != null)
        {
            SawtoothWave wave = _charaTex[posType].gameObject.GetComponent<SawtoothWave>();
            if(wave != null)
            {
                // SetCharaTexture destroys the component, so redrawing the same character ends the
                // effect.
                SetCharaTexture(posType, _eventChara[posType]);
            }
        }
    }

	/// <summary>
	/// 選択肢の種類
	/// </summary>
	private void Select(GameObject obj)
	{
		// Handles a press on a choice button.
		Sound.SE.PlaySE( "SE_FIX" );

		_nullSelectButton.SetActive( false );
		// Clears the current dialog before the chosen branch runs.
		ClearDialog();
		
        // The number after the last '_' in the button name is the choice index, so "Btn_Select_2"
        // gives 2.
        string numString = obj.name;
        numString = numString.Substring(numString.LastIndexOf('_') + 1);
        int num = Int32.Parse(numString);
		
		// Choosing differently during a replay ends replay mode so the new choice is logged.
		if( _isSelectLoop && _selIdx != num )
		{
			_isSelectLoop = false;
		}

		_selIdx = num;

		// Logs the choice unless it is a repeat of a replayed one.
		if ( !_isSelectLoop )
		{
			_backLogTxt += "\n\n"; 
			_backLogTxt += "select\n"; 
		}

		// 0 selects branch A, 1 branch B, and any other number branch C.
		if (num == 0)
		{
			_spCommand = EventParser.SP_CommandType.SelectA;
			if ( !_isSelectLoop )
			{
				// The chosen label is logged in NGUI colour markup.
				_backLogTxt += "\u3000" + "[FFCC00]「" + _buttonLabel[0].text + "」[-]"; 
                
            }
			
		}
		else if (num == 1)
		{
			_spCommand = EventParser.SP_CommandType.SelectB;
			if ( !_isSelectLoop )
            {
				_backLogTxt += "\u3000" + "[FFCC00]「" + _buttonLabel[1].text + "」[-]"; 
            }
		}
		else
		{
			_spCommand = EventParser.SP_CommandType.SelectC;
			if ( !_isSelectLoop )
            {
				_backLogTxt += "\u3000" + "[FFCC00]「" + _buttonLabel[2].text + "」[-]"; 
            }
		}

        // Walks forward to the chosen branch's marker, or to SelectEnd; choosing B skips A's lines
        // until the SelectB marker and continues after it.
        EventParser.SP_CommandType tmpSpCommand = EventParser.SP_CommandType.Max;
        while (tmpSpCommand != _spCommand) {
            _currentDramaIdx++;
            
            // The drama ends if the walk reaches the second-to-last event.
            if (_currentDramaIdx >= _questData._eventList.Count - 2) {
                EndEvent();
                return;
            }
            
            EventParser.EventItem eve = _questData._eventList[_currentDramaIdx];
            
            string charaName = eve._charaNickName;
            tmpSpCommand = _eventParser.IsSpCommand(charaName);
            if (tmpSpCommand == EventParser.SP_CommandType.SelectEnd) {
                break;
            }
        }

		// Starts with the line after the marker.
		_currentDramaIdx++;
		SetEvent();
	}

	/// <summary>
	/// メッセージウィンドウの演出処理
	/// </summary>
	private void SetWindowEffect( EventParser.Window_CommandType type , int dramaIdx )
	{
		// Resets font size, scale and speed for every line.
		int fontSize = _fontSizeNormal;
        currentDialog.SetScale(1.0f);

		_curMsgWaitTime = _msgWaitTime;

		switch( type )
		{
			// "Roud" enlarges the window to 1.2 and shakes it; _fontSizeBig equals _fontSizeNormal
			// (both 28), so the size itself does not change.
			case EventParser.Window_CommandType.Roud:
				fontSize = _fontSizeBig;
                currentDialog.SetScale(1.2f);
				StartCoroutine( "ShakeDialogWindow" , dramaIdx );
				break;
			// The faster text speeds apply only in Auto skip mode.
			case EventParser.Window_CommandType.Dialog_Fastest:
				if( _spCommand == EventParser.SP_CommandType.Auto )
				{
					_curMsgWaitTime = _msgWaitTimeFastest;
				}
				break;
			case EventParser.Window_CommandType.Dialog_Faster:
				if( _spCommand == EventParser.SP_CommandType.Auto )
				{
					_curMsgWaitTime = _msgWaitTimeFaster;
				}
				break;
			case EventParser.Window_CommandType.Dialog_Fast:
				if( _spCommand == EventParser.SP_CommandType.Auto )
				{
					_curMsgWaitTime = _msgWaitTimeFast;
				}
				break;
		}

        // Applies the chosen font size.
        currentDialog.SetMessageFontSize(fontSize);
    }

	/// <summary>
	/// キャラクターのテクスチャをロードして取得しておく
	/// </summary>
	private IEnumerator LoadCharaTexture()
	{
        // Waits one frame before polling.
        yield return null;

		foreach( string texName in _charaTexNames )
	    {
	    	TextureResource resource = null;
	    	// Polls each queued texture every frame until DramaUtil returns it, with no time
	    	// limit.
	    	while (resource == null) {
				resource = DramaUtil.GetTextureResource( texName );
			    yield return null;
	    	}
            
			// Cached under CharacterOrItem, the key that SetCharaTexture, SetItemTexture and
			// ExecWords use.
			RegisterTextureResourceCache( TextureResourceType.CharacterOrItem, texName, resource );
			yield return null;
		}

		// Unblocks SetEvent, Next and Update.
		_isCharaTexReady = true;
        yield return null;
	}

	/// <summary>
	/// 背景画像をロードして処理
	/// </summary>
	private IEnumerator LoadBGTexture( int width , int height )
	{
    	// Polls each frame until the background resource is available.
    	TextureResource resource = null;
    	while (resource == null) {
    		resource = DramaUtil.GetTextureResource( _bgTexName );
		    yield return null;
    	}
		
        // Registered so the next use of this background can be applied synchronously.
        RegisterTextureResourceCache(TextureResourceType.Background, _bgTexName, resource);
		
		yield return null;

        // Applies the texture and the requested size.
        DramaUtil.ApplyToTextureResource( _bgTex, resource );
		_bgTex.width = width;
		_bgTex.height = height;
        _bgTex.MarkAsChanged();
        
		_isBGTexReady = true;

		// Advances only if a BG command is waiting; preloads and pre-executed BG commands have
		// already cleared the field.
		if( _normalCommand == EventParser.Normal_CommandType.BG )
		{
			_normalCommand = EventParser.Normal_CommandType.Max;
			_currentDramaIdx++;
			SetEvent();
		}
		yield return null;
	}

	private IEnumerator LoadVoiceFile()
	{
		// Gives up after about 10 s of accumulated frame time by emptying the list.
		float counter = 0.0f;
		
		while (_preloadingVoiceFileNames.Count > 0)
		{
			// Iterates backwards so RemoveAt does not skip entries.
			int cnt = _preloadingVoiceFileNames.Count - 1;
			while (cnt >= 0)
			{
				string fileName = _preloadingVoiceFileNames[ cnt ];
				
				bool isFinished = Sound.Voice.IsFinishLoadDramaVoice( fileName );
				if (isFinished)
				{
					_preloadingVoiceFileNames.RemoveAt( cnt );
				}

				cnt--;
			}
			
			// 読み込めない場合は何かバグが起きているのでループを抜ける
			if (counter > 10.0f)
			{
				// Emptying the list ends the loop and lets IsResourceReady return true.
				_preloadingVoiceFileNames.Clear();
			}
			
			yield return null;

			// Time comes from PauseManager rather than Unity's own clock.
			counter += PauseManager.GetDeltaTime();
		}
		
		yield return null;
	}

	private IEnumerator LoadBGMFile()
	{
		// Same polling and 10 s cutoff as LoadVoiceFile, for BGM.
		float counter = 0.0f;

        while (_preloadingBGMFileNames.Count > 0)
        {
            // Iterates backwards so RemoveAt does not skip entries.
            int cnt = _preloadingBGMFileNames.Count - 1;
            while (cnt >= 0)
            {
                string fileName = _preloadingBGMFileNames[ cnt ];

                bool isFinished = Sound.BGM.IsFinishLoadBGM( fileName );
                if (isFinished)
                {
                    _preloadingBGMFileNames.RemoveAt( cnt );
                }

                cnt--;
            }

            // 読み込めない場合は何かバグが起きているのでループを抜ける
            if (counter > 10.0f)
            {
                _preloadingBGMFileNames.Clear();
            }

            yield return null;

            counter += PauseManager.GetDeltaTime();
        }

        yield return null;
	}

    private IEnumerator PrefabLoadWait()
    {
        // Same polling and 10 s cutoff, for eyecatch prefabs.
        float counter = 0.0f;

        yield return null;

        while (_preloadingPrefabNames.Count > 0)
        {
            int cnt = _preloadingPrefabNames.Count - 1;
            while (cnt >= 0)
            {
                string fileName = _preloadingPrefabNames[ cnt ];

                // Once the eyecatch exists it is cached, and UnloadResources later releases it.
                bool isFinished = DramaUtil.EyecatchExist(fileName);
                if (isFinished)
                {
                    _prefabCache.Add(fileName, DramaUtil.GetEyecatch(fileName));
                    _preloadingPrefabNames.RemoveAt( cnt );
                }

                cnt--;
            }

            // 読み込めない場合は何かバグが起きているのでループを抜ける
            if( counter > 10.0f )
            {
                _preloadingPrefabNames.Clear();
            }

            yield return null;

            counter += PauseManager.GetDeltaTime();
        }

        yield return null;
    }

	/// <summary>
	/// Waits through the helper below so pauses with timeScale 0 still end.
	/// </summary>
	private IEnumerator Wait( float sec )
	{
        // Time.timeScale が 0 である場合、WaitForSeconds は呼んでも待つことがないため、WaitForRealSeconds() にくくらせる
       yield return StartCoroutine( WaitForSeconds( sec ) );

		// Update sees the flag and advances.
		_waitNext = true;
        yield return null;
	}

	private IEnumerator ShakeBG()
	{
		float randX = 0.0f;
		float randY = 0.0f;

		// The jitter replaces x and y with values in ±5 instead of adding them to the start
		// position.
		Vector3 orgPos = _bgTrans.localPosition;

		while( _shakeBG )
		{
			randX = UnityEngine.Random.Range( -5f , 5f );
			randY = UnityEngine.Random.Range( -5f , 5f );
			
			Vector3 movePos = orgPos;
			movePos.x = randX;
			movePos.y = randY;
			_bgTrans.localPosition = movePos;

            // Moves every 0.1 s until the flag is cleared.
            yield return StartCoroutine(WaitForSeconds(0.1f));
		}

		// Restores the start position when the loop ends normally.
		_bgTrans.localPosition = orgPos;
		yield return null;
	}

    //　画面を揺らす管理
    //　_transEventPanelsに含まれているTrasformを処理
    private IEnumerator ShakeCamera(int num)
    {
        var shakeNum = num;

        var randX = 0.0f;
        var randY = 0.0f;

        // Captures every panel's position; each cycle moves all panels by one shared random offset
        // within ±10 for 0.1 s, then restores them for 0.05 s, so 3 cycles take about 0.45 s.
        var orgPositions = _transEventPanels.Select(trans => trans.localPosition).ToArray();

        while (0 < shakeNum)
        {
            randX = UnityEngine.Random.Range(-10f, 10f);
            randY = UnityEngine.Random.Range(-10f, 10f);
            for (var i = 0; i < _transEventPanels.Length; i++)
            {
                var movePositon = orgPositions[i];
                movePositon.x += randX;
                movePositon.y += randY;
                _transEventPanels[i].localPosition = movePositon;
            }

            yield return StartCoroutine(WaitForSeconds(0.1f));

            for (var i = 0; i < _transEventPanels.Length; i++)
            {
                _transEventPanels[i].localPosition = orgPositions[i];
            }

            yield return StartCoroutine(WaitForSeconds(0.05f));

            shakeNum--;
        }

        yield return null;
    }

	private IEnumerator ShakeDialogWindow( int dramaIdx )
	{
        // Shakes the current window 8 times, stopping early once the cursor leaves the line that
        // started it.
        int num = 8;

        UnityEngine.Transform windowTrans = currentDialog.rootWindowTransform;
        Vector3 orgPos = windowTrans.localPosition;
		float randX = 0.0f;
		float randY = 0.0f;

		while( num > 0 && dramaIdx == _currentDramaIdx )
		{
			randX = UnityEngine.Random.Range( -5f , 5f );
			// The y offset lies between 0 and -5.
			randY = UnityEngine.Random.Range( 0f , -5f );

			Vector3 movePos = orgPos;
			movePos.x += randX;
			movePos.y += randY;
			windowTrans.localPosition = movePos;

            yield return StartCoroutine(WaitForSeconds(0.1f));
			
			windowTrans.localPosition = orgPos;
            yield return StartCoroutine(WaitForSeconds(0.05f));

			num--;
		}

		// Puts the window back at its start position.
		windowTrans.localPosition = orgPos;
		yield return null;
	}

	//  キャラ揺れ処理　３回振動して終了
	private IEnumerator ShakeCharacter( EventParser.CharaPosType posType )
	{
		// Three cycles of 0.05 s displaced and 0.05 s at rest, about 0.3 s in all.
		int num = 3;
		Transform trans	= _charaSprite[ (int)posType ].transform;
		Vector3 orgPos	= trans.localPosition;

		float waitTime = 0.05f;
		float randX = 0.0f;
		float randY = 0.0f;
		
		while( num > 0 )
		{
			// x within ±amount, y between 0 and -amount.
			randX = UnityEngine.Random.Range( -1 * _shakeCharaAmount , _shakeCharaAmount );
			randY = UnityEngine.Random.Range( 0 , -1 * _shakeCharaAmount );

			Vector3 movePos = orgPos;
			movePos.x += randX;
			movePos.y += randY;
			trans.localPosition = movePos;

            yield return StartCoroutine(WaitForSeconds(waitTime));

            trans.localPosition = orgPos;
            
            yield return StartCoroutine(WaitForSeconds(waitTime));

			num--;
		}

		// Puts the sprite back at its start position.
		trans.localPosition = orgPos;
		yield return null;
	}

	//  キャラ揺れ処理　継続して止まらない
	private IEnumerator KeepShakeCharacter( EventParser.CharaPosType posType )
	{
		Transform trans = _charaSprite[ (int)posType ].transform;
		Vector3 orgPos = trans.localPosition;

		float waitTime = 0.05f;

		// Amplitudes above medium step every 0.08 s instead of 0.05 s.
		if( _shakeCharaAmount > _shakeCharaM ){
			waitTime = 0.08f;
		}
			
		float randX = 0.0f;
		float randY = 0.0f;

		// Runs until a Shake_Random "end" option clears the slot's loop command.
		while( _curCharaCmd[ (int)posType ] == EventParser.Chara_CommandType.Shake_Random )
		{
			randX = UnityEngine.Random.Range( -1 * _shakeCharaAmount , _shakeCharaAmount );
			randY = UnityEngine.Random.Range( 0 , -1 * _shakeCharaAmount );

			Vector3 movePos = orgPos;
			movePos.x += randX;
			movePos.y += randY;
			trans.localPosition = movePos;

            yield return StartCoroutine(WaitForSeconds(waitTime));

            trans.localPosition = orgPos;

            yield return StartCoroutine(WaitForSeconds(waitTime));
		}

		// Puts the sprite back at its start position.
		trans.localPosition = orgPos;
		yield return null;
	}

    IEnumerator FadeOutParticle(GameObject particleOwner, List<ParticleSystem> particles)
    {
        bool isPlaying = false;
        
        do {
            // Waits until no listed system has live particles; a null entry counts as still having
            // particles.
            isPlaying = particles.Exists(particle => {
                if (particle != null) {
                    return particle.particleCount > 0;
                }
                return true;
            });
        	yield return null;
    	} while (isPlaying == true);
    	
    	// Then destroys the whole effect object.
    	Destroy(particleOwner);
    }

    // 指定位置のメッセージウィンドウを表示する
    private void ShowDialog(int index)
    {
        // Indices outside 0 to 2 are ignored.
        if (index < 0 || index >= 3) {
            return;
        }

        _dialogs[index].SetActive(true);
        // The show animation plays on currentDialog, which matches the activated window when
        // called with _currentDialogIndex.
        currentDialog.PlayScaleAnimation(EventDialog.ScalePattern.Show);
    }

    private void HideDialog(int index)
    {
        // Indices outside 0 to 2 are ignored.
        if (index < 0 || index >= 3) {
            return;
        }
        
        // An inactive window needs no hiding.
        if (_dialogs[index].activeSelf == false) {
            return;
        }

        // Clears the icon, name and ShowShimatora state before deactivating the window.
        _dialogs[index].HideNextIcon();
        _dialogs[index].HideName();
        _dialogs[index].HideShimatora();
        _dialogs[index].SetActive(false);
    }

    // ドラマ中の全テキストメッセージウィンドウを非表示にする
    private void HideDialogAll()
    {
        // Hides all three windows.
        for (int i = 0; i < 3; ++i) {
            HideDialog(i);
        }
    }
    
    /// <summary>
    /// The type name prefixes cache keys, keeping backgrounds apart from character and item
    /// textures with the same name.
    /// </summary>
    private enum TextureResourceType
    {
        Background,
        CharacterOrItem,
    }

    
    //! ドラマで見た目が変わるエフェクトを生成する処理
    //! 引数：前から表示するフラグ
    private GameObject CreateEffect(string effectName, string soundName, bool charaFront, bool isReverse = false)
    {
        // Effects in front of the characters use render queue 4000, those behind use 3003.
        int renderQueue = charaFront == true ? 4000 : 3003;
        
        // The prefab is loaded from the drama effect folder by name.
        UnityEngine.Object objEffect = LoadUtil.ResourcesLoad("Effect_WC/Prefab/Drama/" + effectName);
        GameObject obj = NGUITools.AddChild(_nullEffect, objEffect as GameObject);
        
        if (obj != null)
        {
            // Instantiate後にEventMaskを直接指定(hit判定対策)
            obj.SetLayerRecursively(LayerMask.NameToLayer("Event"));
            // (Clone)を削除するためにわざと名称変更 
            obj.name = effectName;

            // 全粒子系にShader適用
            ParticleSystem[] systems = obj.GetComponentsInChildren<ParticleSystem>( true );
            if( systems != null )
            {
                foreach( ParticleSystem system in systems )
                {
                    system.GetComponent<Renderer>().material.renderQueue = renderQueue;
                    if (isReverse) {
                        // With isReverse, each system's start rotation is set to 180.
                        system.startRotation = 180;
                    }
                }
            }
            
            // Plays the matching SE; rain and flame loop.
            PlaySE( soundName );
        }
        
        return obj;
    }
    
    //! ドラマ演出中で見た目が変わるエフェクトを破棄する処理
    //! 引数：エフェクト名
    private void StopEffect(string effectName, string soundName, bool isForceEnd)
    {
        Transform effectParent = _nullEffect.transform;
        // Acts on the first child with this name that still has a playing system.
        for (int i = 0; i < effectParent.childCount; ++i)
        {
            Transform child = effectParent.GetChild(i);
            if (child.name.Equals(effectName))
            {
                List<ParticleSystem> stopParticles = new List<ParticleSystem>();

                ParticleSystem[] systems = child.GetComponentsInChildren<ParticleSystem>(true);
                foreach (ParticleSystem system in systems)
                {
                    if (system.isPlaying)
                    {
                        system.Stop();
                        stopParticles.Add(system);
                    }
                }
            
                if (stopParticles.Count > 0)
                {
                    // Renamed so later stop or create calls do not match the dying instance.
                    child.name += "_Removed";

                    // Force end destroys at once; otherwise the particles fade out first.
                    if (isForceEnd)
                    {
                        Destroy(child.gameObject);
                    }
                    else
                    {
                        StartCoroutine(FadeOutParticle(child.gameObject, stopParticles));
                    }

                    // Stops the looping SE started with this effect.
                    StopLoopSE( soundName );
                    break;
                }
            }
        }
    }

    //! SEを再生する場合の処理
    private void PlaySE( string soundName )
    {
        // Empty names play nothing.
        if(soundName.IsNullOrEmpty())
        {
            return;
        }

        // 今のところ再生が終わるまで待つのは雨と火の2つじゃないので、リストで定義しておくのではなく、この指定番号のSEはループするフラグをtrueにする、という指定にしている
        bool isShouldBeLoop = false;
        
        // Only these two SEs loop and are tracked; a second request for one already playing is
        // ignored.
        if( soundName == "SE_DRAMA_FLAME_01" || soundName ==  "SE_DRAMA_RAIN" )
        {
            isShouldBeLoop = true;
        }

        if( isShouldBeLoop )
        {
            if(! _mapPlayingLoopSE.ContainsKey( soundName ) )
            {
                CriAtomPlayValue playValue = Sound.SE.PlaySE( soundName , 1.0f , isShouldBeLoop );
                _mapPlayingLoopSE.Add( soundName , playValue );
            }
        }
        else
        {
            // Other SEs play once and are not tracked.
            Sound.SE.PlaySE( soundName );
        }
    }

    //! ループSEを停止する際の処理
    private void StopLoopSE( string soundName )
    {
        if(soundName.IsNullOrEmpty())
        {
            return;
        }

        // Stops and forgets the looping SE if it is playing.
        var playValue = _mapPlayingLoopSE.GetValue(soundName);
        if(playValue != null)
        {
            playValue.Stop();
            _mapPlayingLoopSE.Remove( soundName );
        }
    }
    
    /// <summary>シマトラかどうかをチェックする</summary>
    private bool IsShimatoraId(int charaId)
    {
        // True when the ID appears in ShimatoraId.
        return ShimatoraId.Any(id => id == charaId);
    }
    
    private void ShowEmotionEffect(bool show, EventParser.CharaPosType posType)
    {
        // Spawns the heart effect behind the characters and places it over the slot at x -250, 0
        // or 250 with y 0.
        _emotionEffect = CreateEffect("Effect_Emo01_heart", string.Empty, false);
        
        switch( posType )
        {
            case EventParser.CharaPosType.Left:
                _emotionEffect.transform.localPosition = new Vector3(_leftPositionX, 0, 0);
                break;
            case EventParser.CharaPosType.Center:
                _emotionEffect.transform.localPosition = new Vector3(_centerPositionX, 0, 0);
                break;
            case EventParser.CharaPosType.Right:
                _emotionEffect.transform.localPosition = new Vector3(_rightPositionX, 0, 0);
                break;
        }
    }
    
    /// <summary>
    /// チュートリアルのタップ挙動をオーバーライド出来るようにセット
    /// </summary>
    public void SetTutorialAction(Action<EventParser.EventItem, EventParser.Tutorial_CommandType> action){
        // The callback is run for every tutorial command SetEvent meets.
        _tutorialAction = action;
    }
    /// <summary>
    /// チュートリアル中かどうかを判定出来るようにする。行番号を止める処理とかで使う
    /// </summary>
    public EventParser.Tutorial_CommandType GetTutorialCommand(){
        // Max means no tutorial command is holding the drama.
        return _tutorialCommand;
    }
    /// <summary>
    /// ドラマを再開する
    /// </summary>
    public void ResumeTutorialEvent(){
        // Releases a HoldDrama or WaitOnTap and continues with the next event.
        _tutorialCommand = EventParser.Tutorial_CommandType.Max;
        _currentDramaIdx++;
        SetEvent();
    }
    
    /// <summary>
    /// チュートリアルの UI 上からのTap の挙動を、WaitOnTap の時でないと Tap で進まないように停止する
    /// </summary>
    public void TutorialTap()
    {
        // Clears the held command so the next tap can go through Next.
        _tutorialCommand = EventParser.Tutorial_CommandType.Max;
        currentDialog.HideNextIcon();
    }
    
    public void ChangeSkipBtnLogo(bool isTutorial)
    {
        // Shows the label that matches the mode.
        if(isTutorial)
        {
            _labelSkipDefault.cachedGameObject.SetActive(false);
            _labelSkipLater.cachedGameObject.SetActive(true);

        }else{
            _labelSkipLater.cachedGameObject.SetActive(false);
            _labelSkipDefault.cachedGameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// 今の所チュートリアルのゲストと送り先で、プレイヤー名データが更新されていない問題があるので、強制更新する
    /// </summary>
    public void SetPlayerName()
    {
        // Same fallback rules as InitEvent.
        _playerName = "プレーヤー名";
        
        if( DataManager.user != null && DataManager.user.player != null )
        {
            _playerName = DataManager.user.player.heroName;
            
            if (_playerName == null || _playerName.Length == 0)
            {
                _playerName = "●●●●●●●";
            }
        }
    }
    
    /// <summary>
    /// 最後の行かどうかを判定する
    /// </summary>
    public bool IsEndIndex()
    {
        // True when the cursor is on the final event.
        return _currentDramaIdx == _questData._eventList.Count - 1;
    }

    /// <summary> チュートリアルスクリーンクリック実装ん </summary>
    public void SetEnabledDialogCollider(bool isEnabled) {
        // LateUpdate turns the collider back on while any window is active, so disabling it lasts
        // only while no window is shown.
        _dialogCollider.enabled = isEnabled;
    }


    private IEnumerator WaitForSeconds(float sec)
    {
        // Time.timeScale が 0 である場合、WaitForSeconds は呼んでも待つことがないため、WaitForRealSeconds() にくくらせる
        if (Time.timeScale == 0.0f) {
            // Real-time waiting keeps shakes and waits working while timeScale is 0.
            yield return CoroutineUtil.WaitForRealSeconds(sec);
        }else{
            // The new expression refers to Unity's WaitForSeconds type, not this method.
            yield return new WaitForSeconds(sec);
        }
    }
}
