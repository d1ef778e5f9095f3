/*
 * Scrollable list of mission rows built on CommonScrollViewBase. Init stores the callbacks, and
 * Refresh creates one row per progress record and fills each row with master data looked up by
 * mission id. InitElem copies the callbacks into each row, so Init must come before Refresh. The
 * index-based methods pass slide and effect calls to a single row; an out-of-range index does
 * nothing, and the matching IsEnd method reports it as finished so polling loops end. New-mission
 * effects are created under rows, collected in a list, polled together, and destroyed together.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class MapMissionDetailScrollView : CommonScrollViewBase<MapMissionDetailElem>
{
  #region CONST

  private const string kResPathNewMissionEffect = "2D_WC/Prefab/Map/Mission/Panel_effect_nextlist";

  #endregion

  #region SERIALIZE_FIELD

  [SerializeField] private UIPanel _panelScrollBar;

  [SerializeField] private Transform _trScrollView;

  #endregion // SERIALIZE_FIELD

  #region CLASS, STRUCT PUBLIC

  public struct InitDesc {
    public Action<int> _onClickElem;
    public Action<int> _onClickGO;
  }

  #endregion

  #region MEMBER_FIELD
  
  /// <summary>
  /// MoveTo subtracts this position from its target.
  /// </summary>
  public Vector3 _localPosition { get { return _trScrollView.localPosition; } }

  private InitDesc _initdesc;
  private List<ParticleSystem> _newMissionEffect = new List<ParticleSystem>();

  #endregion // MEMBER_FIELD

  #region OVERRIDE_METHOD
  public override void SetActiveImpl(bool b)
  {
    base.SetActiveImpl(b);

    // The scroll-bar panel is switched together with the list.
    _panelScrollBar.enabled = b;
  }
  #endregion
  #region PUBLIC_METHOD

  // 初期化
  public void Init(InitDesc desc)
  {
    _initdesc = desc;
  }

  // 表示
  public void Refresh(List<GameMissionInfo> infoArr)
  {
    // A null list leaves the existing rows untouched.
    if(infoArr == null) { return; }

    int n = infoArr.Count;
    CreateScrollView(n);

    daMission mission = DataManager.mission;

    for (int i = 0;i < n;i++) {
      var elem = _elemList[i];

      var gaInfo = infoArr[i];
      // Rows match infoArr by index; a null entry leaves its row as it was.
      if(gaInfo == null) { continue; }

      var mstInfo = mission.FindDataByMstID(gaInfo.mission_id);

      elem.Refresh(gaInfo, mstInfo);
    }
  }

  // 全てのButtonの有効設定
  public void EnableButtonAll(bool b)
  {
    _elemList.ForEach(p => p.EnableButton(b));
  }

  // スクロールの冊となりを取得
  public float GetGridHeight()
  {
    // Height of one grid cell in the scroll view.
    return _uiGrid.cellHeight;
  }

  // 指定したIndexのY座標を取得
  public float GetTargetLocalY(int elemIdx)
  {
    // The index must be within the row count, because this lookup does not go through FindElem.
    var trTarget = _elemList[elemIdx];
    return trTarget.cachedTransform.localPosition.y;
  }

  // element配置数の取得
  public int GetElemTotal()
  {
    if( _elemList == null) { return 0; }

    return _elemList.Count;
  }

  // MstIDからElem先頭からのIndexを検索
  public int GetIndexByMissionID(int missionID)
  {
    if ( _elemList == null) { return -1; }

    // Returns -1 when no rows exist or no row has this id.
    return _elemList.FindIndex(p => p.GetMissionID() == missionID);
  }


  // mission完了演出の開始
  public void PlayEffectComplete(int idx)
  {
    var elem = FindElem(idx);
    if(elem == null) { return; }

    elem.PlayEffectComplete();
  }

  // 完了演出の終了判定 : Indexを指定したシンプル
  public bool IsEndEffectComplete(int idx)
  {
    var elem = FindElem(idx);
    // A missing row counts as finished, so wait loops on it end.
    if(elem == null) { return true; }

    return elem.IsEndEffectComplete();
  }

  // Elementのスライドアウト : Indexを指定したシンプル
  public void SlideoutElem(int idx)
  {
    var elem = FindElem(idx);
    if (elem == null) { return; }

    elem.Slideout();
  }

  // Elementのスライドアウトを即時取得
  public void SlideoutElemImmidiately(int idx)
  {
    var elem = FindElem(idx);
    if(elem == null) { return; }

    elem.SlideoutImmidiately();
  }

  // スライドアウトの終了判定
  public bool IsEndSlideoutElem(int idx)
  {
    var elem = FindElem(idx);
    if (elem == null) { return true; }

    return elem.IsEndSlideout();
  }

  // スライドしたものを元の場所に戻す
  public void ResetSlideoutElem(int idx)
  {
    var elem = FindElem(idx);
    if(elem == null){ return; }

    elem.ResetTweenPosAndEffect();
  }

  // スライドインの前処理
  public void PreSlideinElem(int idx)
  {
    var elem = FindElem(idx);
    if(elem == null) { return; }

    elem.PreSlidein();
  }

  // 引数のワールド座標をスクロールビューのlocalPositionに合わせて移動
  public void MoveTo(Vector3 v)
  {
    Vector3 scrollLocalPos = _trScrollView.localPosition;
    // Example: a target of (0,300,0) with the scroll view at (0,100,0) moves it by (0,200,0).
    v -= scrollLocalPos;

    _scrollView.MoveRelative(v);
  }

  // スライドインの開始
  public void SlideinElem(int idx)
  {
    var elem = FindElem(idx);
    if (elem == null) { return; }

    elem.Slidein();
  }

  // スライゴインを即時処理
  public void SlideinElemImmidiately(int idx)
  {
    var elem = FindElem(idx);
    if(elem == null) { return; }

    elem.SlideinImmidiately();
  }

  // スライドインの終了判定
  public bool IsEndSlidein(int idx)
  {
    var elem = FindElem(idx);
    if (elem == null) { return true; }

    return elem.IsEndSlidein();
  }

  // 新しく送られてきたミッションの演出を再生と破棄
  public void PlayEffectNewMission(int idx)
  {
    var elem = FindElem(idx);
    if (elem == null) { return; }

    // The effect is parented under the row so that it moves with it; its ParticleSystem is kept
    // for polling and destruction.
    var trParent = WidgetUtil.Create<Transform>(kResPathNewMissionEffect, elem.cachedGameObject);
    _newMissionEffect.Add(trParent.GetComponentInChildren<ParticleSystem>());
  }

  // 演出の終了判定
  public bool IsEndEffectNewMission()
  {
    // An empty list counts as finished. Otherwise the list is finished only when no system is
    // still playing.
    if(_newMissionEffect.Count <= 0) { return true; }

    for(int i = 0;i < _newMissionEffect.Count;i++) {
      if(_newMissionEffect[i].isPlaying) {
        return false;
      }
    }
    return true;
  }

  // 送られてきたミッションの演出を破棄
  public void DestroyEffectNewMission()
  {
    for(int i = 0;i < _newMissionEffect.Count;i++) {
      UnityEngine.Object.Destroy(_newMissionEffect[i].gameObject);
    }
    // Clearing the list lets IsEndEffectNewMission report finished and keeps destroyed objects
    // from being polled.
    _newMissionEffect.Clear();
  }
  #endregion

  #region PRIVATE_METHOD

  // 指定したインデックスにある要素を取得
  private MapMissionDetailElem FindElem(int idx)
  {
    if(_elemList == null) { return null; }

    if(0 <= idx && idx < _elemList.Count) {
      return _elemList[idx];
    }
    return null;
  }

  #endregion

  #region OVERRIDE
  // 表示物のPrefabパスを取得
  protected override string GetResPath()
  {
    return MapMissionDetailElem.kResPath;
  }

  // 表示物の初期化．このクラスから派生したクラスで定義
  protected override void InitElem(int idx)
  {
    MapMissionDetailElem elem = _elemList[idx];

    // Names rows elem000, elem001 and so on.
    elem.name = string.Format("elem{0:D3}", idx);

    // 配置
    elem.cachedTransform.localPosition 
      = new Vector3(0, -10.0f * idx, 0.0f);

    MapMissionDetailElem.InitDesc initDesc = new MapMissionDetailElem.InitDesc();
    // The callbacks are copied at creation, so a later Init does not reach rows that already
    // exist.
    initDesc._onClickCallback = _initdesc._onClickElem;
    initDesc._onClickGO       = _initdesc._onClickGO;

    elem.Init(initDesc);
  }
  #endregion

  #region UNITY_MESSAGE

  private void Reset()
  {
    // Editor-time wiring; PanelScrollBar must be a direct child, and the first UIScrollView found
    // in the children becomes the scroll transform.
    Transform trPanelScrollBar = cachedTransform.Find("PanelScrollBar");

    // スクロールビューを管理するパネル
    _panelScrollBar = trPanelScrollBar.GetComponent<UIPanel>();

    _trScrollView = GetComponentInChildren<UIScrollView>().transform;
	}

  #endregion
}
