/*
 * Tracks one character's timed bad statuses and turns them, together with support rates and
 * ability effects, into the set of status types it displays. Each status has a float timer of
 * seconds left, indexed by its attack-flag value. AddBadStatus fills a timer through SetBadStatus,
 * which never shortens one that is running. UpdateBadStatus counts the timers down and calls
 * RemoveBadStatus when one runs out or loses its source. Every change sets Dirty, and UpdateStatus
 * then recomputes each type and lets SetStatus create or destroy the ring effects, pop-up effects
 * and balloon texts taken from the static lookup tables.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An instance belongs to one CharaBehavior and calls back into it for display, motion, movement
/// and damage; the static tables and static helpers can be used without an instance.
/// </summary>
public class CharaStatus
{
	/// <summary>
	/// This is the length of _badTimer and the bound of the per-flag loops in AddBadStatus,
	/// UpdateBadStatus and CheckBadStatus. Any AttackFlag value used as a timer index, such as
	/// Poison or DeathCount, must be below it, or the array access throws IndexOutOfRangeException.
	/// </summary>
	public static readonly int EffectMax = 10;
	///////////////////////////////////////////////////////////////////////
	//! テーブル
	//! ボール回りを回るエフェクト
	private static Dictionary<CharaStatus.StatusType, string> RotateEffectName = new Dictionary<CharaStatus.StatusType, string>(new StatusTypeComparer())
	{
		{ CharaStatus.StatusType.AttackUp,		"be_status_up_attack_a" },
		{ CharaStatus.StatusType.SpeedUp,		"be_status_up_speed_a" },
		{ CharaStatus.StatusType.DefenseUp,		"be_status_up_defense_a" },
		{ CharaStatus.StatusType.HpUp,			"be_status_up_hp_a" },
		{ CharaStatus.StatusType.Regenerate,	"be_status_up_heal_a" },
		{ CharaStatus.StatusType.Invincible,	"be_status_up_invincible_a" },
		{ CharaStatus.StatusType.Invisible,		"be_status_up_stealth_a" },
		{ CharaStatus.StatusType.GuardKnockback,"be_status_up_firm_a" },
	};

	//! 足元に一度表示するエフェクト
	private static Dictionary<CharaStatus.StatusType, string> PopUpEffectName = new Dictionary<CharaStatus.StatusType, string>(new StatusTypeComparer())
	{
		{ CharaStatus.StatusType.Poison,		"be_buff_down_poison_a" },
		{ CharaStatus.StatusType.Wound,			"be_buff_down_laceration_a" },
		{ CharaStatus.StatusType.Crackup,		"be_buff_down_weak_a" },
		{ CharaStatus.StatusType.Slow,			"be_buff_down_slow_a" },
		{ CharaStatus.StatusType.Blind,			"be_buff_down_darkness_a" },
		{ CharaStatus.StatusType.Silent,		"be_buff_down_lock_a" },
		{ CharaStatus.StatusType.Stun,			"be_buff_down_paralyze_a" },
		{ CharaStatus.StatusType.DeathCount,	"be_buff_down_curse_a" },
		{ CharaStatus.StatusType.ResistPoison,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistWound,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistCrackup,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistSlow,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistBlind,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistSilent,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistStun,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.ResistDeathCount,	"be_buff_def_basic_a" },
		{ CharaStatus.StatusType.AttackUp,		"be_buff_up_basic_a" },
		{ CharaStatus.StatusType.SpeedUp,		"be_buff_up_basic_a" },
	};

	//! HP横 / MP横
	private static Dictionary<CharaStatus.StatusType, string> StatusSpriteName = new Dictionary<CharaStatus.StatusType, string>(new StatusTypeComparer())
	{
		{ CharaStatus.StatusType.Poison,		"btl_icon_ch_status01_Poison" },
		{ CharaStatus.StatusType.ResistPoison,	"btl_icon_ch_status01_Poison_Invalidation" },
		{ CharaStatus.StatusType.Wound,			"btl_icon_ch_status02_Wound" },
		{ CharaStatus.StatusType.ResistWound,	"btl_icon_ch_status02_Wound_Invalidation" },
		{ CharaStatus.StatusType.Crackup,		"btl_icon_ch_status03_Crackup" },
		{ CharaStatus.StatusType.ResistCrackup,	"btl_icon_ch_status03_Crackup_Invalidation" },
		{ CharaStatus.StatusType.Slow,			"btl_icon_ch_status04_Slow" },
		{ CharaStatus.StatusType.ResistSlow,	"btl_icon_ch_status04_Slow_Invalidation" },
		{ CharaStatus.StatusType.Blind,			"btl_icon_ch_status05_Blind" },
		{ CharaStatus.StatusType.ResistBlind,	"btl_icon_ch_status05_Blind_Invalidation" },
		{ CharaStatus.StatusType.Provoke,		"btl_icon_ch_status58_Provocation" },
		{ CharaStatus.StatusType.ResistProvoke,	"btl_icon_ch_status58_Provocation_Invalidation" },
		{ CharaStatus.StatusType.Silent,		"btl_icon_ch_status11_Summon" },
		{ CharaStatus.StatusType.ResistSilent,	"btl_icon_ch_status11_Summon_Invalidation" },
		{ CharaStatus.StatusType.Stun,			"btl_icon_ch_status08_Stun" },
		{ CharaStatus.StatusType.ResistStun,	"btl_icon_ch_status08_Stun_Invalidation" },
		{ CharaStatus.StatusType.AttackUp,		"btl_icon_ch_status13_Attackup" },
		{ CharaStatus.StatusType.AttackDown,	"btl_icon_ch_status13_Attackdown" },
		{ CharaStatus.StatusType.SpeedUp,		"btl_icon_ch_status15_Speedup" },
		{ CharaStatus.StatusType.SpeedDown,		"btl_icon_ch_status15_Speeddown" },
		{ CharaStatus.StatusType.DefenseUp,		"btl_icon_ch_status14_Defenseup" },
		{ CharaStatus.StatusType.DefenseDown,	"btl_icon_ch_status14_Defensedown" },
		{ CharaStatus.StatusType.HpUp,			"btl_icon_ch_status16_Hpup" },
		{ CharaStatus.StatusType.HpDown,		"btl_icon_ch_status16_Hpdown" },
		{ CharaStatus.StatusType.Regenerate,	"btl_icon_ch_status51_Recovery" },
		{ CharaStatus.StatusType.Invincible,	"btl_icon_ch_status52_Invincible" },
		{ CharaStatus.StatusType.GuardKnockback,"btl_icon_ch_status56_Blow_Invalidation" },
		{ CharaStatus.StatusType.Invisible,		"btl_icon_ch_status57_stealth" },
	};

	//! ステータス表示
	private static Dictionary<CharaStatus.StatusType, string> StatusMessageName = new Dictionary<CharaStatus.StatusType, string>(new StatusTypeComparer())
	{
		{ CharaStatus.StatusType.Poison,		"btl_gui_hp_status01_Poison" },
		{ CharaStatus.StatusType.ResistPoison,	"btl_gui_hp_status01_Poison_Invalidation" },
		{ CharaStatus.StatusType.Wound,			"btl_gui_hp_status02_Wound_2" },
		{ CharaStatus.StatusType.ResistWound,	"btl_gui_hp_status02_Wound_Invalidation" },
		{ CharaStatus.StatusType.Crackup,		"btl_gui_hp_status03_Crackup" },
		{ CharaStatus.StatusType.ResistCrackup,	"btl_gui_hp_status03_Crackup_Invalidation" },
		{ CharaStatus.StatusType.Slow,			"btl_gui_hp_status04_Slow" },
		{ CharaStatus.StatusType.ResistSlow,	"btl_gui_hp_status04_Slow_Invalidation" },
		{ CharaStatus.StatusType.Blind,			"btl_gui_hp_status05_Blind" },
		{ CharaStatus.StatusType.ResistBlind,	"btl_gui_hp_status05_Blind_Invalidation" },
		{ CharaStatus.StatusType.Provoke,		"btl_gui_hp_status58_Provocation" },
		{ CharaStatus.StatusType.ResistProvoke,	"btl_gui_hp_status58_Provocation_Invalidation" },
		{ CharaStatus.StatusType.Silent,		"btl_gui_hp_status11_Summon" },
		{ CharaStatus.StatusType.ResistSilent,	"btl_gui_hp_status11_Summon_Invalidation" },
		{ CharaStatus.StatusType.Stun,			"btl_gui_hp_status08_Stun" },
		{ CharaStatus.StatusType.ResistStun,	"btl_gui_hp_status08_Stun_Invalidation" },
		{ CharaStatus.StatusType.AttackUp,		"btl_gui_hp_status13_Attackup" },
		{ CharaStatus.StatusType.AttackDown,	"btl_gui_hp_status13_Attackdown" },
		{ CharaStatus.StatusType.SpeedUp,		"btl_gui_hp_status14_Speedup" },
		{ CharaStatus.StatusType.SpeedDown,		"btl_gui_hp_status14_Speeddown" },
		{ CharaStatus.StatusType.DefenseUp,		"btl_gui_hp_status14_Defenseup" },
		{ CharaStatus.StatusType.DefenseDown,	"btl_gui_hp_status14_Defensedown" },
		{ CharaStatus.StatusType.HpUp,			"btl_gui_hp_status16_Hpup" },
		{ CharaStatus.StatusType.HpDown,		"btl_gui_hp_status16_Hpdown" },
		{ CharaStatus.StatusType.Regenerate,	"btl_gui_hp_status51_Regenerating" },
		{ CharaStatus.StatusType.Invincible,	"btl_gui_hp_status52_Invincible" },
		{ CharaStatus.StatusType.Invisible,		"btl_gui_hp_status57_Stealth" },
		{ CharaStatus.StatusType.GuardKnockback,"btl_gui_hp_status56_Blow_Invalidation" },
		{ CharaStatus.StatusType.Heal,			"btl_gui_hp_status50_Recovery" },
		{ CharaStatus.StatusType.Resurrection,	"btl_gui_hp_status53_Resurrection" },
		{ CharaStatus.StatusType.Invalid,		"btl_gui_hp_status16_Invalid" },
		{ CharaStatus.StatusType.Miss,			"btl_gui_hit_status_00_miss" },
		{ CharaStatus.StatusType.SummonTimeUp,	"btl_gui_hp_status54_TimeRecovery" },
	};

	//! ばくはつ君　吹き出し
	static Dictionary<CharaStatus.StatusType, string> StatusBalloonText = new Dictionary<CharaStatus.StatusType, string>(new StatusTypeComparer())
	{
		{ CharaStatus.StatusType.Poison,		"毒をうけた" },
		{ CharaStatus.StatusType.Wound,			"回復できない" },
		{ CharaStatus.StatusType.Crackup,		"倒れそうだ" },
		{ CharaStatus.StatusType.Slow,			"動きづらい…" },
		{ CharaStatus.StatusType.Blind,			"攻撃できない" },
		{ CharaStatus.StatusType.Provoke,		"足が勝手に…" },
		{ CharaStatus.StatusType.Silent,		"リヴァイブできない" },
		{ CharaStatus.StatusType.Stun,			"動けない" },
		{ CharaStatus.StatusType.DeathCount,	"未設定" },
		{ CharaStatus.StatusType.AttackDown,	"力が出ない" },
		{ CharaStatus.StatusType.SpeedDown,		"足が重い"},
		{ CharaStatus.StatusType.DefenseDown,	"防御しにくい" },
		{ CharaStatus.StatusType.HpDown,		"ＨＰが減った" },
	};

	/// <summary>
	/// Compares StatusType keys by value and hashes them by their integer value, so every member
	/// gets its own hash: None hashes to 0 and Poison to 1.
	/// </summary>
	public class StatusTypeComparer : IEqualityComparer<CharaStatus.StatusType>
	{
		public bool Equals(CharaStatus.StatusType x, CharaStatus.StatusType y)
		{
			return x == y;
		}
		public int GetHashCode(CharaStatus.StatusType obj)
		{
			return (int)obj;
		}
	}

	/// <summary>
	/// On a miss TryGetValue sets name to null. An unmapped type such as Frozen therefore yields
	/// null, or just "_L" when isLarge is true, because concatenating null adds nothing. For mapped
	/// types, isLarge appends "_L" to the table name.
	/// </summary>
	public static string GetStatusSpriteName(StatusType type, bool isLarge = false)
	{
		string name = string.Empty;
		StatusSpriteName.TryGetValue(type, out name);
		if (isLarge)
		{
			name += "_L";
		}
		return name;
	}

	/// <summary>
	/// Same lookup over the message table, which also covers the input-only types from Heal to
	/// SummonTimeUp; any type not in it returns null, not the empty string.
	/// </summary>
	public static string GetMessageSpriteName(StatusType type)
	{
		string name = string.Empty;
		StatusMessageName.TryGetValue(type, out name);	
		return name;
	}


	public enum StatusType{
		/// <summary>
		/// Members are numbered implicitly from 0 in declaration order, so inserting one shifts
		/// every later value, and the comparer's hash uses those values. SetProvoke passes None as
		/// both its shown type and its resisted type.
		/// </summary>
		None = 0,
		//! 悪いやつ
		Poison,		//! 毒
		ResistPoison,
		Wound,		//! 回復無効
		ResistWound,
		Crackup,	//! 瀕死
		ResistCrackup,
		Slow,		//! 鈍足
		ResistSlow,
		Blind,		//! 目暗ましまたは攻撃力低下
		ResistBlind,
		Provoke,	//! 挑発
		ResistProvoke,
		Silent,		//! リヴァイブ時間停止
		ResistSilent,
		Stun,		//! 行動不能
		ResistStun,
		/// <summary>
		/// Frozen and ResistFrozen appear in none of the lookup tables, so they never get a ring
		/// effect, pop-up, icon, message or balloon.
		/// </summary>
		Frozen,		//! 完全停止
		ResistFrozen,
		DeathCount,	//! 時間経過で即死
		ResistDeathCount,

		//! 上昇と低下
		AttackUp,	//! 攻撃上昇
		AttackDown,	//! 攻撃低下
		SpeedUp,	//! スピード上昇
		SpeedDown,	//! スピード低下
		DefenseUp,	//! 防御上昇
		DefenseDown,//! 防御低下
		HpUp,		//! HPが増える
		HpDown,		//! HPが減る
		Regenerate,	//! HP回復

		//! 味方専用ステータス
		SuperArmor,
		/// <summary>
		/// UpdateStatus shows Invincible and GuardKnockback from guard-flag bits; it never sets
		/// SuperArmor or GuardDown, though GetAbilityStatusTypes can return SuperArmor.
		/// </summary>
		Invincible,
		GuardKnockback,
		GuardDown,
		Invisible,

		//! 入力専用ステータス
		Heal,
		Resurrection,
		Invalid,
		Miss,
		SummonTimeUp
	}

	/// <summary>
	/// Current angle of the status-effect ring, in degrees. It grows in every UpdateEffect that has
	/// effects and is never wrapped back.
	/// </summary>
	private float _effectRotation = 0.0f;
	/// <summary>
	/// Extra degrees added per frame after a new ring effect appears. It is set to 60 and
	/// multiplied by 0.9 each frame, so it adds 60, 54, 48.6 and so on, about 600 degrees in total.
	/// </summary>
	private float _effectRotationPlus = 0.0f;
	/// <summary>
	/// Set by SetStatus when a ring effect is created and cleared at the end of every UpdateEffect,
	/// so the spin boost is triggered once per batch of adds.
	/// </summary>
	private bool _isEffectDirty = false;
	/// <summary>
	/// Seconds gathered toward the next poison tick. It is reset to 0 only when poison is not
	/// active, and it holds its value while ticks are skipped for a wave interval or the HP floor.
	/// </summary>
	private float _poisonWaitTime = 0.0f;
	/// <summary>
	/// Character that applied DeathCount, set only when DeathCount lands and cleared in
	/// RemoveBadStatus. If it is missing or dead, UpdateBadStatus lifts the DeathCount.
	/// </summary>
	private CharaBehavior _deathCountParent = null;
	/// <summary>
	/// Owning character, used by nearly every instance method; the constructor is the only place
	/// that sets it.
	/// </summary>
	private CharaBehavior _myBehavior = null;

	/// <summary>
	/// Extra poison damage, as a fraction of max HP, from the attacker's BadStatusEffect abilities.
	/// It is only ever raised, and it resets with the poison in RemoveBadStatus.
	/// </summary>
	private float _poisonAdd = 0.0f;
	/// <summary>
	/// Extra fraction added to the 0.1 poison HP floor. It changes only when _poisonAdd is raised.
	/// </summary>
	private float _poisonMinHpAdd = 0.0f;
	/// <summary>
	/// Added to the Wound rate. Once non-zero it keeps the largest value seen, and it resets when
	/// Wound is lifted.
	/// </summary>
	private float _woundAdd = 0.0f;
	/// <summary>
	/// Added to the 0.4 Slow rate. Once non-zero it keeps the smallest value, so the strongest
	/// slowdown wins, and it resets when Slow is lifted.
	/// </summary>
	private float _slowAdd = 0.0f;

	/// <summary>
	/// Types currently shown, in the order they were turned on. It holds no duplicates because
	/// SetStatus checks Contains before adding.
	/// </summary>
	private List<CharaStatus.StatusType> _statusList = new List<CharaStatus.StatusType>();
	/// <summary>
	/// Has a public setter, so other code can also request a resync. UpdateStatus does nothing
	/// until Dirty is true and clears it before recomputing.
	/// </summary>
	public bool Dirty { get; set; }
	/// <summary>
	/// Ring effect transform for each type, owned here; SetStatus destroys it when that type is
	/// turned off.
	/// </summary>
	private Dictionary<CharaStatus.StatusType, UnityEngine.Transform> _effects = new Dictionary<CharaStatus.StatusType, UnityEngine.Transform>();
	/// <summary>
	/// Balloon text per type, copied from the table when the type is turned on and removed when it
	/// is turned off.
	/// </summary>
	private Dictionary<CharaStatus.StatusType, string> _balloons = new Dictionary<CharaStatus.StatusType, string>();
	/// <summary>
	/// Seconds left for each bad status, indexed by the integer value of AttackFlag; a value above
	/// 0 means the status is active. SetBadStatus only raises a value, UpdateBadStatus counts it
	/// down and RemoveBadStatus sets it to zero.
	/// </summary>
	private float[] _badTimer = new float[EffectMax];

	/// <summary>
	/// The instance methods that update or apply statuses all dereference parent, so it has to be
	/// non-null.
	/// </summary>
	public CharaStatus( CharaBehavior parent)
	{
		_myBehavior = parent;
	}

	/// <summary>
	/// Returns the live list, not a copy, so what the caller holds changes as UpdateStatus runs.
	/// </summary>
	public List<CharaStatus.StatusType> GetStatusList()
	{
		return _statusList;
	}

	//! ステータス表示追加削除
	private void SetStatus( CharaStatus.StatusType type, bool enable)
	{
		//! ステータス追加
		if (enable)
		{
			// A type that is already present is skipped, which also keeps _effects.Add and
			// _balloons.Add from throwing on a duplicate key. A type can sit in any mix of the
			// three tables: AttackUp gets a ring effect and a pop-up, while Poison gets a balloon
			// and a pop-up.
			if (!_statusList.Contains(type))
			{
				_statusList.Add(type);
				
				//! 回転するエフェクト
				{
					string name = null;
					if (RotateEffectName.TryGetValue(type, out name))
					{
						// The transform is kept so UpdateEffect can place it each frame and
						// removal can destroy it; marking the ring dirty starts the spin boost.
						UnityEngine.Transform effectTransform = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect(name, _myBehavior._transform, true, false, false);
						_effects.Add(type, effectTransform);
						_isEffectDirty = true;
					}
				}
				
				//! 吹き出し
				{
					string name = null;
					if (StatusBalloonText.TryGetValue(type, out name))
					{
						_balloons.Add(type, name);
					}
				}
				
				//! 足元に出るエフェクト
				{
					string name = null;
					if (PopUpEffectName.TryGetValue(type, out name))
					{
						// The pop-up is started and not tracked, so removing the type does not
						// stop it.
						_myBehavior._effect.StartEffect(name, true, false);
					}
				}
			}
		}
		//! ステータス解除
		else
		{
			// Turning off a type that was never on does nothing.
			if (_statusList.Count > 0)
			{
				if (_statusList.Contains(type))
				{
					_statusList.Remove(type);

					UnityEngine.Transform effectTransform = null;
					if (_effects.TryGetValue(type, out effectTransform))
					{
						// Destroying the object and dropping its entry keeps _effects in step with
						// _statusList for ring types.
						UnityEngine.Object.Destroy(effectTransform.gameObject);
						_effects.Remove(type);
					}
					
					string balloonText = null;
					if (_balloons.TryGetValue(type, out balloonText))
					{
						_balloons.Remove(type);
					}
				}
			}
		}
	}

	/// <summary>
	/// Only toggles the active state of the ring objects; _effects and _statusList are left as they
	/// are, so statuses keep updating while hidden.
	/// </summary>
	public void SetEffectVisibility(bool flag)
	{
		foreach (KeyValuePair<StatusType, UnityEngine.Transform> pair in _effects)
		{
			if (pair.Value.gameObject != null)
			{
				pair.Value.gameObject.SetActive(flag);
			}
		}
	}

	//! 毎フレーム更新
	public void Update()
	{
		// Order matters. Poison damage reads the timers before this frame's countdown.
		// UpdateStatus runs before UpdateBadStatus, so a status that expires this frame leaves the
		// display on the next Update, when Dirty is seen.
		UpdatePoisonDamage();
		UpdateStatus();
		UpdateEffect();
		UpdateBadStatus();
	}

	//! ステータス要素をリストに追加削除したり
	private void UpdateStatus()
	{
		// Each pass recomputes every shown type from its source and passes true or false to
		// SetStatus, so a type stays only while its source holds. Poison through DeathCount are
		// read from _myBehavior._status, and Invisible from the owner's abilities.
		if (!Dirty) { return; }
		Dirty = false;

		SetStatus(StatusType.Poison, _myBehavior._status.IsPoison());
		SetStatus(StatusType.Wound, _myBehavior._status.IsWound());
		SetStatus(StatusType.Crackup, _myBehavior._status.IsCrackup());
		SetStatus(StatusType.Slow, _myBehavior._status.IsSlow());
		SetStatus(StatusType.Blind, _myBehavior._status.IsBlind());
		SetStatus(StatusType.Provoke, _myBehavior._status.IsProvoke());
		SetStatus(StatusType.Silent, _myBehavior._status.IsSilent());
		SetStatus(StatusType.Stun, _myBehavior._status.IsStun());
		SetStatus(StatusType.DeathCount, _myBehavior._status.IsDeathCount());
		SetStatus(StatusType.Invisible, _myBehavior._ability.HasAbility(AbilitySkillType.Invisible));

		// For attack and speed, a support rate above 1 means up and below 1 means down. Defense is
		// read the other way round: a defense rate of 0.8 shows DefenseUp and 1.2 shows
		// DefenseDown. A rate of exactly 1.0 shows neither.
		bool atkUp = _myBehavior._support.GetSupportAttackRate() > 1.0f;
		bool atkDown = _myBehavior._support.GetSupportAttackRate() < 1.0f;
		bool speedUp = _myBehavior._support.GetSupportMoveRate() > 1.0f;
		bool speedDown = _myBehavior._support.GetSupportMoveRate() < 1.0f;
		bool defenseUp = _myBehavior._support.GetSupportDefenseRate() < 1.0f;
		bool defenseDown = _myBehavior._support.GetSupportDefenseRate() > 1.0f;
		bool hpUp = false;
		bool hpDown = false;
		bool regenerate = false;
		int guardFlag = 0;

		// Ability effects can only turn flags on, so each result is the OR of the support rates
		// and all effects. Up and down can both show, for example when one effect has a positive
		// attack value and another a negative one.
		foreach (var effect in _myBehavior._ability.Effects)
		{
			AbilityType atype = effect._info.Param.ability_type;
			abilityEffectParameter param = effect._param;
			switch (param.ability_effect_type)
			{
				case AbilitySkillType.ParamUp:
				case AbilitySkillType.ParamUpPartyTargetCount:
				case AbilitySkillType.ParamUpEnemyCount:
					// Only effects whose ability type passes IsDispType count here. Integer slots
					// 0 and 1 carry attack and HP, float slots 0 to 3 carry attack, defense, speed
					// and HP, and the sign of each slot picks up or down.
					if (AbilityTypeExt.IsDispType(atype))
					{
						int atkInt = param.GetInt(0);
						int hpInt = param.GetInt(1);
						float atkFloat = param.GetFloat(0);
						float defenseFloat = param.GetFloat(1);
						float speedFloat = param.GetFloat(2);
						float hpFloat = param.GetFloat(3);
						if (atkFloat > 0.0f || atkInt > 0)
						{
							atkUp = true;
						}
						if (speedFloat > 0.0f)
						{
							speedUp = true;
						}
						if (defenseFloat > 0.0f)
						{
							defenseUp = true;
						}
						if (hpFloat > 0.0f || hpInt > 0)
						{
							hpUp = true;
						}

						if (atkFloat < 0.0f || atkInt < 0)
						{
							atkDown = true;
						}
						if (speedFloat < 0.0f)
						{
							speedDown = true;
						}
						if (defenseFloat < 0.0f)
						{
							defenseDown = true;
						}
						if (hpFloat < 0.0f || hpInt < 0)
						{
							hpDown = true;
						}
					}
					break;
				case AbilitySkillType.Regenerate:
					regenerate = true;
					break;
				case AbilitySkillType.GuardFlag:
					// Guard bits from every GuardFlag effect are OR'd together, so one effect
					// granting Poison and another granting Stun show both resist types.
					guardFlag |= param.guard_flag;
					break;
			}
		}

		SetStatus(StatusType.AttackUp, atkUp);
		SetStatus(StatusType.AttackDown, atkDown);
		SetStatus(StatusType.SpeedUp, speedUp);
		SetStatus(StatusType.SpeedDown, speedDown);
		SetStatus(StatusType.DefenseUp, defenseUp);
		SetStatus(StatusType.DefenseDown, defenseDown);
		SetStatus(StatusType.HpUp, hpUp);
		SetStatus(StatusType.HpDown, hpDown);
		SetStatus(StatusType.Regenerate, regenerate);

		SetStatus(StatusType.ResistPoison, Constants.GetGuardFlag(guardFlag, GuardFlag.Poison));
		SetStatus(StatusType.ResistWound, Constants.GetGuardFlag(guardFlag, GuardFlag.Wound));
		SetStatus(StatusType.ResistCrackup, Constants.GetGuardFlag(guardFlag, GuardFlag.Crackup));
		SetStatus(StatusType.ResistSlow, Constants.GetGuardFlag(guardFlag, GuardFlag.Slow));
		SetStatus(StatusType.ResistBlind, Constants.GetGuardFlag(guardFlag, GuardFlag.Blind));
		SetStatus(StatusType.ResistProvoke, Constants.GetGuardFlag(guardFlag, GuardFlag.Provoke));
		SetStatus(StatusType.ResistSilent, Constants.GetGuardFlag(guardFlag, GuardFlag.Silent));
		SetStatus(StatusType.ResistStun, Constants.GetGuardFlag(guardFlag, GuardFlag.Stun));
		SetStatus(StatusType.ResistDeathCount, Constants.GetGuardFlag(guardFlag, GuardFlag.DeathCount));
		SetStatus(StatusType.Invincible, Constants.GetGuardFlag(guardFlag, GuardFlag.Invincible));
		SetStatus(StatusType.GuardKnockback, Constants.GetGuardFlag(guardFlag, GuardFlag.GuardKnockBack));
	}

	//! ステータス専用エフェクト更新
	private void UpdateEffect()
	{
		//! エフェクトがある場合回転させる
		if (_effects.Count > 0)
		{
			// A fresh add sets the boost to 60 degrees, replacing whatever was left of an earlier
			// boost.
			if (_isEffectDirty)
			{
				//! 更新直後の場合回転を加速させて出す
				_effectRotationPlus = 60.0f;
			}

			//! キャラが回転しているので回転の逆を与える
			UnityEngine.Quaternion charaRotate = UnityEngine.Quaternion.AngleAxis(SingletonMonoBehaviour<CharacterManager>.Instance._charaRotate, new UnityEngine.Vector3(1.0f, 0.0f, 0.0f));

			//! ステータスゲージの位置を参考に高さを決める
			float high = _myBehavior._statusGauge.GetOffset3DPosition().y * 1.4f - 0.2f;
			// Example: a gauge offset y of 1.0 gives a height of 1.4 - 0.2 = 1.2. The base point
			// sits 0.7 units out along z at that height before the current ring angle spins it.
			UnityEngine.Vector3 pos = new UnityEngine.Vector3(0.0f, high, 0.7f);
			UnityEngine.Quaternion rotQ = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0.0f, _effectRotation, 0.0f));
			pos = rotQ * pos;

			// 72 degrees per second of PauseManager time, one full turn every 5 seconds, plus the
			// decaying boost, which is added per frame and not scaled by time.
			float rotate = 360.0f / 5.0f;
			//! 回転速度
			_effectRotation += rotate * PauseManager.GetDeltaTime() + _effectRotationPlus;
			_effectRotationPlus *= 0.9f;

			//! 回転量
			UnityEngine.Quaternion distRot = UnityEngine.Quaternion.Euler(new UnityEngine.Vector3(0.0f, 360.0f / _effects.Count, 0.0f));
			//! 位置補正
			UnityEngine.Vector3 localPos = new UnityEngine.Vector3(0.0f, 0.0f, -0.7f);

			// Effects are spaced evenly: with 3 effects the step is 120 degrees, so they sit at
			// 120, 240 and 360. After each point is spun, the -0.7 z offset shifts the ring's
			// centre along negative z, and the result is turned about the X axis by the character
			// manager's _charaRotate angle.
			UnityEngine.Quaternion rot = distRot;
			foreach (KeyValuePair<StatusType, UnityEngine.Transform> pair in _effects)
			{
				//! 回転値、回転後補正分 を合成
				UnityEngine.Vector3 newPos = rot * pos + localPos;
				
				pair.Value.localPosition = charaRotate * newPos;
				
				rot *= distRot;
			}
		}
		// Cleared every frame, so a batch of adds triggers the boost only once.
		_isEffectDirty = false;
	}

	//! ばくはつ君　呪いとか死因を監視
	private void UpdateBadStatus()
	{
		// In PVP the whole countdown, including the provoke and DeathCount source checks, stops
		// during a wave interval; outside PVP it keeps running.
		if (SingletonMonoBehaviour<BattleSettingManager>.Instance.PVP)
		{
			// PVP は敵味方がいる時以外は処理をすべてストップ
			if (SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval()) { return; }
		}

		// Bits of every status to lift this frame are gathered first, so RemoveBadStatus runs at
		// most once per frame.
		int removeFlag = 0;

		//! 挑発ターゲットを失ったら挑発を解除
		if (IsProvoke())
		{
			if (_myBehavior._provokeTarget == null)
			{
				removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Provoke);
			}
		}

		//! 即死クロックの付与者がいないか死亡
		if (IsDeathCount())
		{
			// A DeathCount with no recorded source, such as one set with a null attacker, is
			// lifted on the next countdown frame instead of running out.
			if (_deathCountParent == null || !_deathCountParent.IsAlive())
			{
				removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.DeathCount);
			}
		}

		// Counts down with Time.deltaTime. Example: 0.01 seconds left and a 0.016 second frame
		// give -0.006, so the status's bit is added and RemoveBadStatus sets that timer back to 0.
		// The cast (AttackFlag)i relies on each timer index being its flag's integer value.
		float deltaTime = UnityEngine.Time.deltaTime;
		for (int i = 0; i < _badTimer.Length; i++)
		{
			if (_badTimer[i] > 0.0f)
			{
				_badTimer[i] -= deltaTime;
				if (_badTimer[i] <= 0.0f)
				{
					removeFlag = Constants.AddAttackFlag(removeFlag, (AttackFlag)i);
					switch ((AttackFlag)i)
					{
						case AttackFlag.DeathCount:
							//! 即死クロック経過時に死ぬ
							_myBehavior.ForceDead();
							break;
					}
				}
			}
		}

		//! 状態以上回復
		if (removeFlag > 0)
		{
			// RemoveBadStatus also returns at once on 0, so this check only saves the call.
			RemoveBadStatus(removeFlag);
		}
	}

	//! 毒ダメージ
	private void UpdatePoisonDamage()
	{
		//! 毒ダメージ
		if (IsPoison())
		{
			//! ウェーブ間は更新しない
			if (SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval()) { return; }

			//! 最低HPは最大HPの10%
			float minHp = _poisonMinHpAdd + 0.1f;
			// Example with hpMax 1000 and no attacker bonus: the floor is 100 and the damage 40.
			// At hp 120 the damage is cut to 20 so hp lands on 100, and at hp 100 or less no
			// damage is dealt. The int casts truncate, so hpMax 24 gives a floor of 2 and a damage
			// of 0.
			int poisonMinHp = (int)((float)_myBehavior._param.hpMax * minHp);
			//! ダメージは最大HPの4%
			float poisonRate = _poisonAdd + 0.04f;
			int poisonDamage = (int)((float)_myBehavior._param.hpMax * poisonRate);
			//! 最低HP以下の場合ダメージを与えない
			if (_myBehavior._param.hp <= poisonMinHp) { return; }

			//! 毒ダメージで最低HP以下になる場合最低HPで止める
			if (_myBehavior._param.hp - poisonDamage < poisonMinHp)
			{
				poisonDamage = _myBehavior._param.hp - poisonMinHp;
				if (poisonDamage <= 0) { return; }
			}

			// The wait only grows while damage can land, so time at the floor or in a wave
			// interval banks no ticks. Subtracting the interval keeps the remainder: 2.03 seconds
			// leaves 0.03 toward the next tick.
			_poisonWaitTime += UnityEngine.Time.deltaTime;
			float interval = GetPoisonInterval();

			if (_poisonWaitTime > interval)
			{
				_poisonWaitTime -= interval;
				// The tick goes through the regular AttackOther path, with the character itself
				// passed and only the IsPoison attack flag set.
				CharaBehavior.AttackOther(DamageType.Normal, _myBehavior, poisonDamage, 0.0f, 0, Constants.AddAttackFlag(0, AttackFlag.IsPoison), 0);
			}
		}
		else
		{
			_poisonWaitTime = 0.0f;
		}
	}

	//! 毒間隔計算
	public float GetPoisonInterval()
	{
		// UpdatePoisonDamage only asks while poison is active, so ticks there are 2 seconds apart;
		// 1.0 is returned only when asked with no poison.
		if (IsPoison())
		{
			return 2.0f;
		}
		return 1.0f;
	}

	//! 回復倍率計算
	public float GetWoundRate()
	{
		// Not wounded gives 1.0. Wounded gives 1.25 for player types and 1.1 for others, plus
		// _woundAdd, so 0.15 on a player gives 1.4.
		if (IsWound())
		{
			if (CharaTypeExt.IsPlayer(_myBehavior._type))
			{
				return 1.25f + _woundAdd;
			}
			else
			{
				return 1.1f + _woundAdd;
			}
		}
		return 1.0f;
	}

	//! 移動速度計算
	public float GetMoveSlowRate()
	{
		// Slow overrides haste entirely: while slowed the rate is 0.4 + _slowAdd, so -0.1 gives
		// 0.3 however many haste effects exist. Otherwise the haste factors multiply, so 1.2 and
		// 1.5 give 1.8, and no haste gives 1.0.
		if (IsSlow())
		{
			return 0.4f + _slowAdd;
		}

		float rate = 1.0f;
		//! 加速
		List<AbilityEffect> hasteList = _myBehavior._ability.GetAbilityList(AbilitySkillType.Haste);
		// A null list is treated as no haste.
		if (hasteList != null)
		{
			foreach (AbilityEffect effect in hasteList)
			{
				rate *= effect._param.GetFloat(0);
			}
		}

		return rate;
	}

	//! 攻撃時間計算
	public float GetAttackSlowRate()
	{
		// Reciprocal of the move rate, so 0.4 gives 2.5 and 1.8 about 0.56. A zero or negative
		// rate, which _slowAdd of -0.4 or less produces, returns float.MaxValue instead of
		// dividing.
		float moveRate = GetMoveSlowRate();
		if (moveRate <= 0.0f)
		{
			return float.MaxValue;
		}
		return 1.0f / moveRate;
	}

	//! 死因時間取得
	public float GetDeathCountTime()
	{
		// Seconds left on DeathCount; 0 once RemoveBadStatus has lifted it.
		return _badTimer[(int)AttackFlag.DeathCount];
	}

	//! 悪いやつ設定
	private bool SetPoison(float setTime, int resistFlag)
	{
		// The Set helpers share one contract. SetBadStatus returns true when the guard flags
		// resist, so each follow-up guarded by !ret runs only when the status lands.
		var ret = SetBadStatus(AttackFlag.Poison, GuardFlag.Poison, CharaStatus.StatusType.Poison, CharaStatus.StatusType.ResistPoison, setTime, resistFlag);
		return ret;
	}
	private bool SetWound(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Wound, GuardFlag.Wound, CharaStatus.StatusType.Wound, CharaStatus.StatusType.ResistWound, setTime, resistFlag);
		return ret;
	}
	private bool SetCrackup(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Crackup, GuardFlag.Crackup, CharaStatus.StatusType.Crackup, CharaStatus.StatusType.ResistCrackup, setTime, resistFlag);
		// The crackup motion refresh runs only when Crackup lands.
		if (!ret) { _myBehavior._motion.UpdateCrackup(); }
		return ret;
	}
	private bool SetSlow(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Slow, GuardFlag.Slow, CharaStatus.StatusType.Slow, CharaStatus.StatusType.ResistSlow, setTime, resistFlag);
		// The move rate is refreshed whether or not Slow was resisted.
		_myBehavior._move.UpdateMoveRate();
		return ret;
	}
	private bool SetBlind(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Blind, GuardFlag.Blind, CharaStatus.StatusType.Blind, CharaStatus.StatusType.ResistBlind, setTime, resistFlag);
		if (!ret)
		{
			_myBehavior._material.SetBlind(true);
			_myBehavior._motion.UpdateBlind();
		}
		return ret;
	}
	private bool SetProvoke(float setTime, int resistFlag, CharaBehavior attacker = null)
	{
		// Provoke passes None for both display types, so SetStatusText gets None either way. On
		// landing, the provoke target is requested from the attacker, which may be null.
		var ret = SetBadStatus(AttackFlag.Provoke, GuardFlag.Provoke, CharaStatus.StatusType.None, CharaStatus.StatusType.None, setTime, resistFlag);
		if (!ret) { _myBehavior.RequestProvokeTarget(attacker); }
		return ret;
	}
	private bool SetSilent(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Silent, GuardFlag.Silent, CharaStatus.StatusType.Silent, CharaStatus.StatusType.ResistSilent, setTime, resistFlag);
		// A landed Silent sets SummonTime to 0.
		if (!ret) { _myBehavior.SummonTime = 0.0f; }
		return ret;
	}
	private bool SetStun(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Stun, GuardFlag.Stun, CharaStatus.StatusType.Stun, CharaStatus.StatusType.ResistStun, setTime, resistFlag);
		return ret;
	}
	private bool SetFrozen(float setTime, int resistFlag)
	{
		var ret = SetBadStatus(AttackFlag.Frozen, GuardFlag.Frozen, CharaStatus.StatusType.Frozen, CharaStatus.StatusType.ResistFrozen, setTime, resistFlag);
		if (!ret) { _myBehavior.Frozen(true); }
		return ret;
	}
	private bool SetDeathCount(float setTime, int resistFlag, CharaBehavior attacker = null)
	{
		// A running DeathCount cannot be refreshed or given a new source. The call returns false
		// without showing text or touching the timer, and AddBadStatus counts that false as not
		// resisted.
		if (_badTimer[(int)AttackFlag.DeathCount] > 0.0f) { return false; }
		var ret = SetBadStatus(AttackFlag.DeathCount, GuardFlag.DeathCount, CharaStatus.StatusType.DeathCount, CharaStatus.StatusType.ResistDeathCount, setTime, resistFlag);
		if (!ret) { _deathCountParent = attacker; }
		return ret;
	}

	//! まとめ
	private bool SetBadStatus(AttackFlag attackFlag, GuardFlag guardFlag, CharaStatus.StatusType type, CharaStatus.StatusType protectType, float setTime, int resistFlag)
	{
		// Example: a 30 second request on a 20 second timer sets it to 30, while the same request
		// on a 40 second timer leaves 40. When resisted, no timer changes and protectType goes to
		// the display.
		bool flag = Constants.GetGuardFlag(resistFlag, guardFlag);
		_myBehavior._statusGauge.SetStatusText(type, flag ? protectType : CharaStatus.StatusType.None);
		if (!flag)
		{
			int attackFlagIdx = (int)attackFlag;
			if (_badTimer[attackFlagIdx] < setTime)
			{
				_badTimer[attackFlagIdx] = setTime;
			}
		}
		return flag;
	}

	//! ダウン時に状態異常はリセットしておく
	public void ResetStatus()
	{
		// Lifts the nine statuses from Poison to DeathCount, leaving the Frozen timer as it is. It
		// then syncs the display at once instead of waiting for the next Update.
		int removeFlag = Constants.AddAttackFlag(0, AttackFlag.Poison);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Wound);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Crackup);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Slow);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Blind);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Provoke);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Silent);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.Stun);
		removeFlag = Constants.AddAttackFlag(removeFlag, AttackFlag.DeathCount);

		RemoveBadStatus(removeFlag);
		Dirty = true;
		UpdateStatus();
	}

	//! 悪いやつフラグつきで判定
	public bool IsBad(int attackFlag)
	{
		// True when any requested status is active; bits this method does not check are ignored,
		// and 0 gives false.
		bool ret = false;
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Poison)) {
			ret |= IsPoison();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Wound)) {
			ret |= IsWound();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Crackup)) {
			ret |= IsCrackup();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Slow)) {
			ret |= IsSlow();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Blind)) {
			ret |= IsBlind();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Provoke)) {
			ret |= IsProvoke();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Silent)) {
			ret |= IsSilent();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Stun)) {
			ret |= IsStun();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.DeathCount)) {
			ret |= IsDeathCount();
		}
		return ret;
	}

	//! 毒判定
	public bool IsPoison()
	{
		// Each Is check reads only its timer: a status is active while the timer is above 0, so a
		// timer that has just counted past 0 reads inactive even before RemoveBadStatus runs.
		return _badTimer[(int)AttackFlag.Poison] > 0.0f;
	}
	//! 回復不能判定
	public bool IsWound()
	{
		return _badTimer[(int)AttackFlag.Wound] > 0.0f;
	}
	//! 瀕死判定
	public bool IsCrackup()
	{
		return _badTimer[(int)AttackFlag.Crackup] > 0.0f;
	}
	//! 鈍足判定
	public bool IsSlow()
	{
		return _badTimer[(int)AttackFlag.Slow] > 0.0f;
	}
	//! 暗黒判定
	public bool IsBlind()
	{
		return _badTimer[(int)AttackFlag.Blind] > 0.0f;
	}
	//! 挑発判定
	public bool IsProvoke()
	{
		return _badTimer[(int)AttackFlag.Provoke] > 0.0f;
	}
	//! 時間停止
	public bool IsSilent()
	{
		return _badTimer[(int)AttackFlag.Silent] > 0.0f;
	}
	//! 行動不能判定
	public bool IsStun()
	{
		return _badTimer[(int)AttackFlag.Stun] > 0.0f;
	}
	//! 完全停止判定
	public bool IsFrozen()
	{
		return _badTimer[(int)AttackFlag.Frozen] > 0.0f;
	}
	//! 死因時間
	public bool IsDeathCount()
	{
		return _badTimer[(int)AttackFlag.DeathCount] > 0.0f;
	}

	//! 悪いやつを引数( setTime は -1なら値が適当に入る )
	public void AddBadStatus(int attackFlag, CharaBehavior attacker, float setTime = -1.0f)
	{
		// Dirty is set first, so the display resyncs on the next Update even when every status is
		// resisted.
		Dirty = true;
		float[] timeAdds = new float[EffectMax];
		//! 攻撃者が存在する場合、状態異常持続時間アップの絡み
		if (attacker != null)
		{
			// The attacker's BadStatusEffect abilities lengthen this call's durations: each flag
			// takes the largest slot-0 bonus among the effects that list it, so bonuses of 3 and 5
			// on Poison give 5. Slots 1 to 4 then update this character's stored poison, wound and
			// slow extras before deciding which statuses land, and regardless of it.
			List<AbilityEffect> badStatusList = attacker._ability.GetAbilityList(AbilitySkillType.BadStatusEffect);
			if (badStatusList != null)
			{
				foreach (AbilityEffect effect in badStatusList)
				{
					//! 対象が存在する
					int att = effect._param.attack_flag;
					for (int i = 0; i < EffectMax; i++)
					{
						if(Constants.GetAttackFlag(att, (AttackFlag)i))
						{
							timeAdds[i] = UnityEngine.Mathf.Max(timeAdds[i], effect._param.GetFloat(0));
						}
					}
					float poisonAdd = effect._param.GetFloat(1);
					if (_poisonAdd < poisonAdd)
					{
						_poisonAdd = poisonAdd;
						//! 最低HP仕様
						float poisonMinHp = effect._param.GetFloat(2);
						// The HP floor bonus changes only together with a larger poison bonus;
						// once it is non-zero it can only grow.
						if(_poisonMinHpAdd != 0.0f)
						{
							_poisonMinHpAdd = UnityEngine.Mathf.Max(_poisonMinHpAdd, poisonMinHp);
						}
						else
						{
							_poisonMinHpAdd = poisonMinHp;
						}
					}
					float woundAdd = effect._param.GetFloat(3);
					// The wound extra keeps the larger of the stored and new values once the
					// stored one is non-zero. The slow extra keeps the smaller, so a more negative
					// slow bonus wins.
					if (_woundAdd != 0.0f)
					{
						_woundAdd = UnityEngine.Mathf.Max(_woundAdd, woundAdd);
					}
					else
					{
						_woundAdd = woundAdd;
					}

					float slowAdd = effect._param.GetFloat(4);
					if (_slowAdd != 0.0f)
					{
						_slowAdd = UnityEngine.Mathf.Min(_slowAdd, slowAdd);
					}
					else
					{
						_slowAdd = slowAdd;
					}
				}
			}
		}

		int guardFlag = _myBehavior.GetGuardFlag();
		bool result = false;
		bool isResist = false;
		// -1 selects each status's default: 30 seconds for Poison, Crackup, Slow, Provoke and
		// Silent, 60 for Wound, and 10 for Blind, Stun and DeathCount. An explicit time is shared
		// by every flag in the call. Example: a default Poison with a +5 bonus lasts 35 seconds.
		bool isSetTimeAuto = (setTime == -1.0f);
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Poison))
		{
			if (isSetTimeAuto) { setTime = 30.0f; }
			// The character's current guard bits are the resist mask for every status in this
			// call.
			bool flag = SetPoison(setTime + timeAdds[(int)AttackFlag.Poison], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Wound))
		{
			if (isSetTimeAuto) { setTime = 60.0f; }
			bool flag = SetWound(setTime + timeAdds[(int)AttackFlag.Wound], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Crackup))
		{
			if (isSetTimeAuto) { setTime = 30.0f; }
			bool flag = SetCrackup(setTime + timeAdds[(int)AttackFlag.Crackup], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Slow))
		{
			if (isSetTimeAuto) { setTime = 30.0f; }
			bool flag = SetSlow(setTime + timeAdds[(int)AttackFlag.Slow], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Blind))
		{
			if (isSetTimeAuto) { setTime = 10.0f; }
			bool flag = SetBlind(setTime + timeAdds[(int)AttackFlag.Blind], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Provoke))
		{
			if (isSetTimeAuto) { setTime = 30.0f; }
			bool flag = SetProvoke(setTime + timeAdds[(int)AttackFlag.Provoke], guardFlag, attacker);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Silent))
		{
			if (isSetTimeAuto) { setTime = 30.0f; }
			bool flag = SetSilent(setTime + timeAdds[(int)AttackFlag.Silent], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Stun))
		{
			if (isSetTimeAuto) { setTime = 10.0f; }
			bool flag = SetStun(setTime + timeAdds[(int)AttackFlag.Stun], guardFlag);
			isResist |= !flag;
			result |= flag;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.DeathCount))
		{
			if (isSetTimeAuto) { setTime = 10.0f; }
			bool flag = SetDeathCount(setTime + timeAdds[(int)AttackFlag.DeathCount], guardFlag, attacker);
			isResist |= !flag;
			result |= flag;
		}

		//! Player状態異常
		if(CharaTypeExt.IsPlayer(_myBehavior._type))
		{
			// result ends true if any status was resisted, and isResist true if any landed; both
			// are recorded only for player characters.
			SingletonMonoBehaviour<RecordManager>.Instance.SetBadStatus(isResist, result);
		}
	}

	//! 悪いやつ解消
	public void RemoveBadStatus(int attackFlag)
	{
		// Zero does nothing, not even set Dirty. Otherwise each named status has its timer zeroed
		// before its side effects run, so UpdateMoveRate and the motion and material updates
		// already see it as inactive.
		if(attackFlag == 0) { return; }
		Dirty = true;
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Poison))
		{
			_badTimer[(int)AttackFlag.Poison] = 0.0f;
			_poisonAdd = 0.0f;
			_poisonMinHpAdd = 0.0f;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Wound))
		{
			_badTimer[(int)AttackFlag.Wound] = 0.0f;
			_woundAdd = 0.0f;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Crackup))
		{
			_badTimer[(int)AttackFlag.Crackup] = 0.0f;
			_myBehavior._motion.UpdateCrackup();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Slow))
		{
			_badTimer[(int)AttackFlag.Slow] = 0.0f;
			_myBehavior._move.UpdateMoveRate();
			_slowAdd = 0.0f;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Blind))
		{
			_badTimer[(int)AttackFlag.Blind] = 0.0f;
			_myBehavior._material.SetBlind(false);
			_myBehavior._motion.UpdateBlind();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Provoke))
		{
			_badTimer[(int)AttackFlag.Provoke] = 0.0f;
			// Clearing the target goes with ending Provoke; UpdateBadStatus also lifts Provoke
			// once the target is null.
			_myBehavior.ClearProvokeTarget();
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Silent))
		{
			_badTimer[(int)AttackFlag.Silent] = 0.0f;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.Stun))
		{
			_badTimer[(int)AttackFlag.Stun] = 0.0f;
		}
		if (Constants.GetAttackFlag(attackFlag, AttackFlag.DeathCount))
		{
			_badTimer[(int)AttackFlag.DeathCount] = 0.0f;
			// Dropping the source means a later DeathCount starts with only the attacker given to
			// it.
			_deathCountParent = null;
		}
	}

	//! アビリティで状態異常のアイコン表示類を取得
	public static List<CharaStatus.StatusType> GetAbilityStatusTypes(abilityParameter param, CharaBehavior chara, CharaBehavior parent)
	{
		// Builds a preview from an ability definition, not from live state. It can hold duplicates
		// when several effects give the same type, and a null param gives an empty list.
		List<CharaStatus.StatusType> list = new List<CharaStatus.StatusType>();

		if (param == null) { return list; }
		for (int i = 0; i < param.Effects.Length; i++)
		{
			abilityEffectParameter effect = param.Effects[i];
			if (effect == null) { continue; }
			// Scope is checked only when both chara and parent are given, and the target checks
			// only when chara is given; passing nulls lists the types of every effect.
			if (chara != null && parent != null && !CharaAbility.CheckScope(param.scope, parent, chara, i)) { continue; }
			
			//! 有効ターゲットが存在するか
			if (chara != null)
			{
				if (!chara._ability.CheckEffectTarget(effect) || !chara._ability.CheckTargetScope(param, effect, parent, i, true))
				{
					continue;
				}
			}

			switch (effect.ability_effect_type)
			{
				//! 悪いやつ付与
				case AbilitySkillType.BadStatus:
					// Provoke has no entry here, so a BadStatus effect carrying only the provoke
					// bit adds nothing.
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Poison)) { list.Add(CharaStatus.StatusType.Poison); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Wound)) { list.Add(CharaStatus.StatusType.Wound); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Crackup)) { list.Add(CharaStatus.StatusType.Crackup); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Slow)) { list.Add(CharaStatus.StatusType.Slow); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Blind)) { list.Add(CharaStatus.StatusType.Blind); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Silent)) { list.Add(CharaStatus.StatusType.Silent); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.Stun)) { list.Add(CharaStatus.StatusType.Stun); }
					if (Constants.GetAttackFlag(effect.attack_flag, AttackFlag.DeathCount)) { list.Add(CharaStatus.StatusType.DeathCount); }
					break;
				//! ガードフラグ付与
				case AbilitySkillType.GuardFlag:
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Poison)) { list.Add(CharaStatus.StatusType.ResistPoison); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Wound)) { list.Add(CharaStatus.StatusType.ResistWound); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Crackup)) { list.Add(CharaStatus.StatusType.ResistCrackup); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Slow)) { list.Add(CharaStatus.StatusType.ResistSlow); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Blind)) { list.Add(CharaStatus.StatusType.ResistBlind); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Provoke)) { list.Add(CharaStatus.StatusType.ResistProvoke); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Silent)) { list.Add(CharaStatus.StatusType.ResistSilent); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Stun)) { list.Add(CharaStatus.StatusType.ResistStun); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.DeathCount)) { list.Add(CharaStatus.StatusType.ResistDeathCount); }
					
					// SuperArmor can be listed here, though none of the lookup tables has a name
					// for it.
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.SuperArmor)) { list.Add(CharaStatus.StatusType.SuperArmor); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.Invincible)) { list.Add(CharaStatus.StatusType.Invincible); }
					if (Constants.GetGuardFlag(effect.guard_flag, GuardFlag.GuardKnockBack)) { list.Add(CharaStatus.StatusType.GuardKnockback); }
					break;
				//! 透明
				case AbilitySkillType.Invisible:
					list.Add(CharaStatus.StatusType.Invisible);
					break;
				case AbilitySkillType.Regenerate:
					list.Add(CharaStatus.StatusType.Regenerate);
					break;
				//! ステータスアップ
				case AbilitySkillType.ParamUp:
				case AbilitySkillType.ParamUpPartyTargetCount:
				case AbilitySkillType.ParamUpEnemyCount:
					// UpdateStatus takes the display type from each live effect's info, while this
					// check takes it from the ability's own parameters; the sign rules on the same
					// slots match.
					if (AbilityTypeExt.IsDispType(param.ability_type))
					{
						int atkInt = effect.GetInt(0);
						int hpInt = effect.GetInt(1);
						float atkFloat = effect.GetFloat(0);
						float defenseFloat = effect.GetFloat(1);
						float speedFloat = effect.GetFloat(2);
						float hpFloat = effect.GetFloat(3);
						if (atkFloat > 0.0f || atkInt > 0)
						{
							list.Add(CharaStatus.StatusType.AttackUp);
						}
						if (atkFloat < 0.0f || atkInt < 0)
						{
							list.Add(CharaStatus.StatusType.AttackDown);
						}
						if (speedFloat > 0.0f)
						{
							list.Add(CharaStatus.StatusType.SpeedUp);
						}
						if (speedFloat < 0.0f)
						{
							list.Add(CharaStatus.StatusType.SpeedDown);
						}
						if (defenseFloat > 0.0f)
						{
							list.Add(CharaStatus.StatusType.DefenseUp);
						}
						if (defenseFloat < 0.0f)
						{
							list.Add(CharaStatus.StatusType.DefenseDown);
						}
						if (hpFloat > 0.0f || hpInt > 0)
						{
							list.Add(CharaStatus.StatusType.HpUp);
						}
						if (hpFloat < 0.0f || hpInt < 0)
						{
							list.Add(CharaStatus.StatusType.HpDown);
						}
					}
					break;
			}
		}
		return list;
	}

	//! 悪いやつだけのフラグ
	public static bool CheckBadStatus(int attackFlag)
	{
		// True if any of bits 0 to EffectMax-1 is set according to GetAttackFlag, such as a flag
		// with only Poison set. A non-zero flag with only higher bits gives false.
		if (attackFlag == 0) { return false; }
		for (int i = 0; i < EffectMax; i++)
		{
			if (Constants.GetAttackFlag(attackFlag, (AttackFlag)i))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the live dictionary, so it changes whenever statuses are turned on or off.
	/// </summary>
	public Dictionary<StatusType, string> GetBalloonInfo(){ return _balloons; }
}
