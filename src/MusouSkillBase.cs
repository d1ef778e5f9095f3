/*
 * Base of the timed special skills. Execute is driven by the shared clock and moves each skill
 * through effect start, skill start and finish, calling the virtual hooks that subclasses
 * override.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusouSkillBase
{
	public const float EffectTime = 2f;

	public const float EffectFinishTime = 5f;

	protected bool _isFinished;

	private Transform _effect;

	private float _prevTime;

	private bool _isStartSkill;

	private List<CharaBehavior> _subParents = new List<CharaBehavior>();

	public AbilityInfo Ability { get; set; }

	public int Priority { get; set; }

	public CharaBehavior Parent { get; set; }

	public float StartSkillTime { get; set; }

	public List<CharaBehavior> SubParents => _subParents;

	public MusouSkillBase()
	{
		StartSkillTime = 1f;
	}

	public virtual void PowerUp(float rate, int count)
	{
	}

	protected virtual void StartSkill()
	{
	}

	protected virtual void ExecuteSkill(float elapsed, float deltaTime)
	{
	}

	protected virtual void StartEffect()
	{
	}

	protected void StartEffectImpl(string name)
	{
		if (_effect == null)
		{
			_effect = BattleEffectManager.Instance.StartEffect(name);
			_effect.position = GroundManager.GetFieldCenter();
		}
	}

	public void Execute(int no, int maxNum, float time)
	{
		if (_isFinished)
		{
			return;
		}
		// Skill number no starts at 2*no seconds and ends 5 seconds after that, or 3 seconds for
		// the last. With three skills they start at 0, 2 and 4, and the last ends at 7.
		float num = 2f * (float)no;
		float num2 = 5f + num;
		if (no == maxNum - 1)
		{
			num2 = 3f + num;
		}
		if (time < num)
		{
			return;
		}
		float num3 = time - num;
		// A zero previous time marks the first frame, which starts the effect and the cut-in. The
		// body waits StartSkillTime more.
		if (_prevTime == 0f)
		{
			StartEffect();
			InterfaceManager.Instance.GetMusouCutIn().PlayCutInUI(Parent, Ability.Param.GetMusouType());
		}
		else if (!_isStartSkill && num3 >= StartSkillTime)
		{
			StartSkill();
			_isStartSkill = true;
		}
		else if (time >= num2)
		{
			if (_effect != null)
			{
				UnityEngine.Object.Destroy(_effect.gameObject);
				_effect = null;
			}
			_isFinished = true;
		}
		if (SubParents.Count > 0)
		{
			float num4 = 0.4f;
			for (int i = 0; i < SubParents.Count; i++)
			{
				// Merged partners get their own cut-in at 0.4-second steps: 0.4, 0.8, and so on.
				float num5 = num4 * (float)(i + 1);
				if (num3 >= num5 && _prevTime < num5)
				{
					InterfaceManager.Instance.GetMusouCutIn().PlayCutInUI(SubParents[i], Ability.Param.GetMusouType());
				}
			}
		}
		if (_isStartSkill)
		{
			// Hooks receive the time since this skill started and the step since the previous
			// frame.
			ExecuteSkill(num3, num3 - _prevTime);
		}
		_prevTime = num3;
	}

	public bool IsFinished()
	{
		return _isFinished;
	}
}
