/*
 * Fades a set of prologue labels in from transparent to opaque black, one after another, each over
 * two seconds. Start begins the first fade. When a tween finishes, its delegate advances the
 * shared index and starts the next label, and a tap finishes the current label at once. The state
 * machine's Idle update watches the tap flag and the index, and switches to End once every label
 * is shown, which IsFinish reports.
 */
using UnityEngine;

/// <summary>
/// プロローグ最初のシーンのパネル
/// </summary>
public class PanelPrologue : MonoBehaviour 
{
	public UILabel[] _prologueTxt;

  TweenColor [] _textTweener;
  EventDelegate [] _tweenerDelegate;
  
  static readonly Color _colorFrom = new Color(0f, 0f, 0f, 0f);
  static readonly Color _colorTo = new Color(0f, 0f, 0f, 1f);
  const float _duration = 2f;

  int _curTextIdx;
  bool _tapFlag;
  
	public enum State {
		None,
		Idle,
		End,
	}

	StateMachine<State> _stateMachine;

	#region 初期化
	void Awake()
	{
    _curTextIdx = 0;
    _tapFlag = false;

		//State初期化
		_stateMachine = new StateMachine<State>( State.None, this.ToString() );
		SetupState();

    _textTweener  = new TweenColor[ _prologueTxt.Length ];
    _tweenerDelegate  = new EventDelegate[ _prologueTxt.Length ];
    
    for ( int i = 0; i < _prologueTxt.Length; ++i )
    {
      _textTweener[ i ] = _prologueTxt[ i ].GetComponent<TweenColor>();
      _textTweener[ i ].enabled = false;
      // Binds by method name, so label i calls TextTweenerReceiver0i when its tween finishes; for
      // example, index 2 gives TextTweenerReceiver02.
      _tweenerDelegate[ i ] = new EventDelegate( this, "TextTweenerReceiver0" + i );
    }
	}

	void SetupState()
	{
		//None
		_stateMachine.Add( State.None, null, null, null );

		//Idle
		_stateMachine.Add( State.Idle,
	    null,
	    ()=>
	    {
        // A tap skips the current fade: the label is snapped opaque and the next one starts, just
        // as if its tween had finished.
        if ( _tapFlag )
        {
          _tapFlag = false; // 一つずつ処理
          if ( _curTextIdx < _prologueTxt.Length)
          {
            TextTweenerReceiver( _curTextIdx );
          }
        }
        else if ( _curTextIdx >= _prologueTxt.Length )
        {
          // Every label has been shown, whether by tween or by tap, so the prologue ends.
          _stateMachine.SetNextState( State.End );
        }
        return;
	    }
	    ,null );
		
		//End
		_stateMachine.Add( State.End, null, null, null );
	}
	#endregion
	
	#region テキスト演出関連

  // for UIEventHelper.cs
  void TextTweenerReceiver00() { TextTweenerReceiver( 0 ); }
  void TextTweenerReceiver01() { TextTweenerReceiver( 1 ); }
  void TextTweenerReceiver02() { TextTweenerReceiver( 2 ); }
  void TextTweenerReceiver03() { TextTweenerReceiver( 3 ); }
  
  void TextTweenerReceiver( int idx ) // EventDelegate ReceiveCallback
  {
    _textTweener[ idx ].enabled = false;
    _textTweener[ idx ].RemoveOnFinished( _tweenerDelegate[ idx ] );
    _textTweener[ idx ].value = _colorTo;
    // Advancing the index and then calling SetEvent chains the labels, so the next fade starts
    // only after this one ends or is skipped.
    _curTextIdx++;

    SetEvent();
  }

  public void TweenTextColor( int idx, Color from, Color to, float duration )
  {
    _textTweener[ idx ].AddOnFinished(  _tweenerDelegate[ idx ] ); // EventDelegate

    _textTweener[ idx ].value = from;
    _textTweener[ idx ].from = from;
    _textTweener[ idx ].to = to;
    _textTweener[ idx ].duration = duration;

    _textTweener[ idx ].enabled = true;
    _textTweener[ idx ].ResetToBeginning(); // StartAtCurrentValue が使えないので
    _textTweener[ idx ].Play( true );
  }

  void SetEvent()
	{
    if ( _curTextIdx < _prologueTxt.Length )
    {
      TweenTextColor( _curTextIdx, _colorFrom, _colorTo, _duration );
    }
	  return;
	}
	#endregion

	#region 外部から操作する関数
	void Start()
	{
		//ステートセット
		_stateMachine.SetNextState( State.Idle );

		//開始
		SetEvent();
	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		_stateMachine.Update();
	}

	void OnEnable()
	{
    FingerGestures.OnFingerTap += OnFingerTap;
	}

	void OnDisable()
	{
    FingerGestures.OnFingerTap -= OnFingerTap;
	}

  void OnFingerTap( int fingerIndex, Vector2 fingerPos )
  {
    _tapFlag = true;
  }

  public bool IsFinish()
	{
	  // True once the Idle update has seen every label shown and switched to End.
	  return ( _stateMachine.CurrentState == State.End );
	}
	#endregion
}
