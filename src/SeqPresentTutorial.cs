/*
 * Runs the tutorial drama over the present screen. StartTutorial takes the SeqPresent on this
 * object, creates the dialog once, loads drama text and enters WaitLoad; Update starts the event
 * once the textures are ready. A "LoadPresent" hold ends when the present screen's fade-in
 * finishes, and a "UserInput" hold ends on a tap. The run ends only when the drama is over and the
 * tutorial step is TutorialEnd, and it then advances the sequence if one is active.
 */
using System;
using UnityEngine;

public class SeqPresentTutorial : MonoBehaviour
{
	/// <summary>
	/// Member names double as the parsed keywords, and Max equals the two real members.
	/// </summary>
	private enum PointCommand
	{
		Error = -1,
		RevenantRecvBtn = 0,        // 送られたギフト：リデナント：受け取り
		ExitBtn,                    // 戻るボタン
		Max = 2
	}
	
	public enum TutorialSeqState
	{
		WaitLoad = 0,
		Drama,
		DramaEnd,
		None,
		Max
	}
	
	private enum TutorialCommand
	{
		Error = -1,
		HidePanel = 0,
		Max
	}

	public Transform _uiRoot;
	public GameObject _nullTutorial;

	/// <summary>
	/// Set by GetComponent in StartTutorial, so a SeqPresent must sit on the same GameObject.
	/// </summary>
	private SeqPresent _seqPresent;
	private PanelTutorialDialog _panelTutorial;
	private bool _isHolding;
	private string _holdCommand;
	private TutorialSeqState _state;

	private void Awake()
	{
		_panelTutorial = null;
		_isHolding = false;
		_holdCommand = string.Empty;
		_state = TutorialSeqState.None;
	}
	
	private void Update()
	{
		// This covers DramaEnd and None, so Update is idle before StartTutorial has created the
		// dialog.
		if( _state >= TutorialSeqState.DramaEnd ) return;
		
		switch( _state ) {
		case TutorialSeqState.WaitLoad:
			if( _panelTutorial.IsTextureReady() ) {
				_panelTutorial.StartEvent( gameObject, null );
				_state = TutorialSeqState.Drama;
			}
			break;
			
		case TutorialSeqState.Drama:
			// Only "LoadPresent" is polled here; a "UserInput" hold waits for OnTapGUI.
			if( _isHolding && _holdCommand == "LoadPresent" ) {
				if( _seqPresent.IsEndFadeIn() ) {
					HoldResetAndResume();
				}
			}
			break;
		}
		
		if( _state != TutorialSeqState.WaitLoad ) {
			CheckStepEnd();
		}
	}
	
	private void HoldResetAndResume()
	{
		_holdCommand = string.Empty;
		_isHolding = false;
		_panelTutorial.ResumeTutorialEvent();
	}
	
	public void StartTutorial()
	{
		_seqPresent = GetComponent<SeqPresent>();

		if( _panelTutorial == null ) {
			_panelTutorial = PanelTutorialDialog.Create( _nullTutorial );
		}
		
		string path = "Data/Drama/main0-" + TutorialManager.GetCurrentPartName() + "v01";
		TextAsset txt = Resources.Load( path ) as TextAsset;
		int stage = TutorialManager.GetCurrentChapterNo();
		_panelTutorial.LoadDramaData( txt.text, stage.ToString() );
		_panelTutorial.EnableTouchBlock( true );

		_state = TutorialSeqState.WaitLoad;
	}
	
	private void CheckStepEnd()
	{
		if( _panelTutorial.IsEnd() ) {
			if( _isHolding ) {
				// Holds on either "UserInput" or "ExitTimeDrive" postpone the end, while other
				// holds do not.
				if( _holdCommand == "UserInput" || _holdCommand == "ExitTimeDrive" ) return;
			}
			
			// If the drama is over but the step is not TutorialEnd, the state stays Drama and this
			// check repeats every frame.
			if( TutorialManager.GetCurrentTutorialStep() == TutorialManager.Step.TutorialEnd ) {
				_state = TutorialSeqState.DramaEnd;
				
				if( TutorialManager.IsTutorialSequence() ) {
					TutorialManager.NextTutorialSequence( false );
				}
			}
		}
	}
	
	private void SequenceCommand( object param )
	{
		string str = (string)param;
		TutorialCommand cmd;
		try {
			cmd = (TutorialCommand)Enum.Parse( typeof( TutorialCommand ), str );
		}
		catch( ArgumentException ) {
			cmd = TutorialCommand.Error;
		}
		
		switch( cmd ) {
		case TutorialCommand.HidePanel:
			_panelTutorial.HidePanel();
			break;
		}
	}
	
	//タッチした時
	public void OnTapGUI()
	{
		// Taps are handled whenever the dialog exists, whether or not it is active.
		if( _panelTutorial == null ) return;
		
		_panelTutorial.EnableTouchBlock( true );
		_panelTutorial.HidePanel();
		
		//ユーザー操作で待ち合わせだった場合は解除する
		if( _isHolding && _holdCommand == "UserInput" ) {
			_isHolding = false;
			_holdCommand = string.Empty;
			_panelTutorial.ResumeTutorialEvent();
		}
	}

	private void SetPointerIcon( string keyword )
	{
		// The offset is always zero here; only the direction depends on the keyword: BottomRight
		// by default and TopRight for ExitBtn.
		Vector2 offset = Vector2.zero;
		PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.BottomRight;
		PointCommand pc;
		try {
			pc = (PointCommand)Enum.Parse( typeof( PointCommand ), keyword );
		}
		catch( ArgumentException ) {
			pc = PointCommand.Error;
		}
		
		switch( pc ) {
		case PointCommand.RevenantRecvBtn:
			dir = PanelTutorialDialog.PointDir.BottomRight;
			break;
		case PointCommand.ExitBtn:
			dir = PanelTutorialDialog.PointDir.TopRight;
			break;
		}
		
		_panelTutorial.SetPointer( offset, false, dir, true );
	}

	private void DisableInputExcept( string keyword )
	{
		PointCommand cmd;
		try {
			cmd = (PointCommand)Enum.Parse( typeof( PointCommand ), keyword );
		}
		catch( ArgumentException ) {
			cmd = PointCommand.Error;
		}
		
		GameObject objBtn = null;
		switch( cmd ) {
		case PointCommand.RevenantRecvBtn:
			objBtn = _seqPresent.GetRevenantElem();
			if( objBtn != null ) {
				// Only the BoxCollider at child path "btn_green" under the revenant element is
				// handed to the touch block.
				BoxCollider col = WidgetUtil.FindChildByPath<BoxCollider>( objBtn.transform, "btn_green" );
				if( col != null ) {
					_panelTutorial.EnableTouchBlocks( true, col, true );
				}
			}
			break;
			
		case PointCommand.ExitBtn:
		{
			//ギフト画面戻るボタン
			objBtn = _seqPresent.GetExitBtn();
			if( objBtn != null ) {
				// The first collider is the button's own if it has one, otherwise the first in its
				// hierarchy, inactive ones included.
				BoxCollider[] box4 = objBtn.transform.GetComponentsInChildren<BoxCollider>(true);
				if( box4 != null ) {
					_panelTutorial.EnableTouchBlocks( true, box4[0], true );
				}
			}
		}
			break;
		}
	}
	
	private void HoldTutorialDrama( string cmd )
	{
		// "UserInput" and "ExitTimeDrive" holds delay CheckStepEnd, and Update releases a
		// "LoadPresent" hold.
		_isHolding = true;
		_holdCommand = cmd;
	}
}
