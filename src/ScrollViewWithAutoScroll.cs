/*
 * Drives a horizontally scrolling NGUI list in which element idx rests at local x = idx *
 * -_gridWidth. The owner must call UpdateOutside each frame, because nothing else advances the
 * Idle / ScrollManual / ScrollAuto state machine. Element and arrow taps set flags through
 * OnClickElem, and Idle turns a tap-scroll flag into a tweened scroll. ProcCenterImpl is the
 * common end point: it fires the center callbacks, moves focus between elements and updates the
 * arrow sprites.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[RequireComponent( typeof( UIScrollView ) )]
public class ScrollViewWithAutoScroll : BaseObject
{
    // ------------------------------------------
    // static
    // ------------------------------------------
    private const float kAutoScrollTime = 0.2f;

    // ------------------------------------------
    // enum
    // ------------------------------------------
    // ステート
    enum State
    {
        Idle = 0,   // 待機
        ScrollManual,       // スクロール(手動)
        ScrollAuto,         // スクロール(自動)

        End,
    };

    // ------------------------------------------
    // serialize variables
    // ------------------------------------------
    // 自動スクロールテーブル.
    [SerializeField] NGUITweenNumeric _twNumForAutoScroll;

    // 要素1つ分の幅.
    [SerializeField] int _gridWidth = 312;

    // 矢印左を表示するスプライト.
    [SerializeField] UISprite _spriteArrowL;

    // 矢印右を表示するスプライト.
    [SerializeField] UISprite _spriteArrowR;

    // ------------------------------------------
    // private variables
    // ------------------------------------------
    // 要素レイアウト.
    private List<IElem> _elemList = new List<IElem>();

    // 自動スクロールの移動先要素ID.
    private int _dstIdx = 0;

    // スクロールビューの真ん中に来ている要素ID(操作キャラを選択している時のみ変更される).
    protected int _selectedIdx = 0;

    // 現在スクロールビューの真ん中に来ている要素ID.
    protected int _focusIdx = -1;

    // ドラッグ開始フラグ.
    private bool _onDragStarted = false;

    // ドラッグ終了フラグ.
    private bool _onDragFinished = false;

    // クリック開始フラグ.(下スクロール).
    private bool _onClickScroll = false;

    // クリック開始フラグ.(操作キャラ選択).
    private bool _onClickChar = false;

    /// <summary>
    /// The UIScrollView on this object, fetched in Awake; RequireComponent guarantees it exists.
    /// </summary>
    private UIScrollView _dragPanel = null;

    // ステートマシン.
    private StateMachine<State> _stateMachine = null;

    // ------------------------------------------
    // public methods
    // ------------------------------------------
    public event Action<int> _eventCenterCallback;
    /// <summary>
    /// The getter is private, so outside code can only assign this callback and only ProcCenterImpl
    /// invokes it.
    /// </summary>
    public Action<int> _onCenterCallback { private get; set; }

    public bool IsSelected() { return _onClickChar; }
    public int GetSelectedIdx() { return _selectedIdx; }

    /// <summary>
    /// Clears the list and resets _focusIdx to -1, so ProcCenterImpl must not be reached before
    /// elements are added again.
    /// </summary>
    public void ClearElem()
    {
        _elemList.Clear();
        _focusIdx = -1;
    }

    public void AddElem( IElem elem )
    {
        elem.SetClickCallback( OnClickElem );
        _elemList.Add( elem );
    }

    public void ForceSelect( int idx )
    {
        if( _elemList.Count == 0 )
        {
            return;
        }

        // Empty lists and out-of-range indexes are ignored, so ProcCenterImpl below always
        // receives a valid index.
        if( idx < 0 || _elemList.Count <= idx )
        {
            return;
        }

        // Spring無効.
        _dragPanel.DisableSpring();

        // 選択.
        _selectedIdx = idx;

        // 移動.
        float cur_x = _dragPanel.transform.localPosition.x;
        // Example: idx 2 with the default width 312 gives dst_x -624; from cur_x -100 the panel
        // moves by -524.
        float dst_x = idx * -_gridWidth;
        float add_x = dst_x - cur_x;
        if( add_x != 0f )
        {
            _dragPanel.MoveRelative( new Vector3( add_x, 0, 0 ) );
        }

        // その他.
        ProcCenterImpl( idx );
    }

    // ------------------------------------------
    // protected methods
    // ------------------------------------------
    // [MonoBehaviour]初期化.
    virtual protected void Awake()
    {
        // ステートマシン初期化.
        _stateMachine = new StateMachine<State>( State.Idle, ToString() );
        _stateMachine.Add( State.Idle, ST_Idle_Enter, ST_Idle );
        _stateMachine.Add( State.ScrollManual, ST_ScrollManual_Enter, ST_ScrollManual );
        _stateMachine.Add( State.ScrollAuto, ST_Scroll_Enter, ST_Scroll, ST_Scroll_Exit );

        // ドラッグスクロール本体.
        _dragPanel = GetComponent<UIScrollView>();

        // 中央に来た時のコールバックを設定.
        UICenterOnChild center_on_child = GetComponentInChildren<UICenterOnChild>();
        // A UICenterOnChild must exist among the children, otherwise this line throws; its
        // onCenter reports which child object was centered.
        center_on_child.onCenter = OnCenter;
    }

    public void UpdateOutside()
    {
        // Without these per-frame calls, taps only set flags and no automatic scroll ever starts.
        _stateMachine.Update();
    }

// 内部
    virtual public void ResetFlg()
    {
        _onDragStarted = false;
        _onDragFinished = false;
        _onClickScroll = false;
        _onClickChar = false;
    }

    private void ST_Idle_Enter()
    {
        // 各種フラグをリセット.
        ResetFlg();
    }

    private void ST_Idle()
    {
        // A pending tap-scroll wins over a drag start when both are set in the same frame.
        if( _onClickScroll == true )
        {
            _stateMachine.SetNextStateImmediate( State.ScrollAuto );
            return;
        }

        if( _onDragStarted == true )
        {
            _stateMachine.SetNextStateImmediate( State.ScrollManual );
            return;
        }
    }

    private void ST_ScrollManual_Enter()
    {
        // 各種フラグをリセット.
        ResetFlg();
    }

    private void ST_ScrollManual()
    {
        if( _onDragFinished == true )
        {
            _stateMachine.SetNextStateImmediate( State.Idle );
            return;
        }
    }

    // スクロール(自動).
    private void ST_Scroll_Enter()
    {
        // 各種フラグをリセット.
        ResetFlg();

        // タッチ操作を無効化.
        MapCommonInterface.DisableTouch();

        // Spring無効.
        _dragPanel.DisableSpring();

        // パラメータをセット.
        _twNumForAutoScroll.from = (int)( _dragPanel.transform.localPosition.x );
        // The destination is the rest position of _dstIdx; e.g. index 3 with width 312 tweens
        // toward -936 over kAutoScrollTime.
        _twNumForAutoScroll.to = _dstIdx * -_gridWidth;
        _twNumForAutoScroll.duration = kAutoScrollTime;
        _twNumForAutoScroll.ResetToBeginning();

        // 自動移動を開始.
        _twNumForAutoScroll.PlayForward();
    }

    private void ST_Scroll_Exit()
    {
        // タッチ操作を有効化.
        MapCommonInterface.EnableTouch();
    }

    private void ST_Scroll()
    {
        float cur_x = _dragPanel.transform.localPosition.x;
        float dst_x = _twNumForAutoScroll.to;
        // The tween value is the target x for this frame, and the panel is moved by the gap
        // between that and its current x.
        float now_x = _twNumForAutoScroll.value;

        // On completion the panel is snapped to the exact destination so per-frame moves leave no
        // offset, then focus is updated; leaving ScrollAuto runs ST_Scroll_Exit, which restores
        // touch.
        if( _twNumForAutoScroll.tweenFactor >= 1f )
        {
            // 最終調整.
            float add_x = dst_x - cur_x;
            if( add_x != 0f )
            {
                _dragPanel.MoveRelative( new Vector3( add_x, 0, 0 ) );
            }

            // その他.
            ProcCenterImpl( _dstIdx );

            // 終了.
            _stateMachine.SetNextStateImmediate( State.Idle );
        }
        else
        {
            float add_x = now_x - cur_x;
            _dragPanel.MoveRelative( new Vector3( add_x, 0, 0 ) );
        }
    }

    // *--------------------------------
    // コールバック.
    // *--------------------------------
    private void OnClickElem( int idx )
    {
        // A tap on any element other than the focused one only requests an auto scroll to it; a
        // tap on the focused element marks it selected without moving.
        if( idx != _focusIdx )
        {
            _dstIdx = idx;
            _onClickScroll = true;

        }
        else
        {
            _onClickChar = true;
            _selectedIdx = idx;
        }
    }

    private void OnCenter( GameObject obj )
    {
        // オブジェクト名から番号を変換.
        int idx = int.Parse( obj.name );
        // Child objects must be named with their decimal index, as int.Parse throws otherwise;
        // indexes past the list end are ignored.
        if( idx < _elemList.Count )
        {
            ProcCenterImpl( idx );
        }
    }

    // *--------------------------------
    // ユーティリティ.
    // *--------------------------------
    virtual protected void ProcCenterImpl( int newIdx )
    {
        // コールバック.
        if( _onCenterCallback != null ) { _onCenterCallback( newIdx ); }
        // Both callbacks fire on every call, even when newIdx is already focused; only the focus
        // and arrow updates below are skipped then.
        if( _eventCenterCallback != null) { _eventCenterCallback( newIdx ); }

        if( _focusIdx == newIdx )
        {
            return;
        }

        // フォーカス解除.
        if( 0 <= _focusIdx && _focusIdx < _elemList.Count )
        {
            // The bounds check covers the initial -1 set by ClearElem and a list that has shrunk
            // since the last focus.
            _elemList[ _focusIdx ].SetFocus( false );
        }

        // フォーカス設定.
        _elemList[ newIdx ].SetFocus( true );
        _focusIdx = newIdx;

        // 矢印がある時は表示を更新.
        if( _elemList.Count <= 1 )
        {
            // With zero or one element both arrows hide; at index 0 only the right shows; at the
            // last index only the left; elsewhere both. E.g. three elements focused at 2 show only
            // the left arrow.
            WidgetUtil.SafeEnableWidget( _spriteArrowL, false );
            WidgetUtil.SafeEnableWidget( _spriteArrowR, false );
        }
        else if( _focusIdx == 0 )
        {
            WidgetUtil.SafeEnableWidget( _spriteArrowL, false );
            WidgetUtil.SafeEnableWidget( _spriteArrowR, true );
        }
        else if( _focusIdx == ( _elemList.Count - 1 ) )
        {
            WidgetUtil.SafeEnableWidget( _spriteArrowL, true );
            WidgetUtil.SafeEnableWidget( _spriteArrowR, false );
        }
        else
        {
            WidgetUtil.SafeEnableWidget( _spriteArrowL, true );
            WidgetUtil.SafeEnableWidget( _spriteArrowR, true );
        }
    }

    // 矢印(左)のタップ時.
    public void OnClickArrowL()
    {
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

        // The arrows reuse OnClickElem with a neighbour index; since it differs from _focusIdx, it
        // always takes the auto-scroll branch.
        if( _focusIdx == 0 ) { return; }
        int tgtIndex = _focusIdx - 1;

        OnClickElem( tgtIndex );
    }

    // 矢印(右)のタップ時.
    public void OnClickArrowR()
    {
        Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );

        if( _focusIdx == ( _elemList.Count - 1 ) ) { return; }
        int tgtIndex = _focusIdx + 1;

        OnClickElem( tgtIndex );
    }

    public interface IElem
    {
        /// <summary>
        /// AddElem passes OnClickElem here; the int the element reports back is used as its index
        /// into the element list.
        /// </summary>
        void SetClickCallback( Action<int> a );
        void SetFocus( bool b );
    }
}
