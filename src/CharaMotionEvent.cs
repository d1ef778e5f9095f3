/*
 * Receives the events fired during a character's motions and carries them out for the owning
 * character. Action events are only counted when they arrive, then run from Update while a
 * BattleManager exists and is not paused. Effects spawn only during attack motions and only while
 * enabled, and the latest is kept so ClearEffect can destroy it. Every handler does nothing until
 * SetCharaBehavior supplies an owner.
 */
using UnityEngine;

/// <summary>
/// アニメーションイベントのハンドリングクラス
/// アニメーションイベントの監視は常時継続おいたま
/// </summary>
public class CharaMotionEvent : MonoBehaviour
{
	//レガシーからで、ミニゲームに流用が利かないので調整が必要
	private CharaBehavior _myBehavior;
	//エフェクト
	private Transform _effect;
	/// <summary>
	/// Cleared by ClearEffect and set again by ResetParameter, which CharaMotion calls on each
	/// motion change.
	/// </summary>
	private bool	_effectEnable;
	/// <summary>
	/// Number of action events waiting for Update.
	/// </summary>
	private int		_reqActionEvent;

	/// <summary>
	/// Clears the owner, so the handlers stay inert until SetCharaBehavior runs.
	/// </summary>
	public void Initialize( Transform weapon1, Transform weapon2 )
	{
		_myBehavior = null;
		ResetParameter();
	}

	/// <summary>
	/// 中身のリセット
	/// </summary>
	public void ResetParameter()
	{
		_effectEnable = true;
		_reqActionEvent = 0;
	}

	public void ClearEffect()
	{
		if( _effect != null )
		{
			GameObject.Destroy( _effect.gameObject );
			_effect = null;
		}
		_effectEnable = false;
	}

	public void SetCharaBehavior( CharaBehavior behavior )
	{
		_myBehavior = behavior;
	}

	void Update()
	{
		if( SingletonMonoBehaviour< BattleManager >.Exists() == true &&
			SingletonMonoBehaviour< BattleManager >.Instance.IsPause() == false )
		{
			// Drains every pending request in one frame. While paused, requests pile up and all
			// fire together on resume, unless a motion change zeroes them first.
			while( _reqActionEvent > 0 )
			{
				if( _myBehavior != null )
				{
					_myBehavior.ExecActionEvent();
				}
				_reqActionEvent--;
			}
		}
	}

	public void ExecActionEvent()
	{
		if( _myBehavior == null )
		{
			return;
		}

		// Counted rather than run now, so the action waits for Update and respects the pause.
		_reqActionEvent++;
	}

	public void ExecEffect( string effectName )
	{
		if( _effectEnable == false )
		{
			return;
		}

		if( _myBehavior == null )
		{
			return;
		}

		if( CharaStateExt.IsAttack( _myBehavior.GetMotion() ) == false )
		{
			return;
		}

		// A null result means no effect was started, and nothing is stored.
		Transform trs = SingletonMonoBehaviour< BattleEffectManager >.Instance.StartEffect( effectName , null, _myBehavior._material.IsPlayerDirection(), true, false );
		if( trs == null )
		{
			return;
		}

		//位置調整　今ここにあるのがためになってるのはポーズの関係
		trs.localPosition = _myBehavior._transform.position + GroundManager.GetOffsetEffect();

		//削除処理のために取っておく
		_effect = trs;
	}

	public void ExecShakeCamera( string param )
	{
		if( _myBehavior == null )
		{
			return;
		}

		// Uses fixed strength values.
		SingletonMonoBehaviour< CameraManager >.Instance.SetShake( 1.0f, 1.0f );
	}

	public void ExecSound( string soundName )
	{
		if( _myBehavior == null )
		{
			return;
		}
		SoundUtil.PlaySE( soundName, _myBehavior._transform.position, 1.0f, false );
	}

	public void ExecResetZoom( string param )
	{
		if( _myBehavior == null )
		{
			return;
		}

		SingletonMonoBehaviour< CameraManager >.Instance.ResetZoom();
	}
}
