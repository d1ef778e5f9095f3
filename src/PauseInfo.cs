/*
 * Builds the battle pause screen. Initialize fills one CharacterInfo panel per player slot and one
 * for the helper, with stats, status icons, abilities and a live model preview made by
 * PauseInfoChara. It also draws the summon gauge and icons, the wave, the score and which buttons
 * appear. Resume and retire are passed back to the caller through the callbacks given to Create.
 * OnSwitch flips every filled panel between its status view and its ability view, and it saves
 * that choice in PlayerPrefs. The Android back key closes the option window if one is open, and
 * resumes otherwise.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// バトル中のポーズ情報
/// </summary>
public class PauseInfo : MonoBehaviour
{
	[Serializable]
	public class CharacterInfo
	{
		public GameObject objCommon;
		public GameObject objPanel1;	// 通常情報
		public GameObject objPanel2;	// スキル情報

		public UISprite sprJob;
		public UILabel labelNameRew;
		public UILabel labelNameRev;
		public UILabel labelHp;
		public UISprite sprHpGauge;
		public UISprite sprHpOverGauge;
		public UILabel labelAtk;
		public UISprite[] sprSummonCost;
		public UILabel labelTime;

		public Transform transStatusRoot;
		public UISprite[] sprAbilityIcon;
		public UILabel[] labelAbilityText;
		public UISprite sprMusouIcon;
		public UILabel labelMusouText;
		public UISprite sprMusouPlate;

		[NonSerialized]
		public CharaBehavior character;

		public UIViewport viewModel;
	}

	public CharacterInfo[] _playerInfo;
	public CharacterInfo _helperInfo;

	[SerializeField]	private GameObject _nullSummon;

	public UISprite[] fullIcons;
	public UITexture[] charaIcons;
	public GameObject[] iconBacks;
	public UILabel labelSwitch;

	public GameObject buttonRetire;
	public GameObject buttonRetireShadow;
	[SerializeField]	private GameObject _helperInfoRoot;
	[SerializeField]	private BonusBalloonWindow _bonus;
	[SerializeField]	private PanelWaveInfo _waveInfo;
	[SerializeField]	private UILabel _scoreLabel;

	[SerializeField]	private GameObject _buttonBonus;
	[SerializeField]	private GameObject _buttonBonusShadow;
	[SerializeField]	private GameObject _buttonOption;
	[SerializeField]	private GameObject _buttonOptionShadow;

	private System.Action onResume;
	private System.Action onRetire;

	private AbilityBalloonWindow	balloon;
	private GameObject				battleOption;

	/// <summary>
	/// Loads the prefab under parent and calls Initialize with the callbacks before returning the
	/// GameObject.
	/// </summary>
	public static GameObject Create(GameObject parent, System.Action resume, System.Action retire)
	{
		// キャラ情報ウィンドウ作成
		GameObject obj = NGUITools.AddChild(parent, ResourceManager.Instance.Load("2D_WC/Prefab/Battle/PauseInfo") as GameObject);
		obj.GetComponent<PauseInfo>().Initialize(resume, retire);
		return obj;
	}

	public void Initialize(System.Action resume, System.Action retire)
	{
		onResume = resume;
		onRetire = retire;

		// プレイヤー側
		var charas = CharacterManager.Instance.GetPlayers();
		// Slots beyond the number of players, and players that are helper summons, get null, which
		// hides that slot's panels.
		for (int i = 0; i < _playerInfo.Length; i++)
		{
			if (i < charas.Count && !charas[i].IsHelperSummon)
			{
				SetCharacterInfo(charas[i], _playerInfo[i]);
			}
			else
			{
				SetCharacterInfo(null, _playerInfo[i]);
			}
		}

		var helper = PlayerManager.Instance.GetHelper();
		SetCharacterInfo(helper, _helperInfo);

		// Above 10, the gauge switches to a larger layout, with one clip for 19 or more and
		// another for 11 to 18. It shows (max + 1) / 2 icon backs, so a max of 13 shows 7.
		if(10 < SummonManager.Instance.SummonCountMax)
		{
			Animation anim_gauge = _nullSummon.GetComponent<Animation>();
			if (anim_gauge != null) {
				if (SummonManager.Instance.SummonCountMax >= 19) {
					anim_gauge.Play("Btl_SummonGauge_ Changeanim_pause");
				}
				else {
					anim_gauge.Play("Btl_SummonGauge_ Changeanim_6789_pause");
				}
			}
			for (int i = 0; i < iconBacks.Length; i++)
			{
                iconBacks[i].SetActive(i < (SummonManager.Instance.SummonCountMax + 1) / 2);
			}
		}

		// 召喚コスト部分
		for (int i = 0; i < fullIcons.Length; i++)
		{
			var sum_player = SummonManager.Instance.SummonCharas;
			if (i < sum_player.Count)
			{
				fullIcons[i].fillAmount = 1.0f;
				charaIcons[i].gameObject.SetActive(true);

				// スプライト替え
				var mat = charaIcons[i].material = new Material(charaIcons[i].material);
				var setMat = TextureManager.GetMaterial(TextureManager.GetPartyCharaFaceFileName(sum_player[i]._liveWork._battleParam.cid));
				mat.SetTexture("_MainTex", setMat.GetTexture("_MainTex"));
				mat.SetTexture("_ChromaTex", setMat.GetTexture("_ChromaTex"));
			}
			else
			{
				// Unsummoned icons take SummonCount * 0.5 + (summoned count - i). With 2 summoned
				// and a count of 3, icon 2 gets 1.5, icon 3 gets 0.5 and icon 4 gets -0.5.
				fullIcons[i].fillAmount = SummonManager.Instance.SummonCount * 0.5f + (sum_player.Count - i);
				charaIcons[i].gameObject.SetActive(false);
			}
		}

		// 前回の状態で表示切り替え
		dispSwitch = PlayerPrefs.GetInt("PauseDisp", 0) == 0;
		// dispSwitch starts as the inverse of the saved view, because OnSwitch flips it straight
		// away. With 0 saved, OnSwitch writes 0 and flips to false, which shows the ability panel.
		// With 1 saved, it flips to true, which shows the status panel. The stored value therefore
		// brings back the last view shown.
		OnSwitch();

		// Every ability icon shares this balloon, which OnDestroy tears down.
		balloon	= AbilityBalloonWindow.Create();
		balloon.Disable();

		_bonus.Disable();

		_waveInfo.SetWaveNum(EnemyManager.Instance.GetCurrentWave(), EnemyManager.Instance.GetMaxWave());

		_scoreLabel.text = BattlePointManager.Instance.DispTotalPoint.ToString();

		// サポートが使えない場合のサポート情報削除
		if (!BattleSettingManager.Instance.Support)
		{
			_helperInfoRoot.SetActive(false);
		}

		if(GreatBattle.TransitionManager.GetInstance().isBattle){
			_buttonBonus.SetActive(false);
			_buttonBonusShadow.SetActive(false);
			_scoreLabel.gameObject.SetActive(false);
		}

		// ボーナス演出なし
		if(GreatBattle.TransitionManager.GetInstance().isBattle){
			_buttonBonus.SetActive(false);
			_buttonBonusShadow.SetActive(false);
			_scoreLabel.gameObject.SetActive(false);
		}

		if(!BattleOptionManager.IsEnable(false)){
			_buttonOption.SetActive(false);
			_buttonOptionShadow.SetActive(false);
		}
	}

	#region Unityイベント

	private void OnDestroy()
	{
		if (balloon != null)
		{
			balloon.Destroy();
		}
	}

	private void Update()
	{
		// While the option window is open, back plays a sound, saves the options and destroys the
		// window. Otherwise it acts like the resume button.
		if (SequenceManager.IsAndroidBack() && !SequenceManager.GetBlockFlag())
		{
			// ローカルメニューが出ている時
			if (battleOption != null)
			{
				Sound.SE.PlaySE("SE_FIX");
				BattleOptionManager.Instance.Save();
				WcUtil.SafeDestroy(ref battleOption);
			} else
			{
				OnResume();
			}
		}
	}

	#endregion

	/// <summary>
	/// 再開ボタン
	/// </summary>
	public void OnResume()
	{
		// The option window is destroyed after the caller's resume handler runs, in case it is
		// still open.
		if (onResume != null)	onResume();

		WcUtil.SafeDestroy(ref battleOption);
	}

	/// <summary>
	/// リタイアボタン
	/// </summary>
	public void OnRetire()
	{
		if (onRetire != null)	onRetire();
	}

	/// <summary>
	/// 設定値変更ボタン
	/// </summary>
	public void OnOption()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		// The window is kept in battleOption so that Update and OnResume can close it.
		battleOption = BattleOption.Create();
	}

	bool dispSwitch = true;

	/// <summary>
	/// 表示情報切り替えボタン
	/// </summary>
	public void OnSwitch()
	{
		PlayerPrefs.SetInt("PauseDisp", dispSwitch ? 0 : 1);
		dispSwitch = !dispSwitch;

		// Only slots filled by SetCharacterInfo are toggled, which keeps the panels of empty slots
		// hidden.
		foreach (var info in _playerInfo)
		{
			if (info.character != null)
			{
				info.objPanel1.SetActive(dispSwitch);
				info.objPanel2.SetActive(!dispSwitch);
			}
		}

		if (_helperInfo.character != null)
		{
			_helperInfo.objPanel1.SetActive(dispSwitch);
			_helperInfo.objPanel2.SetActive(!dispSwitch);
		}

		var col1 = (dispSwitch ? "[ffffff]" : "[808080]");
		var col2 = (!dispSwitch ? "[ffffff]" : "[808080]");
		labelSwitch.text = col1 + "ステータス" + "[-]/" + col2 + "アビリティ";

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
	}

	/// <summary>
	/// プレイヤー情報設定
	/// </summary>
	private void SetCharacterInfo(CharaBehavior player, CharacterInfo info)
	{
		if (player != null)
		{
			// Each call adds a new PauseInfoChara to the viewport, and that component clones this
			// character's model to display.
			var model = info.viewModel.gameObject.AddComponent<PauseInfoChara>();
			string motname = CharaMotion.GetMotionName(CharaMotionType.Walk);
			Vector3 modelPos;
			float roty;
			Vector3 shadowPos;

			// A character that is down is posed with the end of the Dead motion at the dead
			// offsets, and riders use their own offsets. A living character at 30% HP or less uses
			// WalkWarn.
			if (!player.IsAlive())
			{
				// 倒れていればやられモーション
				motname = CharaMotion.GetMotionName(CharaMotionType.Dead);
				modelPos = modelPosDead;
				roty = modelRotYDead;
				shadowPos = shadowPosDead;
				if(player._param.jobType == JobType.Rider){
					modelPos = modelPosDeadRider;
					roty = modelRotYDeadRider;
					shadowPos = shadowPosDeadRider;
				}
			} else {
				// HP状態で待機モーション変更
				if (player._param.hpRate <= 0.3f)
				{
					motname = CharaMotion.GetMotionName(CharaMotionType.WalkWarn);
				}
				modelPos = this.modelPos;
				roty = modelRotY;
				shadowPos = this.shadowPos;
			}

			model.Initialize(player, info.viewModel, motname, modelPos, roty, shadowPos);

			var statuslist = player._status.GetStatusList();

			string s_n = "[20ff10]";
			string s_u = "[ff0000]";
			string s_d = "[00afff]";

			info.sprJob.spriteName = MapUtil.GetJobIconName(player._param.jobType, player._param.weaponID);

			if (player.IsHelperSummon)
			{
				info.labelNameRew.text = DataManager.battle.selectedHelper.name;
			}
			else
			{
				info.labelNameRew.text = player._liveWork._battleParam.dispName;
			}
			info.labelNameRev.text = player._heroWork._battleParam.dispName;
			info.labelHp.text = s_n + player._param.hp;
			// HP above hpMax fills the main gauge and shows the overflow gauge. With hp 1500 and
			// hpMax 1000, the overflow gauge is half full.
			info.sprHpGauge.fillAmount = player._param.hp / (float)player._param.hpMax;
			var isHpOver = (player._param.hp > player._param.hpMax);
			info.sprHpOverGauge.gameObject.SetActive(isHpOver);
			info.sprHpOverGauge.fillAmount = (player._param.hp - player._param.hpMax) / (float)player._param.hpMax;



			string att_col = s_n;
			// 上昇状態で色変更
			if (statuslist.Contains(CharaStatus.StatusType.AttackUp))
			{
				att_col = s_u;
			}
			// 減少状態で色変更
			if (statuslist.Contains(CharaStatus.StatusType.AttackDown))
			{
				// AttackDown is checked second, so when both are present the down colour is used.
				att_col = s_d;
			}

			int att = Mathf.FloorToInt(player._param.atk * player._support.GetSupportAttackRate());
			info.labelAtk.text = att_col + att.ToString();

			// 召喚コスト
			var hc = DataManager.hero.get(player._heroWork._battleParam.cid);

			for (int i = 0; i < info.sprSummonCost.Length; i++)
			{
				// Each icon covers two cost units. A cost of 3 gives the fills 1.5, 0.5 and -0.5.
				var c = player._param.summonCost*0.5f - i;
				info.sprSummonCost[i].fillAmount = c;
			}

			// The time label is red when the battle summon time exceeds the master value for that
			// hero.
			info.labelTime.text = (hc.summon_time < player._heroWork._battleParam.summonTime ? s_u : s_n) + player.SummonTimeMax + "秒";

			// Eight status slots are looked up as State_01 to State_08. The first statuslist.Count
			// slots get sprites and the rest are turned off.
			for (int i = 0; i < 8; i++)
			{
				var t = info.transStatusRoot.FindChild("State_" + (i + 1).ToString("00"));
				if (t != null)
				{
					if (statuslist != null && i < statuslist.Count)
					{
						t.GetComponent<UISprite>().spriteName = CharaStatus.GetStatusSpriteName(statuslist[i]);
					}
					else
					{
						// 非アクティブ化
						t.gameObject.SetActive(false);
					}
				}
			}

			int entryPos = 0;
			info.sprMusouIcon.gameObject.SetActive(false);
			foreach (AbilityInfo ab in player._heroWork._battleParam.AbilityInfos) 
			{
				// Only hero abilities of a displayable type are listed. Musou always goes to its
				// own icon, and the others fill the ability slots in order until those run out.
				if (ab.Type == AbilityAddType.Hero && ab.Param.ability_type.IsDispType())
				{
					UIEventTrigger ev = null;
					Vector3 param_pos = Vector3.zero;
					// 固有アビリティと通常アビリティで個別
					if (ab.Param.ability_type == AbilityType.Musou)
					{
						// 固有アビリティ
						info.sprMusouIcon.cachedGameObject.SetActive(true);
						info.labelMusouText.text = ab.Param.name;
						ev = info.sprMusouIcon.cachedGameObject.AddComponent<UIEventTrigger>();
						param_pos = info.sprMusouIcon.cachedTransform.position;
						// 固有アビリティとカバーアビリティは装備順に入力しているため必ず 固有→カバー になることを利用
						var can = SingletonMonoBehaviour<MusouManager>.Instance.CanMusou(player._heroWork._battleParam.cardIndex);
						info.sprMusouPlate.spriteName = can ? "sort_btn_yellow" : "sort_btn_void";
						info.labelMusouText.color = can ? Color.white : Color.gray;
						info.sprMusouIcon.spriteName = GlobalUtil.GetOugiIconName(true, true, !can);
					}
					else
					{
						if (entryPos < info.sprAbilityIcon.Length)
						{
							// 通常カバーアビリティ
							// 表示されるパターンがあるので内部で決定
							info.sprAbilityIcon[entryPos].spriteName = GlobalUtil.GetAbilityTypeSpName(ab.Param);
							info.labelAbilityText[entryPos].text = ab.Param.name;

							ev = info.sprAbilityIcon[entryPos].cachedGameObject.AddComponent<UIEventTrigger>();
							param_pos = info.sprAbilityIcon[entryPos].cachedTransform.position;
							entryPos++;
						}
					}
					if (ev != null)
					{
						// Each pair of handlers captures its own ability and position, so pressing
						// an icon shows the matching balloon and releasing it hides the balloon.
						var param_ab = ab;
						ev.onPress.Add(new EventDelegate(() =>
						{
							balloon.DisplayInfo(param_ab, param_pos, false);
						}));
						ev.onRelease.Add(new EventDelegate(() =>
						{
							balloon.Disable();
						}));
					}
				}
			}
			// 必要なアビリティがない場合はオフる
			for (int i = entryPos; i < info.sprAbilityIcon.Length; i++)
			{
				// Any slot that no ability filled is hidden.
				info.sprAbilityIcon[i].gameObject.SetActive(false);
			}

			// A non-null character here marks the slot as filled for OnSwitch.
			info.character = player;
		}
		else
		{
            // An empty slot hides all three panels.
            info.objCommon.SetActive(false);
			info.objPanel1.SetActive(false);
			info.objPanel2.SetActive(false);
			info.character = null;
		}
	}

	/// <summary>
	/// These are local offsets and Y rotations for the preview model and its shadow, in living,
	/// dead and dead-rider poses.
	/// </summary>
	Vector3 modelPos = new Vector3(0.0f, -1.0f, 15.0f);
	Vector3 shadowPos = new Vector3(0.0f, -1.0f, 15.0f);
	float modelRotY = 210f;
	Vector3 modelPosDead = new Vector3(-0.9f, -1.0f, 14.5f);
	Vector3 shadowPosDead = new Vector3(0.0f, -1.1f, 15.5f);
	float modelRotYDead = -130f;
	Vector3 modelPosDeadRider = new Vector3(0.6f, -0.8f, 15.0f);
	Vector3 shadowPosDeadRider = new Vector3(0.0f, -0.8f, 15.0f);
	float modelRotYDeadRider = -100f;
}
