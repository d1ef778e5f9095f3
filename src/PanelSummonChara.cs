/*
 * Drives one battle HUD card for a character, and the card lets the player drag up to summon that
 * character's hero form. Initialize binds the card to a CharaBehavior and loads two portraits, one
 * for the live form and one for the hero form. Update then polls the character each frame and
 * calls RefreshPanel whenever a cached flag differs from the live state, so the marks, animations
 * and portrait follow those changes. A touch goes through OnSelect to OnDragStart. A drag goes
 * through OnDragMove and OnDragEnd, which can start a summon cut-in. A short hold opens an ability
 * preview through ShowAbility, which highlights targets, cycles range markers and alternates the
 * two body models until HideAbility restores the layers, materials and markers.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelSummonChara : MonoBehaviour
{
	/// <summary>
	/// Loads the card prefab through ResourceManager, adds it as a child of the given parent with
	/// NGUITools.AddChild, and returns the PanelSummonChara component on that new object.
	/// </summary>
	public static PanelSummonChara Create(GameObject parent)
	{
		string path = "2D_WC/Prefab/Battle/Panel_SummonChara";
		GameObject gameObject = NGUITools.AddChild(parent, SingletonMonoBehaviour<ResourceManager>.Instance.Load(path, false) as GameObject);
		gameObject.name = "PanelSummonChara";
		return gameObject.GetComponent<PanelSummonChara>();
	}

	public CharaBehavior targetChara
	{
		get
		{
			return _chara;
		}
	}

	public bool IsShowAbility
	{
		get
		{
			return _showAbility;
		}
	}

	/// <summary>
	/// Must run before Update does any work, because Update returns early while _chara is null. It
	/// also sets _myTrans, which SetSelect uses. Passing a null chara hides every mark but loads no
	/// textures and skips the refresh.
	/// </summary>
	public void Initialize(CharaBehavior chara, NGUITweenAdjuster adjuster)
	{
		_enableRefresh = true;
		_chara = chara;
		_myTrans = base.transform;
		_fullMark.SetActive(false);
		_deadMark.SetActive(false);
		_friendEndMark.SetActive(false);
		_selectMark.SetActive(false);
		_musouTex.gameObject.SetActive(false);
		// All cost lamps start hidden. The non-helper branch below shows only the ones the cost
		// needs.
		for (int i = 0; i < _summonCostBase.Length; i++)
		{
			_summonCostBase[i].SetActive(false);
		}
		if (_chara != null)
		{
			// A helper summon has no live-form portrait loaded here, so _liveMat and _liveTex stay
			// unset for it. The hero portrait is always loaded.
			if (!_chara.IsHelperSummon)
			{
				int cid = _chara._liveWork._battleParam.cid;
				string partyCharaFaceFileName = TextureManager.GetPartyCharaFaceFileName(cid);
				TextureManager.GetMaterialOrTexture(partyCharaFaceFileName, out _liveMat, out _liveTex);
			}
			int cid2 = _chara._heroWork._battleParam.cid;
			string partyCharaFaceFileName2 = TextureManager.GetPartyCharaFaceFileName(cid2);
			TextureManager.GetMaterialOrTexture(partyCharaFaceFileName2, out _heroMat, out _heroTex);
			if (_chara.IsHelperSummon)
			{
				_reviveIcon.spriteName = "btl_info_ch_ReviveOK_02";
			}
			else
			{
				_reviveIcon.spriteName = "btl_info_ch_ReviveOK_01";
				_helperIcon.gameObject.SetActive(false);
				for (int j = 0; j < _summonCostBase.Length; j++)
				{
					// Each lamp stands for two cost units. With summonCost 3: lamp 0 gets 1.5 and
					// is shown, lamp 1 gets 0.5 and is shown half-filled, and lamp 2 gets -0.5 and
					// is hidden.
					float num = chara._param.summonCost * 0.5f - (float)j;
					_summonCostBase[j].SetActive(num > 0f);
					_summonCostIcon[j].fillAmount = num;
				}
			}
			// The cached flags still hold their default false values here. A character that can
			// already summon therefore plays the "full" appeal and sound on this first refresh,
			// and a live character takes the "revived" branch that whitens the face.
			RefreshPanel();
		}
		_abilityLayer = LayerMask.NameToLayer("BattleAbility");
		adjuster.AddObject(_fullMark);
	}

	private void OnDestroy()
	{
		if (!_isDrag)
		{
			return;
		}
		_isDrag = false;
		FingerGestures.OnFingerMove -= OnDragMove;
	}

	private void Update()
	{
		if (_chara == null)
		{
			return;
		}
		if (!SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().IsCutInGUI())
		{
			// While the pause cut-in has not ended, the cached _canSummon is reused, so a change
			// in summon availability alone does not trigger a refresh during that time.
			bool flag = _chara.CanSummon() || _chara.CanHelperSummon;
			if (!SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd())
			{
				flag = _canSummon;
			}
			// Refreshes only when some cached flag differs from the character's state. Cool-time
			// is not compared here, so a cool-time change is picked up only when another flag
			// changes as well.
			if (_isSummon != _chara.IsSummon() || _canSummon != flag || _isAlive != _chara.IsAlive() || _isActive != _chara.IsActive() || _isSilent != _chara._status.IsSilent())
			{
				RefreshPanel();
			}
		}
		if (_chara._statusGauge.warningGauge != null)
		{
			_summonGauge.color = _chara._statusGauge.warningGauge.color;
		}
		if (_showAbilityWait)
		{
			// Counts down the 0.3 s hold set in OnDragStart. The preview opens only if the touch
			// is not released first, because OnDragEnd calls HideAbility and that clears
			// _showAbilityWait.
			_showAbilityTimer -= PauseManager.GetDeltaTime();
			if (_showAbilityTimer < 0f)
			{
				ShowAbility();
				_showAbilityWait = false;
			}
		}
		if (_showAbility)
		{
			SingletonMonoBehaviour<CameraManager>.Instance.SetEnableAbilityCamera(true);
			UpdateChangeBody();
			UpdateRange();
			SingletonMonoBehaviour<SummonManager>.Instance.ShowCost(_chara);
		}
		// Any touch count other than one, whether the finger was lifted or a second finger came
		// down, ends both the drag and the preview.
		if ((_isDrag || _showAbility) && FingerGestures.Touches.Count != 1)
		{
			OnDragEnd();
		}
	}

	/// <summary>
	/// Summon dragging starts only when a summon is possible. The ability preview timer starts
	/// independently, whenever the character can act or can be helper-summoned.
	/// </summary>
	private void OnDragStart()
	{
		if (_isDrag)
		{
			return;
		}
		if (_chara.CanSummon() || _chara.CanHelperSummon)
		{
			Apeal(true);
			_isDrag = true;
			FingerGestures.OnFingerMove += OnDragMove;
		}
		_showAbilityWait = false;
		if (_chara.CanAction() || _chara.CanHelperSummon)
		{
			_showAbilityTimer = 0.3f;
			_showAbilityWait = true;
		}
	}

	/// <summary>
	/// Follows the finger on the GUI camera. The plate is held at x 0 and its local y is clamped to
	/// 0..100. The summon cut-in pre-effect scales with the drag distance: y 50 gives 0.04, and y
	/// 100 gives the maximum of 0.08.
	/// </summary>
	private void OnDragMove(int fingerIndex, Vector2 fingerPos)
	{
		if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsFlickDisable)
		{
			return;
		}
		if (!_isDrag)
		{
			return;
		}
		Apeal(false);
		Vector3 position = SingletonMonoBehaviour<CameraManager>.Instance.GetGuiCamera().ScreenToWorldPoint(new Vector3(fingerPos.x, fingerPos.y, 0f));
		_dragPlate.position = position;
		Vector3 localPosition = _dragPlate.localPosition;
		localPosition.x = 0f;
		localPosition.y = Mathf.Clamp(localPosition.y, 0f, 100f);
		_dragPlate.localPosition = localPosition;
		SingletonMonoBehaviour<InterfaceManager>.Instance.SetSummonCutInPre(true, 0.08f * localPosition.y / 100f);
	}

	/// <summary>
	/// The ability preview is hidden on every release. A summon is attempted only when the plate
	/// reached the clamped top, which means local y is 100.
	/// </summary>
	private void OnDragEnd()
	{
		if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsFlickDisable)
		{
			return;
		}
		HideAbility();
		if (!_isDrag)
		{
			return;
		}
		_isDrag = false;
		FingerGestures.OnFingerMove -= OnDragMove;
		bool flag = false;
		if (_dragPlate.localPosition.y >= 100f)
		{
			_dragPlate.localPosition = new Vector3(0f, 100f, 0f);
			_plateAnim.Play("Btl_SummonChara_Summon");
			// A normal summon takes priority over a helper summon when both are possible.
			if (_chara.CanSummon())
			{
				flag = SingletonMonoBehaviour<InterfaceManager>.Instance.StartSummonCutIn(_chara, false);
			}
			else if (_chara.CanHelperSummon)
			{
				flag = SingletonMonoBehaviour<InterfaceManager>.Instance.StartHelperSummonCutIn(_chara, null);
			}
		}
		// When no cut-in started, either because the drag was too short or because the start call
		// returned false, the plate snaps back and the pre-effect is turned off.
		if (!flag)
		{
			_dragPlate.localPosition = Vector3.zero;
			SingletonMonoBehaviour<InterfaceManager>.Instance.SetSummonCutInPre(false, 0f);
		}
	}

	/// <summary>
	/// Ignored during tutorial touch locks, before the pause cut-in ends, and between waves.
	/// Otherwise a helper is selected through the summon manager, or a selectable character through
	/// the drag marker, and then the drag or hold handling starts.
	/// </summary>
	public void OnSelect()
	{
		if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTouchDisable)
		{
			return;
		}
		if (!SingletonMonoBehaviour<InterfaceManager>.Instance.IsPauseCutInEnd())
		{
			return;
		}
		if (SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval())
		{
			return;
		}
		InterfaceManager instance = SingletonMonoBehaviour<InterfaceManager>.Instance;
		if (_chara.CanHelperSummon)
		{
			instance.GetDragMarker().UnselectCharacter(false);
			Sound.SE.PlaySE("SE_BATTLE_SELECT", null);
			instance.GetSummon().SelectChara(_chara, false, true);
		}
		else if (_chara.IsSelectable())
		{
			instance.GetDragMarker().SelectCharacterUI(_chara);
		}
		OnDragStart();
	}

	/// <summary>
	/// Finds transitions by comparing the cached flags with the character's current state, reacts
	/// to them, and then overwrites the caches. Because of this, the branches below must read the
	/// old cached values before the assignments further down. Nothing happens while DispMusou has
	/// turned refreshing off.
	/// </summary>
	private void RefreshPanel()
	{
		if (!_enableRefresh)
		{
			return;
		}
		if (_chara != null)
		{
			bool flag = _chara.CanSummon() || _chara.CanHelperSummon;
			// Plays the "ready" appeal only on a false-to-true change in summon availability, and
			// only for non-helpers.
			if (_canSummon != flag && !_canSummon && !_chara.CanHelperSummon)
			{
				Apeal(true);
				_fullAnim.Play();
				Sound.SE.PlaySE("SE_BATTLE_REVIVE_OK", null);
			}
			// These branches are exclusive, so only one state animation plays per refresh, in this
			// order: death, revival, the helper's activity ending, then entering cool-time. The
			// cool-time clip runs at one third of its normal speed.
			if (_isAlive != _chara.IsAlive() && _isAlive)
			{
				_deadAnim.Play("Btl_SummonChara_Dead");
				_pauseController.enabled = true;
				_faceTex.color = Color.gray;
			}
			else if (_isAlive != _chara.IsAlive() && !_isAlive)
			{
				_faceTex.color = Color.white;
			}
			else if (_isActive != _chara.IsActive() && _isActive && _chara.IsHelperSummon)
			{
				_deadAnim.Play("Btl_SummonChara_FriendEnd");
				_pauseController.enabled = true;
				_faceTex.color = Color.gray;
			}
			else if (_isCoolTime != _chara.IsCoolTime() && !_isCoolTime)
			{
				_deadAnim.Play("Btl_SummonChara_CoolTime");
				_deadAnim["Btl_SummonChara_CoolTime"].speed = 0.33333334f;
				_pauseController.enabled = false;
			}
			if (_isSilent != _chara._status.IsSilent())
			{
				for (int i = 0; i < _summonCostBase.Length; i++)
				{
					// This runs only when silence changed, so the old _isSilent is the opposite of
					// the new state. If it was not silent before, the lamps switch to the silent
					// sprite; if it was silent, they switch back to "on".
					_summonCostIcon[i].spriteName = ((!_isSilent) ? "btl_summonLamp_Silent" : "btl_summonLamp_on");
				}
			}
			_isSummon = _chara.IsSummon();
			_isCoolTime = _chara.IsCoolTime();
			_canSummon = flag;
			_isSilent = _chara._status.IsSilent();
			_isAlive = _chara.IsAlive();
			_isActive = _chara.IsActive();
			RefreshFaceTexture(_isSummon);
			// An active summoned character shows the revenant mark. One that cannot summon shows
			// neither mark. Otherwise the full mark shows. SetEnableFullMark uses the same
			// condition.
			if (_isSummon && _chara.IsActive())
			{
				_fullMark.SetActive(false);
				_revenantMark.SetActive(true);
			}
			else if (!_canSummon)
			{
				_fullMark.SetActive(false);
				_revenantMark.SetActive(false);
			}
			else
			{
				_fullMark.SetActive(true);
				_revenantMark.SetActive(false);
			}
			if (_isAlive)
			{
				_deadMark.SetActive(false);
			}
			else
			{
				_deadMark.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Uses the material when one was loaded and falls back to the plain texture otherwise. The
	/// frame sprite also changes: hero forms get a revenant or friend frame, depending on whether
	/// the character is a helper.
	/// </summary>
	private void RefreshFaceTexture(bool isSummon)
	{
		if (isSummon)
		{
			if (_heroMat != null)
			{
				_faceTex.material = _heroMat;
			}
			else
			{
				_faceTex.mainTexture = _heroTex;
			}
			_frame.spriteName = ((!_chara.IsHelperSummon) ? "btl_main_gauge_revenant_01" : "btl_main_gauge_friend_02");
		}
		else
		{
			if (_liveMat != null)
			{
				_faceTex.material = _liveMat;
			}
			else
			{
				_faceTex.mainTexture = _liveTex;
			}
			_frame.spriteName = "btl_main_gauge_rewriter_01";
		}
	}

	/// <summary>
	/// A selected card is raised 20 units by _activeOffset and shows the select mark. Deselecting
	/// returns it to the origin.
	/// </summary>
	public void SetSelect(bool enable, bool apeal = true)
	{
		_selectMark.SetActive(enable);
		_myTrans.localPosition = ((!enable) ? Vector3.zero : _activeOffset);
		if (enable && apeal)
		{
			Apeal(true);
		}
	}

	/// <summary>
	/// Does nothing while the summon clip is playing, so that clip is never cut off. The appeal
	/// clip restarts only when the card is asked to move, is not being dragged and is alive. Any
	/// other call stops the plate animation.
	/// </summary>
	private void Apeal(bool movePanel)
	{
		if (!_plateAnim["Btl_SummonChara_Summon"].enabled)
		{
			if (movePanel && !_isDrag && _isAlive)
			{
				_plateAnim.Rewind();
				_plateAnim.Play("Btl_SummonChara_Apeal");
			}
			else
			{
				_plateAnim.Stop();
			}
		}
	}

	/// <summary>
	/// The character is moved onto the BattleAbility layer and its original layer is kept so
	/// HideAbility can restore it. The current animation name and time are stored so ChangeBody can
	/// resume the same pose on the other body.
	/// </summary>
	private void ShowAbility()
	{
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetAbilityFade(true);
		_enableRanges.Clear();
		_isDispRange = false;
		_dispRangeTimer = 0f;
		_dispRangeCount = 0;
		_oldLayer = _chara.gameObject.layer;
		_chara.gameObject.SetLayerRecursively(_abilityLayer);
		_animeName = _chara._motion.GetAnimeName();
		_animeTime = _chara._motion.GetAnimeTime();
		_changeTime = 0f;
		_showAbility = true;
		HideAbilityPlate();
		int num = 0;
		_abilityTargets.Clear();
		// Only hero abilities with a display type get a plate. Plates are numbered by num in the
		// order they are shown, and HideAbilityPlate clears only the first three.
		foreach (AbilityInfo current in _chara._heroWork._battleParam.AbilityInfos)
		{
			if (current.Type != AbilityAddType.Hero)
			{
				continue;
			}
			if (!current.Param.ability_type.IsDispType())
			{
				continue;
			}
			AbilityPlate abilityPlate = SingletonMonoBehaviour<InterfaceManager>.Instance.GetAbilityPlate(current.Param.ability_type);
			if (abilityPlate != null)
			{
				bool isEnable = _chara._ability.CheckSendCondition(current, false);
				abilityPlate.gameObject.SetActive(true);
				abilityPlate.Initialize(_chara, current, num++, isEnable);
				// Only abilities whose send condition holds have their tweens reset and their
				// targets and ranges collected. A derived list adds the ranges and targets of each
				// derived ability next to the base ability's.
				if (isEnable)
				{
					UITweener[] componentsInChildren = abilityPlate.GetComponentsInChildren<UITweener>();
					if (componentsInChildren != null)
					{
						UITweener[] array = componentsInChildren;
						for (int i = 0; i < array.Length; i++)
						{
							UITweener uITweener = array[i];
							uITweener.tweenFactor = 0f;
						}
					}
					List<AbilityInfo> derive = _chara._ability.GetDerive(current);
					if (derive != null)
					{
						CheckAbilityTarget(current);
						foreach (AbilityInfo current2 in derive)
						{
							CheckAbilityTarget(current2);
						}
					}
					else
					{
						CheckAbilityTarget(current);
					}
				}
			}
		}
		// Starts the preview on the hero body. UpdateChangeBody then switches bodies every half
		// second.
		ChangeBody(true);
		_stencil.Initialize(_chara, _oldLayer);
		_stencil.CreateDummyModels();
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().SetPanelAbove(_chara);
		SingletonMonoBehaviour<SummonManager>.Instance.ShowCost(_chara);
	}

	/// <summary>
	/// Undoes ShowAbility: it destroys the markers, stops every target's blink, and clears the
	/// add-color on both bodies by passing black. It then restores the saved layer and removes
	/// range markers. Calling it while no preview is shown only cancels a pending hold.
	/// </summary>
	private void HideAbility()
	{
		_showAbilityWait = false;
		if (!_showAbility)
		{
			return;
		}
		HideAbilityPlate();
		for (int i = 0; i < _abilityMakers.Count; i++)
		{
			Object.Destroy(_abilityMakers[i].gameObject);
		}
		_abilityMakers.Clear();
		foreach (CharaBehavior current in _abilityTargets)
		{
			if (current != null)
			{
				current._material.SetBlink(false);
			}
		}
		_abilityTargets.Clear();
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetAbilityFade(false);
		ChangeBody(false);
		BlinkBody(Color.black, true);
		BlinkBody(Color.black, false);
		_stencil.DestroyDummyModel();
		if (_chara != null)
		{
			_chara.gameObject.SetLayerRecursively(_oldLayer);
			_chara._range.ClearRangeMarker();
		}
		SingletonMonoBehaviour<InterfaceManager>.Instance.GetSummon().SetPanelAbove(null);
		SingletonMonoBehaviour<SummonManager>.Instance.ShowCost(null);
		_showAbility = false;
	}

	private void HideAbilityPlate()
	{
		for (int i = 0; i < 3; i++)
		{
			AbilityPlate abilityPlate = SingletonMonoBehaviour<InterfaceManager>.Instance.GetAbilityPlate(i);
			if (abilityPlate != null)
			{
				abilityPlate.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Collects range markers with a color code: 0 for range-type effects, 2 for attack-type
	/// effects, and 1 for receive-condition "RangeIn" ranges in either of the two condition slots.
	/// It then marks every character inside the ability's scope as a target.
	/// </summary>
	private void CheckAbilityTarget(AbilityInfo info)
	{
		info.IsFirst = true;
		foreach (abilityEffectParameter current in info.Param.Effects)
		{
			if (current != null)
			{
				if (current.Range != null)
				{
					if (current.ability_effect_type.IsRange())
					{
						AddRange(0, current.Range);
					}
					else if (current.ability_effect_type.IsAttack())
					{
						AddRange(2, current.Range);
					}
				}
			}
		}
		if (info.Param.ReceiveCondition != null)
		{
			if (info.Param.ReceiveCondition.condition_type[0] == AbilityCondition.RangeIn)
			{
				AddRange(1, info.Param.ReceiveCondition.Range0);
			}
			if (info.Param.ReceiveCondition.condition_type[1] == AbilityCondition.RangeIn)
			{
				AddRange(1, info.Param.ReceiveCondition.Range1);
			}
		}
		// Sorts by color code from high to low, so attack ranges (2) come first, then receive
		// ranges (1), then effect ranges (0).
		_enableRanges.Sort((Range a, Range b) => b.color - a.color);
		List<CharaBehavior> charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();
		foreach (CharaBehavior current2 in charas)
		{
			if (CharaAbility.CheckScopeAll(info.Param.scope, _chara, current2))
			{
				AddAbilityTarget(info, current2);
			}
		}
	}

	/// <summary>
	/// A non-attack range is skipped when an equal range (compared with ==) is already stored as a
	/// non-attack entry. Attack entries are never merged, so the same range can appear once as
	/// attack and once as non-attack.
	/// </summary>
	private void AddRange(int color, skillRange range)
	{
		foreach (Range current in _enableRanges)
		{
			if (color != 2 && current.color != 2 && range == current.range)
			{
				return;
			}
		}
		Range range2 = new Range();
		range2.color = color;
		range2.range = range;
		_enableRanges.Add(range2);
	}

	/// <summary>
	/// The caster checks itself with the extra flag only when it is a helper summon. A target that
	/// passes both checks gets one marker, which is reused and re-initialized if another ability
	/// hits it too. The target can therefore appear more than once in _abilityTargets.
	/// </summary>
	private void AddAbilityTarget(AbilityInfo info, CharaBehavior target)
	{
		AbilityType ability_type = info.Param.ability_type;
		if (!ability_type.IsDispType())
		{
			return;
		}
		bool flag = _chara == target && _chara.IsHelperSummon;
		if (!target._ability.CheckRecieveCondition(info, _chara, flag))
		{
			return;
		}
		if (!target._ability.CheckExtraScope(info, _chara))
		{
			return;
		}
		List<CharaStatus.StatusType> statusTypes = info.GetStatusTypes(target, _chara);
		AbilityMarker abilityMarker = _abilityMakers.Find((AbilityMarker a) => a.Chara == target);
		if (abilityMarker != null)
		{
			abilityMarker.Initialize(target, statusTypes);
		}
		else
		{
			abilityMarker = AbilityMarker.Create(SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI()._abilityRoot);
			if (abilityMarker != null)
			{
				abilityMarker.Initialize(target, statusTypes);
				_abilityMakers.Add(abilityMarker);
			}
		}
		target._material.SetBlink(true);
		_abilityTargets.Add(target);
	}

	/// <summary>
	/// Only characters with a real summon alternate forms. The add-color ramps with the timer from
	/// 0 up to about 0.5 white, then the body swaps and the timer resets.
	/// </summary>
	private void UpdateChangeBody()
	{
		if (!_chara.CanSummon())
		{
			return;
		}
		_changeTime += PauseManager.GetDeltaTime();
		if (_changeTime > 0.5f)
		{
			_isHeroBody = !_isHeroBody;
			ChangeBody(_isHeroBody);
			_changeTime = 0f;
		}
		BlinkBody(Color.white * _changeTime, _isHeroBody);
	}

	/// <summary>
	/// A helper summon that can still be summoned is shown or hidden as a whole object. For a
	/// normal summon, each live and hero part is toggled in pairs, and weapons and horses only when
	/// both sides have them. The hero body then takes the live body's clip, time and rotation so
	/// the swap does not jump.
	/// </summary>
	private void ChangeBody(bool isHero)
	{
		if (_chara.IsHelperSummon && _chara.CanHelperSummon)
		{
			_chara.gameObject.SetActive(isHero);
			_chara.SetMotion(CharaMotionType.Wait, 1f, 0f);
		}
		else if (_chara.CanSummon())
		{
			Transform body = _chara._liveWork._body;
			Transform body2 = _chara._heroWork._body;
			body.gameObject.SetActive(!isHero);
			body2.gameObject.SetActive(isHero);
			Transform weapon = _chara._liveWork._weapon1;
			Transform weapon2 = _chara._heroWork._weapon1;
			if (weapon != null && weapon2 != null)
			{
				weapon.gameObject.SetActive(!isHero);
				weapon2.gameObject.SetActive(isHero);
			}
			Transform weapon3 = _chara._liveWork._weapon2;
			Transform weapon4 = _chara._heroWork._weapon2;
			if (weapon3 != null && weapon4 != null)
			{
				weapon3.gameObject.SetActive(!isHero);
				weapon4.gameObject.SetActive(isHero);
			}
			Transform horse = _chara._liveWork._horse;
			Transform horse2 = _chara._heroWork._horse;
			Animation animation = null;
			if (horse != null && horse2 != null)
			{
				horse.gameObject.SetActive(!isHero);
				horse2.gameObject.SetActive(isHero);
				animation = ((!isHero) ? horse.GetComponent<Animation>() : horse2.GetComponent<Animation>());
			}
			Animation animation2 = (!isHero) ? body.GetComponent<Animation>() : body2.GetComponent<Animation>();
			if (!_animeName.IsNullOrEmpty())
			{
				string animeName = _chara._motion.GetAnimeName();
				// If the character's motion changed since the preview opened, the new clip and its
				// time are used from now on.
				if (animeName != _animeName)
				{
					_animeName = animeName;
					_animeTime = _chara._motion.GetAnimeTime();
				}
				animation2.Play(_animeName);
				AnimationState animationState = animation2[_animeName];
				animationState.time = _animeTime;
				if (animation != null)
				{
					animation.Play(_animeName);
					AnimationState animationState2 = animation[_animeName];
					animationState2.time = _animeTime;
				}
			}
			Quaternion localRotation = body.localRotation;
			body2.localRotation = localRotation;
		}
		_isHeroBody = isHero;
	}

	/// <summary>
	/// The dummy stencil models always follow the chosen body. Helper summons stop there. For
	/// others, the add-color and the character's depth are written to the body and horse materials,
	/// and only the depth to the weapon materials.
	/// </summary>
	private void BlinkBody(Color color, bool isHeroBody)
	{
		_stencil.SetDispDummyModel(isHeroBody);
		if (_chara.IsHelperSummon)
		{
			return;
		}
		Transform body = _chara._liveWork._body;
		Transform body2 = _chara._heroWork._body;
		SkinnedMeshRenderer[] componentsInChildren = (!isHeroBody) ? body.GetComponentsInChildren<SkinnedMeshRenderer>() : body2.GetComponentsInChildren<SkinnedMeshRenderer>();
		int depth = _chara._material.Depth;
		SkinnedMeshRenderer[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			SkinnedMeshRenderer skinnedMeshRenderer = array[i];
			Material[] materials = skinnedMeshRenderer.materials;
			for (int j = 0; j < materials.Length; j++)
			{
				Material material = materials[j];
				material.SetColor("_AddColor", color);
				material.SetInt("_Depth", depth);
			}
		}
		Transform transform = (!isHeroBody) ? _chara._liveWork._weapon1 : _chara._heroWork._weapon1;
		// A spearman's hero weapon copies the live weapon's rotation so both forms hold it the
		// same way.
		if (_chara.IsSpearman() && _chara._heroWork._weapon1 != null && _chara._liveWork._weapon1 != null)
		{
			_chara._heroWork._weapon1.localRotation = _chara._liveWork._weapon1.localRotation;
		}
		if (transform != null)
		{
			MeshRenderer[] componentsInChildren2 = transform.GetComponentsInChildren<MeshRenderer>();
			if (componentsInChildren2 != null)
			{
				MeshRenderer[] array2 = componentsInChildren2;
				for (int k = 0; k < array2.Length; k++)
				{
					MeshRenderer meshRenderer = array2[k];
					Material[] materials2 = meshRenderer.materials;
					for (int l = 0; l < materials2.Length; l++)
					{
						Material material2 = materials2[l];
						material2.SetInt("_Depth", depth);
					}
				}
			}
		}
		Transform transform2 = (!isHeroBody) ? _chara._liveWork._weapon2 : _chara._heroWork._weapon2;
		if (transform2 != null)
		{
			MeshRenderer[] componentsInChildren3 = transform2.GetComponentsInChildren<MeshRenderer>();
			if (componentsInChildren3 != null)
			{
				MeshRenderer[] array3 = componentsInChildren3;
				for (int m = 0; m < array3.Length; m++)
				{
					MeshRenderer meshRenderer2 = array3[m];
					Material[] materials3 = meshRenderer2.materials;
					for (int n = 0; n < materials3.Length; n++)
					{
						Material material3 = materials3[n];
						material3.SetInt("_Depth", depth);
					}
				}
			}
		}
		Transform horse = _chara._liveWork._horse;
		Transform horse2 = _chara._heroWork._horse;
		if (horse != null && horse2 != null)
		{
			SkinnedMeshRenderer[] componentsInChildren4 = (!isHeroBody) ? horse.GetComponentsInChildren<SkinnedMeshRenderer>() : horse2.GetComponentsInChildren<SkinnedMeshRenderer>();
			SkinnedMeshRenderer[] array4 = componentsInChildren4;
			for (int num = 0; num < array4.Length; num++)
			{
				SkinnedMeshRenderer skinnedMeshRenderer2 = array4[num];
				Material[] materials4 = skinnedMeshRenderer2.materials;
				for (int num2 = 0; num2 < materials4.Length; num2++)
				{
					Material material4 = materials4[num2];
					material4.SetColor("_AddColor", color);
					material4.SetInt("_Depth", depth);
				}
			}
		}
	}

	/// <summary>
	/// Shows one stored range at a time. With several ranges, each stays up for 4 / count seconds,
	/// but never less than 1 s: 2 ranges give 2 s each, and 5 or more give 1 s each. A single range
	/// is shown once and stays up.
	/// </summary>
	private void UpdateRange()
	{
		if (_enableRanges.Count == 0)
		{
			return;
		}
		_dispRangeTimer += PauseManager.GetDeltaTime();
		float num = 1f;
		if (1 < _enableRanges.Count)
		{
			if (_enableRanges.Count < 5)
			{
				num = 4f / (float)_enableRanges.Count;
			}
		}
		if (_enableRanges.Count > 1 && _dispRangeTimer > num)
		{
			_dispRangeTimer = 0f;
			_isDispRange = false;
		}
		if (!_isDispRange && _chara != null)
		{
			_isDispRange = true;
			// The counter moves forward before indexing. With one range, 0 becomes 1 and wraps
			// back to 0. With two or more, the first range shown is index 1.
			_dispRangeCount++;
			if (_dispRangeCount >= _enableRanges.Count)
			{
				_dispRangeCount = 0;
			}
			Range range = _enableRanges[_dispRangeCount];
			// Attack ranges are drawn in red, and their shooting flag follows the job type. Every
			// other range is drawn in dark yellow with the shooting flag set.
			if (range.color != 2)
			{
				_chara._range.DispRange(range.range, _chara._transform.position, true, true);
				_chara._range.SetAbilityRange(_abilityLayer, new Color(0.3f, 0.3f, 0f, 0.8f));
			}
			else
			{
				bool isShoot = _chara._param.jobType.IsShooter();
				_chara._range.DispRange(range.range, _chara._transform.position, isShoot, true);
				_chara._range.SetAbilityRange(_abilityLayer, new Color(0.627f, 0f, 0f, 0.8f));
			}
		}
	}

	/// <summary>
	/// While the musou picture is shown, refreshing is switched off so RefreshPanel cannot replace
	/// the hero portrait. If several Musou abilities exist, the texture from the last one in the
	/// list stays. Hiding it restores the portrait for the current summon state.
	/// </summary>
	public void DispMusou(bool disp)
	{
		_enableRefresh = !disp;
		_musouTex.gameObject.SetActive(disp);
		if (disp)
		{
			RefreshFaceTexture(true);
			foreach (AbilityInfo current in _chara._heroWork._battleParam.AbilityInfos)
			{
				if (current.Param.ability_type == AbilityType.Musou)
				{
					MusouType musouType = current.Param.GetMusouType();
					_musouTex.mainTexture = SingletonMonoBehaviour<InterfaceManager>.Instance.GetMusouCutIn().GetTexture(musouType);
				}
			}
		}
		else
		{
			RefreshFaceTexture(_chara.IsSummon());
		}
	}

	/// <summary>
	/// Uses the same condition as RefreshPanel, ANDed with the caller's flag.
	/// </summary>
	public void SetEnableFullMark(bool enable)
	{
		bool active = enable && _canSummon && (!_isSummon || !_chara.IsActive());
		_fullMark.SetActive(active);
	}

	[SerializeField]
	private Transform _dragPlate;

	[SerializeField]
	private UISprite _frame;

	[SerializeField]
	private UISprite _summonGauge;

	[SerializeField]
	private GameObject _revenantMark;

	[SerializeField]
	private GameObject _deadMark;

	[SerializeField]
	private GameObject _friendEndMark;

	[SerializeField]
	private UITexture _faceTex;

	[SerializeField]
	private GameObject _fullMark;

	[SerializeField]
	private GameObject _selectMark;

	[SerializeField]
	private Animation _plateAnim;

	[SerializeField]
	private Animation _fullAnim;

	[SerializeField]
	private Animation _deadAnim;

	[SerializeField]
	private PauseAnimation _pauseController;

	[SerializeField]
	private Color _liveColor;

	[SerializeField]
	private Color _heroColor;

	[SerializeField]
	private UISprite _helperIcon;

	[SerializeField]
	private UISprite _reviveIcon;

	[SerializeField]
	private GameObject[] _summonCostBase;

	[SerializeField]
	private UISprite[] _summonCostIcon;

	/// <summary>
	/// The distance a selected card is lifted in SetSelect.
	/// </summary>
	private readonly Vector3 _activeOffset = new Vector3(0f, 20f, 0f);

	[SerializeField]
	private UITexture _musouTex;

	/// <summary>
	/// The markers made by AddAbilityTarget. HideAbility destroys them.
	/// </summary>
	private List<AbilityMarker> _abilityMakers = new List<AbilityMarker>();

	private List<CharaBehavior> _abilityTargets = new List<CharaBehavior>();

	private CharaBehavior _chara;

	/// <summary>
	/// The cached state that RefreshPanel compares against the character to find changes.
	/// </summary>
	private bool _canSummon;

	private bool _isSummon;

	private bool _isSilent;

	private bool _isCoolTime;

	private bool _isAlive;

	private bool _isActive;

	/// <summary>
	/// The portraits loaded in Initialize. A null material means the matching texture is used
	/// instead.
	/// </summary>
	private Texture _liveTex;

	private Texture _heroTex;

	private Material _liveMat;

	private Material _heroMat;

	private Transform _myTrans;

	private bool _isDrag;

	/// <summary>
	/// The clip and time captured in ShowAbility, which ChangeBody uses to keep the pose the same
	/// across a body swap.
	/// </summary>
	private string _animeName;

	private float _animeTime;

	private float _changeTime;

	private bool _isHeroBody;

	/// <summary>
	/// The BattleAbility layer used for the preview, and the character's layer from before the
	/// preview.
	/// </summary>
	private int _abilityLayer;

	private int _oldLayer;

	private bool _showAbility;

	/// <summary>
	/// The state for cycling the range markers in UpdateRange.
	/// </summary>
	private bool _isDispRange;

	private int _dispRangeCount;

	private float _dispRangeTimer;

	private bool _showAbilityWait;

	private float _showAbilityTimer;

	/// <summary>
	/// Set to false only while DispMusou shows the musou picture.
	/// </summary>
	private bool _enableRefresh;

	private List<Range> _enableRanges = new List<Range>();

	private CharaBaseStencil _stencil = new CharaBaseStencil();

	/// <summary>
	/// A range to preview with its color code: 0 for an effect range, 1 for a receive-condition
	/// range, 2 for an attack range.
	/// </summary>
	private class Range
	{
		public int color;

		public skillRange range;
	}
}
