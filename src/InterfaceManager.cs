/*
 * Central access point for the battle GUI. It creates the cut-in panels at startup and hands out
 * references to gauges, panels and cut-ins. IsPauseCutInEnd checks whether any cut-in or hit stop
 * is still running, and the start methods use it to refuse overlapping cut-ins. Update times how
 * long no cut-in has been showing and, once the battle and wave cut-in allow it, drives the enemy
 * info cut-in queue. Tips and result panels are created from prefabs on demand.
 */
using UnityEngine;
using System.Collections.Generic;

public class InterfaceManager : SingletonMonoBehaviour<InterfaceManager>
{
	[SerializeField] DragMarker _dragMarker;	//ドラッグマーカー
	[SerializeField] PanelBattleGUI _panelBattleGUI;	//アクション情報表示
	[SerializeField] MusouCutIn _musouCutIn;    //カットイン
	[SerializeField] PanelSummon _panelSummon;	//行動可能キャラ画像表示
	[SerializeField] SummonGauge _summonGauge;	//召喚ゲージ
	[SerializeField] MusouGauge _musouGauge;		//必殺技ゲージ
	[SerializeField] TreasureInfo _treasureInfo;	//お宝
	[SerializeField] AbilityPlate[] _abilityPlates;	//アビリティ発動プレート

	public GameObject _nullStatusGauge;	//HPゲージ
	public GameObject _nullResult;		//リザルト
	public GameObject _objTargetSquareShot;//ターゲットカーソル遠隔
	public GameObject _objTargetSquare;	//ターゲットカーソル
	public GameObject _objTargetCircle;	//ターゲットカーソル丸
	public GameObject _objTargetEndline;//ターゲットカーソル丸
	public GameObject _objTextDamage;	//ダメージ表記
	public GameObject _objStatusMessage;//ステータス状態　メッセージ
	public GameObject _objMissMessage;//ミス　メッセージ
	public GameObject _objChainMessage;//チェイン　メッセージ
	public GameObject _objExtraDescription;//エクストラ説明　メッセージ
	public GameObject _objTargetCursor2D;//マウス　カーソル
	public GameObject _objBalloon;		//フキダシ
	public GameObject _objScoreInfo;		//スコア
	public GameObject _objScoreRevInfo;		//スコア
	public GameObject _objBackFriend;		//背後フレンド
	SummonCutIn _summonCutIn;	//召喚カットイン
	BossCutIn _bossCutIn;	//あらしのまえぶれ
	AbilityCutIn _abilityCutIn;	//アビリティカットイン
	DeadCutIn _deadCutIn;		//撃破カットイン
	PanelTips _panelTips;		//TIPS
	EnemyInfoCutIn _enemyInfoCutIn;	//敵情報のカットイン

	//GUIチェック
	int _guiLayerMask;
	/// <summary>
	/// The frame for which _checkGui was last computed, so repeated CheckGUI calls in one frame
	/// reuse the result.
	/// </summary>
	int _checkGuiFrame;//フレーム
	bool _checkGui;//GUI中

	//孤立したカットイン防止
	float _timeSinceCutIn;

	int _guiLayer;
	int _abilityLayer;

	public float TimeSinceCutIn
	{
		get { return _timeSinceCutIn; }
	}

	public int GuiLayer
	{
		get { return _guiLayer; }
	}

	public int AbilityLayer
	{
		get { return _abilityLayer; }
	}

	void Awake()
	{
		_abilityLayer = LayerMask.NameToLayer(LayerNames.BattleAbilityUI);
		_guiLayer = LayerMask.NameToLayer(LayerNames.GUI);

		_guiLayerMask = LayerMask.GetMask(new string[] { LayerNames.GUI, LayerNames.BattleAbilityUI, LayerNames.BattleTutorialUI });

		//召喚カットイン生成
		GameObject obj = NGUITools.AddChild(_panelBattleGUI._nullCutIn, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/Panel_SummonCutin_0") as GameObject);
		_summonCutIn = obj.GetComponent<SummonCutIn>();
		obj.SetActive(false);

		//BOSSのカットイン
		obj = NGUITools.AddChild(_panelBattleGUI._nullCutIn, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/Panel_BossCutin") as GameObject);
		_bossCutIn = obj.GetComponent<BossCutIn>();
		obj.SetActive(false);

		//アビリティのカットイン
		obj = NGUITools.AddChild(_panelBattleGUI._nullCutIn, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/Panel_AbilityCutin") as GameObject);
		_abilityCutIn = obj.GetComponent<AbilityCutIn>();
		obj.SetActive(false);

		//撃破カットイン
		obj = NGUITools.AddChild(_panelBattleGUI._nullCutIn, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/DeadCutin") as GameObject);
		_deadCutIn = obj.GetComponent<DeadCutIn>();
		obj.SetActive(false);

		//敵情報カットイン
		obj = NGUITools.AddChild(_panelBattleGUI._nullCutIn, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/Panel_EnemyInfoCutin") as GameObject);
		_enemyInfoCutIn = obj.GetComponent<EnemyInfoCutIn>();
		obj.SetActive(false);
	}

	void Start()
	{
		//背景で隠しておく
		SetBattleSetting();
	}

	public void SetBattleSetting()
	{
		// These settings only hide objects and never reactivate them.
		if (!BattleSettingManager.Instance.BattlePoint)
		{
			_objScoreInfo.SetActive(false);
			_objScoreRevInfo.SetActive(false);
		}

		if (!BattleSettingManager.Instance.Support)
		{
			_objBackFriend.SetActive(false);
		}

		if (!BattleSettingManager.Instance.Treasure)
		{
			_treasureInfo.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Initialize()
	{
		_panelBattleGUI.Initialize();
		UnselectChara();
		_panelSummon.Initialize();
	}

	public void Continue()
	{
		Initialize();
	}

	void Update()
	{
		//長時間（カットイン以外）ポーズをしていたら中断
		if (IsPauseCutInEnd())
		{
			// Uses unscaled time so the count keeps running while the battle is paused through
			// time scale.
			_timeSinceCutIn += Time.unscaledDeltaTime;
		}
		else
		{
			_timeSinceCutIn = 0f;
		}

		//バトル外ならここには来ない
		if (!BattleManager.Instance.IsBattleTime())
		{
			return;
		}

		//演出が終わるまではここには来ない
		if (!GetBattleGUI().IsEndWaveCutIn())
		{
			return;
		}

		//敵情報表示
		_enemyInfoCutIn.UpdateEnemyInfo();
	}

	void OnApplicationPause(bool pause)
	{
	}

	/// <summary>
	/// カットインの待ち方
	/// </summary>
	public bool IsPauseCutInEnd()
	{
		// Returns true only when every cut-in and the hit stop have finished. The start methods
		// use it to block a new cut-in while another is running.
		return _musouCutIn.IsCutInEnd()
				&& _bossCutIn.IsCutInEnd()
				&& _summonCutIn.IsCutInEnd()
				&& _abilityCutIn.IsCutInEnd()
				&& _deadCutIn.IsCutInEnd()
				&& HitStop.Instance.IsFinished()
				&& _enemyInfoCutIn.IsCutInEnd();
	}

	/// <summary>
	/// バトルGUIの取得
	/// </summary>
	public PanelBattleGUI GetBattleGUI()
	{
		return _panelBattleGUI;
	}

	//ドラッグマーカー
	public DragMarker GetDragMarker()
	{
		return _dragMarker;
	}

	/// <summary>
	/// 撃破カットの取得
	/// </summary>
	public DeadCutIn GetDeadCutIn()
	{
		return _deadCutIn;
	}

	/// <summary>
	/// ボスカットインの取得
	/// </summary>
	public BossCutIn GetBossCutIn()
	{
		return _bossCutIn;
	}

	/// <summary>
	/// 召喚パネルの取得
	/// </summary>
	public PanelSummon GetSummon()
	{
		return _panelSummon;
	}

	//召喚ゲージ取得
	public SummonGauge GetSummonGauge()
	{
		return _summonGauge;
	}

	//必殺技ゲージ取得
	public MusouGauge GetMusouGauge()
	{
		return _musouGauge;
	}

	//必殺技カットインの取得
	public MusouCutIn GetMusouCutIn()
	{
		return _musouCutIn;
	}

	/// <summary>
	/// 召喚カットインの取得
	/// </summary>
	public SummonCutIn GetSummonCutIn()
	{
		return _summonCutIn;
	}

	/// <summary>
	/// アビリティカットインの取得
	/// </summary>
	public AbilityCutIn GetAbilityCutIn()
	{
		return _abilityCutIn;
	}

	//お宝ウィンドウ取得
	public TreasureInfo GetTreasureInfo()
	{
		return _treasureInfo;
	}

	//アビリティ発動中プレート取得
	public AbilityPlate GetAbilityPlate(AbilityType type)
	{
		// Attack, Action and Field map to plates 0, 1 and 2. Any other type stays -1, and the int
		// overload then returns null.
		int no = -1;
		switch (type)
		{
		case AbilityType.Attack: no = 0; break;
		case AbilityType.Action: no = 1; break;
		case AbilityType.Field: no = 2; break;
		}
		return GetAbilityPlate(no);
	}

	public AbilityPlate GetAbilityPlate(int no)
	{
		if (no >= 0 && no < _abilityPlates.Length)
		{
			return _abilityPlates[no];
		}
		return null;
	}

	//現在選択中の味方キャラ
	public CharaBehavior GetCurrentChara()
	{
		List<CharaBehavior> spCharas = _dragMarker.SelectCharas;
		if (spCharas.Count > 0)
		{
			// With several characters selected, the first in the drag marker's list is treated as
			// current.
			return spCharas[0];
		}
		return null;
	}

	//キャラクター選択解除
	public void UnselectChara()
	{
		_dragMarker.UnselectCharacter(false);
	}

	//敵情報
	public void StartEnemyInfoCutIn(CharaBehavior chara)
	{
		_enemyInfoCutIn.AddCutIn(chara);
	}

	//BOSSのカットイン(出現で発動)
	public void StartBossCutIn(CharaBehavior chara)
	{
		_bossCutIn.SetCutIn(chara);
	}

	//召喚カットインプリ（キャラクター発動時に入力）
	public void SetSummonCutInPre(bool enable, float time = 0)
	{
		_summonCutIn.SetFlick(enable, time);
	}

	//召喚カットインスタート
	public bool StartSummonCutIn(CharaBehavior chara, bool isHelper = false)
	{
		// Returns false without starting anything while any cut-in is still running or the battle
		// is not in the Battle state.
		if (!IsPauseCutInEnd())
		{
			return false;
		}

		if (BattleManager.Instance.GetState() != BattleManager.State.Battle)
		{
			return false;
		}

		_summonCutIn.StartCutIn(chara, isHelper);
		return true;
	}

	//ヘルパー召喚カットイン
	public bool StartHelperSummonCutIn(CharaBehavior chara, Vector3? pos = null)
	{
		if (!IsPauseCutInEnd())
		{
			return false;
		}

		if (BattleManager.Instance.GetState() != BattleManager.State.Battle)
		{
			return false;
		}

		// With no position given, the helper is selected in the UI and placed at its default
		// position.
		if (pos == null)
		{
			_dragMarker.SelectCharacterUI(chara);
		}

		Vector3 helperPos = (pos != null) ? (Vector3)pos : chara.GetHelperDefaultPos();
		// Start position, move target and transform are all set to the same point, so the helper
		// appears there without moving across the field.
		chara._startPos = helperPos;
		chara._moveTarget = helperPos;
		chara._transform.position = helperPos;
		chara.RequestMoveTarget(helperPos, MoveReqType.Target);

		_summonCutIn.StartCutIn(chara, true);
		return true;
	}

	//撃破カットイン
	public void StartDeadCutIn(CharaBehavior chara)
	{
		_deadCutIn.SetCutIn(chara);
	}

	//TIPS
	public void ShowTips()
	{
		// A new panel is created on each call. ShowTipsComic and HideTips need this to have run
		// first, because they use _panelTips directly.
		_panelTips = PanelTips.Create(_panelBattleGUI._battleRoot);
		_panelTips.Show();
	}

	public void ShowTipsComic()
	{
		_panelTips.ShowComic();
	}

	public void HideTips()
	{
		_panelTips.Hide();
	}

	//消えていいか
	public bool IsHideTips()
	{
		if (_panelTips == null)
		{
			return true;
		}

		// Once the panel reports hidden, it is destroyed and the reference cleared, so later calls
		// return true straight away.
		if (_panelTips.IsHide())
		{
			//オブジェクト削除
			Destroy(_panelTips.gameObject);
			_panelTips = null;
			return true;
		}

		return false;
	}

	/// <summary>
	/// 勝利リザルトパネルを設定します
	/// </summary>
	/// <param name="earning">報酬情報</param>
	public PanelResultWin SetPanelResultWin(daBattleEarning earning)
	{
		GameObject go = NGUITools.AddChild(_nullResult, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/Panel_Result_Win") as GameObject);
		PanelResultWin result = go.GetComponent<PanelResultWin>();
		result.Initialize();

		return result;
	}

	/// <summary>
	/// 敗北リザルトパネルを設定します
	/// </summary>
	/// <param name="result">結果</param>
	public PanelResultLose SetPanelResultLose(BattleManager.ResultType result)
	{
		// The lose panel receives the result type together with the player's ECubeTotal.
		GameObject go = NGUITools.AddChild(_nullResult, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/Panel_Result_Lose") as GameObject);
		PanelResultLose panel = go.GetComponent<PanelResultLose>();
		panel.SetResult(result, DataManager.user.player.ECubeTotal);
		return panel;
	}

	//マウスポインタがGUI上であるか(マウスポインタ用)
	public bool CheckGUI(Vector2 fingerPos, ref string tag)
	{
		// A repeated call in the same frame returns the cached result and leaves tag unchanged.
		if (Time.frameCount == _checkGuiFrame)
		{
			return _checkGui;
		}
		_checkGui = false;
		Ray ray = SingletonMonoBehaviour<CameraManager>.Instance.GetGuiCamera().ScreenPointToRay(fingerPos);
		RaycastHit hit;
		if (UnityEngine.Physics.Raycast(ray, out hit, float.MaxValue, _guiLayerMask))
		{
			_checkGui = true;
			// Tag is written only on a hit; on a miss the caller's value stays as it was.
			tag = hit.collider.tag;
		}
		_checkGuiFrame = Time.frameCount;
		return _checkGui;
	}

	//親変更
	public void ChangeParent(GameObject node, Transform parent, int layer)
	{
		// Keeps the world position while reparenting, then tells every NGUI widget below that its
		// parent has changed.
		node.transform.SetParent(parent, true);
		node.SetLayerRecursively(layer);
		UIWidget[] widgets = node.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			widget.ParentHasChanged();
		}
	}
}
