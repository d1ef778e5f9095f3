/*
 * Knocks a character out of play for a set time and then brings it back. Initialize must run
 * first, because it stores the extra time and sets the countdown to the current clip length plus
 * that time. StartTask plays the blow-away motion and hides the character and its info.
 * ExecuteImpl counts down and, on expiry, triggers any patience ability and re-enters the
 * character. ForceFinish shortens the remaining wait.
 */
using UnityEngine;

/// <summary>
/// 吹き飛ぶ行動.
/// </summary>
public class exBlowAway : bhBase
{
	/// <summary>
	/// 時間.
	/// </summary>
	private float _time;

	/// <summary>
	/// Initializes a new instance of the <see cref="exBlowAway"/> class.
	/// </summary>
	/// <param name="chr">キャラ.</param>
	public exBlowAway( CharaBehavior chr ) : base( chr )
	{
		mode = BehaviorState.exBlowAway;
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	/// <param name="time">時間.</param>
	public void Initialize( float time )
	{
		_time = time;
		// For example, a clip length of 1.0 and a time of 2.0 give a 3.0 second countdown.
		_animationTime = _chara._motion.GetAnimeLength() + time;
	}

	/// <summary>
	/// タスク開始.
	/// </summary>
	public override void StartTask()
	{
		_chara._material.InitDirection( _chara._type, true );
		_chara.SetMotion( CharaMotionType.BlowAway );
		_chara._motion._type = CharaMotionType.None;

		// 課金キャラの陰がないと星が邪魔なので、隠すようにしました
		_chara.AddGuardFlag( GuardFlag.Invisible );
		_chara.SetDispInfomation( false, true );
		_chara.Unselect();
	}

	/// <summary>
	/// タスク終了.
	/// </summary>
	public override void FinishTask()
	{
		_chara._material.InitDirection( _chara._type, false );
		_chara.SetMotion( CharaMotionType.Walk );
		_chara.SetDispInfomation( true, true );
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public override bool Execute()
	{
		return ExecuteImpl( Time.deltaTime );
	}

	/// <summary>
	/// 実行.
	/// </summary>
	public bool ExecuteImpl( float deltaTime )
	{
		_animationTime -= deltaTime;

		if( _animationTime < 0.0f )
		{
			// 必殺技的なもの
			if( _chara._ability.HasAbility( AbilitySkillType.PatienceAction ) )
			{
				abPatience patience = _chara._ability.GetAbilityClass<abPatience>( AbilitySkillType.PatienceAction );
				if( patience != null )
				{
					patience.BlowAway();
				}
			}

			// Players are handed to AppearRight and the task reports false. While it stays active,
			// this branch repeats on later frames.
			if( _chara._type.IsPlayer() )
			{
				SingletonMonoBehaviour<PlayerManager>.Instance.AppearRight( _chara, false );
				return false;
			}
			else
			{
				// An enemy with enemy info restarts at ground position (-2, pz) and walks back to
				// its placement through a Walk reaction. The task ends either way.
				if( _chara._enemyInfo != null )
				{
					Vector3 pos = GroundManager.GetPos( -2, _chara._enemyInfo.pz );
					_chara._transform.position = pos;
					_chara.RequestMoveTarget( GroundManager.GetPos( _chara._enemyInfo.px, _chara._enemyInfo.pz ), MoveReqType.Target );
					_chara.ReqReaction( bhReaction.eReactionType.Walk, CharaMotionType.Walk );
				}
			}

			return true;
		}
		return false;
	}

	/// <summary>
	/// 強制的に戻す.
	/// </summary>
	public void ForceFinish()
    {
		// This removes the extra time given to Initialize. The 3.0 countdown above drops to 1.0,
		// leaving only the clip length.
		_animationTime -= _time;
	}
}
