/*
 * Runs the tutorial drama over the reward screen. StartTutorial takes the SeqReward on this
 * object, creates the dialog once, loads drama text, puts the dialog on the "DetailCard" layer and
 * enters WaitLoad; Update then starts the event when textures are ready. A "LoadRewardResult" hold
 * resumes when the result fade-in finishes, and a "UserInput" hold on a tap. Only the exit button
 * has pointer and touch handling. No code here sets _state to DramaEnd, so Update keeps running
 * its Drama case.
 */
using System;
using UnityEngine;

public class SeqRewardTutorial : MonoBehaviour
{
	private enum PointCommand
	{
		Error = -1,
		ExitBtn = 0,
		Max = 1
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
	/// Set by GetComponent in StartTutorial, so a SeqReward must sit on the same GameObject.
	/// </summary>
	private SeqReward _seqReward;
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
		// This covers DramaEnd and None, so nothing runs before StartTutorial creates the dialog.
		if( _state >= TutorialSeqState.DramaEnd ) return;
		
		switch( _state ) {
		case TutorialSeqState.WaitLoad:
			if( _panelTutorial.IsTextureReady() ) {
				_panelTutorial.StartEvent( gameObject, null );
				_state = TutorialSeqState.Drama;
			}
			break;
			
		case TutorialSeqState.Drama:
			// Only "LoadRewardResult" is polled; other holds wait for a tap in OnTapGUI.
			if( _isHolding && _holdCommand == "LoadRewardResult" ) {
				if( _seqReward.IsEndResultFadeIn() ) {
					HoldResetAndResume();
				}
			}
			break;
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
		_seqReward = GetComponent<SeqReward>();

		if( _panelTutorial == null ) {
			_panelTutorial = PanelTutorialDialog.Create( _nullTutorial );
		}
		
		string path = "Data/Drama/main0-" + TutorialManager.GetCurrentPartName() + "v01";
		TextAsset txt = Resources.Load( path ) as TextAsset;
		int stage = TutorialManager.GetCurrentChapterNo();
		// The chapter number is passed as text, so chapter 3 becomes "3".
		_panelTutorial.LoadDramaData( txt.text, stage.ToString() );
		_panelTutorial.EnableTouchBlock( true );
		_panelTutorial.SetLayer( "DetailCard" );

		_state = TutorialSeqState.WaitLoad;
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
		Vector2 offset = Vector2.zero;
		// The scale is used to convert the button position into UI units, and the pointer is
		// placed at that offset with the TopRight direction.
		float scale = 1f / _uiRoot.localScale.y;
		PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.BottomRight;
		PointCommand pc;
		try {
			pc = (PointCommand)Enum.Parse( typeof( PointCommand ), keyword );
		}
		catch( ArgumentException ) {
			pc = PointCommand.Error;
		}
		
		GameObject objExit = null;
		switch( pc ) {
		case PointCommand.ExitBtn:
			objExit = _seqReward.GetExitBtnObj();
			if( objExit != null ) {
				Vector3 pos = objExit.transform.position;
				pos *= scale;
				// Assigning the Vector3 to a Vector2 drops z. The pointer sits on the scaled
				// button position with no extra shift; with scale 400, a button at world (1.0,
				// 1.0) gives (400, 400).
				offset = pos;
				dir = PanelTutorialDialog.PointDir.TopRight;
			}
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
		
		GameObject objExit = null;
		switch( cmd ) {
		case PointCommand.ExitBtn:
		{
			//戻るボタン
			objExit = _seqReward.GetExitBtnObj();
			if( objExit != null ) {
				// The first collider is the button's own if it has one, otherwise the first in its
				// hierarchy, inactive ones included.
				BoxCollider[] box4 = objExit.transform.GetComponentsInChildren<BoxCollider>(true);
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
		// Update releases a "LoadRewardResult" hold, and OnTapGUI releases a "UserInput" hold.
		_isHolding = true;
		_holdCommand = cmd;
	}
}
