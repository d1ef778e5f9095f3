/*
 * Shows one story episode row. Refresh writes the number, title and year labels, then picks a
 * background, label colour and overlays by mode through MySetting, and moves the anchor up or down
 * by the parity of num while moving the year label the other way. In Complete mode it checks
 * whether the quest is the last main quest and, if so, may swap the Complete marker for ComingSoon
 * based on the episode step. Clicks reach the base handler only for Active rows, and IsCleared
 * exposes the same test.
 */
using System;
using UnityEngine;

public class OptionScenarioStoryElem : CommonScViewElemBase 
{
	public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionScenarioStoryElem";
	public const string kResPathEvent = "2D_WC/Prefab/Option/Scenario/OptionScenarioEventStoryElem";

	[SerializeField]
	private UILabel _id;
	
	[SerializeField]
	private UILabel _title;
	
	[SerializeField]
	private UILabel _dispYear;

	[SerializeField]
	private UISprite _icon;

	[SerializeField]
	private Transform _anchor;

	[SerializeField]
	private UIEventTrigger _button;

	[SerializeField]
	private GameObject _play = null; //再生ボタン
	
	[SerializeField]
	private GameObject _now = null;
	
	[SerializeField]
	private GameObject _complete;

    [SerializeField]
    private GameObject _comingsoon;

    private ContentInfo _cachedContentInfo;
	
	/// <summary>
	/// Indexed by MySetting's argument: 0 is greyed, 1 and 2 are normal, and 3 is complete.
	/// </summary>
	private string[] bgName = new string[]{
		"story_block_gr",
		"story_block",
		"story_block",
		"story_block_complete",
	};
	/// <summary>
	/// Uses the same index as bgName; entry 0 is the blue-grey and entries 1 to 3 share one value.
	/// </summary>
	private Color[] labelColor = new Color[]{
		new Color(106f/255f, 157f/255f, 194f/255f),
		new Color(255f, 255f, 255f),
		new Color(255f, 255f, 255f),
		new Color(255f, 255f, 255f),
	};
	/// <summary>
	/// Even rows place the anchor 45 below and odd rows 45 above, and dispYearStart is the
	/// reference the year label is placed from.
	/// </summary>
	Vector3 elemOffset = new Vector3(0,-45f,0);
	Vector3 dispYearStart = new Vector3(0,185f,0);
	
	public static OptionScenarioStoryElem Create(){
		UnityEngine.Object obj = WidgetUtil.ResLoad(kResPath);
		GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
		return go.GetComponent<OptionScenarioStoryElem>();
	}

	/// <summary>
	/// Also hides both end markers, so every Refresh starts with Complete and ComingSoon off.
	/// </summary>
	private void MySetting(int num){
		_icon.spriteName = bgName[num];
		SetGradientColor(labelColor[num]);
		_complete.SetActive(false);
        _comingsoon.SetActive(false);
    }

	//三つあるものの内容をenabledで殺す。
	private void MyEnabled(bool flag) {
		_id.enabled = flag;
		_title.enabled = flag;
		WidgetUtil.SafeEnableWidget(_dispYear, flag);
	}

	private void SetGradientColor(Color color){
		_id.gradientTop = color;
		_id.gradientBottom = color;
		_title.gradientTop = color;
		_title.gradientBottom = color;
	}
	
	/// <summary>
	/// Only Active rows count as cleared; the story list uses this to decide which buttons to
	/// enable.
	/// </summary>
	public bool IsCleared() {
		return _cachedContentInfo._mode == Mode.Active;
	}

	public void Refresh(ContentInfo info, int num, int quest_id=-1)
	{
		// The position is reset before the anchor offset below is applied.
		this.transform.localPosition = Vector3.zero;
		
		_cachedContentInfo = info;
		_id.text = info._storyIdx.ToString() + (info._unit!=null ? info._unit : "話");
		_title.text = info._storyTitle;
		WidgetUtil.SafeSetLabel(_dispYear, info._storyDispYear);
		_play.SetActive(false);
		_now.SetActive(false);
		// Modes map to MySetting indices as follows: Active 1, New 0, Next 2, Complete 3, and
		// anything else 0.
		if (info._mode == Mode.Active)
		{//今見たことがある話
			MySetting(1);
			MyEnabled(true);
			_play.SetActive(true);
			_now.SetActive(false);
		}
		else if (info._mode == Mode.New)
		{//最新話
			MySetting(0);
			MyEnabled(true);
			_play.SetActive(false);
			_now.SetActive(false);
		}
		else if (info._mode == Mode.Next)
		{//最後見た話
			MySetting(2);
			MyEnabled(true);
			_play.SetActive(false);
			_now.SetActive(true);
		}
		else if (info._mode == Mode.Complete)
		{//最後の
			MySetting(3);
			// Complete rows hide the number, title and year labels and show only the end marker.
			MyEnabled(false);
			_play.SetActive(false);
			_now.SetActive(false);
            _complete.SetActive(true);
            _comingsoon.SetActive(false);
            //最終話だった場合のみ
            if (quest_id == DataManager.quest.questMainLast.questId)
            {
				// This applies only to the last main quest. When its episode step is below
				// episodeMax - 1, ComingSoon replaces Complete; with episodeMax 10, the swap
				// happens at step 8 but not at step 9.
				EpisodeDesc epd = DataManager.episode.getEpisodeDesc(quest_id);

				//ここで現在の最終話制限を取る
				if (epd.step < DataManager.quest.questMainLast.episodeMax - 1)
				{ 
					_complete.SetActive(false);
					_comingsoon.SetActive(true);
				}
            }
        }
		else
		{
			MySetting(0);
			MyEnabled(true);
			_play.SetActive(false);
			_now.SetActive(false);
		}

		Vector3 v = Vector3.zero;
        // An even num puts the anchor at y -45 and the year label at 185 - (-45) = 230. An odd num
        // puts the anchor at +45 and the year label at 185 + (-45) = 140.
        if(num % 2 == 0){
			_anchor.localPosition = elemOffset;
			v = _dispYear.transform.localPosition;
			v.y = (dispYearStart - elemOffset).y;
			_dispYear.transform.localPosition = v;
		}else{
			_anchor.localPosition = -elemOffset;
			v = _dispYear.transform.localPosition;
			v.y = (dispYearStart + elemOffset).y;
			_dispYear.transform.localPosition = v;
		}
	}
	
	/// <summary>
	/// inspector Reset
	/// </summary>
	void Reset() {
		_id    = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Anchor/ID");
		_title = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Anchor/Name");
		_dispYear = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Anchor/DispYear");
		
		_icon = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Anchor/spriteIcon");

		_anchor = WidgetUtil.FindTransform(cachedTransform, "Anchor");

		_button = WidgetUtil.FindChildByPath<UIEventTrigger>(cachedTransform, "Anchor/btnBg");

		_play = WidgetUtil.FindChildGameObject(cachedGameObject, "panel_play");

		_now = WidgetUtil.FindChildGameObject(cachedGameObject, "panel_capture");

		_complete = WidgetUtil.FindChildGameObject(cachedGameObject, "Complete");
        _comingsoon = WidgetUtil.FindChildGameObject(cachedGameObject, "ComingSoon");

    }
	

	protected override void AwakeImpl() {
		base.AwakeImpl();
	}

	protected override void OnClickElem() {
		// Clicks on any row that is not Active are swallowed before they reach the base handler.
		if (_cachedContentInfo._mode != Mode.Active) {
			return;
		}
		base.OnClickElem();
	}

	public struct ContentInfo
	{
		public int _storyIdx;
		public string _storyTitle;
		public Mode _mode;
		public string _unit;
		
		//story－tab用
		public string _storyDispYear;
	}

	public enum Mode
	{
		Deactive,  //未見
		Active,    //見たことがある
		New,       //最新話
		Next,      //続きから始めるのところの話
		Complete,  //完結したよ
		Wire
	}
}
