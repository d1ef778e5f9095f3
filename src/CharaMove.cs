/*
 * Handles a character's per-frame movement. Update clears the distance accumulator unless the
 * character is walking or guarding, then applies knockback, overlap separation and the jump, in
 * that order. All horizontal moves go through MoveCore, which ignores moves during a jump, clamps
 * to the ground bounds, keeps y at 0 and adds unforced steps to _moveDistance. Jumps lift the
 * separate body transform on a sine arc while the root can slide toward a target. Speed is scaled
 * by status slow rate times support rate, and the same product sets the walk animation speed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// キャラクターの移動処理クラス
/// 処理を情報更新処理に変換する
/// </summary>
public class CharaMove
{
	/// <summary>
	/// One knockback impulse: its remaining power, remaining time and horizontal direction.
	/// </summary>
	class KnockbackWork
	{
		/// <summary>
		/// 吹き飛ばしている力
		/// </summary>
		public float	_pushedPower;

		/// <summary>
		/// 吹き飛ばされ中
		/// </summary>
		public float	_pushedTime;

		/// <summary>
		/// 吹き飛んでる方向
		/// </summary>
		public Vector3	_pushedDir;
	}

	/// <summary>
	/// キャラのジャンプワーク
	/// </summary>
	class JumpWork
	{
		public bool		_bJump;					//!< ジャンプ中フラグ
		public bool		_bSetjumpTarget;		//!< ジャンプターゲットを設定したか
		public float	_fJumpAllTime;			//!< 全体ジャンプ時間
		public float	_fJumpPassTime;			//!< 経過時間
		public float	_fJumpMaxHeight;		//!< ジャンプの最大高さ
		public float	_fJumpRate;				//!< ジャンプの進行度
		public Vector3	_posJumpStart;			//!< ジャンプの開始位置
		public Vector3	_posJumpTarget;			//!< ジャンプの終了位置
	}

	//このクラスのキーパーソン的存在
	private CharaBehavior			_myBehavior;
	//吹き飛ばしワーク
	private List< KnockbackWork >	_knockbackWork = new List< KnockbackWork >();
	/// <summary>
	/// 移動の差分
	/// </summary>
	public float					_moveDistance;
	/// <summary>
	/// Raw vector from the character to the flattened target, set by MoveToSpeed and not
	/// normalised.
	/// </summary>
	public Vector3					_moveDirection;
	/// <summary>
	/// Frame counter used to stagger AdjustPosition across characters.
	/// </summary>
	private int						_nUpdateCount;
	/// <summary>
	/// True when the last check pushed someone, which forces a check on the next frame.
	/// </summary>
	private bool					_bAdjust;
	/// <summary>
	/// Current height of the body above the root.
	/// </summary>
	private float					_jumpHeight;
	/// <summary>
	/// Null until the first SetJump, then reused.
	/// </summary>
	private JumpWork				_jumpWork;

	/// <summary>
	/// Root transform. Jump height is applied to the separate body transform.
	/// </summary>
	private Transform _transform { get { return _myBehavior._transform; } }

	public CharaMove( CharaBehavior parent )
	{
		_myBehavior = parent;
	}

	/// <summary>
	/// Drops all knockbacks and the jump, and puts the body back at height 0.
	/// </summary>
	public void Reset()
	{
		_knockbackWork.Clear();
		_jumpWork = null;
		Vector3 pos = _myBehavior._bodyTransform.position;
		_jumpHeight = 0.0f;
		pos.y = _jumpHeight;
		_myBehavior._bodyTransform.position = pos;
	}

	public void Update()
	{
		CharaMotionType motionType = _myBehavior.GetMotion();
		if( motionType.IsWalk() == true ||
			motionType == CharaMotionType.Guard )
		{
		}
		else
		{
			// Outside walking and guarding, the accumulated distance restarts every frame.
			_moveDistance = 0.0f;
		}

		// Knockback moves first, then overlap separation, then the jump arc.
		UpdateKnockback();
		AdjustPosition();
		UpdateJump();
	}

	/// <summary>
	/// 移動速度の更新
	/// </summary>
	public void UpdateMoveRate()
	{
		// Also called by CharaMotion.SetMotion on every motion change.
		_myBehavior._motion.SetMoveRate( GetMoveRate(), _myBehavior._type );
	}

	private float GetMoveRate()
	{
		// For example, 0.5 × 1.2 gives a rate of 0.6.
		return _myBehavior._status.GetMoveSlowRate() * _myBehavior._support.GetSupportMoveRate();
	}

	public float GetMoveSpeed( float moveSpeed )
	{
		float speed = moveSpeed * GetMoveRate();
		return speed;
	}

	public float MoveTo( Vector3 target, bool force )
	{
		float speed = _myBehavior._param.moveSpeed;

		float result = MoveToSpeed( target, force, speed );
		return result;
	}

	/// <summary>
	/// Returns the distance still left. With a zero or negative step and no force, nothing moves.
	/// Within one step, or when forced, the character lands on the target and 0 is returned.
	/// Otherwise it moves one step; for example, at distance 5 with a step of 0.1 it returns 4.9.
	/// QuickAxisMove scales x and z separately by 1 plus its parameters.
	/// </summary>
	public float MoveToSpeed( Vector3 target, bool force, float v )
	{
		//移動後の座標を计算する
		target.y = 0;
		Vector3 move = target - _transform.position;
		float moveSpeed = GetMoveSpeed( v ) * Time.deltaTime;
		_moveDirection = move;
		float moveDistance = move.magnitude;
		if( moveSpeed <= 0 && force == false )
		{
			return moveDistance;
		}

		if( moveDistance < moveSpeed || force == true )
		{
			MoveCore( move, force );
			return 0.0f;
		}

		Vector3 moveRate = ( move / moveDistance* moveSpeed);
		AbilityEffect	quickAxisMove = _myBehavior._ability.GetAbility( AbilitySkillType.QuickAxisMove );
		if( quickAxisMove != null )
		{
			moveRate.x *= 1.0f + quickAxisMove._param.GetFloat( 0 );
			moveRate.z *= 1.0f + quickAxisMove._param.GetFloat( 1 );
		}
		MoveCore( moveRate, force );
		return moveDistance - moveSpeed;
	}

	/// <summary>
	/// Ignored mid-jump, because the jump sets x and z itself. The bottom z bound always applies.
	/// The top and side bounds apply only to living characters and bosses.
	/// </summary>
	private void MoveCore( Vector3 vec, bool force = false )
	{
		if( IsJump() == true )
		{
			return;
		}

		Vector3 pos = _transform.position + vec;

		Rect rect = GroundManager.GetInboundRect( _myBehavior._type );
		// The 0.01 inset keeps positions strictly inside the rect.
		float diff = 0.01f;
		float top = rect.y + diff;
		float bottom = rect.y + rect.height - diff;

		if( pos.z > bottom )
		{
			pos.z = bottom;
		}

		//生きている間は範囲制限
		if( _myBehavior.IsAlive() == true ||
			_myBehavior.IsBoss() == true )
		{
			if( pos.z < top )
			{
				pos.z = top;
			}

			float left = rect.x + diff;
			float right = rect.x + rect.width - diff;
			if( CharaTypeExt.IsPlayer( _myBehavior._type ) == true )
			{
				//プレイヤーの場合は左右で決められた相手側の範囲に入れないようにする
				if( pos.x < left && vec.x < 0 )
				{
					pos.x = left;
				}
				if( pos.x > right && vec.x > 0 )
				{
					pos.x = right;
				}
			}
			else
			{
				if( force == true )
				{
					pos.x = Mathf.Clamp( pos.x, left, right );
				}
			}
		}

		//移動最大距離
		if( force == false )
		{
			// Measured after clamping, so a step cut short by a bound adds less.
			Vector3 dist = pos - _transform.position;
			_moveDistance += dist.magnitude;
		}

		//Yはいじらない
		pos.y = 0;
		_transform.position = pos;
	}

	public bool IsKnockback()
	{
		return _knockbackWork.Count > 0 ;
	}

	/// <summary>
	/// Unless forced, guardPushPower is subtracted and the push must exceed it; for example, a push
	/// of 5 against a guard of 2 becomes 3. Invincibility, super armor and guard flags then cancel
	/// it. Each call adds a separate entry, so pushes stack, and each lasts 1.25 s.
	/// </summary>
	public void Knockback( float pushPower, Vector3 dir, bool force = false )
	{
		if( pushPower <= 0 )
		{
			return;
		}

		if( force == false )
		{
			float invalidPower = _myBehavior._param.guardPushPower;
			if( pushPower <= invalidPower )
			{
				return;
			}
			pushPower -= invalidPower;

			int guardFlag = _myBehavior.GetGuardFlag();
			if( _myBehavior.IsInvincible() == true )
			{
				return ;
			}
			if( Constants.GetGuardFlag( guardFlag, GuardFlag.Invisible ) == true )
			{
				return;
			}
			if( Constants.GetGuardFlag( guardFlag, GuardFlag.Invincible ) == true )
			{
				return;
			}
			if( Constants.GetGuardFlag( guardFlag, GuardFlag.SuperArmor ) == true )
			{
				return ;
			}
			if( Constants.GetGuardFlag( guardFlag, GuardFlag.GuardKnockBack ) == true )
			{
				return;
			}
		}

		KnockbackWork work = new KnockbackWork();
		dir.y = 0;
		work._pushedDir = dir;
		if( work._pushedDir != Vector3.zero )
		{
			work._pushedDir.Normalize();
		}
		work._pushedPower += pushPower;
		work._pushedTime = 1.25f;

		_knockbackWork.Add( work );
	}

	/// <summary>
	/// 吹き飛ばし処理を行う
	/// </summary>
	private void UpdateKnockback()
	{
		// Iterates backwards so RemoveAt skips nothing. Each frame moves 20% of the remaining
		// power, so a power of 10 gives steps of 2, 1.6, 1.28 and so on. The total never exceeds
		// the initial power, but how much is covered in 1.25 s depends on the frame rate.
		for( int i = _knockbackWork.Count-1; i >= 0; --i )
		{
			KnockbackWork work = _knockbackWork[ i ];
			if( work._pushedTime > 0.0f )
			{
				//Velocityはf/s不使用
				float deltaTime = Time.deltaTime;
				work._pushedTime -= deltaTime;

				//移動方向に吹き飛ばす
				Vector3 push = Vector3.zero;
				if( work._pushedDir != Vector3.zero )
				{
					float power = work._pushedPower * 0.2f;
					work._pushedPower -= power;
					push = work._pushedDir * power;
				}
				else
				{
					float power = work._pushedPower * 0.2f;
					work._pushedPower -= power;
					// With no direction, players are pushed toward +x and everyone else toward −x.
					push.x = ( ( CharaTypeExt.IsPlayer( _myBehavior._type ) == true ) ? 1.0f : -1.0f ) * power;
				}

				// An enemy pushed toward +x is scaled by (12 − x) / 12, so at x = 6 the push
				// halves. A step that would cross 12 is dropped.
				if( CharaTypeExt.IsEnemy( _myBehavior._type ) == true && push.x > 0.0f )
				{
					float currentPos = _myBehavior._transform.position.x;
					float borderPos = 12.0f;
					float ratio = (borderPos - currentPos) / borderPos;
					push.x *= ratio;

					if (currentPos + push.x > borderPos) push.x = 0.0f;
				}

				// Forced, so non-players are clamped on x and the push does not count toward
				// _moveDistance.
				MoveCore( push, true );
			}
			else
			{
				// An expired entry is removed on the frame after its time runs out.
				_knockbackWork.RemoveAt( i );
			}
		}
	}

	private void AdjustPosition()
	{
		// Checks on the first frame, on every frame after a push, and otherwise on every fifth
		// frame offset by index; with index 3, that is counts 2, 7, 12 and so on.
		if( _nUpdateCount == 0 ||
			_bAdjust == true ||
			( _nUpdateCount + _myBehavior._index ) % 5 == 0 )
		{
			_bAdjust = AdjustPositionImpl();
		}
		else
		{
			_bAdjust = false;
		}
		++_nUpdateCount;
	}
	
	private bool AdjustPositionImpl()
	{
		// Characters that cannot act, are dead or are walking are never separated from this side.
		// Bosses and characters with guard knockback or super armor push others without being
		// moved.
		if( _myBehavior.CanAction() == false )
		{
			return false;
		}

		bool result = false;
		int guardFlag = _myBehavior.GetGuardFlag();
		CharaMotionType type = _myBehavior.GetMotion();
		if( type != CharaMotionType.Dead && type.IsWalk() == false )
		{
			bool isMove = !Constants.GetGuardFlag( guardFlag, GuardFlag.GuardKnockBack ) &&
						  !Constants.GetGuardFlag( guardFlag, GuardFlag.SuperArmor );
			//ボスさんは動きません
			if ( _myBehavior.IsBoss() == true)
			{
				isMove = false;
			}

			List< CharaBehavior > charas = SingletonMonoBehaviour< CharacterManager >.Instance.GetCharas();
			for( int index = 0; index < charas.Count; ++index )
			{
				if( AdjustCharaPosition( charas[ index ], isMove ) == true )
				{
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The other character must be different, able to act, not a boss and not walking. Overlap
	/// means lying within 1.2 on both axes and also within a radius of 1.2. Returns true for any
	/// overlap, even when neither side moves.
	/// </summary>
	private bool AdjustCharaPosition( CharaBehavior chara, bool isMove )
	{
		if( chara == _myBehavior )
		{
			//続ける
			return false;
		}
		
		if( chara.CanAction() == false )
		{
			return false;
		}

		//ボスさんを久距にするとこに敵はいれない
		if ( chara.IsBoss() == true)
		{
			return false;
		}

		CharaMotionType motionType = chara.GetMotion();
		if( motionType.IsWalk() == true )
		{
			//モーション的に移動するのでパスします
			return false;
		}

		bool charaIsMove = true;
		int guardFlag = chara.GetGuardFlag();
		if( Constants.GetGuardFlag( guardFlag, GuardFlag.GuardKnockBack ) == true ||
			Constants.GetGuardFlag( guardFlag, GuardFlag.SuperArmor) == true )
		{
			charaIsMove = false;
		}

		float walkRange = 1.2f;
		Vector3 dist = _transform.position - chara._transform.position;
		if( Mathf.Abs( dist.x ) >= walkRange || Mathf.Abs( dist.z ) >= walkRange )
		{
			return false;
		}

		float distance = dist.magnitude;
		if( distance >= walkRange )
		{
			return false;
		}

		bool isMyMove = false;
		bool isCharaMove = false;
		// Two players both slide on z. An enemy slides itself on z, and slides the other on z only
		// when that one is also an enemy. Every other case, and any shooter move, slides on x.
		if( CharaTypeExt.IsPlayer( _myBehavior._type ) == true &&
			CharaTypeExt.IsPlayer( chara._type ) == true )
		{
			isMyMove = true;
			isCharaMove = true;
		}
		else if( CharaTypeExt.IsEnemy( _myBehavior._type ) == true )
		{
			isMyMove = true;
			if( CharaTypeExt.IsEnemy( chara._type ) == true )
			{
				isCharaMove = true;
			}
		}

		if( _myBehavior.IsShooterMove() == true )
		{
			isMyMove = false;
		}
		if( chara.IsShooterMove() == true )
		{
			isCharaMove = false;
		}

		//移動量
		float moveSpeed = Mathf.Min( Time.deltaTime, walkRange - distance );
		// The step is the smaller of deltaTime and the overlap; for example, at distance 1.0 with
		// deltaTime 0.016 the step is 0.016. Its sign points away from the other character.
		float vx = dist.x > 0 ? moveSpeed : -moveSpeed;
		float vz = dist.z > 0 ? moveSpeed : -moveSpeed;

		//移動
		if( isMove == true)
		{
			if( isMyMove == true )
			{
				MoveCore( new Vector3( 0, 0, vz ), true );	//縦移動を禁止にしたので、衝突したら押す
			}
			else
			{
				MoveCore( new Vector3( vx, 0, 0 ), true );
			}
		}

		//相手を動かす
		if( charaIsMove == true )
		{
			if( isCharaMove == true )
			{
				// The other character moves the opposite way on its own axis.
				chara._move.MoveCore( new Vector3( 0, 0, -vz ), true );	//縦移動を禁止にしたので、衝突したら押す
			}
			else
			{
				chara._move.MoveCore( new Vector3( -vx, 0, 0 ), true );
			}
		}


		return true;
	}

	/// <summary>
	/// ジャンプ関係の関係
	/// </summary>
	public bool IsJump()
	{
		// False before any jump has been set.
		if( _jumpWork == null )
		{
			return false;
		}

		bool result = _jumpWork._bJump;
		return result;
	}
	
	/// <summary>
	/// ジャンプを飛ばす
	/// </summary>
	public void SetJump( float all_time, float max_height, Vector3 pos, float pass_time ) 
	{
		// Starts partway through a jump and snaps to that point at once. For example, all_time 1
		// and pass_time 0.25 give rate 0.25, a height of about 0.707 of max_height, and a quarter
		// of the path to the target.
		SetJump( all_time, max_height );

		_jumpWork._fJumpPassTime = pass_time;
		float rate = _jumpWork._fJumpPassTime / _jumpWork._fJumpAllTime;
		if( rate < 0.0f )
		{
			rate = 0.0f;
		}
		else if( rate > 1.0f )
		{
			rate = 1.0f;
		}
		_jumpWork._fJumpRate = rate;
		_jumpWork._bSetjumpTarget = true;
		_jumpWork._posJumpTarget = pos;

		UpdateJumpPosition( rate );
	}


	/// <summary>
	/// ジャンプを飛ばす
	/// </summary>
	public void SetJump( float all_time, float max_height )
	{
		// The arc starts from the current root. An all_time of 0 or less becomes 0.1 so the rate
		// division stays finite.
		if( _jumpWork == null )
		{
			_jumpWork = new JumpWork();
		}

		_jumpWork._bJump = true;
		_jumpWork._fJumpAllTime = all_time;
		_jumpWork._fJumpPassTime = 0;
		_jumpWork._fJumpMaxHeight = max_height;
		_jumpWork._posJumpStart = _transform.position;
		if( _jumpWork._fJumpAllTime <= 0 )
		{
			_jumpWork._fJumpAllTime = 0.1f;	//アホ対策
		}
		_jumpWork._fJumpRate = 0.0f;
		_jumpWork._bSetjumpTarget = false;
	}

	/// <summary>
	/// ジャンプをキャンセルする
	/// </summary>
	public void CancelJump()
	{
		if( _jumpWork == null )
		{
			return;
		}

		// Stops the arc and drops the body back to local height 0 immediately.
		_jumpWork._bJump = false;
		_myBehavior._bodyTransform.SetLocalPositionY( 0.0f );
	}

	/// <summary>
	/// ジャンプの更新
	/// </summary>
	public void UpdateJump()
	{
		if ( IsJump() == false )
		{
			return;
		}
		// The rate is capped at 1, and the flag is cleared on the frame it passes 1, so the
		// landing position is still applied.
		float deltatime = Time.deltaTime;
		_jumpWork._fJumpPassTime += deltatime;
		float rate = _jumpWork._fJumpPassTime / _jumpWork._fJumpAllTime; 
		if( rate > 1.0f ) 
		{
			rate = 1.0f;
			_jumpWork._bJump = false;
		}
		_jumpWork._fJumpRate = rate;

		UpdateJumpPosition( rate );
	}

	/// <summary>
	/// At rate 1 or more, the jump lands with height 0 and the root on the target. Otherwise the
	/// root's x and z are interpolated linearly from start to target.
	/// </summary>
	private void UpdateJumpPosition( float rate )
	{
		Vector3 body_pos = _myBehavior._bodyTransform.position;
		if( rate >= 1.0f )
		{
			//ジャンプ終了
			_jumpHeight = 0.0f;
			body_pos.y = _jumpHeight;
			_myBehavior._bodyTransform.position = body_pos;

			if( _jumpWork._bSetjumpTarget == true )
			{
				Vector3 allPos = _jumpWork._posJumpTarget;
				Vector3 pos = _transform.position;
				pos.x = allPos.x;
				pos.z = allPos.z;
				_transform.position = pos;
			}
		}
		else
		{
			// Height is max_height × sin(π × rate), which is 0 at both ends and peaks at rate 0.5;
			// for example, a max of 2 at rate 0.5 gives 2.
			_jumpHeight = _jumpWork._fJumpMaxHeight * Mathf.Sin( Mathf.PI * rate );
			body_pos.y = _jumpHeight;
			_myBehavior._bodyTransform.position = body_pos;

			if( _jumpWork._bSetjumpTarget == true )
			{
				Vector3 allPos = _jumpWork._posJumpStart + ( _jumpWork._posJumpTarget - _jumpWork._posJumpStart ) * rate;
				Vector3 pos = _transform.position;
				pos.x = allPos.x;
				pos.z = allPos.z;
				_transform.position = pos;
			}
		}
	}

	/// <summary>
	/// 目的地に到着したか
	/// </summary>
	public bool IsArrived( Vector3 pos )
	{
		// Compares the squared horizontal distance against the squared threshold, which avoids a
		// square root.
		Vector3 diff = _myBehavior._transform.position - pos;
		diff.y = 0.0f;
		if( diff.sqrMagnitude < Constants.PositionDiffThres * Constants.PositionDiffThres )
		{
			return true;
		}
		return false;
	}
}
