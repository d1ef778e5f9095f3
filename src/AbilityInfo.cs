/*
 * Holds per-character state for one ability: its parameters, how it was added, an optional derived
 * effect parameter, enable and remove flags, and a first-enable flag that CheckFirst computes.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbilityInfo
{
	private bool _enable;
	public bool Enable
	{
		get { return _enable; }
		set { _enable = value; }
	}

	private bool _remove;
	public bool Remove
	{
		get { return _remove; }
		set { _remove = value; }
	}

	private AbilityAddType _addType;
	public AbilityAddType Type
	{
		get { return _addType; }
		set { _addType = value; }
	}

	private abilityParameter _param;
	public abilityParameter Param
	{
		get { return _param; }
	}

	private bool _isFirst;
	public bool IsFirst
	{
		get { return _isFirst; }
		set { _isFirst = value; }
	}

	private abilityEffectParameter _derived;
	public abilityEffectParameter Derived
	{
		get { return _derived; }
		set { _derived = value; }
	}

	public int PotentialAbilityGroup;

	/// <summary>
	/// Resets Enable and Remove to false but leaves IsFirst and PotentialAbilityGroup as they were.
	/// </summary>
	public void Initialize(abilityParameter param, AbilityAddType type, abilityEffectParameter derived = null)
	{
		_enable = false;
		_remove = false;
		_addType = type;
		_param = param;
		_derived = derived;
	}

	/// <summary>
	/// IsFirst becomes true only when the ability was disabled and the new state is enabled. It
	/// does not write Enable, so it has to be called before Enable is updated, or the change goes
	/// unseen.
	/// </summary>
	public void CheckFirst(bool enable)
	{
		_isFirst = false;
		if (_enable == false)
		{
			if (enable == true)
			{
				_isFirst = true;
			}
		}
	}

	///<summary>アビリティがもつ補正ステータスを取得するStatusTypeList</summary>
	public List<CharaStatus.StatusType> GetStatusTypes(CharaBehavior chara = null, CharaBehavior parent = null)
	{
		return CharaStatus.GetAbilityStatusTypes(_param, chara, parent);
	}
}
