/*
 * Turns touches during a battle into selecting player characters, locking onto an enemy and
 * ordering moves to a ground point, and draws the markers that show these choices. The
 * FingerGestures down, move and up handlers are subscribed one battle-state Update after
 * SetTouchEnable(true) and removed on disable. A press selects a character or sets a target, a
 * drag moves the ground marker or enemy cursor under the finger, and a release sends
 * RequestEnemyTarget or RequestMoveTarget to the selected characters. The handlers and Update
 * share _selectCharas, _dragMode, the touch timers and the marker objects, and Update keeps lines
 * and cursors following the characters.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class DragMarker : MonoBehaviour {
	/// <summary>
	/// None means nothing is selected; PlayerSelect is set by SelectCharacter and again when a drag
	/// ends; PlayerDrag is set by every move that gets past the early returns in
	/// DragMarker_OnFingerMove, even with nothing selected.
	/// </summary>
	public enum DragMode {
		None,
		PlayerSelect,
		PlayerDrag,
	}

	private DragMode _dragMode;

	public LineRenderer _lineRendererPrefab;
	public GameObject _cursorLinePrefab;
	public GameObject _groundPrefab;
	public GameObject _targetPrefab;
	public GameObject _targetPivotPrefab;
	private GameObject _targetGround;
	private GameObject _targetCursor;
	private GameObject _targetCursorPivot;
	private List<LineRenderer> _lineRenderers = new List<LineRenderer>();
	private List<GameObject> _cursorLines = new List<GameObject>();

	/// <summary>
	/// Update frames left before the gesture handlers are subscribed; SetTouchEnable(true) sets it
	/// to 1 so OnEnable_callback runs on the next Update in battle state, and 0 means no request is
	/// pending.
	/// </summary>
	private int _nReqEnableDrag;
	/// <summary>
	/// Set on a press that lands on GUI, or on ground while the cut-in touch guard fires; the move
	/// and up handlers then ignore the rest of that touch.
	/// </summary>
	private bool _skipTouch;
	/// <summary>
	/// True when a press starts while characters are already selected; a drag onto another player
	/// then replaces the selection, and RayCast will not switch player colliders off or back on
	/// while it is set.
	/// </summary>
	private bool _fingerUpAfterSelect;

	/// <summary>
	/// Player under the finger at the last down or move; the move and up handlers read it as
	/// moveOrigin and clear it.
	/// </summary>
	private CharaBehavior _currentTouchChara;

	/// <summary>
	/// _charaTouchPos, _charaTouchTime and _charaTouch mark a fresh press on a character; it stops
	/// counting as fresh once the finger moves over 20 pixels or 0.3 seconds of pause-aware time
	/// pass.
	/// </summary>
	private Vector2 _charaTouchPos;
	private float _charaTouchTime;
	private bool _charaTouch;

	/// <summary>
	/// True when a press hits the same character that was first in the selection (or nothing, with
	/// nothing selected) within 0.3 seconds of the previous press; a drag then adds further players
	/// to the selection.
	/// </summary>
	private bool _multiSelect;

	/// <summary>
	/// Pause-aware time since the last press, reset to 0 on every press that reaches the handler.
	/// </summary>
	private float _prevTouchTime;
	private float _prevTouchRealTime;
	/// <summary>
	/// Armed by OnFingerDownCheck while the pause cut-in is still running; _prevTouchRealTime and
	/// _prevTouchPos hold the unscaled time and screen position of that press.
	/// </summary>
	private bool _enableTouchGuard;
	private Vector2 _prevTouchPos;

	/// <summary>
	/// Order matters: entry i is drawn with _lineRenderers[i], and entry 0 is treated as the main
	/// selection.
	/// </summary>
	private List<CharaBehavior> _selectCharas = new List<CharaBehavior>();
	public List<CharaBehavior> SelectCharas { get { return _selectCharas; } }

	/// <summary>
	/// Z-only gap between the touched ground point and the selected character, subtracted from
	/// later ground hits so the marker starts on the character. Example: touch at z 5.3 on a
	/// character at z 5.0 gives 0.3, and a later hit at z 8.3 becomes 8.0.
	/// </summary>
	private Vector3 _charaDragOffset;

	/// <summary>
	/// _targetEnemyTimer is set to 2 seconds when the target changes and runs down on
	/// Time.deltaTime; expiry clears the target.
	/// </summary>
	private CharaBehavior _targetEnemy;
	private float _targetEnemyTimer;

	/// <summary>
	/// True from a press that passes the GUI check until a release with no touches left.
	/// </summary>
	private bool _isTouch;

	/// <summary>
	/// Stays subscribed for the whole lifetime, so the cut-in guard is armed even while the drag
	/// handlers are unsubscribed.
	/// </summary>
	void Awake() {
		FingerGestures.OnFingerDown += OnFingerDownCheck;
	}

	void OnDestroy() {
		FingerGestures.OnFingerDown -= OnFingerDownCheck;
	}

	/// <summary>
	/// Stores the time and position of a press made while the pause cut-in has not ended;
	/// DragMarker_OnFingerDown compares the next presses against them.
	/// </summary>
	void OnFingerDownCheck(int fingerIndex, Vector2 fingerPos) {
		//バトル中以外は無効
		if( SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle ) return;

		//カットイン中ならタッチガードの判定は行わない
		if( !SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd() ){
			_enableTouchGuard = true;
			_prevTouchRealTime = Time.realtimeSinceStartup;
			_prevTouchPos = fingerPos;
		}
	}

	void Update() {
		//バトル中以外は無効
		if( SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle ) return;

		// Counts down the deferred subscription requested by SetTouchEnable(true).
		if( _nReqEnableDrag > 0 ){
			_nReqEnableDrag--;
			if( _nReqEnableDrag <= 0 ){
				_nReqEnableDrag = 0;
				OnEnable_callback();
			}
		}

		//選択中のキャラが死んだら選択解除
		foreach( CharaBehavior chara in _selectCharas ) {
			// Only one character is removed per frame; the break is needed because
			// RemoveSelectCharacter changes the list being enumerated, which would throw.
			if( chara != null && !chara.CanAction() ) {
				RemoveSelectCharacter( chara );
				break;
			}
		}

		//WaveIntervalタッチ不可
		if( SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() ) {
			// While waves change, targets are cleared every frame, and a selection of more than
			// one character is dropped entirely.
			CancelSelect();
		}
		else {
			// Move lines left with neither a ground marker nor an enemy target are removed.
			if( _targetGround == null && _targetEnemy == null && _lineRenderers.Count > 0 ) {
				UnselectTarget();
			}

			// The target timer runs first so an expired target is gone before the cursor and line
			// positions are refreshed.
			UpdateEnemyTarget();

			UpdateTargetCursor();

			UpdateMoveLine();
		}

		//Upに失敗することがあるので強制的に処理
		//Upイベントが発生しない場合を擁護する
		if( _isTouch && FingerGestures.Touches.Count == 0 ) {
			DragMarker_OnFingerUp( 0, Vector2.zero, 0.0f );
		}


		// Pause-aware delta drives the fresh-press and double-tap timers.
		float t = PauseManager.GetDeltaTime();

		_charaTouchTime += t;

		_prevTouchTime += t;
	}

	/// <summary>
	/// Drops the enemy target when its 2 second timer runs out or it stops being targetable.
	/// </summary>
	void UpdateEnemyTarget() {
		if( _targetEnemy != null ) {
			_targetEnemyTimer -= Time.deltaTime;
			if( _targetEnemyTimer < 0.0f || !_targetEnemy.IsTargetable() ) {
				UnselectTarget();
			}
		}
	}

	/// <summary>
	/// Shows the range preview only while one character is selected, the finger is down, its summon
	/// panel is not showing its ability and the character IsShooterMove; in every other case all
	/// enemy gauge cursors are turned off and all cursor lines destroyed.
	/// </summary>
	void UpdateTargetCursor() {
		bool isArcherTarget = false;
		//選択キャラクターの射程が見える
		if( _dragMode != DragMode.None ) {
			if( _selectCharas.Count == 1 && _isTouch ) {
				CharaBehavior target = _selectCharas[ 0 ];
				PanelSummonChara panel = SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().GetCharaPanel( target );
				if( panel != null && !panel.IsShowAbility ) {
					if( target != null ) {
						if( target.IsShooterMove() ) {
							SetTargetCursor( target );
							isArcherTarget = true;
						}
					}
				}
			}
		}

		//ポーズ中はfalseに
		bool isPause = SingletonMonoBehaviour<BattleManager>.Instance.IsPause();

		//非表示
		if( !isArcherTarget ) {
			List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
			foreach( CharaBehavior chara in enemies ) {
				chara._statusGauge.SetCursor( false, !isPause );
			}
			ClearCursorLine();
		}
	}

	/// <summary>
	/// Subscription is deferred by one frame through SetTouchEnable.
	/// </summary>
	void OnEnable() {
		SetTouchEnable( true );
	}

	/// <summary>
	/// Only reached from Update when _nReqEnableDrag counts down to zero.
	/// </summary>
	void OnEnable_callback() {
		FingerGestures.OnFingerDown += DragMarker_OnFingerDown;
		FingerGestures.OnFingerUp += DragMarker_OnFingerUp;
		FingerGestures.OnFingerMove += DragMarker_OnFingerMove;
	}

	/// <summary>
	/// The grid is hidden only if a GroundManager instance still exists.
	/// </summary>
	void OnDisable() {
		SetTouchEnable( false );
		if( SingletonMonoBehaviour<GroundManager>.Exists() ) {
			SingletonMonoBehaviour<GroundManager>.Instance.SetDispGrid( false );
		}
	}

	/// <summary>
	/// Enabling only schedules the subscription; disabling removes the handlers at once and cancels
	/// any pending request.
	/// </summary>
	public void SetTouchEnable( bool enable ) {
		if( enable ){
			_nReqEnableDrag = 1;		//初回呼び出しでインデックスAssertが出るため対応
		}
		else {
			FingerGestures.OnFingerDown -= DragMarker_OnFingerDown;
			FingerGestures.OnFingerUp -= DragMarker_OnFingerUp;
			FingerGestures.OnFingerMove -= DragMarker_OnFingerMove;

			_nReqEnableDrag = 0;
		}
	}

	/// <summary>
	/// Handles a new press: resets per-touch state, stops on GUI touches, clears the previous
	/// markers, then selects a player, targets an enemy or places the ground marker depending on
	/// what the ray hits.
	/// </summary>
	void DragMarker_OnFingerDown( int fingerIndex, Vector2 fingerPos ) {
		//バトル中以外は無効
		if( SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle ) return;

		//RecordManager
		SingletonMonoBehaviour<RecordManager>.Instance.AddTouch( null, 1 );

		// These resets run before any early return, so a press during a wave interval still ends
		// the previous touch's state.
		_currentTouchChara = null;

		_charaTouch = false;

		_charaDragOffset = Vector3.zero;

		_skipTouch = false;
		_multiSelect = false;

		CharaBehavior prevSelectedChara = null;
		if( _selectCharas.Count > 0 ) {
			prevSelectedChara = _selectCharas[ 0 ];
		}

		// The previous interval is kept for the double-tap check at the end before the timer
		// restarts.
		float prevTouchTime = _prevTouchTime;
		_prevTouchTime = 0.0f;

		if( SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() ) return;

		//リザルト中
		if(SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTouchDisable) return;

		// With the TouchStop option on, any press pauses the game.
		if(Singleton<BattleOptionManager>.Instance.TouchStop){
			SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( true, false );
		}

		string tag = null;
		// A press on GUI pauses the game unless TouchStop already did, marks the touch as skipped
		// and shows the grid; _isTouch stays false for it.
		if( !IsEnableDrag( fingerPos, ref tag ) ) {
			if(!Singleton<BattleOptionManager>.Instance.TouchStop){
				//選択可能、UI
				SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( true );
			}
			_skipTouch = true;
			//グリッド　常時表示
			SingletonMonoBehaviour<GroundManager>.Instance.SetDispGrid( true );
			return;
		}

		// The ground marker, the enemy cursor with its wrapper object and the pivot are removed
		// before CancelSelect, which keeps a single selection but drops a multiple one.
		WcUtil.SafeDestroy( ref _targetGround );

		if( _targetCursor != null ) {
			StopAllCoroutines();
			Destroy( _targetCursor.transform.parent.gameObject );
			_targetCursor = null;
		}

		WcUtil.SafeDestroy( ref _targetCursorPivot );

		CancelSelect();

		_isTouch = true;

		//タップ時点で選択済み
		if( _selectCharas.Count > 0 ) {
			_fingerUpAfterSelect = true;
		}

		//レイキャスト無視
		bool ignoreChara = false;
		float realTime = Time.realtimeSinceStartup;
		// Cut-in guard: within 1.5 seconds after the cut-in, a press within 0.5 seconds and 20
		// pixels of the previous one is marked; any other press disarms the guard. Example:
		// previous press at 10.0 s at (100,200), new press at 10.3 s at (110,205), about 11.2
		// pixels away, is marked.
		if( SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd() ) {
			if( _enableTouchGuard && SingletonMonoBehaviour<InterfaceManager>.Instance.TimeSinceCutIn < 1.5f ) {
				if( realTime - _prevTouchRealTime < 0.5f && ( fingerPos - _prevTouchPos ).magnitude < 20.0f ) {
					// The mark only makes a ground hit skip the touch; character hits are handled
					// as usual.
					ignoreChara = true;
				}
				else _enableTouchGuard = false;
			}
		}
		_prevTouchRealTime = realTime;
		_prevTouchPos = fingerPos;

		RaycastHit hit = new RaycastHit();
		bool isOutBound = false;

		bool isHit = RayCast( ref hit, ref isOutBound, fingerPos, false );
		if( isHit ) {
			if( hit.collider.tag == "Character" ) {

				// Character colliders sit on a child, so the CharaBehavior is read from the
				// parent.
				Transform parent = hit.collider.transform.parent;

				//通常キャラ
				CharaBehavior chara = parent.GetComponent<CharaBehavior>();
				if( chara != null && chara.IsTargetable() ) {
					if( chara._type.IsPlayer() ) {
						// Tapping a player replaces the whole selection with it; tapping an enemy
						// while something is selected targets it and draws lines to the hit point.
						SelectCharacter( chara, fingerPos );
						_fingerUpAfterSelect = false;

						//move can be raycasted
						_currentTouchChara = chara;
					}
					else if( _selectCharas.Count > 0 ) {
						SelectEnemyTarget( chara );
						SelectMoveLine( hit.point );
					}
				}
			}
			else if( hit.collider.tag == "Ground" ) {
				if( ignoreChara ) {
					_skipTouch = true;
				}
				else if( _selectCharas.Count > 0 ) {
					Vector3 pos = GetGroundPos( hit.point );

					SelectGround( pos, false );
					SelectMoveLine( pos );
				}
			}
		}

		if( isOutBound ) {
			//グリッド　常時表示
			SingletonMonoBehaviour<GroundManager>.Instance.SetDispGrid( true );
		}

		// Matching press targets within 0.3 seconds turn on multi-select, and the record entry
		// from this press is taken back with -1.
		if( prevSelectedChara == _currentTouchChara ) {
			_multiSelect = prevTouchTime < 0.3f;
			if( _multiSelect ) {
				SingletonMonoBehaviour<RecordManager>.Instance.AddTouch( _currentTouchChara, -1 );
			}
		}
	}

	/// <summary>
	/// Handles a drag: updates the ground marker or enemy target under the finger, extends the
	/// selection over other players, and switches to PlayerDrag.
	/// </summary>
	void DragMarker_OnFingerMove( int fingerIndex, Vector2 fingerPos ) {
		//バトル中以外は無効
		if( SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle ) return;

		CharaBehavior moveOrigin = _currentTouchChara;

		_currentTouchChara = null;

		//キャラをタッチしてから移動させていたら
		if( _charaTouch && ( _charaTouchPos - fingerPos ).magnitude > 20.0f || _charaTouchTime > 0.3f ) {
			_charaTouch = false;
		}

		if( SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() ) return;

		//リザルト中
		if(SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTouchDisable) return;

		if(Singleton<BattleOptionManager>.Instance.TouchStop){
			SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( true, false );
		}

		if( _skipTouch ) return;
		if( SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsDragDisable ) return;


		// Only the first move of a drag shows the cut-in GUI.
		if( _dragMode != DragMode.PlayerDrag ) {
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI( true, true );
		}

		RaycastHit hit = new RaycastHit();
		bool targetEnemy = false;
		bool isOutBound = false;

		bool isHit = RayCast( ref hit, ref isOutBound, fingerPos, false );
		if( isHit ) {
			if( hit.collider.tag == "Character" ) {

				//通常キャラ
				CharaBehavior chara = hit.collider.transform.parent.GetComponent<CharaBehavior>();
				if( chara != null && chara.IsTargetable() ) {
					// Over the character the drag started from, a fresh press does nothing;
					// otherwise the ray is cast again through the player colliders so the ground
					// point under the finger moves the marker.
					if( chara == moveOrigin ) {
						//初動時に長押しした同じキャラの場合、
						if( !_charaTouch ) {
							isHit = RayCast( ref hit, ref isOutBound, fingerPos, true );
							if( isHit && hit.collider.tag == "Ground" && _selectCharas.Count > 0 ) {
								Vector3 pos = GetGroundPos( hit.point );

								SelectGround( pos, true );
								SelectMoveLine( pos );
							}
						}
					}
					else {
						//敵キャラクターが選択されている場合
						if( _selectCharas.Count == 0 ) {
							if( chara._type.IsPlayer() ) {
								SelectCharacter( chara, fingerPos );
							}
						}
						else if( chara._type.IsEnemy() ) {
							SelectEnemyTarget( chara );
							targetEnemy = true;
						}
						else if( _fingerUpAfterSelect ) {
							SelectCharacter( chara, fingerPos );
							_fingerUpAfterSelect = false;
						}
						else if( !ContainsSelectCharacter( chara ) && _multiSelect ) {
							AddSelectCharacter( chara, fingerPos );
						}

						// Lines and ground marker are cleared even when an enemy was just
						// targeted; UpdateMoveLine redraws lines to the enemy each frame.
						UnselectMoveLine();
						UnselectGround();
					}

					// Remembered so the next move treats this player as the drag origin.
					if( chara._type.IsPlayer() ) {
						_currentTouchChara = chara;
					}
				}
			}
			//敵、味方の陣地がタッチされたら
			else if( hit.collider.tag == "Ground" ) {
				if( _selectCharas.Count > 0 ) {
					Vector3 pos = GetGroundPos( hit.point );

					SelectGround( pos, true );
					SelectMoveLine( pos );
				}
				_charaTouch = false;
			}

			// The grid is hidden on any hit and shown again below if the point was clamped into
			// bounds.
			SingletonMonoBehaviour<GroundManager>.Instance.SetDispGrid( false );
		}

		if( isOutBound ) {
			//グリッド　常時表示
			SingletonMonoBehaviour<GroundManager>.Instance.SetDispGrid( true );
		}

		//敵をターゲットしていない場合は
		if( !targetEnemy ) {
			UnselectEnemyTarget();
		}

		_dragMode = DragMode.PlayerDrag;
	}

	/// <summary>
	/// Handles a release: ends the drag, unpauses, and on a character or ground hit sends attack or
	/// move orders to all selected characters.
	/// </summary>
	void DragMarker_OnFingerUp( int fingerIndex, Vector2 fingerPos, float timeHeldDown ) {
		//Upイベントが発生しない場合を擁護する
		if( FingerGestures.Touches.Count == 0 ) {
			_isTouch = false;
		}

		//バトル中以外は無効
		if( SingletonMonoBehaviour<BattleManager>.Instance.GetState() != BattleManager.State.Battle ) return;

		CharaBehavior moveOrigin = _currentTouchChara;
		_currentTouchChara = null;

		if( _dragMode == DragMode.PlayerDrag ) {
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI( false, true );
		}
		SingletonMonoBehaviour<GroundManager>.Instance.SetDispGrid( false );

		DragMode prevDragMode = _dragMode;
		// moveOrigin is kept only after a drag, so a tap without movement never casts through its
		// own character.
		if( _dragMode == DragMode.PlayerDrag ) {
			_dragMode = DragMode.PlayerSelect;
		}
		else {
			moveOrigin = null;
		}
		SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( false );

		if( SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval() ) return;
		if( _skipTouch ) return;

		// A tap without drag released over GUI cancels the selection.
		if( prevDragMode == DragMode.PlayerSelect ) {
			string tag = null;
			if( !IsEnableDrag( fingerPos, ref tag ) ) {
				CancelSelect();
				return;
			}
		}

		//リザルト中
		if(SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTouchDisable) return;

		if( _selectCharas.Count == 0 ) return;
		bool moved = false;

		switch( prevDragMode ) {
		case DragMode.PlayerSelect:
		case DragMode.PlayerDrag:
			RaycastHit hit = new RaycastHit();
			bool isOutBound = false;
			bool isHit = RayCast( ref hit, ref isOutBound, fingerPos, false );
			if( isHit ) {

				if( hit.collider.tag == "Character" ) {
					//通常キャラ
					CharaBehavior chara = hit.collider.transform.parent.GetComponent<CharaBehavior>();
					if( chara != null && chara.IsTargetable() ) {
						// Releasing a non-fresh drag on the starting character casts through it so
						// the ground beneath becomes the move point.
						if( chara == moveOrigin && !_charaTouch ) {
							isHit = RayCast( ref hit, ref isOutBound, fingerPos, true );
						}
						else if( chara._type.IsEnemy() ) {
							// Every selected character is ordered to attack this enemy, and the
							// cursor plays its selected animation.
							foreach( CharaBehavior item in _selectCharas ) {
								item.RequestEnemyTarget( chara, false );
								if( _targetCursor != null ) {
									Animation anim_ = _targetCursor.GetComponent<Animation>();
									if( anim_ != null ) {
										anim_.Play( "target_selected" );
										anim_.PlayQueued( "target_loop", QueueMode.CompleteOthers );
									}
								}
							}
							Sound.SE.PlaySE( "SE_BATTEL_ENEMY_FIX" );
						}
					}
				}

				//敵、味方の陣地がタッチされたら
				if( isHit && hit.collider.tag == "Ground" ) {
					Vector3 pos = GetGroundPos( hit.point );

					// Melee slots along z, 1.2 apart and centred on the point; shooter slots run
					// along +x from the point.
					Vector3[] posFront = {
						new Vector3( 0.0f, 0.0f, -2.4f ),
						new Vector3( 0.0f, 0.0f, -1.2f ),
						new Vector3( 0.0f, 0.0f, 0.0f ),
						new Vector3( 0.0f, 0.0f, 1.2f ),
						new Vector3( 0.0f, 0.0f, 2.4f )
					};

					Vector3[] posBack = {
						new Vector3( 0.0f, 0.0f, 0.0f ),
						new Vector3( 1.2f, 0.0f, 0.0f ),
						new Vector3( 2.4f, 0.0f, 0.0f ),
						new Vector3( 3.6f, 0.0f, 0.0f ),
						new Vector3( 4.8f, 0.0f, 0.0f ),
					};

					List<CharaBehavior> charasFront = _selectCharas.Where( (CharaBehavior a) => !a.IsShooterMove() ).ToList();
					List<CharaBehavior> charasBack = _selectCharas.Where( (CharaBehavior a) => a.IsShooterMove() ).ToList();

					// Shooters start at slot 1 (x +1.2) when melee characters exist, otherwise on
					// the point. Example: one melee and two shooters puts the shooters at x +1.2
					// and +2.4.
					int index = 0;
					if(  charasFront.Count != 0 ){
						index = 1;
					}

					// Sorting by current x gives the lowest-x shooter the nearest slot.
					charasBack.Sort( delegate( CharaBehavior x, CharaBehavior y ) {
						return x._transform.position.x.CompareTo( y._transform.position.x );
					} );

					for( int i = 0; i < charasBack.Count; ++i ) {
						Vector3 modify = GroundManager.ClampInbound( pos + posBack[ index ], CharaType.Player );
						charasBack[ i ].RequestMoveTarget( modify, MoveReqType.Target );
						index++;
					}

					//前方５キャラ
					if( charasFront.Count > 3 ) index = 0;
					else if( charasFront.Count == 1 ) index = 2;
					else index = 1;

					charasFront.Sort( delegate( CharaBehavior x, CharaBehavior y ) {
						return x._transform.position.z.CompareTo( y._transform.position.z );
					} );
					for( int i = 0; i < charasFront.Count; ++i ) {
						Vector3 modify = GroundManager.ClampInbound( pos + posFront[ index ], CharaType.Player );
						charasFront[ i ].RequestMoveTarget( modify, MoveReqType.Target );
						index++;
					}

					Sound.SE.PlaySE( "SE_BATTLE_GROUND_FIX" );

					moved = true;
				}
			}
			break;
		}

		if( moved ) ActionGround();

	}

	/// <summary>
	/// Casts from the finger into the scene, skipping the UI and GUI layers, and returns whether
	/// anything was hit; with ignoreChara it first switches off the body colliders of selectable
	/// players so the ray reaches the ground.
	/// </summary>
	bool RayCast( ref RaycastHit hit, ref bool isOutBound, Vector2 fingerPos, bool ignoreChara ) {
		Ray ray = SingletonMonoBehaviour<CameraManager>.Instance.GetCamera().ScreenPointToRay( fingerPos );
		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();

		//フラグを切替
		if( !_fingerUpAfterSelect && ignoreChara ) {
			foreach( CharaBehavior player in players ) {
				if( player.IsSelectable() ) {
					Collider bodyCollider = player._bodyTransform.GetComponent<Collider>();
					if( bodyCollider != null ) {
						bodyCollider.enabled = false;
					}
				}
			}
		}

		//レイキャスト
		int UILayer = LayerMask.NameToLayer( "UI" );
		int GUILayer = LayerMask.NameToLayer( "GUI" );
		int mask = ~( 1 << UILayer ) & ~( 1 << GUILayer );
		bool ret = Physics.Raycast( ray, out hit, float.PositiveInfinity, mask );

		//グラウンドにレイキャストされた
		if( ret && hit.collider.tag == "Ground" ) {
			// The drag offset is always subtracted; the point is clamped and isOutBound set only
			// when something is selected and ignoreChara is false.
			hit.point -= _charaDragOffset;
			if( !GroundManager.IsInbound( hit.point, CharaType.Player ) && _selectCharas.Count > 0 && !ignoreChara ) {
				hit.point = GroundManager.ClampInbound( hit.point, CharaType.Player );
				isOutBound = true;
			}
		}

		//フラグを元に戻す
		if( !_fingerUpAfterSelect && Singleton<BattleOptionManager>.Instance.CharaTouch ) {
			foreach( CharaBehavior player in players ) {
				if( player.IsSelectable() ) {
					Collider bodyCollider = player._bodyTransform.GetComponent<Collider>();
					if( bodyCollider != null ) {
						bodyCollider.enabled = true;
					}
				}
			}
		}

		return ret;
	}

			

	/// <summary>
	/// Clamps a ground point into the player's area.
	/// </summary>
	Vector3 GetGroundPos( Vector3 pos ) {
		pos = GroundManager.ClampInbound( pos, CharaType.Player );
		return pos;
	}

	/// <summary>
	/// Clears the enemy target, move lines and ground marker; isOutAnime picks the arrived
	/// animation for the marker.
	/// </summary>
	void UnselectTarget( bool isOutAnime = false ) {
		UnselectEnemyTarget();
		UnselectMoveLine();
		UnselectGround( isOutAnime );
	}


	/// <summary>
	/// Returns false when CheckGUI finds GUI at the finger; callers here do not use the tag it
	/// fills in.
	/// </summary>
	bool IsEnableDrag( Vector2 fingerPos, ref string tag ) {
		//タップした座標からレイキャストをして下記のLayerを捕らえたらドラッグ不可
		if( SingletonMonoBehaviour<InterfaceManager>.Instance.CheckGUI( fingerPos, ref tag ) ) {
			return false;
		}
		return true;
	}

	//------------------------------------------------------

	public void SelectCharacterUI( CharaBehavior chara ) {
		// force bypasses the CharaTouch option check.
		SelectCharacter( chara, Vector2.zero, true );
	}

	/// <summary>
	/// Replaces the whole selection with chara, measures the z drag offset by casting through the
	/// players to the ground, and starts the fresh-press timer; a null chara leaves nothing
	/// selected with mode None.
	/// </summary>
	public void SelectCharacter( CharaBehavior chara, Vector2 fingerPos, bool force = false ) {
		if( !force && !Singleton<BattleOptionManager>.Instance.CharaTouch ) return;

		UnselectCharacter();
		_charaDragOffset = Vector3.zero;
		if( chara != null ) {
			_dragMode = DragMode.PlayerSelect;
			chara.SetMarkerBlink( true );
			_selectCharas.Add( chara );

			RaycastHit hit = new RaycastHit();
			bool isOutBound = false;
			// Cleared before the raycast so the player colliders are switched off for it.
			_fingerUpAfterSelect = false;
			bool isHit = RayCast( ref hit, ref isOutBound, fingerPos, true );
			if( isHit ) {
				_charaDragOffset = hit.point - chara._transform.position;
				_charaDragOffset.x = 0.0f;
				_charaDragOffset.y = 0.0f;
			}

			//RecordManager
			SingletonMonoBehaviour<RecordManager>.Instance.AddTouch( chara, 1 );
		}
		else {
			_dragMode = DragMode.None;
		}

		SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().SelectChara( chara );
		Sound.SE.PlaySE( "SE_BATTLE_SELECT" );

		_charaTouchPos = fingerPos;
		_charaTouch = true;
		_charaTouchTime = 0.0f;
	}

	/// <summary>
	/// Clears range markers and blinking on every selected character, then all targets, and tells
	/// the summon panel nothing is selected.
	/// </summary>
	public void UnselectCharacter( bool isOutAnime = false ) {
		foreach( CharaBehavior chara in _selectCharas ) {
			chara._range.ClearRangeMarker();
			chara.SetMarkerBlink( false );
		}
		_selectCharas.Clear();
		_dragMode = DragMode.None;

		UnselectTarget( isOutAnime );

		SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().SelectChara( null );
	}

	public bool ContainsSelectCharacter( CharaBehavior chara ) {
		return _selectCharas.Contains( chara );
	}

	/// <summary>
	/// With an empty selection SelectCharacter adds chara first and the block below is skipped; if
	/// SelectCharacter returned early on the CharaTouch option, the block adds it instead.
	/// </summary>
	public void AddSelectCharacter( CharaBehavior chara, Vector2 fingerPos ) {
		if( chara == null ) return;
		if( _selectCharas.Count == 0 ) {
			SelectCharacter( chara, fingerPos );
		}

		if( !ContainsSelectCharacter( chara ) ) {
			_selectCharas.Add( chara );
			chara.SetMarkerBlink( true );
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().SelectChara( chara, true );
			Sound.SE.PlaySE( "SE_BATTLE_SELECT" );

			//RecordManager
			SingletonMonoBehaviour<RecordManager>.Instance.AddTouch( chara, 1 );
		}
	}

	/// <summary>
	/// Removing a character also clears all targets; one character left is reselected on the summon
	/// panel, none left resets everything.
	/// </summary>
	public void RemoveSelectCharacter( CharaBehavior chara ) {
		if( ContainsSelectCharacter( chara ) ) {
			_selectCharas.Remove( chara );

			SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().UnselectChara( chara );

			chara._range.ClearRangeMarker();
			chara.SetMarkerBlink( false );
			UnselectTarget();

			if( _selectCharas.Count == 0 ) {
				UnselectCharacter();
			}
			else if( _selectCharas.Count == 1 ) {
				SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().SelectChara( _selectCharas[ 0 ] );
			}
		}
	}

	/// <summary>
	/// A multiple selection is dropped entirely; a single selection is kept and only its targets
	/// are cleared.
	/// </summary>
	void CancelSelect( bool isOutAnime = false ) {
		if( _selectCharas.Count > 1 ) {
			UnselectCharacter( isOutAnime );
		}
		else {
			UnselectTarget( isOutAnime );
		}
	}

	/// <summary>
	/// Clears the move lines and ground marker when a non-enemy chara is among the selected
	/// characters; isArrived picks the arrived animation.
	/// </summary>
	public void ClearTarget( CharaBehavior chara, bool isArrived = false ) {
		if( chara == null || chara._type.IsEnemy() ) return;

		if( _selectCharas.Count == 1 && chara == _selectCharas[ 0 ] ) {
			UnselectMoveLine();
			UnselectGround( isArrived );
		}
		else if( _selectCharas.Contains( chara ) && _selectCharas.Count > 1 ) {
			UnselectMoveLine();
			UnselectGround( isArrived );
		}
	}

	//------------------------------------------------------

	public void SelectEnemyTarget( CharaBehavior chara ) {
		// The cursor is rebuilt and the 2 second timer reset only when the target changes, so
		// selecting the same enemy again does not extend it.
		if( _targetEnemy != chara ) {
			_targetEnemy = chara;
			if( _targetEnemy != null ) {
				if( _targetCursor != null ) {
					StopAllCoroutines();
					Destroy( _targetCursor.transform.parent.gameObject );
					_targetCursor = null;
				}

				WcUtil.SafeDestroy( ref _targetCursorPivot );

				_targetCursor = GameObject.Instantiate( _targetPrefab ) as GameObject;
				_targetCursor.SetActive( true );

				// The cursor hangs under a "cursor" wrapper parented to the enemy, so it follows
				// it and is destroyed through the wrapper.
				GameObject trans_ = new GameObject( "cursor" );
				_targetCursor.transform.parent = trans_.transform;

				//デバッグ用カーソル
				float radius = _targetEnemy._material.GetBoundsRadius();
				// Raised by the enemy's bounds radius, tilted about x by the character rotation,
				// then pushed 2 units toward the camera.
				Vector3 cameraDir = new Vector3( 0.0f, radius, 0.0f );

				Quaternion rot = Quaternion.AngleAxis( SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate, new Vector3( 1.0f, 0.0f, 0.0f ) );

				cameraDir = rot * cameraDir;

				//追従
				Transform transform = trans_.transform;
				transform.parent = _targetEnemy._transform;
				transform.localPosition = cameraDir;

				//カメラとの奥行き計算
				Vector3 distance = ( SingletonMonoBehaviour<CameraManager>.Instance.GetCamera().transform.position - transform.position );
				transform.localPosition += ( distance.normalized * 2.0f );
				transform.rotation = Quaternion.identity;

				//カメラ方向に向ける
				transform.Rotate( new Vector3( 0.0f, 180.0f, 0.0f ) );
				transform.Rotate( new Vector3( -45.0f, 0.0f, 0.0f ) );

				Animation anim = _targetCursor.GetComponent<Animation>();
				if( anim != null ) {
					anim.Play( "target_in" );
					anim.PlayQueued( "target_loop", QueueMode.CompleteOthers );
				}

				// The pivot is not parented; UpdateMoveLine moves it to the enemy each frame.
				_targetCursorPivot = GameObject.Instantiate( _targetPivotPrefab ) as GameObject;
				_targetCursorPivot.transform.position = _targetEnemy._transform.position;
			}

			_targetEnemyTimer = 2.0f;
		}

		// An enemy target always replaces the ground marker.
		UnselectGround();
	}

	public void UnselectEnemyTarget() {
		_targetEnemy = null;

		if( _targetCursor != null ) {
			Animation anim = _targetCursor.GetComponent<Animation>();
			if( anim != null ) {
				anim.Play( "target_out" );
			}
			// The wrapper is destroyed after 1 second so the out animation can play.
			Destroy( _targetCursor.transform.parent.gameObject, 1.0f );
			_targetCursor = null;
		}

		WcUtil.SafeDestroy( ref _targetCursorPivot );
	}

	//------------------------------------------------------

	void SelectMoveLine( Vector3 target ) {
		for( int i = 0; i < _selectCharas.Count; i++ ) {
			if( i >= _lineRenderers.Count ) {
				CharaBehavior selectedChara = _selectCharas[ i ];
				LineRenderer lineRenderer = GameObject.Instantiate( _lineRendererPrefab ) as LineRenderer;

				Vector3 sourcePos = selectedChara._transform.position;
				lineRenderer.SetPosition( 0, sourcePos );

				_lineRenderers.Add( lineRenderer );
			}
			_lineRenderers[ i ].SetPosition( 1, target );
		}
	}

	/// <summary>
	/// Keeps line ends on the enemy target and line starts on their characters each frame.
	/// </summary>
	void UpdateMoveLine() {
		if( _targetEnemy != null ) {
			Vector3 pos = _targetEnemy._transform.position;
			SelectMoveLine( pos );
			if( _targetCursorPivot != null ) {
				_targetCursorPivot.transform.position = pos;
			}
		}
		for( int i = 0; i < _selectCharas.Count; i++ ) {
			if( i < _lineRenderers.Count ) {
				CharaBehavior selectedChara = _selectCharas[ i ];
				Vector3 sourcePos = selectedChara._transform.position;
				_lineRenderers[ i ].SetPosition( 0, sourcePos );

			}
		}
	}

	void UnselectMoveLine() {
		for( int i = 0; i < _lineRenderers.Count; i++ ) {
			Destroy( _lineRenderers[ i ].gameObject );
		}
		_lineRenderers.Clear();
	}

	//------------------------------------------------------

	void SelectGround( Vector3 pos, bool isMove ) {
		if( !isMove && _targetGround != null ) {
			WcUtil.SafeDestroy( ref _targetGround );
		}
		if( _targetGround == null ) {
			_targetGround = GameObject.Instantiate( _groundPrefab ) as GameObject;
			// Rotated 90 degrees about x to lie flat on the ground.
			_targetGround.transform.localRotation = Quaternion.Euler( new Vector3( 90.0f, 0.0f, 0.0f ) );

			Animation anim = _targetGround.GetComponent<Animation>();
			if( anim != null ) {
				anim.Play( "target_sight_in" );
				anim.PlayQueued( "target_sight_loop", QueueMode.CompleteOthers );
			}
		}

		if( _targetGround != null ) {
			_targetGround.transform.position = pos;
		}
	}

	/// <summary>
	/// Plays the confirmed animation after a move order.
	/// </summary>
	void ActionGround() {
		if( _targetGround != null ) {
			Animation anim = _targetGround.GetComponent<Animation>();
			if( anim != null ) {
				anim.Play( "target_sight_selected" );
				anim.PlayQueued( "target_sight_selected_loop", QueueMode.CompleteOthers );
			}
		}
	}

	public void UnselectGround( bool isOutAnime = false ) {
		if( _targetGround != null ) {

			if( isOutAnime ) {
				Animation anim = _targetGround.GetComponent<Animation>();
				if( anim != null ) {
					anim.Play( "target_sight_arrived" );
				}
			}
			else {
				Animation anim = _targetGround.GetComponent<Animation>();
				if( anim != null ) {
					anim.Play( "target_sight_out" );
				}
			}

			// Destroyed after 1 second so the animation can finish; the field is cleared now so a
			// new marker can be made.
			Destroy( _targetGround, 1.0f );
			_targetGround = null;
		}
	}

	//------------------------------------------------------

	void SetTargetCursor( CharaBehavior chara ) {
		Vector3 center = chara._transform.position;
		Vector3 startPos = chara._transform.position;
		bool isBowType = chara._param.weaponType.IsBow();
		bool attackFixed = false;
		bool isSummonAttack = chara.IsSummon() && chara._ability.AttackRange != null;

		// Lines start at the ground marker when one exists, else at the character.
		if( _targetGround != null ) {
			center = _targetGround.transform.position;
			startPos = center;
		}


		if( isBowType ) {
			if( _targetEnemy != null ) {
				center = _targetEnemy._transform.position;
				attackFixed = true;
			}
			else if( chara._enemyTarget != null && _targetGround == null ) {
				center = chara._enemyTarget._transform.position;
				attackFixed = true;
			}
			else if( !isSummonAttack ) {
				List<BattleUtil.Pair<CharaBehavior, float>> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.FindShot( chara, chara._type.GetOpposition(), center );
				if( enemies.Count > 0 ) {
					center = enemies[ 0 ].Chara._transform.position;
					attackFixed = true;
				}
			}
		}
		else {
			if( _targetEnemy != null ) {
				center = _targetEnemy._transform.position;
				center.x = chara._transform.position.x;
			}
		}

		SetTargetCursorImpl( chara, center, startPos, attackFixed, isSummonAttack );
	}

	/// <summary>
	/// Marks enemies in range with gauge cursors and draws lines to them, reusing pooled lines by
	/// index; lines are drawn only while no enemy is locked, except in the limited-hit case.
	/// </summary>
	void SetTargetCursorImpl( CharaBehavior chara, Vector3 center, Vector3 startPos, bool isArcherTarget, bool isSummonAttack ) {

		int lineCount = 0;

		List<CharaBehavior> enemies = SingletonMonoBehaviour<CharacterManager>.Instance.GetEnemies();
		if( isSummonAttack ) {
			//いばらの巻き
			int limitHitCount = chara._ability.GetLimitHitCount();
			if( limitHitCount > 0 ) {
				List<BattleUtil.Pair<CharaBehavior, float>> pairs = new List<BattleUtil.Pair<CharaBehavior, float>>( 8 );
				foreach( CharaBehavior enemy in enemies ) {
					bool isIn = chara._range.IsRangeIn( chara._ability.AttackRange, enemy, center );
					if( isIn ) {
						Vector3 dist = enemy._transform.position - center;
						dist.y = 0.0f;
						float sqrDist = dist.sqrMagnitude;
						pairs.Add( new BattleUtil.Pair<CharaBehavior, float>( enemy, sqrDist ) );
					}
					else {
						enemy._statusGauge.SetCursor( false, false );
					}
				}

				pairs.Sort( BattleUtil.Compare );

				for( int i = 0; i < pairs.Count; ++i ) {
					pairs[ i ].Chara._statusGauge.SetCursor( i < limitHitCount, false );
					if( i < limitHitCount ) {
						AddCursorLine( startPos, pairs[ i ].Chara, i );
						lineCount++;
					}
				}
			}
			else {
				foreach( CharaBehavior enemy in enemies ) {
					bool isIn = chara._range.IsRangeIn( chara._ability.AttackRange, enemy, center );
					enemy._statusGauge.SetCursor( isIn, false );
					if( isIn && _targetEnemy == null ) {
						AddCursorLine( startPos, enemy, lineCount++ );
					}
				}
			}
		}
		else if( isArcherTarget ) {
			foreach( CharaBehavior enemy in enemies ) {
				bool isIn = SingletonMonoBehaviour<CharacterManager>.Instance.CheckBowShot( chara, CharaType.Enemy, center, enemy, 1.8f );
				enemy._statusGauge.SetCursor( isIn, false );
				if( isIn && _targetEnemy == null ) {
					AddCursorLine( startPos, enemy, lineCount++ );
				}
			}
		}
		else {
			foreach( CharaBehavior enemy in enemies ) {
				bool isIn = SingletonMonoBehaviour<CharacterManager>.Instance.CheckShot( chara, CharaType.Enemy, center, false, enemy );
				enemy._statusGauge.SetCursor( isIn, false );
				if( isIn && _targetEnemy == null ) {
					AddCursorLine( startPos, enemy, lineCount++ );
				}
			}
		}

		// Hides pooled lines beyond those used this frame.
		DisableCursorLine( lineCount );
	}

	void AddCursorLine( Vector3 src, CharaBehavior enemy, int count ) {
		Vector3 target = enemy._transform.position;
		GameObject line = null;
		if( _cursorLines.Count <= count ) {
			line = GameObject.Instantiate( _cursorLinePrefab ) as GameObject;
			_cursorLines.Add( line );
		}
		else line = _cursorLines[ count ];
		if( line == null ) return;

		line.SetActive( true );
		src.y = 1.0f;
		target.y = 1.0f;

		Vector3 direction = target - src;
		Vector3 normal = ( 1.0f * direction.normalized );

		src = src + normal;
		target = target - normal;

		direction = target - src;

		Transform tr = line.transform;
		tr.position = src;

		float length = direction.magnitude;

		tr.localScale = new Vector3( 10.0f, 10.0f, length );

		//UVスケールを調整
		Renderer render = line.GetComponentInChildren<Renderer>();
		if( render != null && render.material != null ) {
			render.material.SetTextureScale( "_MainTex", new Vector2( 1.0f, length * 0.5f ) );
		}

		//y軸回転角を求めて適用
		tr.localRotation = Quaternion.identity;
		float deg = WcMath.GetAngleY( new Vector3( 0.0f, 0.0f, 1.0f ), direction );
		tr.localRotation = Quaternion.Euler( new Vector3( 0.0f, deg, 0.0f ) );
	}

	/// <summary>
	/// Keeps these lines for reuse instead of destroying them.
	/// </summary>
	void DisableCursorLine( int count ) {
		for( int i = count; i < _cursorLines.Count; i++ ) {
			_cursorLines[ i ].SetActive( false );
		}
	}

	/// <summary>
	/// Destroys every pooled line so the pool restarts empty.
	/// </summary>
	void ClearCursorLine() {
		for( int i = 0; i < _cursorLines.Count; i++ ) {
			Destroy( _cursorLines[ i ] );
		}
		_cursorLines.Clear();
	}
}
