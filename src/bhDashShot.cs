/*
 * Moves the character a short hop toward a requested point while firing three bullets. A movement
 * behavior calls RequestDash, which arms CheckEntry and fixes the start and end points, with the
 * end capped at 2 units away. Execute then eases the position along a Hermite curve over 1.5 s,
 * firing every 0.3 s, and ends early if an enemy is in front. FinishTask disarms the request and
 * clears the crossbow charge time.
 */
using UnityEngine;

///////////////////////////////////////////////////////////////////////////

/// <summary>
/// ロングダッシュ射撃.
/// </summary>
public class bhDashShot : bhBase
{
	Vector3		_startPos;
	Vector3		_targetPos;
	bool		_requestShot;
	float		_timeCounter;
	float		_interval;
	int			_shotCount;

	public bhDashShot( CharaBehavior chr )
		: base( chr )
	{
		mode = BehaviorState.DashShot;
	}

	public override bool CheckEntry()
	{
		return _requestShot;
	}

	public override void StartTask()
	{
		_chara.SetMotion( CharaMotionType.Attack, 1f, 0f );

		_animationTime = 1.5f;
		_timeCounter = 0f;
		_shotCount = 3;
		_interval = 0f;
		_chara.PlayAttackVoice();
	}

	public override void FinishTask()
	{
		_requestShot = false;
		_chara._crossbowChargeTime = 0f;
	}

	public override bool Execute()
	{
		if( _chara.IsFrontEnemy( _targetPos, null ) )
		{
			return true;
		}

		_interval -= Time.deltaTime;
		// The first shot fires on the first frame because _interval starts at 0.
		if( _shotCount > 0 && _interval <= 0f )
		{
			Shot();
		}

		float prev = _timeCounter;
		_timeCounter += Time.deltaTime;
		// On the frame the counter crosses the end, snap to the end point, since the curve step
		// below is skipped from then on.
		if( prev < _animationTime && _timeCounter >= _animationTime )
		{
			_chara._move.MoveTo( _targetPos, true );
		}
		if( _timeCounter < _animationTime )
		{
			Vector3 result = WcMath.Hermite( _startPos, _targetPos,
			                                _timeCounter/_animationTime,
			                                0f, 0f );
			_chara._move.MoveTo( result, true );
		}else
		{
			return true;
		}

		_chara._material.InitDirection( _chara._type, true );

		return false;
	}

	public void RequestDash( Vector3 target )
	{
		_requestShot = true;
		Vector3 diff = target - _chara._transform.position;
		_startPos = _chara._transform.position;
		// 移動距離を指定する.
		float distance = 2f;
		// For example, a target 5 units away gives an end point 2 units along the same direction;
		// nearer targets are used as is.
		if( diff.magnitude > distance )
		{
			_targetPos = _startPos + diff.normalized * distance;
		}else
		{
			_targetPos = target;
		}
	}

	void Shot()
	{
		_shotCount--;
		_interval = 0.3f;
		Bullet.CreateParam param;
		param = new Bullet.CreateParam();
		param.SetVelocity( _chara._type, _chara._param.shotSpeed );
		param.parent = _chara;
		// Each bullet deals half attack, floored, and only the last of the three is marked as a
		// chain shot.
		param.attack = Mathf.FloorToInt( 0.5f * _chara._param.atk );
		param.fixAttack = 0;
		param.attackflag = _chara.GetAttackFlag();
		param.pushPower = 0;
		param.attackDown = 1;
		param.dmgtype = DamageType.Normal;
		param.weaponType = _chara._param.weaponType;
		param.type = Bullet.BulletType.Normal;
		param.isChainShot = _shotCount == 0;
		
		Bullet.CreateBullet( param );
	}
};
