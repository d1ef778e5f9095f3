/*
 * Collects party-screen helpers: a menu button that turns clicks into a named message to a
 * sequence object, static helpers that read hero, card, quest and ability data through
 * DataManager, a plain parameter holder, and a small SetUpper hierarchy that supplies characters,
 * cards and the deck. The helpers derive ability unlock state, job icon names, limit-break color
 * tags, role colors and names, and era labels. SetUpper.Create picks the data source from
 * TransitionManager's isEditParty flag: GeneralSetUpper reads the player's own cards and deck,
 * while GreatBattleSetUpper builds them from PartyDataBridge members. A PartyMenuItem needs both
 * Initialize and SetInfo before a click does anything, because EventClickMenu checks the sequence
 * object and the enabled flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Ionic.Zip;
using UnityEngine;
using GreatBattle;

public class PartyMenuItem : UnityEngine.MonoBehaviour
{
    private const string _normalSprName = "pat_btn_base_noact";

    public UISprite _sprite;

    public UILabel _normalMenuTxt;

    public UILabel _focusMenuTxt;

    public UIEventTrigger _evTrigger;

    public UIButton _btn;

    public UIButtonOffset _btnOffset;

    public GameObject _objCursor;

    /// <summary>
    /// Receiver of the click message; it stays null until Initialize, and while it is null clicks
    /// are dropped.
    /// </summary>
    private GameObject _seqObj;

    /// <summary>
    /// Name of the method that SendMessage calls on _seqObj; set by SetInfo.
    /// </summary>
    private string _funcName;

    private string _menuStr;

    public string MenuStr => this._menuStr;

    /// <summary>
    /// Kept apart from _btn.enabled and checked in EventClickMenu, so a disabled item sends no
    /// message even if its trigger fires.
    /// </summary>
    private bool _enabled;

    private void Awake()
    {
        // Registered once in Awake, so the handler exists before SetInfo runs, and repeated
        // SetInfo calls add no further handlers.
        this._evTrigger.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.EventClickMenu)));
    }

    public void Initialize(GameObject seqObj)
    {
        this._seqObj = seqObj;
    }

    public void SetInfo(string menuStr, string funcName, bool enable, bool focus)
    {
        // SetInfo reactivates the object, so a reused item that was hidden earlier becomes visible
        // again.
        base.gameObject.SetActive(true);
        this.SetMenuStr(menuStr);
        this._funcName = funcName;
        this._enabled = enable;
        this.ChangeBtnActive(enable, focus);
    }

    public void SetMenuStr(string menuStr)
    {
        this._menuStr = menuStr;
        this._normalMenuTxt.text = menuStr;
        this._focusMenuTxt.text = menuStr;
        // Labels of two characters or fewer get letter spacing 10, and longer ones are reset to 0,
        // so spacing left by a previous short label does not carry over to a longer one.
        if (menuStr.Length <= 2)
        {
            this._normalMenuTxt.spacingX = 10;
            this._focusMenuTxt.spacingX = 10;
        }
        else
        {
            this._normalMenuTxt.spacingX = 0;
            this._focusMenuTxt.spacingX = 0;
        }
    }

    /// <summary>
    /// Both labels stay active, and the sprite name and white color are reset on every call, so
    /// focus changes only the cursor object.
    /// </summary>
    public void ChangeBtnActive(bool enable, bool focus)
    {
        this._btn.enabled = enable;
        this._btnOffset.enabled = enable;
        this._objCursor.SetActive(focus);
        this._sprite.color = PartyConstants.kColorWhite;
        this._sprite.spriteName = "pat_btn_base_noact";
        this._normalMenuTxt.gameObject.SetActive(true);
        this._focusMenuTxt.gameObject.SetActive(true);
    }

    private void EventClickMenu()
    {
        // Unity's implicit bool check on _seqObj also treats a destroyed object as missing.
        if (this._seqObj && this._enabled)
        {
            // With its default options, SendMessage logs an error if no component on _seqObj has a
            // method named _funcName.
            this._seqObj.SendMessage(this._funcName);
        }
    }
}

public static class PartyAbilityExt
{
    /// <summary>
    /// When the player owns a card at cIdx, the ability counts as unlocked only if aID is in the
    /// card's skillid array. Without a card, a hero with no append-skill quests has every ability
    /// unlocked. Otherwise the ability's position in the hero's ability_id array must match the
    /// append_skill.idx of a cleared quest. For example, if aID sits at position 1, the quest whose
    /// append_skill.idx is 1 must be cleared.
    /// </summary>
    public static bool IsUnlocked(this long cIdx, int cID, int aID)
    {
        bool flag = false;
        CardInfo cardInfoByIndex = DataManager.user.player.GetCardInfoByIndex(cIdx);
        if (cardInfoByIndex != null)
        {
            // A card whose skillid array is null reports the ability as locked.
            if (cardInfoByIndex.skillid != null)
            {
                int num = -1;
                num = Array.FindIndex(cardInfoByIndex.skillid, (int p) => p == aID);
                if (num >= 0)
                {
                    flag = true;
                }
            }
        }
        else
        {
            QuestDigest[] array = DataManager.quest.findAppendSkill(cID);
            // No append-skill quests for this hero means no ability is gated behind a quest.
            if (array == null || array.Length == 0)
            {
                flag = true;
            }
            else
            {
                heroCharaParameter value = DataManager.hero.get(cID);
                if (value != null)
                {
                    // The link between ability and quest is the ability's position in the array,
                    // not its id.
                    int num = Array.FindIndex(value.ability_id, (int p) => p == aID);
                    if (num >= 0)
                    {
                        QuestDigest questDigest = Array.Find(array, (QuestDigest p) => p.append_skill.idx == num);
                        if (questDigest != null && DataManager.quest.isCleared(questDigest.quest_id))
                        {
                            flag = true;
                        }
                    }
                }
            }
        }
        return flag;
    }
}

public static class PartyJobExt
{
    /// <summary>
    /// Each of the three card types reads the job type from its own table. Any other card type, a
    /// missing table entry, or a job type outside the four listed cases leaves the Attacker icon
    /// name.
    /// </summary>
    public static string GetSpriteIconName(CardInfo card)
    {
        string result = "com_icon_job_00_00";
        JobType type = JobType.Attacker;
        switch (card.type)
        {
            case CardType.Chara:
                {
                    heroCharaParameter value = DataManager.hero.get(card.ID);
                    if (value != null)
                    {
                        type = value.job_type;
                    }
                    break;
                }
            case CardType.CharaReinforce:
                {
                    heroCharaReinParam reinforce = DataManager.hero.getReinforce(card.ID);
                    if (reinforce != null)
                    {
                        type = reinforce.jobtype;
                    }
                    break;
                }
            case CardType.CharaLimitBreak:
                {
                    heroCharaLBParam limitBreak = DataManager.hero.getLimitBreak(card.ID);
                    if (limitBreak != null)
                    {
                        type = limitBreak.jobtype;
                    }
                    break;
                }
        }
        switch (type)
        {
            case JobType.Attacker:
                result = "com_icon_job_00_00";
                break;
            case JobType.Rider:
                result = "com_icon_job_01_00";
                break;
            case JobType.Shooter:
                result = "com_icon_job_02_00";
                break;
            case JobType.All:
                result = "com_icon_job_03_00";
                break;
        }
        return result;
    }
}

public static class PartySpriteUtil
{
    /// <summary>
    /// The first max sprites are shown and the rest hidden, and of the shown ones the first num are
    /// on. For example, 5 sprites with num 2 and max 3 give on, on, off, hidden, hidden. A num at
    /// or above max turns every shown sprite on.
    /// </summary>
    public static void SetIndicator(UISprite[] indicator, int num, int max)
    {
        for (int i = 0; i < indicator.Length; i++)
        {
            if (i >= max)
            {
                indicator[i].enabled = false;
            }
            else
            {
                indicator[i].enabled = true;
                if (i < num)
                {
                    indicator[i].spriteName = "pat_skillindicator_on";
                }
                else
                {
                    indicator[i].spriteName = "pat_skillindicator_off";
                }
            }
        }
    }
}

public static class PartyTextureUtil
{
    public static bool ApplyTo(UITexture texture, string assetName)
    {
        return TextureManager.ApplyTo(texture, assetName, true);
    }

    /// <summary>
    /// Called with only the texture argument, it clears both the main texture and the material.
    /// </summary>
    public static void Default(UITexture texture, Texture2D texture2D = null, Material material = null)
    {
        texture.mainTexture = texture2D;
        texture.material = material;
    }

    public static void Copy(UITexture src, UITexture dst)
    {
        dst.mainTexture = src.mainTexture;
        dst.material = src.material;
    }
}

public static class PartyLevelUtil
{
    /// <summary>
    /// Returns an NGUI color tag. A count of 0 gets the first tag. A nonzero count equal to the
    /// hero's limit_break value gets the second tag, and any other count gets the third. A hero
    /// missing from the table is treated as having limit_break 0, so every nonzero count gets the
    /// third tag.
    /// </summary>
    public static string GetLimitBreakColorTag(int limitBreak, int id)
    {
        heroCharaParameter value = DataManager.hero.get(id);
        int num = (value == null) ? 0 : value.limit_break;
        string result = string.Empty;
        switch (limitBreak)
        {
            case 0:
                result = "[ffffff]";
                break;
            default:
                if (limitBreak == num)
                {
                    result = "[ff4b4b]";
                }
                else
                {
                    result = "[0cefa6]";
                }
                break;
        }
        return result;
    }

    /// <summary>
    /// The arguments are taken as id then limitBreak but passed on in the reverse order. The [-]
    /// closes the color tag, so level 40 becomes the tag followed by 40[-].
    /// </summary>
    public static string GetColoredString(int id, int limitBreak, int lv)
    {
        return PartyLevelUtil.GetLimitBreakColorTag(limitBreak, id) + lv + "[-]";
    }

    public static string GetColoredStringLvMax(CardInfo info)
    {
        // A missing card shows a placeholder in place of a level.
        if (info == null)
        {
            return "--";
        }
        return PartyLevelUtil.GetLimitBreakColorTag(info.limit_break, info.ID) + info.maxlv + "[-]";
    }

    public static string GetColoredStringLvNow(CardInfo info)
    {
        if (info == null)
        {
            return "--";
        }
        return PartyLevelUtil.GetLimitBreakColorTag(info.limit_break, info.ID) + info.lv + "[-]";
    }
}

public static class PartyRoleUtil
{
    /// <summary>
    /// Role ids 0 to 6 map to fixed colors; any other id, negative ones included, gets white.
    /// </summary>
    public static Color GetColorCode(int id)
    {
        if (id == 0)
        {
            return new Color(1f, 0.9137255f, 0.52156866f);
        }
        if (id == 1)
        {
            return new Color(1f, 0.41568628f, 0.41568628f);
        }
        if (id == 2)
        {
            return new Color(0.59607846f, 0.7372549f, 1f);
        }
        if (id == 3)
        {
            return new Color(0.6313726f, 1f, 0.54509807f);
        }
        if (id == 4)
        {
            return new Color(0f, 0.78039217f, 0.18431373f);
        }
        if (id == 5)
        {
            return new Color(1f, 0.5019608f, 0.5019608f);
        }
        if (id != 6)
        {
            return new Color(1f, 1f, 1f);
        }
        return new Color(0.8235294f, 0.52156866f, 1f);
    }

    /// <summary>
    /// Uses the same 0 to 6 role ids as GetColorCode; unknown ids return an empty string rather
    /// than null.
    /// </summary>
    public static string GetName(int id)
    {
        switch (id)
        {
            case 0:
                return "掃討";
            case 1:
                return "強撃";
            case 2:
                return "強化";
            case 3:
                return "回復";
            case 4:
                return "防衛";
            case 5:
                return "妨害";
            case 6:
                return "特殊";
            default:
                return string.Empty;
        }
    }
}

public static class PartyHeroUtil
{
    /// <summary>
    /// Each listed area returns its fixed label, and any other area returns a placeholder string.
    /// </summary>
    public static string GetAgeString(MapConstants.AreaID areaId)
    {
        switch (areaId)
        {
            case MapConstants.AreaID.Sengoku:
                return "戦国";
            case MapConstants.AreaID.Roma:
                return "ローマ";
            case MapConstants.AreaID.ThreeKingdoms:
                return "三国";
            case MapConstants.AreaID.Syunjyu:
                return "春秋";
            case MapConstants.AreaID.HundredYearsWar:
                return "百年戦争";
            case MapConstants.AreaID.Bakumatsu:
                return "幕末";
            case MapConstants.AreaID.Yorozu:
                return "群雄";
            case MapConstants.AreaID.Ibunroku:
                return "異聞録";
            default:
                return "？？？";
        }
    }
}

public static class PartyQuestUtil
{
    public static bool IsCleared(int questId)
    {
        return DataManager.quest.isCleared(questId);
    }
}

public class PotentialReleaseParam
{
    public long heroIdx;

    public int beforeLv;

    public int beforeAtk;

    public int beforeHp;

    public int abilityId;

    public int slotIdx;

    public int upgrade_num;

    public string json;
}

internal class SetUpper
{
	/// <summary>
	/// The flag is read on every call, so an object already returned keeps its data source even if
	/// isEditParty changes later.
	/// </summary>
	public static SetUpper Create()
	{
		if (TransitionManager.GetInstance().isEditParty)
		{
			return new GreatBattleSetUpper();
		}
		return new GeneralSetUpper();
	}

	/// <summary>
	/// The base versions return null; callers work through the subclasses that Create returns.
	/// </summary>
	public virtual CharaInfo[] GetAllCharacters()
	{
		return null;
	}

	public virtual CardInfo[] GetAllCards()
	{
		return null;
	}

	public virtual PartyDeck GetDeck()
	{
		return null;
	}

	public virtual CharaInfo GetCharaInfoByIndex(long index)
	{
		return null;
	}

	public virtual CardInfo GetCardInfoByIndex(long index)
	{
		return null;
	}
}

internal class GeneralSetUpper : SetUpper
{
	public override CharaInfo[] GetAllCharacters()
	{
		return DataManager.user.player.chara;
	}

	public override CardInfo[] GetAllCards()
	{
		return DataManager.user.player.card;
	}

	public override PartyDeck GetDeck()
	{
		return DataManager.user.player.deck;
	}

	public override CharaInfo GetCharaInfoByIndex(long index)
	{
		return DataManager.user.player.GetCharaInfoByIndex(index);
	}

	public override CardInfo GetCardInfoByIndex(long index)
	{
		return DataManager.user.player.GetCardInfoByIndex(index);
	}
}

internal class GreatBattleSetUpper : SetUpper
{
	public override CharaInfo[] GetAllCharacters()
	{
		return DataManager.user.player.chara;
	}

	/// <summary>
	/// Looks up one card per member index from PartyDataBridge and keeps the bridge's order.
	/// </summary>
	public override CardInfo[] GetAllCards()
	{
		var allMembers = PartyDataBridge.GetInstance().GetAllMembers();

		var cards = new System.Collections.Generic.List<CardInfo>();

		foreach (var item in allMembers)
		{
			cards.Add(DataManager.user.player.GetCardInfoByIndex(item));
		}

		return cards.ToArray();
	}

	/// <summary>
	/// Builds a new PartyDeck from PartyDataBridge instead of the player's saved deck. Only slots 0
	/// to 3 of deck0 that the bridge reports as filled are set, taking live and hero from the
	/// rewriter and member lists at the same index. Empty slots keep whatever PartyDeck's
	/// constructor gives them. The loop expects each list and deck0.party to have at least four
	/// entries.
	/// </summary>
	public override PartyDeck GetDeck()
	{
		var pdb = PartyDataBridge.GetInstance();
		var members = pdb.GetPartyMembers();
		var rewrities = pdb.GetPartyRewriters();

		var partyDeck = new PartyDeck();

		for (var i = 0; i < 4; i++)
		{
			if (pdb.IsMemberEmpty(i)) {
				continue;
			}
			partyDeck.deck0.party[i].live = rewrities[i];
			partyDeck.deck0.party[i].hero = members[i];
		}

		return partyDeck;
	}

	public override CharaInfo GetCharaInfoByIndex(long index)
	{
		return DataManager.user.player.GetCharaInfoByIndex(index);
	}

	public override CardInfo GetCardInfoByIndex(long index)
	{
		return DataManager.user.player.GetCardInfoByIndex(index);
	}
}
