/*
 * Lazily created singleton that holds the scene objects of the board-game battle screen: cameras,
 * map root, UI root and the front and dice screens. It also keeps lookups keyed by ID for the
 * square and enemy GameObjects placed on the map. The setters and AttachSquare, AttachPlayer and
 * AttachEnemy must run before ShowGreatBattleMain. ShowGreatBattleMain creates the main UI, which
 * most later methods reach through GetComponent<GreatBattleMainView>. Enemy lookups use the
 * player's current square ID. ClearInstance tears down the main view and the enemy pieces, then
 * drops the singleton.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
    public class ViewManager
    {
        /// <summary>
        /// Added to a point's y when focusing and subtracted when zooming. Example: FocusPoint((3,
        /// 2)) targets (3, 3), and ZoomPoint((3, 2)) targets (3, 1).
        /// </summary>
        const float MAP_OFFSET_Z = 1.0f;

        private Camera _3dCamera;
        private Camera _2dCamera;
        private Camera _frontCamera;
        private GameObject _frontScreen;
        private GameObject _diceScreen;
        private GameObject[] _blackLayers;
        private Board _board;
        private Player _player;

        private GameObject _uiRoot;
        private GameObject _map;
        private GameObject _battleMain;
        /// <summary>
        /// Maps an effect name to its live effect; a null value means the effect ended or was
        /// cleared, and the key is kept.
        /// </summary>
        protected Dictionary<string, ChildEffectView> _playerEffects = new Dictionary<string, ChildEffectView>();
        /// <summary>
        /// Effects started by AddEnemiesEffect, so ClearEnemiesEffect can destroy them together.
        /// </summary>
        private List<ChildEffectView> _enemiesEffects = new List<ChildEffectView>();
        /// <summary>
        /// Keyed by Square.id, and _enemyObjects uses the same key, so an enemy piece is found by
        /// the ID of the square it stands on.
        /// </summary>
        private Dictionary<int, GameObject> _squareObjects = new Dictionary<int, GameObject>();
        private GameObject _playerObject;
        /// <summary>
        /// Holds every piece made by AttachPlayer and AttachEnemy; ShowGreatBattleMain initializes
        /// the ones present at that moment.
        /// </summary>
        private List<GameObject> _pieceObjects = new List<GameObject>();
        private Dictionary<int, GameObject> _enemyObjects = new Dictionary<int, GameObject>();

        /// <summary>
        /// Handed to the token reward and battle level effects when they are shown; a later
        /// registration replaces the earlier one.
        /// </summary>
        private Action _onTokenRewardEffectFinished;
        private Action _onBattleLevelEffectFinished;

        /// <summary>
        /// Private, so the only instance comes from GetInstance.
        /// </summary>
        private ViewManager()
        {

        }

        static ViewManager _instance = null;
        public static ViewManager GetInstance()
        {
            // Created on the first call; the same object is returned until ClearInstance drops it.
            if (_instance == null) {
                _instance = new ViewManager();
            }
            return _instance;
        }

        public static void ClearInstance()
        {
            // TearDown runs before the reference is dropped, so the main view and enemy pieces are
            // released; the next GetInstance builds a new, empty manager.
            _instance.TearDown();
            _instance = null;
        }

        public void SetBG(GameObject goBG)
        {
            // Reparents under the map's child named BackGround, and passing false keeps the
            // background's local transform values.
            goBG.transform.SetParent(_map.transform.FindChild("BackGround"), false);
        }

        public void Set3dCamera(Camera camera)
        {
            _3dCamera = camera;
        }

        public Camera Get3dCamera()
        {
            return _3dCamera;
        }

        public void Set2dCamera(Camera camera)
        {
            _2dCamera = camera;
        }

        public Camera Get2dCamera()
        {
            return _2dCamera;
        }

        public void SetFrontCamera(Camera camera)
        {
            _frontCamera = camera;
        }

        public Camera GetFrontCamera()
        {
            return _frontCamera;
        }

        public void SetFrontScreen(GameObject frontScreen)
        {
            _frontScreen = frontScreen;
        }

        public void SetDiceScreen(GameObject diceScreen)
        {
            _diceScreen = diceScreen;
        }

        public void SetBlackLayer(GameObject[] blackLayers)
        {
            _blackLayers = blackLayers;
        }

        public void TearDown()
        {
            // Only the main view's teardown and the enemy pieces are handled here; _enemyObjects
            // is the only lookup that gets cleared.
            if (_battleMain != null && _battleMain.GetComponent<GreatBattleMainView>() != null) {
                _battleMain.GetComponent<GreatBattleMainView>().TearDown();
            }
            foreach (var pair in _enemyObjects) {
                if (pair.Value != null) {
                    GameObject.Destroy(pair.Value);
                }
            }
            _enemyObjects.Clear();
        }

        public void ShowBlackLayer()
        {
            // SetBlackLayer must have been called first, and all layers switch together.
            foreach (var blackLayer in _blackLayers) {
                blackLayer.SetActive(true);
            }
        }

        public void HideBlackLayer()
        {
            foreach (var blackLayer in _blackLayers) {
                blackLayer.SetActive(false);
            }
        }

        public void Pause()
        {
            // Skips entries whose object was destroyed or that have no GreatBattleSquareView;
            // Resume follows the same rules.
            foreach (var pair in _squareObjects) {
                if (pair.Value == null) {
                    continue;
                }
                GreatBattleSquareView squareView = pair.Value.GetComponent<GreatBattleSquareView>();
                if (squareView == null) {
                    continue;
                }
                squareView.Pause();
            }
        }

        public void Resume()
        {
            foreach (var pair in _squareObjects) {
                if (pair.Value == null) {
                    continue;
                }
                GreatBattleSquareView squareView = pair.Value.GetComponent<GreatBattleSquareView>();
                if (squareView == null) {
                    continue;
                }
                squareView.Resume();
            }
        }

        public void SetBoard(Board board)
        {
            _board = board;
        }

        public void SetPlayer(Player player)
        {
            _player = player;
        }

        public void SetUIRoot(GameObject uiRoot)
        {
            _uiRoot = uiRoot;
        }

        public void SetMapRoot(GameObject map)
        {
            _map = map;
        }

        public GameObject GetUIRoot()
        {
            return _uiRoot;
        }

        public void ShowGreatBattleMain()
        {
            // Every later call that goes through _battleMain depends on this object; only a few of
            // those methods check it for null.
            _battleMain = NGUITools.AddChild(_uiRoot, ResourceManager.GetInstance().GetPrefabFromResouces(ResourceManager.Prefab.MainUI));
            GreatBattleMainView greatBattleMainView = _battleMain.GetComponent<GreatBattleMainView>();
            greatBattleMainView.SetBoard(_board);
            greatBattleMainView.SetPlayer(_player);
            greatBattleMainView.Initialize();

            _map.GetComponent<GreatBattleMapView>().SetBoard(_board);

            // Only pieces attached before this call are initialized here.
            foreach (GameObject piece in _pieceObjects) {
                piece.GetComponent<GreatBattlePieceView>().Initialized();
            }

            // Each field of view is recomputed from its current value by
            // GlobalUtil.GetResolvedFOV.
            _3dCamera.fieldOfView = GlobalUtil.GetResolvedFOV(_3dCamera.fieldOfView);
            _frontCamera.fieldOfView = GlobalUtil.GetResolvedFOV(_frontCamera.fieldOfView);
        }

        public void ShowGreatBattleMainUI()
        {
            // Returns quietly before ShowGreatBattleMain has run.
            if (_battleMain == null) {
                return;
            }
            _battleMain.GetComponent<GreatBattleMainView>().ShowUI();
        }

        public void HideGreatBattleMainUI()
        {
            if (_battleMain == null) {
                return;
            }
            _battleMain.GetComponent<GreatBattleMainView>().HideUI();
        }

        public void FocusPoint(Vector2 point, float duration, Action callback = null)
        {
            if (_map == null) {
                return;
            }
            _map.GetComponent<GreatBattleMapView>().FocusPoint(new Vector2(point.x, point.y + MAP_OFFSET_Z), duration, callback);
        }

        public void ZoomPoint(Vector2 point, float duration)
        {
            if (_map == null) {
                return;
            }
            _map.GetComponent<GreatBattleMapView>().ZoomPoint(new Vector2(point.x, point.y - MAP_OFFSET_Z), duration);
        }

        public void ShowDiceButton()
        {
            // Like most forwarding methods below, this uses _battleMain without a null check, so
            // ShowGreatBattleMain must have run.
            _battleMain.GetComponent<GreatBattleMainView>().ShowDiceButton();
        }

        public void HideDiceButton()
        {
            _battleMain.GetComponent<GreatBattleMainView>().HideDiceButton();
        }

        public bool IsDiceButtonEnable()
        {
            if (_battleMain == null) {
                // Reports false rather than failing when the main UI does not exist yet.
                return false;
            }
            return _battleMain.GetComponent<GreatBattleMainView>().IsDiceButtonEnable();
        }

        public void SetDiceButtonEnable(bool enable)
        {
            _battleMain.GetComponent<GreatBattleMainView>().SetDiceButtonEnable(enable);
        }

        public void SetItemButtonEnable(bool enable)
        {
            _battleMain.GetComponent<GreatBattleMainView>().SetItemButtonEnable(enable);
        }

        public void SetMapHintsEnable(bool enable, float waitTime = 0f)
        {
            _battleMain.GetComponent<GreatBattleMainView>().SetMapHintsEnable(enable, waitTime);
        }

        public void DiceGetEffect()
        {
            _battleMain.GetComponent<GreatBattleMainView>().DiceGetEffect();
        }

        public void ItemGetEffect()
        {
            _battleMain.GetComponent<GreatBattleMainView>().ItemGetEffect();
        }

        public void ShowBattleEncountView()
        {
            _battleMain.GetComponent<GreatBattleMainView>().ShowBattleEncountView();
        }

        public void RegisterBattleStartCallback(Action callback)
        {
            _battleMain.GetComponent<GreatBattleMainView>().RegisterBattleStartCallback(callback);
        }

        public void UpdateBattleEncountInfo(Enemy enemy)
        {
            _battleMain.GetComponent<GreatBattleMainView>().UpdateBattleEncountInfo(enemy);
        }

        public void HideBattleEncountView()
        {
            _battleMain.GetComponent<GreatBattleMainView>().HideBattleEncountView();
        }

        public void ShowTokenRewardEffect()
        {
            MetaDataManager.ResponseDataTokenReward tokenReward = MetaDataManager.GetInstance().GetTokenReward();
            if (tokenReward != null) {
                // The view is added only when MetaDataManager holds a token reward, and it gets
                // the last registered finish callback.
                AddModalView(GreatBattleGetTokenRewardView.Create(tokenReward, _onTokenRewardEffectFinished).gameObject);
            }
        }

        public void RegisterTokenEffectFinishedCallback(Action callback)
        {
            // Replaces any earlier callback; ShowTokenRewardEffect reads it when it creates the
            // view.
            _onTokenRewardEffectFinished = callback;
        }

        /// <summary>
        /// Redraws the level badge of the main UI from the player's level.
        /// </summary>
        public void UpdateBattleLevel()
        {
            // Searches the main UI's children, so the level view does not need to sit on the root
            // object.
            _battleMain.GetComponentInChildren<GreatBattleLevelView>().InitializeBattleLevel();
        }

        /// <summary>
        /// Plays the level-up effect; the callback registered last runs when it ends.
        /// </summary>
        public void ShowBattleLevelRewardEffect()
        {
            // Instantiate makes a new copy on each call, so every level-up adds its own effect
            // object.
            GameObject effect = GameObject.Instantiate(ResourceManager.GetInstance().GetPrefabFromResouces(ResourceManager.Prefab.BattleLevelEffect)) as GameObject;
            AddModalView(effect);
            effect.GetComponent<GreatBattleLevelEffectView>().Play(true, _onBattleLevelEffectFinished);
        }

        public void RegisterBattleLevelEffectFinishedCallback(Action callback)
        {
            _onBattleLevelEffectFinished = callback;
        }

        public void AddModalView(GameObject modalView)
        {
            _battleMain.GetComponent<GreatBattleMainView>().AddModalView(modalView);
            // localScale is set to one after the main view takes the object, so it appears at unit
            // scale under its new parent.
            modalView.transform.localScale = Vector3.one;
        }

        public void AddModalViewTop(GameObject modalView)
        {
            // Same as AddModalView, but goes through the main view's AddModalViewTop.
            _battleMain.GetComponent<GreatBattleMainView>().AddModalViewTop(modalView);
            modalView.transform.localScale = Vector3.one;
        }

        public void ClearModalViews()
        {
            _battleMain.GetComponent<GreatBattleMainView>().RemoveModalViews();
        }

        public void CloseRandomEventViews()
        {
            _battleMain.GetComponent<GreatBattleMainView>().CloseRandomEventViews();
        }

        public void AddFrontView(GameObject frontView)
        {
            // Setting transform.parent keeps the world transform, so localScale is reset
            // afterwards. The layer is copied from the screen, but only on the root object;
            // children keep their own layers.
            frontView.transform.parent = _frontScreen.transform;
            frontView.layer = _frontScreen.layer;
            frontView.transform.localScale = Vector3.one;
        }

        public void ClearFrontViews()
        {
            // Destroy is deferred until the end of the frame, so the children still exist until
            // then.
            foreach (GameObject child in _frontScreen.GetChildren()) {
                GameObject.Destroy(child);
            }
        }

        public void AddDiceView(GameObject diceView)
        {
            // Same reparenting as AddFrontView, onto the dice screen instead.
            diceView.transform.parent = _diceScreen.transform;
            diceView.layer = _diceScreen.layer;
            diceView.transform.localScale = Vector3.one;
        }

        public void ClearDiceViews()
        {
            foreach (GameObject child in _diceScreen.GetChildren()) {
                GameObject.Destroy(child);
            }
        }

        public GameObject AddPlayerEffect(string effectName)
        {
            // Keeps at most one live effect per name: a running effect is destroyed first so the
            // new one takes its place.
            if (_playerEffects.ContainsKey(effectName) && _playerEffects[effectName] != null) {
                _playerEffects[effectName].Destroy();
                _playerEffects[effectName] = null;
            }
            // Plays the effect on the player piece and takes its ChildEffectView from the spawned
            // object's children.
            ChildEffectView childEffectView = ChildEffectView.PlayEffect(effectName, _playerObject, null, string.Empty).GetComponentInChildren<ChildEffectView>();
            // When the effect destroys itself, the entry becomes null but the key stays, so
            // ClearPlayerEffect treats it as ended.
            childEffectView.OnDestroyed += () => {
                _playerEffects[effectName] = null;
            };
            _playerEffects[effectName] = childEffectView;
            return childEffectView.cachedGameObject;
        }

        public void ClearPlayerEffect(string effectName)
        {
            // Names never added or already ended are ignored.
            if (!_playerEffects.ContainsKey(effectName)) {
                return;
            }
            if (_playerEffects[effectName] == null) {
                return;
            }
            _playerEffects[effectName].Destroy();
            _playerEffects[effectName] = null;
        }

        public void ClearPlayerEffects()
        {
            // Keys are copied into a list first because ClearPlayerEffect writes to the dictionary
            // during the loop.
            foreach (string key in new List<string>(_playerEffects.Keys)) {
                ClearPlayerEffect(key);
            }
        }

        public GameObject AddOpponentEffect(string effectName)
        {
            // The opponent is the enemy piece on the player's current square; returns null when
            // that square has none.
            if (!_enemyObjects.ContainsKey(_player.square.id)) {
                return null;
            }
            return ChildEffectView.PlayEffect(effectName, _enemyObjects[_player.square.id], null, string.Empty);
        }

        public void AddEnemiesEffect(string effectName)
        {
            foreach (var pair in _enemyObjects) {
                // Plays one effect per enemy piece and keeps each effect's ChildEffectView.
                _enemiesEffects.Add(ChildEffectView.PlayEffect(effectName, pair.Value, null, string.Empty).GetComponentInChildren<ChildEffectView>());
            }
        }

        public void ClearEnemiesEffect()
        {
            foreach (ChildEffectView enemyEffect in _enemiesEffects) {
                enemyEffect.Destroy();
            }
        }

        public GameObject AddPlayerSquareEffect(string effectName)
        {
            return AddSquareEffect(_player.square.id, effectName);
        }

        public GameObject AddSquareEffect(int squareId, string effectName)
        {
            // Returns null when no object exists for the square ID; otherwise returns the spawned
            // effect object.
            if (!_squareObjects.ContainsKey(squareId)) {
                return null;
            }
            return ChildEffectView.PlayEffect(effectName, _squareObjects[squareId], null, string.Empty);
        }

        public void AttachSquare(Square square)
        {
            // A second attach with the same square ID overwrites the entry, so only the newest
            // object can be reached by that ID.
            GameObject go = GreatBattleSquareView.Create(_map, square);
            _squareObjects[square.id] = go;
        }

        public void FlattenSquare(Square square)
        {
            // Squares that were never attached are ignored.
            if (!_squareObjects.ContainsKey(square.id)) {
                return;
            }
            GreatBattleSquareView squareView = _squareObjects[square.id].GetComponent<GreatBattleSquareView>();
            squareView.Flatten();
        }

        public void ShowSquareEnemyField(Square square)
        {
            if (!_squareObjects.ContainsKey(square.id)) {
                return;
            }
            GreatBattleSquareView squareView = _squareObjects[square.id].GetComponent<GreatBattleSquareView>();
            squareView.ShowEnemyField();
        }

        public void AttachPlayer(Player player)
        {
            // Unlike AttachEnemy, no position is set here; the piece is placed by the OnMoved
            // handler below.
            _playerObject = NGUITools.AddChild(_map, ResourceManager.GetInstance().GetPrefabFromResouces(ResourceManager.Prefab.Piece));
            GreatBattlePieceView greatBattlePieceView = _playerObject.GetComponent<GreatBattlePieceView>();
            greatBattlePieceView.SetPlayer(player.GetLeaderRewriterId(), player.GetPlayerWeaponId());

            player.OnMoved += () => {
                // Unity's null check is also true for a destroyed object, so moves after the piece
                // is gone do nothing.
                if (_playerObject == null) {
                    return;
                }
                // Board coordinates map onto the map plane: player.x goes to x, player.y goes to
                // z, and height stays 0.
                _playerObject.transform.localPosition = new Vector3(player.x, 0, player.y);
            };

            _pieceObjects.Add(_playerObject);
        }

        public void MovePlayer(Vector2 to, float duration, Action callback)
        {
            // With no player piece this returns at once, and the callback never runs.
            if (_playerObject == null) {
                return;
            }
            _playerObject.GetComponent<GreatBattlePieceView>().MoveTo(new Vector2(to.x, to.y), duration, callback);
        }

        public void AttachEnemy(Square square)
        {
            // One enemy piece per square; a repeated call for a square that already has one is
            // ignored.
            if (_enemyObjects.ContainsKey(square.id)) {
                return;
            }
            GameObject go = NGUITools.AddChild(_map, ResourceManager.GetInstance().GetPrefabFromResouces(ResourceManager.Prefab.Piece));
            GreatBattlePieceView greatBattlePieceView = go.GetComponent<GreatBattlePieceView>();
            // A square whose enemyMasterId is 0 falls back to the fixed ID 80001.
            greatBattlePieceView.SetEnemy(square.enemyMasterId != 0 ? square.enemyMasterId : 80001);
            go.transform.localPosition = new Vector3(square.x, 0, square.y);
            _pieceObjects.Add(go);

            _enemyObjects[square.id] = go;
        }

        public void HideOpponent()
        {
            if (!_enemyObjects.ContainsKey(_player.square.id)) {
                return;
            }
            // HideObject runs before Destroy, and the entry is removed so later opponent lookups
            // for this square find nothing.
            GameObject go = _enemyObjects[_player.square.id];
            GreatBattlePieceView enemyPiece = go.GetComponent<GreatBattlePieceView>();
            enemyPiece.HideObject();
            GameObject.Destroy(go);
            _enemyObjects.Remove(_player.square.id);
        }

        public void EnemyAvoid()
        {
            if (!_enemyObjects.ContainsKey(_player.square.id)) {
                return;
            }
            GameObject go = _enemyObjects[_player.square.id];
            go.GetComponent<GreatBattlePieceView>().Avoid();
        }

        public void SetBattlePosition()
        {
            if (!_enemyObjects.ContainsKey(_player.square.id)) {
                return;
            }
            if (!_squareObjects.ContainsKey(_player.square.id)) {
                return;
            }
            // Needs both an enemy piece and a square object on the player's square. Both pieces
            // move over 0.3 seconds: the player to half a unit right of the square's x, the enemy
            // one unit left of it.
            enemyParameter enemyParam = DataManager.enemy.get(_player.square.enemyMasterId);
            float rhino_offset = 0.0f;
            Vector3 pos = _squareObjects[_player.square.id].transform.localPosition;
            MovePlayer(new Vector2(pos.x + 0.5f + rhino_offset, pos.z), 0.3f, null);
            // With no enemy parameters, the weapon type is the enum default and the offset stays
            // 0.
            WeaponType weaponType = enemyParam != null ? DataManager.weapon.get(enemyParam.main_weapon_id).type : default(WeaponType);
            // An Attacker enemy whose main weapon is LANCE gets -0.6, which moves it 0.6 closer.
            // Example: with the square at x 5, the enemy goes to 4.6 instead of 4.
            rhino_offset = (enemyParam != null && enemyParam.job_type == JobType.Attacker && weaponType == WeaponType.LANCE) ? -0.6f : 0.0f;
            GameObject enemy = _enemyObjects[_player.square.id];
            enemy.GetComponent<GreatBattlePieceView>().MoveTo(new Vector2(pos.x - 1 - rhino_offset, pos.z), 0.3f, null);
        }

        public void ResetBattlePosition()
        {
            if (!_squareObjects.ContainsKey(_player.square.id)) {
                return;
            }
            Vector3 pos = _squareObjects[_player.square.id].transform.localPosition;
            // Returns only the player to the square's center; the enemy piece is not moved back
            // here.
            MovePlayer(new Vector2(pos.x, pos.z), 0.3f, null);
        }

        public Vector3 GetPlayerPiecePosition()
        {
            if (_playerObject == null || _map == null) {
                return Vector3.zero;
            }
            // Adds the map's local position to the piece's local position; this equals the piece's
            // position in the map's parent space only while the map is unrotated and unscaled.
            Vector3 temp = _playerObject.transform.localPosition + _map.gameObject.transform.localPosition;
            return temp;
        }

        public Vector3 GetPlayerPiecePositionGUI(bool offsetGetEffect)
        {
            if (_playerObject == null || _map == null) {
                return Vector3.zero;
            }
            Vector3 temp = _playerObject.transform.position;
            if (offsetGetEffect) {
                // Lifts the point 2.5 units up and moves it 1 unit along negative z before
                // projecting.
                temp += new Vector3(0f, 2.5f, -1f);
            }
            return GetPositionWorldToGui(temp);
        }

        public void PlayPlayerMotion(CharacterMotionManager.MotionName name, Action callback = null)
        {
            // Uses _playerObject without a check, so AttachPlayer must have run.
            CharacterMotionManager.GetInstance().PlayPlayerMotion(name, _playerObject.GetComponent<GreatBattlePieceView>(), callback);
        }

        public void PlayOpponentMotion(CharacterMotionManager.MotionName name)
        {
            if (!_enemyObjects.ContainsKey(_player.square.id)) {
                return;
            }
            GameObject enemyObject = _enemyObjects[_player.square.id];
            GreatBattlePieceView enemyPiece = enemyObject.GetComponent<GreatBattlePieceView>();
            PlayEnemyMotion(name, enemyPiece);
        }

        public void PlayEnemiesMotion(CharacterMotionManager.MotionName name)
        {
            // Every enemy piece plays the same motion, with no filter by square.
            foreach (var pair in _enemyObjects) {
                GameObject enemyObject = pair.Value;
                GreatBattlePieceView enemyPiece = enemyObject.GetComponent<GreatBattlePieceView>();
                PlayEnemyMotion(name, enemyPiece);
            }
        }

        void PlayEnemyMotion(CharacterMotionManager.MotionName name, GreatBattlePieceView view)
        {
            CharacterMotionManager.GetInstance().PlayEnemyMotion(name, view);
        }

        public int GetBattleLevelUpSpecialAbilityCount()
        {
            // Needs _player to have been set through SetPlayer.
            return _player.GetParty().GetBattleLevelUpSpecialAbilityCount();
        }

        static public bool IsInView(float x)
        {
            // Open interval: x must lie strictly between -10 and 10, so exactly -10 or 10 counts
            // as out of view.
            return -10.0f < x && x < 10.0f;
        }

        public bool IsPlayerInView()
        {
            // GetPlayerPiecePosition returns zero when the piece or map is missing, so that case
            // counts as in view.
            return IsInView(GetPlayerPiecePosition().x);
        }

        public Vector3 GetPositionWorldToGui(Vector3 pos)
        {
            // Projects through the 3D camera into screen space, then back through the 2D camera
            // into UI space; z is zeroed so the point lies on the UI plane.
            Vector3 posScreen = _3dCamera.WorldToScreenPoint(pos);
            Vector3 posGUI = _2dCamera.ScreenToWorldPoint(posScreen);
            posGUI.z = 0;
            return posGUI;
        }

        public void Treasure(ItemDetail reward, Action callback)
        {
            _battleMain.GetComponent<GreatBattleMainView>().Treasure(reward, callback);
        }

        public Vector3 GetTokenPosition()
        {
            return _battleMain.GetComponent<GreatBattleMainView>().GetTokenPosition();
        }

        public Vector3 GetItemPosition()
        {
            return _battleMain.GetComponent<GreatBattleMainView>().GetItemPosition();
        }

        public Vector3 GetDicePosition()
        {
            return _battleMain.GetComponent<GreatBattleMainView>().GetDicePosition();
        }

        public void ChangeTokenReward(Action callback)
        {
            _battleMain.GetComponent<GreatBattleMainView>().ChangeTokenReward(callback);
        }
    }
}
