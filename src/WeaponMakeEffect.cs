/*
 * Plays the weapon-making result sequence. WeaponMakeEffect.SetInfo reads the result from
 * WeaponManager, fills the date and time, builds one WeaponMakeAbilitySlot per ability, queues the
 * material icon and weapon model loads, and parks the state machine in LoadWait. Callers wait for
 * IsLoadDone, call StartMake, and poll IsEnd. Update then steps through title, material,
 * success-effect and ability animations, with screen taps moving past the loop states. Each slot
 * runs its own in, loop and out clips, rare or normal.
 */
using System;
using System.Collections;
using UnityEngine;

public class WeaponMakeAbilitySlot : MonoBehaviour
{
	public UILabel _nameTxt;
	public UILabel _instTxt;

	Animation _anim;
	string _curAnim;
	string _animNameIn;
	string _animNameLoop;
	string _animNameOut;
	bool _bRare;

	private void Awake()
	{
		_anim = GetComponent<Animation>();
	}

	public void Initialize(int abilityId, bool rare)
	{
		abilityParameter ability = DataManager.ability.GetAbility(abilityId);
		if (ability != null)
		{
			_nameTxt.text = ability.name;
			_instTxt.text = ability.text;
		}

		_bRare = rare;
		// Cleared so that PlayAnim starts the "in" clip once per Initialize.
		_curAnim = string.Empty;
		if (_bRare)
		{
			_animNameIn = "pat_wep_ability_slot_in_rare";
			_animNameLoop = "pat_wep_ability_slot_loop_rare";
			_animNameOut = "pat_wep_ability_slot_out_rare";
		}
		else
		{
			_animNameIn = "pat_wep_ability_slot_in_normal";
			_animNameLoop = "pat_wep_ability_slot_loop_normal";
			_animNameOut = "pat_wep_ability_slot_out_normal";
		}
	}

	public void PlayAnim()
	{
		if (_curAnim.Length == 0)
		{
			_anim.Play(_animNameIn);
			_curAnim = _animNameIn;
		}
	}

	public void EndAnim()
	{
		// The "out" clip starts only from the in or loop clips, so repeated calls do not restart
		// it.
		if (_curAnim == _animNameLoop || _curAnim == _animNameIn)
		{
			_anim.Play(_animNameOut);
			_curAnim = _animNameOut;
		}
	}

	void Update()
	{
		// When the "in" clip ends, the slot switches to its loop clip and stays there until
		// EndAnim.
		if (_curAnim == _animNameIn &&
			!_anim.IsPlaying(_animNameIn))
		{
			_anim.Play(_animNameLoop);
			_curAnim = _animNameLoop;
		}
	}
}

public class WeaponMakeEffect : MonoBehaviour
{
	enum State
	{
		LoadWait,
		TitleIn,
		TitleLoop,
		TitleOut,
		MaterialSet,
		SuccessEff,
		AbilityIn,
		AbilityLoop,
		AbilityOut,
		End,
	}

	public Animation _anim;
	public UIEventTrigger _evTrigger;
	public UITexture[] _materialIcon;
	public GameObject[] _nullAbility;
	public Transform _modelTrans;
	public Transform _modelRotateZ;
	public UILabel _weaponNameTxt;
	public GameObject _layer3D;
	public UISprite[] _timeMinSpr;
	public UISprite[] _timeHourSpr;
	public UILabel _timeYMD;

	private string[] _materialTexName;
	private WeaponMakeAbilitySlot[] _slot;
	private bool _bLoadDone;
	/// <summary>
	/// A tap is latched only while _bTapEnable is true. Loop states and CheckSkip consume it and
	/// clear it.
	/// </summary>
	private bool _bTapScreen;
	private bool _bTapEnable;
	private bool _bSuccess;
	private bool _bCaution;

	private StateMachine<State> _stateMachine;
	private string _curAnim;
	private int _materialNum;

	private WeaponManager.WeaponResultInfo _resultInfo;
	private GameObject _weaponModel;
	private WeaponType _weaponType;

	public long NowWeaponIdx
	{
		get
		{
			// Reads the result fetched in SetInfo, so it is usable only after SetInfo.
			return _resultInfo._now._idx;
		}
	}

	private void Awake()
	{
		_evTrigger.onClick.Add(new EventDelegate(EventClickScreen));

		_stateMachine = new StateMachine<State>(State.End, ToString());
		_slot = null;
		_weaponModel = null;

		SetupState();
	}

	void SetupState()
	{
		_stateMachine.Add(
			State.LoadWait);
		_stateMachine.Add(
			State.TitleIn,
			TitleIn_Enter,
			TitleIn_Update);
		_stateMachine.Add(
			State.TitleLoop,
			TitleLoop_Enter,
			TitleLoop_Update);
		_stateMachine.Add(
			State.TitleOut,
			TitleOut_Enter,
			TitleOut_Update);
		_stateMachine.Add(
			State.MaterialSet,
			MaterialSet_Enter,
			MaterialSet_Update);
		_stateMachine.Add(
			State.SuccessEff,
			SuccessEff_Enter,
			SuccessEff_Update);
		_stateMachine.Add(
			State.AbilityIn,
			AbilityIn_Enter,
			AbilityIn_Update);
		_stateMachine.Add(
			State.AbilityLoop,
			AbilityLoop_Enter,
			AbilityLoop_Update);
		_stateMachine.Add(
			State.AbilityOut,
			AbilityOut_Enter,
			AbilityOut_Update);
		_stateMachine.Add(
			State.End);
	}

	public void SetInfo()
	{
		_bLoadDone = false;
		_bCaution = false;
		_bSuccess = false;
		_bTapScreen = false;
		_bTapEnable = false;
		_curAnim = string.Empty;

		int serverTime = DataManager.getServerTime();
		DateTime currentTime = DataManager.getDateTime(serverTime);
		_timeYMD.text = string.Format("{0}年{1}月{2}日", currentTime.Year, currentTime.Month, currentTime.Day);
		SpriteUtil.SetSpriteNameFromNum(ref _timeHourSpr, "rwd_nmber_", currentTime.Hour, true, SpriteUtil.Align.Left);
		SpriteUtil.SetSpriteNameFromNum(ref _timeMinSpr, "rwd_nmber_", currentTime.Minute, true, SpriteUtil.Align.Left);

		_resultInfo = SingletonMonoBehaviour<WeaponManager>.Instance.GetResultInfo();

		_materialNum = 0;
		foreach (NeedMaterial mat in _resultInfo._material)
		{
			if (mat.id > 0)
			{
				++_materialNum;
			}
		}

		weaponParameter weaponParameter = DataManager.weapon.get(_resultInfo._now._wid);
		_weaponNameTxt.text = weaponParameter.name;
		_weaponType = weaponParameter.type;
		// The caution effect is chosen when a previous result exists with a different weapon id.
		if (_resultInfo._prev != null &&
			_resultInfo._prev._wid != _resultInfo._now._wid)
		{
			_bCaution = true;
		}

		string nullSlot = "2D_WC/Prefab/Party/Wep_products/Null_Wep_Ability_Slot_normal";
		string nullSlotRare = "2D_WC/Prefab/Party/Wep_products/Null_Wep_Ability_Slot_rare";

		// Slots from an earlier SetInfo are destroyed first, so repeated runs do not stack
		// children under _nullAbility.
		if (_slot != null)
		{
			for (int i = 0; i < _slot.Length; ++i)
			{
				if (_slot[i] != null)
				{
					_slot[i].gameObject.SetActive(false);
					NGUITools.Destroy(_slot[i].gameObject);
					_slot[i] = null;
				}
			}
		}
		_slot = new WeaponMakeAbilitySlot[_resultInfo._now._abilityId.Length];
		GameObject slotObj = null;
		for (int i = 0; i < _resultInfo._now._abilityId.Length; ++i)
		{
			bool rare = false;

			if (rare)
			{
				slotObj = NGUITools.AddChild(this._nullAbility[i], LoadUtil.ResourcesLoad(nullSlotRare) as GameObject);
			}
			else
			{
				slotObj = NGUITools.AddChild(this._nullAbility[i], LoadUtil.ResourcesLoad(nullSlot) as GameObject);
			}
			_slot[i] = slotObj.GetComponent<WeaponMakeAbilitySlot>();
			_slot[i].Initialize(_resultInfo._now._abilityId[i], rare);
		}

		_materialTexName = new string[_materialNum];
		foreach (UITexture tex in _materialIcon)
		{
			tex.gameObject.SetActive(false);
		}
		// Only the first _materialNum entries are read. For example, materials {3, 7, 0} give
		// _materialNum 2, and names are built for entries 0 and 1.
		for (int i = 0; i < _materialNum; ++i)
		{
			if (_resultInfo._material[i].id > 0)
			{
				_materialTexName[i] = TextureManager.GetMaterialIconFileName(_resultInfo._material[i].id);
				if (!TextureManager.Exists(_materialTexName[i]))
				{
					TextureManager.LoadMaterialIconTexture(_materialTexName[i]);
				}
			}
		}

		CharacterFactory.LoadWeapon(_resultInfo._now._wid);
		// Started by name. The coroutine sets _bLoadDone once the asset bundles have finished
		// loading.
		StartCoroutine("LoadWeapon");

		_stateMachine.SetNextStateImmediate(State.LoadWait);
	}

	IEnumerator LoadWeapon()
	{
		while (true)
		{
			AssetBundleManager bundleManager = AssetBundleManager.Instance;
			bool loading = true;
			while (loading)
			{
				// Waits until AssetBundleManager reports that every pending load has finished, so
				// the model and icons requested in SetInfo are available.
				loading = !bundleManager.IsLoadFinish();
				yield return null;
			}

			SetTexture();
			SetModel();
			_bLoadDone = true;
			int layer = LayerMask.NameToLayer("BackGround");
			_layer3D.SetLayerRecursively(layer);
			break;
		}
		yield return null;
	}

	void SetTexture()
	{
		for (int i = 0; i < _materialTexName.Length; ++i)
		{
			_materialIcon[i].gameObject.SetActive(true);
			PartyTextureUtil.ApplyTo(_materialIcon[i], _materialTexName[i]);
		}
	}

	void SetModel()
	{
		switch (_weaponType)
		{
		case WeaponType.GUN:
		case WeaponType.RIFLE:
			// Guns and rifles tilt +35 degrees around Z, other weapon types tilt -35 degrees.
			_modelRotateZ.localRotation = Quaternion.Euler(0, 0, 35);
			break;
		default:
			_modelRotateZ.localRotation = Quaternion.Euler(0, 0, -35);
			break;
		}

		WcUtil.SafeDestroy(ref _weaponModel);
		_weaponModel = CharacterFactory.CreateWeapon(_resultInfo._now._wid).gameObject;
		Transform wTransfrm = _weaponModel.transform;
		wTransfrm.parent = _modelTrans;
		wTransfrm.localPosition = Vector3.zero;
		wTransfrm.localScale = Vector3.one;
		wTransfrm.localRotation = Quaternion.identity;
		MeshFilter mesh = _weaponModel.GetComponentInChildren<MeshFilter>();
		Vector3 offset = mesh.sharedMesh.bounds.center;
		// Offsets the model by the negative of the first child mesh's bounds centre, so that the
		// mesh's centre sits on the _modelTrans pivot and the tilt turns it about its middle.
		wTransfrm.localPosition = -offset;
	}

	public void StartMake()
	{
		_stateMachine.SetNextStateImmediate(State.TitleIn);
	}


	// UPDATE
	void Update()
	{
		_stateMachine.Update();
	}


	// アニメーション
	void PlayAnim(string animName)
	{
		// The clip name is stored so that WaitAnim checks the clip that was last started.
		_curAnim = animName;
		_anim.Play(_curAnim);
	}

	void WaitAnim(State state)
	{
		// Moves on in the first Update after the current clip stops playing.
		if (!_anim.IsPlaying(_curAnim))
		{
			_stateMachine.SetNextStateImmediate(state);
		}
	}

	// TitleIn
	void TitleIn_Enter()
	{
		PlayAnim("pat_rev_compose_title_in");
		Sound.SE.PlaySE("SE_WEAPON_02");
	}

	void TitleIn_Update()
	{
		WaitAnim(State.TitleLoop);
	}

	// TitleLoop
	void TitleLoop_Enter()
	{
		_bTapEnable = true;
		PlayAnim("pat_rev_compose_title_loop");
	}

	void TitleLoop_Update()
	{
		if (_bTapScreen)
		{
			_bTapScreen = false;
			_bTapEnable = false;
			_stateMachine.SetNextStateImmediate(State.TitleOut);
		}
	}

	// TitleOut
	void TitleOut_Enter()
	{
		PlayAnim("pat_rev_compose_title_out");
	}

	void TitleOut_Update()
	{
		WaitAnim(State.MaterialSet);
	}

	// MaterialSet
	void MaterialSet_Enter()
	{
		_bTapEnable = true;
		// The clip is picked by material count written with two digits. For example, a count of 2
		// gives "pat_wep_material_set_in_02".
		string animName = string.Format("pat_wep_material_set_in_{0:D2}", _materialNum);
		PlayAnim(animName);
		Sound.SE.PlaySE("SE_WEAPON");
	}

	void MaterialSet_Update()
	{
		WaitAnim(State.SuccessEff);
		// A tap here skips the rest of the material animation and goes straight to the success
		// effect.
		CheckSkip(State.SuccessEff);
	}

	// SuccessEff
	void SuccessEff_Enter()
	{
		string animName = "pat_eff_hex_in_";
		// Caution takes precedence over great, and normal is the fallback.
		if (_bCaution)
		{
			animName += "caution";
		}
		else if (_bSuccess)
		{
			animName += "great";
		}
		else
		{
			animName += "normal";
		}
		PlayAnim(animName);
	}

	void SuccessEff_Update()
	{
		WaitAnim(State.AbilityIn);
	}

	// AbilityIn
	void AbilityIn_Enter()
	{
		PlayAnim("pat_wep_result_in");
		foreach (WeaponMakeAbilitySlot slot in _slot)
		{
			slot.PlayAnim();
		}
	}

	void AbilityIn_Update()
	{
		WaitAnim(State.AbilityLoop);
	}

	// AbilityLoop
	void AbilityLoop_Enter()
	{
		_bTapEnable = true;
		PlayAnim("pat_wep_result_loop");
	}

	void AbilityLoop_Update()
	{
		if (_bTapScreen)
		{
			_bTapScreen = false;
			_bTapEnable = false;
			_stateMachine.SetNextStateImmediate(State.AbilityOut);
		}
	}

	// AbilityOut
	void AbilityOut_Enter()
	{
		PlayAnim("pat_wep_result_out");
		foreach (WeaponMakeAbilitySlot slot in _slot)
		{
			slot.EndAnim();
		}
	}

	void AbilityOut_Update()
	{
		WaitAnim(State.End);
	}


	// PUBLIC
	public bool IsLoadDone()
	{
		return _bLoadDone;
	}

	public bool IsEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	// EVENT
	void EventClickScreen()
	{
		// Taps made while taps are not enabled are dropped, not queued.
		if (_bTapEnable)
		{
			_bTapScreen = true;
		}
	}

	void CheckSkip(State state)
	{
		if (_bTapScreen)
		{
			_bTapScreen = false;
			_stateMachine.SetNextStateImmediate(state);
		}
	}
}
