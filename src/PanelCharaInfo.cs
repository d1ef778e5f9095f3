/*
 * Shows one character's detail panel. Given a character index, it rebuilds a set of list items
 * under a UI table, fills the compatibility gauges and the name label, then starts two coroutines
 * that wait for the asset bundle manager before applying the standing texture and spawning the 3D
 * model. Tapping the texture steps through alternative texture IDs from a fixed table, and the
 * avatar button saves the current character and texture to local storage. Dragging the model spins
 * it with decaying speed; enough accumulated spin triggers a timed stun motion, and repeated taps
 * trigger a held guard pose. Initialize must run before SetInfo, and Update does nothing until a
 * model animation exists.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class PanelCharaInfo : MonoBehaviour
{
	/// <summary>
	/// Taps counted on the 3D model past this value trigger the guard pose in OnFingerTap.
	/// </summary>
	private const int					_contiunousTouchMax		= 6;	// 最大6回タッチ
	/// <summary>
	/// Update also uses this as the clip time at which the guard animation is frozen.
	/// </summary>
	private const float					_contiunousTouchTime	= 0.3f;	// 0.3秒以内

	private const int					_hpMax					= 10000;
	private const int					_atkMax					= 10000;
	[SerializeField] public UITable		_uiTable				= null;	// uitable
	[SerializeField] public UIScrollView	_detailDragPanel	= null;
	[SerializeField] public UIViewport	_modelViewPort			= null;	// 3dカメラ
	[SerializeField] public UITexture	_charaTexture			= null;	// キャラテクスチャ
	[SerializeField] public UIButton	_avatarBtn				= null;	// ボタン
	[SerializeField] public UILabel		_charaNameTxt			= null;	//キャラ名
	[SerializeField] public UILabel		_avatarBtnTxt			= null;	// ボタン名
	[SerializeField] public UILabel		_avatarBtnTxtS			= null;	// ボタン名(合図用)
	[SerializeField] public Transform	_nullCharaModel			= null;	// モデル表示用
	[SerializeField] public GameObject	_nullChara3d			= null;
	[SerializeField] public GameObject	_nullSkillInfoWindow	= null;
	[SerializeField] public GameObject	_nullReplay				= null;
	[SerializeField] public GameObject	_objBtnDrama			= null;
	[SerializeField] public GameObject	_objBtnAvatar			= null;
	[SerializeField] public BoxCollider _avatarBtnCollider		= null;
	[SerializeField] public UIEventTrigger	_evTriggerBack		= null; // イベントトリガー
	[SerializeField] public UIEventTrigger	_evTriggerDrama		= null; // イベントトリガー
	[SerializeField] public UIEventTrigger	_evTriggerChara		= null; // イベントトリガー
	[SerializeField] public UIEventTrigger	_evTriggerAvatarSet = null; // イベントトリガー
	/// <summary>
	/// Index 0 is attacker, 1 rider and 2 shooter, as SetCharaInfoText fills them; SetMatchParam
	/// skips indexes past the array length.
	/// </summary>
	[SerializeField] public _MatchParam[]	_matchParam			= null;	// 相性

	private CharaQuestListItem		_questListItem			= null;
	private ProfileListItem			_profileListItem		= null;
	private DetailListItem			_detailListItem			= null;
	private QuestReplayWindow		_questReplayWindow		= null;
	private RewriterAbilityListBox	_abilityListBox			= null;
	private FriendshipListItem		_friendshipListItem		= null;
	/// <summary>
	/// StartModelLoad picks from this at random; with one entry the weapon is always -1.
	/// </summary>
	private static readonly int[]	_defaultWeapon			= new int[] { 
		-1 // 白
	};
	private string					_charaTextureName		= null;
	private int						_charaId				= 0;
	private int						_weaponId				= 0;
	/// <summary>
	/// Sign applied to the spin angle in Update: -1 after a drag whose x delta is positive, 1
	/// otherwise.
	/// </summary>
	private int						_rotDirection			= 1;
	private int						_continuousTouchNum		= 0;	// タップの回数
	/// <summary>
	/// Parts returned by PartyFactory.CreateLive; element 0 carries the character Animation, and
	/// element 2, when non-null, carries a second Animation driven with the same clip names.
	/// </summary>
	private GameObject[]			_charaModel				= null;
	private Animation				_charaAnim				= null;
	private Animation				_horseAnim				= null;
	private AnimationState			_animState				= null;

	private bool					_bTouchStart			= false;
	private bool					_bRotateModel			= false;
	private bool					_bSpMotionPlaying		= false;
	/// <summary>
	/// When set, Update ends the special motion after _timeSkillAnimeAllTime seconds instead of
	/// waiting for the clip to stop.
	/// </summary>
	private bool					_bSkillAnimeTimeHandle	= false;
	private float					_timeSkillAnimePassTime	= 0f;
	private float					_timeSkillAnimeAllTime	= 0f;
	/// <summary>
	/// Sum of per-frame angles during the decaying spin; over 1800 it can trigger the stun motion,
	/// and it is cleared when spinning stops.
	/// </summary>
	private float					_stunRotAccumulate		= 0f;
	private float					_touchWaitTime			= 0f;
	/// <summary>
	/// Grows only in Update after a model exists, and SetInfo resets it, so FingerGestureEnable
	/// also waits for the model.
	/// </summary>
	private float					_counter				= 0f;
	/// <summary>
	/// Degrees per frame applied by Update; 0.4 splits the decaying spin from the steady spin.
	/// </summary>
	private float					_rotAngle				= 0f;
	private string					_curAnim				= null;

	// コルーチン用
	private IEnumerator				_coLoadCharaTex			= null;
	private IEnumerator				_coLoadCharaModel		= null;

	/// <summary>
	/// Set only after LoadCharaWhole applies the first texture, so texture taps cannot cycle it
	/// mid-load.
	/// </summary>
	private bool					_bCharaTouchEnable		= false;
	/// <summary>
	/// Starts as the character ID and then steps through that character's table list in
	/// EventClickChara.
	/// </summary>
	private int						_curTexID				= 0;


	private InitDesc				_initDesc;

	/// <summary>
	/// Hides the 3D root and avatar button until loads finish, and wires the four NGUI triggers
	/// once; the handlers read _initDesc, which Initialize sets.
	/// </summary>
	void Awake()
	{
		_charaModel				= null;
		_charaAnim				= null;
		_horseAnim				= null;
		_curAnim				= string.Empty;

		_nullChara3d.SetActive(false);
		_objBtnAvatar.SetActive(false);

		_evTriggerBack.onClick.Add(new EventDelegate(EventClickBack));
		_evTriggerDrama.onClick.Add(new EventDelegate(EventClickDrama));
		_evTriggerChara.onClick.Add(new EventDelegate(EventClickChara));
		_evTriggerAvatarSet.onClick.Add(new EventDelegate(EventClickAvatarSet));
	}

	/// <summary>
	/// Stores the description and points the viewport at its camera. A starting angle of 0.4 falls
	/// into Update's steady-spin branch, so the model turns slowly until the first drag. Dropping
	/// the list references makes the next SetInfo create new items.
	/// </summary>
	public void Initialize(InitDesc desc)
	{
		// 初期化
		_initDesc				= desc;
		_modelViewPort.sourceCamera = desc._cam2d;
		_rotAngle				= 0.4f;
		_abilityListBox			= null;
		_questListItem			= null;
		_profileListItem		= null;
		_detailListItem			= null;
		_friendshipListItem		= null;

		_charaTextureName		= null;
	}

	//キャラクタ画像のID配列
	private readonly CharaTextureData[] charaTexDataTbl =
	{
		new CharaTextureData { charaID = 1, texIDList = new List<int>() { 1, 99011 } },	//ハンプティ・ダンプティ
		new CharaTextureData { charaID = 2, texIDList = new List<int>() { 2, 90021, 90022, 90023, 90024, 90025, 90026, 99020, 99021, 99022, 99023, 99024, 99025, 99026 } },	//ヴォルフガング
		new CharaTextureData { charaID = 3, texIDList = new List<int>() { 3, 90031, 90032, 90033, 90034, 90035, 99030, 99031, 99032, 99033, 99034 } },	//月百姫
		new CharaTextureData { charaID = 4, texIDList = new List<int>() { 4, 90041, 90042, 90043, 90044, 99040, 99041, 99042, 99043 } },	//李書文
		new CharaTextureData { charaID = 5, texIDList = new List<int>() { 5, 90051, 90052, 90053, 90054, 99050, 99051, 99052, 99053, 99054 } },	//玄奘三蔵
		new CharaTextureData { charaID = 6, texIDList = new List<int>() { 6, 90061, 90062, 90063, 90064, 90065, 90066, 99060, 99061, 99062, 99063, 99064, 99065, 99066 } },	//項羽
		new CharaTextureData { charaID = 9, texIDList = new List<int>() { 9, 90091, 90092, 90093, 90094, 90095, 90096 } },	//ブーディカ
		new CharaTextureData { charaID = 11, texIDList = new List<int>() { 11, 90111, 90112, 90113, 90114, 99110, 99111, 99112, 99113, 99114 } },	//アマデウス
		new CharaTextureData { charaID = 12, texIDList = new List<int>() { 12, 90121, 90122, 90123, 90124, 99120, 99121, 99122, 99123, 99124 } },	//邪馬台卑弥呼
		new CharaTextureData { charaID = 13, texIDList = new List<int>() { 13, 90131, 90132, 90133, 90134, 90135, 90136, 90137, 99130, 99131, 99132, 99134, 99135, 99136, 99137 } },	//エジソン
	};

	/// <summary>
	/// Inspector-set widgets for one gauge: a percentage label, the fill sprite that SetMatchParam
	/// resizes, and the base sprite whose width is the full scale.
	/// </summary>
	[Serializable]
	public class _MatchParam
	{
		public UILabel		_rateNum;
		public UISprite		_gauge;
		public UISprite		_gaugeBase;
	}

	/// <summary>
	/// The constructor enables buttons and leaves the other fields null; SetInfo(int) reads
	/// _partyMgr, and the touch raycast reads _cam2d.
	/// </summary>
	public class InitDesc
	{
		public Camera	_cam2d;
		public bool		_btnEnable;
		public PartyManager		_partyMgr;
		public Action			_onClickExitCB;	// 退去コールバック
		public Action<int>		_reqPlayDramaCB; // ドラマ再生<クエストID>

		public InitDesc()
		{
			_cam2d			= null;
			_btnEnable		= true;
			_partyMgr		= null;
			_onClickExitCB	= null;
			_reqPlayDramaCB	= null;
		}
	}

	/// <summary>
	/// Returns true only when the Android back key was pressed while the replay window was showing,
	/// consuming the press by hiding the window; otherwise it returns false.
	/// </summary>
	public bool CheckAndroidBackKey()
	{
		if( SequenceManager.IsAndroidBack() == false )
			return false;

		if( _questReplayWindow.gameObject.activeSelf )
		{
			// readplay表示中
			_questReplayWindow.gameObject.SetActive(false);
			return true;
		}

		return false;
	}

	public void SetInfo(int id)
	{
		// Resolves the member through the description's party manager and forwards its stored
		// index to the long overload.
		PartyManager.MemberData data = _initDesc._partyMgr.GetChara( 0,id );

		SetInfo( data._charaInfo.idx );
	}

	public void SetInfo(long idx)
	{
		// 初期化
		StopCoroutines();

		_counter = 0f;
		_continuousTouchNum = 0;
		_touchWaitTime = 0f;
		_rotDirection = 1;
		_bRotateModel = false;
		_bTouchStart = false;
		_bSpMotionPlaying = false;
		_bSkillAnimeTimeHandle = false;

		_objBtnAvatar.SetActive(false);

		// パラメータ解析
		CharaInfo data = DataManager.user.player.GetCharaInfoByIndex(idx);
		// liveParam may be null; SetCharaParamText then leaves the name label empty.
		liveCharaParameter liveParam = DataManager.live.get(data.ID);
		
		if (_initDesc._btnEnable)
		{
			// The drama button is hidden for character IDs 1 and 9. For ID 9, the first call
			// activates it and the second deactivates it.
			_objBtnDrama.SetActive(!(data.ID == 1));
			_objBtnDrama.SetActive(_objBtnDrama.activeSelf && !(data.ID == 9));
		}
		else
		{
			_objBtnDrama.SetActive(false);
		}
		
		// Destroys the previous character's items before the Set*Data methods run, so those
		// methods create fresh ones instead of reusing them.
		ListItemReset();
		SetFriendShipData(data);
		SetSkillData(data);
		SetProfileData(data);
		// This must come before StartModelLoad, because SetCharaModel later writes to
		// _detailListItem.
		SetDetailData(data);
		SetProfileQuestData(data);

		_detailDragPanel.DisableSpring();
		// The table is repositioned after the new children are added, then the scroll view is
		// moved back to its start for the new character.
		_uiTable.Reposition();
		ResetListPosition();

		//キャラクタ情報解析
		SetCharaInfoText(data);
		SetCharaParamText(liveParam);
		StartTextureLoad(data.ID);
		StartModelLoad(data.ID);
	}

	/// <summary>
	/// リスト初期化
	/// </summary>
	private void ListItemReset()
	{
		// Each item is destroyed and its reference nulled. The quest replay window is not touched
		// here and is reused across characters.
		if (_abilityListBox != null)
		{
			NGUITools.Destroy(_abilityListBox.gameObject);
			_abilityListBox = null;
		}

		if (_questListItem != null)
		{
			NGUITools.Destroy(_questListItem.gameObject);
			_questListItem = null;
		}

		if (_profileListItem != null)
		{
			NGUITools.Destroy(_profileListItem.gameObject);
			_profileListItem = null;
		}

		if (_friendshipListItem != null)
		{
			NGUITools.Destroy(_friendshipListItem.gameObject);
			_friendshipListItem = null;
		}

		if (_detailListItem != null)
		{
			NGUITools.Destroy(_detailListItem.gameObject);
			_detailListItem = null;
		}
	}

	/// <summary>
	/// 装備情報
	/// </summary>
	/// <param name="info"></param>
	private void SetSkillData(CharaInfo info)
	{
		// 装備情報
		GameObject obj = NGUITools.AddChild(_uiTable.gameObject, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/RewriterAbilityListBox") as GameObject);
		// Instantiates the prefab under the table on every call, relying on ListItemReset having
		// destroyed the earlier instance.
		_abilityListBox = obj.GetComponent<RewriterAbilityListBox>();
		_abilityListBox.Initialize(info);
	}
	

	/// <summary>
	/// リンククエスト
	/// </summary>
	/// <param name="info"></param>
	private void SetQuestData(CharaInfo info)
	{
		// 常設イベントにプレイできるものがあるか
		GameObject index = null;

		// Any uncleared quest clears bCleared and records the first uncleared digest; the first
		// playable quest replaces the digest and ends both loops. Example: quest A is cleared, B
		// is uncleared and C is playable, giving digest C and bCleared false.
		EpisodeInfo[] Episodelist = DataManager.episode.getRelaterEpisode(info.ID);
		QuestDigest wkquest = null;

		bool bPlayable = false;
		// Starting true means a null or empty episode list counts as all cleared, so no item is
		// created.
		bool bCleared = true;

		if (Episodelist != null)
		{
			foreach (EpisodeInfo episode in Episodelist)
			{
				if (episode.quest == null)
					continue;

				foreach (int quest in episode.quest)
				{
					if (!DataManager.quest.isCleared(quest))
					{
						bCleared = false;

						if (wkquest == null)
						{
							wkquest = DataManager.quest.findDigest(quest);
						}
					}

					if (DataManager.quest.isPlayable(quest))
					{
						wkquest = DataManager.quest.findDigest(quest);
						bPlayable = true;
						break;
					}
				}
				if (bPlayable == true)
					break;
			}
		}

		if (bPlayable || !bCleared)
		{
			index = NGUITools.AddChild(_uiTable.gameObject, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CharaQuestListItem") as GameObject);
			_questListItem = index.GetComponent<CharaQuestListItem>();
			_questListItem.Initialize(this.gameObject);
			_questListItem.SetCharaQuestInfo(wkquest, QuestType.LiveChara, info.ID, bCleared);
		}
	}

	/// <summary>
	/// プロフィール設定
	/// </summary>
	/// <param name="info"></param>
	private void SetProfileData(CharaInfo info)
	{
		// Created only when null, which after ListItemReset is every SetInfo call.
		if (_profileListItem == null)
		{
			_profileListItem = ProfileListItem.Create( _uiTable.gameObject );
		}
		_profileListItem.SetCharaInfo( info.ID );
	}

	private void SetDetailData(CharaInfo info)
	{
		if (_detailListItem == null)
		{
			_detailListItem = DetailListItem.Create( _uiTable.gameObject );
		}
		_detailListItem.SetCharaInfo( info.ID );
	}

	/// <summary>
	/// フレンドシップ設定
	/// </summary>
	/// <param name="info"></param>
	private void SetFriendShipData(CharaInfo info)
	{
		if (_friendshipListItem == null)
		{
			_friendshipListItem = FriendshipListItem.Create(_uiTable.gameObject);
		}

		_friendshipListItem.SetInfo(info);
	}

	private void SetProfileQuestData(CharaInfo info)
	{
		if (_questReplayWindow == null)
		{
			// Created once under _nullReplay and kept; each SetInfo rebinds it to the new
			// character and hides it.
			_questReplayWindow = QuestReplayWindow.Create(_nullReplay);
		}
		_questReplayWindow.SetCharaInfo(this.gameObject, info.ID, OnClickCloseReplayWindow);
		_questReplayWindow.gameObject.SetActive( false );
	}

	/// <summary>
	/// アセット読み込み要求
	/// </summary>
	private void LoadRequest(Type fileType, string filePath, string fileName)
	{
		// Queues the asset at normal priority on the shared bundle manager.
		AssetBundleManager.Instance.LoadRequest( fileType, filePath, fileName, AssetBundleManager.ePriority.Normal );
	}

	/// <summary>
	/// キャラモデル読み込み
	/// </summary>
	/// <param name="id"></param>
	private void StartModelLoad(int id)
	{
		// The old model and its animations are released before the new one is requested.
		ModelDestroy();
		_charaId = id;

		// 武器指定で描画
		System.Random rnd = new System.Random();
		// Next(n) returns 0 to n-1, so the single-entry table always yields index 0.
		int index = rnd.Next(_defaultWeapon.Length);
		_weaponId = _defaultWeapon[index];
		
		// Requests the model's assets; LoadCharaModel then polls the bundle manager before
		// building the model.
		PartyFactory.LoadLive( _charaId, _weaponId );

		_coLoadCharaModel = LoadCharaModel();
		StartCoroutine(_coLoadCharaModel);
	}

	private void ModelDestroy()
	{
		// Animations are stopped before the parts are destroyed. The nulled references let Update
		// and the gesture handlers skip work while no model exists.
		if( _charaModel != null )
		{
			if( _charaAnim != null )
			{
				_charaAnim.Stop();
			}
			if( _horseAnim != null )
			{
				_horseAnim.Stop();
			}
			for (int i = 0; i < _charaModel.Length; ++i)
			{
				WcUtil.SafeDestroy(ref _charaModel[i]);
			}

			_charaModel = null;
			_charaAnim = null;
			_horseAnim = null;
		} 
	}

	private void StartTextureLoad(int id, bool needReset = true)
	{
		// Shows the default texture while loading unless the caller asks to keep the current one.
		if( needReset )
		{
			PartyTextureUtil.Default( _charaTexture );
		}

		_curTexID = id;
		_bCharaTouchEnable = false;

		// Array.Find returns null when the ID has no table entry, which selects the single-texture
		// branch.
		CharaTextureData charaTexData = Array.Find(charaTexDataTbl, p => { return p.charaID == id; });

		// The first texture shown is always the character's own ID, even when the table lists
		// variants.
		_charaTextureName = TextureManager.GetPartyCharaStandFileName(id);

		if (charaTexData != null && charaTexData.texIDList != null)
		{
			//charaTexDataにデータがある場合

			foreach (int texId in charaTexData.texIDList)
			{
				// Every listed variant is requested now if missing, so EventClickChara can switch
				// textures later without loading.
				string fileName = TextureManager.GetPartyCharaStandFileName(texId);
				if (!TextureManager.Exists(fileName)
				)
				{
					TextureManager.LoadPartyCharaStand(fileName);
				}
			}
		}
		else
		{
			//charaTexDataにデータがなく、まだloadされていない場合
			if (!TextureManager.Exists(_charaTextureName))
			{
				TextureManager.LoadPartyCharaStand(_charaTextureName);
			}
		}

		// テクスチャロード待ち
		_coLoadCharaTex = LoadCharaWhole();
		StartCoroutine(_coLoadCharaTex);
	}

	private void StopCoroutines()
	{
		// Both enumerators are stored when started so they can be stopped here by reference.
		if ( _coLoadCharaTex != null )
		{
			StopCoroutine(_coLoadCharaTex);
		}
		if( _coLoadCharaModel != null )
		{
			StopCoroutine(_coLoadCharaModel);
		}
	}

	/// <summary>
	/// キャラモデルの読み込みを待つ
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadCharaModel()
	{
		var bundleManager = AssetBundleManager.Instance;
		var loading = true;
		while( loading )
		{
			// IsLoadFinish is checked before yielding, so at least one frame passes even when
			// nothing is pending.
			loading = !bundleManager.IsLoadFinish();
			yield return null;
		}
		// キャラの3D生成
		SetCharaModel();
		yield return null;
	}

	private IEnumerator LoadCharaWhole()
	{
		// 読み込み完了を待つ
		var bundleManager = AssetBundleManager.Instance;
		var loading = true;
		while( loading )
		{
			loading = !bundleManager.IsLoadFinish();
			yield return null;
		}
		// Applies the texture name chosen in StartTextureLoad.
		PartyTextureUtil.ApplyTo(_charaTexture, _charaTextureName);

		// 表示位置調整
		_charaTexture.MarkAsChanged();

		// アバター変更ボタン
		if( _charaId != 1 )
		{
			_objBtnAvatar.SetActive(true);
			ChangeActiveAvatarButton(!IsAvatar(_charaId));
		}

		// Texture taps are enabled only now, after the first texture is applied.
		_bCharaTouchEnable = true;

		yield return null;
	}

	/// <summary>キャラクタ設定</summary>
	private void SetCharaModel()
	{
		// キャラの3D生成
		_charaModel = PartyFactory.CreateLive(_charaId, _weaponId, _nullCharaModel);
		
		// 位置を変更
		_nullCharaModel.localRotation = Quaternion.AngleAxis(20f, Vector3.up);
		// The model is turned 20 degrees about Y and scaled to 0.9. The branch below shrinks it to
		// 0.81 when part 2 exists.
		_nullCharaModel.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);

		_bSpMotionPlaying = false;
		_bSkillAnimeTimeHandle = false;

		// chara用レイヤー設定
		int playerLayer = LayerMask.NameToLayer("Player");
		// Applied after creation so the recursive call also covers the newly spawned children.
		_nullChara3d.SetLayerRecursively(playerLayer);


		_charaAnim = _charaModel[0].GetComponent<Animation>();
		
		if( _charaModel[2] != null )
		{
			_nullCharaModel.transform.localScale = new Vector3(0.81f, 0.81f, 0.81f);
			_horseAnim = _charaModel[2].GetComponent<Animation>();
		}

		// 3D描画を開始
		_nullChara3d.gameObject.SetActive(true);

		// 移動
		_curAnim = ePartyMotion.Walk.ToString();
		SetMotionCrossFade(_curAnim);
		
		// Assumes _detailListItem exists, which SetDetailData ensures earlier in SetInfo.
		_detailListItem.VoiceLoadDone = true;
	}

	/// <summary>
	/// モーション設定
	/// </summary>
	/// <param name="anim"></param>
	private void SetMotionCrossFade(string anim)
	{
		// Cross-fades when something is already playing, and plays directly otherwise so the first
		// motion starts without a blend. Clips that are not looping are set to ClampForever to
		// hold their last pose. The second part's Animation receives the same clip name.
		if( _charaAnim != null )
		{
			if( _charaAnim.isPlaying )
			{
				_charaAnim.CrossFade(anim);
			}
			else
			{
				_charaAnim.Play(anim);
			}
			_animState = _charaAnim[anim];
			if (_animState != null
			&&  _animState.wrapMode != WrapMode.Loop)
			{
				_animState.wrapMode = WrapMode.ClampForever;
			}
		}
		
		if (_horseAnim != null)
		{
			if( _horseAnim.isPlaying )
			{
				_horseAnim.CrossFade(anim);
			}
			else
			{
				_horseAnim.Play(anim);
			}
			var horseAnimState = _horseAnim[anim];
			if (horseAnimState != null
			&&  horseAnimState.wrapMode != WrapMode.Loop)
			{
				horseAnimState.wrapMode = WrapMode.ClampForever;
			}
		}
	}

	/// <summary>
	/// 表示非表示切り替え
	/// </summary>
	/// <param name="flag"></param>
	public void Hide(bool flag)
	{
		// True hides the panel. False shows it, restores the Player layer and restarts the walk
		// motion; unlike Hide(), it does not stop coroutines.
		gameObject.SetActive(!flag);

		if (!flag)
		{
			// 画面再表示
			int playerLayer = LayerMask.NameToLayer("Player");
			_nullChara3d.SetLayerRecursively(playerLayer);

			_curAnim = ePartyMotion.Walk.ToString();
			SetMotionCrossFade(_curAnim);
		}
	}

	/// <summary>
	/// 相性情報も
	/// </summary>
	/// <param name="info"></param>
	private void SetCharaInfoText(CharaInfo info)
	{
		if (info != null)
		{
			// Gauges are filled in attacker, rider, shooter order. A null info leaves the previous
			// values on screen.
			int matchAttacker = BattleParam.GetJobMatching(info, JobType.Attacker);
			int matchRider = BattleParam.GetJobMatching(info, JobType.Rider);
			int matchShooter = BattleParam.GetJobMatching(info, JobType.Shooter);
			SetMatchParam(0, matchAttacker);
			SetMatchParam(1, matchRider);
			SetMatchParam(2, matchShooter);
		}
	}

	/// <summary>
	/// 相性値設定
	/// </summary>
	/// <param name="index"></param>
	/// <param name="matchRate"></param>
	private void SetMatchParam(int index, int matchRate)
	{
		if (index < _matchParam.Length)
		{
			_matchParam[index]._rateNum.text = "[i]"+ matchRate.ToString()+ "％[/i]";

			// The full gauge width stands for 150 percent. Example: a rate of 75 on a 300-pixel
			// base gives 0.5 × 300 = 150 pixels, and the fill keeps its own height.
			float rate = matchRate / 150.0f;
			int x = _matchParam[index]._gaugeBase.width;
			int y = _matchParam[index]._gauge.height;

			_matchParam[index]._gauge.SetDimensions((int)((float)x *rate), y);
		}
	}

	/// <summary>
	/// キャラクタ名などの設定
	/// </summary>
	/// <param name="param"></param>
	private void SetCharaParamText(liveCharaParameter param)
	{
		string name = string.Empty;
		if( param == null )
		{
		}
		else
		{
			// Replaces a fixed marker inside the real name with the player's hero name.
			name = param.name_real.Replace(
				"※※※※※※※",
				DataManager.user.player.heroName
			);
		}

		_charaNameTxt.text = name;
	}
	
	private string DbgGetString( string prefix, string src )
	{
		return prefix + src;
	}

	#region リスト回り
	private void ResetListPosition()
	{
		_detailDragPanel.DisableSpring();
		_detailDragPanel.ResetPosition();
		// After ResetPosition, moving by the negated local position returns the panel to its local
		// origin; for example, (0, 120, 0) moves by (0, -120, 0).
		Vector3 temp = _detailDragPanel.transform.localPosition;
		temp *= -1;
		_detailDragPanel.MoveRelative(temp);
	}
	#endregion


	void Update()
	{
		if (_charaAnim == null)
			return;

		if (_bSpMotionPlaying)
		{
			// The guard clip plays only until 0.3 seconds, then its time is clamped and speed
			// zeroed. That pose holds until the 3-second timer below ends the motion.
			if (_curAnim == ePartyMotion.Guard.ToString())
			{
				var animState = _charaAnim[ePartyMotion.Guard.ToString()];
				if (animState.time > _contiunousTouchTime)
				{
					animState.time = _contiunousTouchTime;
					animState.speed = 0f;
				}
			}


			// 時間指定のモーション
			if (_bSkillAnimeTimeHandle)
			{
				_timeSkillAnimePassTime += Time.deltaTime;
				// Example: with 3 seconds set and frames of about 0.0167 s, the rate reaches 1
				// after about 180 frames, and walking resumes.
				float rate = _timeSkillAnimePassTime / _timeSkillAnimeAllTime;
				if (rate >= 1f)
				{
					_bSkillAnimeTimeHandle = false;
					_bSpMotionPlaying = false;

					_curAnim = ePartyMotion.Walk.ToString();
					SetMotionCrossFade(_curAnim);
				}
			}

			else
			{
				// Special motions without a timer end when the clip stops playing.
				if (!_charaAnim.IsPlaying(_curAnim))
				{
					_bSpMotionPlaying = false;

					_curAnim = ePartyMotion.Walk.ToString();
					SetMotionCrossFade(_curAnim);
				}
			}
		}
		else
		{
			
			if (!_bTouchStart)
			{
				// A stun needs the spin to have slowed below 0.8 with more than 1800 accumulated
				// degrees, while _bTouchStart is false.
				if (_rotAngle < 0.8f && _stunRotAccumulate > 1800 && !_charaAnim.IsPlaying(CharaMotionType.Stun.ToString()))
				{
					// スタン!
					SetMotionCrossFade(ePartyMotion.Stun.ToString());

					_bSkillAnimeTimeHandle = true;
					_bSpMotionPlaying = true;
					_timeSkillAnimeAllTime = 3f;
					_timeSkillAnimePassTime = 0f;

					_stunRotAccumulate = 0;
				}
			}


			// Each frame adds the angle to the accumulator and scales it by 0.9. A start of 20
			// gives 20, 18, 16.2 and so on, summing to about 196 before zeroing. Passing 1800
			// before the angle drops below 0.8 takes a single drag delta of roughly 181 or more.
			if (_rotAngle > 0.4f)
			{
				// 収束&回転
				float rotAgnle = (_rotAngle) * _rotDirection;
				_stunRotAccumulate += _rotAngle;

				_nullCharaModel.Rotate(Vector3.up, rotAgnle);
				_rotAngle *= 0.9f;

				if (_rotAngle < 0.4f)
				{
					// Zeroing below 0.4 means only the initial 0.4 from Initialize ever reaches
					// the steady-spin branch.
					_rotAngle = 0f;
				}
			}
			else if(_rotAngle > 0f)
			{
				// 回転だけ
				float rotAgnle = (_rotAngle) * _rotDirection;

				_nullCharaModel.Rotate(Vector3.up, rotAgnle);
			}
			else
			{
				// The accumulator resets only once spinning has fully stopped.
				_stunRotAccumulate = 0f;
			}
		}

		_counter += Time.deltaTime;
	}

	void OnEnable()
	{
		// Subscribes to the global FingerGestures events while enabled. OnDisable removes the same
		// handlers and stops pending loads.
		FingerGestures.OnFingerTap						+= OnFingerTap;
		FingerGestures.OnFingerDown						+= OnFingerDown;
		FingerGestures.OnFingerDragBegin				+= OnFingerDragBegin;
		FingerGestures.OnFingerDragMove					+= OnFingerDragMove;
	}

	void OnDisable()
	{
		StopCoroutines();

		FingerGestures.OnFingerTap						-= OnFingerTap;
		FingerGestures.OnFingerDown						-= OnFingerDown;
		FingerGestures.OnFingerDragBegin				-= OnFingerDragBegin;
		FingerGestures.OnFingerDragMove					-= OnFingerDragMove;
	}

	void OnDestroy()
	{
		// Releases the model parts and stops their animations.
		ModelDestroy();
	}
	/// <summary>
	/// タッチされたオブジェクトの名前を取得
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	private string GetTouchColliderName(Vector2 pos)
	{
		string res = string.Empty;
		// Casts from the 2D camera through the screen point. It returns the hit object's name, or
		// an empty string that matches none of the names the handlers check.
		var ray = _initDesc._cam2d.ScreenPointToRay(pos);
		RaycastHit hit;
		if (	Physics.Raycast(ray, out hit)
		    &&	hit.collider != null
		    &&	hit.collider.enabled
		)
		{
			res = hit.collider.gameObject.name;
		}
		return res;
	}

	public void Hide()
	{
		StopCoroutines();

		gameObject.SetActive(false);
	}

	#region 遊ぶ ファインガスチャー
	// 遊ぶ　ファインガスチャー
	void OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if (!FingerGestureEnable())
		{
			return;
		}

		string name = GetTouchColliderName(fingerPos);

		// Taps on the detail image only play a sound.
		if (name == "Detail_Image")
		{
			Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		}
		else
		{
			// 3Dモデルタッチ
			if (name == "Touch_3d")
			{
				if (_charaModel != null)
				{
					if (!_bSpMotionPlaying)
					{
						// Counts taps on the model while no special motion runs. The first tap
						// only sets _bTouchStart, which also blocks Update's stun check until a
						// drag clears it. With a maximum of 6, the seventh counted tap starts the
						// guard and resets the count.
						++_continuousTouchNum;
						_touchWaitTime = _contiunousTouchTime;
						
						// 初回
						if (!_bTouchStart)
						{
							_bTouchStart = true;
						}
						// タッチ数が上限を超えた場合
						else if (_touchWaitTime > 0f && _continuousTouchNum > _contiunousTouchMax)
						{
							_continuousTouchNum = 0;

							var anim = _charaAnim[ePartyMotion.Guard.ToString()];
							// Rewinds the guard clip and restores speed 1, undoing the freeze
							// Update applied the previous time.
							anim.time = 0;
							anim.speed = 1;

							_curAnim = ePartyMotion.Guard.ToString();
							SetMotionCrossFade(_curAnim);
							// Stops the spin; the 3-second timer then ends the guard and returns
							// to walking.
							_rotAngle = 0f;

							_stunRotAccumulate = 0;
							_bSpMotionPlaying = true;
							_bSkillAnimeTimeHandle = true;
							_timeSkillAnimeAllTime = 3.0f;
							_timeSkillAnimePassTime = 0f;
							_touchWaitTime = 0;
						}
					}
				}
			}
		}
	}

	void OnFingerDown(int fingerIndex, Vector2 fingerPos)
	{
		if (!FingerGestureEnable())
		{
			return;
		}
	}

	void OnFingerDragBegin(int fingerIndex, Vector2 fingerPos, Vector2 startPos)
	{
		if (!FingerGestureEnable())
		{
			return;
		}
		if( _charaModel == null )
		{
			return;
		}

		// タッチしたオブジェクト名を返す
		string name = GetTouchColliderName(fingerPos);

		// Rotation is armed only when the drag starts on the model's collider.
		if (name == "Touch_3d")
		{
			_bRotateModel = true;
		}
	}

	void OnFingerDragMove(int fingerIndex, Vector2 fingerPos, Vector2 delta)
	{
		if (!FingerGestureEnable())
		{
			return;
		}

		if( _charaModel == null || !_bRotateModel )
		{
			return;
		}

		// Clearing _bTouchStart lets Update's stun check run again.
		_bTouchStart = false;
		// Example: a delta of (-30, 40) gives an angle of 50 and direction 1. Disarming below
		// means each drag contributes one impulse, from its first move.
		_rotAngle		= delta.magnitude;
		if (delta.x > 0f)
		{
			//	右
			_rotDirection = -1;
		}
		else
		{
			//	左
			_rotDirection = 1;
		}

		_bRotateModel = false;
	}

	private bool FingerGestureEnable()
	{
		// Gestures stay ignored until half a second of Update ticks have passed after the model
		// appeared or after SetInfo.
		if (_counter < 0.5f)
		{
			return false;
		}
		return true;
	}

	private void RecvMsgClickQuestReplay( QuestReplayListItem item )
	{
		// Forwards the chosen quest's ID to the drama callback, only when a description and
		// callback were supplied.
		if( _initDesc != null
		&&	_initDesc._reqPlayDramaCB != null )
		{
			_initDesc._reqPlayDramaCB( item.QuestId );
		}
	}

	#endregion

	private void OnClickCloseReplayWindow()
	{
		// Given to the replay window as its close callback in SetProfileQuestData.
		if( _questReplayWindow != null
		&&	_questReplayWindow.gameObject.activeSelf )
		{
			_questReplayWindow.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// 戻る
	/// </summary>
	private void EventClickBack()
	{
		if( _initDesc != null
		&&	_initDesc._onClickExitCB != null )
		{
			_initDesc._onClickExitCB();
		}
	}

	/// <summary>
	/// ドラマ再生
	/// </summary>
	private void EventClickDrama()
	{
		// Does nothing while the skill info window is open. Otherwise, if the replay window is
		// hidden, it moves the window to the DetailCard layer, shows it and builds its list.
		if( _nullSkillInfoWindow.activeSelf )
			return;

		if( _questReplayWindow != null
		&&	_questReplayWindow.gameObject.activeSelf == false )
		{
			_questReplayWindow.gameObject.SetLayerRecursively( LayerMask.NameToLayer("DetailCard") );
			_questReplayWindow.gameObject.SetActive( true );
			_questReplayWindow.CreateList();

			Sound.SE.PlaySE( PartyConstants.kSeFix );
		}
	}

	/// <summary>
	/// キャラクタに触る
	/// </summary>
	private void EventClickChara()
	{
		// Steps _curTexID to the next ID in the character's list and wraps to the character ID
		// after the last. Example: for character 4, ID 4 moves to 90041, and the last entry moves
		// back to 4. An ID missing from the list changes nothing, and characters without an entry
		// never switch.
		if( _bCharaTouchEnable )
		{
			Sound.SE.PlaySE( PartyConstants.kSeTouch );

			CharaTextureData charaTexData = Array.Find(charaTexDataTbl, p => { return p.charaID == _charaId; });

			if (charaTexData != null && charaTexData.texIDList != null)
			{
				//charaTexDataにデータがある場合

				//現在のtexIDの位置
				int nowIndex = charaTexData.texIDList.FindIndex(p => { return p == _curTexID; });

				int switchId = _charaId;

				if (nowIndex >= 0)
				{
					//存在した場合
					if (nowIndex < charaTexData.texIDList.Count - 1)
					{
						//最大でない場合
						//次のtexIDへ
						switchId = charaTexData.texIDList[nowIndex + 1];
					}

					//最大の場合
					//キャラのtexIDへ

					_curTexID = switchId;

					_charaTextureName = TextureManager.GetPartyCharaStandFileName(switchId);

					PartyTextureUtil.ApplyTo(_charaTexture, _charaTextureName);
					_charaTexture.MarkAsChanged();
				}
			}
		}
	}

	/// <summary>
	/// アバターに設定
	/// </summary>
	private void EventClickAvatarSet()
	{
		// Saves both the texture and the character ID. IsAvatar compares only the character ID, so
		// the button stays disabled for every texture of the saved character.
		if (_objBtnAvatar.activeInHierarchy
		&&	!IsAvatar(_charaId))
		{
			Sound.SE.PlaySE( PartyConstants.kSeFix );

			MapLocalSave.SetInt(MapLocalSave.Key.MapAvatarTextureID, _curTexID);
			MapLocalSave.SetInt(MapLocalSave.Key.MapAvatarCharaID, _charaId);

			ChangeActiveAvatarButton(false);
		}
	}

	private void ChangeActiveAvatarButton(bool flag)
	{
		// True enables the collider, normal state and white label; false disables the collider,
		// sets disabled state and greys the label. Both labels always get the same text.
		if (flag)
		{
			_avatarBtnCollider.enabled = true;
			_avatarBtnTxt.text = "HOMEに表示する";
			_avatarBtnTxtS.text = "HOMEに表示する";
			_avatarBtnTxt.color = Color.white;
			_avatarBtn.SetState(UIButtonColor.State.Normal, true);
		}
		else
		{
			_avatarBtnCollider.enabled = false;
			_avatarBtnTxt.text = "HOMEに表示中";
			_avatarBtnTxtS.text = "HOMEに表示中";
			_avatarBtnTxt.color = Color.gray;
			_avatarBtn.SetState(UIButtonColor.State.Disabled, true);
		}
	}

	private bool IsAvatar(int texID)
	{
		// Callers pass _charaId, so this compares the saved avatar character with the current
		// character.
		if (MapLocalSave.GetInt(MapLocalSave.Key.MapAvatarCharaID) == texID)
		{
			return true;
		}
		return false;
	}

	//キャラID　と　テクスチャIDの配列の構造体
	private class CharaTextureData
	{
		/// <summary>
		/// EventClickChara wraps to this ID after the last list entry, and each list here starts
		/// with it.
		/// </summary>
		public int charaID;
		public List<int> texIDList;
	}
}
