/*
 * Shows one other player's summary and their lead character card as a list row. Create
 * instantiates the row from a prefab, Init stores the click callbacks, and Refresh fills the row.
 * Refresh stores the FriendInfo, writes the player labels, and picks the visible buttons and
 * sub-roots by Mode. When the info carries a hero card, it also fills level, HP/ATK, face, name,
 * job colouring, summon limit, rarity background, ability slots and weapon. The card details are
 * split over an ability page and a status page that SwitchInfo toggles; the click handlers hand
 * the stored FriendInfo back to the matching InitDesc callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//! ヘルパー詳細画面で使う各キャラアイテムの挙動クラス (「ヘルパー」と呼んでいるが、実際にはフレンド機能で使われる）
public class HelperInfoElem : BaseObject
{
    //! ヘルパー詳細画面のリソースパス
    public const string kResPath = "2D_WC/Prefab/Map/Helper/HelperInfoElem";
    //! アシストコインの文字列
    private const string AssistCoin = "‐";

    //! アビリティの種類数
    private const int _abilityTypeMax = 4;

    //! ヘルパー選択ボタンのルートオブジェクト
    [SerializeField]
    private GameObject _goBtnSelectHelper = null;
    //! ヘルパー決定ボタンのルートオブジェクト
    [SerializeField]
    private GameObject _goBtnFriendAccept = null;
    //! ヘルパー拒否ボタンのルートオブジェクト
    [SerializeField]
    private GameObject _goBtnFriendReject = null;
    //! ヘルパー解除ボタンのルートオブジェクト
    [SerializeField]
    private GameObject _goBtnFriendRemove = null;
    //! レボコイン表示のルートオブジェクト
    [SerializeField]
    private GameObject _goNullGachaPt = null;
    //! 最後にログインした時間のルートオブジェクト
    [SerializeField]
    private GameObject _goNullLastPlayedTime = null;
    //! プレイヤー名
    [SerializeField]
    private UILabel _labelCharaName = null;
    //! レボコイン
    [SerializeField]
    private UILabel _labelGachaPt = null;
    //! ランク
    [SerializeField]
    private UILabel _labelRank = null;
    //! 最後ログイン
    [SerializeField]
    private UILabel _labelLastPlayedTime = null;
    //! フレンド表示スプライト
    [SerializeField]
    private UISprite _spriteFriend = null;
    //! フレンド表示ラベル
    [SerializeField]
    private UILabel _labelFriend = null;
    //! 職種スプライト
    [SerializeField]
    private UISprite _spriteJob = null;
    //! 職種スプライト背景
    [SerializeField]
    private UISprite _spriteJobBG = null;
    //! レア度背景スプライト
    [SerializeField]
    private UISprite _spriteRarityBG = null;
    //! レボ絵
    [SerializeField]
    private TextureController _texCtrFace = null;

    //! 職種の色で塗るSpriteリスト
    [SerializeField]
    private List<UISprite> _jobColorTintSprites = new List<UISprite>();

    //! レボ名の背景Spriteリスト
    [SerializeField]
    private List<UISprite> _revenantNameBGSprites = new List<UISprite>();

    //! 数値
    [SerializeField]
    DisplayParameters _displayParameters = new DisplayParameters();
    //! 数値 総合パート
    [Serializable]
    class DisplayParameters
    {
        /// <summary>
        /// Widgets of the ability page. _abilities holds one slot per ability type, so its length
        /// of _abilityTypeMax bounds which ability types SetAbilityIcon can show.
        /// </summary>
        [Serializable]
        public class Page00
        {
            /// <summary>
            /// One ability slot: _parent is shown or hidden as a whole, while the icon and name
            /// label are written when the slot is shown.
            /// </summary>
            [Serializable]
            public class Ability
            {
                //! アビリティアイコンの親
                public GameObject _parent;
                //! アビリティアイコン
                public UISprite _spriteIcon;
                //! アビリティ名
                public UILabel _labelName;
            }
            //! レボ名
            public UILabel _labelReveName;
            //! 召喚制限
            public UILabel _labelSummonLimit;
            //! アビリティ名まわり
            public Ability[] _abilities = new Ability[_abilityTypeMax];
        }
        /// <summary>
        /// Reset replaces every element of _abilities with a new Ability and fills the other page
        /// fields by child path.
        /// </summary>
        public Page00 _page00 = new Page00();
        //! 数値 ステータスパート
        [Serializable]
        public class Page01
        {
            //! 星の数
            private const int starMax = 5;
            //! HP
            public UILabel _labelHp;
            //! 攻撃力
            public UILabel _labelAttack;
            //! レボ名
            public UILabel _labelReveName;
            //! 装備武器名
            public UILabel _labelWeaponName;
            //! レベル
            public UILabel _labelLevel;
            //! 武器ランクのスプライト配列
            public UISprite[] _spriteStarts = new UISprite[starMax];
        }
        /// <summary>
        /// Widgets of the status page; SetWeapon lights the first rarity+1 of the starMax star
        /// sprites.
        /// </summary>
        public Page01 _page01 = new Page01();
    }
    /// <summary>
    /// Selects which page SwitchInfo makes visible.
    /// </summary>
    public enum DisplayType
    {
        Ability = 0,
        Status
    }

    //! 表示モード
    public enum Mode
    {
        Helper = 0,
        FriendNotice = 1,
        FriendManage = 2,
        /// <summary>
        /// Refresh has no branch for BattleResult, so in that mode the buttons, the coin root and
        /// the last-login root all stay hidden.
        /// </summary>
        BattleResult = 3,
        FriendConfirmRegister = 4,
    }

    //! ヘルパー情報のアビリティ表示口のオブジェクト
    [SerializeField]
    private GameObject _infoAbilityRoot = null;
    //! ヘルパー情報のステータス表示口のオブジェクト
    [SerializeField]
    private GameObject _infoStatusRoot = null;

    //! ヘルパー情報
    private FriendInfo _friendInfo;

    //! ヘルパー用データ
    private InitDesc _desc;
    //! ヘルパー用Desc
    public struct InitDesc
    {
        public int _index;
        /// <summary>
        /// Called by OnClickElem with the current FriendInfo; while null, the click does nothing,
        /// not even the sound.
        /// </summary>
        public Action<FriendInfo> _onClickCallback;
        /// <summary>
        /// Called by OnClickFace with the current FriendInfo; a null callback makes the face click
        /// silent and inert.
        /// </summary>
        public Action<FriendInfo> _onClickFace;
        /// <summary>
        /// Called by OnClickNo with the current FriendInfo; a null callback makes that click silent
        /// and inert.
        /// </summary>
        public Action<FriendInfo> _onClickNo;
    }

    //! 色
    static readonly string[] s_jonBGNameArr = new string[]
    {
        "com_gui_frend_base03",
        "com_gui_frend_base05",
        "com_gui_frend_base06",
    };
    /// <summary>
    /// Indexed by the job value in SetJob, which skips the write when the job is past the end of
    /// this array.
    /// </summary>
    static readonly string[] s_revenantNameBGNameArr = new string[]
    {
        "com_gui_frend_namebese_00",
        "com_gui_frend_namebese_01",
        "com_gui_frend_namebese_02"
    };
    /// <summary>
    /// Tint per job, indexed directly by (int)job, so SetJob expects job values 0 to 2.
    /// </summary>
    static readonly Color[] s_jobColorArr = new Color[]
    {
        MapUtil.GetFloatColor(255, 93, 93),
        MapUtil.GetFloatColor(80, 158, 255),
        MapUtil.GetFloatColor(231, 160, 75),
    };

    /// <summary>
    /// Weapon-name colour indexed by the weapon rarity; its five entries line up with the five star
    /// sprites.
    /// </summary>
    static readonly Color[] s_rankColorArr = new Color[]
    {
        MapUtil.GetFloatColor(245, 245, 245),
        MapUtil.GetFloatColor(245, 245, 245),
        MapUtil.GetFloatColor(245, 245, 245),
        MapUtil.GetFloatColor(255, 0, 216),
        MapUtil.GetFloatColor(255, 114, 0),
    };

    /// <summary>
    /// Indexed by the value from GetRarityIndex, so that value must fall within these four entries.
    /// </summary>
    static readonly string[] s_rarityBGNameArr = new string[]
    {
        "com_gui_jobbese_03",
        "com_gui_jobbese_02",
        "com_gui_jobbese_01",
        "com_gui_jobbese_01",
    };

    // ----------------------------------------------------
    // static functions

    //! ヘルパー情報チップのInstance
    public static HelperInfoElem Create()
    {
        // Loads the prefab, instantiates it and returns its component; the caller then calls Init
        // and Refresh on it.
        UnityEngine.Object prefab = Resources.Load(kResPath);
        GameObject obj = (GameObject)(UnityEngine.Object.Instantiate(prefab));
        return obj.GetComponent<HelperInfoElem>();
    }

    //! ヘルパー情報の取得
    public FriendInfo GetFriendInfo()
    {
        // Returns the info from the last Refresh call; this is null before any Refresh or after
        // Refresh(null).
        return _friendInfo;
    }

    // ----------------------------------------------------
    // public functions

    //! 情報の初期化
    public void Init(InitDesc desc)
    {
        // Keeps the callbacks, then shows the status page so a new row always starts on that page.
        _desc = desc;
        SwitchInfo(DisplayType.Status);
    }

    //! 情報更新.
    public void Refresh(FriendInfo info, Mode mode = Mode.Helper)
    {
        // 表示データ更新.
        _friendInfo = info;
        // With null info only _friendInfo changes: the widgets keep their previous contents, and
        // later clicks pass null to the callbacks.
        if (info == null)
        {
            return;
        }
        // These player-level fields are written for every non-null info, whatever the mode.
        SetRank(info.lv); // ランク
        SetFriend(info.helperType); // ヘルパーかフレンドか
        SetCharaName(info.name); // プレイヤー名
        SetRevenantCoin(info.helperType); // レボコイン
        SetLastPlayedTime(info.lasttime); // 最後にログインした時間
        // ボタン.
        _goBtnFriendAccept.SetActive(false);
        // Every button and optional root is hidden first, so a reused row never keeps the buttons
        // of an earlier mode. The branch below then turns on only the ones the current mode needs.
        _goBtnFriendReject.SetActive(false);
        _goBtnFriendRemove.SetActive(false);
        _goBtnSelectHelper.SetActive(false);
        _goNullGachaPt.SetActive(false);
        _goNullLastPlayedTime.SetActive(false);
        // Example: Helper shows the select button and the coin root, while FriendNotice shows
        // accept, reject and the last-login root.
        if (mode == Mode.Helper) { // ヘルパー一覧
            _goBtnSelectHelper.SetActive(true);
            _goNullGachaPt.SetActive(true);
        } else if (mode == Mode.FriendManage) { // フレンド管理一覧
            _goBtnFriendRemove.SetActive(true);
            _goNullLastPlayedTime.SetActive(true);
        } else if (mode == Mode.FriendNotice) { // フレンド申請一覧
            _goBtnFriendAccept.SetActive(true);
            _goBtnFriendReject.SetActive(true);
            _goNullLastPlayedTime.SetActive(true);
        } else if (mode == Mode.FriendConfirmRegister) {
            _goNullLastPlayedTime.SetActive(true);
        } else { // 不定
        }
        // ヘルパーの詳細更新.
        if (info.hero != null)
        {
            // Card details are written only when a hero is present; otherwise the card widgets
            // keep whatever a previous Refresh left in them.
            CardInfo card = info.hero;
            int heroID = card.ID;
            // The colour tag depends on limit break and hero ID, and SetLv wraps the level text in
            // it.
            string tag = PartyLevelUtil.GetLimitBreakColorTag(card.limit_break, heroID);
            SetLv(card.lv, tag); // レベル
            // 初期ステータス
            int hp = 0;
            int atk = 0;
            // Fills hp and atk through the ref parameters; both start at zero.
            BattleParam.GetHeroHPATK(card, ref hp, ref atk);
            SetStatus(hp, atk);

            SetFaceTexture(card.ID);
            // Master data lookup by hero ID. If it finds nothing, the name, job, summon limit,
            // rarity and ability widgets are left untouched.
            heroCharaParameter charaParam = DataManager.hero.get(heroID);
            if (charaParam != null)
            {
                SetRevenantName(charaParam.name);
                SetJob(charaParam.job_type, card.main_weapon_id);
                SetSummonLimitTime((int)charaParam.summon_time);
                SetRarityBG(charaParam.GetRarityIndex());
                // Passes the base ability IDs along with the card and its potential levels, so
                // potential abilities can overwrite the base slots.
                SetAbilityIcon(charaParam.ability_id, card, card.potentialLv);
            }

            if (card.weapons != null)
            {
                // The weapon shown is the one at primary_widx in the card's weapon list.
                CardInfo.WeaponData weapon = card.weapons[card.primary_widx];
                SetWeapon(weapon);
            }
        }
    }

    //! ランク
    void SetRank(int rank)
    {
        if (_labelRank != null)
        {
            // Example: rank 12 shows as "RANK 12".
            _labelRank.text = string.Format("RANK {0}", rank);
        }
    }
    //! レア度背景
    void SetRarityBG(int rarityIdx)
    {
        if (_spriteRarityBG)
        {
            // The rarity index comes from hero master data and picks one of four background sprite
            // names.
            _spriteRarityBG.spriteName = s_rarityBGNameArr[rarityIdx];
        }
    }

    //! レボ名
    void SetRevenantName(string sz)
    {
        // The same revenant name goes to both pages, so it stays visible whichever page SwitchInfo
        // shows.
        if (_displayParameters._page00._labelReveName != null)
        {
            _displayParameters._page00._labelReveName.text = sz;
        }
        if (_displayParameters._page01._labelReveName != null)
        {
            _displayParameters._page01._labelReveName.text = sz;
        }
    }

    //! ジョブアイコン
    void SetJob(JobType job, int weaponID)
    {
        if (_spriteJob != null)
        {
            // The icon depends on both the job and the main weapon ID, so two cards with one job
            // can show different icons.
            _spriteJob.spriteName = MapUtil.GetJobIconName(job, weaponID);
        }
        if (_spriteJobBG != null)
        {
            // The job value indexes the background array directly, with no bounds check.
            _spriteJobBG.spriteName = s_jonBGNameArr[(int)job];
        }
        if (_jobColorTintSprites.Count > 0)
        {
            foreach (UISprite each in _jobColorTintSprites)
            {
                // Every sprite gathered by Reset into the tint list gets the job colour.
                each.color = s_jobColorArr[(int)job];
            }
        }
        if (_revenantNameBGSprites.Count > 0)
        {
            foreach (UISprite each in _revenantNameBGSprites)
            {
                // A job value past the end of the name-background array leaves that sprite
                // unchanged rather than throwing.
                int size = (int)job;
                if (size < s_revenantNameBGNameArr.Length)
                {
                    each.spriteName = s_revenantNameBGNameArr[size];
                }
            }
        }
    }

    //! レベル
    void SetLv(int lv, string colorTag)
    {
        if (_displayParameters._page01._labelLevel != null)
        {
            // Example: if colorTag is an NGUI colour tag such as [ff0000], level 50 becomes
            // "[ff0000]50[-]", where [-] ends the colour.
            _displayParameters._page01._labelLevel.text = colorTag + lv.ToString() + "[-]";
        }
    }

    //! ステータス
    void SetStatus(int hp, int atk)
    {
        if (_displayParameters._page01._labelHp != null)
        {
            _displayParameters._page01._labelHp.text = hp.ToString();
        }
        if (_displayParameters._page01._labelAttack != null)
        {
            _displayParameters._page01._labelAttack.text = atk.ToString();
        }
    }

    //! アビリティアイコン
    void SetAbilityIcon(int[] abilityIdArr, CardInfo card, int[] potentialLVArr)
    {
        var abiPanel = _displayParameters._page00._abilities;
        var abiLength = abiPanel.Length;
        for (int i = 0; i < abiLength; ++i)
        {
            var panel = abiPanel[i];
            // All slots are hidden first, so only the types found in the loops below reappear.
            panel._parent.SetActive(false);
        }

        daAbility abilityData = DataManager.ability;
        for (int i = 0; i < abilityIdArr.Length; ++i)
        {
            var id = abilityIdArr[i];
            // An ID with no ability data is skipped, and its slot stays hidden.
            abilityParameter abiParam = abilityData.GetAbility(abilityIdArr[i]);

            // 必要なスキルデータがない場合.
            if (abiParam == null)
            {
                continue;
            }

            // 必要な行動種別がない場合.
            int abiType = (int)abiParam.ability_type - 1;
            // ability_type 1 to 4 maps to slot 0 to 3. For example, type 2 goes to slot 1, and
            // type 0 or type 5 is skipped.
            if (abiType < 0 || abiType >= abiLength)
            {
                continue;
            }

            // When two base abilities share a type, the later one in the array overwrites the
            // earlier one in the same slot.
            DisplayParameters.Page00.Ability panel = _displayParameters._page00._abilities[abiType];

            // 無しアビリティの場合.
            if (id < 0)
            {
                // A negative ID keeps the slot hidden, but it still sets the slot's icon from that
                // ability's type sprite and clears the name.
                panel._parent.SetActive(false);
                panel._spriteIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(DataManager.ability.GetAbility(id));
                panel._labelName.text = string.Empty;
            }
            else // 通常.
            {
                // A non-negative ID shows the slot with the ability's icon and name.
                SetAbilityIcon(panel, abiParam);
            }
        }

        // ポテンシャルスキル
        if (potentialLVArr != null)
        {
            // The potential index i selects the ability through card.GetPotentialAbility, and
            // potentialLVArr[i] gates it.
            for (int i = 0; i < potentialLVArr.Length; ++i)
            {
                int lv = potentialLVArr[i];
                // Potentials at level 0 or below are skipped.
                if (lv <= 0)
                {
                    continue;
                }
                abilityParameter abiParam = card.GetPotentialAbility(i);
                if (abiParam == null)
                {
                    continue;
                }
                // Only potential abilities that are an action, an attack or a field effect are
                // drawn; every other kind is skipped.
                if (abiParam.IsAction() == false && abiParam.IsAttack() == false && abiParam.IsFieldEffect() == false)
                {
                    continue;
                }
                int abiType = (int)abiParam.ability_type - 1;
                if (abiType < 0 || abiLength <= abiType)
                {
                    continue;
                }
                // This loop runs after the base abilities, so a potential ability replaces the
                // base ability shown in the same type slot.
                DisplayParameters.Page00.Ability panel = abiPanel[abiType];
                SetAbilityIcon(panel, abiParam);
            }
        }
    }

    //! スキルアイコン表示用
    void SetAbilityIcon(DisplayParameters.Page00.Ability panel, abilityParameter abiParam)
    {
        // Shows the slot and writes the type icon and the ability name; callers have already
        // checked that the slot index is in range.
        panel._parent.SetActive(true);
        panel._spriteIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(abiParam, true, false, false);
        panel._labelName.text = abiParam.name;
    }

    //! プレイヤー名
    void SetCharaName(string sz)
    {
        if (_labelCharaName != null)
        {
            _labelCharaName.text = sz;
        }
    }

    //! 召喚制限時間
    void SetSummonLimitTime(int limit)
    {
        if (_displayParameters._page00._labelSummonLimit != null)
        {
            _displayParameters._page00._labelSummonLimit.text = limit.ToString();
        }
    }

    //! レボコインのポイント
    void SetRevenantCoin(FriendInfo.HelperType helperType)
    {
        if (_labelGachaPt != null)
        {
            // Assist rows show the fixed AssistCoin text. Friend and guest rows show the help
            // bonus from config, chosen by whether the row is a friend.
            if (helperType != FriendInfo.HelperType.Assist)
            {
                // フレンド or ゲスト
                var isFriend = (helperType == FriendInfo.HelperType.Friend);
                daConfig config = DataManager.config;
                var coin = config.GetHelpBonus(isFriend);
                _labelGachaPt.text = coin.ToString();
            }
            else
            {
                _labelGachaPt.text = AssistCoin;
            }
        }
    }

    //! 最後にログインした時間
    void SetLastPlayedTime(int time)
    {
        // The label gets the time difference that DataManager.getDiffTime builds from lasttime,
        // written through SafeSetLabel.
        WidgetUtil.SafeSetLabel(_labelLastPlayedTime, DataManager.getDiffTime(time, false));
    }

    //! フレンド表示
    void SetFriend(FriendInfo.HelperType helperType)
    {
        if (_spriteFriend != null)
        {
            // A guest leaves enable false, which hides the badge sprite and leaves its label text
            // unchanged.
            Boolean enable = false;
            string sz = string.Empty;
            switch (helperType)
            {
                case FriendInfo.HelperType.Friend: enable = true; sz = "フレンド"; break;
                case FriendInfo.HelperType.Assist: enable = true; sz = "アシスト"; break;
                case FriendInfo.HelperType.Guest: break;
            }
            if (enable) { _labelFriend.text = sz; }
            if (_spriteFriend != null)
            { _spriteFriend.cachedGameObject.SetActive(enable); }
        }
    }
    //! レボの絵
    void SetFaceTexture(int id)
    {
        if (_texCtrFace == null)
        {
            return;
        }

        // Gets the icon file name for the hero, requests that texture, then has the controller set
        // it by the same file name.
        string file_name = TextureManager.GetHeroIconFileName(id);
        TextureManager.LoadHeroIconTexture(file_name);
        _texCtrFace.LoadWaitAndSet(file_name, null);
    }

    //! 武器表示用
    void SetWeapon(CardInfo.WeaponData weapon)
    {
        // Weapon master lookup by the weapon's wid.
        weaponParameter param = DataManager.weapon.get(weapon.wid);

        if (param == null)
        {
            // When the weapon is unknown, the name is cleared and every star is hidden before
            // returning.
            _displayParameters._page01._labelWeaponName.text = string.Empty;
            foreach (var star in _displayParameters._page01._spriteStarts)
            {
                star.enabled = false;
            }
            return;
        }

        WeaponRank rare = param.rarity;
        // The rarity value indexes s_rankColorArr, which sets the colour of the weapon name.
        Color color = s_rankColorArr[(int)rare];
        if (_displayParameters._page01._labelWeaponName != null)
        {
            _displayParameters._page01._labelWeaponName.color = color;
            if (param != null)
            {
                _displayParameters._page01._labelWeaponName.text = param.name;
            }
        }
        // Example: rarity 2 gives 3 stars, so sprites 0 to 2 are enabled and sprites 3 and 4 are
        // disabled.
        int star_num = ((int)param.rarity) + 1;
        for (int i = 0; i < _displayParameters._page01._spriteStarts.Length; ++i)
        {
            if (i < star_num)
            {
                _displayParameters._page01._spriteStarts[i].enabled = true;
            }
            else
            {
                _displayParameters._page01._spriteStarts[i].enabled = false;
            }
        }
    }

    //! 保有しているスキル表示と基礎ステータス表示の情報切替
    public void SwitchInfo(DisplayType type)
    {
        // Exactly one of the two page roots is active after this call; a value outside the two
        // cases changes nothing.
        switch (type)
        {
            case DisplayType.Ability:
                {
                    _infoAbilityRoot.SetActive(true);
                    _infoStatusRoot.SetActive(false);
                    break;
                }
            case DisplayType.Status:
                {
                    _infoAbilityRoot.SetActive(false);
                    _infoStatusRoot.SetActive(true);
                    break;
                }
        }
    }
    // ----------------------------------------------------
    // Unityから呼ばれるコールバック

    //! Awake
    void Awake()
    {
    }

    //! ボタン押下コールバック
    public void OnClickElem()
    {
        // The touch sound plays only when the callback is set, and the callback receives the info
        // from the last Refresh.
        if (_desc._onClickCallback != null)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
            _desc._onClickCallback(_friendInfo);
        }
    }
    public void OnClickFace()
    {
        if (_desc._onClickFace != null)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
            _desc._onClickFace(_friendInfo);
        }
    }
    public void OnClickNo()
    {
        if (_desc._onClickNo != null)
        {
            Sound.SE.PlaySE("SE_HANYOU_TOUCH_04", null);
            _desc._onClickNo(_friendInfo);
        }
    }
    // チュートリアル用.
    public GameObject GetSelectBtn()
    {
        // Exposes the select button so tutorial code can point at it.
        return _goBtnSelectHelper;
    }
    // ----------------------------------------------------
    // Editor

    //! Editorから呼ばれる
    void Reset()
    {
        // Unity's Reset runs in the editor and fills the serialized references by finding child
        // objects under fixed paths in the prefab.
        _goBtnSelectHelper = WidgetUtil.FindChildGameObject(this.cachedGameObject, "btnSelect");
        _goBtnFriendAccept = WidgetUtil.FindChildGameObject(this.cachedGameObject, "btnSelect_yes");
        _goBtnFriendReject = WidgetUtil.FindChildGameObject(this.cachedGameObject, "btnSelect_no");
        _goBtnFriendRemove = WidgetUtil.FindChildGameObject(this.cachedGameObject, "btnSelect_deletion");
        _goNullGachaPt = WidgetUtil.FindChildGameObject(this.cachedGameObject, "null_Revecoin");
        _goNullLastPlayedTime = WidgetUtil.FindChildGameObject(this.cachedGameObject, "null_Playtime");
        _labelCharaName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_charname/LabelCharname");
        _labelGachaPt = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Revecoin/LabelCoin");
        _labelRank = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "LabelRank");

        _spriteFriend = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "SpriteFriend");
        _labelFriend = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "SpriteFriend/Label_friend");

        _labelLastPlayedTime = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Playtime/time");
        _spriteJob = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "null_face/SpriteJob");
        _spriteJobBG = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "null_face/btnFace_base");
        _spriteRarityBG = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, "null_face/SpriteJob_bese");
        _texCtrFace = this.GetComponentInChildren<TextureController>();

        // 色変更もの.
        _jobColorTintSprites.Clear();
        // These sprites form the job tint list that SetJob recolours; any path not found is
        // skipped.
        var colorList = new string[]{
            "null_Parameter_00/null_ReveName/Spritl_Revebg",
            "null_Parameter_01/null_ReveName/Spritl_Revebg",
            "null_Parameter_01/null_Weapon/Sprite_namebg",
        };
        foreach (string path in colorList)
        {
            var tSp = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, path);
            if (tSp != null)
            {
                _jobColorTintSprites.Add(tSp);
            }
        }

        // レボ名の背景.
        _revenantNameBGSprites.Clear();
        // These sprites are the name backgrounds whose sprite SetJob swaps by job; any path not
        // found is skipped.
        var revenantNameBGList = new string[]{
            "null_Parameter_00/null_ReveName/Spritl_Revecoi_base",
            "null_Parameter_01/null_ReveName/Spritl_Revecoi_base"
        };
        foreach (string path in revenantNameBGList)
        {
            var tempSprite = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, path);
            if (tempSprite != null)
            {
                _revenantNameBGSprites.Add(tempSprite);
            }
        }

        var info00 = _displayParameters._page00;
        for (int i = 0; i < info00._abilities.Length; ++i)
        {
            info00._abilities[i] = new DisplayParameters.Page00.Ability();
            string path = string.Empty;
            // Slot 3 uses the null_Skill_05 node, while slots 0 to 2 use null_Skill_0 followed by
            // the slot number.
            if (i == 3)
            {
                path = "null_Parameter_00/null_Ability/null_Skill_05";
            }
            else
            {
                path = "null_Parameter_00/null_Ability/null_Skill_0" + i;
            }
            info00._abilities[i]._parent = WidgetUtil.FindChildByPath<Transform>(this.cachedTransform, path).gameObject;
            info00._abilities[i]._spriteIcon = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, path + "/Sprite");
            info00._abilities[i]._labelName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, path + "/Label_Abi_option");
        }
        info00._labelReveName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_00/null_ReveName/Label_ReveName");
        info00._labelSummonLimit = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_00/null_Limit/LabelLi_Limit");

        var info01 = _displayParameters._page01;
        info01._labelHp = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_01/null_param_00/null_HP/Label_HP");
        info01._labelAttack = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_01/null_param_00/null_ATK/Label_HP");
        info01._labelReveName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_01/null_ReveName/Label_ReveName");
        info01._labelWeaponName = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_01/null_Weapon/LabelValue");
        info01._labelLevel = WidgetUtil.FindChildByPath<UILabel>(this.cachedTransform, "null_Parameter_01/null_lv/LabelLv_number");
        for (int i = 0; i < info01._spriteStarts.Length; ++i)
        {
            // Example: i = 3 gives ".../Sprite_star03", because of the two-digit format.
            var path = "null_Parameter_01/null_Weapon/null_star/Sprite_star" + string.Format("{0:00}", i);
            var sp = WidgetUtil.FindChildByPath<UISprite>(this.cachedTransform, path);
            info01._spriteStarts[i] = sp;
        }

        //! ヘルパー情報のアビリティ表示口のオブジェクト
        _infoAbilityRoot = WidgetUtil.FindChildGameObject(this.cachedGameObject, "null_Parameter_00");
        //! ヘルパー情報のステータス表示口のオブジェクト
        _infoStatusRoot = WidgetUtil.FindChildGameObject(this.cachedGameObject, "null_Parameter_01");
    }
}
