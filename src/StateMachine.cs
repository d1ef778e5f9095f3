/*
 * Runs enum-keyed states built from enter, update and exit callbacks, and tracks how long and for
 * how many frames the current state has run. StateMachine<T> defers a requested change:
 * SetNextState records the key and raises a flag, and the next Update runs Exit, resets the
 * timers, runs Enter and then the new state's Update. StateMachineWithTransition<T> switches
 * inside the setter call, and the caller drives it through Transition and Update each frame. The
 * step-to-next and name-based setters and the debug lists use Enum methods that throw
 * ArgumentException when T is not an enum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

#region BaseClass
public abstract class StateMachineBase
{
    public string Name;
    protected float _time;
    protected float _prevTime = -1;
    protected int _count;
    public float Time { get { return _time; } }
    public int Count { get { return _count; } }
    public abstract void SetNextState(string keyName);
    public abstract int DebugGetCurrentStateIndex();
    public abstract string[] DebugGetStateList();

    /// <summary>
    /// True only on the one Update where _time crosses time; with time 1.0, _prevTime 0.98 and
    /// _time 1.01 it is true, and on the next frame _prevTime is 1.01, so it is false. Because
    /// _prevTime is -1 right after entry, IsTimeOver(0) holds on the entering frame.
    /// </summary>
    public bool IsTimeOver(float time) {
        return (_time >= time && _prevTime < time);
    }
}
#endregion

#region StateMachine
public class StateMachine<T> : StateMachineBase
    where T : IConvertible
{
    public class State
    {
        private readonly Action _enter;
        private readonly Action _update;
        private readonly Action _exit;

        public State(Action enter = null, Action update = null, Action exit = null)
        {
            // Null callbacks become empty lambdas, so Enter, Update and Exit can be called without
            // null checks.
            _enter = enter ?? (() => { });
            _update = update ?? (() => { });
            _exit = exit ?? (() => { });
        }

        public void Enter() { _enter(); }
        public void Update() { _update(); }
        public void Exit() { _exit(); }
    }

    State _currentState;
    T _currentKey;
    T _nextKey;
    Dictionary<T, State> _stateTable = new Dictionary<T, State>();
    /// <summary>
    /// Starts true so that the first Update enters the firstKey state and runs its Enter, even
    /// though no transition was requested.
    /// </summary>
    bool _isNext = true;




    public StateMachine(T firstKey, string name = "No Name")
    {
        Name = name;
        _currentKey = firstKey;
        _nextKey = firstKey;
    }

    public T CurrentState { get { return _currentKey; } }

    public void Add(T key, Action enter = null, Action update = null, Action exit = null)
    {
        // Dictionary.Add throws ArgumentException when the key is already registered.
        _stateTable.Add(key, new State(enter, update, exit));
    }

    public void SetNextState()
    {
        // ToInt32 gives the enum's underlying number, and the state one above it is requested:
        // from value 2, ToObject builds 3. ToObject does not check that 3 is a declared member,
        // and a key with no table entry leaves the machine with no current state.
        int nextIndex = _currentKey.ToInt32(null);
        nextIndex += 1;
        T nextKey = (T)System.Enum.ToObject(typeof(T), nextIndex);
        SetNextState(nextKey);
    }

    public void SetNextState(T key)
    {
        // Asking for the current key is ignored, so a state cannot restart itself this way;
        // several requests in one frame overwrite _nextKey, and the last one wins.
        if (!_currentKey.Equals(key))
        {
            _nextKey = key;
            _isNext = true;
        }
    }


    public override void SetNextState(string keyName)
    {
        // The parse is case-sensitive and throws ArgumentException for a name that T does not
        // declare.
        T next = (T)Enum.Parse(typeof(T), keyName, false);
        SetNextState(next);
    }


    public void SetNextStateImmediate(T key)
    {
        if (!_currentKey.Equals(key))
        {
            _nextKey = key;
            // Clearing the flag drops any deferred request, so the next Update does not switch
            // again.
            _isNext = false;

            // Exit
            if (_currentState != null)
            {
                _currentState.Exit();
            }

            // Enter
            _time = 0;
            _prevTime = -1;
            _count = 0;
            _currentKey = _nextKey;

            // A key with no registered state leaves _currentState null, and Update then does
            // nothing until another transition.
            if (_stateTable.ContainsKey(_nextKey))
            {
                _currentState = _stateTable[_nextKey];
                _currentState.Enter();
            } else
            {
                _currentState = null;
            }
            
        }
    }

    public void SetNextStateImmediate()
    {
        int nextIndex = _currentKey.ToInt32(null);
        nextIndex += 1;
        T nextKey = (T)System.Enum.ToObject(typeof(T), nextIndex);
        SetNextStateImmediate(nextKey);
    }



    public void Update()
    {
        // On the entering frame, Enter and then the new state's Update both run, but Count and
        // Time are not advanced, so that first Update sees Count 0 and Time 0.
        bool isEnter = _isNext;
        if (isEnter)
        {
            _isNext = false;

            // Exit
            if (_currentState != null)
            {
                _currentState.Exit();
            }

            // Enter
            _time = 0;
            _prevTime = -1;
            _count = 0;
            _currentKey = _nextKey;

            if (_stateTable.ContainsKey(_nextKey))
            {
                _currentState = _stateTable[_nextKey];
                _currentState.Enter();
            }
            else
            {
                _currentState = null;
            }
            
        }

        if (_currentState != null)
        {
            // Enterはカウントしない
            if (!isEnter)
            {
                _count += 1;

                //Time
                _prevTime = _time;
                _time += UnityEngine.Time.deltaTime;
            }

            _currentState.Update();
        }
    }

    public override int DebugGetCurrentStateIndex()
    {
        return _currentKey.ToInt32(null);
    }

    public override string[] DebugGetStateList()
    {
        // The array is sized by the count of declared names and filled in the order GetValues
        // returns them, holding each member's name.
        int length = System.Enum.GetNames(typeof(T)).Length;
        string[] strList = new string[length];

        int strIndex = 0;
        foreach (T item in System.Enum.GetValues(typeof(T)))
        {
            strList[strIndex] = item.ToString();
            strIndex += 1;
        }

        return strList;
    }
}
#endregion


#region StateMachineWithTransition
/// <summary>
/// Unlike StateMachine&lt;T&gt;, a change takes effect inside the setter call; Transition is a
/// separate hook the caller runs each frame, apart from Update.
/// </summary>
public class StateMachineWithTransition<T> : StateMachineBase
	where T : IConvertible
{
	public class State
	{
		private readonly Action _enter;
		private readonly Action _transition;
		private readonly Action _update;
		private readonly Action _exit;

		public State(Action enter = null, Action transition = null, Action update = null, Action exit = null)
		{
			_enter = enter ?? (() => { });
			_transition = transition ?? (() => { });
			_update = update ?? (() => { });
			_exit = exit ?? (() => { });
		}

		public void Enter() { _enter(); }
		public void Transition() { _transition(); }
		public void Update() { _update(); }
		public void Exit() { _exit(); }
	}

	State _currentState;
	T _currentKey;
	T _oldKey;
	
	Dictionary<T, State> _stateTable = new Dictionary<T, State>();




	public StateMachineWithTransition(T firstKey, string name = "No Name")
	{
		Name = name;
		_currentKey = firstKey;
		_oldKey = firstKey;
	}
	
	public T CurrentState { get { return _currentKey; } }
	public T OldState { get { return _oldKey; } }
	
	
	public void Add(T key, Action enter=null, Action transition=null, Action update = null, Action exit = null)
	{
		_stateTable.Add(key, new State(enter, transition, update, exit));
	}
	
	public void SetNextState()
	{
		int nextIndex = _currentKey.ToInt32(null);
		nextIndex += 1;
		T nextKey = (T)System.Enum.ToObject(typeof(T), nextIndex);
		SetNextState(nextKey);
	}
	
	/// <summary>
	/// Skips the equality check, so passing the current key runs its Exit and Enter again and sets
	/// OldState to that same key.
	/// </summary>
	public void ForceSetNextState(T key)
	{
		SetNextStateImpl(key);
	}
	
	public void SetNextState(T key)
	{
		if (!_currentKey.Equals(key))
		{
			SetNextStateImpl(key);
		}
	}

	void SetNextStateImpl(T key)
	{
		// Exit
		if (_currentState != null)
		{
			_currentState.Exit();
		}
		
		// Enter
		_time = 0;
		_count = 0;
		
		// OldState keeps the key being left, so it is readable from the new state's Enter.
		_oldKey = _currentKey;
		_currentKey = key;
		
		if (_stateTable.ContainsKey(key))
		{
			_currentState = _stateTable[key];
			_currentState.Enter();
		} else
		{
			_currentState = null;
		}
	}


	public override void SetNextState(string keyName)
	{
		T next = (T)Enum.Parse(typeof(T), keyName, false);
		SetNextState(next);
	}
	
	
	/// <summary>
	/// With no current state (right after construction, or after an unregistered key), this enters
	/// _currentKey's state instead, running its Enter but not its Transition in this call.
	/// </summary>
	public void Transition()
	{
		if (_currentState != null)
		{
			_currentState.Transition();
		}
		else
		{
			SetNextStateImpl(_currentKey);
		}
	}
	
	
	
	public void Update()
	{
		// Nothing runs until a state has been entered; there is no entering-frame exclusion here,
		// so the first Update already makes Count 1.
		if (_currentState != null)
		{
			_count += 1;
			_prevTime = _time;
			_time += UnityEngine.Time.deltaTime;
			_currentState.Update();
		}
	}
	
	public override int DebugGetCurrentStateIndex()
	{
		return _currentKey.ToInt32(null);
	}

	public override string[] DebugGetStateList()
	{
		int length = System.Enum.GetNames(typeof(T)).Length;
		string[] strList = new string[length];

		int strIndex = 0;
		foreach(T item in System.Enum.GetValues(typeof(T)))
		{
			strList[strIndex] = item.ToString();
			strIndex += 1;
		}

		return strList;
	}
}
#endregion
