/*
 * Plays a summon's revive-out exit and ends the summon. StartTask starts the motion and effects,
 * adding a shockwave when any ability is a field effect. For non-helper summons, Execute spawns a
 * live object after 0.78 seconds that plays the same motion. The task ends when the motion reaches
 * its end in its playing direction. FinishTask then restores the body scale, either deactivates a
 * helper summon or returns the character to its original, and tells SummonManager that the summon
 * is finished.
 */
using UnityEngine;

public class exReviveOut : bhBase
{
	private float liveEventTime;

	public exReviveOut(CharaBehavior chr) : base(chr)
	{
		this.mode = BehaviorState.exReviveOut;
	}

	public override void StartTask()
	{
		this._chara.SetMotion(CharaMotionType.ReviveOut, 1f, 0f);
		this._chara._material.InitDirection(this._chara._type, true);
		this._chara._effect.StartEffect("be_revenant_return_a", true, false);
		bool flag = false;
		foreach (AbilityInfo current in this._chara._heroWork._battleParam.AbilityInfos)
		{
			if (current.Param.IsFieldEffect())
			{
				flag = true;
			}
		}
		if (flag)
		{
			this._chara._effect.StartEffect("be_shockwave_b", true, false);
		}
		if (this._chara.IsHelperSummon)
		{
			// Helper summons lose collision and their gauge, and a live time of 0 means they never
			// spawn the live object.
			this._chara._bodyTransform.GetComponent<Collider>().enabled = false;
			this._chara._statusGauge.SetActive(false);
			this.liveEventTime = 0f;
		}
		else
		{
			this.liveEventTime = 0.78f;
		}
	}

	public override void FinishTask()
	{
		this._chara._bodyTransform.GetChild(0).localScale = Vector3.one;
		if (this._chara.IsHelperSummon)
		{
			this._chara.SetActive(false);
			this._chara._ability.RemoveAllEffect();
			this._chara._ability.Update(false);
			this._chara.ResetStatus();
		}
		else
		{
			this._chara.SummonReturnOrginal();
		}
		SingletonMonoBehaviour<SummonManager>.Instance.FinishSummon();
	}

	public override bool Execute()
	{
		if (this.liveEventTime > 0f)
		{
			if ((this.liveEventTime -= Time.deltaTime) <= 0f)
			{
				GameObject gameObject = this._chara.CreateSummonLive();
				Animation component = gameObject.GetComponent<Animation>();
				component.Play(CharaMotion.GetMotionName(CharaMotionType.ReviveOut));
			}
		}
		float animeSpeed = this._chara._motion.GetAnimeSpeed();
		float animeTime = this._chara._motion.GetAnimeTime();
		float animeLength = this._chara._motion.GetAnimeLength();
		bool result;
		// Completion follows the play direction: forward play ends at the length, reverse play
		// ends at zero.
		if ((animeSpeed > 0f && animeTime >= animeLength) || (animeSpeed < 0f && animeTime <= 0f))
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}
}
