/*
 * Holds a rate that MusouManager sums to boost the other skills; this skill itself only plays an
 * effect.
 */
using UnityEngine;

internal class MusouSkillPowerUp : MusouSkillBase
{
	public float PowerUpRate
	{
		get;
		set;
	}

	protected override void StartEffect()
	{
		StartEffectImpl("be_syukuhuku_a");
		Sound.SE.PlaySE("SE_BATTLE_SECRET_NAME_SYUKUFUKU");
	}
}
