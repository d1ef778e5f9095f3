/*
 * Creates summon icons at the screen position of the field center. It makes one icon plus one per
 * power-up skill, each delayed 0.5 seconds after the previous one.
 */
using UnityEngine;

internal class MusouSkillSummon : MusouSkillBase
{
	private int _count = 1;

	public override void PowerUp(float rate, int count)
	{
		_count = 1 + count;
	}

	protected override void StartSkill()
	{
		Vector3 positionWorldToGui = SingletonMonoBehaviour<CameraManager>.Instance.GetPositionWorldToGui(GroundManager.GetFieldCenter());
		positionWorldToGui.z = 0f;
		for (int i = 0; i < _count; i++)
		{
			SingletonMonoBehaviour<SummonManager>.Instance.CreateSummonIcon(positionWorldToGui, 2, null, i, 0.5f * (float)i);
		}
	}

	protected override void StartEffect()
	{
		StartEffectImpl("be_kourin_a");
		Sound.SE.PlaySE("SE_BATTLE_SECRET_KORIN");
	}
}
