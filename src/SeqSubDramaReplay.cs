/*
 * Replays a list of drama entries in order through a state machine advanced by UpdateOutside. For
 * each entry it fades to black, sets DataManager.drama, creates the drama window, waits for
 * character and background textures, and then plays the entry. If the entry has an ending drama,
 * it gets a second fade, load and play pass before the index moves on. The sequence ends after the
 * last entry. With forceStart false, the first load stops at WaitStart until DramaStart is called.
 * The title and historical-record states show a quest title and a year-and-place panel before
 * DramaFirst.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeqSubDramaReplay
{
	public struct InitDesc
	{
		public List<daDrama> _mstDramaList;
	}

	private enum State
	{
		None,
		FadeoutFirst,
		LoadResFirst,
		WaitStart,
		DramaFirst,
		FadeoutLast,
		LoadResLast,
		DramaLast,
		TitleEffect,
		HistoricalRecord,
		Wait,
		End
	}

	/// <summary>
	/// When true, DramaFirst hides the skip button.
	/// </summary>
	public bool isSearchDramaSimple { get; set; }

	private List<daDrama> _mstDramaList;

	private int _curDramaIdx;

	private StateMachine<State> _statemachine;

	private bool _forceStart;

	private PanelEventTitle _panelTitle;

	private PanelHistoricalRecord _panelHistoricalRecord;

	private GameObject _parent;

	private int _questId;

	private string _year;

	private string _place;

	private bool _showSkip = true;

	private bool _showLog = true;

	public SeqSubDramaReplay()
	{
		isSearchDramaSimple = false;
		_statemachine = new StateMachine<State>(State.None, ToString());
		_statemachine.Add(State.None);
		_statemachine.Add(State.FadeoutFirst, ST_FadeoutFH_Enter);
		_statemachine.Add(State.LoadResFirst, ST_LoadResFH_Enter, ST_LoadResFH);
		_statemachine.Add(State.WaitStart);
		_statemachine.Add(State.DramaFirst, ST_DramaFH_Enter, ST_DramaFH);
		_statemachine.Add(State.FadeoutLast, ST_FadeoutLastHalf_Enter);
		_statemachine.Add(State.LoadResLast, ST_LoadResLH_Enter, ST_LoadResLH);
		_statemachine.Add(State.DramaLast, ST_DramaLH_Enter, ST_DramaLH);
		_statemachine.Add(State.TitleEffect, ST_TitleEffect_Enter, ST_TitleEffect);
		_statemachine.Add(State.HistoricalRecord, ST_HistoricalRecord_Enter, ST_HistoricalRecord);
		_statemachine.Add(State.Wait);
		_statemachine.Add(State.End);
	}

	/// <summary>
	/// forceStart true fades before loading the first entry; false loads without a fade and parks
	/// at WaitStart. An empty list fails when LoadResFirst indexes entry 0.
	/// </summary>
	public void PlayDrama(List<daDrama> desc, bool forceStart = true)
	{
		_mstDramaList = desc;
		_forceStart = forceStart;
		_curDramaIdx = 0;
		if (_forceStart)
		{
			_statemachine.SetNextState(State.FadeoutFirst);
		}
		else
		{
			_statemachine.SetNextState(State.LoadResFirst);
		}
	}

	public bool IsEnd()
	{
		return _statemachine.CurrentState == State.End;
	}

	public void SetParent(GameObject parent)
	{
		_parent = parent;
	}

	public void SetQuestID(int questId)
	{
		_questId = questId;
	}

	public void UpdateOutside()
	{
		_statemachine.Update();
	}

	private void ResetFlg()
	{
	}

	/// <summary>
	/// Reads the year and place shown for the current drama index from the quest digest; each stays
	/// empty when its list is too short.
	/// </summary>
	private void SetYearAndPlace(int questId)
	{
		_year = string.Empty;
		_place = string.Empty;
		int curDramaIdx = _curDramaIdx;
		QuestDigest questDigest = DataManager.quest.findDigest(questId);
		if (curDramaIdx >= 0 && questDigest.disp_year_list != null)
		{
			if (curDramaIdx < questDigest.disp_year_list.Length)
			{
				_year = questDigest.disp_year_list[curDramaIdx];
			}
			if (curDramaIdx < questDigest.disp_place_list.Length)
			{
				_place = questDigest.disp_place_list[curDramaIdx];
			}
		}
	}

	/// <summary>
	/// Acts only once, and only after PlayDrama with forceStart false, because it sets the flag to
	/// true. It does not check the current state, so IsLoadFinished shows whether loading has
	/// reached WaitStart.
	/// </summary>
	public void DramaStart(bool showSkip, bool showLog)
	{
		if (!_forceStart)
		{
			_forceStart = true;
			_showSkip = showSkip;
			_showLog = showLog;
			_statemachine.SetNextStateImmediate(State.DramaFirst);
		}
	}

	public bool IsLoadFinished()
	{
		return _statemachine.CurrentState == State.WaitStart;
	}

	private void ST_FadeoutFH_Enter()
	{
		ResetFlg();
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
			_statemachine.SetNextState(State.LoadResFirst);
		}, FaderType.Black);
	}

	private void ST_LoadResFH_Enter()
	{
		ResetFlg();
		DataManager.drama = _mstDramaList[_curDramaIdx];
		DramaWindow.Create(0, false, _questId == 10045001);
	}

	/// <summary>
	/// Both texture sets must be ready; with forceStart false this stops at WaitStart instead of
	/// playing.
	/// </summary>
	private void ST_LoadResFH()
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		if (eventPlayer.IsCharaTexReady() && eventPlayer.IsBgTexReady())
		{
			if (_forceStart)
			{
				_statemachine.SetNextStateImmediate(State.DramaFirst);
			}
			else
			{
				_statemachine.SetNextStateImmediate(State.WaitStart);
			}
		}
	}

	/// <summary>
	/// Ends the pending fade, then builds the title panel under _parent if it is not already
	/// present, and fills it from the quest digest.
	/// </summary>
	private void ST_TitleEffect_Enter()
	{
		SequenceManager.FinishTransition();
		if (_panelTitle == null)
		{
			string path = "2D_WC/Prefab/Event/Panel_EventTitle";
			Object original = LoadUtil.ResourcesLoad(path);
			GameObject gameObject = NGUITools.AddChild(_parent, original as GameObject);
			_panelTitle = gameObject.GetComponent<PanelEventTitle>();
		}
		QuestDigest qd = DataManager.quest.findDigest(_questId);
		DispDramaTitle dispDramaTitle = new DispDramaTitle();
		dispDramaTitle._qd = qd;
		dispDramaTitle._episodeNum = GlobalUtil.CalcEpisodeNum(_questId, qd.type, out dispDramaTitle._unit, 0);
		_panelTitle.SetTitle(dispDramaTitle);
		_panelTitle.SetTime(qd);
		_panelTitle.SetKeyVisualTexture("opt_gdt_title_0006");
	}

	private void ST_TitleEffect()
	{
		if (!_panelTitle.IsTitleDone())
		{
			return;
		}
		// Moves to Wait at once, so the fade is not started again on later frames while it runs.
		_statemachine.SetNextStateImmediate(State.Wait);
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
			NGUITools.Destroy(_panelTitle.gameObject);
			_panelTitle = null;
			SetYearAndPlace(_questId);
			// The year-and-place panel is shown only when both strings are non-empty; otherwise
			// the drama starts directly.
			if (!_year.IsNullOrEmpty() && !_place.IsNullOrEmpty())
			{
				_statemachine.SetNextStateImmediate(State.HistoricalRecord);
			}
			else
			{
				_statemachine.SetNextStateImmediate(State.DramaFirst);
			}
		}, FaderType.Black);
	}

	private void ST_HistoricalRecord_Enter()
	{
		SequenceManager.FinishTransition();
		if (_panelHistoricalRecord == null)
		{
			GameObject original = LoadUtil.ResourcesLoad("2D_WC/Prefab/Event/Panel_EventPlace&AD") as GameObject;
			GameObject gameObject = GameObjectExtensions.InstantiateChild(OptionCommonInterface.instance.GetHistoricalRecordParent(), original, null);
			_panelHistoricalRecord = gameObject.GetComponent<PanelHistoricalRecord>();
		}
		// Puts the whole record parent on the DetailCard layer, so the panel draws with that
		// layer's camera.
		GameObjectExtensions.SetLayerRecursively(OptionCommonInterface.instance.GetHistoricalRecordParent(), LayerMask.NameToLayer("DetailCard"));
		_panelHistoricalRecord.StartAnimation(_year, _place);
		if (DramaWindow.IsRequiredPreExecutionCommand())
		{
			DramaWindow.PreExecuteCommand();
		}
	}

	private void ST_HistoricalRecord()
	{
		if (_panelHistoricalRecord.isDone)
		{
			NGUITools.Destroy(_panelHistoricalRecord.cachedGameObject);
			_panelHistoricalRecord = null;
			_statemachine.SetNextStateImmediate(State.DramaFirst);
		}
	}

	private void ST_DramaFH_Enter()
	{
		ResetFlg();
		SequenceManager.FinishTransition();
		if (isSearchDramaSimple)
		{
			_showSkip = false;
		}
		DramaWindow.StartEvent(_showSkip, _showLog, true);
	}

	/// <summary>
	/// After an entry ends, either its ending pass runs or the index moves on. Example with two
	/// entries and no endings: index 0 goes to 1 and fades again, then 1 goes to 2 and ends.
	/// </summary>
	private void ST_DramaFH()
	{
		if (!DramaWindow.IsDone())
		{
			return;
		}
		if (DataManager.drama.HasEndingDrama)
		{
			_statemachine.SetNextStateImmediate(State.FadeoutLast);
			return;
		}
		_curDramaIdx++;
		if (_curDramaIdx < _mstDramaList.Count)
		{
			_statemachine.SetNextStateImmediate(State.FadeoutFirst);
		}
		else
		{
			_statemachine.SetNextStateImmediate(State.End);
		}
	}

	private void ST_FadeoutLastHalf_Enter()
	{
		ResetFlg();
		SequenceManager.StartTransition(TransitionType.FadeWait, delegate
		{
			_statemachine.SetNextState(State.LoadResLast);
		}, FaderType.Black);
	}

	private void ST_LoadResLH_Enter()
	{
		ResetFlg();
		// The index has not moved, so the ending pass uses the same entry as the first pass.
		DataManager.drama = _mstDramaList[_curDramaIdx];
		DramaWindow.Create(0, true, false);
	}

	private void ST_LoadResLH()
	{
		EventPlayer eventPlayer = DramaWindow.GetEventPlayer();
		if (eventPlayer.IsCharaTexReady() && eventPlayer.IsBgTexReady())
		{
			_statemachine.SetNextStateImmediate(State.DramaLast);
		}
	}

	private void ST_DramaLH_Enter()
	{
		ResetFlg();
		SequenceManager.FinishTransition();
		DramaWindow.StartEvent(_showSkip, _showLog, true);
	}

	private void ST_DramaLH()
	{
		if (DramaWindow.IsDone())
		{
			_curDramaIdx++;
			// Same advance as after the first pass, so an entry plays its ending at most once
			// before the next entry.
			if (_curDramaIdx < _mstDramaList.Count)
			{
				_statemachine.SetNextStateImmediate(State.FadeoutFirst);
			}
			else
			{
				_statemachine.SetNextStateImmediate(State.End);
			}
		}
	}
}
