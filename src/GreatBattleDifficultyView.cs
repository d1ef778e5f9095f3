/*
 * Shows the board's difficulty text and the current step percentage. Update polls the step in the
 * metadata's latest response each frame and rewrites the label only when it changes.
 */
using UnityEngine;

public class GreatBattleDifficultyView : BaseObject
{
	
    [SerializeField]
    UILabel _textView = null;

    [SerializeField]
    UILabel _labelStepNumber = null;

    GreatBattle.Board _board = null;
	
    /// <summary>
    /// Last step written to the label; Update compares against it to skip redundant writes.
    /// </summary>
    int _nowStep = 0;

    void Start()
    {
        // Start only refreshes the text when Initialize has already supplied a board.
        if (_board != null)
        {
            UpdateData();
        }
    }

    void Update()
    {
		int step = GreatBattle.MetaDataManager.GetInstance().lastResponse.step;
		if( step != _nowStep )
		{
			UpdateStep(step);
		}
    }
    
    public void Initialize(GreatBattle.Board board)
    {
        _board = board;

        UpdateData();
		
		int step = GreatBattle.MetaDataManager.GetInstance().lastResponse.step;
		UpdateStep(step);
    }

    void UpdateData()
    {
        if (_textView == null) {
            return;
        }

        _textView.text = _board.GetDifficultyText();
    }
	
	void UpdateStep(int step)
    {
		if (_labelStepNumber == null)
		{
			return;
		}

        // Uses NGUI color markup closed by [-]; for example, step 40 gives [fee914]40[-]%.
        _labelStepNumber.text = "[fee914]" + step + "[-]%";
		_nowStep = step;
	}
}
