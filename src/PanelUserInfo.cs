/*
 * Shows the player's name, level, stamina, search tickets, skip tickets and monthly premium status
 * in a header panel, reading everything from DataManager.user.player. Start fills every field once
 * through SetInfo, and Update then refreshes the counters, the recovery timer and the premium
 * state once per kRefreshInterval seconds. SetPremium sets the background sprite and the limit-up
 * flags. SetStamina and SetSkipTicket read those flags to color their maximum values, so the flags
 * must be set before those labels are redrawn. Clicks on the background, ticket, skip and premium
 * parts play a sound and forward to the callbacks stored by Init.
 */
using UnityEngine;
using System;

// ユーザ情報表示.
public class PanelUserInfo : BaseObject
{
	const float kRefreshInterval = 1.0f;

	[SerializeField]
	UILabel _nameLabel;
	[SerializeField]
	UILabel _rankLabel;
	[SerializeField]
	UILabel _labelAP;
	[SerializeField]
	UILabel _labelTimeLeftAP;
	[SerializeField]
	UISlider _uiSliderAP;

	[SerializeField]
	UISprite _sprBG;

	[SerializeField]
	UILabel _labelPremiumTime;
	[SerializeField]
	UILabel _labelPremiumType;
	[SerializeField]
	UILabel _labelSP;
	[SerializeField]
	UILabel _labelSkipTicket;
	[SerializeField]
	UILabel _labelECube;

	[SerializeField]
	Animation _animCtr;

	[SerializeField]
	GameObject _skipPt;

    [SerializeField]
    GameObject _objApArrow;

    [SerializeField]
    GameObject _objSkipArrow;

    [SerializeField]
    GameObject _objPremium;


    /// <summary>
    /// Click handlers supplied by the owner through Init. Each OnClick method skips its callback
    /// when the field is null, so an empty InitDesc gives a panel whose clicks only play sounds.
    /// </summary>
    public struct InitDesc
    {
        public Action _onClickCallback;
        public Action _onClickSearchCallback;
        public Action _onClickSkipCallback;
        public Action _onClickPremiumCallback;
    }

	// サーチ券回復用のアニメ
	public void PlayAnimTPTicket(){
	}

    InitDesc _initdesc = new InitDesc();
    /// <summary>
    /// Last stamina fill ratio pushed to the slider, kept in step by SetStamina.
    /// </summary>
    float _curAPRate = 0;

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public void SetActiveImpl(bool b)
	{
		cachedGameObject.SetActive(b);
	}

	void Start()
	{
		SetInfo();
	}


    /// <summary>
    /// Countdown to the next refresh. With 1.0 and frames of 0.3 s it runs 0.7, 0.4, 0.1, -0.2, so
    /// the redraw happens on the fourth frame and the countdown restarts at a full 1.0, dropping
    /// the overshoot. Name and level are not refreshed here; only SetInfo writes them.
    /// </summary>
    float _duration = kRefreshInterval;
    void Update() {
        _duration -= Time.deltaTime;
        if (_duration > 0.0f) {
            return;
        }
        _duration = kRefreshInterval;
        var playerInfo = DataManager.user.player;
        SetStamina(playerInfo.staminaNow, playerInfo.staminaMax);
        SetSP(playerInfo.searchNow, playerInfo.searchMax);
        SetSkipTicket(playerInfo.skipNow, playerInfo.skipMax);
        SetAPCureTime(playerInfo.staminaFillTime);
        SetPremium();
    }

    /// <summary>
    /// Whether the premium block may be shown. SetInfo enables it only in the Home map state, and
    /// SetVisiblePremiumInfo lets the owner override it.
    /// </summary>
    bool _bVisiblePremium = false;
    /// <summary>
    /// Set by SetPremium when the active plan raises the stamina or skip limit, and read when the
    /// maximum values are formatted.
    /// </summary>
    bool _bLimitUpAp = false;
    bool _bLimitUpSkip = false;
    public void SetInfo(){
		// Turns every collider under active children back on, undoing an earlier
		// SetTouchEnable(false).
		SetTouchEnable( true );
        PlayerInfo player = DataManager.user.player;

        SetName(player.name);
		SetRank(player.lv);
		SetStamina(player.staminaNow, player.staminaMax);
		SetSP(player.searchNow, player.searchMax);
		SetSkipTicket(player.skipNow, player.skipMax);
		SetAPCureTime(player.staminaFillTime);

		_bVisiblePremium = MapCommonInterface._curProcState == MapCommonInterface.ProcState.Home;
		SetPremium();

		// The skip panel is shown once the raid skip guide flag is read, or while a monthly plan
		// is valid. OnClickSkipBtn also checks this active state before forwarding.
		if (player.CheckClientFlag( USER_FLAGS.READ_RAID_SKIP_GUIDE) == true ||
			player.ValidMonthlyPurchase != null)
		{
			_skipPt.SetActive( true );
		}else{
			_skipPt.SetActive( false );
		}
	}

	public void SetVisiblePremiumInfo( bool visible){
		_bVisiblePremium = visible;
		SetPremium();
	}

    /// <summary>
    /// Plan applied last. It is compared by StartTime, so the type label, background and limit-up
    /// arrows are rebuilt only when a different purchase becomes valid, not on every refresh.
    /// </summary>
    MonthlyPurchaseHistory _cachedMonthlyPurchase = null;
	void SetPremium(){

		// Visibility first follows _bVisiblePremium. The branches below may override it: the block
		// is hidden when there is no plan and forced on when a new plan is applied.
		_objPremium.SetActive( _bVisiblePremium );

        MonthlyPurchaseHistory history = DataManager.user.player.ValidMonthlyPurchase;
        if( history == null ) {
            _cachedMonthlyPurchase = null;
            _sprBG.spriteName = "skin_userinfo";
            _objPremium.SetActive(false);
			// The stamina and skip labels keep their old max color until the next Update tick,
			// which redraws them before it calls SetPremium.
			SetLimitUpAp( false );
			SetLimitUpSkip( false );
        } else {
            // The remaining time is redrawn on every call, unlike the parts guarded by the cache
            // check below.
            SetPremiumTime(history);

			// キャッシュが取り出して中身が変わったかをチェックする
            if( _cachedMonthlyPurchase == null ||
				_cachedMonthlyPurchase.StartTime != history.StartTime ) {
				_cachedMonthlyPurchase = history;
                _objPremium.SetActive( true );
                _sprBG.spriteName = "skin_userinfopremium";
                SetPremiumType(history);
                MonthlyItemParam param = DataManager.shop.GetMonthlyItem(history.MonthlyId);
                if (param != null && param.immediate_effect != null) {
                    PlayerInfo player = DataManager.user.player;
                    // The flag is set before the label redraw so the max value takes the limit-up
                    // color at once.
                    if (param.immediate_effect.ap_limit_up > 0) {
						SetLimitUpAp( true );
                        SetStamina(player.staminaNow, player.staminaMax);
                    }
                    if (param.immediate_effect.skip_ticket_bonus > 0) {
						SetLimitUpSkip( true );
                        SetSkipTicket(player.skipNow, player.skipMax);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A type outside the four cases leaves the label's previous text unchanged.
    /// </summary>
    void SetPremiumType(MonthlyPurchaseHistory history) {
        if (_labelPremiumType != null && history != null) {
            switch ((MonthlyType)history.MonthlyType) {
                case MonthlyType.Delux: _labelPremiumType.text = "プレミアム"; break;
                case MonthlyType.DeluxContinuous: _labelPremiumType.text = "EXプレミアム"; break;
                case MonthlyType.Standard: _labelPremiumType.text = "スタンダード"; break;
                case MonthlyType.StandardContinuous: _labelPremiumType.text = "EXスタンダード"; break;
            }
        }
    }

    void SetPremiumTime(MonthlyPurchaseHistory history ) {

        if (_labelPremiumTime != null && history != null) {

            _labelPremiumTime.text = DataManager.getDiffTime( history.EndTime, true );

        }
    }

    void SetLimitUpAp(bool flag) {
        // スタミナ上限が増えているかアイコンで知らせる.
        _objApArrow.SetActive(flag);
        _bLimitUpAp = flag;
    }

    void SetLimitUpSkip( bool flag ){
        // スキップ券上限が増えているかアイコンで知らせる.
        _objSkipArrow.SetActive(flag);
        _bLimitUpSkip = flag;
    }

	void SetName(string sz){
        WidgetUtil.SafeSetLabel(_nameLabel, sz);
	}

	void SetRank(int rank){
        WidgetUtil.SafeSetLabel(_rankLabel, rank.ToString());
	}

	/// <summary>
	/// Builds NGUI color markup. The current value is highlighted only when it exceeds the max
	/// (120/100 is highlighted, 100/100 is not), and the max is colored whenever the plan raised
	/// the stamina limit.
	/// </summary>
	void SetStamina(int val, int max){

        string szFormat = null;

        string colorVal = "FFFFFF";
        string colorMax = "FFFFFF";

        if (val > max)
        {
            colorVal = "FF9C00";
        }
		if( _bLimitUpAp ){
			colorMax = "FFFF00";
		}
        szFormat = string.Format("[{0}]{1}[-]/[{2}]{3}[-]", colorVal, val, colorMax, max);

        WidgetUtil.SafeSetLabel(_labelAP, szFormat);

		if( _uiSliderAP != null ){
            // Over-full stamina gives a ratio above 1, for example 120/100 gives 1.2.
            float rate = (float)val / max;
            _curAPRate = rate;
			_uiSliderAP.value = _curAPRate;
		}
	}

	void SetSP(int val, int max)
    {
        string szFormat = null;

        // Unlike SetStamina, a full count equal to max is already highlighted, and the max itself
        // is never colored.
        if (val >= max)
        {
            szFormat = string.Format("[FF9C00]{0}[-]/{1}", val, max);
        }
        else
        {
            szFormat = string.Format("{0}/{1}", val, max);
        }

        WidgetUtil.SafeSetLabel(_labelSP, szFormat);
	}

	void SetSkipTicket(int val, int max)
    {
        string szFormat = null;

        string colorVal = "FFFFFF";
        string colorMax = "FFFFFF";

        // Highlights at val >= max, like SetSP, and colors the max when a plan raised the skip
        // limit.
        if (val >= max)
        {
            colorVal = "FF9C00";
        }
		if( _bLimitUpSkip ){
			colorMax = "FFFF00";
		}

        szFormat = string.Format("[{0}]{1}[-]/[{2}]{3}[-]", colorVal, val, colorMax, max);

        WidgetUtil.SafeSetLabel(_labelSkipTicket, szFormat);
	}

	/// <summary>
	/// toFill is the number of seconds until stamina is full. The label shows only the time left
	/// until the next single recovery step.
	/// </summary>
	void SetAPCureTime(int toFill)
    {
        if (_labelTimeLeftAP == null)
        {
            return;
        }

        // A value of zero or less means nothing is left to recover, so the timer label is hidden.
        if (toFill > 0)
        {
            _labelTimeLeftAP.enabled = true;

            int recoverTime = DataManager.config.stamina_recover;
            // With stamina_recover 300 and toFill 650, 650 % 300 = 50, shown as " 0:50". With
            // toFill 600 the remainder 0 becomes a full 300, shown as " 5:00".
            int localToFill = toFill % recoverTime;
            if (localToFill == 0)
            {
                localToFill = recoverTime;
            }

            int minute = localToFill / 60;
            int second = localToFill % 60;

            _labelTimeLeftAP.text = string.Format("{0,2}:{1:D2}", minute, second);
        }
        else
        {
            _labelTimeLeftAP.enabled = false;
        }
    }

	void SetECube(int n){
        WidgetUtil.SafeSetLabel(_labelECube, n.ToString());
	}

	void OnClickBtn(){
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if (_initdesc._onClickCallback != null) {
            _initdesc._onClickCallback();
        }
	}

	void OnClickSearchBtn()
	{
        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if (_initdesc._onClickSearchCallback != null) {
            _initdesc._onClickSearchCallback();
        }
	}

	void OnClickSkipBtn(){

		// While the skip panel is inactive the click is ignored, so no sound plays and no callback
		// runs.
		if( !_skipPt.activeSelf){
			return;
		}

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if (_initdesc._onClickSkipCallback != null) {
            _initdesc._onClickSkipCallback();
        }
	}

	void OnClickPremiumBtn()
	{

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

        if (_initdesc._onClickPremiumCallback != null) {
            _initdesc._onClickPremiumCallback();
        }
	}

	// タッチをブロックするトリガー.
	public void SetTouchEnable(bool flag){
		// Called without includeInactive, so colliders under inactive children keep their state.
		BoxCollider[] boxes = this.gameObject.GetComponentsInChildren<BoxCollider>();
		if( boxes != null ){
			foreach( var box in boxes ){
				box.enabled = flag;
			}
		}
	}

	/// <summary>
	/// Unity calls Reset when the component is added or reset in the editor. It fills the
	/// serialized references from fixed child paths and registers the click handlers, so a renamed
	/// child leaves its field null.
	/// </summary>
	void Reset(){
		_nameLabel = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "PlayerName");
		_rankLabel = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Lv");
		_labelAP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_ap/Stamina");
		_labelTimeLeftAP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_ap/TimeLeft");
		_uiSliderAP = WidgetUtil.FindChildByPath<UISlider>(cachedTransform, "Panel_ap" );
		_labelSP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_ticket/Ticket");
		_labelSkipTicket = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_skip/Skip_Label");
		_labelECube = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Panel_ecube/Label");

        _objPremium = WidgetUtil.FindChildGameObject(cachedGameObject, "Null_Premium");
		_labelPremiumTime = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Premium/Panel_PremiumIcon/Label_Time");
		_labelPremiumType = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Null_Premium/Panel_PremiumIcon/Label_Plan");

        _sprBG = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "BG");

		_animCtr = WidgetUtil.FindChildByPath<Animation>(cachedTransform, "Panel_ticket");

		_skipPt = WidgetUtil.FindChildGameObject( cachedGameObject, "Panel_skip" );

		// トリガー登録
		GameObject goTrigger = WidgetUtil.FindChildGameObject(cachedGameObject, "BG");
		RegisterEventTrigger.ClearAndSetClick(goTrigger, new EventDelegate(OnClickBtn));

		GameObject goSearchTrigger = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_ticket");
		RegisterEventTrigger.ClearAndSetClick(goSearchTrigger, new EventDelegate(OnClickSearchBtn));

		GameObject goSkipTrigger = WidgetUtil.FindChildGameObject(cachedGameObject, "Panel_skip");
		RegisterEventTrigger.ClearAndSetClick(goSkipTrigger, new EventDelegate(OnClickSkipBtn));

        GameObject goAP = WidgetUtil.FindChildGameObject(cachedGameObject,"Panel_ap");
        // Both the AP and skip panels have a child named Sprite_iconarrow, so each search starts
        // from its own panel object.
        _objApArrow = WidgetUtil.FindChildGameObject(goAP, "Sprite_iconarrow");

        GameObject goSkip = WidgetUtil.FindChildGameObject(cachedGameObject,"Panel_skip");
        _objSkipArrow = WidgetUtil.FindChildGameObject(goSkip, "Sprite_iconarrow");

        // The premium button sits under Null_Premium, so _objPremium must be found before this
        // lookup.
        GameObject goPremiumInfo = WidgetUtil.FindChildGameObject(_objPremium, "Panel_PremiumIcon");
		GameObject goPremiumButton = WidgetUtil.FindChildGameObject(goPremiumInfo, "Sprite");
		RegisterEventTrigger.ClearAndSetClick(goPremiumButton, new EventDelegate(OnClickPremiumBtn));

	}
}
