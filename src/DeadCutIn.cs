/*
 * Plays a zoom cut-in for each defeated character in a queue, one after another. SetCutIn appends
 * a character, sets its dead motion and moves to CutInWait. CutInWait waits 0.1 seconds, then
 * CutIn pauses the battle and zooms on the head of the queue for a one-second PauseUpdater run.
 * When that run ends, the head is removed and the next character starts, or the battle unpauses
 * and the state becomes End.
 */
using UnityEngine;
using System.Collections.Generic;

public class DeadCutIn : MonoBehaviour 
{
	private StateMachine<State> _stateMachine = null;

	private PauseUpdater _pauseUpdater = new PauseUpdater();
	private List<CharaBehavior> _charas = new List<CharaBehavior>();

	private enum State
	{
		CutInWait = 0,
		CutIn,
		End,
	};

	void Awake() 
	{
		_stateMachine = new StateMachine<State>( State.End, this.ToString() );
		SetupState();
	}

	void SetupState()
	{
		_stateMachine.Add( State.CutInWait, null,
			() => 
		{
			//フェードアウトをここで終わらせておくと、ドロップ表示が間延びするため、n秒遅らせる
			if( _stateMachine.Time > 0.1f )
			{
				_stateMachine.SetNextStateImmediate( State.CutIn );
			}
		},
			null );

		_stateMachine.Add( State.CutIn,
			()=> 
		{
			StartCutIn();
		},
			() => 
		{
			_pauseUpdater.Update();

			if( _pauseUpdater.IsFinished() )
			{
				// The head of the queue is the character that just finished.
				_charas.RemoveAt( 0 );
				if( _charas.Count > 0 )
				{
					//次のキャラ
					this.StartCutIn();
					_stateMachine.SetNextStateImmediate( State.CutIn );
				}
				else
				{
					SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( false, true );
					_stateMachine.SetNextStateImmediate( State.End );	//本来は、一度Idelに戻るべき
				}
			}
		},
			null );
	}

	void Update() 
	{
		_stateMachine.Update();
	}

	public bool IsCutInEnd()
	{
		return _stateMachine.CurrentState == State.End;
	}

	/// <summary>
	/// If this is called during a running cut-in, the state returns to CutInWait, so the current
	/// head's cut-in starts over before the new character's turn.
	/// </summary>
	public void SetCutIn( CharaBehavior chara )
	{
		_charas.Add( chara );
		this.gameObject.SetActive( true );

		chara.SetMotion( CharaMotionType.Dead, 0f );
		_stateMachine.SetNextStateImmediate( State.CutInWait );
	}

	private void StartCutIn()
	{
		_pauseUpdater.Clear();

		SingletonMonoBehaviour<BattleManager>.Instance.PauseGame( true, true );
		_charas[0]._motion.SetPauseUpdater( _pauseUpdater );

		_charas[0]._motion.SetAnimeSpeed( 1f );	//倒されるアニメは短いから、普通に再生

		//カメラズーム
		Vector3 position = BattleUtil.ClampZoom( _charas[0]._transform.position );
		SingletonMonoBehaviour<CameraManager>.Instance.SetZoom( position, 1f, 0.1f ); 

		// The first argument is the same 1f passed as the zoom duration.
		_pauseUpdater.Start( 1f, 0f, 0.8f );
	}
}
