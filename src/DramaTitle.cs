#region namespace


using UnityEngine;

#endregion

public class DramaTitleBase : BaseObject
{
    // ---- constant ----

    protected enum State
    {
        Idle,
        PlayAnime,
        Interval,
        TouchScreen,
        Done,
    }

    // interval time for the animation.
    protected const float _intervalTime = 0.3f;

    // ---- variable ----

    protected StateMachine<State> _stateMachine;

    /// <summary>
    /// Starts negative as a not-started value.
    /// </summary>
    protected float _counter = -1f;

    // ---- public method ----

    /// <param name="digest"></param>
    public virtual void SetTitle(DispDramaTitle digest)
    {
        return;
    }

    /// <param name="quest"></param>
    public virtual void SetTime(QuestDigest quest)
    {
        return;
    }

    /// <param name="assetName"></param>
    public virtual void SetKeyVisualTexture(string assetName)
    {
        return;
    }

    /// <summary>
    /// タイトルスキップ処理
    /// </summary>
    protected virtual void SkipTitle()
    {
        return;
    }

    /// <summary>
    /// Returns whether the sequence of title event ends.
    /// 
    /// TitleOpening
    /// TitleEnding
    /// 
    /// </summary>
    /// <returns></returns>
    public virtual bool IsTitleDone()
    {
        // False until a subclass creates the state machine.
        return (_stateMachine != null) ? (_stateMachine.CurrentState == State.Done) : (false);
    }
}

public class DramaTitleHead : BaseObject
{
    // key visual.
    [SerializeField]
    private UITexture _texKeyVisual;

    public DramaTitleHead()
        : base()
    { }

    private void Start()
    { }

    private void Update()
    { }

    public void SetKeyVisual(string assetName)
    {
        if (_texKeyVisual == null)
        {
            return;
        }

        TextureManager.ApplyTo( _texKeyVisual , assetName );
    }
}
