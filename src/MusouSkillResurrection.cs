/*
 * Revives each dead player that is not a helper summon. It then plays their appear motions under
 * one shared updater until each one finishes.
 */
using System.Collections.Generic;
using UnityEngine;

internal class MusouSkillResurrection : MusouSkillBase
{
	public float ResurrectHpRate
	{
		get;
		set;
	}

	public int ResurrectHp
	{
		get;
		set;
	}

	private List<exAppear> _exAppears;

	private PauseUpdater _pauseUpdater;

	public override void PowerUp(float rate, int count)
	{
		ResurrectHpRate *= rate;
		ResurrectHp = Mathf.FloorToInt((float)ResurrectHp * rate);
	}

	protected override void StartSkill()
	{
		_exAppears = new List<exAppear>();
		_pauseUpdater = new PauseUpdater();
		_pauseUpdater.Start(5f, 0f, 1f);
		List<CharaBehavior> players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach (CharaBehavior item in players)
		{
			// Rate and flat HP may be sums from several heroes after MusouSkillUtil.Sort.
			if (!item.IsAlive() && !item.IsHelperSummon)
			{
				item.ReqResurrect(ResurrectHpRate, ResurrectHp);
				// Only revived heroes whose behavior becomes an appear state are tracked.
				if (item.GetBehavior() is exAppear exAppear)
				{
					_exAppears.Add(exAppear);
					item._motion.SetPauseUpdater(_pauseUpdater);
				}
			}
		}
	}

	protected override void ExecuteSkill(float elapsed, float deltaTime)
	{
		if (_exAppears != null)
		{
			for (int num = _exAppears.Count - 1; num >= 0; num--)
			{
				if (_exAppears[num].ExecuteImpl(deltaTime))
				{
					_exAppears[num].FinishBaseTask();
					_exAppears.RemoveAt(num);
				}
			}
		}
		// The shared updater advances only while appear motions remain.
		if (_pauseUpdater != null && _exAppears.Count > 0)
		{
			_pauseUpdater.Update();
		}
	}

	protected override void StartEffect()
	{
		StartEffectImpl("be_saiki_a");
		Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_SAIKI");
	}
}
