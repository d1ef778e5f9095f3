/*
 * Shows one skill or ability row for a character and reports taps to its owner. The two setters
 * read the character by index, fill the labels, and decide whether the row can be tapped and which
 * ability id it carries. Awake keeps the prefab's label colors, so a row grayed out for one
 * ability can be restored for another. EventClickSkill sends the row itself to the owner by
 * message name.
 */
using UnityEngine;

public class SkillListItem : MonoBehaviour
{
    public enum Type :int
    {
        Trigger = 0,
        Ability
    }
    public const string kResPath = "2D_WC/Prefab/Party/SkillListItem";
    public UIEventTrigger _evTrigger;
    public UISprite _typeSprite;
    public UILabel _skillNameTxt;
    public UILabel _skillLvNumTxt;
    public UILabel _skillLvStrTxt;
    public UILabel _skillKindTxt;
    public GameObject _objCover;


    private GameObject _owner = null;
    /// <summary>
    /// False until a setter succeeds, so taps on a row without valid data are dropped.
    /// </summary>
    private bool _touchEnable = false;
    private int _id = 0;
    private Type _skillType;
    private Color _lvStrColor;
    private Color _lvNumColor;
    private Color _nameColor;
    private Color _kindColor;

    public int Id 
    {
        get { return _id; } 
    }

    public Type SkillType 
    {
        get { return _skillType; } 
    }

    public string SkillName 
    {
        get { return _skillNameTxt.text; } 
    }

    private void Awake()
    {
        _evTrigger.onClick.Add(new EventDelegate(EventClickSkill));
        _lvStrColor = _skillLvStrTxt.color;
        _lvNumColor = _skillLvNumTxt.color;
        _nameColor = _skillNameTxt.color;
        _kindColor = _skillKindTxt.color;
    }

    public void Initialize(GameObject owner)
    {
        _owner = owner;
    }

    /// <summary>
    /// Early returns leave the labels as they were. On success the name is emptied, the level is
    /// shown as -- in gray, and the row becomes tappable while _id stays 0.
    /// </summary>
    public void SetSkillInfo(long idx)
    {
        _touchEnable = false;
        _skillType = Type.Trigger;
        _id = 0;
        CharaInfo itCharaInfo = DataManager.user.player.GetCharaInfoByIndex(idx);
        if (itCharaInfo == null)
        {
            return;
        }
        liveCharaParameter param = DataManager.live.get(itCharaInfo.ID);
        if (param == null)
        {
            return;
        }
        _skillNameTxt.text = string.Empty;
        _skillLvNumTxt.text = "--";
        _skillLvStrTxt.color = PartyConstants.kColorGray50;
        _skillLvNumTxt.color = PartyConstants.kColorGray50;
        _touchEnable = true;
    }

    public void SetAbilityInfo(long idx, int index)
    {
        _touchEnable = false;
        _skillType = Type.Ability;
        _id = 0;
        // Placeholder texts are written first, so an early return still shows a blank row.
        _skillNameTxt.text = "---";
        _skillKindTxt.text = "----";
        _skillLvNumTxt.text = "--";
        CharaInfo itCharaInfo = DataManager.user.player.GetCharaInfoByIndex(idx);
        if (itCharaInfo == null)
        {
            return;
        }
        CharaGrowthInfo[] growthInfo = DataManager.user.player.GetCharaGrowthInfoAbilityByCID(itCharaInfo.ID);
        if (growthInfo == null)
        {
            return;
        }
        // index picks an entry of the growth array. An ability id of 0, or one without parameters,
        // grays the whole row and keeps it untappable.
        abilityParameter abilityParam = DataManager.ability.GetAbility(growthInfo[index].AbilityId);
        if (abilityParam == null || growthInfo[index].AbilityId == 0)
        {
            _skillLvStrTxt.color = PartyConstants.kColorGray50;
            _skillLvNumTxt.color = PartyConstants.kColorGray50;
            _skillNameTxt.color = PartyConstants.kColorGray50;
            _skillKindTxt.color = PartyConstants.kColorGray50;
        }
        else
        {
            _touchEnable = true;
            _id = abilityParam.ability_id;
            _skillLvStrTxt.color = _lvStrColor;
            _skillLvNumTxt.color = _lvNumColor;
            _skillNameTxt.color = _nameColor;
            _skillKindTxt.color = _kindColor;
            // The level is shown only when growth info exists for this ability; otherwise the
            // placeholder stays.
            CharaGrowthInfo growth = DataManager.user.player.GetCharaGrowthInfo(itCharaInfo.ID, 2, _id);
            if (growth != null)
            {
                _skillLvNumTxt.text = growth.LV.ToString();
            }
            _skillNameTxt.text = abilityParam.name;
            //未使用データ
            _skillKindTxt.text = "----";
        }
        // The type sprite is hidden for ability rows in every branch that reaches this line.
        _typeSprite.gameObject.SetActive(false);
    }

    private void EventClickSkill()
    {
        // Nothing is sent without an owner set by Initialize, or while the row is untappable.
        if(_owner != null && _touchEnable)
        _owner.SendMessage("RecvMsgClickSkill", this);
    }

}
