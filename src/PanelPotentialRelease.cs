/*
 * Plays the effect shown when a card's potential ability is unlocked or levelled up, then waits
 * for a tap to close. Create instantiates the prefab, Initialize stores the end callback, and
 * SetInfo fills the labels for the chosen mode, requests the character texture and starts the
 * state machine. Update drives the states in order: LoadWait until the texture applies, In until
 * both the tween and the in-animation finish, Loop until a tap, then Out until the out-animation
 * stops. At that point onEndCB runs and the machine rests in End, which IsEnd lets the owner poll.
 */
using System;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class PanelPotentialRelease : MonoBehaviour
{
	private const string kResPath = "2D_WC/Prefab/Party/Rev_ability/Null_Rev_PotentialityAbility";

	/// <summary>
	/// The numeric value of the mode picks both the _abilityInfo entry and the _animPtn row, so
	/// Release is 0 and PowerUp is 1.
	/// </summary>
	private enum Mode
	{
		Release,	// 開放
		PowerUp,	// 強化
	}

	private enum State
	{
		None,
		LoadWait,
		In,
		Loop,
		Out,
		End,
	}

	[Serializable]
	public class _Ability
	{
		public UILabel name;
		public UILabel nameShadow;
		public UILabel inst;
		public UILabel paramTypeBefore;
		public UILabel paramType;
		public UILabel paramNumBefore;
		public UILabel paramNum;
		public UILabel lvNum;
		public UILabel lvNumMax;
		public UILabel lvStr;
		public UILabel lvSymbolStr;
		public UISprite icon;
	}


	public class InitDesc
	{
		public Action onEndCB;
	}

	/// <summary>
	/// Indexed by Mode, so the array needs at least two entries in that order.
	/// </summary>
	public _Ability[]			_abilityInfo;
	public UITexture			_revTex;
	public UITexture			_revTexShadow;
	public Animation			_anim;
	public UIEventTrigger		_evTrigger;
	public UITweener			_tween;

	public PanelPotentialRelease.InitDesc _initDesc;

	private Mode				_mode;
	private string				_revTexName = string.Empty;
	/// <summary>
	/// _bFadeEnd, _bTapScreen and _bTapEnable are cleared by SetInfo at the start of each run.
	/// </summary>
	private	bool				_bFadeEnd;
	private	bool				_bTapScreen;
	private	bool				_bTapEnable;
	private	StateMachine<State>	_stateMachine;

	/// <summary>
	/// Rows follow Mode; columns hold the in, loop and out clips in that order.
	/// </summary>
	private readonly string[,]	_animPtn = new string[,]{ {"pat_get_potentialityability_in",	// 初回状態
														   "pat_get_potentialityability_loop",
														   "pat_get_potentialityability_out"},
														  {"pat_lvup_potentialityability_in",	// 更新状態
														   "pat_lvup_potentialityability_loop",
														   "pat_lvup_potentialityability_out"} };


	// 演出自体の生成
	public static PanelPotentialRelease Create(GameObject objParent)
	{
		GameObject go = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad( kResPath ) as GameObject);

		return go.GetComponent<PanelPotentialRelease>();
	}


	// 初期化
	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
	}


	//
	private void Awake()
	{
		// A finished tween sets _bFadeEnd and a screen tap sets _bTapScreen; the state methods
		// read these flags.
		EventDelegate.Set(_tween.onFinished, TweenEventReceiver);
		_evTrigger.onClick.Add( new EventDelegate( EventClickScreen ) );

		// The machine stays in None, with no update work, until SetInfo moves it to LoadWait.
		_stateMachine = new StateMachine<State>(State.None, this.ToString());
		SetupState();

		_tween.ResetToBeginning();
	}


	//
	private void Update()
	{
		_stateMachine.Update();
	}


	// 情報セット
	public void SetInfo(PotentialReleaseParam param)
	{
		_bTapEnable = false;
		_bTapScreen = false;
		_bFadeEnd   = false;

		CardInfo cardinfo             = DataManager.user.player.GetCardInfoByIndex(param.heroIdx);
		abilityParameter	abilityData = DataManager.ability.GetAbility(param.abilityId);
		int befoteLv                  = param.beforeLv;
		// Any before-level of 0 or below means a first unlock; a before-level of 2, for example,
		// means a level-up.
		_mode                         = (param.beforeLv <= 0) ? Mode.Release : Mode.PowerUp;
		potentialData potenData = cardinfo.GetPotentialData(param.slotIdx);
		int lv       = cardinfo.GetPotentialLv(param.slotIdx);
		string title = cardinfo.GetPotentialAbilityName(param.slotIdx, lv);			// LVから再抽出

		if (_mode == Mode.Release)
		{
			_abilityInfo[(int)Mode.Release].inst.text       = abilityData.text;
			_abilityInfo[(int)Mode.Release].name.text       = title;
			_abilityInfo[(int)Mode.Release].nameShadow.text = title;
			_abilityInfo[(int)Mode.Release].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(false, abilityData, true, false);
		}
		else
		{
			_abilityInfo[(int)Mode.PowerUp].inst.text       = abilityData.text;
			_abilityInfo[(int)Mode.PowerUp].lvNum.text      = lv.ToString();
			_abilityInfo[(int)Mode.PowerUp].lvNumMax.text   = potenData.max_lv.ToString();
			_abilityInfo[(int)Mode.PowerUp].name.text       = title;
			_abilityInfo[(int)Mode.PowerUp].nameShadow.text = title;
			_abilityInfo[(int)Mode.PowerUp].icon.spriteName = GlobalUtil.GetAbilityTypeSpName(false, abilityData, true, false);

			int paramNum = 0, paramBefore = 0;
			// Only ATK and HP types fill the comparison; any other type leaves both values at 0
			// and the type labels unchanged.
			switch (abilityData.icon_type_id)
			{
			case AbilityType.PotentialAtk:
				_abilityInfo[(int)Mode.PowerUp].paramType.text       = "ATK";
				_abilityInfo[(int)Mode.PowerUp].paramTypeBefore.text = "ATK";
				paramNum                                             = cardinfo.GetPotentialAttack(param.slotIdx, lv);
				paramBefore                                          = cardinfo.GetPotentialAttack(param.slotIdx, befoteLv);
				break;
			case AbilityType.PotentialHp:
				_abilityInfo[(int)Mode.PowerUp].paramType.text       = "HP";
				_abilityInfo[(int)Mode.PowerUp].paramTypeBefore.text = "HP";
				paramNum                                             = cardinfo.GetPotentialHP(param.slotIdx, lv);
				paramBefore                                          = cardinfo.GetPotentialHP(param.slotIdx, befoteLv);
				break;
			}

			_abilityInfo[(int)Mode.PowerUp].paramNum.text       = paramNum.ToString();
			_abilityInfo[(int)Mode.PowerUp].paramNumBefore.text = paramBefore.ToString();

			// Levels below the maximum use yellow; reaching or passing max_lv switches all four
			// level labels to a red tint.
			Color col = new Color(1.0f, 1.0f, 0f);
			if (lv >= potenData.max_lv)
			{
				// MAX到達
				col = new Color(1.0f, 0.29411766f, 0.29411766f);
			}
			_abilityInfo[(int)Mode.PowerUp].lvNum.color       = col;
			_abilityInfo[(int)Mode.PowerUp].lvNumMax.color    = col;
			_abilityInfo[(int)Mode.PowerUp].lvStr.color       = col;
			_abilityInfo[(int)Mode.PowerUp].lvSymbolStr.color = col;

		}

		_revTexName = TextureManager.GetPartyCharaStandFileName(cardinfo.ID);
		PartyTextureUtil.Default(_revTex, null, null);
		PartyTextureUtil.Default(_revTexShadow, null, _revTexShadow.material);
		// The load is only requested here; ST_LoadWait polls until the texture can be applied.
		if (!TextureManager.Exists(_revTexName))
		{
			TextureManager.LoadPartyCharaStand(_revTexName);
		}

		// Rewinding the tween makes each run's fade start from the beginning, so _bFadeEnd is set
		// again only when it finishes.
		_tween.ResetToBeginning();

		// Switches immediately so texture polling starts on the next Update.
		_stateMachine.SetNextStateImmediate(State.LoadWait);
	}


	// ステートのセットアップ
	private void SetupState()
	{
		_stateMachine.Add(State.None);
		_stateMachine.Add(State.LoadWait,	 null,			ST_LoadWait);
		_stateMachine.Add(State.In,			 ST_In_Enter,	ST_In);
		_stateMachine.Add(State.Loop,		 ST_Loop_Enter,	ST_Loop);
		_stateMachine.Add(State.Out,		 ST_Out_Enter,	ST_Out);
		_stateMachine.Add(State.End);
	}


	// テクスチャのロード完了待ち
	private void ST_LoadWait()
	{
		// Polled every frame; the shadow is applied and the In state entered only once the main
		// texture applies.
		bool exists = TextureManager.ApplyTo(_revTex, _revTexName, false);
		if (exists)
		{
			// シャドウに影のマテリアル割当
			TextureManager.ApplyTo(_revTexShadow, _revTexName, false);

			_stateMachine.SetNextStateImmediate(State.In);
		}
	}

	//
	private void ST_In_Enter()
	{
		Sound.SE.PlaySE("JINGLE_LEVEL_UP");

		// レヴナント演出再生
		_anim.Play(_animPtn[(int)_mode, 0]);

		// 説明文演出再生
		_tween.PlayForward();
	}


	//
	private void ST_In()
	{
		// Both conditions are needed, so Loop waits for whichever of the fade and the in-animation
		// ends last.
		if (_bFadeEnd && !_anim.IsPlaying(_animPtn[(int)_mode, 0]))
		{
			_stateMachine.SetNextStateImmediate(State.Loop);
		}
	}


	//
	private void ST_Loop_Enter()
	{
		// ループ開始
		_anim.Play(_animPtn[(int)_mode, 1]);
		_bTapEnable = true;			// ループ中のタップを有効
	}


	//
	private void ST_Loop()
	{
		// Taps count only after ST_Loop_Enter enabled them, so earlier taps are ignored.
		if (_bTapScreen)
		{
			_stateMachine.SetNextStateImmediate(State.Out);
		}
	}


	//
	private void ST_Out_Enter()
	{
		// ループ終了
		_anim.Play(_animPtn[(int)_mode, 2]);
	}


	//
	private void ST_Out()
	{
		// The callback fires once, because End has no update method.
		if (!_anim.IsPlaying(_animPtn[(int)_mode, 2]))
		{
			if (_initDesc != null && _initDesc.onEndCB != null)
			{
				_initDesc.onEndCB();
			}

			_stateMachine.SetNextStateImmediate(State.End);
		}
	}


	//
	public bool IsEnd()
	{
		return (_stateMachine.CurrentState == State.End);
	}


	//
	private void EventClickScreen()
	{
		if (_bTapEnable)
		{
			_bTapScreen = true;
		}
	}


	private void TweenEventReceiver()
	{
		// Repeated finish events leave the flag set.
		if (!_bFadeEnd)
		{
			_bFadeEnd = true;
		}
	}
}
