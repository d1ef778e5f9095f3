/*
 * Fires _holdCallback when a press on this object lasts kHoldCriteria without a release or
 * drag-out. UIEventTrigger events only set flags, which the state machine reads when Update ticks
 * it. A press moves Idle to Hold, and Hold returns to Idle on release, on drag-out or after
 * firing.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UIEventTrigger))]
public class UIHoldEventTrigger : MonoBehaviour
{
    enum State
    {
        Idle,
        Hold,
    };

    const float kHoldCriteria = 1.0f;

    public Action _holdCallback;

    private bool _onPress;
    private bool _onRelease;
    private bool _onDragHOverOut;

    private StateMachine<State> _statemachine = null;

    // タッチハンドラ初期化.
    private void Awake()
    {
        UIEventTrigger trigger = GetComponent<UIEventTrigger>();
        trigger.onPress.Add( new EventDelegate( OnPressCallback ) );
        trigger.onRelease.Add( new EventDelegate( OnReleaseCallback ) );
        trigger.onDragOut.Add( new EventDelegate( OnDragHoverOutCallback ) );

        _statemachine = new StateMachine<State>( State.Idle, "No Name" );
        _statemachine.Add( State.Idle, ST_Idle_Enter, ST_Idle );
        _statemachine.Add( State.Hold, ST_Hold_Enter, ST_Hold );
    }

    void Update()
    {
        _statemachine.Update();
    }

    private void ResetFlg()
    {   
        _onPress = false;
        _onRelease = false;
        _onDragHOverOut = false;
    }

    private void ST_Idle_Enter()
    {
        // Entering either state clears the flags, so events seen in the previous state cannot
        // trigger the next one.
        ResetFlg();
    }

    private void ST_Idle()
    {
        if( _onPress == true )
        {
            _statemachine.SetNextStateImmediate( State.Hold );
            return;
        }

    }

    private void ST_Hold_Enter()
    {
        ResetFlg();
    }

    private void ST_Hold()
    {
        if( _onRelease == true || _onDragHOverOut == true )
        {
            _statemachine.SetNextStateImmediate( State.Idle );
            return;
        }

        // Once the state machine's Time reaches the threshold, the callback fires and the state
        // returns to Idle; holding on does not fire it again without a new press.
        if( _statemachine.Time >= kHoldCriteria )
        {
            if( _holdCallback != null ) { _holdCallback(); }

            _statemachine.SetNextStateImmediate( State.Idle );
            return;
        }
    }

    private void OnPressCallback()
    {
        _onPress = true;
    }

    private void OnReleaseCallback()
    {
        _onRelease = true;
    }

    private void OnDragHoverOutCallback()
    {
        _onDragHOverOut = true;
    }
}
