/*
 * Shows one board square and reacts to that square's events. Create builds a GameObject at the
 * square's x and y, adds this component and a box collider, and subscribes the view's handlers to
 * the square's events. Update waits until the square's x position is in view and then calls
 * SetupSquare. SetupSquare picks one visual kind by priority, and the lazy properties create only
 * the child prefabs that are asked for. Arrival, stop, pickup and touch handlers run short
 * position tweens and effects. The tweens share one _currentMove slot, and each step is chained
 * through that tween's completion callback.
 */
using UnityEngine;
using System.Collections;
using static GreatBattle.MasterData;
using System.Collections.Generic;

public class GreatBattleSquareView : BaseObject
{
    #region constant

    // お宝に進入点を避ける
    private const float AvoidDurationTreasure = 0.12f;
    /// <summary>
    /// Avoid moves the treasure back by this distance on local z and then forward by the same
    /// amount, so it ends where it started; each leg takes AvoidDurationTreasure seconds.
    /// </summary>
    private const float AvoidDistanceTreasure = 0.6f;

    // アイテムに進入点を避ける
    private const float AvoidDurationItem = 0.12f;
    /// <summary>
    /// Avoid moves event and dice items forward by this distance and then back, each leg taking
    /// AvoidDurationItem seconds.
    /// </summary>
    private const float AvoidDistanceItem = 0.6f;

    // お宝にプレイヤーが止まった時に前進
    private const float ComeFrontDurationTreasure = 0.2f;
    /// <summary>
    /// ComeFront moves the treasure forward by this distance over this time and leaves it there,
    /// with no return leg.
    /// </summary>
    private const float ComeFrontDistanceTreasure = 0.6f;

    // アイテムにプレイヤーが止まった時に前進
    private const float ComeFrontDurationItem = 0.12f;
    /// <summary>
    /// ComeFront moves event and dice items back by this distance in a single leg.
    /// </summary>
    private const float ComeFrontDistanceItem = 0.6f;

    #endregion

    #region enums

    /// <summary>
    /// Records which visual root is active. Event and Dice both map to the same _event root in
    /// GetTarget and differ only in the item placed under it.
    /// </summary>
    private enum Type
    {
        Empty,
        Event,
        Enemy,
        Start,
        Treasure,
        Branch,
        Disabled,
        Dice, // サイコロ
    }

    #endregion

    #region classes

    /// <summary>
    /// A linear tween of a transform's localPosition. Update calls Tick every frame while it is
    /// stored in _currentMove, and the one registered callback runs once the duration has passed.
    /// </summary>
    private class Move
    {
        public Transform _target;
        public Vector3 _distance;
        public float _duration;
        public Vector3 _originalPosition;

        private float _elaspedTime;
        private bool _isEnd;
        private System.Action _callback;

        public static Move Create(Transform target, Vector3 moveValue, float duration = 0.1f)
        {
            Move move = new Move();
            move.SetData(target, moveValue, duration);
            return move;
        }

        public void SetData(Transform target, Vector3 moveValue, float duration = 0.1f)
        {
            _target = target;
            _distance = moveValue;
            _duration = duration;
            // The start position is captured so the last frame can snap to start plus distance
            // instead of relying on the sum of per-frame steps.
            _originalPosition = target.localPosition;
        }

        /// <summary>
        /// Example: a distance of 0.6 over 0.12 s with 0.02 s frames moves 0.1 per frame. On the
        /// frame where the elapsed time reaches 0.12, the position is set exactly to start plus
        /// 0.6, _isEnd is set and the callback fires. Later ticks return at once.
        /// </summary>
        public void Tick(float delta)
        {
            if (_isEnd) { return; }

            _elaspedTime += delta;
            if (_elaspedTime >= _duration)
            {
                _target.localPosition = new Vector3(
                    _originalPosition.x + _distance.x,
                    _originalPosition.y + _distance.y,
                    _originalPosition.z + _distance.z);

                _isEnd = true;

                // _isEnd is already true when the callback runs, so a callback that puts a new
                // Move in _currentMove does not make this one run again.
                if (_callback != null)
                {
                    _callback();
                }
            }
            else
            {
                // Each frame moves the share of the total distance that delta is of the duration.
                Vector3 move = _distance * delta / _duration;
                _target.localPosition = new Vector3(
                    _target.localPosition.x + move.x,
                    _target.localPosition.y + move.y,
                    _target.localPosition.z + move.z);
            }
        }

        /// <summary>
        /// Keeps only one callback, so a later call replaces the earlier one. GotTreasure and
        /// GetItemImpl use this to swap a pending "clear _currentMove" for their effect playback.
        /// </summary>
        public void RegisterCallback(System.Action callback)
        {
            _callback = callback;
        }
    };

    #endregion

    #region private members

    /// <summary>
    /// The data square that drives this view. Its events are bound to this view's handlers in
    /// Initialize.
    /// </summary>
    private GreatBattle.Square _square;

    /// <summary>
    /// The visual root that is active now. Once it is set, later SetupSquare calls stop at the
    /// guard.
    /// </summary>
    private GameObject _currentVisual;
    /// <summary>
    /// The treasure body chosen by SetTreasure. Avoid, ComeFront and GotTreasure move this object.
    /// </summary>
    private GameObject _currentTreasure;
    /// <summary>
    /// The event or dice model created under the _event root. Avoid, ComeFront and GetItemImpl move
    /// it.
    /// </summary>
    private GameObject _currentItem;
    /// <summary>
    /// The balloon from ShowInfo, which HideInfo clears.
    /// </summary>
    private GreatBattleInfoBaloonView _currentBaloon;
    /// <summary>
    /// The balloon from ShowInfoInstantly; touching the enemy again hides it.
    /// </summary>
    private GreatBattleInfoBaloonView _currentInstantBaloon;
    /// <summary>
    /// The label view created by SetEvent or SetDice; Flatten destroys it.
    /// </summary>
    private GreatBattleSquareInfoView _info;
    private Type _currentType;
    private GameObject _destinationArrow;
    private GameObject _branchText;
    /// <summary>
    /// The single active tween. The last callback in each chain sets it back to null, which tells
    /// GotTreasure and GetItemImpl whether a tween is still running.
    /// </summary>
    private Move _currentMove;

    #endregion

    #region properties

    /// <summary>
    /// Each root property creates its prefab from the GreatBattleSquareResource singleton as a
    /// child of this object on first access and caches it, so a square only creates the visuals it
    /// uses.
    /// </summary>
    private GameObject _empty
    {
        get
        {
            if (__empty == null)
            {
                __empty = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._empty);
            }
            return __empty;
        }
    }
    private GameObject __empty = null;

    private GameObject _enemy
    {
        get
        {
            if (__enemy == null)
            {
                __enemy = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._enemy);
            }
            return __enemy;
        }
    }
    private GameObject __enemy = null;

    /// <summary>
    /// The enemy extension children are found by name under the enemy root, so reading one of them
    /// also creates the enemy root if it does not exist yet.
    /// </summary>
    private GameObject _enemyExtensionA
    {
        get
        {
            if (__enemyExtensionA == null)
            {
                __enemyExtensionA = _enemy.transform.FindChild("gbt_tile_extension_a").gameObject;
            }
            return __enemyExtensionA;
        }
    }
    private GameObject __enemyExtensionA = null;

    private GameObject _enemyExtensionB
    {
        get
        {
            if (__enemyExtensionB == null)
            {
                __enemyExtensionB = _enemy.transform.FindChild("gbt_tile_extension_b").gameObject;
            }
            return __enemyExtensionB;
        }
    }
    private GameObject __enemyExtensionB = null;

    private GameObject _enemyExtensionC
    {
        get
        {
            if (__enemyExtensionC == null)
            {
                __enemyExtensionC = _enemy.transform.FindChild("gbt_tile_extension_c").gameObject;
            }
            return __enemyExtensionC;
        }
    }
    private GameObject __enemyExtensionC = null;

    private GameObject _event
    {
        get
        {
            if (__event == null)
            {
                __event = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._event);
            }
            return __event;
        }
    }
    private GameObject __event = null;
    
    private GameObject _treasure
    {
        get
        {
            if (__treasure == null)
            {
                __treasure = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._treasure);
            }
            return __treasure;
        }
    }
    private GameObject __treasure = null;

    private GameObject _woodenTreasure
    {
        get
        {
            if (__woodenTreasure == null)
            {
                // The three treasure bodies are siblings under the "treasure" child. SetTreasure
                // turns on only the one that matches the treasure type.
                __woodenTreasure = _treasure.transform.FindChild("treasure").FindChild("gbt_treasure01_body").gameObject;
            }
            return __woodenTreasure;
        }
    }
    private GameObject __woodenTreasure = null;

    private GameObject _silverTreasure
    {
        get
        {
            if (__silverTreasure == null)
            {
                __silverTreasure = _treasure.transform.FindChild("treasure").FindChild("gbt_treasure02_body").gameObject;
            }
            return __silverTreasure;
        }
    }
    private GameObject __silverTreasure = null;

    private GameObject _goldTreasure
    {
        get
        {
            if (__goldTreasure == null)
            {
                __goldTreasure = _treasure.transform.FindChild("treasure").FindChild("gbt_treasure03_body").gameObject;
            }
            return __goldTreasure;
        }
    }
    private GameObject __goldTreasure = null;

    /// <summary>
    /// The effect player on the "treasure" child. GotTreasure uses it to play the pickup effect for
    /// the current type.
    /// </summary>
    private GreatBattle.SquareEffectView _treasureRoot
    {
        get
        {
            if (__treasureRoot == null)
            {
                __treasureRoot = _treasure.transform.FindChild("treasure").GetComponent<GreatBattle.SquareEffectView>();
            }
            return __treasureRoot;
        }
    }
    private GreatBattle.SquareEffectView __treasureRoot = null;

    private GameObject _treasureEffect
    {
        get
        {
            if (__treasureEffect == null)
            {
                __treasureEffect = _treasure.transform.FindChild("gbt_tile_treasure_star_a").gameObject;
            }
            return __treasureEffect;
        }
    }
    private GameObject __treasureEffect = null;

    /// <summary>
    /// The force-stop marker used while the square has not been stepped on; _forceStopInAct is the
    /// one used after it has been stepped on.
    /// </summary>
    private GameObject _forceStopAct
    {
        get
        {
            if (__forceStopAct == null)
            {
                __forceStopAct = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._forceStopAct);
            }
            return __forceStopAct;
        }
    }
    private GameObject __forceStopAct = null;

    private GameObject _forceStopInAct
    {
        get
        {
            if (__forceStopInAct == null)
            {
                __forceStopInAct = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._forceStopInAct);
            }
            return __forceStopInAct;
        }
    }
    private GameObject __forceStopInAct = null;

    private GameObject _start
    {
        get
        {
            if (__start == null)
            {
                __start = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._start);
            }
            return __start;
        }
    }
    private GameObject __start = null;

    private GameObject _goal
    {
        get
        {
            if (__goal == null)
            {
                __goal = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._goal);
            }
            return __goal;
        }
    }
    private GameObject __goal = null;

    private GameObject _goalBossAura
    {
        get
        {
            if (__goalBossAura == null)
            {
                __goalBossAura = _goal.transform.FindChild("gbt_tile_boss_aura_a").gameObject;
            }
            return __goalBossAura;
        }
    }
    private GameObject __goalBossAura = null;

    private GameObject _goalBossRing
    {
        get
        {
            if (__goalBossRing == null)
            {
                __goalBossRing = _goal.transform.FindChild("gbt_tile_boss_rings_a").gameObject;
            }
            return __goalBossRing;
        }
    }
    private GameObject __goalBossRing = null;
    
    private GameObject _branch
    {
        get
        {
            if (__branch == null)
            {
                __branch = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._branch);
            }
            return __branch;
        }
    }
    private GameObject __branch = null;

    private GameObject _disabled
    {
        get
        {
            if (__disabled == null)
            {
                __disabled = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._disabled);
            }
            return __disabled;
        }
    }
    private GameObject __disabled = null;

    /// <summary>
    /// The highlight for a square that can be chosen at a branch. Its activeSelf decides how
    /// OnTouch is handled, and ShowDestinationArrow attaches to it.
    /// </summary>
    private GameObject _selectable
    {
        get
        {
            if (__selectable == null)
            {
                __selectable = NGUITools.AddChild(cachedGameObject, SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._selectable);
            }
            return __selectable;
        }
    }
    private GameObject __selectable = null;

    #endregion

    #region public methods

    /// <summary>
    /// The square's x becomes local x and its y becomes local z, at height 0. No visual is built
    /// here; that waits for Update.
    /// </summary>
    public static GameObject Create(GameObject parent, GreatBattle.Square square)
    {
        GameObject obj = new GameObject("Square");
        Transform trans = obj.transform;
        trans.SetParent(parent.transform);
        trans.localPosition = new Vector3(square.x, 0.0f, square.y);
        trans.localScale = Vector3.one;

        GreatBattleSquareView view = obj.AddComponent<GreatBattleSquareView>();
        view.Initialize(square);

        // コライダ処理
        BoxCollider col = obj.AddComponent<BoxCollider>();
        col.isTrigger = false;
        col.center = new Vector3(0.0f, -0.2f, 0.0f);
        col.size = new Vector3(2.0f, 2.0f, 2.0f);

        return obj;
    }

    public void Initialize(GreatBattle.Square square)
    {
        _square = square;
        // Each event on the square is routed to the handler of the same role. The view relies on
        // these events for its changes of state after setup.
        _square.OnSetSelectable += new GreatBattle.Square.OnSetSelectableHnadler(SetSelectable);
        _square.OnSetDestination += new GreatBattle.Square.OnSetDestinationHnadler(ShowDestinationArrow);
        _square.OnSetBranch += new GreatBattle.Square.OnSetBranchHnadler(ShowBranchText);
        _square.OnShowInfo += new GreatBattle.Square.OnShowInfoHnadler(ShowInfo);
        _square.OnHideInfo += new GreatBattle.Square.OnHideInfoHnadler(HideInfo);
        _square.OnPlayerEntered += new GreatBattle.Square.OnPlayerEnteredHnadler(PlayerEntered);
        _square.OnPlayerStopped += new GreatBattle.Square.OnPlayerStoppedHnadler(PlayerStopped);
        _square.OnPlayerLeft += new GreatBattle.Square.OnPlayerLeftHnadler(PlayerLeft);
        _square.OnGotTreasure += new GreatBattle.Square.OnGotTreasureHnadler(GotTreasure);
        _square.OnGotEvent += new GreatBattle.Square.OnGotEventHnadler(GotEvent);
        _square.OnGotDice += new GreatBattle.Square.OnGotDiceHnadler(GotDice);
    }

    /// <summary>
    /// Enemy, event, treasure and dice only win while the square is unstepped. After that the order
    /// is start, branch, disabled and empty. Example: a stepped square with an enemyId and
    /// isStartPoint shows Start.
    /// </summary>
    public void SetupSquare()
    {
        if (_currentVisual != null || _square == null) { return; }

        bool isStepped = _square.IsStepped();

	    if (_square.enemyId != 0 && !isStepped)
        {
            SwitchSprite(Type.Enemy);
        }
        else if (_square.eventId != 0 && !isStepped)
        {
	        // If the event data is missing, SetEvent returns without switching, so _currentVisual
	        // stays null and the guard above does not stop later calls.
	        SetEvent();
        }
        else if (_square.treasureId != 0 && !isStepped)
        {
            SetTreasure();
        }
        else if (_square.diceNum > 0 && !isStepped)
        {
            SetDice();
        }
        else if (_square.isStartPoint)
        {
            SwitchSprite(Type.Start);
        }
        else if (_square.HasBranch())
        {
            SwitchSprite(Type.Branch);
        }
        else if (!_square.IsEnabled())
        {
            SwitchSprite(Type.Disabled);
        }
        else
        {
            SwitchSprite(Type.Empty);
        }

        // ゴール
        if (_square.IsGoal())
        {
            // The goal root is added on top of the chosen visual. Its boss aura and ring are shown
            // only while an enemy visual is active and the square is unstepped.
            _goal.SetActive(true);
            _goalBossAura.SetActive(IsEnemy() && !isStepped);
            _goalBossRing.SetActive(IsEnemy() && !isStepped);
            var metaDataManager = GreatBattle.MetaDataManager.GetInstance();
            var greatBattleId = metaDataManager.GetCurrentGreatBattleId();
            // The id is zero-padded to four digits, so id 12 gives "gbt_flag_0012".
            var assetName = string.Format("gbt_flag_{0:D4}", greatBattleId);
            StartCoroutine(CoCreateGoal(assetName));
        }
        // 強制停止マス
        else if (_square.isForceStop)
        {
            // A force-stop square shows one of two markers, depending on whether it has been
            // stepped on.
            if (isStepped)
            {
                _forceStopInAct.SetActive(true);
            }
            else
            {
                _forceStopAct.SetActive(true);
            }
        }

        // ラインマスに隙間が生まれてしまうので、隙間埋め用の四角配置
        // 本来はコライダユニットで埋めようと考えていたが、コライダユニットの使い方がよく分からなかったので断念。
        if (IsEmpty())
        {
            // Only the height changes, from 2.0 to 1.3; the width and depth set in Create stay.
            BoxCollider col = cachedGameObject.GetComponent<BoxCollider>();
            col.size = new Vector3(col.size.x, 1.3f, col.size.z);
        }

        CreateArrow();
    }

    /// <summary>
    /// Checks once per frame until the asset-bundle lookup returns a prefab, then plays the named
    /// flag effect as a child of this square.
    /// </summary>
    IEnumerator CoCreateGoal(string name)
    {
        while (true)
        {
            if (GreatBattle.ResourceManager.GetInstance().GetPrefabFromAssetBundle(name) != null)
            {
                break;
            }
            yield return null;
        }
        GreatBattle.ChildEffectView.PlayEffectFromAssetBundle(name, this.cachedGameObject);
    }

    /// <summary>
    /// Draws one arrow toward each next square. The arrow is parented to the board, which is this
    /// square's parent, and placed at the midpoint between the two squares at height -0.48.
    /// </summary>
    void CreateArrow()
    {
        string arrowName = GreatBattle.ResourceManager.Effect.SquareArrow;

        GameObject prefab = GreatBattle.ResourceManager.GetInstance().GetEffect(arrowName);

        foreach (var nextSquare in _square.GetNextAll())
        {
            GreatBattle.Square current = _square;
            GreatBattle.Square next = nextSquare;

            GameObject obj = Object.Instantiate(prefab) as GameObject;
            Transform trans = obj.transform;
            trans.parent = this.cachedTransform.parent;
            trans.localPosition = new Vector3((current.x + next.x) / 2f, -0.48f, (current.y + next.y) / 2f);

            // 矢印の向きを計算
            float arctan = Mathf.Atan2(next.y - current.y, next.x - current.x);
            float r = arctan * 180f / Mathf.PI;
            trans.localRotation = Quaternion.Euler(0f, 180f + r, 0f);

            // 矢印の長さを計算
            float sqrDistance = (next.x - current.x) * (next.x - current.x) + (next.y - current.y) * (next.y - current.y);
            float dist = Mathf.Sqrt(sqrDistance);
            trans.localScale = new Vector3(dist, 1, 0.5f);
            MeshRenderer meshRenderer = trans.GetComponentInChildren<MeshRenderer>();
            if (meshRenderer != null)
            {
                // Matching the texture scale to the length makes the pattern repeat instead of
                // stretch. In Unity, reading .material gives this renderer its own material
                // instance.
                meshRenderer.material.mainTextureScale = new Vector2(1f, dist);
            }
        }
    }

    /// <summary>
    /// Setup is put off until the square's x position is in view. SetupSquare is called again on
    /// every in-view frame and returns early once a visual exists.
    /// </summary>
    private void Update()
    {
        if (GreatBattle.ViewManager.IsInView(this.cachedTransform.position.x))
        {
            SetupSquare();
        }

        if (_currentMove != null)
        {
            _currentMove.Tick(Time.deltaTime);
        }
    }

    public void Pause()
    {
    }

    public void Resume()
    {
    }

    /// <summary>
    /// Tweens the treasure or item out and back in two legs. The first leg's callback starts the
    /// second, and the second leg's callback clears _currentMove.
    /// </summary>
    public void Avoid()
    {
        if (_currentType == Type.Treasure)
        {
            // 一度後ろに下げて、前に飛び出す演出
            _currentMove = Move.Create(_currentTreasure.transform, new Vector3(0.0f, 0.0f, -AvoidDistanceTreasure), AvoidDurationTreasure);
            _currentMove.RegisterCallback(() => {
                _currentMove = Move.Create(_currentTreasure.transform, new Vector3(0.0f, 0.0f, AvoidDistanceTreasure), AvoidDurationTreasure);
                _currentMove.RegisterCallback(() => { _currentMove = null; });
            });
        }
        else if (_currentType == Type.Event || _currentType == Type.Dice)
        {
            // 一度前に出して、後ろへ下がる演出
            _currentMove = Move.Create(_currentItem.transform, new Vector3(0.0f, 0.0f, AvoidDistanceItem), AvoidDurationItem);
            _currentMove.RegisterCallback(() => {
                _currentMove = Move.Create(_currentItem.transform, new Vector3(0.0f, 0.0f, -AvoidDistanceItem), AvoidDurationItem);
                _currentMove.RegisterCallback(() => { _currentMove = null; });
            });
        }
        else if (IsEnemy())
        {
            // Enemyの場合は吹き出しの挙動で対応
            GreatBattle.ViewManager.GetInstance().EnemyAvoid();
        }
    }

    /// <summary>
    /// A single leg. The treasure moves forward and stays, while items move back. The callback
    /// clears _currentMove so a later pickup can tell that no tween is running.
    /// </summary>
    public void ComeFront()
    {
        if (_currentType == Type.Treasure)
        {
            // 前に出す演出
            _currentMove = Move.Create(_currentTreasure.transform, new Vector3(0.0f, 0.0f, ComeFrontDistanceTreasure), ComeFrontDurationTreasure);
            _currentMove.RegisterCallback(() => { _currentMove = null; });
        }
        else if (_currentType == Type.Event || _currentType == Type.Dice)
        {
            // 最初の位置に戻す演出
            _currentMove = Move.Create(
                _currentItem.transform, 
                new Vector3(0.0f, 0.0f, -ComeFrontDistanceItem), 
                ComeFrontDurationItem);
            _currentMove.RegisterCallback(() => { _currentMove = null; });
        }
    }

    /// <summary>
    /// Hides the active visual rather than destroying it and shows the empty root. The label view
    /// is destroyed.
    /// </summary>
    public void Flatten()
    {
        SwitchSprite(Type.Empty);
        if (_info != null)
        {
            WcUtil.SafeDestroyGameObject(ref _info);
        }
    }

    /// <summary>
    /// Turning selection off also removes the destination arrow and any regular balloon.
    /// </summary>
    public void SetSelectable(bool selectable)
    {
        _selectable.SetActive(selectable);
        if (!selectable)
        {
            HideDestinationArrow();
            if (_currentBaloon != null)
            {
                HideInfo();
            }
        }
    }

    public void ShowEnemyInitialField()
    {
        _enemyExtensionA.SetActive(true);
    }

    public void ShowEnemyField()
    {
        _enemyExtensionB.SetActive(true);
    }

    public void ShowDestinationArrow()
    {
        // Setting transform.parent keeps the world pose, so the prefab's local position and scale
        // are saved and put back to place the arrow relative to _selectable.
        _destinationArrow = Object.Instantiate(GreatBattle.ResourceManager.GetInstance().GetEffect(GreatBattle.ResourceManager.Effect.BranchArrow)) as GameObject;
        
        Vector3 arrowPos = _destinationArrow.transform.localPosition;
        Vector3 arrowScale = _destinationArrow.transform.localScale;
        _destinationArrow.transform.parent = _selectable.transform;
        _destinationArrow.transform.localPosition = arrowPos;
        _destinationArrow.transform.localScale = arrowScale;
    }

    public void HideDestinationArrow()
    {
        if (_destinationArrow == null) { return; }
        Object.Destroy(_destinationArrow);
        _destinationArrow = null;
    }

    public void ShowBranchText()
    {
        // Guarded so only one branch label exists. The label is attached to _currentVisual, so it
        // needs a visual to have been set up already.
        if (_branchText != null) { return; }

        _branchText = Object.Instantiate(GreatBattle.ResourceManager.GetInstance().GetEffect(GreatBattle.ResourceManager.Effect.BranchText)) as GameObject;

        Vector3 branchPos = _branchText.transform.localPosition;
        Vector3 branchScale = _branchText.transform.localScale;
        _branchText.transform.parent = _currentVisual.transform;
        _branchText.transform.localPosition = branchPos;
        _branchText.transform.localScale = branchScale;
    }

    public void HideBranchText()
    {
        if (_branchText == null) { return; }
        Object.Destroy(_branchText);
        _branchText = null;
    }

    /// <summary>
    /// Runs when a player passes over the square. It plays the landing effect and moves the
    /// contents aside.
    /// </summary>
    public void PlayerEntered()
    {
        GreatBattle.ChildEffectView.PlayEffect(GreatBattle.ResourceManager.Effect.MoveLanding, this.cachedGameObject);

        Avoid();
    }

    /// <summary>
    /// Runs when a player stops on the square. It plays the landing effect, shows the first enemy
    /// field if an enemy is active, and brings the contents forward.
    /// </summary>
    public void PlayerStopped()
    {
        GreatBattle.ChildEffectView.PlayEffect(GreatBattle.ResourceManager.Effect.MoveLanding, this.cachedGameObject);

        if (IsEnemy())
        {
            ShowEnemyInitialField();
        }

        ComeFront();
    }

    /// <summary>
    /// If either enemy field is showing, extension C is turned on before A and B are hidden.
    /// Reading these properties creates the enemy root even on squares without an enemy.
    /// </summary>
    public void PlayerLeft()
    {
        if (_enemyExtensionA.activeSelf || _enemyExtensionB.activeSelf)
        {
            _enemyExtensionC.SetActive(true);
        }
        _enemyExtensionA.SetActive(false);
        _enemyExtensionB.SetActive(false);

        HideBranchText();
    }

    /// <summary>
    /// Shows the treasure again if the square was changed to another visual. The pickup effect is
    /// timed to the current tween, and the callback is called when the effect finishes.
    /// </summary>
    public void GotTreasure(System.Action callback)
    {
        // お金に取得した時に、「お宝の取得ポイントが空きマスになる」という仕様対応用
        // GreatBattle.ViewManager.SetSquare()を呼ぶと、Squareが再配置されてしまい、
        // 元Squareの参照が新Squareに移行したりするなど、Squareを削除するだけでは動かなくなってしまう。
        // また、データ削除の様式もView都合で動かす都合上、Viewから消さなければならない。
        // あまりStateとViewのリンクを挟みたくないのですが、ここはご容認を。
        if (_currentType != Type.Treasure && _square.treasureId != 0)
        {
            SetTreasure();
        }

        // Attaches the effect player to the chosen treasure body before the effect plays.
        _treasureRoot.SetParent(this._currentTreasure);

        System.Action playEffect = () => {
            string name = "gbt_get_treasure";

            // The effect name depends on the treasure type. Any other value keeps the plain
            // "gbt_get_treasure" default.
            switch (_square.treasureType)
            {
                case TreasureType.Normal: name = "gbt_get_treasure"; break;
                case TreasureType.Silver: name = "gbt_get_treasure_silver"; break;
                case TreasureType.Gold: name = "gbt_get_treasure_gold"; break;
            }

            _treasureRoot.Play(name, delegate () {
                callback();
            });
        };

        // If a tween is running, its callback is replaced, so the effect plays when the tween
        // ends. Otherwise the treasure is pushed forward by the avoid distance right away and the
        // effect plays at once.
        if (_currentMove != null)
        {
            _currentMove.RegisterCallback(() =>
            {
                playEffect();
                _currentMove = null;
            });
        }
        else
        {
            _currentTreasure.transform.localPosition += new Vector3(0.0f, 0.0f, AvoidDistanceTreasure);
            playEffect();
        }
    }

    public void GotEvent(System.Action callback)
    {
        // Only TokenGrant events take the lift-up path, which flattens the square without the
        // vanish animation.
        GreatBattle.MasterData.Event evtData = DataManager.greatBattle.GetEvent(_square.eventId);
        bool liftUp = evtData.type == "TokenGrant";

        GetItemImpl(liftUp, callback);
    }

    public void GotDice(System.Action callback)
    {
        GetItemImpl(false, callback);
    }

    /// <summary>
    /// On lift-up, the square is flattened and the callback is called straight away. Otherwise a
    /// vanish animation is attached to the item and played, and the square is flattened and the
    /// callback called when it finishes. The timing against _currentMove follows GotTreasure.
    /// </summary>
    private void GetItemImpl(bool liftUp, System.Action callback)
    {
        System.Action playEffect = () =>
        {
            if (liftUp)
            {
                GreatBattle.ViewManager.GetInstance().FlattenSquare(_square);
                callback();
            }
            else
            {
                string assetName = GreatBattle.ResourceManager.Effect.EventGetVanish;
                var effectView = _currentItem.AddComponent<GreatBattle.SquareEffectView>();
                var anim = _currentItem.AddComponent<Animation>();
                // The clip is loaded from Resources under the effect name and added to the
                // Animation under that same name, which is the name passed to Play below.
                AnimationClip animClip = UnityEngine.Resources.Load("Effect_WC/Animation/GreatBattle/" + assetName) as AnimationClip;
                anim.AddClip(animClip, assetName);
                effectView.Play(assetName, () =>
                {
                    GreatBattle.ViewManager.GetInstance().FlattenSquare(_square);
                    callback();
                });
            }
        };

        if (_currentMove != null)
        {
            _currentMove.RegisterCallback(() => {
                playEffect();
                _currentMove = null;
            });
        }
        else
        {
            _currentItem.transform.localPosition += new Vector3(0.0f, 0.0f, AvoidDistanceItem);
            playEffect();
        }
    }

    /// <summary>
    /// Does nothing while a regular balloon is open or when the message is empty. Otherwise it
    /// opens the separate instant balloon.
    /// </summary>
    public void ShowInfoInstantly()
    {
        if (_currentBaloon != null)
        {
            return;
        }

        var infoMessage = _square.infoMessage;
        if (infoMessage.Length == 0)
        {
            return;
        }

        _currentInstantBaloon = GreatBattleInfoBaloonView.Create().SetText(infoMessage).SetParent(this.cachedGameObject);
        _currentInstantBaloon.ShowInstantly();
    }

    /// <summary>
    /// An empty message shows nothing. Any open balloon is hidden before the new one is shown, so
    /// at most one regular balloon is open.
    /// </summary>
    public void ShowInfo()
    {
        var infoMessage = _square.infoMessage;
        if (infoMessage.Length == 0)
        {
            return;
        }

        if (_currentBaloon != null)
        {
            HideInfo();
        }

        _currentBaloon = GreatBattleInfoBaloonView.Create().SetText(infoMessage).SetParent(this.cachedGameObject);
        _currentBaloon.Show();
    }

    public void HideInfo()
    {
        if (_currentBaloon != null)
        {
            _currentBaloon.Hide();
        }
        _currentBaloon = null;
    }

    /// <summary>
    /// A selectable highlight takes priority: a touch on a selectable enemy square counts as
    /// choosing the branch.
    /// </summary>
    public void OnTouch()
    {
        if (_selectable.activeSelf)
        {
            OnTouchBranch();
        }
        else if (IsEnemy())
        {
            OnTouchEnemy();
        }
    }

    private void OnTouchBranch()
    {
        _square.Select();
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    /// <summary>
    /// Toggles the instant balloon. Opening it also requires that IsTouchEnable accepts the scene's
    /// SeqGreatBattle instance.
    /// </summary>
    private void OnTouchEnemy()
    {
        if (_currentInstantBaloon == null)
        {
            var seqGreatBattle = FindObjectOfType<SeqGreatBattle>();
            if (SeqGreatBattle.IsTouchEnable(seqGreatBattle))
            {
                ShowInfoInstantly();
            }
        }
        else
        {
            _currentInstantBaloon.Hide();
            _currentInstantBaloon = null;
        }            
    }

    #endregion

    #region private methods

    /// <summary>
    /// Only the Normal type hides the star effect; Silver and Gold keep it as the prefab has it.
    /// Any other type leaves _currentTreasure unchanged.
    /// </summary>
    private void SetTreasure()
    {
        SwitchSprite(Type.Treasure);

        switch (_square.treasureType)
        {
            case TreasureType.Normal:
                _currentTreasure = _woodenTreasure;
                _treasureEffect.SetActive(false);
                break;

            case TreasureType.Silver:
                _currentTreasure = _silverTreasure;
                break;
            
            case TreasureType.Gold:
                _currentTreasure = _goldTreasure;
                break;
      }

        if (_currentTreasure != null)
        {
            _currentTreasure.SetActive(true);
        }
    }

    private void SetEvent()
    {
        GreatBattle.MasterData.Event evt = DataManager.greatBattle.GetEvent(_square.eventId);
        if (evt == null)
        {
            return;
        }

        SwitchSprite(Type.Event);

        GameObject eventVisual = null;
        // Odds of 1.5 or more choose the large model: 2.0 gives L and 1.2 gives S.
        bool odds = evt.odds >= 1.5f;
        float yPosition = 0.0f;
        switch (evt.type)
        {
            case "Hp":
                eventVisual = (odds) ? 
                    SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventHealL : 
                    SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventHealS;
                // Heal and star models are raised to y 1.0. The token model stays at 0.
                yPosition = 1.0f;
                _info = GreatBattleSquareInfoView.Create(GreatBattle.ResourceManager.Prefab.SquareHeal);
                _info.Initialize(this, "HP回復");
                break;
            case "RevenantParam":
                eventVisual = (odds) ? 
                    SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventStarL : 
                    SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventStarS;
                yPosition = 1.0f;
                string abilityName = string.Empty;
                abilityParameter param = DataManager.ability.GetAbility(evt.value);
                if (param != null)
                {
                    abilityName = param.name;
                }
                _info = GreatBattleSquareInfoView.Create(GreatBattle.ResourceManager.Prefab.SquareAbility);
                _info.Initialize(this, abilityName);
                break;
            case "TokenGrant":
                eventVisual = SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventToken;

                var greatBattleId = GreatBattle.MetaDataManager.GetInstance().GetCurrentGreatBattleId();
                var lastResponse = GreatBattle.MetaDataManager.GetInstance().lastResponse;

                // The token count shown depends on the current great battle id and the current
                // battle level from the last response.
                int token =_square.GetToken(greatBattleId, lastResponse.battle_lv_current);
                _info = GreatBattleSquareInfoView.Create(GreatBattle.ResourceManager.Prefab.SquareToken);
                _info.Initialize(this, token.ToString());
                break;
        }

        // An unknown event type still switches to the Event visual but creates no item and no
        // label.
        if (eventVisual != null)
        {
            _currentItem = NGUITools.AddChild(_event, eventVisual);
            _currentItem.transform.SetLocalPositionY(yPosition);
        }
    }

    private void SetDice()
    {
        SwitchSprite(Type.Dice);

        GameObject diceVisual = null;
        // Only counts 1 to 5 have a model. Any other count creates no item, but the label is still
        // made from the number.
        switch (_square.diceNum)
        {
            case 1: diceVisual = SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventDice1; break;
            case 2: diceVisual = SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventDice2; break;
            case 3: diceVisual = SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventDice3; break;
            case 4: diceVisual = SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventDice4; break;
            case 5: diceVisual = SingletonMonoBehaviour<GreatBattleSquareResource>.Instance._eventDice5; break;
        }

        if (diceVisual != null)
        {
            _currentItem = NGUITools.AddChild(_event, diceVisual);
            _currentItem.transform.SetLocalPositionY(1.0f);
        }

        _info = GreatBattleSquareInfoView.Create(GreatBattle.ResourceManager.Prefab.SquareDice);
        _info.Initialize(this, "サイコロ＋" + _square.diceNum.ToString());
    }

    // スプライト、表示テクスチャを切り替える
    private void SwitchSprite(Type type)
    {
        // The previous root is only deactivated, so switching back to it later reuses the same
        // instance. _currentType is set even when GetTarget returns null.
        if (_currentVisual != null)
        {
            _currentVisual.SetActive(false);
        }

        _currentVisual = GetTarget(type);
        if (_currentVisual != null)
        {
            _currentVisual.SetActive(true);
        }

        _currentType = type;
    }

    /// <summary>
    /// Reading each property creates that root if needed, and Event and Dice share one root.
    /// </summary>
    private GameObject GetTarget(Type type)
    {
        switch (type)
        {
            case Type.Empty: return _empty;
            case Type.Event: return _event;
            case Type.Dice: return _event;
            case Type.Enemy: return _enemy;
            case Type.Start: return _start;
            case Type.Treasure: return _treasure;
            case Type.Branch: return _branch;
            case Type.Disabled: return _disabled;
            default: break;
        }
        return null;
    }

    private bool IsEmpty()
    {
        // Returns false if the empty root was never created, then compares the active type.
        if (hasEmpty == false) { return false; }
        return (_currentType == Type.Empty);
    }

    private bool IsEnemy()
    {
        if (hasEnemy == false) { return false; }
        return (_currentType == Type.Enemy);
    }

    private bool IsBranch()
    {
        if (hasBranch == false) { return false; }
        return (_currentType == Type.Branch);
    }

    #endregion

    #region internal processes

    /// <summary>
    /// These read the backing fields directly, so checking whether a root exists does not create it
    /// through the lazy property.
    /// </summary>
    private bool hasEmpty { get { return (__empty != null); } }
    private bool hasEnemy { get { return (__enemy != null); } }
    private bool hasBranch { get { return (__branch != null); } }

    #endregion
}
