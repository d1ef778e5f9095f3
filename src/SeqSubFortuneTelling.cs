/*
 * Runs a fortune-telling sub-sequence as a state machine that the caller advances by calling
 * UpdateOutside each frame and polls with IsDone. Play starts one of two branches. If _open is
 * false, a condition-warning panel is shown that can only close. If _open is true, a yes/no panel
 * is shown; Yes sends a server request whose callback stores the result code and reward, then
 * leads either to an error window or to loading, playing and fading out a drama, then showing the
 * reward. Each exit path ends in Done, which fires _doneClbk. Panels created on a state's entry
 * are destroyed by that state's exit handler.
 */
using UnityEngine;

public class SeqSubFortuneTelling
{
	/// <summary>
	/// Settings passed to Play. _goNull is the parent for every panel created here, and each
	/// callback is null-checked before use, so all three may be left unset.
	/// </summary>
	public struct InitDesc
	{
		public GameObject _goNull;
		public bool _open;
		public System.Action _doneClbk;
		public System.Action<bool> _visibleClbk;
		public System.Action _refreshBtnClbk;
	}

	private enum State
	{
		None,
		WarningDisable,
		Confirm,
		HttpFortuneTelling,
		HttpFail,
		LoadRes,
		Drama,
		FadeAfterDrama,
		Result,
		Done,
	}

	/// <summary>
	/// Set by the confirm panel's callback and polled by ST_Confirm. ResetFlg clears them on every
	/// state entry, so a click from an earlier state cannot carry over.
	/// </summary>
	private bool _onClickYes = false;
	private bool _onClickNo = false;
	
	private StateMachine<State> _statemachine = null;

	private ChainQuestConditionNormal				_questConditionNormal = null;
	
	/// <summary>
	/// Written by the request callback. A non-OK _resultCode selects the error text, and a null
	/// _reward skips the reward panel.
	/// </summary>
	private DP_RESULT								_resultCode = DP_RESULT.OK;
	private ItemDetail								_reward = null;
	private PanelGetItem							_efGetItem = null;
	private SearchConfirmFortuneTelling				_confirmFortuneTelling = null;

	private InitDesc								_initdesc;

	public SeqSubFortuneTelling()
	{
		// The machine starts in None, which has no handlers, so nothing runs until Play. States
		// registered without an update handler act only on entry and advance from a callback; Done
		// has no handler after entry, so it is terminal.
		_statemachine = new StateMachine<State>(State.None, "SeqSubFortuneTelling");
		_statemachine.Add(State.WarningDisable, ST_WarningDisable_Enter, ST_WarningDisable, ST_WarningDisable_Exit);
		_statemachine.Add(State.Confirm, ST_Confirm_Enter, ST_Confirm, ST_Confirm_Exit);
		_statemachine.Add(State.HttpFortuneTelling, ST_HttpFortuneTelling_Enter);
		_statemachine.Add(State.HttpFail, ST_HttpFail_Enter);
		_statemachine.Add(State.LoadRes, ST_LoadRes_Enter, ST_LoadRes);
		_statemachine.Add(State.Drama, ST_Drama_Enter, ST_Drama);
		_statemachine.Add(State.FadeAfterDrama, ST_FadeAfterDrama_Enter);
		_statemachine.Add(State.Result, ST_ResultOpen_Enter, ST_ResultOpen, ST_ResultOpen_Exit);
		_statemachine.Add(State.Done, ST_Done_Enter);
	}
	
	/// <summary>
	/// Parallel to s_clearArr: they are passed together to Refersh as one condition, marked not
	/// cleared.
	/// </summary>
	static readonly QDCondition[] s_condArr = new QDCondition[]
	{
		new QDCondition() { id = 11, type = QDCondition.Type.live_chara, }
	};
	
	static readonly bool[] s_clearArr = new bool[]
	{
		false,
	};

	public void Play(InitDesc initdesc)
	{
		_initdesc = initdesc;

		State nextState = State.WarningDisable;
		// For example, _open true goes to Confirm, and _open false goes to WarningDisable, which
		// never sends a request.
		if(initdesc._open == true)
		{
			nextState = State.Confirm;
		}

		_statemachine.SetNextState(nextState);
	}

	public void Delete()
	{
		// Clears the same drama state as the post-fade callback. It neither changes the state
		// machine nor destroys panels.
		DataManager.drama = null;
		DramaWindow.Hide();
	}
	
	public bool IsDone()
	{
		return _statemachine.CurrentState == State.Done;
	}
	
	public void UpdateOutside()
	{
		_statemachine.Update();
	}


	#region Function
	

	private void ResetFlg()
	{
		_onClickYes = false;
		_onClickNo = false;
	}

	/// <summary>
	/// ランダム再生.
	/// </summary>
	private void PlayRandomeVoice()
	{
		string[] candidateList = new string[]
		{
			"VOICE_0011_greeting_3",
			"VOICE_0011_advise_2",
			"VOICE_0011_greeting_5",
		};

		Sound.Voice.StopAll();
		// The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2. Adding a
		// candidate also requires raising the 3.
		Sound.Voice.PlayVoice(candidateList[Random.Range(0, 3)]);
	}

	#endregion // Function



	#region State

	/// <summary> 開始 </summary>
	private void ST_WarningDisable_Enter()
	{
		this.ResetFlg();

		string path = "2D_WC/Prefab/Map/ChainStory/ChainQuestConditionNormal";
		_questConditionNormal = WidgetUtil.Create<ChainQuestConditionNormal>(path, _initdesc._goNull);
		var panel = _questConditionNormal.GetComponent<UIPanel>();
		panel.depth = 31;

		_questConditionNormal.Refersh(s_condArr, s_clearArr);
	}
	
	/// <summary> 終了 </summary>
	private void ST_WarningDisable_Exit()
	{
		WcUtil.SafeDestroyGameObject<ChainQuestConditionNormal>(ref _questConditionNormal);
	}

	private void ST_WarningDisable()
	{
		// The Android back button and the close button both end the sequence at Done with no
		// request sent.
		if(SequenceManager.IsAndroidBack(false) == true)
		{
			// Androidの戻るボタンを無効化
			SequenceManager.SetAndroidBack(false);
			_statemachine.SetNextStateImmediate(State.Done);
			return;
		}

		if(_questConditionNormal.IsClickedClose() == true)
		{
			_statemachine.SetNextStateImmediate(State.Done);
			return;
		}

	}

	/// <summary> 開始 </summary>
	private void  ST_Confirm_Enter()
	{
		this.ResetFlg();
		
		_confirmFortuneTelling = WidgetUtil.Create<SearchConfirmFortuneTelling>("2D_WC/Prefab/Map/Search/Panel_Fortune_Select", _initdesc._goNull);
		
		int groupID = DataManager.user.player.searchNow;
		// The callback only sets flags. ST_Confirm acts on them in a later update, checking Yes
		// before No.
		_confirmFortuneTelling.InitAndBringin(delegate(bool ret)
		{
			// YesかNo.
			if(ret == true)
			{
				_onClickYes = true;
			}
			else
			{
				_onClickNo = true;
			}
			
		}, groupID);
	}

	/// <summary> 終了 </summary>
	private void ST_Confirm_Exit()
	{
		WcUtil.SafeDestroyGameObject<SearchConfirmFortuneTelling>(ref _confirmFortuneTelling);
	}

	private void ST_Confirm()
	{
		if(_onClickYes == true)
		{
			_statemachine.SetNextStateImmediate(State.HttpFortuneTelling);
			return;
		}

		if(_onClickNo == true)
		{
			_statemachine.SetNextStateImmediate(State.Done);
			return;
		}
	}
	
	/// <summary> 通信 </summary>
	private void ST_HttpFortuneTelling_Enter()
	{
		this.ResetFlg();

		System.Action<DP_RESULT, ItemDetail> callbackResult = (DP_RESULT res, ItemDetail reward) =>
		{
			if(this == null)
			{
				return;
			}

			_resultCode = res;
			_reward = reward;

			// Any code other than OK goes to HttpFail, which ends at Done after the error window
			// closes.
			if(res == DP_RESULT.OK)
			{
				// ロードへ.
				_statemachine.SetNextState(State.LoadRes);
			}
			else
			{
				// リトライ.
				_statemachine.SetNextState(State.HttpFail);
			}

		};
		
		DataManager.accessor.FortuneNormal(callbackResult);
	}

	
	/// <summary> 通信失敗 </summary>
	private void ST_HttpFail_Enter()
	{
		this.ResetFlg();

		Message.Error errorText = Message.Error.Unknown;
		// Only the stamina error gets its own message; every other failure shows Unknown.
		if(_resultCode == DP_RESULT.ERR_USER_NOT_ENOUGH_STAMINA)
		{
			errorText = Message.Error.SearchLackofTicket;
		}

		SystemWindow.SetErrorWindow(delegate(bool r)
        {
			if(this == null)
			{
				return;
			}

			_statemachine.SetNextState(State.Done);

        }, Message.Get(errorText), "OK");
	}
	
	/// <summary> 開始 </summary>
	private void ST_LoadRes_Enter()
	{
		this.ResetFlg();
		
		// 立ち絵差分なし.
		System.Int32 subID = 0;
		// 通常背景(クリアしていない).
		System.Boolean clearFlag = false;

		DramaWindow.Create(subID, clearFlag, false);//発言者Noneのときの対策
	}

	/// <summary> ロード到着待ち </summary>
	private void ST_LoadRes()
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		// With no event player there is nothing to wait for, so the drama starts at once.
		// Otherwise the character and background textures must both be ready.
		if(eventPlayer == null)
		{
			_statemachine.SetNextStateImmediate(State.Drama);
			return;
		}

		if(eventPlayer.IsCharaTexReady() == true &&
		   eventPlayer.IsBgTexReady() == true )
		{
			_statemachine.SetNextStateImmediate(State.Drama);
		}
	}

	
	/// <summary> 開始 </summary>
	private void ST_Drama_Enter()
	{
		this.ResetFlg();

		{
			if(_initdesc._visibleClbk != null)
			{
				// Hides the caller's UI during the drama; the fade callback passes true to restore
				// it.
				_initdesc._visibleClbk(false);
			}

			if(_initdesc._refreshBtnClbk != null)
			{
				_initdesc._refreshBtnClbk();
			}
			
			bool visibleBattleButton = true;
			bool visibleBattleSkipButton = true;
			bool visibleTitelButton = true;
			DramaWindow.StartEvent(visibleBattleButton, visibleBattleSkipButton, visibleTitelButton);
		}
	}

	/// <summary> ドラマ完了待ち </summary>
	private void ST_Drama()
	{
		// ドラマシーン完了.
		if(DramaWindow.IsDone() == true)
		{
			// フェード後へ.
			_statemachine.SetNextStateImmediate(State.FadeAfterDrama);
		}
	}


	/// <summary> ドラマ終了後フェード </summary>
	private void ST_FadeAfterDrama_Enter()
	{
		this.ResetFlg();
		
		// The callback moves to Result. Entering Result calls FinishTransition, which closes this
		// transition even when there is no reward.
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate()
		                                {
			if(_initdesc._visibleClbk != null)
			{
				_initdesc._visibleClbk(true);
			}
			
			// ドラマ表示完了
			DataManager.drama = null;
			DramaWindow.Hide();

			// 次へ.
			_statemachine.SetNextState(State.Result);
			
			// BGM再開.
			Sound.BGM.Play("BGM_FIELD_02", 0.0f);
		},
		FaderType.Black);
	}

	/// <summary> 開始 </summary>
	private void ST_ResultOpen_Enter()
	{
		this.ResetFlg();

		SequenceManager.FinishTransition();

		// With no reward, the transition is already finished and the sequence goes straight to
		// Done.
		if(_reward == null)
		{
			_statemachine.SetNextStateImmediate(State.Done);
			return;
		}

		{
			PanelGetItem efGetItem = PanelGetItem.Create(_initdesc._goNull);
			_efGetItem = efGetItem;
			_efGetItem.SetDepth(50);
			
			_efGetItem.Refresh(_reward, PanelGetItem.MsgType.FortuneTelling, /*isRepeat=*/false);
			_efGetItem.PlayEffect();
			
			// セリフランダム再生.
			this.PlayRandomeVoice();
			
			MapCommonInterface.VisibleUI(false, false, false);
		}
	}

	/// <summary> 終了 </summary>
	private void ST_ResultOpen_Exit()
	{
		WcUtil.SafeDestroyGameObject<PanelGetItem>(ref _efGetItem);
	}

	/// <summary> 演出完了待ち </summary>
	private void ST_ResultOpen()
	{
		// リアクション完了.
		if(_efGetItem.IsEffectEnd() == true)
		{
			_statemachine.SetNextStateImmediate(State.Done);
		}
	}

	/// <summary> 開始 </summary>
	private void ST_Done_Enter()
	{
		this.ResetFlg();

		// IsDone reports true from here on, because Done has no update handler that leaves it.
		if(_initdesc._doneClbk != null)
		{
			_initdesc._doneClbk();
		}
	}

	#endregion // State
}
