/*
 * Shows one potential-ability row: Create instantiates the prefab under a parent, and SetInfo
 * fills the row from an InitDesc holding a card, its potential data and a slot. The slot's current
 * potential level selects unlock wording and costs at level 0, upgrade wording and costs below
 * max_lv, or a completed state that hides the button and costs. While costs are shown, the core
 * texture is requested and a coroutine polls until it applies. The button reports the slot through
 * onClickCB; pressing the icon shows an ability balloon, and releasing it hides the balloon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Ionic.Zip;

using UnityEngine;

public class PotentialAbilityListItem : MonoBehaviour
{
    /// <summary>
    /// Input to SetInfo; onClickCB receives the slot index and may be left null.
    /// </summary>
    public class InitDesc
    {
        public CardInfo info;

        public potentialData data;

        public int slot;

        public Action<int> onClickCB;
    }

    private const string kResPath = "2D_WC/Prefab/Party/PotentialAbilityListItem";

    public UILabel _kind;

    public UILabel _level;

    public UILabel _name;

    public UILabel _coreName;

    public UILabel _needCore;

    public UILabel _needMoney;

    public UILabel _btnStr;

    public UITexture _core;

    public UISprite _ability;

    public UISprite _bg;

    public UISprite _circle;

    public NGUIButtonColorRecursive _btnColor;

    public GameObject _objComplete;

    public GameObject _objNotComplete;

    public GameObject _objBtn;

    public GameObject _objNeedItem;

    public UIEventTrigger _evTriggerBtn;

    public UIEventTrigger _evTriggerIcon;

    public InitDesc _initDesc;

    /// <summary>
    /// Core texture name polled by LoadCoreTexture; empty when the row shows no core.
    /// </summary>
    private string _texName;

    /// <summary>
    /// Each row owns one balloon, which SetInfo replaces and OnDestroy destroys.
    /// </summary>
    private AbilityBalloonWindow _balloon;

    public static PotentialAbilityListItem Create(GameObject objParent)
    {
        GameObject gameObject = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/PotentialAbilityListItem") as GameObject);
        return gameObject.GetComponent<PotentialAbilityListItem>();
    }

    private void Awake()
    {
        // Added in Awake, so each row registers these two handlers only once.
        this._evTriggerBtn.onClick.Add(new EventDelegate(new EventDelegate.Callback(this.OnClickBtn)));
        this._evTriggerIcon.onPress.Add(new EventDelegate(new EventDelegate.Callback(this.OnPressIcon)));
    }

    /// <summary>
    /// The tooltip is hidden when the row is disabled and destroyed when the row is destroyed, so a
    /// hidden row never leaves a balloon on screen.
    /// </summary>
    private void OnDisable()
    {
        if (this._balloon != null)
        {
            this._balloon.Disable();
        }
    }

    private void OnDestroy()
    {
        if (this._balloon != null)
        {
            this._balloon.Destroy();
            this._balloon = null;
        }
    }

    public void SetInfo(InitDesc desc)
    {
        // Stops a poll loop left from an earlier SetInfo, so only one LoadCoreTexture runs at a
        // time.
        this.StopCoroutines();
        this._initDesc = desc;
        // With no data, the row keeps its earlier labels and balloon, and only the stored
        // description changes.
        if (this._initDesc.data == null)
        {
            return;
        }
        abilityParameter ability = DataManager.ability.GetAbility(this._initDesc.data.ability_id);
        if (ability != null)
        {
            int potentialLv = this._initDesc.info.GetPotentialLv(this._initDesc.slot);
            this._name.text = this._initDesc.info.GetPotentialAbilityName(this._initDesc.slot, potentialLv);
        }
        // A level below 1 means the slot is still locked. For example, level 0 gets unlock wording
        // and the first background, while level 1 or more gets upgrade wording and the second
        // background.
        if (this._initDesc.info.GetPotentialLv(this._initDesc.slot) < 1)
        {
            this._kind.text = "解放アビリティ";
            this._btnStr.text = "解放";
            this._bg.spriteName = "pat_abilitylistbase_01";
            this._circle.color = new Color(40f / 255f, 52f / 255f, 116f / 255f);
        }
        else
        {
            this._kind.text = "強化アビリティ";
            this._btnStr.text = "強化";
            this._bg.spriteName = "pat_abilitylistbase_02";
            this._circle.color = new Color(40f / 255f, 116f / 255f, 96f / 255f);
        }
        // flag stays true while the row still shows a cost. It turns false only at max level,
        // which skips the core lookup and the texture loading below.
        bool flag = true;
        int potentialLv2 = this._initDesc.info.GetPotentialLv(this._initDesc.slot);
        CoreParam coreParam;
        if (potentialLv2 > 0)
        {
            if (potentialLv2 < this._initDesc.data.max_lv)
            {
                // The label starts with a color tag and is completed after the branch. For
                // example, level 3 of 5 gives the tag, then LV 3/5, then [-].
                this._level.text = "[ffffff]";
                // The #,0 format adds group separators, so 12000 becomes 12,000 in a culture that
                // uses commas.
                this._needMoney.text = this._initDesc.data.upgrade_gold_cnt.ToString("#,0") + "マネー";
                this._needCore.text = "[b]×" + this._initDesc.data.upgrade_item_cnt + "[/b]";
                this._btnColor.isEnabled = true;
                this._objComplete.SetActive(false);
                this._objNotComplete.SetActive(true);
                this._objBtn.SetActive(true);
                this._objNeedItem.SetActive(true);
            }
            else
            {
                this._level.text = "[ff4b4b]";
                this._btnColor.isEnabled = false;
                this._objComplete.SetActive(true);
                this._objNotComplete.SetActive(false);
                this._btnStr.text = "強化済み";
                this._objBtn.SetActive(false);
                this._objNeedItem.SetActive(false);
                flag = false;
            }
            // Appends the level text after the color tag chosen in either branch.
            UILabel level = this._level;
            string text = level.text;
            level.text = string.Concat(new string[]
            {
                text,
                "LV ",
                potentialLv2.ToString(),
                "/",
                this._initDesc.data.max_lv.ToString(),
                "[-]"
            });
            this._ability.spriteName = GlobalUtil.GetAbilityTypeSpName(false, ability, true, false, false);
        }
        else
        {
            // Locked slots show no level and take the unlock costs instead of the upgrade costs.
            this._level.text = string.Empty;
            this._needCore.text = "[b]×" + this._initDesc.data.unlock_item_cnt + "[/b]";
            this._needMoney.text = this._initDesc.data.unlock_gold_cnt.ToString("#,0") + "マネー";
            this._btnColor.isEnabled = true;
            this._objComplete.SetActive(false);
            this._objNotComplete.SetActive(true);
            this._objBtn.SetActive(true);
            this._objNeedItem.SetActive(true);
            this._ability.spriteName = GlobalUtil.GetAbilityTypeSpName(false, ability, true, true, false);
        }
        // Reset first so that a completed row shows no core name left over from earlier data.
        this._texName = string.Empty;
        this._coreName.text = string.Empty;
        if (flag)
        {
            coreParam = DataManager.core.GetCoreParam(this._initDesc.data.color_id);
            // A core name is shown only for cores of the unique type.
            if (coreParam != null && coreParam.IsTypeUnique())
            {
                this._coreName.text = coreParam.name;
            }
            this._texName = TextureManager.GetCoreFileName(this._initDesc.data.color_id);
            // When the texture is not loaded yet, the texture is cleared so the old core image
            // does not show while the load starts.
            if (!TextureManager.Exists(this._texName))
            {
                PartyTextureUtil.Default(this._core, null, null);
                TextureManager.LoadCoreTexture(this._texName);
            }
            // Started by name so that StopCoroutine with the same string in StopCoroutines can
            // stop it.
            base.StartCoroutine("LoadCoreTexture");
        }
        // The previous balloon is destroyed before a new one is made, so a reused row still owns a
        // single balloon.
        if (this._balloon != null)
        {
            this._balloon.Destroy();
            this._balloon = null;
        }
        this._balloon = AbilityBalloonWindow.Create();
        this._balloon.Disable();
        // Releasing the icon hides the balloon that OnPressIcon shows.
        this._evTriggerIcon.onRelease.Add(new EventDelegate(delegate
        {
            this._balloon.Disable();
        }));
    }

    private void StopCoroutines()
    {
        base.StopCoroutine("LoadCoreTexture");
    }

    /// <summary>
    /// Calls ApplyTo once per frame until it returns true, then waits one more frame. Only
    /// StopCoroutines or deactivating the object ends the loop before success.
    /// </summary>
    private IEnumerator LoadCoreTexture()
    {
        bool exists = false;
        while (!exists)
        {
            exists = PartyTextureUtil.ApplyTo(this._core, this._texName);
            yield return null;
        }
        yield return null;
        yield break;
    }

    /// <summary>
    /// Does nothing before SetInfo has run or when no callback was given.
    /// </summary>
    private void OnClickBtn()
    {
        if (this._initDesc != null && this._initDesc.onClickCB != null)
        {
            this._initDesc.onClickCB(this._initDesc.slot);
        }
    }

    /// <summary>
    /// Builds a new AbilityInfo on every press and places the balloon at the ability sprite's world
    /// position.
    /// </summary>
    private void OnPressIcon()
    {
        abilityParameter ability = DataManager.ability.GetAbility(this._initDesc.data.ability_id);
        AbilityInfo abilityInfo = new AbilityInfo();
        abilityInfo.Initialize(ability, AbilityAddType.Potential, null);
        this._balloon.DisplayInfo(this._initDesc.info,
            this._initDesc.slot,
            abilityInfo,
            this._ability.cachedTransform.position,
            false);
    }
}
