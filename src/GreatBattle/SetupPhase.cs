/*
 * Prepares the board phase: Init attaches square, enemy and player views, puts the player on the
 * server's current square and rebuilds its stack of stepped squares. Tick starts idle motions
 * once, then either runs the first-time sequence of opening drama, start effect, guide tips and
 * main UI, or starts BGM directly; both paths reach EndSetUp, which ends the phase with
 * START_BATTLE, ALREADY_GOAL or START_DICE depending on the player's square. _isAnimating stops
 * Tick from starting setup twice.
 */
namespace GreatBattle {
using System;
using System.Collections.ObjectModel;

public class SetupPhase : Phase {

	public const string START_DICE = "dice";
	public const string START_BATTLE = "battle";
	public const string ALREADY_GOAL = "goal";	// 敵の再戦も攻略も完了済みで、戦闘にも到達していない（=不正データ?）。

	private bool _isAnimating = false;
	private bool _isPiecesStarted = false;

	private bool _isFirstTime = true;

	//-------------------------------------------------------------------
	// override methods.

	public override void Init()
	{
		base.Init();

		SetUpSquares();

		// Must run before the stack restore, because that reads player.square set by GoToStart.
		SetUpPlayer();

		// プレイヤーのスタックを現在位置まで復帰させます.
		GetPlayer().RestoreStoppedSquareStack(GetBoard().GetSteppedSquares(GetPlayer().square));

		// Continuing a session skips the first-time sequence.
		_isFirstTime = _isFirstTime && !MetaDataManager.GetInstance().IsContinue();

		_isPiecesStarted = false;
		_isAnimating = false;
	}

	public override void Tick()
	{
		base.Tick();

		if (!_isPiecesStarted) {
			SetUpCharacterMotions();
			_isPiecesStarted = true;
		}

		if(_isAnimating) return;

		if (_isFirstTime)
		{
			SequenceManager.FinishTransition();
			RunFisrtTimeSequence();
			_isAnimating = true;
			_isFirstTime = false;
		}
		else
		{
			SequenceManager.FinishTransition();
			PlayInitialBGM();
			EndSetUp();
			_isAnimating = true;
		}
	}

	// シーケンスを最初から開始したときの処理
	private void RunFisrtTimeSequence() 
	{
		// Each step calls caller.Finish to let the next run; the drama step does not call it when
		// a drama plays, and the last step ends the phase through EndSetUp instead.
		SerialProcessPool processes = new SerialProcessPool();

		// Serialの中でcallerのTransition中身の処理をする.
		processes.Register((SerialProcess caller) => 
		{
			if (!DramaDataBridge.GetInstance().hasOpeningDrama)
			{
				caller.Finish(processes);
				return;
			}

			PlayInitialDrama();
		}, null);

		processes.Register((SerialProcess caller) => 
		{
			PlayInitialAnimation(()=>
			{
				caller.Finish(processes);
			});
		}, null);

		// チュートリアルのメッセージを表示し、その処理が終わったら遷移先の処理を発動
		processes.Register((SerialProcess caller) => 
		{
			if (!IsNeedFirstTips())
			{
				caller.Finish(processes);
				return;
			}

			ShowFirstTips(eFirstDescID.GREAT_BATTLE_GUIDE2, () => 
			{
				caller.Finish(processes);
			});
			
		}, null);

		// メインUIを表示し終了.
		processes.Register((SerialProcess caller) => 
		{
			ViewManager.GetInstance().ShowGreatBattleMainUI();
			EndSetUp();
		}, null);

		processes.Flush();
	}

	//---------------------------------------------------------------------------------
	// Transition.

	
	/// <summary>
	/// Plays the drama effect.
	/// </summary>

	private void PlayInitialDrama()
	{
		// マップからドラマへの遷移効果を決定
		TransitionManager.GetInstance().GoToDrama();

		// 情報を取得し、ドラマを開始
		DramaDataBridge.GetInstance().SetDramaInfo();
		SequenceManager.ChangeSequence("Event", TransitionType.FadeWait);
		// Set after the sequence change, marking the drama as one without a battle.
		DramaDataBridge.GetInstance().hasBattle = false;
	}

	//-------------------------------------------------------------------
	// Sequence.

	private void PlayInitialAnimation(Action callback)
	{
		// BGM stops and the main UI hides while the start effect plays; BGM restarts before the
		// caller's callback.
		Sound.BGM.Stop();

		ViewManager.GetInstance().HideGreatBattleMainUI();

		EffectView.PlayEffect(
				ResourceManager.Prefab.StartEffect,
				callback: ()=>
				{
					PlayInitialBGM();
					callback();
				});
	}

	//-------------------------------------------------------------------
	// Mechanic.

	private void PlayInitialBGM()
	{
		Sound.BGM.Play( "BGM_GBT" );
	}

	//--------------------------------------------------------------------
	// Condition methods.

	private void EndSetUp()
	{
		var player = GetPlayer();

		player.Start();

		// Order matters: an unstepped enemy starts battle; a goal square with a stepped enemy and
		// no battle transition ends with ALREADY_GOAL; any other stepped enemy square starts
		// battle; otherwise animations clear and dice follow.
		if (IsEnemyExists())
		{
			ViewManager.GetInstance().ShowSquareEnemyField(player.square);
			End(START_BATTLE);
		}
		else if (player.IsGoal() && !TransitionManager.GetInstance().isBattle && IsEmptyEnemySquare())
		{
			// 既に敵の再戦をクリア済みかつ、敵戦到達マスの敵の再戦が完了済みなら、ターン移行動作に以降しない。
			End(ALREADY_GOAL);
		}
		else if (IsEmptyEnemySquare())
		{
			// 敵の再戦が完了している場合は戦闘をscenceをスキップします.
			ViewManager.GetInstance().ShowSquareEnemyField(player.square);
			End(START_BATTLE);
		}
		else
		{
			GlobalAnimationManager.GetInstance().ClearAll();
			TransitionManager.GetInstance().EndBattle();
			End(START_DICE);
		}
	}

	private bool IsEnemyExists()
	{
		var player = GetPlayer();
		return player.square.enemyId != 0 && !player.square.IsStepped();
	}

	private bool IsEmptyEnemySquare()
	{
		var player = GetPlayer();
		return player.square.enemyId != 0 && player.square.IsStepped();
	}

	private void SetUpSquares()
	{
		ReadOnlyCollection<Square> allSquares = GetBoard().AllSquares();
		foreach (var square in allSquares)
		{
			ViewManager.GetInstance().AttachSquare(square);

			if (square.enemyId != 0)
			{
				// A stepped enemy is still attached when it stands on the current square during a
				// battle transition, so a retry shows it.
				var isRetryed = MetaDataManager.GetInstance().lastResponse.squares_current == square.id && TransitionManager.GetInstance().isBattle;
				if(!square.IsStepped() || isRetryed)
					ViewManager.GetInstance().AttachEnemy(square);
			}
		}
	}

	private void SetUpPlayer()
	{
		ViewManager.GetInstance().AttachPlayer(GetPlayer());

		var player = GetPlayer();
		player.GoToStart(GetBoard());
		player.InstantFocus();
	}

	private void SetUpCharacterMotions()
	{
		ViewManager.GetInstance().PlayPlayerMotion(CharacterMotionManager.MotionName.NEUTRAL);
		ViewManager.GetInstance().PlayEnemiesMotion(CharacterMotionManager.MotionName.NEUTRAL);
	}


	private bool IsNeedFirstTips() {

		// Tips show until the user's READ_GREATBATTLE_GUIDE2 flag is set.
		return !DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_GREATBATTLE_GUIDE2);
	}

	private void ShowFirstTips(eFirstDescID e, Action callback = null)
	{
		FirstDesc.ShowFirstDesc(() => {
			if(this == null) {
				return;
			}

			if(callback != null) {
				callback();
			}
		}
		, e, null, true);
	}

}

}
