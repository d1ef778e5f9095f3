/*
 * Abstract base for map sub-sequences, identified by _type. The owner sets the two callbacks, and
 * subclasses leave the map through ChangeSequence. ChangeSequence stops this object's coroutines
 * before passing a scene name or a transition description to the callback. Initialize and
 * InitialEffect invoke their callback at once unless overridden.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public abstract class _BaseSeqSubMap : BaseObject
{
	public enum Type
	{
		ChainStory,
		DailyBattle,
		Home,
		Past,
		Raid,
		Search,
		Subjugation,
		TimeDrive,
		GreatBattle,
		RaidBook
	}

	public abstract Type _type { get; }

	public Action<string, TransitionType> _onChangeSeqCallback { private get; set; }

	public Action<MapTransitionDesc> _onTransitionCallback { private get; set; }

	public virtual void Initialize(Action doneCllback)
	{
		doneCllback();
	}

	public virtual void InitialEffect(Action callback)
	{
		callback();
	}

	public virtual void PreDestroy()
	{
	}

	public abstract bool IsNeedEffect();

	public abstract void UpdateOutside();

	protected void ChangeSequence(MapTransitionDesc desc)
	{
		// Stopping coroutines first keeps this sub-map's running routines from acting after the
		// transition has been requested; nothing happens beyond that when the callback is unset.
		StopAllCoroutines();
		if (_onTransitionCallback != null)
		{
			_onTransitionCallback(desc);
		}
	}

	/// <summary>
	/// transType defaults to Fade through the Optional and DefaultParameterValue attributes.
	/// </summary>
	protected void ChangeSequence(string nextScene, [Optional][DefaultParameterValue(TransitionType.Fade)] TransitionType transType)
	{
		StopAllCoroutines();
		if (_onChangeSeqCallback != null)
		{
			_onChangeSeqCallback(nextScene, transType);
		}
	}

	protected void ChangeSequenceToParty(SeqParty.Mode mode)
	{
		StopAllCoroutines();
		// The party mode is a static on SeqParty, so it is set before the scene change is
		// requested.
		SeqParty._mode = mode;
		ChangeSequence("Party", TransitionType.FadeWait);
	}

	protected void ChangeSequenceToBattleOrEvent(int storyID = 0)
	{
		StopAllCoroutines();
		// Goes to the Event scene with the current drama's id, chapter and storyID when a drama is
		// set, and otherwise to Battle; both use FadeWait.
		if (DataManager.hasDrama)
		{
			SeqEvent.SetDramaInfo(DataManager.drama.dramaID, DataManager.drama.chapter, DataManager.drama, storyID);
			ChangeSequence("Event", TransitionType.FadeWait);
		}
		else
		{
			ChangeSequence("Battle", TransitionType.FadeWait);
		}
	}
}
