/*
 * Drives one entry in the raid difficulty list. Init stores the entry index and callbacks, and the
 * two click handlers wired in Reset report that index back. Refresh fills stamina, level, rank,
 * difficulty icon, reward box, skip icon and lock state from an EventEnesetInfo, then switches
 * between the normal and the grow layout. Refresh also records the current rank and whether
 * selection is allowed, which PlayEffectRankup and EnableBtns read later, so it must run first.
 * The rank-up effect is created on demand, polled with IsDoneEffectRankup and removed with
 * DestroyEffectRankup.
 */
using System;
using UnityEngine;

public class RaidDifficultElem : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/Raid/RaidDifficultElem";
    
	[SerializeField] private UILabel        _labelAP;
	[SerializeField] private UILabel        _labelLV;
	[SerializeField] private UILabel        _labelBeforeLV;		// 継続クエスト：更新前のレベル
	[SerializeField] private UILabel        _labelCurLV;		// 継続クエスト：更新後のレベル
	[SerializeField] private UILabel        _labelWinTotal;		// 継続クエスト：勝利数
	[SerializeField] private MapQuestRewardBox _rewardBox;
	[SerializeField] private UISprite       _spriteRewardType;
    [SerializeField] private UISprite       _spriteResultRank;
    [SerializeField] private UILabel        _labelResultRankNone;
    [SerializeField] private TextureController _texCtrDifficultIcon;
    [SerializeField] private UISprite _spriteNew;
    [SerializeField] private UISprite _spriteClear;
    [SerializeField] private UISprite _spriteSkip;

    [SerializeField] private UIWidget _widgetNullResultRank;
    [SerializeField] private UISprite _spriteRewardNotReceive;
	[SerializeField] private UIWidget _widgetNullNoContinue;

	[SerializeField] private UIWidget _widgetNullQuestLV;
	[SerializeField] private UIWidget _widgetNullContinuosWinTotal;
	[SerializeField] private UIWidget _widgetNullContinuosQuestLV;
	[SerializeField] private UIWidget _widgetNullLockMask;

    [SerializeField] private Collider _btnColDetail;
    [SerializeField] private Collider _btnColSelect;


	//-----------------------------------------------------------
	public struct InitDesc
	{
		/// <summary>
		/// Handed back unchanged to both callbacks, so the list can tell which entry was clicked.
		/// </summary>
		public int _index;
		public Action<int> _onClickCallback;
		public Action<int> _onClickDetail;
	}

	// 難易度の表示状態：難易度選択画面は通常
	public enum ViewMode
	{
		Normal,
		SRankCondition,
	}

    //-----------------------------------------------------------
	private QuestCurrent.Rank _curResultRank;
    private MapQuestRankup    _efRankupCtr;
    private InitDesc          _initdesc;
    /// <summary>
    /// Mirrors the holding state from Refresh, so EnableBtns cannot re-enable selection on an entry
    /// that is not being held.
    /// </summary>
    private bool              _enableSelectBtn = true;

    //-----------------------------------------------------------
    private static readonly string[] s_spriteNameRewardTypeArr = new string[]
    {
        "MAP_Gui_logo_bonus",
        "map_gui_logo_chain",
    };

    //-----------------------------------------------------------
    public void PlayEffectRankup(QuestCurrent.Rank newRank)
    {
        // Each call creates a new instance and overwrites the field. The instance is placed at the
        // rank sprite's local position under the same parent, scaled to 0.35, and played from the
        // rank stored by Refresh to newRank.
        _efRankupCtr = WidgetUtil.Create<MapQuestRankup>("2D_WC/Prefab/Map/Quest/MapQuestRankProgress");
        if (null == _efRankupCtr)
        {
            return;
        }

        if (null == _spriteResultRank)
        {
            return;
        }

        Vector3 pos = _spriteResultRank.cachedTransform.localPosition;
        WidgetUtil.Parent(_efRankupCtr.cachedTransform, _spriteResultRank.cachedTransform.parent, pos, Quaternion.identity);
        
        _efRankupCtr.cachedTransform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
        _efRankupCtr.Play(_curResultRank, newRank);
    }

    //-----------------------------------------------------------
    public bool IsDoneEffectRankup()
    {
        // With no effect created, this reports done so callers waiting on it do not stall.
        return (null != _efRankupCtr) ? _efRankupCtr.IsDonePlayAnim() : true;
    }

    public void DestroyEffectRankup()
    {
        WcUtil.SafeDestroyGameObject(ref _efRankupCtr);
    }

    //-----------------------------------------------------------
    public void EnableBtns(bool b)
    {
        // The detail button follows b directly, but selection also needs _enableSelectBtn, so
        // EnableBtns(true) on an entry outside its holding period keeps selection off.
        _btnColDetail.enabled = b;
        _btnColSelect.enabled = (_enableSelectBtn && b);
    }
    
    //-----------------------------------------------------------
    public void Init(InitDesc desc)
    {
    	_initdesc = desc;
    }
    
    //-----------------------------------------------------------
    // 難易度のボタンリストを更新
    //-----------------------------------------------------------
	public void Refresh(EventEnesetInfo info, EventClearCondition clearCondition, MapType mapType, bool isGrow, bool bHolding = true, bool canReceiveReward = true)
    {
        if (info == null)
            return;

        // Hidden first so non-raid maps never show it. For raids with the guide read, it is always
        // shown: white when the skip status is OK and the player has a skip point, otherwise
        // dimmed grey.
        _spriteSkip.gameObject.SetActive(false);
        if (mapType == MapType.Raid)
		{
			// スキップガイド未読なら非表示
			if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_RAID_SKIP_GUIDE) == false)
			{
				_spriteSkip.gameObject.SetActive(false);
			}
			else
			{
				// スキップ可能かどうか
				EventEnesetInfo.SkipStatus eventSkipFlag = info.DidGetSkip(isGrow);
				bool bPlayerHavePoint = (DataManager.user.player.skipPt > 0);
				bool isNoSkip = (eventSkipFlag == EventEnesetInfo.SkipStatus.OK);
				if (isNoSkip && bPlayerHavePoint)
				{
					_spriteSkip.gameObject.SetActive(true);
					_spriteSkip.color = Color.white;
				}
				else
				{
					_spriteSkip.gameObject.SetActive(true);
					_spriteSkip.color = new Color(0.3137255f, 0.3137255f, 0.3137255f);
				}
			}
		}

		_curResultRank = info.result_rank;
		SetAP(info.stamina);
        SetLV(info.score);
        SetResultRank(info.result_rank);
        SetDifficult(info.difficulty);
		
		// 続行の禁止状態かどうか
		WidgetUtil.SafeSetAlphaWidget(_widgetNullNoContinue, info.no_continue);
		
		// The reward box is drawn open only when rewards can be received at all and DidGetReward
		// returns true for this clear condition.
		bool isOpen = canReceiveReward && info.DidGetReward(clearCondition);
		SetReward(info.reward_data, null, isOpen);

		// Inside the holding period, the new badge shows only for unranked entries, the lock mask
		// is off, and the not-received mark follows canReceiveReward. Outside it, badge and mark
		// are hidden and the mask is shown.
		if(bHolding) {
			WidgetUtil.SafeEnableWidget(_spriteNew  , info.result_rank == QuestCurrent.Rank.None);
			WidgetUtil.SafeEnableWidget(_widgetNullLockMask, false);
			WidgetUtil.SafeSetColorWidget(_widgetNullQuestLV, RaidConstants.s_colorNormal);
            WidgetUtil.SafeEnableWidget(_spriteRewardNotReceive, !canReceiveReward);
        } else {
			WidgetUtil.SafeEnableWidget(_spriteNew  , false);
			WidgetUtil.SafeEnableWidget(_widgetNullLockMask, true);
			WidgetUtil.SafeSetColorWidget(_widgetNullQuestLV, RaidConstants.s_colorMask);
            WidgetUtil.SafeEnableWidget(_spriteRewardNotReceive, false);
        }
		WidgetUtil.SafeSetColorWidget(_widgetNullQuestLV, !bHolding ? RaidConstants.s_colorMask : RaidConstants.s_colorNormal);
		// The select collider is set directly here, bypassing EnableBtns; the flag keeps later
		// EnableBtns calls consistent with it.
		_enableSelectBtn = bHolding;
		_btnColSelect.enabled = bHolding;

		// isGrow picks the layout: normal shows quest level and result rank, and grow shows before
		// and after levels and the win count instead.
		if(!isGrow) {
			RefreshNormalRaid(info, clearCondition);
		} else {
			RefreshContinuosRaid(info, clearCondition);
		}
    }

	// 通常レイド
	private void RefreshNormalRaid(EventEnesetInfo info, EventClearCondition clearCondition)
	{
		WidgetUtil.SafeSetAlphaWidget(_widgetNullQuestLV       , true);
		WidgetUtil.SafeSetAlphaWidget(_widgetNullContinuosQuestLV    , false);
		
		WidgetUtil.SafeSetAlphaWidget(_widgetNullResultRank , true);
		WidgetUtil.SafeSetAlphaWidget(_widgetNullContinuosWinTotal   , false);
	}

	// 継続クエスト
	private void RefreshContinuosRaid(EventEnesetInfo info, EventClearCondition clearCondition)
	{
		WidgetUtil.SafeSetAlphaWidget(_widgetNullQuestLV       , false);
		WidgetUtil.SafeSetAlphaWidget(_widgetNullContinuosQuestLV    , true);
		
		WidgetUtil.SafeSetAlphaWidget(_widgetNullResultRank , false);
		WidgetUtil.SafeSetAlphaWidget(_widgetNullContinuosWinTotal   , true);
		
		// 以前・現在のレベル表示
		// growに関しては、coefが明確に分かれているので、それに合わせてレベルを算出する
		int beforeLv = RaidUtil.CalcScore(true, info.score, info.before_grow_coef_hp, info.before_grow_coef_atk);
		WidgetUtil.SafeSetLabel(_labelBeforeLV, beforeLv.ToString());

		// Uses the same base score as beforeLv with the current coefficients instead of the
		// before-grow ones, so the two labels differ only by the coefficient change.
		int curLv = RaidUtil.CalcScore(true, info.score, info.grow_coef_hp, info.grow_coef_atk);
		WidgetUtil.SafeSetLabel(_labelCurLV, curLv.ToString());
	
		// 勝利数
		WidgetUtil.SafeSetLabel(_labelWinTotal, info.win_cnt.ToString());
	}

    //-----------------------------------------------------------
    // ↓ここから個別SET系
    //-----------------------------------------------------------
    private void SetAP(int n)
    {
        if (_labelAP != null) 
        {
            _labelAP.text = n.ToString();
        }
    }
    
    private void SetLV(int n)
    {
        if (_labelLV != null) 
        {
            _labelLV.text = n.ToString();
        }
    }

	private void EnableResultRank(bool b)
	{
		WidgetUtil.SafeSetAlphaWidget(_widgetNullResultRank, b);
	}
    
    public void SetResultRank(QuestCurrent.Rank rank)
    {
        if(_spriteClear != null) {
            // The clear badge is updated before the null checks below, so it still follows the
            // rank even if the rank sprite or the none label is missing.
            _spriteClear.enabled = (rank != QuestCurrent.Rank.None);
        }
        if(_spriteResultRank == null) {
            return;
        }
        if(_labelResultRankNone == null) {
            return;
        }
        // A ranked entry shows the rank sprite named by MapUtil; an unranked one shows the none
        // label instead.
        if(rank != QuestCurrent.Rank.None)
        {
                _labelResultRankNone.enabled = false;
                _spriteResultRank.enabled = true;
                _spriteResultRank.spriteName = MapUtil.GetResultRankName(rank);
        }
        else
        {
                _labelResultRankNone.enabled = true;
                _spriteResultRank.enabled = false;
            }
        }

    private void SetReward(RewardBoxData data, QDAppendSkill appendSkill, bool isOpen)
    {
        if (_rewardBox != null) 
        {
            // In the shown code, Refresh passes appendSkill as null.
            _rewardBox.Refresh(data, appendSkill, isOpen);
        }
    }
	
    private void SetClearCondition(EventClearCondition e)
    {
        if(_spriteRewardType != null) 
        {
			// (int)e indexes the two-entry name array directly, so enum value 1 selects the second
			// name.
			_spriteRewardType.spriteName = s_spriteNameRewardTypeArr[(int)e];
        }
    }
    
    private void SetDifficult(int difficult)
    {
        if(_texCtrDifficultIcon != null)
        {
        	// Requests the quest texture load, then lets the controller wait for it under the same
        	// file name.
        	string fileName = RaidUtil.GetDifficultyIconName(difficult);
        	TextureManager.LoadQuestTexture(fileName);
            _texCtrDifficultIcon.LoadWaitAndSet(fileName);
        }
    }

	// ただのボタンのクリック
    private void OnClickElem()
    {
		// Both handlers play the touch sound even when no callback is set, then pass the stored
		// index.
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if(_initdesc._onClickCallback != null)
        {
            _initdesc._onClickCallback(_initdesc._index);
        }
    }
    private void OnClickDetail()
    {
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        if(_initdesc._onClickDetail != null)
        {
            _initdesc._onClickDetail(_initdesc._index);
        }
    }

	// スキップガイドだけをリフレッシュする
	public void RefreshRaidSkip()
	{
		// スキップガイド未読ならOffにしておく
		if (DataManager.user.player.CheckClientFlag(USER_FLAGS.READ_RAID_SKIP_GUIDE) == false)
		{
			_spriteSkip.gameObject.SetActive(false);
		}
		else
		{
			// Only visibility changes here: the white or grey tint from the last Refresh stays,
			// and the skip status is not checked again.
			_spriteSkip.gameObject.SetActive(true);
		}
	}


	//-----------------------------------------------------------
	private void Reset()
	{
		// Besides caching widgets by child path, this registers click handlers: the root object
		// selects the entry and info_btn opens its detail.
		_labelAP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,"null_viewNormal/Null_Info_Ap/Label_UseAp");
		_labelLV = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,"Quest_LV_Field_info/null_LV/Label_Quest_Lv_num");
		
		_labelBeforeLV = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,"Quest_Lv/Label_Quest_Lv_num1");
		_labelCurLV    = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,"Quest_Lv/Label_Quest_Lv_num2");
		_labelWinTotal = WidgetUtil.FindChildByPath<UILabel>(cachedTransform,"Panel_Winnum/Label_win_num");
		
		_rewardBox = WidgetUtil.GetComponentInChildrenWarn<MapQuestRewardBox>(this);
		_spriteRewardType = WidgetUtil.FindChildByPath<UISprite>(cachedTransform,"null_viewNormal/Null_Treasure_icon/Sprite_bg_02");
		
		_spriteResultRank = WidgetUtil.FindChildByPath<UISprite>(cachedTransform,"null_viewNormal/Null_Info_Value/Sprite_icon_Rank");
		_spriteRewardNotReceive = WidgetUtil.FindChildByPath<UISprite>(cachedTransform,"null_viewNormal/Null_Treasure_icon/Sprite_icon_batu");
		_labelResultRankNone = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_viewNormal/Null_Info_Value/Label_No_rank");
		
		_texCtrDifficultIcon = WidgetUtil.FindChildByPath<TextureController>(cachedTransform,"null_viewNormal/Null_RaidEvent_icon/Texture_difficultybase");
		_spriteNew           = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Panel_icon/Icon_New/Icon_New");
		_spriteClear         = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Panel_icon/Icon_Clear/Icon_Clear");
		_spriteSkip          = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Panel_icon/Icon_Skip/Icon_Skip");
		
		_widgetNullNoContinue = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform,"null_NoContinue");
		
		RegisterEventTrigger.ClearAndSetClick(cachedGameObject, new EventDelegate(OnClickElem));
		GameObject btn = WidgetUtil.FindChildGameObject(cachedGameObject, "info_btn");
		RegisterEventTrigger.ClearAndSetClick(btn, new EventDelegate(OnClickDetail));
		
		_widgetNullResultRank = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform,"null_viewNormal/Null_Info_Value");
		
		_widgetNullQuestLV = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform,"Quest_LV_Field_info/null_LV");
		_widgetNullContinuosWinTotal = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform,"Panel_Winnum");
		_widgetNullContinuosQuestLV = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform,"Quest_Lv");
		_widgetNullLockMask = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform,"Quest_panel_Lock");
		
		// The select collider is the root's own BoxCollider, which matches the root click handler;
		// the detail collider is the info button's.
		_btnColSelect        = GetComponent<BoxCollider>();
		_btnColDetail = WidgetUtil.FindChildByPath<BoxCollider>(cachedTransform,"Quest_LV_Field_info/null_info/info_btn");
	}
}
