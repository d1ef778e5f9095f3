/*
 * Shows the dialog announcing great-battle dice received. It fills the counts, event name and
 * usage deadline from the last great-battle metadata response. Two flows drive the same open/close
 * tween. The Start coroutine plays the tween forward, waits for OK, plays it back and then sets
 * the flag read by IsDone. Initialize followed by Open runs a chain of Step objects ticked from
 * Update, which ends by invoking the finished callback and destroying the object. Both flows share
 * the OK flag set by the click handler.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HomeGreatBattleDialog : BaseObject
{
	public const string kResPath = "2D_WC/Prefab/Map/Home/HomeGreatBattleDialog";

	/// <summary>
	/// A step calls its finished callback once, on the first Tick where its end condition is true,
	/// and then clears the callback so later ticks do nothing. With no condition set, a step never
	/// finishes.
	/// </summary>
	private class Step
	{
		protected System.Action _onFinished;

		public void RegisterFinishedCallback( System.Action onFinished )
		{
			_onFinished = onFinished;
		}

		protected System.Func<bool> _isDone;

		public virtual void SetEndStepCondition( System.Func<bool> isDone )
		{
			_isDone = isDone;
		}

		public virtual void Tick()
		{
			if ( _isDone == null ) { return; }
			if ( _isDone() )
			{
				if ( _onFinished != null )
				{
					_onFinished();
					_onFinished = null;
				}
			}
		}
	}

	[SerializeField] private UILabel _labelTitle;
	[SerializeField] private UILabel _labelOwnBefore;
	[SerializeField] private UILabel _labelOwnAfter;
	[SerializeField] private UILabel _labelWarning;
	[SerializeField] private UILabel _labelWarningLimit;
	[SerializeField] private UITweener _tw;

	private bool _onClickOK = false;
	private bool _onDone = false;
	private System.Action _onFinished = null;

	private Step _openingStep = new Step();
	private Step _waitingStep = new Step();
	private Step _closingStep = new Step();
	private Step _currentStep;

	public void Refresh()
	{
		GreatBattle.MetaDataManager metadata = GreatBattle.MetaDataManager.GetInstance();
		GreatBattle.MetaDataManager.ResponseData data = metadata.lastResponse;
		int nGreatBattleId = data.greatbattle_id;
		GreatBattle.MasterData.Setting master = DataManager.greatBattle.GetSetting( nGreatBattleId );
		int nGetDice = data.dice_get_num; // 得た個数
		WidgetUtil.SafeSetLabel( _labelTitle, string.Format( "大決戦サイコロを{0}個入手しました。", nGetDice ) );
		int nOwnAfter = GreatBattle.MetaDataManager.GetInstance().GetDiceCount( nGreatBattleId ); // 所持個数
		// The before count is derived. With 5 dice now owned and 3 just received, the labels show
		// 2 and 5.
		int nOwnBefore = nOwnAfter - nGetDice;
		WidgetUtil.SafeSetLabel( _labelOwnBefore, string.Format( "{0}", nOwnBefore ) );
		WidgetUtil.SafeSetLabel( _labelOwnAfter, string.Format( "{0}", nOwnAfter ) );
		WidgetUtil.SafeSetLabel( _labelWarning, string.Format( "イベント「{0}」で使用できます。", master.name ) );
		string strLimit = string.Format( "{0}まで使用できます。", DataManager.getTimeString( master.end, false, true ) );
		WidgetUtil.SafeSetLabel( _labelWarningLimit, strLimit );
	}

	public bool IsDone()
	{
		return _onDone;
	}

	public void UpdateOutside()
	{
	}

	public void RegisterFinishedCallback( System.Action onFinished )
	{
		_onFinished = onFinished;
	}

	IEnumerator Start()
	{
		_onDone = false;
		if ( _tw != null )
		{
			_tw.PlayForward();
			// This waits one frame per loop until the forward tween reaches its end.
			while ( _tw.tweenFactor < 1 )
			{
				yield return null;
			}
		}

		// The flag is cleared only after the opening tween, so an OK click during the opening is
		// discarded.
		_onClickOK = false;
		while ( !_onClickOK )
		{
			yield return null;
		}

		if ( _tw != null )
		{
			_tw.PlayReverse();
			while ( _tw.tweenFactor > 0 )
			{
				yield return null;
			}
		}

		// IsDone becomes true only here, after the closing tween has returned to 0.
		_onDone = true;
	}

	public HomeGreatBattleDialog Initialize()
	{
		_openingStep.RegisterFinishedCallback( () => { _currentStep = _waitingStep; } );
		// The step conditions read _tw directly, so this flow needs the tween assigned.
		_openingStep.SetEndStepCondition( () => _tw.tweenFactor < 1.0f );

		// OK starts the reverse tween and switches to the closing step, which waits for the factor
		// to reach 0.
		_waitingStep.RegisterFinishedCallback( () => { Close(); _currentStep = _closingStep; } );
		_waitingStep.SetEndStepCondition( () => _onClickOK );

		_closingStep.RegisterFinishedCallback(
			() =>
			{
				if ( _onFinished != null )
				{
					_onFinished();
				}
				// The finished callback runs before the object is destroyed.
				Destroy( gameObject );
			}
		);
		_closingStep.SetEndStepCondition( () => _tw.tweenFactor <= 0f );

		return this;
	}

	public void Open()
	{
		if ( _tw != null )
		{
			_tw.PlayForward();
		}

		// Update does nothing until this sets a current step. Initialize must run first so the
		// steps have their callbacks and conditions.
		_currentStep = _openingStep;
	}

	public void Close()
	{
		if ( _tw != null )
		{
			_tw.PlayReverse();
		}
	}

	private void Update()
	{
		if ( _currentStep != null )
			_currentStep.Tick();
	}

	private void OnClickOK()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickOK = true;
	}

	private void Reset()
	{
		_labelTitle = WidgetUtil.FindChildByPath<UILabel>( transform, "null_/LabelTitle" );
		_labelOwnBefore = WidgetUtil.FindChildByPath<UILabel>( transform, "null_/null_dice1/LabelOwn" );
		_labelOwnAfter = WidgetUtil.FindChildByPath<UILabel>( transform, "null_/null_dice2/LabelOwn" );
		_labelWarning = WidgetUtil.FindChildByPath<UILabel>( transform, "null_/LabelWarning" );
		_labelWarningLimit = WidgetUtil.FindChildByPath<UILabel>( transform, "null_/LabelWarning_time" );
		// The tween is the TweenScale on the null_ child, stored as its base UITweener type.
		_tw = WidgetUtil.FindChildByPath<TweenScale>( transform, "null_" );
		GameObject go = WidgetUtil.FindChildGameObject( this.gameObject, "btnOK" );
		RegisterEventTrigger.ClearAndSetClick( go, new EventDelegate( OnClickOK ) );
	}
}
