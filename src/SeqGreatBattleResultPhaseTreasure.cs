/*
 * Opens treasure chests on the result screen in pages of ten. A state machine creates one chest
 * per treasure item and waits until all have loaded. It then animates each page at positions from
 * a child layout and waits a second after the animations end. Finally it destroys the page and
 * moves on, calling Finish on the model when none remain. Screen taps set a skip flag.
 */
using System;
using System.Linq;
using UnityEngine;

public class SeqGreatBattleResultPhaseTreasure : SeqGreatBattleResultPhase
{
	enum State
	{
		LoadWait,
		OpenTreasure,
		NextTreasure,
		Done,
	}

	private StateMachine<State> _stateMachine;

	private ItemTreasureBox[] _allTreasures;
	private ItemTreasureBox[] _curTreasures;

	private float _counter;
    private int _curIndex;

    private bool    isSkip;                  //演出スキップ

	// Use this for initialization
	void Start()
	{
		_stateMachine = new StateMachine<State>(State.Done, "No Name");
		_stateMachine.Add(State.LoadWait, EnterLoadWait, UpdateLoadWait);
		_stateMachine.Add(State.OpenTreasure, EnterOpenTreasure, UpdateOpenTreasure);
		_stateMachine.Add(State.NextTreasure, EnterNextTreasure);
		_stateMachine.Add(State.Done, EnterDone);

		_stateMachine.SetNextStateImmediate(State.LoadWait);
	}
	
	// Update is called once per frame
	void Update()
	{
		_stateMachine.Update();
	}

	private void EnterLoadWait()
	{
		var data = GetModel().GetData();
		int n = data.treasure.Length;

		_allTreasures = new ItemTreasureBox[n];

		for (int i = 0; i < n; i++)
		{
			var chest = ItemTreasureBox.Create(cachedGameObject);
			_allTreasures[i] = chest;
			chest.Initialize(data.treasure[i], false);
		}
	}

	private void UpdateLoadWait()
	{
		// All is true for an empty array, so zero treasures pass this check on the first update.
		if (_allTreasures.All(x => x.IsLoadDone()))
		{
			_curIndex = 0;
            isSkip    = false;
			_stateMachine.SetNextState();
		}
	}

	private void EnterOpenTreasure()
	{
		_curTreasures = _allTreasures.Skip(_curIndex).Take(10).ToArray();

		var live = _curTreasures.Length;

		// The first page uses the layout named after its chest count, such as Null4 for four
		// chests; later pages always use Null10, even with fewer chests.
		var nullObjs = cachedTransform.FindChild("Null" + ((_curIndex <= 0) ? live : 10));

		for (int i = 0; i < live; i++)
		{
			var chArr = _curTreasures[i].transform;
			var nlObj = nullObjs.FindChild((i + 1).ToString());

			chArr.position   = nlObj.position;
			chArr.localScale = nlObj.localScale;
			// Chests start 0.15 seconds apart, so the tenth begins after 1.35 seconds.
			_curTreasures[i].StartAnimation(0.15f * i);
		}

		_counter = 1.0f;
	}

	private void UpdateOpenTreasure()
	{
		if (_curTreasures.All(x => x.IsAnimationEnd()))
		{
			// A tap once every chest has opened skips the one-second pause before the next page.
			if(isSkip)//演出スキップならこのまま演出終了
			{
				_counter = 0f;
                isSkip   = false;
			}
            _counter -= Time.deltaTime;
            if(_counter <= 0f) _stateMachine.SetNextState();
		}
        else
        {
            //演出スキップ
            if(isSkip)
            {
                foreach (var item_chest in _curTreasures)
                {
                    item_chest.SkipAnimation();
                }

                // Cleared after one use, so skipping the pause as well takes another tap.
                isSkip   = false;        //1回のみ
            }
        }
	}

	private void EnterNextTreasure()
	{
		for(int i = 0; i < _curTreasures.Length; i++)
		{
			UnityEngine.Object.Destroy(_curTreasures[i].cachedGameObject);
		}

		// With 23 treasures, pages start at 0, 10 and 20, and reaching 30 moves on to Done.
		_curIndex += 10;
		if (_curIndex < _allTreasures.Length)
		{
			_stateMachine.SetNextState(State.OpenTreasure);
		}
		else
		{
			_stateMachine.SetNextState();
		}
    
	}

	private void EnterDone()
	{
		GetModel().Finish();
	}

    /// <summary>
    /// タップイベント
    /// </summary>
    public override void OnScreenClicked()
    {
        isSkip = true;
    }
}
