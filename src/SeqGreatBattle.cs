/*
 * Drives the board game scene. Awake registers teardown and snapshot hooks and starts a chain of
 * serial loading steps; once they finish, Update ticks the current phase every frame and snapshots
 * state. Phases form a graph of named branches built in SetUpPhases, and when a phase ends
 * EndPhase starts its successor or, with none, leaves for the map. A static Resumer keeps the
 * phase list across scene reloads so a return from battle or party editing reuses it, until Clear
 * discards it. Taps are routed through GUI and 3D raycasts to squares or to the current phase.
 */
using GreatBattle;

public class SeqGreatBattle : BaseObject
{
    /// <summary>
    /// Static snapshot of phase objects shared across instances of this component; it holds
    /// references to the live phases, not copies.
    /// </summary>
    private class Resumer
    {
        public Phase currentPhase;
        public System.Collections.Generic.List<Phase> allPhases;
        public SetupPhase setupPhase;
    }

    [UnityEngine.SerializeField]
    private UnityEngine.GameObject _uiRoot;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject _map;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject _frontScreen;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject _diceScreen;
    [UnityEngine.SerializeField]
    private UnityEngine.GameObject[] _blackLayers;

    /// <summary>
    /// These inspector values are copied into MetaDataManager's settings in Initialize; later
    /// changes to the fields are not propagated.
    /// </summary>
    [UnityEngine.SerializeField]
    private float _setting_square_interval_odds = 1.0f;

    [UnityEngine.SerializeField]
    private float _setting_duration_without_action_dice_phase = 5.0f;

    [UnityEngine.SerializeField]
    private float _treasure_wait_time = 0;

    [UnityEngine.SerializeField]
    private UnityEngine.Camera _3dCamera;

    [UnityEngine.SerializeField]
    private UnityEngine.Camera _2dCamera;

    [UnityEngine.SerializeField]
    private UnityEngine.Camera _frontCamera;

    [UnityEngine.SerializeField]
    private GreatBattleTouchReciever _touchReciever;

    private Phase _currentPhase;
    private System.Collections.Generic.List<Phase> _allPhases = new System.Collections.Generic.List<Phase>();
    private Board _board = new Board();
    private Player _player = new Player();
    /// <summary>
    /// Static so it survives scene reloads: once motion downloads are requested it stays true until
    /// Clear, and later loads skip requesting them again.
    /// </summary>
    private static bool _initMotion = false;
    /// <summary>
    /// Non-null means an earlier visit left phases to resume; SetUpPhases checks it to choose
    /// between resuming and building a new graph.
    /// </summary>
    private static Resumer _resumer = null;

    /// <summary>
    /// Registered with ResumerPool in Awake and run again every frame through SnapshotAll. It
    /// stores the same list instance as _allPhases, so later changes to that list show through, and
    /// picks the SetupPhase by exact type match.
    /// </summary>
    public void Snapshot()
    {
        if (_resumer == null) {
            _resumer = new Resumer();
        }

        _resumer.currentPhase = _currentPhase;
        _resumer.allPhases = _allPhases;

        foreach (var phase in _allPhases) {
            if (phase.GetType() == typeof(SetupPhase)) {
                _resumer.setupPhase = phase as SetupPhase;
            }
        }
    }

    /// <summary>
    /// Called from End and Intermission; after it, the next scene load builds fresh phases and
    /// requests the motion downloads again.
    /// </summary>
    public void Clear()
    {
        _resumer = null;

        _initMotion = false;
    }

    /// <summary>
    /// Teardown is registered before initialization starts, so leaving for a battle, story or party
    /// edit at any later point unsubscribes the gesture handlers and clears the pools and view
    /// singleton. Gesture handlers themselves are attached later, in Start.
    /// </summary>
    void Awake()
    {
        TransitionManager.GetInstance().OnEnterGreatBattle();

        TransitionManager.GetInstance().RegisterTearDown(
            () =>
            {
                FingerGestures.OnFingerDown -= OnFingerDown;
                FingerGestures.OnFingerTap -= OnFingerTap;
                ResumerPool.GetInstance().Clear();
                SquarePool.GetInstance().Clear();
                ViewManager.ClearInstance();
                // Removing its own registration makes this teardown run once; a later
                // LeaveGreatBattle only resets statuses.
                TransitionManager.GetInstance().ClearTearDown();
            }
        );

        // The callback is invoked by the final loading step, so Update does nothing until loading
        // has finished.
        Initialize(() =>
        {
            _isInitialized = true;
        }); 

        ResumerPool.GetInstance().Register(Snapshot);
    }

    void Start()
    {
        FingerGestures.OnFingerDown += OnFingerDown;
        FingerGestures.OnFingerTap += OnFingerTap;
    }

    private bool _isInitialized = false;

    void Update()
    {
        if (!_isInitialized) {
            return;
        }

        float deltaTime = UnityEngine.Time.deltaTime;

        // With no current phase after loading, the scene leaves for the map straight away.
        if (_currentPhase == null) {
            End("Map");
            return;
        }

        _currentPhase.Tick();

        // Snapshots are taken after the tick so they reflect phase changes made in this frame.
        ResumerPool.GetInstance().SnapshotAll();
    }

    /// <summary>
    /// Same cleanup as End but with no scene change; it also drops the resume snapshot, so a later
    /// visit starts fresh.
    /// </summary>
    public void Intermission()
    {
        Clear();
        BattleManagerBridge.GetInstance().TearDown();
        TransitionManager.GetInstance().LeaveGreatBattle();

        if (ResourceCache.Exists()) {
            ResourceCache.Instance.ForceDestroy();
        }
    }

    /// <summary>
    /// View references and settings are set synchronously; the loading work is registered as
    /// ordered steps on a SerialProcessPool, each calling caller.Finish(processes) from its
    /// completion, and Flush starts the chain.
    /// </summary>
    public void Initialize(System.Action callback)
    {
        ViewManager.GetInstance().SetUIRoot(_uiRoot);
        ViewManager.GetInstance().SetMapRoot(_map);
        ViewManager.GetInstance().Set3dCamera(_3dCamera);
        ViewManager.GetInstance().Set2dCamera(_2dCamera);
        ViewManager.GetInstance().SetFrontCamera(_frontCamera);
        ViewManager.GetInstance().SetFrontScreen(_frontScreen);
        ViewManager.GetInstance().SetDiceScreen(_diceScreen);
        ViewManager.GetInstance().SetBlackLayer(_blackLayers);

        MetaDataManager.GetInstance().setting.squareIntervalOdds = _setting_square_interval_odds;
        MetaDataManager.GetInstance().setting.durationWithoutActionDicePhase = _setting_duration_without_action_dice_phase;
        MetaDataManager.GetInstance().setting.treasureWaitTime = _treasure_wait_time;

        var processes = new SerialProcessPool();

        // Cleared before the board step registers enemy squares again, so revisiting the scene
        // does not stack duplicates.
        EnemySquarePool.GetInstance().Clear();

        // 最新データを制する
        processes.Register(
            (SerialProcess caller) => {
                DataLoader.GetInstance().Initialize(
                    () => {
                        // Runs once DataLoader has loaded; the board step after this reads squares
                        // and characters from DataLoader, so it has to come later.
                        MetaDataManager.GetInstance().lastResponse.Apply(_player);

                        caller.Finish(processes);
                    }
                );
            },
            null
        );

        // ボードとその中にあるプレイヤーと敵の作成
        processes.Register(
            (SerialProcess caller) => {
                SetUpBoard();
                SetUpPlayer();
                SetUpEnemies();

                ViewManager.GetInstance().SetBoard(_board);
                ViewManager.GetInstance().SetPlayer(_player);

                // Phases are created or resumed only after board and player exist, since each
                // phase receives them through SetBoard and SetPlayer.
                SetUpPhases();

                caller.Finish(processes);
            },
            null
        );

        // 背景の取得
        processes.Register(
            (SerialProcess caller) => {
                AssetBundleManager.Instance.LoadRequest(typeof(UnityEngine.GameObject), "Bundle/Prefab", "gbt_bg01", AssetBundleManager.ePriority.High, (object obj, AssetBundleManager.AssetInfo info) => {
                    var asset = AssetBundleManager.Instance.GetObject<UnityEngine.GameObject>("gbt_bg01", "Bundle/Prefab");

                    // A missing background leaves the view without one, but the step still
                    // finishes so loading continues.
                    if (asset != null) {
                        var bg = UnityEngine.Object.Instantiate(asset) as UnityEngine.GameObject;
                        ViewManager.GetInstance().SetBG(bg);
                    }
                    caller.Finish(processes);
                });
            },
            null
        );

        // 旗の取得
        processes.Register(
            (SerialProcess caller) => {
                MetaDataManager metaData = MetaDataManager.GetInstance();

                int greatBattleId = metaData.GetCurrentGreatBattleId();
                string assetName = string.Format("gbt_flag_{0:D4}", greatBattleId);

                // Only loads the flag asset; nothing is instantiated here, and the step finishes
                // whatever the result.
                AssetBundleManager.Instance.LoadRequest(typeof(UnityEngine.GameObject), "Bundle/Prefab", assetName, AssetBundleManager.ePriority.High, (object obj, AssetBundleManager.AssetInfo info) =>
                {
                    caller.Finish(processes);
                });
            },
            null
        );

        // リソースキャッシュ
        processes.Register(
            (SerialProcess caller) => {
                // An existing cache is kept as is and nothing new is created.
                if (ResourceCache.Exists()) {
                    caller.Finish(processes);
                } else {
                    var obj = new UnityEngine.GameObject("ResourceCache");
                    var resourceCache = obj.AddComponent<ResourceCache>();

                    // Downloads are only queued here, not awaited; the step finishes right after
                    // queuing them.
                    if (!_initMotion) {
                        var tmp = GreatBattle.ResourceManager.GetInstance().GetAllMotionAssetNames();

                        foreach (var motion in tmp) {
                            AssetBundleManager.Instance.DownloadRequest(typeof(UnityEngine.AnimationClip), motion.path, motion.name, AssetBundleManager.ePriority.Normal);
                        }

                        _initMotion = true;
                    }

                    caller.Finish(processes);
                }
            }, 
            null
        );

        // BGM
        processes.Register(
            (SerialProcess caller) => {
                Sound.BGM.LoadBGM("BGM_GBT");

                caller.Finish(processes);
            }, 
            null
        );

        // ファイル積み込み
        processes.Register(
            (SerialProcess caller) => {
                var characters = DataLoader.GetInstance().GetAllCharacters();
                var count = characters.Count;
                for (int index = 0; index < count; index++) {
                    var characterData = characters[index];

                    // Chip entries get no face textures, and an empty rewriter face name skips the
                    // second load.
                    if (!characterData.isChip) {
                        TextureManager.LoadPartyCharaFace(characterData.GetFaceFileName());
                        if (characterData.GetRewriterFaceFileName().Length > 0) {
                            TextureManager.LoadPartyCharaFace(characterData.GetRewriterFaceFileName());
                        }
                    }
                }

                // 書き換えの人物を追加
                var ids = MetaDataManager.GetInstance().GetPartyRewriterIds();
                foreach (var id in ids) {
                    // -1 marks an empty rewriter slot and is skipped.
                    if (id != -1) {
                        TextureManager.LoadPartyCharaFace(TextureManager.GetPartyCharaFaceFileName((int)id));    
                    }
                }

                // 背景、旗
                foreach (var name in GreatBattle.ResourceManager.GetInstance().AssetTextures) {
                    TextureManager.LoadTexture("Bundle/GreatBattle/Texture", name);
                }

                var pool = AssetRequestPool.GetInstance();

                // Drains the request pool with one load per entry; whichever completion finds the
                // pool empty and AssetBundleManager reporting all callbacks done finishes the
                // step.
                while (!pool.IsEmpty()) {
                    var data = pool.Pop();

                    // NOTE:残りコールバックはLoadingProgressの終了で待ってる。
                    AssetBundleManager.Instance.LoadRequest(
                        typeof(UnityEngine.GameObject),
                        data.path,
                        data.name,
                        AssetBundleManager.ePriority.Normal,
                        (object obj, AssetBundleManager.AssetInfo info) => {
                            // NOTE:全部のコールバックが返ってきたら end 
                            if (pool.IsEmpty() && AssetBundleManager.Instance.IsCallbackFinish()) {
                                caller.Finish(processes);
                            }
                        }
                    );
                }
            }, () => {
                // This delegate shows the main UI with the dice button hidden, hooks the player's
                // menu events to the handlers below and then invokes callback, which sets
                // _isInitialized.
                ViewManager.GetInstance().ShowGreatBattleMain();
                ViewManager.GetInstance().HideDiceButton();

                // もろもろの実行ボタンとの関連付け
                _player.OnRetired += Retire;
                _player.OnSuspended += Suspend;
                _player.OnWentToEditParty += EditParty;
                _player.OnWentToEditPartyRewriter += EditPartyRewriter;

                callback.Invoke();
            }
        );

        processes.Flush();
    }

    private void Retire()
    {
        End("GreatBattleResult");
    }

    private void Suspend()
    {
        Intermission();
    }

    /// <summary>
    /// GoToEditParty runs the teardown before the scene change, but the resume snapshot is kept, so
    /// a return reuses the phase list.
    /// </summary>
    private void EditParty()
    {
        TransitionManager.GetInstance().GoToEditParty();
        SequenceManager.ChangeSequence("Party", TransitionType.FadeWait);
    }

    private void EditPartyRewriter()
    {
        TransitionManager.GetInstance().GoToEditPartyRewriter();
        SequenceManager.ChangeSequence("Party", TransitionType.FadeWait);
    }

    /// <summary>
    /// Drops resume state and tears down battle and transition state before changing sequence; for
    /// "Map" it also sets the map to open in its GreatBattle mode. The resource cache is destroyed
    /// last, after the sequence change has been requested.
    /// </summary>
    private void End(string sceneName)
    {
        Clear();
        BattleManagerBridge.GetInstance().TearDown();
        TransitionManager.GetInstance().LeaveGreatBattle();

        if (sceneName == "Map") {
            SeqMap._currentMapType = MapType.GreatBattle;
        }

        SequenceManager.ChangeSequence(sceneName, TransitionType.FadeWait);

        if (ResourceCache.Exists()) {
            ResourceCache.Instance.ForceDestroy();
        }
    }

    private void SetUpBoard()
    {
        _board.Init();
        _touchReciever.SetBoard(_board);
    }

    private void SetUpPlayer()
    {
        _player.Init();
    }

    private void SetUpEnemies()
    {
        // Only squares with a non-zero enemy_id get an EnemySquare, set from the square's id and
        // cid.
        System.Collections.Generic.List<GreatBattle.MasterData.Square> squareData = GreatBattle.DataLoader.GetInstance().GetSquares();

        foreach (GreatBattle.MasterData.Square data in squareData)
        {
            // 通常は 0 のようで、　シナリオ上は　1～999 までのようです。（微妙に余りはありますが）
            if (data.enemy_id != 0)
            {
                EnemySquare enemy = new EnemySquare();
                enemy.SetData(data.id, data.cid);
                EnemySquarePool.GetInstance().Register(enemy);
            }
        }
    }

    /// <summary>
    /// Resuming reuses the saved phase objects with their branches intact, rebinds them to this
    /// instance's new board and player, and restarts at the saved SetupPhase rather than the phase
    /// that was current when the snapshot was taken.
    /// </summary>
    private void SetUpPhases()
    {
        if (_resumer != null) {
            _allPhases = _resumer.allPhases;

            foreach (var phase in _allPhases) {
                phase.SetBoard(_board);
                phase.SetPlayer(_player);
            }

            var setupPhase = _resumer.setupPhase;

            StartPhase(setupPhase);
        } else {
            // Fresh start: eleven phases are created, bound to board and player, and linked by
            // branch names; null is registered as the target of the branches that lead out of the
            // board flow.
            var mainPhase = new SetupPhase();
            var dicePhase = new PlayDicePhase();
            var forwardPhase = new ForwardPlayerPhase();
            var treasurePhase = new GetTreasurePhase();
            var randomEventPhase = new RandomEventPhase();
            var battlePhase = new PlayBattlePhase();
            var battleWinPhase = new BattleWinPhase();
            var branchPhase = new BranchPhase();
            var resultPhase = new ResultPhase();
            var emptySquarePhase = new EmptySquarePhase();
            var getDicePhase = new GetDicePhase();

            _allPhases.Add(mainPhase);
            _allPhases.Add(dicePhase);
            _allPhases.Add(forwardPhase);
            _allPhases.Add(treasurePhase);
            _allPhases.Add(randomEventPhase);
            _allPhases.Add(battlePhase);
            _allPhases.Add(battleWinPhase);
            _allPhases.Add(branchPhase);
            _allPhases.Add(resultPhase);
            _allPhases.Add(emptySquarePhase);
            _allPhases.Add(getDicePhase);

            foreach (var phase in _allPhases) {
                phase.SetBoard(_board);
                phase.SetPlayer(_player);
            }

            mainPhase.RegisterBranch("dice", dicePhase);
            mainPhase.RegisterBranch("battle", battlePhase);
            mainPhase.RegisterBranch("goal", resultPhase);

            // サイコロを振る
            dicePhase.RegisterBranch("click_dace", forwardPhase);
            dicePhase.RegisterBranch("click_back", null);
            dicePhase.RegisterBranch("click_party_edit", null);
            dicePhase.RegisterBranch("give_up", resultPhase);

            forwardPhase.RegisterBranch("stop_empty_square", emptySquarePhase);
            forwardPhase.RegisterBranch("stop_enemy_square", battlePhase);
            forwardPhase.RegisterBranch("stop_tresure_square", treasurePhase);
            forwardPhase.RegisterBranch("stop_branch_square", branchPhase);
            forwardPhase.RegisterBranch("stop_event_square", randomEventPhase);
            forwardPhase.RegisterBranch("stop_goal_square", resultPhase);
            forwardPhase.RegisterBranch("stop_dice_square", getDicePhase);


            treasurePhase.RegisterBranch("event", randomEventPhase);
            treasurePhase.RegisterBranch("enemy", battlePhase);
            treasurePhase.RegisterBranch("branch", branchPhase);
            treasurePhase.RegisterBranch("goal", resultPhase);
            treasurePhase.RegisterBranch("finish", dicePhase);

            // ランダムイベント
            randomEventPhase.RegisterBranch("move", forwardPhase);
            randomEventPhase.RegisterBranch("enemy", battlePhase);
            randomEventPhase.RegisterBranch("branch", branchPhase);
            randomEventPhase.RegisterBranch("goal", resultPhase);
            randomEventPhase.RegisterBranch("finish", dicePhase);

            // バトル
            battlePhase.RegisterBranch("battle_win", battleWinPhase);
            battlePhase.RegisterBranch("battle_none", dicePhase);
            battlePhase.RegisterBranch("give_up", resultPhase);
            battleWinPhase.RegisterBranch("branch", branchPhase);
            battleWinPhase.RegisterBranch("goal", resultPhase);
            battleWinPhase.RegisterBranch("next", dicePhase);

            // 分岐
            branchPhase.RegisterBranch("continue", forwardPhase);
            branchPhase.RegisterBranch("finish", dicePhase);

            // 終了
            resultPhase.RegisterBranch("finish", null);

            // 空マス
            emptySquarePhase.RegisterBranch("finish", dicePhase);

            // サイコロをもらうフェーズ
            getDicePhase.RegisterBranch("enemy", battlePhase);
            getDicePhase.RegisterBranch("branch", branchPhase);
            getDicePhase.RegisterBranch("goal", resultPhase);
            getDicePhase.RegisterBranch("finish", dicePhase);

            // A new game begins at the setup phase, whose branches lead to the dice, battle or
            // result phase.
            StartPhase(mainPhase);
        }
    }

    private void StartPhase(Phase phase)
    {
        // The phase becomes current before Init, so touch handlers and Update already see it while
        // it initializes.
        _currentPhase = phase;
        _currentPhase.Init();
        _currentPhase.RegisterEndCallback(EndPhase);
    }

    private void EndPhase()
    {
        // No current phase or no successor ends the scene for the map; otherwise the successor is
        // started in place of the current one.
        if (_currentPhase == null || _currentPhase.next == null) {
            End("Map");
        } else {
            StartPhase(_currentPhase.next);
        }
    }

    private void OnFingerDown(int fingerIndex, UnityEngine.Vector2 fingerPos)
    {
        if (_currentPhase == null) {
            return;
        }

        _currentPhase.OnFingerDown(fingerIndex, fingerPos);
    }

    private void OnFingerTap(int fingerIndex, UnityEngine.Vector2 fingerPos)
    {
        // Taps arriving before both cameras are set are ignored.
        if (ViewManager.GetInstance().Get2dCamera() == null || ViewManager.GetInstance().Get3dCamera() == null)
        {
            return;
        }

        if (_currentPhase == null) {
            return;
        }

        // The touch receiver's collider is disabled during the raycasts so it cannot intercept
        // them, and re-enabled before the phase is told of the tap.
        UnityEngine.Collider reciever = _touchReciever.GetComponent<UnityEngine.Collider>();
        reciever.enabled = false;
        UnityEngine.Ray GUIRay = ViewManager.GetInstance().Get2dCamera().ScreenPointToRay(fingerPos);
        UnityEngine.RaycastHit GUIHit;
        // A hit on the GUI or InfoWindow layers suppresses both the square touch and OnHitNothing,
        // but the phase still receives OnFingerTap below.
        int GUILayerMask = UnityEngine.LayerMask.GetMask("GUI", "InfoWindow");
        if(UnityEngine.Physics.Raycast(GUIRay, out GUIHit, float.MaxValue, GUILayerMask) == false)
        {
            bool bOnHit = false;
            UnityEngine.Ray squareRay = ViewManager.GetInstance().Get3dCamera().ScreenPointToRay(fingerPos);
            UnityEngine.RaycastHit squareHit;
            int layerMask = UnityEngine.LayerMask.GetMask("Default");

            // Only a Default-layer collider carrying a GreatBattleSquareView counts as a square
            // touch; any other hit is treated as hitting nothing.
            if (UnityEngine.Physics.Raycast(squareRay, out squareHit, float.MaxValue, layerMask))
            {
                UnityEngine.GameObject squareObj = squareHit.collider.gameObject;
                GreatBattleSquareView squareView = squareObj.GetComponent<GreatBattleSquareView>();
                if (squareView != null) {
                    squareView.OnTouch();
                    bOnHit = true;
                }
            }

            if(bOnHit == false)
            {
                _currentPhase.OnHitNothing();
            }
        }

        reciever.enabled = true;
        _currentPhase.OnFingerTap(fingerIndex, fingerPos);
    }

    /// <summary>
    /// タッチ可能か？
    /// </summary>
    public static bool IsTouchEnable(SeqGreatBattle seq)
    {
        // A null sequence reports touch as disabled.
        if (seq != null)
        {
            return seq.IsTouchEnableImpl();
        }

        return false;
    }

    /// <summary>
    /// タッチ可能か？
    /// </summary>
    public bool IsTouchEnableImpl()
    {
        if (_currentPhase != null)
        {
            // Exact type comparison, so subclasses of these phases do not match. Touch is enabled
            // in the dice phase when the dice button is enabled or the phase reports IsNoDice,
            // always in the branch phase, and in no other phase.
            System.Type phaseType = _currentPhase.GetType();

            if (phaseType == typeof(PlayDicePhase))
            {
                PlayDicePhase dicePhase = _currentPhase as PlayDicePhase;

                if (ViewManager.GetInstance().IsDiceButtonEnable() || dicePhase.IsNoDice)
                {
                    return true;
                }
            }
            else if (phaseType == typeof(BranchPhase))
            {
                return true;
            }
        }

        return false;
    }
}
