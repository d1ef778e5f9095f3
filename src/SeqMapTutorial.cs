/*
 * Drives a scripted tutorial drama on top of the map scene by tying a PanelTutorialDialog to the
 * SeqMap it is given. StartTutorial creates the dialog and LoadEventData loads the drama text for
 * the current part and chapter; Update then waits for the dialog's textures and starts the event.
 * While the drama runs, a hold command names a condition that pauses it: either a user tap, which
 * OnTapGUI handles, or a map transition that Update polls on SeqMap. When the dialog reports its
 * end, CheckStepEnd moves TutorialManager to the next chapter. The private helpers take keyword
 * strings, parse them into PointCommand or TutorialCommand, and then place the finger, the pointer
 * or a touch block on the matching map control.
 */
using UnityEngine;
using System;

public class SeqMapTutorial : MonoBehaviour {

	/// <summary>
	/// Its y scale turns world positions into UI-root units in SetPointerIcon.
	/// </summary>
	public Transform				_uiRoot;
	public Camera					_cam2d;
	/// <summary>
	/// Passed to PanelTutorialDialog.Create the first time StartTutorial runs; later calls reuse
	/// the dialog it returns.
	/// </summary>
	public GameObject				_nullTutorial;
	// Tutorial event.
	private PanelTutorialDialog	_panelTutorial;
	/// <summary>
	/// Update compares this with &gt;=, so it relies on the declaration order of TutorialSeqState.
	/// </summary>
	private TutorialSeqState		_state;
	private TextAsset				_curDramaTxt;

	/// <summary>
	/// OnTapGUI restores this panel's depth to _orgDepth when a UserInput hold is released, and
	/// then clears the reference.
	/// </summary>
	private UIPanel				_activePanel;
	private int					_orgDepth;

	/// <summary>
	/// Read from TutorialManager; only "B" and "C" move the state on from WaitLoad, and the name
	/// also picks the drama resource.
	/// </summary>
	private string				_partName;
	private int					_chapter;
	/// <summary>
	/// While this is true, _holdCommand names what must happen before the drama may resume; the
	/// checks compare it by exact string.
	/// </summary>
	private bool				_isHolding;
	private string				_holdCommand;

	private SeqMap				_seqMap;

	/// <summary>
	/// Landmark ids passed to SeqMap.GetLandmarkIcon for the PastLandmark01 to PastLandmark03
	/// commands.
	/// </summary>
	private const int			_pastMapLandmarkID_01 = 1;
	private const int			_pastMapLandmarkID_02 = 2;
	private const int			_pastMapLandmarkID_03 = 3;
	/// <summary>
	/// Indices into the past quest list: 0 is the quest the pointer and touch block target, 1 is
	/// the boss battle.
	/// </summary>
	private const int			_pastMapQuestIndex = 0;
	private const int			_bossBattleIndex = 1;
	/// <summary>
	/// Age ids passed to SeqMap.GetTimeDriveAgePanel for the past and modern time-drive panels.
	/// </summary>
	private const int			_timeDrivePastAgeId = 11;
	private const int			_timeDriveModernAgeId = 1;

	// ********************************************
	//    Game Update/Resetting
	// ********************************************

	void Awake(){
		Init();
	}

	/// <summary>
	/// Sets the state to None, so Update does nothing until LoadEventData sets WaitLoad.
	/// </summary>
	void Init(){
		_panelTutorial	= null;
		_activePanel	= null;
		_curDramaTxt	= null;
		_partName		= string.Empty;
		_chapter		= 0;
		_state			= TutorialSeqState.None;
	}

	/// <summary>
	/// 同一チャプター内でリスタートがあるので用意しておく
	/// </summary>
	public void Restart(){
		LoadEventData();
	}

	// Update is called once per frame
	void Update () {
		// DramaEnd, None and Max are declared after the two part states, so all three stop
		// per-frame work.
		if(_state >= TutorialSeqState.DramaEnd){ return; }
		switch(_state){
		case TutorialSeqState.WaitLoad:
			// Polls every frame until the dialog's textures are loaded, and only then starts the
			// event, passing this object to it.
			if(_panelTutorial.IsTextureReady()){
				_panelTutorial.StartEvent(gameObject);
				if(_partName == "B"){
					_state = TutorialSeqState.PartB;
				}else
				if(_partName == "C"){
					_state = TutorialSeqState.PartC;
				}
			}
			break;

		case TutorialSeqState.PartB:

			// PartBのステート(ほぼ演出を見られる状態)
			if(!_isHolding){ }else
			{
				// A UserInput hold is left for OnTapGUI to release; Update does nothing for it.
				if(_isHolding && _holdCommand == "UserInput"){ }else
				if(_holdCommand == "LoadHome"){
					// Each branch polls one SeqMap predicate and releases the hold when that
					// transition reports done.
					if(_seqMap.TutorialIsEndHomeFadeIn()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "LoadTimeDrive"){
					if(_seqMap.TutorialIsEndGadgetDriveFadein()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "ExitTimeDrive"){
					// In Part B, leaving time drive waits for the effect toward the past; Part C
					// waits for the effect toward home instead.
					if(_seqMap.TutorialIsEndTimeDrive2PastEffect()){
						HoldResetAndResume();
					}
				}
			}
			break;

		case TutorialSeqState.PartC:

			// PartCのステート(ほぼ演出を見られる状態)
			if(!_isHolding){ }else
			{
				if(_isHolding && _holdCommand == "UserInput"){ }else
				if(_holdCommand == "LoadPastMap"){
					if(_seqMap.TutorialIsEndPastMapFadeIn()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "LoadHome"){
					if(_seqMap.TutorialIsEndHomeFadeIn()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "PastQuestBringIn"){
					// PastQuestBringIn and LoadPastQuestList both wait on the same quest-list
					// fade-in check.
					if(_seqMap.TutorialIsEndQuestListFadeIn()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "LoadPastQuestList"){
					if(_seqMap.TutorialIsEndQuestListFadeIn()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "LoadHelperList"){
					if(_seqMap.TutorialIsEndPastHelperListFadeIn()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "WaitMenuOpen"){
					if(_seqMap.TutorialIsEndMenuOpen()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "WaitStartClearBonus"){
					// This releases the hold when the clear bonus starts, not when it ends;
					// WaitEndClearBonus below waits for the end.
					if(_seqMap.TutorialIsStartClearBonus()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "WaitEndClearBonus"){
					if(_seqMap.TutorialIsEndClearBonus()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "WaitEndTreasureBox"){
					if(_seqMap.TutorialIsEndTreasureBox()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "WaitEndBossBattleOpen"){
					if(_seqMap.TutorialIsEndBossBattleOpen()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "LoadTimeDrive"){
					if(_seqMap.TutorialIsEndGadgetDriveFadein()){
						HoldResetAndResume();
					}
				}else
				if(_holdCommand == "ExitTimeDrive"){
					if(_seqMap.TutorialIsEndTimeDrive2HomeEffect()){
						HoldResetAndResume();
					}
				}
			}
			break;
		}
		// This also runs in the frame WaitLoad moves to a part state, so the end check starts at
		// once.
		if(_state != TutorialSeqState.WaitLoad){
			CheckStepEnd();
		}
	}

	/// <summary>
	/// Keyword strings must match these names exactly, because Enum.Parse is called without
	/// ignoring case; anything else becomes Error.
	/// </summary>
	private enum PointCommand{
		Error = -1,
		Search,
		Gadget,
		MapExit,
		TimeDriveSelectPast,
		TimeDriveSelectHome,
		TimeDrivePastPanel,
		TimeDriveModernPanel,
		PastLandmark01,
		PastLandmark02,
		PastLandmark03,
		PastQuest,
		BossBattle,
		QuestProgress,
		QuestTreasure,
		HelperList,
		QuestListExit,
		Menu,
		MenuParty,
		MenuGacha,
		MenuWeapon,
		MenuHome,
		Present,
		SearchMainElem,
		SearchAdvElem,
		SearchKizunaElem,
		SearchOK,
		SearchExit,
		Max
	}

	/// <summary>
	/// SequenceCommand acts only on HidePanel, HidePointer, HideFinger and DisableTouchBlock.
	/// </summary>
	private enum TutorialCommand{
		Error = -1,
		BringQuestList = 0,
		BringMainMenu,
		HidePanel,
		HidePointer,
		HideFinger,
		DisableTouchBlock,
		ShowCommonDialog,
		Max
	}

	/// <summary>
	/// Releases the current hold whatever its command is, after hiding the finger.
	/// </summary>
	public void AgeSelectFinished(){
		_panelTutorial.HideFinger();
		HoldResetAndResume();
	}

	/// <summary>
	/// Clears the hold, turns the touch block back on, resumes the drama and tells SequenceManager
	/// that the transition is finished.
	/// </summary>
	private void HoldResetAndResume(){
		_holdCommand	= string.Empty;
		_isHolding		= false;
		_panelTutorial.EnableTouchBlock(true);
		_panelTutorial.ResumeTutorialEvent();
		SequenceManager.FinishTransition();
	}

	/// <summary>
	/// Order matters: Update treats every value from DramaEnd onward as inactive.
	/// </summary>
	public enum TutorialSeqState{
		WaitLoad,
		PartB,
		PartC,
		DramaEnd,
		None,
		Max
	}

	/// <summary>
	/// Must run before Restart or LoadEventData, because both use _panelTutorial without a null
	/// check.
	/// </summary>
	public void StartTutorial(SeqMap seqMap){
		_seqMap	= seqMap;
		// Load event data.
		if(_panelTutorial == null){
			_panelTutorial = PanelTutorialDialog.Create(_nullTutorial);
		}
		LoadEventData();
	}

	/// <summary>
	/// Safe to call before StartTutorial; it does nothing while no dialog exists.
	/// </summary>
	public void EndTutorial(){
		if(_panelTutorial != null){
			_panelTutorial.End();
		}
	}

	/// <summary>
	/// Reads the part and chapter again on each call, which is why Restart can reuse it within a
	/// chapter.
	/// </summary>
	public void LoadEventData(){
		_partName = TutorialManager.GetCurrentPartName();
		_chapter = TutorialManager.GetCurrentChapterNo();
		string sPath = "Data/Drama/";
		// For part "B" this gives "Data/Drama/main0-Bv01", loaded through Resources without a file
		// extension.
		sPath += "main0-"+_partName + "v01";
		_curDramaTxt = Resources.Load(sPath) as TextAsset;
		// The chapter is passed as text; chapter 3 becomes "3".
		_panelTutorial.LoadDramaData(_curDramaTxt.text, _chapter.ToString());
		_panelTutorial.EnableTouchBlock(true);

		// Sends Update back to polling texture readiness before the event starts again.
		_state = TutorialSeqState.WaitLoad;
	}

	/// <summary>
	/// チュートリアルシーン終了チェック
	/// </summary>
	private void CheckStepEnd(){
		if(_panelTutorial.IsEnd()){
			if(_isHolding){
				// While the drama waits for a tap or for the time-drive exit, its end is deferred
				// so the pending step can finish first.
				if(_holdCommand == "UserInput" || _holdCommand == "ExitTimeDrive"){ return; }
			}
			// 完全終了
			_state = TutorialSeqState.DramaEnd;
			// DramaEnd is set before the chapter advances, so later frames stop running Update
			// work and this check.
			TutorialManager.NextChapter();
			TutorialManager.Scene scene = TutorialManager.GetCurrentTutorialScene();
			// The next tutorial sequence is started only while TutorialManager still reports a
			// tutorial sequence.
			if(TutorialManager.IsTutorialSequence()){
				TutorialManager.NextTutorialSequence(false);
			}
		}
	}

	public void OnTapGUI(){
		// 表示されてない場合はスキップ
		if(_panelTutorial == null){ return; }
		// イベント中はボタン制限をする
		if(_holdCommand == "WaitEndClearBonus"){ return; }
		// Each tap that gets past the two guards above hides the panel, finger and pointer and
		// turns the touch block on, whatever the state.
		_panelTutorial.EnableTouchBlock(true);
		_panelTutorial.HidePanel();
		_panelTutorial.HideFinger();
		_panelTutorial.HidePointer();
		// The hold is released by taps only in the running states; WaitLoad, None and DramaEnd are
		// excluded.
		if(
			_state != TutorialSeqState.None &&
			_state != TutorialSeqState.DramaEnd &&
			_state != TutorialSeqState.WaitLoad
		){
			if(_isHolding){
				// Holds other than UserInput ignore the tap and stay in place until Update sees
				// their condition.
				if(_holdCommand == "UserInput"){
					_isHolding		= false;
					_holdCommand	= string.Empty;
					_panelTutorial.ResumeTutorialEvent();
					// Called straight away so that a drama which ended during the hold finishes on
					// this tap.
					CheckStepEnd();
					if(_activePanel != null){
						_activePanel.depth = _orgDepth;
						_activePanel = null;
					}
				}
			}
		}
	}

	/// <summary>
	/// Takes the command as an object and casts it to string; an unknown name becomes Error and
	/// nothing happens.
	/// </summary>
	private void SequenceCommand(object param){
		string sValue				= (string)param;
		TutorialCommand eTutorialCmd;
		try{
			eTutorialCmd			= (TutorialCommand)Enum.Parse(typeof(TutorialCommand), sValue);
		}catch(ArgumentException){	eTutorialCmd			= TutorialCommand.Error; }
		switch(eTutorialCmd){
		case TutorialCommand.HidePanel:
			_panelTutorial.HidePanel();
			break;
		case TutorialCommand.HidePointer:
			_panelTutorial.HidePointer();
			break;
		case TutorialCommand.HideFinger:
			_panelTutorial.HideFinger();
			break;

		case TutorialCommand.DisableTouchBlock:
			_panelTutorial.EnableTouchBlock(false);
			break;
		}
	}

	// 手の表示コマンド．
	private void SetFingerIcon(string keyword){
		// Only the two time-drive selections get a horizontal swipe; every other keyword passes
		// zero start and end points.
		Vector2 start				= Vector2.zero;
		Vector2 end					= Vector2.zero;
		PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.TopLeft;
		PointCommand ePointCmd;
		try{
			ePointCmd				= (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}catch(ArgumentException){	ePointCmd				= PointCommand.Error; }
		// TimeDriveSelectPast swipes from x 200 to x -200, right to left; TimeDriveSelectHome does
		// the reverse.
		switch(ePointCmd){
		case PointCommand.TimeDriveSelectPast:
			start.x	= 200f;
			end.x	= -200f;
			break;
		case PointCommand.TimeDriveSelectHome:
			start.x	= -200f;
			end.x	= +200f;
			break;
		default:
			break;
		}
		_panelTutorial.SetFinger(start, end, 2.0f, dir);
	}

	// ポインターの表示コマンド．
	private void SetPointerIcon(string keyword){
		// Position stays at zero unless a quest-list element supplies one; the arrow direction
		// defaults to BottomRight.
		Vector2 pos					= Vector2.zero;
		// With a root y scale of 0.0025 the factor is 400, so a world x of 0.5 becomes 200 UI
		// units.
		float defaultAnchor			= 1f / _uiRoot.localScale.y;
		PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.BottomRight;
		PointCommand ePointCmd;
		try{
			ePointCmd				= (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}catch(ArgumentException){	ePointCmd				= PointCommand.Error; }
		bool active = true;
		switch(ePointCmd){
		case PointCommand.QuestProgress:
			// For QuestProgress, with a scaled x of 200 and y of 100, the pointer goes to (165,
			// 107).
			MapQuestListElem element = _seqMap.GetPastQuestListItem(_pastMapQuestIndex);
			if(element != null){
				Vector3 targetPos = element.cachedTransform.position;
				targetPos *= defaultAnchor;
				pos.x = targetPos.x - 35;
				pos.y = targetPos.y + 7;
				// Found elements pass active as false to SetPointer; if the element is missing,
				// active stays true at position zero.
				active = false;
			}
			break;

		case PointCommand.QuestTreasure:
			MapQuestListElem element2 = _seqMap.GetPastQuestListItem(_pastMapQuestIndex);
			if(element2 != null){
				Vector3 targetPos = element2.cachedTransform.position;
				targetPos *= defaultAnchor;
				pos.x = targetPos.x + 190f;
				pos.y = targetPos.y + 20f;
				active = false;
			}
			break;

		// The keywords below only change the arrow direction; the position stays at zero.
		case PointCommand.MapExit:
		case PointCommand.PastLandmark03:
		case PointCommand.HelperList:
		case PointCommand.QuestListExit:
		case PointCommand.SearchExit:
			dir = PanelTutorialDialog.PointDir.TopRight;
			break;

		case PointCommand.Menu:
		case PointCommand.MenuGacha:
		case PointCommand.MenuHome:
		case PointCommand.Present:
			dir = PanelTutorialDialog.PointDir.BottomRight;
			break;

		case PointCommand.MenuParty:
		case PointCommand.MenuWeapon:
			dir = PanelTutorialDialog.PointDir.BottomLeft;
			break;

		case PointCommand.PastQuest:
			dir = PanelTutorialDialog.PointDir.Top;
			break;

		case PointCommand.BossBattle:
			dir = PanelTutorialDialog.PointDir.Bottom;
			break;

		case PointCommand.PastLandmark01:
		case PointCommand.SearchMainElem:
		case PointCommand.SearchAdvElem:
		case PointCommand.SearchKizunaElem:
			dir = PanelTutorialDialog.PointDir.Right;
			break;

		case PointCommand.Search:
		case PointCommand.Gadget:
		case PointCommand.PastLandmark02:
			break;
		}
		// Keywords not listed above, including Error, keep the BottomRight default.
		_panelTutorial.SetPointer(pos, false, dir, active);
	}

	//	入力を制限するための処理。指定のもの以外を選択できなくする．
	private void DisableInputExcept(string keyword){
		// Turns a keyword into a touch block that leaves only the named control reachable;
		// keywords without a case do nothing except reset _orgDepth.
		PointCommand ePointCmd;
		try{
			ePointCmd			= (PointCommand)Enum.Parse(typeof(PointCommand), keyword);
		}catch(ArgumentException){ePointCmd					= PointCommand.Error; }
		_orgDepth				= 0;
		switch(ePointCmd){
		case PointCommand.Search:
			SetTouchBlockGameObject(_seqMap.GetSearchBtn());
			break;

		case PointCommand.Gadget:
			UIPanel gadgetPanel = _seqMap.GetGadgetPanel();
			if(gadgetPanel != null){
				// Passing true to GetComponentsInChildren also searches inactive children; the
				// first collider found is the one left open.
				BoxCollider[] boxCollider = gadgetPanel.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.MapExit:
			GameObject pastMapExit = _seqMap.GetPastMapExit();
			if(pastMapExit != null){
				BoxCollider[] boxCollider = pastMapExit.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.TimeDrivePastPanel:
			// Uses age id 11 for the past panel; the modern case uses id 1.
			TDEraElem timeDrivePast = _seqMap.GetTimeDriveAgePanel(_timeDrivePastAgeId);
			if(timeDrivePast != null){
				BoxCollider[] boxCollider = timeDrivePast.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.TimeDriveModernPanel:
			TDEraElem timeDriveModern = _seqMap.GetTimeDriveAgePanel(_timeDriveModernAgeId);
			if(timeDriveModern != null){
				BoxCollider[] boxCollider = timeDriveModern.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.PastLandmark01:
			SetTouchBlockPastLandmark(_pastMapLandmarkID_01);
			break;

		case PointCommand.PastLandmark02:
			SetTouchBlockPastLandmark(_pastMapLandmarkID_02);
			break;

		case PointCommand.PastLandmark03:
			SetTouchBlockPastLandmark(_pastMapLandmarkID_03);
			break;

		case PointCommand.PastQuest:
			MapQuestListElem pastQuest = _seqMap.GetPastQuestListItem(_pastMapQuestIndex);
			if(pastQuest != null){
				BoxCollider[] boxCollider = pastQuest.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.BossBattle:
			// The boss battle is the item at index 1 of the past quest list.
			MapQuestListElem bossBattle = _seqMap.GetPastQuestListItem(_bossBattleIndex);
			if(bossBattle != null){
				BoxCollider[] boxCollider = bossBattle.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.HelperList:
			GameObject helperListPanel = _seqMap.GetPastHelperListPanel();
			if(helperListPanel != null){
				BoxCollider[] boxCollider = helperListPanel.transform.GetComponentsInChildren<BoxCollider>(true);
				if(boxCollider != null){
					_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
				}
			}
			break;

		case PointCommand.QuestListExit:
			SetTouchBlockGameObject(_seqMap.GetPastQuestListExitObject());
			break;

		case PointCommand.Present:
			SetTouchBlockGameObject(_seqMap.GetPresentBtn());
			break;

		case PointCommand.Menu:
			SetTouchBlockGameObject(_seqMap.GetMenuBtn());
			break;

		case PointCommand.MenuParty:
		case PointCommand.MenuGacha:
		case PointCommand.MenuWeapon:
		case PointCommand.MenuHome:
			SetTouchBlockMenuItem(ePointCmd);
			break;

		case PointCommand.SearchMainElem:
			// The three search elements differ only in the type and flag passed to GetSearchElem.
			SetTouchBlockGameObject(_seqMap.GetSearchElem(DispSearchPlaceInfoWithQuest.Type.Main, true));
			break;

		case PointCommand.SearchAdvElem:
			SetTouchBlockGameObject(_seqMap.GetSearchElem(DispSearchPlaceInfoWithQuest.Type.None, false));
			break;

		case PointCommand.SearchKizunaElem:
			SetTouchBlockGameObject(_seqMap.GetSearchElem(DispSearchPlaceInfoWithQuest.Type.None, true));
			break;

		case PointCommand.SearchOK:
			SetTouchBlockGameObject(_seqMap.GetSearchConfirmOK());
			break;

		case PointCommand.SearchExit:
			SetTouchBlockGameObject(_seqMap.GetSearchStopBtn());
			break;
		}
	}

	/// <summary>
	/// Opens the first collider under the landmark icon with the given id, and does nothing if
	/// SeqMap returns no icon.
	/// </summary>
	private void SetTouchBlockPastLandmark(int id){
		PastPlaceIcon icon = _seqMap.GetLandmarkIcon(id);
		if(icon != null){
			BoxCollider[] boxCollider = icon.transform.GetComponentsInChildren<BoxCollider>(true);
			if(boxCollider != null){
				_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
			}
		}
	}

	/// <summary>
	/// UIButtonControlでGameObjectについてるやつ用
	/// </summary>
	private void SetTouchBlockGameObject(GameObject obj){
		if(obj != null){
			// Used for controls whose collider sits on or under a plain GameObject; a null object
			// is skipped.
			BoxCollider[] boxCollider = obj.transform.GetComponentsInChildren<BoxCollider>(true);
			if(boxCollider != null){
				_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
			}
		}
	}

	/// <summary>
	/// Maps the four menu commands to their buttons; any other command leaves the button null and
	/// blocks nothing.
	/// </summary>
	private void SetTouchBlockMenuItem(PointCommand cmd){
		UIButton btn = null;
		switch(cmd){
		case PointCommand.MenuHome:
			btn = _seqMap.GetMenuHomeBtn();
			break;
		case PointCommand.MenuParty:
			btn = _seqMap.GetMenuPartyBtn();
			break;
		case PointCommand.MenuWeapon:
			btn = _seqMap.GetMenuWeaponBtn();
			break;
		case PointCommand.MenuGacha:
			btn = _seqMap.GetMenuGachaBtn();
			break;
		}
		if(btn != null){
			BoxCollider[] boxCollider = btn.transform.GetComponentsInChildren<BoxCollider>(true);
			if(boxCollider != null){
				_panelTutorial.EnableTouchBlocks(true, boxCollider[0], true);
			}
		}
	}

	/// <summary>
	/// Once this is set, Update polls the named condition, or waits for a tap in the case of
	/// "UserInput", before the drama resumes.
	/// </summary>
	private void HoldTutorialDrama(string cmd){
		_isHolding			= true;
		_holdCommand		= cmd;
	}

}
