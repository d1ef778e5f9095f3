/*
 * A sword beam whose size and attack fall off over its flight distance.
 */
using UnityEngine;

public class SwordBeamBullet : Bullet
{
	public class SwordBeamParam
	{
		public int _attack;

		public float _distance;
	}

	protected SwordBeamParam _beam;

	public void SetSwordBeam(SwordBeamParam param)
	{
		_beam = param;
		_param.limitDistance = _beam._distance;
	}

	protected new void FixedUpdate()
	{
		base.FixedUpdate();
		if (_param.limitDistance != 0f)
		{
			// Fraction of the distance still left: a limit of 10 with 7 moved gives 0.3, so the
			// scale is 0.6 (full size for the first half) and a _beam._attack of 100 becomes 30.
			float num = (_param.limitDistance - _moveDistance) / _param.limitDistance;
			float num2 = WcMath.Clamp(num * 2f, 0f, 1f);
			_myEffect.transform.localScale = new Vector3(num2, num2, num2);
			_param.attack = Mathf.FloorToInt((float)_beam._attack * num);
		}
	}

	protected override void PlaySE()
	{
		SoundUtil.PlaySE("SE_MUSOU_SWORD_BEAM", cachedTransform.position, 1f, false);
	}
}
