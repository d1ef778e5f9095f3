/*
 * Walks a character back to its start position over a fixed 1.3 seconds, interpolating linearly
 * from where it stood when the task began, then restores the wait motion and facing.
 */
using UnityEngine;

public class exRunReturn : bhBase
{
	private Vector3 _startPosition;

	private Vector3 _targetPosition;

	private float _appearTime;

	private float _appearTimeMax;

	public exRunReturn(CharaBehavior chr) : base(chr)
	{
		this.mode = BehaviorState.exRunReturn;
	}

	public override void StartTask()
	{
		this._targetPosition = this._chara._startPos;
		this._startPosition = this._chara._transform.position;
		this._appearTimeMax = (this._appearTime = 1.3f);
		this._chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
		this._chara._move._moveDistance = 0.1f;
	}

	public override void FinishTask()
	{
		this._chara.SetMotion(CharaMotionType.Wait, 1f, 0f);
		this._chara._material.SetDirection(this._chara._type);
	}

	public override bool Execute()
	{
		this._appearTime -= Time.deltaTime;
		// Progress runs from 0 to 1; after 0.65 seconds it is 0.5, halfway. Max clamps it at 1
		// once time runs out, which ends the task.
		float num = 1f - Mathf.Max(this._appearTime / this._appearTimeMax, 0f);
		Vector3 position = Vector3.Lerp(this._startPosition, this._targetPosition, num);
		this._chara._transform.position = position;
		// The move direction is the whole path, not the current step, so it stays constant.
		this._chara._move._moveDirection = this._targetPosition - this._startPosition;
		bool result = num >= 1f;
		return result;
	}
}
