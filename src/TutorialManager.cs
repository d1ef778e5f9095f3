/*
 * Tracks tutorial progress in static state as a coarse Step, which the server saves in the
 * player's tutorial field, and a finer Scene inside that step. Each Step indexes a row of
 * _stepParamTbl holding its reopen, first and last scenes, and each Scene indexes _tutorialSeqName
 * for the sequence it runs in. StartTutorial must run first to seed the step, scene and chapter.
 * NextTutorialSequence then advances the scene either locally or through server calls, whose
 * callbacks reread the step with UpdateTutorialStep. A failed server call throws an exception
 * carrying "ReturnToTitle".
 */
#define _USE_FOX_

using System;
using UnityEngine.SceneManagement;

public static class TutorialManager
{
	/// <summary>
	/// Aliases share values: End_A and QuestDrama_01 are 2, End_B and QuestBtl_02 are 5, and End is
	/// 12. Values 0 to 10 index _stepParamTbl, and comparisons such as step &gt;= End or step &lt;
	/// QuestBtl_02 rely on this order.
	/// </summary>
	public enum Step {
		Prologue,
		NameEntry,
		End_A,
		QuestDrama_01 = End_A,
		QuestDrama_02,
		TimeDrivePast,
		End_B,
		QuestBtl_02 = End_B,
		Lottery,
		PartyEdit,
		QuestBtl_03,
		QuestBtl_04,
		TutorialEnd,
		End_C,
		End = End_C+1,
		// End の部分はプログラム内部の都合で増やす必要あり　かつ　_endStep の値を End と同じにしておくこと
	}

	/// <summary>
	/// IsTutorial compares the saved step with this value, so a saved 11 (End_C) still counts as in
	/// tutorial and 12 or more does not.
	/// </summary>
	const Step _endStep = Step.End;	// End の値は増える可能性があるので、追加したらここの値も変更してください

	/// <summary>
	/// Values run from None at 0 to End at 25 and are used directly as indexes into
	/// _tutorialSeqName, so a scene added here needs an entry at the same position there. Several
	/// transitions also step to the next scene by adding 1.
	/// </summary>
	public enum Scene	// test_xx.lua のタグ名と対応させる
	{
		None,
		// A
		Prologue_01,
		NameEntry_01,
		QuestDrama_01_01,
		// B
		QuestDrama_02_01,
		TimeDrivePast_01_01,		// タイムドライブチュートリアル前半＆終了
		TimeDrivePast_01_02,		// タイムドライブチュートリアル最終ターン
		TimeDrivePast_01_03,		// タイムドライブチュートリアル終了後
		QuestBtl_02_01,				// タイムドライブチュートリアル終了後からファーストバトルチュートリアル開始まで
		QuestBtl_02_02,				// ファーストバトルチュートリアル開始後から教学当番チュートリアル終了まで
		QuestBtl_02_03,				// 教学当番チュートリアル終了後からガチャの道開始前まで
		// C
		Lottery_01,
		Lottery_02,
		Lottery_03,
		Lottery_04,
		PartyEdit_01,				// パーティ編成前説明
		PartyEdit_02,				// パーティ編成後説明（音理のＨＲ）
		QuestBtl_03_01,				// タイムドライブチュートリアル再開後からトートロジーチュートリアル開始まで
		QuestBtl_03_02,				// トートロジーチュートリアル開始から教学当番チュートリアル終了まで
		QuestBtl_03_03,				// 教学当番チュートリアル終了からNPCのチュートリアル開始前まで
		QuestBtl_04_01,				// NPとの契約チュートリアル（条件付き）
		QuestBtl_04_02,				// たてわり補正チュートリアル（条件付き）
		QuestBtl_04_03,				// フリークエスト開放前のナギサチュートリアル
		// D
		TutorialEnd_01,				// レベルアップ画面への遷移フラグを立てるためだけのシーン
		TutorialEnd_02,				// チュートリアル終了時点の保管場所
		End,

		// End の部分はプログラム内部の都合で増やす必要あり
	};



	/// <summary>
	/// Master IDs of the characters and hero cards that CreateParty places in the tutorial deck;
	/// GetCharaIndexById and GetCardIndexById resolve them to owned indexes.
	/// </summary>
	const int _liveNagisaID = 2;
	const int _heroNagisaPartnerID = 2002;
	const int _liveShingoID = 3;
	const int _heroShingoPartnerID = 2075;
	const int _liveMyID = 1;

	/// <summary>
	/// Returned by GetQuestID and sent to EntryQuest when a tutorial quest starts.
	/// </summary>
	public const int _questID_01 = 10010001;	// 海美と出会う戦闘チュートリアル
	public const int _questID_02 = 10010801;	// 上記戦闘終了後から現代トップまでのドラマ
	public const int _questID_03 = 60110101;	// タイトル画面の前に包括性したＭｙＳＴＡＲの名前無し戦闘チュートリアル

	public const int _dramaID_01 = 10010002;	// ６章初見ドラマから
	public const int _dramaID_02 = 10010003;	// 過去に行こうボタンを押してから

	private const int _tutorialMapModernID = 1;
	private const int _tutorialMapPastID = 11;
	private const int _tutorialMapDungeonID = 1;
	private const int _tutorialMapSchoolID = 1;

	private static CardInfo[] _orgCardInfo;
	private static CharaInfo[] _orgCharaInfo;
	private static PartyDeck _orgDeck;
	private static PartyDeck _editDeck;

	/// <summary>
	/// One row per Step. reopenScene is where StartTutorial() resumes a saved step, firstScene is
	/// where UpdateTutorialStep puts the scene when the server moves to that step, and endScene
	/// closes the range that GetTutorialStep searches.
	/// </summary>
	private class StepParameter
	{
		public Scene reopenScene;
		public Scene firstScene;
		public Scene endScene;
		public StepParameter(Scene reopen, Scene first, Scene end)
		{
			reopenScene = reopen;
			firstScene = first;
			endScene = end;
		}
	}

	/// <summary>
	/// Row i belongs to (Step)i, so rows must stay in Step order; the 11 rows cover steps 0 to 10.
	/// Ranges may touch: Lottery_04 ends the Lottery row and starts the PartyEdit row, and
	/// GetTutorialStep takes the first match.
	/// </summary>
	private static readonly StepParameter[] _stepParamTbl = new StepParameter[]
	{
		new StepParameter(	// プロローグ
			Scene.Prologue_01,
			Scene.Prologue_01,
			Scene.Prologue_01
		),
		new StepParameter(	// 名前入力
			Scene.NameEntry_01,
			Scene.NameEntry_01,
			Scene.NameEntry_01
		),
		new StepParameter(	// ６章ケイオスシードドラマ
			Scene.QuestDrama_01_01,
			Scene.QuestDrama_01_01,
			Scene.QuestDrama_01_01
		),
		new StepParameter(	// ６章最終章ドラマ
			Scene.QuestDrama_02_01,
			Scene.QuestDrama_02_01,
			Scene.QuestDrama_02_01
		),
		new StepParameter(	// 過去の街前説明開始
			Scene.TimeDrivePast_01_02,
			Scene.TimeDrivePast_01_01,
			Scene.TimeDrivePast_01_03
		),
		new StepParameter(	// ファーストバトル開始
			Scene.QuestBtl_02_01,
			Scene.QuestBtl_02_01,
			Scene.QuestBtl_02_02
		),
		new StepParameter(	// ガチャの道
			Scene.Lottery_02,
			Scene.QuestBtl_02_03,
			Scene.Lottery_04
		),
		new StepParameter(	// パーティ編成
			Scene.PartyEdit_01,
			Scene.Lottery_04,
			Scene.PartyEdit_02
		),
		new StepParameter(	// 虚軸夜話
			Scene.QuestBtl_03_01,
			Scene.QuestBtl_03_01,
			Scene.QuestBtl_03_02
		),
		new StepParameter(	// 邪魔の入らないお茶会
			Scene.QuestBtl_04_01,
			Scene.QuestBtl_03_03,
			Scene.QuestBtl_04_02
		),
		new StepParameter(	// フリークエスト開放前のドラマ
			Scene.TutorialEnd_02,
			Scene.QuestBtl_04_03,
			Scene.TutorialEnd_02
		),
	};

	// チュートリアル用のスプレッドシートが変更した時はここものを合わせて変更すること
	private static readonly string[] _tutorialSeqName = new string[]
	{
		string.Empty,
		"Intro",	// Scene.Prologue_01
		"Intro",	// Scene.NameEntry_01
		"Event",	// Scene.QuestDrama_01_01
		"Event",	// Scene.QuestDrama_02_01
		"Map",		// Scene.TimeDrivePast_01_01
		"Map",		// Scene.TimeDrivePast_01_02
		"Intro",	// Scene.TimeDrivePast_01_03
		"Map",		// Scene.QuestBtl_02_01
		"Event",	// Scene.QuestBtl_02_02
		"Event",	// Scene.QuestBtl_02_03
		"Map",		// Scene.Lottery_01
		"Map",		// Scene.Lottery_02
		"Lottery",	// Scene.Lottery_03
		"Reward",	// Scene.Lottery_04
		"Map",		// Scene.PartyEdit_01
		"Party",	// Scene.PartyEdit_02
		"Map",		// Scene.QuestBtl_03_01
		"Event",	// Scene.QuestBtl_03_02
		"Event",	// Scene.QuestBtl_03_03
		"Map",		// Scene.QuestBtl_04_01
		"Event",	// Scene.QuestBtl_04_02
		"Event",	// Scene.QuestBtl_04_03
		"Map",		// Scene.TutorialEnd_01
		"Map",		// Scene.TutorialEnd_02
		"Map",		// Scene.End
	};

	/// <summary>
	/// Drama chapter for the current scene, taken from GetDramaChapter or stepped by NextChapter;
	/// StartTutorial raises a non-positive value to 1.
	/// </summary>
	private static int _tutorialDramaChapter = 1;
	public static int _tutorialQuestID = -1;

	// セーブしておく必要がある作業データ
	private static Step _tutorialStep = Step.End;
	/// <summary>
	/// Both stay at End until StartTutorial copies in a step and a scene.
	/// </summary>
	private static Scene _tutorialScene = Scene.End;

	// チュートリアルのイベント処理
	private static SeqMapTutorial _mapTutorial = null;
	private static SeqPartyTutorial _partyTutorial = null;

	// -----------------------------------------------------------
	public static void StartTutorial()
	{
		// Resumes from the saved step at that step's reopen scene. For example, saved step 6
		// (Lottery) reopens at Lottery_02 rather than at its first scene, QuestBtl_02_03.
		int step = DataManager.user.player.tutorial;
		StartTutorial( (Step)step, GetStepReopenScene( (Step)step ) );
	}

	// チュートリアルに入ったらここを最初に呼ぶ
	public static string StartTutorial( Step step, Scene scene )
	{
		_tutorialStep = step;
		_tutorialScene = scene;
		_tutorialDramaChapter = GetDramaChapter( scene );
		if( _tutorialDramaChapter <= 0 ){
			_tutorialDramaChapter = 1;
		}

		// チュートリアルが始まるマップや状態をセットする
		string nextSeq = "Map";
		// The home map is used for Prologue, both drama steps, TimeDrivePast and TutorialEnd. The
		// past map with the tutorial area is used for QuestBtl_02, Lottery and PartyEdit. The past
		// map in battle mode at place 1 is used for QuestBtl_03 and QuestBtl_04. Any other step
		// only clears the quest ID.
		switch( step )
		{
		case Step.Prologue:
		case Step.End_A:
		case Step.QuestDrama_02:
		case Step.TimeDrivePast:
		case Step.TutorialEnd:
			SeqMap._currentMapType = MapType.Home;
			break;
		case Step.End_B:
		case Step.Lottery:
		case Step.PartyEdit:
			SeqMap._currentMapType = MapType.Past;
			SeqMap._currentAreaID = _tutorialMapPastID;
			break;
		case Step.QuestBtl_03:
		case Step.QuestBtl_04:
			SeqMap._currentMapType = MapType.Past;
			SeqMap._currentAreaID = _tutorialMapPastID;
			DataManager.localMap.SetPastMode( LocalDataMap.PastMode.Battle );
			SeqPast.CurrentPlaceID = 1;
			break;
		default:
			_tutorialQuestID = -1;
			break;
		}
		return nextSeq;
	}

	// チュートリアルシーケンス中か
	public static bool IsTutorial()
	{
		// Without player data this is false. A negative saved step is first written back as 0, so
		// it then reads as in tutorial.
		if( DataManager.user == null || DataManager.user.player == null ){
			return false;
		}

		if( DataManager.user.player.tutorial < 0 ){
			DataManager.user.player.tutorial = 0;
		}
		int step = DataManager.user.player.tutorial;
		if( step >= (int)_endStep ){
			return false;
		}
		return true;
	}

	// チュートリアルシーケンス中で＆ドラマタイトル表示が入る位置になったか
	public static bool DispDramaTitle()
	{
		// True from step 5 (QuestBtl_02) onward, including steps past the end.
		return( (int)_tutorialStep >= (int)Step.QuestBtl_02 );
	}

	/// <summary>
	/// Picks the quest by the current scene, not the step; unlisted scenes, such as the lottery and
	/// party scenes, give -1.
	/// </summary>
	public static int GetQuestID()
	{
		int questID = -1;
		switch( _tutorialScene )
		{
		case Scene.Prologue_01:
			questID = _questID_01;
			break;
		case Scene.QuestDrama_01_01:
			questID = _dramaID_01;
			break;
		case Scene.QuestDrama_02_01:
			questID = _dramaID_02;
			break;
		case Scene.QuestBtl_02_01:
		case Scene.QuestBtl_02_02:
		case Scene.QuestBtl_02_03:
		case Scene.QuestBtl_03_01:
		case Scene.QuestBtl_03_02:
		case Scene.QuestBtl_03_03:
		case Scene.QuestBtl_04_01:	// ナギサに出会うチュートリアル
		case Scene.QuestBtl_04_02:	// たてわり補正チュートリアル
		case Scene.QuestBtl_04_03:	// フリークエストを開放するための戦闘
			questID = _questID_02;
			break;
		}
		return questID;
	}

	/// <summary>
	/// Here End_A has the same value as QuestDrama_01, and End_B the same as QuestBtl_02.
	/// </summary>
	public static int GetQuestID(Step step)
	{
		int questID = -1;
		// Switches on the given step.
		switch( step )
		{
		case Step.Prologue:
			questID = _questID_01;
			break;
		case Step.End_A:	// ６章初見ドラマ
			questID = _dramaID_01;
			break;
		case Step.QuestDrama_02:	// 過去に行こうボタンを押してから
			questID = _dramaID_02;
			break;
		case Step.End_B:
		case Step.QuestBtl_03:
		case Step.QuestBtl_04:
			questID = _questID_02;
			break;
		}
		return questID;
	}

	// カードインデックスをカードＩＤで探す
	public static long GetCardIndexById( int cid )
	{
		// Returns the idx of the first owned card whose master ID equals cid, or -1 when the list
		// is null or nothing matches.
		long idx = -1;

		CardInfo[] cards;
		cards = DataManager.user.player.card;
		if( cards != null ){
			CardInfo finded = System.Array.Find( cards, (p) => p.ID == cid );
			if( finded != null ){
				idx = finded.idx;
			}
		}
		return idx;
	}

	// キャラクターインデックスをキャラクターＩＤで探す
	public static long GetCharaIndexById( int cid )
	{
		long idx = -1;

		CharaInfo[] charas;
		charas = DataManager.user.player.chara;
		if( charas != null ){
			CharaInfo finded = System.Array.Find( charas, (p) => p.ID == cid );
			if( finded != null ){
				idx = finded.idx;
			}
		}
		return idx;
	}

	// 音理たんのパーティを作成する
	private static PartyDeck CreateParty()
	{
		// Works on a deep copy, so the player's deck changes only where a caller assigns or sends
		// the result. Slot 0 keeps its hero and gets the player character, and slots 1 to 3 are
		// cleared to -1. They are then refilled by step: one companion for PartyEdit, two for
		// QuestBtl_03 and QuestBtl_04. An ID that is not owned leaves -1 in its slot.
		PartyDeck deck = DataManager.user.player.deck.DeepCopy();
		deck.deck0.party[ 0 ].live = GetCharaIndexById( _liveMyID );
		deck.deck0.party[ 1 ].live = -1;
		deck.deck0.party[ 1 ].hero = -1;
		deck.deck0.party[ 2 ].live = -1;
		deck.deck0.party[ 2 ].hero = -1;
		deck.deck0.party[ 3 ].live = -1;
		deck.deck0.party[ 3 ].hero = -1;
		switch( _tutorialStep )
		{
		case Step.PartyEdit:
			deck.deck0.party[ 1 ].live = GetCharaIndexById( _liveShingoID );
			deck.deck0.party[ 1 ].hero = GetCardIndexById( _heroShingoPartnerID );
			break;
		case Step.QuestBtl_03:
		case Step.QuestBtl_04:
			deck.deck0.party[ 1 ].live = GetCharaIndexById( _liveShingoID );
			deck.deck0.party[ 1 ].hero = GetCardIndexById( _heroShingoPartnerID );
			deck.deck0.party[ 2 ].live = GetCharaIndexById( _liveNagisaID );
			deck.deck0.party[ 2 ].hero = GetCardIndexById( _heroNagisaPartnerID );
			break;
		}
		return deck;
	}

	// チュートリアルバトルに行く用のパーティを作成してセット
	public static void SetTutorialParty()
	{
		// Saves the deck as party set 0 and starts the quest only from the success callback; a
		// failed save throws instead.
		PartyDeck deck = CreateParty();
		SequenceManager.ShowProgressIcon( true );
		DataManager.accessor.setParties( res => {
			SequenceManager.ShowProgressIcon( false );
			if( res != DP_RESULT.OK ){
				throw new Exception( "ReturnToTitle" );
			}
			StartTutorialQuest();
		}, 0/*PartySetType.normal*/, deck, null, null, string.Empty );
	}

	// チュートリアルクエストを開始する
	public static void StartTutorialQuest()
	{
		// フレンドヘルプはアクセス時に取得しているので再取得しない
		int userId = 0;
		// The selected helper is dropped for every step except QuestBtl_04, the only one where
		// IsNeedHelper is true; with no helper, the helper user ID sent is 0.
		if( IsNeedHelper() == false ){
			DataManager.battle.selectedHelper = null;
		}

		if( DataManager.battle.selectedHelper != null ){
			userId = DataManager.battle.selectedHelper.uid;
		}

		int questId = 0;
		if( IsTutorial() ){
			questId = GetQuestID();
		}
		SequenceManager.ShowProgressIcon( true );

		// Captured before the call so the callback can tell whether the server moved to a new
		// step. If it did, UpdateTutorialStep has already jumped to that step's first scene;
		// otherwise the scene moves on by one.
		Step oldStep = _tutorialStep;
		DataManager.accessor.EntryQuest( (result, msg)=> {
			SequenceManager.ShowProgressIcon( false );
			if( result != DP_RESULT.OK ){
				throw new Exception( "ReturnToTitle" );
			}
			if( IsTutorial() ){
				UpdateTutorialStep();
				if( _tutorialStep == oldStep ){
					_tutorialScene = _tutorialScene + 1;
				}
				int chap = GetDramaChapter( _tutorialScene );
				if( chap > 0 ){
					_tutorialDramaChapter = chap;
				}
			}
			// A quest with drama data goes to the Event sequence first; any other quest goes
			// straight to Battle.
			if( DataManager.hasDrama ){
				SeqEvent.SetDramaInfo( DataManager.drama.dramaID, DataManager.drama.chapter, DataManager.drama, 0 );
				SequenceManager.ChangeSequence( "Event", TransitionType.FadeWait );
			}else{
				SequenceManager.ChangeSequence( "Battle" );
			}
		}, questId, 0, userId, 0 );
	}

	/// <summary>
	/// Finds the first table row whose first-to-end range contains the scene. For example,
	/// QuestBtl_02_03 (10) falls in the Lottery row's range of 10 to 14 and gives step 6. A scene
	/// in no range gives End.
	/// </summary>
	private static Step GetTutorialStep( Scene scene )
	{
		Step ret = Step.End;
		for( int i = 0; i < _stepParamTbl.Length; ++i ){
			if( _stepParamTbl[ i ].firstScene <= scene && scene <= _stepParamTbl[ i ].endScene ){
				ret = (Step)i;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Steps beyond the table, such as End_C (11), give Scene.End.
	/// </summary>
	private static Scene GetStepReopenScene( Step step )
	{
		Scene ret = Scene.End;
		int iStep = (int)step;
		if( iStep < _stepParamTbl.Length ){
			ret = _stepParamTbl[ iStep ].reopenScene;
		}
		return ret;
	}

	private static Scene GetStepFirstScene( Step step )
	{
		Scene ret = Scene.End;
		int iStep = (int)step;
		if( iStep < _stepParamTbl.Length ){
			ret = _stepParamTbl[ iStep ].firstScene;
		}
		return ret;
	}

	/// <summary>
	/// The returned name belongs to the scene after the current one and is worked out before any
	/// case changes the scene. Listed scenes advance locally and switch sequence themselves; all
	/// other scenes go to default, which asks the server to proceed. With changeSequence set to
	/// false, the default case only updates state.
	/// </summary>
	public static string NextTutorialSequence( bool changeSequence = true )
	{
		Step oldStep = _tutorialStep;
		int nextSceneId = (int)_tutorialScene + 1;
		Scene nextScene = (Scene)nextSceneId;
		string nextSeq = GetTutorialSeqName( nextScene );

		switch( _tutorialScene )
		{
		case Scene.None:
			break;
		case Scene.Prologue_01:
			StartTutorialQuest();
			break;
		case Scene.NameEntry_01:
			SequenceManager.ChangeSequence( "Intro" );
			break;
		case Scene.QuestDrama_01_01:
		case Scene.QuestDrama_02_01:
			StartTutorialQuest();
			break;
		case Scene.TimeDrivePast_01_01:
			_tutorialScene = Scene.TimeDrivePast_01_02;
			SequenceManager.ChangeSequence( "Map" );
			break;
		case Scene.QuestBtl_02_01:
		case Scene.QuestBtl_03_01:
		case Scene.QuestBtl_04_01:
			// Advanced before StartTutorialQuest so that GetQuestID reads the new scene; the quest
			// callback may advance it once more if the step stays the same.
			++_tutorialScene;
			StartTutorialQuest();
			break;
		case Scene.QuestBtl_02_03:
			// Moves into the Lottery step locally, without a server call, and reloads the chapter,
			// which is 2 for Lottery_01.
			_tutorialScene = Scene.Lottery_01;
			_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
			SequenceManager.ChangeSequence( "Map" );
			break;
		case Scene.QuestBtl_03_03:
		case Scene.QuestBtl_04_03:
			++_tutorialScene;
			// 過去マップを準備しておく
			SeqMap._currentMapType = MapType.Past;
			SeqMap._currentAreaID = _tutorialMapPastID;
			SeqPast.CurrentPlaceID = 1;
			DataManager.localMap.SetPastMode( LocalDataMap.PastMode.Battle );
			_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
			SequenceManager.ChangeSequence( "Map" );
			break;
		case Scene.Lottery_01:
		case Scene.Lottery_02:
			_tutorialScene = Scene.Lottery_03;
			_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
			SequenceManager.ChangeSequence( "Lottery" );
			break;
		case Scene.Lottery_04:	// 過去に行く
			++_tutorialScene;
			_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
			// 過去マップを準備しておく
			SeqMap._currentMapType = MapType.Past;
			SeqMap._currentAreaID = _tutorialMapPastID;
			DataManager.localMap.SetPastMode( LocalDataMap.PastMode.None );	// マップが破綻するので None でセット
			SequenceManager.ChangeSequence( "Map" );
			break;
		case Scene.PartyEdit_01:	// ヒーローレコードを見てみる
			_tutorialScene = Scene.PartyEdit_02;
			_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
			// Replaces the player's deck locally; the default case later sends this deck along
			// with proceedTutorial.
			DataManager.user.player.deck = CreateParty();
			SequenceManager.ChangeSequence( "Party", TransitionType.FadeWait );
			break;
		default:
			// 次ステップに進める
			SequenceManager.ShowProgressIcon( true );
			// Sends the current step and the player's deck, then reads the new step back from
			// player data. For example, from TimeDrivePast_01_03 the server moves step 4 to 5,
			// UpdateTutorialStep sets QuestBtl_02_01, and the map tutorial restarts. If the step
			// does not change, the scene just moves on by one.
			DataManager.accessor.proceedTutorial( ( ret ) => {
				if( ret != DP_RESULT.OK ){
					throw new Exception( "ReturnToTitle" );
				}

				UpdateTutorialStep();
				if( _tutorialStep == oldStep ){
					_tutorialScene = _tutorialScene + 1;
				}
				int chap = GetDramaChapter( _tutorialScene );
				if( chap > 0 ){
					_tutorialDramaChapter = chap;
				}

				// At or past End, the data is refreshed by a login, and the progress icon stays up
				// until OnLoginResult hides it.
				if( _tutorialStep >= Step.End ){
					// 通信して最新情報を取得する
					DataManager.accessor.startLogin( OnLoginResult, false );
				} else {
					SequenceManager.ShowProgressIcon( false );
					if( _tutorialScene == Scene.QuestBtl_02_01 ){
						MapTutorialRestart();
					} else if ( _tutorialScene == Scene.QuestBtl_03_01 ){
						// 過去マップを準備しておく
						SeqMap._currentMapType = MapType.Past;
						SeqMap._currentAreaID = _tutorialMapPastID;
						DataManager.localMap.SetPastMode( LocalDataMap.PastMode.Battle );
						SeqPast.CurrentPlaceID = 1;
						_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
						MapTutorialNextChapter();
					}
					// The sequence changes only when the active Unity scene has a different name,
					// so a sequence that is already loaded is not loaded again.
					if( changeSequence ){
						// シーケンスの切り替え
						string current = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
						if( current != nextSeq ){
							SequenceManager.ChangeSequence( nextSeq );
						}
					}
				}
			}, (int)_tutorialStep, DataManager.user.player.deck, false );
			break;
		}
		return nextSeq;
	}

	/// <summary>
	/// On a good login with no pending soft update, all data is reloaded, the map tutorial is ended
	/// and the Map sequence starts; any other result throws.
	/// </summary>
	private static void OnLoginResult( DP_RESULT result )
	{
		if( result == DP_RESULT.OK && !AppInit.needSoftUpdate ){
			DataManager.accessor.updateAllData( (res) => {
				SequenceManager.ShowProgressIcon( false );
				DataManager.session.news = string.Empty;
				if( SeqMap._currentMapType == MapType.Past ){
					DataManager.session.ignoreSearchEffect = true;
				}
				// フレンドパーティの戦闘力を計算しなおしておく
				DataManager.user.player.deck.CalcTotalPower();
				MapTutorialEnd();	// 音理たんの待機が表示されていないので終わらせる
				SequenceManager.ChangeSequence( "Map" );
			} );
		}else{
			SequenceManager.ShowProgressIcon( false );
			throw new Exception( "ReturnToTitle" );
		}
	}

	public static void MapTutorialNextChapter()
	{
		FindMapTutorial();
		if( _mapTutorial != null ){
			_mapTutorial.LoadEventData();
		}
	}

	public static void MapTutorialRestart()
	{
		FindMapTutorial();
		if( _mapTutorial != null ){
			_mapTutorial.Restart();
		}
	}

	public static void MapTutorialEnd()
	{
		FindMapTutorial();
		if( _mapTutorial != null ){
			_mapTutorial.EndTutorial();
		}
	}

	public static void MapTapGUI()
	{
		if( IsTutorial() ){
			FindMapTutorial();
			if( _mapTutorial != null ){
				_mapTutorial.OnTapGUI();
			}
		}
	}

	/// <summary>
	/// The cache is fetched again while it is null. Because the field's type derives from
	/// UnityEngine.Object, a destroyed object also compares equal to null here and is looked up
	/// again.
	/// </summary>
	private static void FindMapTutorial()
	{
		if( _mapTutorial == null ){
			_mapTutorial = UnityEngine.Object.FindObjectOfType<SeqMapTutorial>();
		}
	}

	public static void PartyTutorialNextChapter()
	{
		FindPartyTutorial();
		if( _partyTutorial != null ){
			_partyTutorial.LoadEventData();
		}
	}

	public static void PartyTapGUI()
	{
		if( IsTutorial() ){
			FindPartyTutorial();
			if( _partyTutorial != null ){
				_partyTutorial.OnTapGUI();
			}
		}
	}

	private static void FindPartyTutorial()
	{
		if( _partyTutorial == null ){
			_partyTutorial = UnityEngine.Object.FindObjectOfType<SeqPartyTutorial>();
		}
	}

	/// <summary>
	/// Reads the step the server saved. Past the end, the scene becomes None. On a new step, the
	/// scene jumps to that step's first scene and the chapter follows. With no change, the scene is
	/// left for the caller to advance.
	/// </summary>
	public static void UpdateTutorialStep()
	{
		Step oldStep = _tutorialStep;
		_tutorialStep = (Step)DataManager.user.player.tutorial;
		if( _tutorialStep >= Step.End ){
			_tutorialScene = Scene.None;
		} else if ( oldStep != _tutorialStep ){
			_tutorialScene = GetStepFirstScene( _tutorialStep );
			_tutorialDramaChapter = GetDramaChapter( _tutorialScene );
		}
	}

	public static Step GetCurrentTutorialStep()
	{
		return _tutorialStep;
	}

	public static Scene GetCurrentTutorialScene()
	{
		return _tutorialScene;
	}

	public static void SetTutorialScene( Scene scene )
	{
		_tutorialScene = scene;
	}

	// 次のシーケンスを返す
	// チュートリアル時の処理が必須
	public static string GetNextTutorialSequence()
	{
		int nextSceneId = (int)_tutorialScene + 1;
		return GetTutorialSeqName( (Scene)nextSceneId );
	}

	/// <summary>
	/// Index 0 of the table is never read, because None is handled here; scenes at or past End give
	/// "Map".
	/// </summary>
	public static string GetTutorialSeqName( Scene scene )
	{
		if( scene >= Scene.End ){
			return "Map";
		}
		if( scene == Scene.None ){
			return "Intro";
		}
		return _tutorialSeqName[ (int)scene ];
	}

	/// <summary>
	/// A step resolves through its reopen scene; End_C (11) has no row, gets Scene.End, and reads
	/// the table's last entry, "Map".
	/// </summary>
	public static string GetTutorialSeqName( Step step )
	{
		if( step >= Step.End ){
			return "Map";
		}
		Scene reopenScene = GetStepReopenScene( step );
		return _tutorialSeqName[ (int)reopenScene ];
	}

	public static bool IsTutorialSequence()
	{
		if( IsTutorial() == false ){
			return false;
		}

		// True only when the active Unity scene's name equals the sequence of the current tutorial
		// scene; a scene at or past End is never counted.
		string activeSeq = SceneManager.GetActiveScene().name;
		string lastSeq = SequenceManager.GetLastSequenceName();

		Step step = GetCurrentTutorialStep();
		Scene scene = GetCurrentTutorialScene();

		if( scene >= Scene.End ){
			return false;
		}

		// ガチャ前説明でマップに戻される、虚軸の前でマップに戻される対策
		return( activeSeq == _tutorialSeqName[ (int)scene ] );
	}

	/// <summary>
	/// Steps 0 and 1 form part A, steps 2 to 4 part B, and step 5 onward, ended steps included,
	/// part C.
	/// </summary>
	public static string GetPartName( Step step )
	{
		if( step < Step.End_A ){
			return "A";
		} else if( step < Step.QuestBtl_02 ){
			return "B";
		}
		return "C";
	}

	public static string GetCurrentPartName()
	{
		if( IsTutorial() ){
			Step step = GetCurrentTutorialStep();
			return GetPartName( step );
		}
		return string.Empty;
	}

	public static int GetCurrentChapterNo()
	{
		return _tutorialDramaChapter;
	}

	/// <summary>
	/// Moves forward one chapter; the next scene change that looks up a chapter overwrites this
	/// value.
	/// </summary>
	public static void NextChapter()
	{
		++_tutorialDramaChapter;
	}

	public static void FinishTutorial()
	{
		FoxSupport.TutorialClear();
	}

	public static void ClearTutorialData()
	{
		_tutorialDramaChapter = 1;
		_tutorialQuestID = -1;
		_tutorialStep = Step.End;
	}

	public static bool IsTipsWithoutShimatora()
	{
		bool isSkip = false;
		switch( _tutorialStep ){
		case Step.Prologue:
		case Step.NameEntry:
			isSkip = true;
			break;
		}
		return isSkip;
	}

	// VoicePlayer.IsSkip といっしょ
	public static bool SkipScenarioClear()
	{
		bool isSkip = false;
		if( !IsTutorial() ){
			return false;
		}

		if( _tutorialStep < Step.QuestBtl_02 ){
			isSkip = true;
		}
		return isSkip;
	}

	public static bool IsFreeQuestOpened()
	{
		bool opened = false;
		if( !IsTutorial() ){
			return false;
		}

		switch( _tutorialStep )
		{
		case Step.TutorialEnd:
			opened = true;
			break;
		}
		return opened;
	}

	public static bool IsNeedHelper()
	{
		bool need = false;
		if( !IsTutorial() ){
			return false;
		}

		switch( _tutorialStep )
		{
		case Step.QuestBtl_04:
			need = true;
			break;
		}
		return need;
	}

	public static bool IsDummyBattle()
	{
		bool isDummyBattle = false;
		if( !IsTutorial() ){
			return false;
		}

		switch( _tutorialStep )
		{
		case Step.Prologue:
			isDummyBattle = true;
			break;
		}
		return isDummyBattle;
	}

	public static bool IsQuestStart( Step step )
	{
		bool isQuestStart = false;
		if( !IsTutorial() ){
			return false;
		}

		switch( step )
		{
		case Step.End_A:		// ６章開始
		case Step.QuestDrama_02:// 過去の街最初 + こまり＆コトネちゃんの会話
			isQuestStart = true;
			break;
		}
		return isQuestStart;
	}

	public static bool IsFinalStep( Step step )
	{
		bool isFinal = false;
		if( !IsTutorial() ){
			return false;
		}

		switch( step )
		{
		case Step.TutorialEnd:
			isFinal = true;
			break;
		}
		return isFinal;
	}

	/// <summary>
	/// Chapters rise from 1 to 10 along the scenes. None, TimeDrivePast_01_03, TutorialEnd_02 and
	/// End give -1, which StartTutorialQuest and the proceed callback ignore and StartTutorial
	/// raises to 1.
	/// </summary>
	private static int GetDramaChapter( Scene scene )
	{
		switch( scene ){
		case Scene.Prologue_01:
		case Scene.NameEntry_01:
		case Scene.QuestDrama_01_01:
		case Scene.QuestDrama_02_01:
		case Scene.TimeDrivePast_01_01:
		case Scene.TimeDrivePast_01_02:
		case Scene.QuestBtl_02_01:
		case Scene.QuestBtl_02_02:
		case Scene.QuestBtl_02_03:
			return 1;

		case Scene.Lottery_01:
			return 2;
		case Scene.Lottery_02:
			return 3;
		case Scene.Lottery_03:
			return 4;

		case Scene.Lottery_04:
			return 5;

		case Scene.PartyEdit_01:
			return 6;
		case Scene.PartyEdit_02:
			return 7;
		case Scene.QuestBtl_03_01:
		case Scene.QuestBtl_03_02:
		case Scene.QuestBtl_03_03:
			return 8;
		case Scene.QuestBtl_04_01:
		case Scene.QuestBtl_04_02:
		case Scene.QuestBtl_04_03:
			return 9;
		case Scene.TutorialEnd_01:
			return 10;
		}
		return -1;
	}
}
