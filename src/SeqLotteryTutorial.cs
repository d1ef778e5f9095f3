/*
 * Runs a tutorial drama on top of the lottery screen. StartTutorial must come first: it creates
 * the tutorial panel, loads the drama text for the current part and chapter, and sets WaitLoad.
 * Update then starts the event once the panel's textures are ready. HoldTutorialDrama records a
 * command name and holds the drama. Update releases the hold for "LoadLottery" once the lottery
 * fade-in ends, and OnTapGUI releases it for "UserInput". Other keyword methods map strings onto
 * the private enums to point at or isolate the gacha button.
 */
using System;
using UnityEngine;

public class SeqLotteryTutorial : MonoBehaviour
{
	/// <summary>
	/// Order matters: Update ignores every value from DramaEnd onward. None, which Awake sets,
	/// therefore keeps it idle until StartTutorial.
	/// </summary>
	public enum TutorialSeqState
	{
		WaitLoad,
		Drama,
		DramaEnd,
		None,
		Max
	}

	private enum TutorialCommand
	{
		Error = -1,
		HidePanel,
		Max
	}

	private enum PointCommand
	{
		Error = -1,
		GachaBtn,
		Max
	}

	public Transform _uiRoot;

	public GameObject _nullTutorial;

	private SeqLottery _seqLottery;

	private PanelTutorialDialog _panelTutorial;

	/// <summary>
	/// Set together with _holdCommand by HoldTutorialDrama and cleared together when the drama
	/// resumes.
	/// </summary>
	private bool _isHolding;

	private string _holdCommand;

	private SeqLotteryTutorial.TutorialSeqState _state;

	private void Awake()
	{
		this._panelTutorial = null;
		this._isHolding = false;
		this._holdCommand = string.Empty;
		this._state = SeqLotteryTutorial.TutorialSeqState.None;
	}

	private void Update()
	{
		if (this._state >= SeqLotteryTutorial.TutorialSeqState.DramaEnd)
		{
			return;
		}
		switch (this._state)
		{
		case SeqLotteryTutorial.TutorialSeqState.WaitLoad:
			if (this._panelTutorial.IsTextureReady())
			{
				this._panelTutorial.StartEvent(base.gameObject, null);
				this._state = SeqLotteryTutorial.TutorialSeqState.Drama;
			}
			break;
		case SeqLotteryTutorial.TutorialSeqState.Drama:
			if (this._isHolding && this._holdCommand == "LoadLottery" && this._seqLottery.IsEndFadeIn())
			{
				this.HoldResetAndResume();
			}
			break;
		}
		if (this._state != SeqLotteryTutorial.TutorialSeqState.WaitLoad)
		{
			this.CheckStepEnd();
		}
	}

	private void HoldResetAndResume()
	{
		this._holdCommand = string.Empty;
		this._isHolding = false;
		this._panelTutorial.ResumeTutorialEvent();
	}

	/// <summary>
	/// Reuses an existing panel. The resource path is "Data/Drama/main0-" plus the part name plus
	/// "v01", and the chapter number is passed as text.
	/// </summary>
	public void StartTutorial()
	{
		this._seqLottery = base.GetComponent<SeqLottery>();
		if (this._panelTutorial == null)
		{
			this._panelTutorial = PanelTutorialDialog.Create(this._nullTutorial);
		}
		string text = "Data/Drama/main0-" + TutorialManager.GetCurrentPartName() + "v01";
		TextAsset dramaTxt = Resources.Load(text) as TextAsset;
		int currentChapterNo = TutorialManager.GetCurrentChapterNo();
		this._panelTutorial.LoadDramaData(dramaTxt.text, currentChapterNo.ToString());
		this._panelTutorial.EnableTouchBlock(true);
		this._state = SeqLotteryTutorial.TutorialSeqState.WaitLoad;
	}

	private void CheckStepEnd()
	{
	}

	/// <summary>
	/// Enum.Parse throws ArgumentException for an unknown name, which maps to Error and does
	/// nothing. A numeric string parses too. Only HidePanel acts.
	/// </summary>
	private void SequenceCommand(object param)
	{
		string path = (string)param;
		SeqLotteryTutorial.TutorialCommand tutorialCommand;
		try
		{
			tutorialCommand = (SeqLotteryTutorial.TutorialCommand)((int)Enum.Parse(typeof(SeqLotteryTutorial.TutorialCommand), path));
		}
		catch (ArgumentException)
		{
			tutorialCommand = SeqLotteryTutorial.TutorialCommand.Error;
		}
		switch (tutorialCommand)
		{
		case SeqLotteryTutorial.TutorialCommand.HidePanel:
			this._panelTutorial.HidePanel();
			break;
		}
	}

	/// <summary>
	/// Every tap re-enables the touch block and hides the panel. The drama resumes only when it is
	/// held on "UserInput".
	/// </summary>
	public void OnTapGUI()
	{
		if (this._panelTutorial == null)
		{
			return;
		}
		this._panelTutorial.EnableTouchBlock(true);
		this._panelTutorial.HidePanel();
		if (this._isHolding && this._holdCommand == "UserInput")
		{
			this._isHolding = false;
			this._holdCommand = string.Empty;
			this._panelTutorial.ResumeTutorialEvent();
		}
	}

	/// <summary>
	/// Converts the gacha button's world position into UI units by dividing by the root's y scale.
	/// With scale 0.0025 the factor is 400, so (0.5, -0.2) becomes (200, -80), and z is dropped. An
	/// unknown keyword or missing button leaves the pointer at zero.
	/// </summary>
	private void SetPointerIcon(string keyword)
	{
		Vector2 zero = Vector2.zero;
		float num = 1f;
		Vector3 localScale = this._uiRoot.localScale;
		num /= localScale.y;
		PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.BottomRight;
		SeqLotteryTutorial.PointCommand pointCommand;
		try
		{
			pointCommand = (SeqLotteryTutorial.PointCommand)((int)Enum.Parse(typeof(SeqLotteryTutorial.PointCommand), keyword));
		}
		catch (ArgumentException)
		{
			pointCommand = SeqLotteryTutorial.PointCommand.Error;
		}
		GameObject gameObject = null;
		if (pointCommand == SeqLotteryTutorial.PointCommand.GachaBtn)
		{
			gameObject = this._seqLottery.GetGachaBtnObj();
			if (gameObject != null)
			{
				Vector3 position = gameObject.transform.position;
				position *= num;
				zero = position;
			}
			dir = PanelTutorialDialog.PointDir.Bottom;
		}
		this._panelTutorial.SetPointer(zero, false, dir, true);
	}

	/// <summary>
	/// Blocks touches except on the first BoxCollider found under the gacha button, inactive
	/// children included. Other keywords leave input unchanged.
	/// </summary>
	private void DisableInputExcept(string keyword)
	{
		SeqLotteryTutorial.PointCommand pointCommand;
		try
		{
			pointCommand = (SeqLotteryTutorial.PointCommand)((int)Enum.Parse(typeof(SeqLotteryTutorial.PointCommand), keyword));
		}
		catch (ArgumentException)
		{
			pointCommand = SeqLotteryTutorial.PointCommand.Error;
		}
		GameObject gameObject = null;
		if (pointCommand == SeqLotteryTutorial.PointCommand.GachaBtn)
		{
			gameObject = this._seqLottery.GetGachaBtnObj();
			if (gameObject != null)
			{
				BoxCollider[] componentsInChildren = gameObject.transform.GetComponentsInChildren<BoxCollider>(true);
				if (componentsInChildren != null)
				{
					this._panelTutorial.EnableTouchBlocks(true, componentsInChildren[0], true);
				}
			}
		}
	}

	private void HoldTutorialDrama(string cmd)
	{
		this._isHolding = true;
		this._holdCommand = cmd;
	}
}
