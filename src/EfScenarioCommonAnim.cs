/*
 * Wraps the Animation on the same object so a scenario effect can be skipped or polled for
 * completion; Awake caches the component, runs the subclass hook AwakeImpl, then plays a sound.
 */
using UnityEngine;

public class EfScenarioCommonAnim : BaseObject
{
    protected Animation _animCtr = null;

    // スキップ.
    public void Skip()
    {
        bool end = true;
        foreach( AnimationState anim in _animCtr )
        {
            if( _animCtr.IsPlaying( anim.name ) )
            {
                // Jumps the first playing clip to its end; only a call that finds nothing playing
                // disables the Animation.
                _animCtr[ anim.name ].time = ( _animCtr.GetClip( anim.name ).length );
                end = false;
                break;
            }
        }

        // 全アニメーション終了.
        if( end == true )
        {
            _animCtr.enabled = false;
        }
    }

    // 終了.
    public bool IsEndAnim()
    {
        // 未取得ならここで取得する.
        if( _animCtr == null )
            _animCtr = GetComponent< Animation >();

        if( _animCtr.enabled == false )
        {
            return true;
        }
        return ! _animCtr.isPlaying;
    }

    private void Awake()
    {
        _animCtr = GetComponent< Animation >();

        AwakeImpl();

        Sound.SE.PlaySE( "SE_QUEST_CLEAR_NEXT_PANEL" );
    }

    protected virtual void AwakeImpl()
    {

    }
}
