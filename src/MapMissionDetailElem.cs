/*
 * Displays one mission row in the map's mission list. Refresh copies a player's progress record
 * and the mission's master data into the title, category icon, progress bar, background, time
 * limit and up to two reward sub-elements. It also records whether the reward can be claimed and
 * whether the GO button may be used. Clicks on the row or on GO pass the mission id to the
 * callbacks stored by Init, so Init and Refresh must both run before any click. The slide and
 * effect methods drive a TweenPosition and an Animation; callers start a motion and then poll the
 * matching IsEnd method each frame.
 */
using UnityEngine;
using System;

/*
 純粋UI更新用のクラス
 　データの更新はDataManagerなどの管轄。
 */
public class MapMissionDetailElem : BaseObject
{
  #region CONST

  /// <summary>
  /// Prefab path used by Create and by the scroll view's GetResPath, so every row is built from
  /// this prefab.
  /// </summary>
  public const string kResPath = "2D_WC/Prefab/Map/Mission/MapMissionDetailElem";

  /// <summary>
  /// Clip started by PlayEffectComplete; IsEndEffectComplete checks whether the Animation is
  /// playing anything at all, not just this clip.
  /// </summary>
  private const string kAnimClickComplete = "map_effect_mission_00";
  private const string kAnimCompLoop      = "map_effect_mission_clear_loop";

  /// <summary>
  /// Reward slot count: SetReward ignores arrays longer than this, and Reset allocates exactly this
  /// many slots.
  /// </summary>
  private const int kRewardMax = 2;

  /// <summary>
  /// Horizontal offset in local units: slide-out moves the row from 0 to +800, and slide-in moves
  /// it from -800 back to 0.
  /// </summary>
  private const float kSlideDistance = 800.0f;

  /// <summary>
  /// When the player's present count is at or above this value, OnClickBtn asks for confirmation
  /// before claiming.
  /// </summary>
  private const int kPresentCountWarn = 175;

  // ミッションカテゴリに対応するスプライト
  private static readonly string[] s_placeSpriteNameArr = {
    null,
    "map_mission_cafeteria",
    "map_mission_search",
    "map_mission_battle",
    "map_mission_total",
    "map_mission_revenant",
    "map_mission_rewriter",
    "map_mission_weapon",
    "map_mission_gatsha",
    "map_mission_quest",
    "map_mission_subevent",
  };

  // ミッション種別に対応する背景
  private static readonly string[] s_bgSpriteNameArr = {
    "map_panel_normalmission",
    "map_panel_dailymission",
    "map_panel_specialmission",
  };

  // ミッション種別に対応する開催期間文字のスプライト
  private static readonly string[] s_limitSpriteNameArr = { 
    "map_panel_normalmission_01",
    "map_panel_dailymission_01",
    "map_panel_dailymission_01"
  };

  #endregion

  #region STRUCT

  /// <summary>
  /// Both callbacks receive the mission id: _onClickCallback handles a reward claim and _onClickGO
  /// handles the GO button. A null callback makes that click do nothing beyond its sound.
  /// </summary>
  public struct InitDesc {
    public Action<int> _onClickCallback;
    public Action<int> _onClickGO;
  }
  #endregion

  #region SERIALIZE_FIELD
  [SerializeField] private UILabel _labelTitle;               // タイトル    
  [SerializeField] private UILabel _labelComplete;            // 達成度数値
  [SerializeField] private UILabel _labelLimit;               // 期間
  [SerializeField] private UISprite _spriteBg;                // ミッション種別による背景色
  [SerializeField] private TextureController _texCtrCategory; // ミッション分野を表すアイコン

  [SerializeField] private GameObject _goLimit;               // 期間の領域
  [SerializeField] private GameObject _goCompleteDone;        // 達成済み表示オブジェクト
  [SerializeField] private GameObject _goNullProgress;        // 達成度表示オブジェクト
  [SerializeField] private GameObject _goEffectComp;
  [SerializeField] private GameObject _goEffectCanGet;
  [SerializeField] private GameObject _goBtnGo;
  [SerializeField] private NGUIButtonColorRecursive _btnGO;    // 「GO」ボタン
  [SerializeField] private BoxCollider _colPlate;

  [SerializeField] private Animation _animCtr;
  [SerializeField] private TweenPosition _twPos;
  [SerializeField] private UISlider _uiSlider;

  /// <summary>
  /// Slot i shows itemArr[i]. Reset leaves a slot null when its child object is missing, and
  /// SetReward skips null slots.
  /// </summary>
  [SerializeField] private MapMissionDetailRewardElem[] _rewardElemArr;   // 2枚まで

  /// <summary>
  /// Shown, through alpha, only while GO is disabled by the raid condition in Refresh.
  /// </summary>
  [SerializeField] private UIWidget _widgetRaidGlobalCondition; // レイドグローバルに干渉しうるGOか否か

  #endregion // SERIALIZE_FIELD

  #region MEMBER_FIELD

  private InitDesc _initdesc;

  /// <summary>
  /// Set by Refresh; GetMissionID and both click handlers read it.
  /// </summary>
  private GameMissionInfo _gaMissionInfo;  // 管理用データ
  /// <summary>
  /// Result of IsFinish at the last Refresh; OnClickBtn ignores clicks while this is false.
  /// </summary>
  private bool _enableRewardGet = false;
  /// <summary>
  /// Kept so that EnableButton(true) cannot re-enable a GO button that the raid condition has
  /// disabled.
  /// </summary>
  private bool _enableGoBtn = false;

  #endregion // MEMBER_FIELD

  #region STATIC_METHOD

  /// <summary>
  /// Loads the row prefab, instantiates it, and returns the component on the new root. The instance
  /// has no Init or Refresh applied yet.
  /// </summary>
  public static MapMissionDetailElem Create()
  {
    UnityEngine.Object res = WidgetUtil.ResLoad(kResPath);
    UnityEngine.GameObject go = UnityEngine.Object.Instantiate(res) as UnityEngine.GameObject;

    return go.GetComponent<MapMissionDetailElem>();
  }

  #endregion

  #region OVERRIDE_METHOD

  #endregion


  #region PUBLIC_METHOD

  // ミッションIDを取得
  public int GetMissionID()
  {
    return _gaMissionInfo.mission_id;
  }

  // 初期化
  public void Init(InitDesc desc)
  {
    _initdesc = desc;
  }

  // 報酬受け取りのエフェクト開始
  public void PlayEffectComplete()
  {
    if(_animCtr != null) {
      // Without an Animation component nothing plays, and IsEndEffectComplete then reports the
      // effect as finished at once.
      _animCtr.Play(kAnimClickComplete);
    }
  }

  // エフェクトの終了判定
  public bool IsEndEffectComplete()
  {
    if (_animCtr != null) {
      return (_animCtr.isPlaying == false);
    }

    return true;
  }

  // スライドアウト開始
  public void Slideout()
  {
    _twPos.from = Vector3.zero;
    _twPos.to = new Vector3(kSlideDistance, 0.0f, 0.0f);
    // Rewinding resets tweenFactor below 1, so IsEndSlideout stays false until the tween reaches
    // the right edge.
    _twPos.ResetToBeginning();
    _twPos.PlayForward();
  }

  // スライドアウトを即時処理
  public void SlideoutImmidiately()
  {
    // Sampling at factor 1 applies the end position at once. Disabling the tween stops later
    // updates from moving the row, and IsEndSlideout reads true.
    _twPos.tweenFactor = 1.0f;
    _twPos.Sample(1.0f, true);
    _twPos.enabled = false;
  }
  // スライドの終了判定
  public bool IsEndSlideout()
  {
    // Slide-out and slide-in share one tween, so this only reports that the most recent tween has
    // finished.
    return _twPos.tweenFactor >= 1.0f;
  }

  // スライドアウトしたものを元に位置に戻す
  public void ResetTweenPosAndEffect()
  {
    // Moves the transform directly without touching the tween factor, so the row shows in place
    // again before the next slide.
    _twPos.cachedTransform.localPosition = Vector3.zero;
    if (_goEffectComp != null) {
      _goEffectComp.SetActive(false);
    }
  }

  // スライドイン前位置で配置
  public void PreSlidein()
  {
    // Must run before Slidein, because Slidein tweens from the current position and would
    // otherwise start wherever the row happens to be.
    _twPos.cachedTransform.localPosition = new Vector3(-kSlideDistance, 0.0f, 0.0f);
  }

  // スライドイン開始
  public void Slidein()
  {
    // Because the tween starts from the current position, a row stopped part-way still ends up at
    // 0.
    _twPos.from = _twPos.cachedTransform.localPosition;
    _twPos.to = Vector3.zero;
    _twPos.ResetToBeginning();
    _twPos.PlayForward();
  }

  // スライドインを即時処理
  public void SlideinImmidiately()
  {
    // The tween is disabled first so its update cannot pull the row back. Factor 1 makes
    // IsEndSlidein true.
    _twPos.enabled = false;
    _twPos.tweenFactor = 1.0f;
    _twPos.cachedTransform.localPosition = Vector3.zero;
  }
  // スライドインの終了判定
  public bool IsEndSlidein()
  {
    return (_twPos.tweenFactor >= 1.0f);
  }


  // Reward以外のパラメータのセットを行う
  public void Refresh(GameMissionInfo gaInfo, MstMissionInfo mstInfo) 
  {
    _gaMissionInfo = gaInfo;
    // Must be set before the click handlers run; they rely on it and on _gaMissionInfo.
    _enableRewardGet = _gaMissionInfo.IsFinish();

    SetTitle(mstInfo.title);
    SetMissionPlace(mstInfo.icon_type);
    // Player progress is checked against the master target count; for example, 3 of 10 shows
    // "3/10" with a bar at 0.3.
    SetCompleteRate(gaInfo.num, mstInfo.num);
    SetMissionType(mstInfo.type);
    SetReward(mstInfo.reward);

    WidgetUtil.SafeSetActive(_goBtnGo, mstInfo.EnableGOBtn());

    // GO is blocked only for raid-bound missions while a raid cannot be played as main. For
    // example, IsGoRaid true with IsRaidPlayableAsMain false gives false, which greys the button
    // and shows the condition widget.
    _enableGoBtn = !mstInfo.IsGoRaid() || MapUtil.IsRaidPlayableAsMain();
    if (_btnGO != null) {
      _btnGO.isEnabled = _enableGoBtn;
    }
    WidgetUtil.SafeSetAlphaWidget(_widgetRaidGlobalCondition, !_enableGoBtn);

    // Only Special missions show the time-limit area, filled from the player record's end_time.
    if (mstInfo.type == MissionType.Special) {
      EnableLimit(true);
      SetLimit(gaInfo.end_time);
    }
    else {
      EnableLimit(false);
    }
  }

  // ボタンの有効設定
  public void EnableButton(bool b)
  {
    // The plate collider gates the reward click. GO also needs _enableGoBtn, so a raid-blocked GO
    // stays off.
    if(_colPlate != null) {
      _colPlate.enabled = b;
    }
    if(_btnGO != null ) {
      _btnGO.isEnabled = (b && _enableGoBtn);
    }
  }


  #endregion

  #region PRIVATE_METHOD

  // タイトルをセット
  private void SetTitle(string sz)
  {
    if(_labelTitle != null) {
      _labelTitle.text = sz;
    }
  }

  // 制限のオンオフ
  private void EnableLimit(bool b)
  {
    if(_goLimit != null) {
      _goLimit.SetActive(b);
    }
  }

  // 制限時間をセット
  private void SetLimit(int limit)
  {
    if(_labelLimit != null) {
      _labelLimit.text = DataManager.getDiffTime(limit, true);
    }
  }

  // ミッションの場所を表すアイコンをセット
  private void SetMissionPlace(MissionPlace place)
  {
    int idx = (int)place;

    // An index outside the sprite table leaves the current icon unchanged.
    if( 0 <= idx && idx < s_placeSpriteNameArr.Length) 
    {
      if(_texCtrCategory != null) 
      {
        string spriteName = s_placeSpriteNameArr[idx];

        // The texture is requested before the controller is told to wait for it and apply it.
        TextureManager.LoadMissionTexture(spriteName);
        _texCtrCategory.LoadWaitAndSet(spriteName);
      }
    }
  }

  // 達成度をセット
  private void SetCompleteRate(int cur, int max)
  {
    // Progress outside 0..max is clamped first; for example, 7 of 5 becomes 5 and shows as
    // complete.
    cur = Mathf.Clamp(cur, 0, max);

    // 達成表示を切り替え
    if(cur == max) {
      _goCompleteDone.SetActive(true);
      _goNullProgress.SetActive(false);
    }
    else {
      _goCompleteDone.SetActive(false);
      _goNullProgress.SetActive(true);

      if(_labelComplete != null) {
        _labelComplete.text = string.Format("{0}/{1}", cur, max);
      }
      if(_uiSlider != null) {
        _uiSlider.value = (float)cur / (float)max;
      }

      if(_animCtr != null) {
        // An unfinished mission stops any playing clip and hides the claimable effect, so a reused
        // row does not keep a finished row's effects.
        _animCtr.Stop();
      }
      WidgetUtil.SafeSetActive(_goEffectCanGet, false);
    }
  }

  // ミッション種別のセット : 背景
  private void SetMissionType(MissionType type)
  {
    int idx = (int)type;

    // 背景
    if(0 <= idx && idx < s_bgSpriteNameArr.Length 
    && _spriteBg != null) {
      _spriteBg.spriteName = s_bgSpriteNameArr[idx];
    }
  }

  // 報酬をセット
  private void SetReward(ItemDetail[] itemArr)
  {
    // A null or oversized array returns before anything changes, so the previous rewards stay
    // visible.
    if (itemArr == null) { return; }
    if (itemArr.Length > kRewardMax) { return; }

    // 先に全部非表示に
    foreach(var i in _rewardElemArr) {
      if(i != null) {
        i.SetActiveImpl(false);
      }
    }

    // Null items and missing slots are skipped, and those slots stay hidden.
    for(int i = 0;i < itemArr.Length;i++) {
      ItemDetail item = itemArr[i];
      if(item == null) { continue;  }

      var elem = _rewardElemArr[i];
      if(elem == null) { continue; }

      elem.SetActiveImpl(true);
      elem.Refresh(item);
    }

    // itemArrの長さに従って位置調整
    if(itemArr.Length == 1) {
      _rewardElemArr[0].cachedTransform.SetLocalPositionX(0.0f);
    }
    else {  // 双方有りならx軸に分布
      _rewardElemArr[0].cachedTransform.SetLocalPositionX(-40.0f);
      _rewardElemArr[1].cachedTransform.SetLocalPositionX( 44.0f);
    }
  }


  // 達成済みの時
  // 報酬受け取りボタンの動作
  private void OnClickBtn()
  {
    if(_enableRewardGet == false) { return; }

    Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);

    if(_initdesc._onClickCallback != null) {
      if (_gaMissionInfo != null) {
		    // For example, 180 presents is at least 175, so a dialog is shown. The claim callback
		    // runs only if the player confirms with true; a count below 175 claims at once.
		    int n = DataManager.user.player.presentCnt;
		    if (n >= kPresentCountWarn)
		    {
			    Action<bool> act = (ret) =>
			    {
				    if (ret)
				    {
					    _initdesc._onClickCallback(_gaMissionInfo.mission_id);
				    }
			    };

			    // The lambda reads the mission id when the player confirms, so it reflects any
			    // Refresh made while the dialog is open.
			    InfoWindow.Show(act, PanelCommonDialog.TitleType.None, null, "プレゼントボックス内のアイテム数が\n上限に近づいています。\n[FF0000]上限を超えると古いものから削除されます。[-]\n報酬を受け取りますか？", "OK", "いいえ", true, true);
		    }
		    else
		    {
			    _initdesc._onClickCallback(_gaMissionInfo.mission_id);
		    }
	   }
    }
  }

  // GOボタンの動作
  private void OnClickGO()
  {
    // The sound plays even when no GO callback is set.
    Sound.SE.PlaySE(SoundConstants.kSEHanyouTouch04);

    if(_initdesc._onClickGO != null) {
      _initdesc._onClickGO(_gaMissionInfo.mission_id);
    }
  }

	#region UNITY_MESSAGE

	/// <summary>
	/// Unity editor message that fills the serialized references by hierarchy path under the first
	/// child, and wires the background sprite to OnClickBtn and btn_go to OnClickGO.
	/// </summary>
	void Reset()
	{
		var trBaseWindow = cachedTransform.GetChild(0);

        // 背景（構造上、自身を含むイベントにするのが1番楽なので、下の階層で当たり判定を取る）
        _spriteBg = WidgetUtil.FindChildByPath<UISprite>(trBaseWindow, "SpriteBg");
        // Clearing the triggers first prevents a repeated Reset from registering the handler
        // twice.
        RegisterEventTrigger.ClearAndSetClick(_spriteBg.cachedGameObject, new EventDelegate(OnClickBtn) );

		_goBtnGo = WidgetUtil.FindChildGameObject(cachedGameObject, "btn_go");
		RegisterEventTrigger.ClearAndSetClick(_goBtnGo, new EventDelegate(OnClickGO));
		_btnGO = _goBtnGo.GetComponent<NGUIButtonColorRecursive>();

		// ミッションカテゴリ
		_texCtrCategory = WidgetUtil.FindChildByPath<TextureController>(trBaseWindow, "Texture_Category");

		// 開催期間
		_labelLimit = WidgetUtil.FindChildByPath<UILabel>(trBaseWindow, "null_progress/null_period/Label");

		// ミッション名
		_labelTitle = WidgetUtil.FindChildByPath<UILabel>(trBaseWindow, "null_header/LabelTitle");

		// 達成数値ラベル
		_labelComplete = WidgetUtil.FindChildByPath<UILabel>(trBaseWindow, "null_progress/null_complete/LabelValue");

	  // 開催期間
		_goLimit = WidgetUtil.FindChildGameObject(trBaseWindow.gameObject, "null_period");
		_goCompleteDone = WidgetUtil.FindChildGameObject(trBaseWindow.gameObject, "nulll_rewardicon");
		_goNullProgress = WidgetUtil.FindChildGameObject(trBaseWindow.gameObject, "null_progress");

		_goEffectComp = WidgetUtil.FindChildGameObject(trBaseWindow.gameObject, "Panel_effect_00");
		_goEffectCanGet = WidgetUtil.FindChildGameObject(trBaseWindow.gameObject, "Panel_effect_01");

		// Takes the first TweenPosition and UISlider found in the children.
		_twPos = GetComponentInChildren<TweenPosition>();

		_uiSlider = GetComponentInChildren<UISlider>();

		_animCtr = WidgetUtil.FindChildByPath<Animation>(cachedTransform, "null_tween");
		_colPlate = WidgetUtil.FindChildByPath<BoxCollider>(cachedTransform, "null_tween/SpriteBg");

		// 報酬
		_rewardElemArr = new MapMissionDetailRewardElem[kRewardMax];
		// Looks up null_item0 and null_item1; a missing child leaves its slot null.
		for (int i = 0;i < kRewardMax;i++) {
			string path = string.Format("null_reward/null_item{0}", i);
			var rewardElemTr = trBaseWindow.Find(path);
			if(rewardElemTr != null) {
				var elem = rewardElemTr.GetComponent<MapMissionDetailRewardElem>();
				_rewardElemArr[i] = elem;
			}
		}

        _widgetRaidGlobalCondition = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "null_tween/null_progress/null_close");
	}
	#endregion

	#endregion
}
