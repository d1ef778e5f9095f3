/*
 * Puts a character into its win pose with its marker, effects, status and gauge hidden, and each
 * frame eases it toward the position given by SetTargetPosition; Execute never reports completion.
 */
using UnityEngine;

public class exResult : bhBase
{
	private Vector3 _startPosition;

	private Vector3 _targetPosition;

	public exResult(CharaBehavior chr) : base(chr)
	{
		this.mode = BehaviorState.exResult;
	}

	public override void StartTask()
	{
		this._startPosition = this._chara._transform.position;
		this._targetPosition = this._startPosition;
		this._chara.SetMotion(CharaMotionType.Win, 1f, 0f);
		this._chara._marker.SetVisible(false);
		this._chara.ResetStatus();
		this._chara._effect.Clear(false);
		this._chara._effect.DeleteEffect();
		this._chara._status.SetEffectVisibility(false);
		// Only the MVP has its shadow turned off.
		if (SingletonMonoBehaviour<PlayerManager>.Instance.GetMVP() == this._chara)
		{
			this._chara._material.SetActiveShadow(false);
		}
		this._chara._statusGauge.SetActive(false);
		this._chara._material.SetDirection(this._chara._type);
	}

	public void SetTargetPosition(Vector3 pos)
	{
		this._targetPosition = pos;
	}

	public override bool Execute()
	{
		Vector3 a = this._chara._transform.position;
		// Covers 10% of the remaining gap per frame, so a gap of 10 becomes 9 and then 8.1.
		a += (this._targetPosition - a) * 0.1f;
		this._chara._transform.position = a;
		return false;
	}
}
