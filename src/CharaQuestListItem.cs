/*
 * Shows one character quest entry: a title chosen by quest type, the quest name, a location or
 * unlock line and a go button whose click raises OnButtonClicked. Initialize must supply the owner
 * first, since clicks with no owner are ignored. SetCharaQuestInfo picks a cleared, empty or
 * normal display. Normal LiveChara and Main entries go to SetPlaceInfo and SetOpenInfo, which set
 * the condition text and the button state.
 */
using UnityEngine;

public class CharaQuestListItem : MonoBehaviour
{
	public delegate void OnButtonClickedHandler();
	public event OnButtonClickedHandler OnButtonClicked;

	public UILabel		_questNameTxt;
	public UILabel		_conditionTxt;
	public UILabel		_titleTxt;
	public UILabel		_btnTxt;
	public UISprite		_icon;
	public UISprite		_btnSprite;
	public GameObject	_objBtnGo;
	public Collider		_btnCollider;
    public UIEventTrigger _evTrigger;

	GameObject	_owner;
	QuestType	_questType;
    QuestDigest	_questDigest;

    void Awake()
    {
        _evTrigger.onClick.Add(new EventDelegate(EventClickGo));
    }

	public void Initialize(GameObject owner)
	{
        _owner = owner;
    }

    public void SetCharaQuestInfo(
		QuestDigest digest,
    	QuestType type,
		int targetId,
		bool cleared)
    {
        _questDigest = digest;
        _questType = type;
		
        if (_questType == QuestType.LiveChara)
        {
            _titleTxt.text = "絆ストーリー";
        }
        else if (_questType == QuestType.Main)
        {
            _titleTxt.text = "列伝ストーリー";
        }
		
		// Cleared takes precedence over a null digest; a cleared entry greys out the button but
		// does not hide it.
		if (cleared)
        {
            _questNameTxt.text = "-----";
            _conditionTxt.text = string.Empty;
            SetTouchEnable(false);
            _icon.gameObject.SetActive(false);
        }
        else if( digest == null )
        {
            _questNameTxt.text = string.Empty;
            _conditionTxt.text = string.Empty;
            _objBtnGo.SetActive(false);
            _icon.gameObject.SetActive(false);
        }
        else
        {
            _questNameTxt.text = digest.name;
            if (_questType == QuestType.LiveChara)
            {
                SetPlaceInfo(digest);
            }
            else if (_questType == QuestType.Main)
            {
                SetOpenInfo(digest, targetId);
            }
            _icon.gameObject.SetActive(false);
        }

		// パーティ編成から開いている場合は表示を消す
		if( GreatBattle.TransitionManager.GetInstance().isEditParty )
        {
            _objBtnGo.SetActive(false);
        }
    }

    void SetPlaceInfo( QuestDigest digest)
    {
        // A quest that is not yet playable masks its name and place. The button is hidden for
        // location entries in every case.
        bool playable = DataManager.quest.isPlayable(digest.quest_id);
		if (!playable)
        {
            _questNameTxt.text = "-----";
            _conditionTxt.text = "場所:---";
        } else {
            daPlaceInfo info = DataManager.map.FindPlaceInfo(digest.area_id, digest.place_id);
			if (info != null)
            {
                _conditionTxt.text = "場所:" + info.name;
            }
        }
        _objBtnGo.SetActive(false);
    }

    void SetOpenInfo( QuestDigest digest, int heroId)
    {
        string condText = string.Empty;
		string condBreak = string.Empty;
        _conditionTxt.text = string.Empty;
        _objBtnGo.SetActive(true);
        heroCharaParameter hero = DataManager.hero.get(heroId);
        // A missing hero or area returns with the condition text empty and the button shown,
        // keeping whatever touch state it had.
        if (hero == null) return;
        daAreaInfo area = DataManager.map.getArea((int)hero.area_id);
		if (area == null) return;

		bool mainQuestCond = true;
		// クエスト条件をチェック
		bool playable = false;
		// mainQuestCond is true here, so playable comes straight from isPlayable.
		if( mainQuestCond ) playable = DataManager.quest.isPlayable(digest.quest_id);
		
        if (playable)
        {
            if (SeqMap.IsInSearch())
            {
				// 探索中の場合、探索している範囲でクエストをクリアしていないと
				// 遊べない
				SetTouchEnable(false);
            }
            else
            {
				SetTouchEnable(true);
            }
            condText = "時代:" + area.name;
        }
        else
        {
            SetTouchEnable(false);
			if(!mainQuestCond)
            {
                condText += "  「"+ area.name + "」へ到達";
                condBreak = "\n";
            }

			if(digest.conditions != null)
            {
				// Only the first chara condition for this hero is shown; a val of 20 adds a line
				// saying it unlocks at LV20.
				foreach (var cond in digest.conditions)
				{
					if(cond != null && cond.type == QDCondition.Type.chara && cond.id == heroId)
					{
						condText += condBreak +  "  LV" + cond.val + "で解放されます";
						condBreak = "\n";
						break;
					}
				}
            }
        }
        _conditionTxt.text = condText;
    }

    /// <summary>
    /// While disabled, the button is greyed to 50% and its collider stops clicks.
    /// </summary>
    private void SetTouchEnable(bool flag)
    {
        _btnCollider.enabled = flag;
        if (flag)
        {
            _btnSprite.color = PartyConstants.kColorWhite;
            _btnTxt.color = PartyConstants.kColorWhite;
        }
        else
        {
            _btnSprite.color = PartyConstants.kColorGray50;
            _btnTxt.color = PartyConstants.kColorGray50;
        }
    }

	void EventClickGo()
	{
        if (_owner != null )
        {
            // Only Main quests raise the event; LiveChara entries never do.
            if (_questType == QuestType.Main)
            {
                // チュートリアル中は反応しない
                if (!SequenceManager.IsTutorial())
				{
					if (OnButtonClicked != null)
					{
						OnButtonClicked();
					}
				}
            }
        }
	}
}
