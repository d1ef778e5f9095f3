/*
 * Plays a two-part eyecatch animation chosen from an asset name, driven by a small state machine.
 * Awake hides the EyeCatch_Null child and registers the Idle, In, Out and Done states;
 * StartAnimation shows that child and moves to In. Each enter step derives a clip name and plays
 * it, and each update step waits for the clip to stop before moving on. So In leads to Out and Out
 * leads to Done, where isDone turns true. Callers start and stop sound effects separately through
 * StartSE and StopSE.
 */
#region namespace


using UnityEngine;

#endregion

public class DramaEyecatch : BaseObject
{
    #region constant

    private enum State
    {
        Idle,
        In,
        Out,
        Done
    }

    #endregion

    #region variable - serialize

    /// <summary>
    /// 再生するSE名
    /// </summary>
    [SerializeField]
    private string _soundEffectName;

    #endregion

    #region variable - other

    /// <summary>
    /// Stays hidden until StartAnimation runs; Awake finds it by name, so the prefab must contain
    /// an EyeCatch_Null child.
    /// </summary>
    private GameObject _nullObject;

    private Animation _animation;

    private float _stateCounter;

    /// <summary>
    /// 状態管理
    /// </summary>
    private StateMachine<State> _fsm;

    /// <summary>
    /// Set by StartAnimation; the In and Out enter steps derive clip names from it.
    /// </summary>
    private string _assetName = string.Empty;

    /// <summary>
    /// Clip the update steps watch; it keeps its previous value when the asset name lacks the
    /// Drama_ prefix.
    /// </summary>
    private string _currentAnimName = string.Empty;

    #endregion

    #region propert

    /// <summary>
    /// 終了しているかどうか
    /// </summary>
    public bool isDone
    {
        get
        {
            return _fsm.CurrentState == State.Done;
        }
    }

    #endregion

    #region public method - MonoBehaviour

    /// <summary>
    /// MonoBehaviour method.
    /// </summary>
    private void Awake()
    {
        _nullObject = base.transform.FindChild("EyeCatch_Null").gameObject;
        _nullObject.SetActive( false );

        _animation = base.GetComponent<Animation>();

        _fsm = new StateMachine<State>( State.Idle , cachedGameObject.ToString() );
        _fsm.Add( State.Idle , null , State_Idle_Update , null );
        _fsm.Add( State.In , State_In_Enter , State_In_Update , null );
        _fsm.Add( State.Out , State_Out_Enter , State_Out_Update , State_Out_Exit );
        _fsm.Add( State.Done , null , State_Done_Update , null );
    }

    /// <summary>
    /// MonoBehaviour method.
    /// </summary>
    private void Start()
    {
        
    }

    /// <summary>
    /// MonoBehaviour method.
    /// </summary>
    private void Update()
    {
        _fsm.Update();
        _stateCounter += Time.deltaTime;
    }

    /// <param name="assetName"></param>
    public void StartAnimation( string assetName )
    {
        // Must come after Awake, which creates _fsm and finds the child object.
        _assetName = assetName;
        _nullObject.SetActive( true );
        _fsm.SetNextState( State.In );
        return;
    }

    public void StartSE()
    {
        if ( _soundEffectName.IsNullOrEmpty() )
        {
            return;
        }

        Sound.SE.PlaySE( _soundEffectName );
    }

    /// <summary>
    /// SEの停止をかける
    /// </summary>
    public void StopSE()
    {
        if ( _soundEffectName.IsNullOrEmpty() )
        {
            return;
        }

        // Stops through Sound.SE.Stop() without passing the effect name, and only when a name is
        // configured.
        Sound.SE.Stop();
    }

    public void SkipNext()
    {
        return;
    }

    #endregion

    #region private method - DramaEyecatch

    /// <param name="animName"></param>
    private void Play( string animName )
    {
        // An empty name plays nothing instead of reaching Animation.Play.
        if ( animName.IsNullOrEmpty() )
        {
            return;
        }

        _animation.Play( animName );
        return ;
    }

    /// <param name="animName"></param>
    /// <returns></returns>
    private bool IsPlaying( string animName )
    {
        return _animation.IsPlaying( animName );
    }

    #endregion

    #region private method - Idle

    private void State_Idle_Update()
    {
        return ;
    }

    #endregion

    #region private method - In

    private void State_In_Enter()
    {
        string drama = "Drama_";
        string mark = "_In";

        // 先頭"Drama_"を除去する.
        var len = _assetName.IndexOf( drama );
        // Only a name that starts with Drama_ is used, so Drama_Opening becomes Opening_In. If the
        // prefix appears later in the string or not at all, _currentAnimName is left unchanged.
        if ( len == 0 )
        {
            string animationName = _assetName.Remove( 0 , ( drama.Length ) ) + mark;
            _currentAnimName = animationName;
        }
        else
        {
            
        }

        _stateCounter = 0f;
        Play( _currentAnimName );
    }

    private void State_In_Update()
    {
        // Moves to Out once the In clip is no longer playing.
        if ( !IsPlaying( _currentAnimName ) )
        {
            _fsm.SetNextState( State.Out );
        }

        return;
    }

    #endregion

    #region private method - Out

    private void State_Out_Enter()
    {
        string drama = "Drama_";
        string mark = "_Out";

        // 先頭"Drama_"を除去する.
        var len = _assetName.IndexOf( drama );
        // Same derivation as the In step but with the _Out suffix, so Drama_Opening gives
        // Opening_Out.
        if ( len == 0 )
        {
            string animationName = _assetName.Remove( 0 , ( drama.Length ) ) + mark;
            _currentAnimName = animationName;
        }
        else
        {

        }

        _stateCounter = 0f;
        Play( _currentAnimName );
    }

    private void State_Out_Update()
    {
        if ( !IsPlaying( _currentAnimName ) )
        {
            _fsm.SetNextState( State.Done );
        }

        return;
    }

    private void State_Out_Exit()
    {
        // Stopping with no clip name stops every clip on the component, so Done begins with
        // nothing running.
        _animation.Stop();
        return;
    }
    #endregion

    #region private method - Done

    private void State_Done_Update()
    {
        return; 
    }

    #endregion
}
