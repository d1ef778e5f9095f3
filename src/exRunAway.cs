/*
 * Walks a character off sideways at 3.84 units per second with its gauge hidden, backward or
 * forward as Initialize chooses; Execute never reports completion.
 */
using UnityEngine;

public class exRunAway : bhBase
{
	private bool _isBack;

	public exRunAway(CharaBehavior chr) : base(chr)
	{
		this.mode = BehaviorState.exRunAway;
	}

	public void Initialize(bool isBack)
	{
		this._isBack = isBack;
		this._chara.SetMotion(CharaMotionType.Walk, 1f, 0f);
		// Going back faces the enemy side and moves toward +x; otherwise the character faces the
		// player side and moves toward -x.
		if (this._isBack)
		{
			this._chara._material.SetDirection(CharaType.Enemy);
			this._chara._move._moveDirection = new Vector3(1f, 0f, 0f);
		}
		else
		{
			this._chara._material.SetDirection(CharaType.Player);
			this._chara._move._moveDirection = new Vector3(-1f, 0f, 0f);
		}
		this._chara._statusGauge.SetActive(false);
	}

	public override void FinishTask()
	{
		this._chara._statusGauge.SetActive(true);
	}

	public override bool Execute()
	{
		// Speed is per second, and the movement is applied in the character's local space.
		float d = 3.84f * Time.deltaTime;
		if (!this._isBack)
		{
			d = -d;
		}
		this._chara._transform.Translate(new Vector3(d, 0f, 0f));
		return false;
	}
}
