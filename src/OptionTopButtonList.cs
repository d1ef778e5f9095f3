/*
 * Sets up the option screen's right-hand buttons from a fixed table. CreateBtn gives each button
 * its index, the shared click callback, and the icon, label and enabled state from the table entry
 * at the same position. The caller maps a clicked index to a screen state with GetNextState.
 * EnableButtonAll either turns every button off or restores each table setting. Both paths that
 * enable buttons end with RefreshItemButton, which keeps the Item button on only when the player
 * holds at least one of the checked items.
 */
using System;

using UnityEngine;


/**
 * @brief   オプション画面右側トップボタンリスト
 */
public class OptionTopButtonList : BaseObject
{
	/** ボタン名はboardInfo参照 */
    private enum BtnId
    {
        News = 0,
        Help,
        Config,
        EditName,

        OfficialWeb,

        Scenario,
        Revenant,
        Item,

        DownloadAll,

        TransferID,

        contact,
        agreement,
        credit,

        Max
    };

	/// <summary>
	/// Button i uses table entry i, so this array must not be longer than s_BtnInfoArr.
	/// </summary>
	[SerializeField] OptionMainButton[] _btnArr;	//< ボタン配列

    private class BtnInfo
    {
        public string               _name;
        public string               _spriteName;
        public bool                 _enable;
		public SeqOption.State      _nextState;
		/// <summary>
		/// Takes the sprite name first and the label second, the reverse of the field order.
		/// </summary>
		public BtnInfo(string spriteName, string name, bool b, SeqOption.State s)
		{
			_name = name;
            _spriteName = spriteName;
			_enable = b;
			_nextState = s;
		}
    };

    static private readonly BtnInfo[] 	s_BtnInfoArr = new BtnInfo[]
                                {
                                    new BtnInfo("opt_gui_btn_00_07_00", "お知らせ",         true, SeqOption.State.News),
									new BtnInfo("opt_gui_btn_00_16_00", "ヘルプ",   		true, SeqOption.State.Help),
                                    new BtnInfo("opt_gui_btn_00_04_01", "コンフィグ",       true, SeqOption.State.Config),
                                    new BtnInfo("opt_gui_btn_00_04_02", "名前変更",         true, SeqOption.State.EditName),

                                    new BtnInfo("opt_gui_btn_00_08_00", "公式サイト",       true, SeqOption.State.OfficialWeb),

                                    new BtnInfo("opt_gui_btn_00_00_00", "シナリオ一覧",     true, SeqOption.State.ScenarioList),
                                    new BtnInfo("opt_gui_btn_00_01_00", "レブナント一覧",   true, SeqOption.State.RevenantList),
                                    new BtnInfo("opt_gui_btn_00_02_00", "アイテム一覧",     true, SeqOption.State.ItemList),

                                    new BtnInfo("opt_gui_btn_00_10_00", "一括ダウンロード", true, SeqOption.State.DownloadAll),
                                    new BtnInfo("opt_gui_btn_00_04_03", "引き継ぎID",       true, SeqOption.State.TransferID),

                                    new BtnInfo("opt_gui_btn_contact",  "お問い合わせ",   true, SeqOption.State.Contact),
                                    new BtnInfo("opt_gui_btn_agreement","利用規約",       true, SeqOption.State.Agreement),
                                    new BtnInfo("opt_gui_btn_license",  "権利表記",   true, SeqOption.State.License),
                                };


	//===========================================================
	/**
	 * @brief   対応するstateを取得
	 */
	public SeqOption.State GetNextState(int idx)
	{
		// An index past the table's 13 entries throws.
		BtnInfo info = s_BtnInfoArr[idx];
		return info._nextState;
	}

	//===========================================================
	/**
	 * @brief   active化/非active化
	 */
	public void SetActiveImpl(bool b)
	{
		cachedGameObject.SetActive(b);
	}

	//===========================================================
	/**
	 * @brief   ボタンのEnable(全部)
	 */
	public void EnableButtonAll(bool b)
	{
		if(b)
		{
			int loop = _btnArr.Length;
			for(int i = 0; i < loop; i++)
			{
				OptionMainButton	btn  = _btnArr[i];
				BtnInfo 			info = s_BtnInfoArr[i];
				btn.EnableBtn(info._enable);
			}
			// Runs after the table pass so the item check replaces the Item button's table value.
			RefreshItemButton();
		}
		else
		{
			Array.ForEach(_btnArr, (p)=>{p.EnableBtn(false);});
		}
	}

	//===========================================================
	/**
	 * @brief   ボタン生成
	 */
	public void CreateBtn(Action<int> onClickCallback)
	{
		int loop = _btnArr.Length;
		for(int i = 0; i < loop; i++)
		{
			OptionMainButton	btn  = _btnArr[i];
			OptionMainButton.InitDesc	desc;
			desc = new OptionMainButton.InitDesc();
			desc._index = i;
			desc._onClickCallback = onClickCallback;

			BtnInfo 			info = s_BtnInfoArr[i];

			btn.Init(desc);
			btn.EnableBtn(info._enable);
			btn.SetIcon(info._spriteName);
			btn.SetName(info._name);
		}

		RefreshItemButton();
	}

    //===========================================================
    /**
     * @brief   アイテムボタン更新
     */
    public void RefreshItemButton()
    {
        // Example: with no E cubes and a single gacha ticket, the check returns true and the Item
        // button is enabled.
        bool  bItem = HasAnyBillingItem();
        OptionMainButton btn = _btnArr[(int)BtnId.Item];
        btn.EnableBtn(bItem);
    }

    //===========================================================
    /**
     * @brief   消費アイテム一つでも持っているか？
     */
    private bool HasAnyBillingItem()
    {
        PlayerInfo player = DataManager.user.player;
        // Returns on the first count of one or more, so the order of the checks does not change
        // the result.
        if(player.ECubeTotal >= 1)
        {
            return true;
        }
        if(player.GetOwnItem(ItemCode.STAMINA_DRINK) >= 1)
        {
            return true;
        }
        if(player.GetOwnItem(ItemCode.STAMINA_DRINK10) >= 1)
        {
            return true;
        }
        if(player.GetOwnItem(ItemCode.GACHA_TICKET) >= 1)
        {
            return true;
        }
        if(player.GetOwnItem(ItemCode.SEARCH_TICKET) >= 1)
        {
            return true;
        }
        if(player.GetOwnItem(ItemCode.RAID_SKIP) >= 1)
        {
            return true;
        }
        if(player.GetOwnItem(ItemCode.VIP_PT) >= 1)
        {
            return true;
        }
        return false;
    }


	//===========================================================
    private void Awake() 
    {
    }

};
