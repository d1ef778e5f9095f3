/*
 * Plays a reaction motion, either requested from elsewhere through ReqReaction or chosen here for
 * stun, victory and defeat. ReqReaction only stores the type, motion and speed. CheckEntry turns a
 * pending or derived request into entry, and StartTask consumes it by copying the type, playing
 * the motion and clearing the request fields. Execute decides each frame when the active reaction
 * ends, and FinishTask clears any leftover request and resets the character's down value.
 */
using UnityEngine;

/// <summary>
/// リアクション.
/// </summary>
public class bhReaction : bhBase
{
	/// <summary>
	/// リアクション種別.
	/// </summary>
	public enum eReactionType
	{
		None = 0,
		Damage,
		Stun,
		Action,
		Walk,
		Wait,
	}
	
	/// <summary>
	/// リアクション種別.
	/// </summary>
	private eReactionType _reactionType;
	/// <summary>
	/// リアクション種別要求.
	/// </summary>
	private eReactionType _reqType;
	/// <summary>
	/// リアクションモーション要求.
	/// </summary>
	private CharaMotionType _reqMotion;
	/// <summary>
	/// リアクションモーション再生速度要求.
	/// </summary>
	private float _reqSpeed;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="chr">キャラ.</param>
	public bhReaction( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.Reaction;
	}
	/// <summary>
	/// リアクション要求.
	/// </summary>
	/// <param name="type">タイプ.</param>
	/// <param name="motion">モーション.</param>
	/// <param name="speed">モーション速度.</param>
	public void ReqReaction( eReactionType type, CharaMotionType motion, float speed = 1.0f )
    {
		_reqType = type;
		_reqMotion = motion;
		_reqSpeed = speed;
	}

    /// <summary>
    /// 実効チェック.
    /// </summary>
    /// <returns>実効できるならtrue.</returns>
    public override bool CheckEntry()
	{
		// リアクション要求
		if( _reqType != eReactionType.None )
		{
			// A pending request is checked before every derived case. Stun is checked before the
			// battle result, so a stunned character shows Stun even after a win.
			return true;
		}

        // スタン
        if (_chara._status.IsStun())
        {
			ReqReaction( eReactionType.Stun, CharaMotionType.Stun );
			return true;
		}

		// 勝ち
		if( BattleManager.Instance.GetState() == BattleManager.State.ResultWin )
		{
			ReqReaction( eReactionType.Wait, CharaMotionType.Win );
			return true;
		}

		// 負け
		if( BattleManager.Instance.GetState() == BattleManager.State.ResultLose ||
			BattleManager.Instance.GetState() == BattleManager.State.ReportWait )
		{
			// Both defeat and report-wait simply idle with the Wait motion.
			ReqReaction( eReactionType.Wait, CharaMotionType.Wait );
			return true;
		}
		return false;
    }

	/// <summary>
	/// タスク開始.
	/// </summary>
	public override void StartTask()
	{
		_reactionType = _reqType;
		_chara.SetMotion( _reqMotion, _reqSpeed, 0.0f );

		switch( _reactionType )
		{
		case eReactionType.Wait:
			// Wait reactions, used for the win and defeat poses, turn the character according to
			// its own CharaType.
			_chara._material.SetDirection( _chara._type );
			break;
		}

		switch( _reqMotion )
		{
		// Medium damage sets guardDownState to -3 and heavy damage sets it to 3. Any damage motion
		// on a thief then overrides either value with 4.
		case CharaMotionType.DamageM:
			_chara._param.guardDownState = -3;
			break;
		case CharaMotionType.DamageL:
			_chara._param.guardDownState = 3;
			break;
		}

		// シーフガード効果
		if( _chara._param.jobType.IsThief() && _reqMotion.IsDamage() )
		{
			_chara._param.guardDownState = 4;
		}

		// Clearing the request here is what lets Execute notice a new request that arrives during
		// this reaction.
		_reqType = eReactionType.None;
		_reqMotion = CharaMotionType.None;
		_reqSpeed = 1.0f;
	}
    /// <summary>
    /// タスク終了.
    /// </summary>
    public override void FinishTask()
	{
		base.FinishTask();
		
		_reqType = eReactionType.None;
		_reqMotion = CharaMotionType.None;
		_reqSpeed = 1.0f;
		// The down value is reset to 0 whichever reaction ended.
		_chara._param.down = 0;
	}
	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		// A fresh request restarts the reaction in place through StartTask. Stun is the exception:
		// it is not replaced until the stun status ends.
		if( _reqType != eReactionType.None && _reactionType != eReactionType.Stun )
		{
			StartTask();
			return false;
		}

		var speed = _chara._motion.GetAnimeSpeed();
		var time = _chara._motion.GetAnimeTime();
		var length = _chara._motion.GetAnimeLength();

		switch( _reactionType )
		{
		case eReactionType.Stun:
			if( !_chara._status.IsStun() )
			{
				return true;
			}
			break;
		case eReactionType.Action:
			// Action ends when the clip reaches its end while playing forward, or its start while
			// playing backward. For example, speed 1 with length 0.8 and time 0.8 ends it, while
			// speed 0 never does.
			if( ( 0.0f < speed && length <= time ) ||
				( speed < 0.0f && time <= 0.0f ) )
			{
				return true;
			}
			break;
		case eReactionType.Walk:
			// Walk ends once the character is inside the ground bounds; until then it keeps moving
			// toward _moveTarget every frame.
			if( GroundManager.IsInbound( _chara._transform.position, _chara._type ) )
			{
				return true;
			}
			_chara._move.MoveTo( _chara._moveTarget, false );
			break;
		case eReactionType.Wait:
			// Wait never ends on its own, so another behavior has to take over.
			break;
		case eReactionType.Damage:
			// Damage uses the same clip-end test as Action.
			if( ( 0.0f < speed && length <= time ) ||
				( speed < 0.0f && time <= 0.0f ) )
			{
				return true;
			}
			break;
		}

		if( _reactionType == eReactionType.Action ||
			_reactionType == eReactionType.Damage )
		{
			// A looping clip ends Action and Damage after this frame instead of waiting on the
			// time test.
			if( _chara._motion.GetAnime().wrapMode == WrapMode.Loop )
			{
				return true;
			}
		}
		return false;
	}
}
