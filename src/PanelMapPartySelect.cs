/*
 * Shows a panel for choosing which party to take into a map quest, raid or daily battle, together
 * with the quest's title, score, bonus conditions, helper and an optional raid skip button. A
 * Refresh method gathers every non-empty party into _infoList, which feeds a horizontal carousel
 * that recycles two MapPartyElem instances through UIEndlessGrid. Touch centering (OnCenterParty)
 * and the arrow-driven auto scroll (CenterScroll) keep _curInfoIdx and _selectedPartyIdx in step.
 * A state machine advances only when the owner calls UpdateOutside. The owner calls a Refresh
 * method and BringIn, then polls IsPartyDecide, IsPartyConfig, IsSkipDecide or IsExit and reads
 * GetSelectedPartyIdx.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelMapPartySelect : BaseObject
{
	#region INNER
	/// <summary>
	/// PartyDecide, PartyConfig, SkipDecide and Exit have only an enter handler and no update, so
	/// the machine stays in them until the owner acts on what the Is* queries report.
	/// </summary>
	private enum State
	{
		None = 0,
		
		In,		// 登場
		Idle, 
		Skip,
		SkipDecide,
		Exit,
		PartyDecide,
		PartyConfig,
		ScrollAuto,
		
		End,
	}
	#endregion // INNER
	
	#region CONST
	/// <summary>
	/// Duration in seconds of the tween that slides the carousel one party left or right.
	/// </summary>
	private const float kAutoScrollTime = 0.2f;
	/// <summary>
	/// Number of party slots scanned by RefreshImpl; party indices therefore run from 0 to 8.
	/// </summary>
	private const int kPartyMax = 9;
	/// <summary>
	/// Size of the MapPartyElem pool that UIEndlessGrid recycles. CenterScroll hard-codes the same
	/// value as "% 2".
	/// </summary>
	private const int kCreateTotal = 2;
	
	public const string kResPath = "2D_WC/Prefab/Map/Helper/Panel_Map_PartySelect";
	
	private string kSkipText_Ok = "スキップ";
	private string kSkipText_MinRank = "Sランク未獲得";
	private string kSkipText_MinGrow = "Sランク未獲得";
	private string kSkipText_MinTicket = "襲来スキップなし";
	#endregion // CONST
	
	#region SERIALIZE
	[SerializeField]
	TweenPosition _twPos;
	[SerializeField]
	UISprite _spriteArrowL;
	[SerializeField]
	UISprite _spriteArrowR;
	[SerializeField]
	Collider _colArrowL;
	[SerializeField]
	Collider _colArrowR;
	[SerializeField]
	TextureController _texCtrQuestIcon;
	[SerializeField]
	NGUITweenNumeric _twNumForAutoScroll;
	[SerializeField]
	UIScrollView _uiScrollView;
	
	[SerializeField]
	UILabel _labelParty;
	[SerializeField]
	UILabel _labelPartyScore;
	[SerializeField]
	UILabel _labelCost;
	[SerializeField]
	UILabel _labelTitle;
	[SerializeField]
	UILabel _labelScore;
	[SerializeField]
	UISprite _spriteBg01;/// 暫定
	[SerializeField]
	UISprite _spriteBg02;/// 暫定
	
	[SerializeField]
	UILabel[] _labelBattleBonusConditions;
	
	[SerializeField]
	TextureController _textureHelperRevenant;
	[SerializeField]
	UILabel _labelHelperLevel;
	[SerializeField]
	UILabel _labelHelperType;
	[SerializeField]
	UIEndlessGrid _uiGrid;
	
	[SerializeField]
	UICenterOnChild _uiCenterOnChild;
	
	[SerializeField]
	GameObject _btnSkip;
	[SerializeField]
	NGUIButtonColorRecursive _btnColor;
	
	[SerializeField]
	UILabel _labelSkip;
	[SerializeField]
	UILabel _labelNoSkip;
	[SerializeField]
	GameObject _nullHelper;
	#endregion // SERIALIZE
	
	#region MEMBER
	/// <summary>
	/// Not read or written by any method shown here.
	/// </summary>
	float _waitTimer = 0f;
	/// <summary>
	/// Local x of the scroll view captured in Awake, used as the origin for auto-scroll targets.
	/// </summary>
	float _defaultScrollViewOffsetX = 0f;
	
	/// <summary>
	/// Position within _infoList, not a party slot; -1 until the first Refresh.
	/// </summary>
	int _curInfoIdx = -1;
	/// <summary>
	/// Party slot index from 0 to 8; this is the value the owner reads through GetSelectedPartyIdx.
	/// </summary>
	int _selectedPartyIdx = -1;
	
	
	bool _onClickL = false;
	bool _onClickR = false;
	bool _onClickDecide = false;
	bool _onClickExit = false;
	bool _onClickSkip = false;
	bool _onClickPartyConfig = false;
	
	StateMachine<State> _stateMachine = null;
	
	PartyManager _partyMgr = null;
	FriendInfo _friendInfo;
	/// <summary>
	/// The kCreateTotal pooled elements created in Awake, indexed by the grid's wrap index.
	/// </summary>
	List<MapPartyElem> _elemList = new List<MapPartyElem>();
	/// <summary>
	/// One entry per party that has at least one member, in ascending slot order.
	/// </summary>
	List<ElemInfo> _infoList = new List<ElemInfo>();
	/// <summary>
	/// Set only by RefreshRaid and read when the skip sub-sequence opens.
	/// </summary>
	EventEnesetInfo _selectedEneset = null;
	
	SeqSubMapQuestSkip _seqsubQuestSkip = null;
	#endregion // MEMBER
	
	#region OVERRIDE_METHODS
	#endregion // OVERRIDE_METHODS
	
	#region METHODS
	/// <summary>
	/// Indexed by the kBG constants below; each entry is an RGB triple scaled from 0–255 into
	/// Unity's 0–1 range.
	/// </summary>
	static readonly Color[] s_bgColor = 
	{
		new Color(218 / 255.0f,  61 / 255.0f,  13 / 255.0f),	// STORY
		new Color( 70 / 255.0f, 137 / 255.0f,  25 / 255.0f),	// WEAPON
		new Color( 39 / 255.0f, 109 / 255.0f, 213 / 255.0f),	// BOSS
		new Color( 30 / 255.0f, 155 / 255.0f, 116 / 255.0f),	// HERO
		new Color(138 / 255.0f,   0 / 255.0f, 178 / 255.0f),	// RAID
		new Color(159 / 255.0f,   0 / 255.0f,   0 / 255.0f),	// DAILY
	};
	const int kBGMain = 0;
	const int kBGWeapon = 1;
	const int kBGBoss = 2;
	const int kBGHero = 3;
	const int kBGRaid = 4;
	const int kBGDaily = 5;
	
	public int GetSelectedPartyIdx()
	{
		return _selectedPartyIdx;
	}
	
	public bool IsExit()
	{
		return (_stateMachine.CurrentState == State.Exit);
	}

	public bool IsSkipDecide()
	{
		return (_stateMachine.CurrentState == State.SkipDecide);
	}

	public bool IsPartyDecide()
	{
		return (_stateMachine.CurrentState == State.PartyDecide);
	}
	
	public bool IsPartyConfig()
	{
		return (_stateMachine.CurrentState == State.PartyConfig);
	}
	
	/// <summary>
	/// Hides the panel by moving it 10000 units down rather than deactivating the GameObject, so
	/// its components remain active.
	/// </summary>
	public void SetActiveImpl( bool b )
	{
		cachedTransform.SetLocalPositionY( (b) ? 0f : -10000f );
	}
	
	public void BringIn()
	{
		_stateMachine.SetNextState( State.In );
	}
	
	/// <summary>
	/// Deletes the skip sub-sequence if it is still open. ST_Skip_Exit does the same when leaving
	/// the Skip state normally.
	/// </summary>
	public void Dismiss()
	{
		if( _seqsubQuestSkip != null )
		{
			_seqsubQuestSkip.Delete();
			_seqsubQuestSkip = null;
		}
	}

	public void Refresh( int selectedPartyIdx, FriendInfo friend, QuestDigest quest, int stepNow, int eventID )
	{
		// The skip button is only for raids. RefreshRaidSkip is the only method here that can show
		// it again.
		_btnSkip.SetActive( false );

		// The event type decides which special-effect rows RefreshImpl checks for each card. Only
		// chain quests are mapped; any other quest uses None.
		DispTDEventInfo.EventType eventType = DispTDEventInfo.EventType.None;
		if( quest != null &&
			( quest.type == QuestType.Chain ||
			quest.type == QuestType.ChainCollabo ||
			quest.type == QuestType.ChainEvent )
		)
		{
			eventType = DispTDEventInfo.EventType.ChainStory;
		}
		RefreshImpl( selectedPartyIdx, friend, eventType, eventID );

		// PanelInfo
		if( quest == null ) return;
		
		// Keeps the step inside the score list; for example, with three scores and stepNow 5 the
		// index becomes 2.
		stepNow = Mathf.Clamp( stepNow, 0, quest.score_list.Length - 1 );
		SetScore( quest.score_list[ stepNow ] );
		
		SetTitle( quest.name );
		
		SetBonusCondition( quest.bonus_text_list );
		
		SetHelperInformation( friend );
		
		_texCtrQuestIcon.EnableUITexture( true );
		MapUtil.SetQuestTypeIcon( _texCtrQuestIcon, quest );
		
		
		// Quest types with no case below keep a white background.
		Color color = Color.white;
		switch( quest.type )
		{
			case QuestType.Main:
				{
					color = s_bgColor[kBGMain];
				}
				break;
			case QuestType.Free:
				{
					// A free quest gets the weapon colour only for weapon battles; every other
					// free quest gets the boss colour.
					if( quest.GetFreeQuestType() == QuestDigest.FreeQuestType.WeaponBattle )
					{
						color = s_bgColor[kBGWeapon];
					}
					else
					{
						color = s_bgColor[kBGBoss];
					}
				}
				break;
			case QuestType.HeroChara:
			case QuestType.Chain:
			case QuestType.LiveChara:
			case QuestType.ChainCollabo:
				{
					color = s_bgColor[kBGHero];
				}
				break;
		}
		
		if( _spriteBg01 != null )
		{
			_spriteBg01.color = color;
		}
		
		if( _spriteBg02 != null )
		{
			_spriteBg02.color = color;
		}
	}
	
	/// <summary>
	/// Leaves the skip button as it is; the owner sets it separately through RefreshRaidSkip.
	/// </summary>
	public void RefreshRaid( int selectedPartyIdx, FriendInfo friend, EventEnesetInfo enesetinfo, int score, int raidID )
	{
		RefreshImpl( selectedPartyIdx, friend, DispTDEventInfo.EventType.Raid, raidID );
		
		// PanelInfo
		RefreshImplEvent( score, enesetinfo, friend, "MAP_Gui_icon_event_01", s_bgColor[kBGRaid] );
		
		// Stored so that ST_Skip_Enter can subtract this eneset's stamina cost.
		_selectedEneset = enesetinfo;
	}
	
	public void RefreshDaily( int selectedPartyIdx, FriendInfo friend, EventEnesetInfo enesetinfo, int eventID )
	{
		// スキップボタン生成を無効にする
		_btnSkip.SetActive( false );

		RefreshImpl( selectedPartyIdx, friend, DispTDEventInfo.EventType.DailyBattle, eventID );

		// PanelInfo
		RefreshImplEvent( enesetinfo.score, enesetinfo, friend, "MAP_Gui_icon_event_02", s_bgColor[kBGDaily] );
	}
	
	/// <summary>
	/// 各イベントでの呼ばれるのが共通の処理
	/// </summary>
	/// <param name="selectedPartyIdx"></param>
	/// <param name="friend"></param>
	private void RefreshImpl( int selectedPartyIdx, FriendInfo friend, DispTDEventInfo.EventType eventType, int eventID )
	{
		// Elem
		_infoList.Clear();
		// A party counts when any member has card or character info. Empty slots are left out, so
		// list positions and party slots can differ.
		int total = 0;
		for( int i=0; i<kPartyMax; i++ )
		{
			List<PartyManager.MemberData> members = _partyMgr.GetPartyMember( i );
			bool b = false;
			foreach( PartyManager.MemberData m in members )
			{
				if( m._cardInfo != null || m._charaInfo != null )
				{
					b = true;
					break;
				}
			}
			
			if( b )
			{
				ElemInfo info = new ElemInfo();
				
				PartyManager.MemberData[] members_array = members.ToArray();
				info._members = members_array;
				
				// ハートマーク出現フラグ
				daAbility fagmng = DataManager.ability;
				// Parallel to members_array; entry c is true when card c has a special effect for
				// this event whose start–end window DataManager.IsOpen accepts.
				bool[] flgArr = new bool[members_array.Length];
				for( int c=0; c<members_array.Length; ++c )
				{
					PartyManager.MemberData data = members_array[c];
					int cardId = data.GetCardID();

					battleSpecialEffect effect = fagmng.FindSpecialEffect( eventType, eventID, cardId );

					bool flg = false;
					if( effect != null )
					{
						flg = DataManager.IsOpen( effect.start, effect.end );
					}

					flgArr[c] = flg;
				}
				info._spEffectFlgArr = flgArr;
				

				info._partyIdx = i;
				
				_infoList.Add( info );
				total++;
			}
		}
		// Tells the endless grid how many virtual items exist. Sorting then puts the pooled
		// children in the "00", "01" name order set in Awake.
		_uiGrid.totalElem = total;
		_uiGrid.SortAlphabetically();
		
		// Maps the requested slot to its list position, falling back to position 0 when that slot
		// is empty or missing. Example: parties 0, 2 and 5 filled and slot 5 requested gives
		// position 2; slot 3 requested gives position 0, so party 0 becomes selected.
		int findListIdx = 0;
		for( int i=0; i<_infoList.Count; ++i )
		{
			ElemInfo info = _infoList[i];
			if( info._partyIdx == selectedPartyIdx )
			{
				findListIdx = i;
				break;
			}
		}
		
		_curInfoIdx = findListIdx;
		// Reads _infoList[findListIdx] even when nothing matched, so at least one party must have
		// a member before this is called.
		selectedPartyIdx = _infoList[findListIdx]._partyIdx;
		
		_selectedPartyIdx = selectedPartyIdx;
		_friendInfo = friend;
		
		// スクロールビュー位置指定
		if( _uiScrollView != null )
		{
			// Resets the view and then shifts it left by one item width per position, so the
			// chosen party starts centred; position 2 moves it by -2 × itemWidth.
			_uiScrollView.ResetPosition();
			_uiScrollView.MoveRelative( new Vector3( (float)( -findListIdx * _uiGrid.itemWidth ), 0, 0 ) );
		}
		
		// レイアウト下へ左右
		SetPartyIdx( selectedPartyIdx, findListIdx );
		
		PlayerInfo pInfo = DataManager.user.player;
		if( pInfo == null )
			SetPartyScore( 0 );
		else
		{
			// If no deck status exists, the party score label keeps its previous text.
			PartyDeck.DeckStatus ds = pInfo.deck.getDeckStatus( selectedPartyIdx );
			if( ds != null )
				SetPartyScore( ds.totalPower );
		}
		
		int TotalPartyCost = _partyMgr.GetTotalPartyCost( selectedPartyIdx );
		SetCost( TotalPartyCost );
	}
	
	/// <summary>
	/// RefreshRaidとRefreshDailyで共通の処理
	/// </summary>
	/// <param name="friend"></param>
	private void RefreshImplEvent( int score, EventEnesetInfo enesetinfo, FriendInfo friend, string texName, Color bgColor )
	{
		SetScore( score );
		
		SetTitle( enesetinfo.eneset_name );
		
		SetBonusCondition( enesetinfo.bonus_text_list );
		
		SetHelperInformation( friend );

		_texCtrQuestIcon.EnableUITexture( true );
		
		// Requests the quest texture load and then lets the controller wait for it before
		// assigning, because the icon is named directly instead of coming from MapUtil as in
		// Refresh.
		TextureManager.LoadQuestTexture( texName );
		_texCtrQuestIcon.LoadWaitAndSet( texName, null );
		
		if( _spriteBg01 != null )
		{
			_spriteBg01.color = bgColor;
		}
		
		if( _spriteBg02 != null )
		{
			_spriteBg02.color = bgColor;
		}
	}
	
	public void RefreshRaidSkip( EventEnesetInfo.SkipStatus skipStatus, int ticketNum )
	{
		PlayerInfo playerInfo = DataManager.user.player;

		// The button stays hidden until the player's READ_RAID_SKIP_GUIDE client flag is set.
		if( !playerInfo.CheckClientFlag( USER_FLAGS.READ_RAID_SKIP_GUIDE ) )
		{
			_btnSkip.SetActive( false );
			return;
		}

		_btnSkip.SetActive( true );

		// The button is reset to its usable look first; the switch then disables it and shows the
		// reason label when skipping is blocked.
		_labelSkip.text = kSkipText_Ok;

		_labelSkip.gameObject.SetActive( true );
		_labelNoSkip.gameObject.SetActive( false );
		_btnColor.isEnabled = true;
		switch( skipStatus )
		{
			case EventEnesetInfo.SkipStatus.MinGrow:
			{
				_btnColor.isEnabled = false;
				
				_labelSkip.gameObject.SetActive( false );
				_labelNoSkip.gameObject.SetActive( true );
				_labelNoSkip.text = kSkipText_MinGrow;
			}
			break;
			
			case EventEnesetInfo.SkipStatus.MinRank:
			{
				_btnColor.isEnabled = false;

				_labelSkip.gameObject.SetActive( false );
				_labelNoSkip.gameObject.SetActive( true );
				_labelNoSkip.text = kSkipText_MinRank;
			}
			break;
			
			default:
			{
				// For statuses other than MinGrow and MinRank, the only remaining block is having
				// no tickets; for example, ticketNum 0 greys the button and shows the ticket
				// message.
				if( ticketNum <= 0 )
				{
					_btnColor.isEnabled = false;

					_labelSkip.gameObject.SetActive( false );
					_labelNoSkip.gameObject.SetActive( true );
					_labelNoSkip.text = kSkipText_MinTicket;
				}
			}
			break;
		}
	}

	/// <summary>
	/// Stacks the four sub-panels in consecutive depths; with 50 from Awake that gives Bg 50, Info
	/// 51, ScrollView 52 and Arrow 53.
	/// </summary>
	private void SetDepth( int depth )
	{
		{
			UIPanel panel = WidgetUtil.FindChildByPath<UIPanel>( cachedTransform, "PanelBg" );
			if( panel != null )
				panel.depth = depth;
		}

		{
			UIPanel panel = WidgetUtil.FindChildByPath<UIPanel>( cachedTransform, "anchor/null/PanelInfo" );
			if( panel != null )
				panel.depth = depth + 1;
		}

		{
			UIPanel panel = WidgetUtil.FindChildByPath<UIPanel>( cachedTransform, "anchor/null/PanelScrollView" );
			if( panel != null )
			{
				panel.depth = depth + 2;
				// Replaces the serialized scroll view and tween references with the components on
				// the found panel, before Awake reads the scroll offset.
				_uiScrollView = panel.GetComponent<UIScrollView>();
				_twNumForAutoScroll = panel.GetComponent<NGUITweenNumeric>();
			}
		}

		{
			UIPanel panel = WidgetUtil.FindChildByPath<UIPanel>( cachedTransform, "anchor/null/PanelArrow" );
			if( panel != null )
				panel.depth = depth + 3;
		}
	}
	
	/// <summary>
	/// dispIndex is the party slot shown in the label; posIndex is the position in _infoList that
	/// decides which arrows are usable.
	/// </summary>
	void SetPartyIdx( int dispIndex, int posIndex )
	{
		if( _labelParty != null )
		{
			_labelParty.text = GlobalUtil.GetPartyName( dispIndex );
		}
				
		int total = _infoList.Count;
		// With one party or none, both arrows are off. At the first position only right is on, at
		// the last only left, and in between both.
		if( total <= 1 )
		{
			EnableArrowL( false );
			EnableArrowR( false );
		}
		else if( posIndex == 0 )
		{
			EnableArrowL( false );
			EnableArrowR( true );
		}
		else if( posIndex == (total - 1 ) )
		{
			EnableArrowL( true );
			EnableArrowR( false );
		}
		else
		{
			EnableArrowL( true );
			EnableArrowR( true );
		}
	}
	
	/// <summary>
	/// Toggles the sprite and its collider together, so a hidden arrow cannot be tapped.
	/// </summary>
	void EnableArrowL( bool b )
	{
		WidgetUtil.SafeEnableWidget( _spriteArrowL, b );
		if( _colArrowL != null )
		{
			_colArrowL.enabled = b;
		}
	}
	
	void EnableArrowR( bool b )
	{
		WidgetUtil.SafeEnableWidget( _spriteArrowR, b );
		if( _colArrowR != null )
		{
			_colArrowR.enabled = b;
		}
	}
	
	void SetPartyScore( int score )
	{
		if( _labelPartyScore != null )
		{
			_labelPartyScore.text = score.ToString();
		}
	}
	
	void SetCost( int cost )
	{
		if( _labelCost != null )
		{
			_labelCost.text = string.Format( "総コスト：{0}", cost );
		}
	}
	
	void SetTitle( string sz )
	{
		if( _labelTitle != null )
		{
			_labelTitle.text = sz;
		}
	}
	
	void SetScore( int val )
	{
		if( _labelScore != null )
		{
			_labelScore.text = string.Format( "{0}", val );
		}
	}
	
	private void SetBonusCondition( BattleBonusCondition[] conditions )
	{
		if( conditions == null ) return;
		
		int total = conditions.Length;
		// Only a list of exactly three conditions is applied, matching the three labels Reset
		// builds. Any other count, or a null entry, leaves the existing label text.
		if( total != 3 ) return;
		
		daBattleBonus daBattleBonus = DataManager.battleBonus;
		
		for( int i=0; i<total; ++i )
		{
			BattleBonusCondition c = conditions[i];
			if( c == null ) continue;
			
			UILabel ui = _labelBattleBonusConditions[i];
			if( ui == null ) continue;
			
			ui.text = daBattleBonus.GetByCondition( c );
		}
	}
	
	private void SetHelperInformation( FriendInfo friendInfo )
	{
		// With no helper the whole helper block is hidden, and the labels keep their last values.
		if( friendInfo == null )
		{
			if( _nullHelper != null )
			{
				_nullHelper.SetActive(false);
			}
			return;
		}
		
		if( _nullHelper != null )
		{
			_nullHelper.SetActive(true);
		}
		
		CardInfo heroInfo = friendInfo.hero;
		
		// Lv
		_labelHelperLevel.text = heroInfo.lv.ToString();
		
		// フレンド or ゲスト
		string typeName = string.Empty;
		// Any helper type other than Friend, including Guest, is labelled as a guest.
		switch( friendInfo.helperType )
		{
			case FriendInfo.HelperType.Friend:
			typeName = "フレンド";
			break;
			case FriendInfo.HelperType.Guest:
			default:
			typeName = "ゲスト";
			break;
		}
		_labelHelperType.text = typeName;
		
		string iconName = TextureManager.GetHeroIconFileName( heroInfo.ID );
		TextureManager.LoadHeroIconTexture( iconName );
		_textureHelperRevenant.LoadWaitAndSet( iconName, null );
	}
	#endregion // METHODS
	
	#region MONO_BEHAVIOUR
	protected void Awake()
	{
		// Runs before _defaultScrollViewOffsetX is read below, because SetDepth may swap in a
		// different scroll view reference.
		SetDepth( 50 );
		
		// Endless Grid
		_uiGrid.onInitializeItem = OnRefreshCallback;
		Transform uiGridTrans = _uiGrid.GetComponent<Transform>();
		
		// Centering by touch reports the centred element, and OnCenterParty updates the selection
		// from it.
		_uiCenterOnChild.onCenter = OnCenterParty;
		
		_partyMgr = new PartyManager();
		Object prefab = LoadUtil.ResourcesLoad( "2D_WC/Prefab/Map/Helper/MapPartyElem" );
		for( int i=0; i<kCreateTotal; ++i )
		{
			GameObject go = Instantiate( prefab ) as GameObject;		//Instantiateを使うと生成時にnameに(Clone)が追加される
			MapPartyElem elem = go.GetComponent<MapPartyElem>();
			WidgetUtil.Parent( elem.cachedTransform, uiGridTrans, Vector3.zero, Quaternion.identity );
			// Zero-padded names ("00", "01") keep the grid's alphabetical sort in pool order.
			elem.name = i.ToString( "D2" );
			
			_elemList.Add( elem );
		}
		
		if( _uiScrollView != null )
		{
			// Taken after SetDepth so the offset belongs to the scroll view reference that the
			// auto scroll will move.
			_defaultScrollViewOffsetX = _uiScrollView.transform.localPosition.x;
		}
	
		
		///// BEG:StateMachine_Setup
		_stateMachine = new StateMachine<State>( State.None, this.ToString() );
		{
			_stateMachine.Add( State.None, null, null, null );
		}
		
		{
			_stateMachine.Add( State.In, ST_In_Enter, ST_In, null );
		}
		
		{
			_stateMachine.Add( State.Idle, ST_Idle_Enter, ST_Idle, null );
		}
		
		{
			_stateMachine.Add( State.PartyDecide, ST_PartyDecide_Enter, null, null );
		}
		
		{
			_stateMachine.Add( State.PartyConfig, ST_PartyConfig_Enter, null, null );
		}
		
		{
			_stateMachine.Add( State.ScrollAuto, ST_Scroll_Enter, ST_Scroll, ST_Scroll_Exit );
		}
		
		{
			_stateMachine.Add( State.Skip, ST_Skip_Enter, ST_Skip, ST_Skip_Exit );
		}

		{
			_stateMachine.Add( State.SkipDecide, ST_SkipDecide_Enter, null, null );
		}
		
		{
			_stateMachine.Add( State.Exit, ST_Exit_Enter, null, null );
		}
		
		{
			_stateMachine.Add( State.End, null, null, null );
		}
		///// END:StateMachine_Setup
	}
	#endregion // MONO_BEHAVIOUR
	
	#region STATE_MACHINE
	/// <summary>
	/// Nothing in this class updates the machine by itself, so the owner must call this every frame
	/// for tweens, clicks and the skip flow to progress.
	/// </summary>
	public void UpdateOutside()
	{
		_stateMachine.Update();
	}
	
	/// <summary>
	/// Called on entering every active state, so clicks made during a tween or in an earlier state
	/// are not acted on later.
	/// </summary>
	private void ResetFlg()
	{
		_onClickL = false;
		_onClickR = false;
		_onClickDecide = false;
		_onClickExit = false;
		_onClickSkip = false;
		_onClickPartyConfig = false;
	}
	
	private void ST_In_Enter()
	{
		ResetFlg();
		
		_twPos.PlayForward();
	}
	
	private void ST_In()
	{
		// Idle starts only once the slide-in tween has fully completed.
		if( _twPos.tweenFactor >= 1.0f )
		{
			_stateMachine.SetNextStateImmediate( State.Idle );
		}
	}
	
	private void ST_Idle_Enter()
	{
		ResetFlg();
	}
	
	private void ST_Idle()
	{
		// Clicks are handled in a fixed priority, at most one per frame: decide, exit (including
		// the Android back button), party config, left, right, then skip.
		if( _onClickDecide )
		{
			_stateMachine.SetNextStateImmediate( State.PartyDecide );
		}
		else if( _onClickExit || SequenceManager.IsAndroidBack( false ) )
		{
			_stateMachine.SetNextStateImmediate( State.Exit );
		}
		else if( _onClickPartyConfig )
		{
			_stateMachine.SetNextStateImmediate( State.PartyConfig );
		}
		else if( _onClickL )
		{
			if( CenterScroll( -1 ) )
			{
				_stateMachine.SetNextStateImmediate( State.ScrollAuto );
			}
		}
		else if( _onClickR )
		{
			if( CenterScroll( 1 ) )
			{
				_stateMachine.SetNextStateImmediate( State.ScrollAuto );
			}
		}
		else if( _onClickSkip )
		{
			_stateMachine.SetNextStateImmediate( State.Skip );
		}
	}
	
	/// <summary>
	/// Moves the selection by num list positions and starts the tween; returns false when there is
	/// no current position or the target is outside _infoList.
	/// </summary>
	private bool CenterScroll( int num )
	{
		if( _curInfoIdx < 0 ) return false;
		
		int destIdx = _curInfoIdx + num;
		if( 0 > destIdx || destIdx >= _infoList.Count )  return false;

		// Picks which of the two pooled elements holds the target; even positions use element 0
		// and odd positions element 1.
		int wrapIdx = destIdx % 2;	// kCreateTotal
		// Fills the element with the target party's data and selects it now, so the labels change
		// before the slide begins.
		OnRefreshCallback( _elemList[ wrapIdx ].gameObject, wrapIdx, destIdx );
		OnCenterParty( _elemList[ wrapIdx ].gameObject );
		
		_twNumForAutoScroll.from = (int)_uiScrollView.transform.localPosition.x;
		// Target x is the captured origin minus one item width per position; for example, origin
		// 0, width 600 and destIdx 2 give -1200. The int cast drops any fraction.
		_twNumForAutoScroll.to = (int)( _defaultScrollViewOffsetX + destIdx * -_uiGrid.itemWidth );
		_twNumForAutoScroll.duration = kAutoScrollTime;
		
		_twNumForAutoScroll.ResetToBeginning();
		_twNumForAutoScroll.PlayForward();
		
		return true;
	}
	
	private void ST_Out_Enter()
	{
		_twPos.PlayReverse();
		ResetFlg();
	}
	
	/// <summary>
	/// Moves to End only after the reverse tween has fully returned.
	/// </summary>
	private void ST_Out()
	{
		if( _twPos.tweenFactor <= 0.0f )
		{
			_stateMachine.SetNextStateImmediate( State.End );
		}
	}
	
	private void ST_PartyDecide_Enter()
	{
		_twPos.PlayReverse();
		ResetFlg();
	}
	
	private void ST_PartyConfig_Enter()
	{
		_twPos.PlayReverse();
		ResetFlg();
	}
	
	private void ST_Scroll_Enter()
	{
		ResetFlg();
		
		// Touch, the scroll spring and center-on-child are turned off while the view is moved by
		// hand, so none of them pulls it elsewhere; ST_Scroll_Exit turns them back on.
		MapCommonInterface.DisableTouch();
		
		_uiScrollView.DisableSpring();
		_uiCenterOnChild.enabled = false;
	}
	
	private void ST_Scroll_Exit()
	{
		MapCommonInterface.EnableTouch();
		_uiCenterOnChild.enabled = true;
	}
	
	private void ST_Scroll()
	{
		if( _twNumForAutoScroll.tweenFactor >= 1.0f )
		{
			// Once the tween finishes, snaps the view exactly onto the integer target, in case the
			// last frame's step stopped short of it.
			float deltaFinish = (float)_twNumForAutoScroll.to - _uiScrollView.transform.localPosition.x;
			if( deltaFinish != 0.0f )
			{
				_uiScrollView.MoveRelative( new Vector3( deltaFinish, 0, 0 ) );
			}
			
			_stateMachine.SetNextStateImmediate( State.Idle );
		}
		else
		{
			// Each frame moves the view by the difference between the tween value and its current
			// x, so it follows the tween exactly.
			float delta = _twNumForAutoScroll.value - _uiScrollView.transform.localPosition.x;
			_uiScrollView.MoveRelative( new Vector3( delta, 0, 0 ) );
		}
	}
	
	private void ST_Exit_Enter()
	{
		_twPos.PlayReverse();
		ResetFlg();
	}
	
	private void ST_Skip_Enter()
	{
		ResetFlg();
		{
			SeqSubMapQuestSkip.InitDesc idesc;
			idesc = new SeqSubMapQuestSkip.InitDesc();
			// The skip dialog is parented to this panel's parent, not to the panel itself.
			idesc._goParent = cachedTransform.parent.gameObject;
			_seqsubQuestSkip = new SeqSubMapQuestSkip( idesc );
		}
		
		PlayerInfo pInfo = DataManager.user.player;
		// Passes each current value with a second value derived from it: skip points minus one,
		// and stamina minus the selected eneset's cost. This relies on RefreshRaid having set
		// _selectedEneset.
		_seqsubQuestSkip.RefreshAndBringin( pInfo.skipPt, pInfo.skipPt - 1, pInfo.staminaNow, pInfo.staminaNow - _selectedEneset.stamina );
	}
	
	private void ST_Skip_Exit()
	{
		if( _seqsubQuestSkip != null )
		{
			_seqsubQuestSkip.Delete();
			_seqsubQuestSkip = null;
		}
	}
	
	private void ST_Skip()
	{
		_seqsubQuestSkip.UpdateOutside();
		// A skip request takes precedence over the dialog closing. Either way the exit handler
		// deletes the dialog.
		if( _seqsubQuestSkip.DidRequestSkip() )
		{
			_stateMachine.SetNextStateImmediate( State.SkipDecide );
		}
		else if( _seqsubQuestSkip.IsDone() )
		{
			_stateMachine.SetNextStateImmediate( State.Idle );
		}
	}
    
    private void ST_SkipDecide_Enter()
    {
		_twPos.PlayReverse();
		ResetFlg();
    }
	#endregion // STATE_MACHINE
	
	#region CALLBACK
	/// <summary>
	/// Reached both from UICenterOnChild and from CenterScroll. Re-centering the same party does
	/// nothing, and a slot not in the list maps to position 0.
	/// </summary>
	void OnCenterParty( GameObject go )
	{
		MapPartyElem elem = go.GetComponent<MapPartyElem>();
		if( elem == null ) return;
		
		int partyIdx = elem.GetPartyIdx();
		
		if( partyIdx == _selectedPartyIdx ) return;
        
		_selectedPartyIdx = partyIdx;
        
		int findListIdx = 0;
		for( int i=0; i<_infoList.Count; ++i )
		{
			ElemInfo info = _infoList[i];
			if( info._partyIdx == partyIdx )
			{
				findListIdx = i;
				break;
			}
		}
		
		_curInfoIdx = findListIdx;
		SetPartyIdx( partyIdx, findListIdx );
		
		PlayerInfo pInfo = DataManager.user.player;
		if( pInfo == null )
			SetPartyScore( 0 );
		else
		{
			PartyDeck.DeckStatus ds = pInfo.deck.getDeckStatus( partyIdx );
			if( ds != null )
				SetPartyScore( ds.totalPower );
		}
		
		int TotalPartyCost = _partyMgr.GetTotalPartyCost( partyIdx );
		SetCost( TotalPartyCost );
	}
	
	/// <summary>
	/// The click handlers only play a sound and set a flag; ST_Idle consumes the flag on the next
	/// update.
	/// </summary>
	void OnClickDecide()
	{
		Sound.SE.PlaySE( "SE_FIX" );
		_onClickDecide = true;
	}
	
	void OnClickExit()
	{
		Sound.SE.PlaySE( "SE_CANCEL" );
		_onClickExit = true;
	}
	
	void OnClickSkip()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickSkip = true;
	}
	
	void OnClickPartyConfig()
	{
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickPartyConfig = true;
	}
	
	/// <summary>
	/// Uses wrapIdx to find the pooled element rather than the passed GameObject. A realIdx outside
	/// _infoList leaves the element unchanged.
	/// </summary>
	void OnRefreshCallback( GameObject go, int wrapIdx, int realIdx )
	{
		MapPartyElem elem = _elemList[ wrapIdx ];
		
		if( 0 <= realIdx && realIdx < _infoList.Count )
		{
			ElemInfo info = _infoList[ realIdx ];
            elem.Refresh( info._partyIdx, info._members, _friendInfo, info._spEffectFlgArr );
		}
	}
	
	public void OnClickL()
	{
		// Ignored at the first position, because there is no party further left.
		if( _curInfoIdx <= 0 ) return;
		
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickL = true;
	}
	
	public void OnClickR()
	{
		if( _curInfoIdx >= _infoList.Count ) return;
		
		Sound.SE.PlaySE( "SE_HANYOU_TOUCH_04" );
		_onClickR = true;
	}
	#endregion // CALLBACK
	
	#region EDITOR
	/// <summary>
	/// Editor Reset callback that fills the serialized references from fixed child paths and binds
	/// the footer buttons. It stops early if "anchor/null" or "PanelInfo" is missing.
	/// </summary>
	void Reset()
	{
		/// Grid
		{
			_uiGrid = GetComponentInChildren< UIEndlessGrid >();
			_uiCenterOnChild = GetComponentInChildren< UICenterOnChild >();
		}
		
		_twPos = WidgetUtil.FindChildByPath<TweenPosition>( cachedTransform, "anchor/null" );
		
		Transform trans = WidgetUtil.FindTransform( cachedTransform, "anchor/null" );
		if( trans == null ) return;
		
		_spriteArrowL = WidgetUtil.FindChildByPath<UISprite>( trans, "PanelArrow/SpriteL" );
		_spriteArrowR = WidgetUtil.FindChildByPath<UISprite>( trans, "PanelArrow/SpriteR" );
		_colArrowL = WidgetUtil.FindChildByPath<BoxCollider>( trans, "PanelArrow/SpriteL" );
		_colArrowR = WidgetUtil.FindChildByPath<BoxCollider>( trans, "PanelArrow/SpriteR" );
		
		_twNumForAutoScroll = WidgetUtil.FindChildByPath<NGUITweenNumeric>( trans, "PanelScrollView" );
		_uiScrollView = WidgetUtil.FindChildByPath<UIScrollView>( trans, "PanelScrollView" );
		
		Transform transPanelInfo = WidgetUtil.FindTransform( trans, "PanelInfo" );
		if( transPanelInfo == null ) return;
		{
			_texCtrQuestIcon = WidgetUtil.FindChildByPath<TextureController>( transPanelInfo, "null_header/Texture_quest_icon" );
		}
		

		Transform transTitle = WidgetUtil.FindTransform( transPanelInfo, "null_header/null_title" );
		if( transTitle != null )
		{
			_labelScore = WidgetUtil.FindChildByPath<UILabel>( transTitle, "null_score/LabelScore" );
			_labelTitle = WidgetUtil.FindChildByPath<UILabel>( transTitle, "LabelTitle" );		
			_spriteBg01 = WidgetUtil.FindChildByPath<UISprite>( transTitle, "Quest_panel/Sprite_bg_01" );
			_spriteBg02 = WidgetUtil.FindChildByPath<UISprite>( transTitle, "Quest_panel/Sprite_bg_02" );
		}

		Transform transPartyInfo = WidgetUtil.FindTransform( transPanelInfo, "null_partyInfo" );
		if( transPartyInfo != null )
		{
			_labelCost = WidgetUtil.FindChildByPath<UILabel>( transPartyInfo, "null_cost/LabelCost" );
			_labelParty = WidgetUtil.FindChildByPath<UILabel>( transPartyInfo, "null_partyIdx/LabelParty" );
			_labelPartyScore = WidgetUtil.FindChildByPath<UILabel>( transPartyInfo, "null_synthesis/Label_score" );
		}
		
		Transform transBtns = WidgetUtil.FindTransform( transPanelInfo, "null_footerBtns" );
		if( transBtns != null )
		{
			Transform trans_ = WidgetUtil.FindTransform( transBtns, "btnParty" );
			if( trans_ != null )
			{
				RegisterEventTrigger.ClearAndSetClick( trans_.gameObject, new EventDelegate( OnClickPartyConfig ) );
			}
			
			trans_ = WidgetUtil.FindTransform( transBtns, "btnStart" );
			if( trans_ != null )
			{
				RegisterEventTrigger.ClearAndSetClick( trans_.gameObject, new EventDelegate( OnClickDecide ) );
			}
			
			trans_ = WidgetUtil.FindTransform( transBtns, "btnExit" );
			if( trans_ != null )
			{
				RegisterEventTrigger.ClearAndSetClick( trans_.gameObject, new EventDelegate( OnClickExit ) );
			}
			
			trans_ = WidgetUtil.FindTransform( transBtns, "null_btnSkip/btnSkip" );
			if( trans_ != null )
			{
				RegisterEventTrigger.ClearAndSetClick( trans_.gameObject, new EventDelegate( OnClickSkip ) );
			}
			
			_labelNoSkip = WidgetUtil.FindChildByPath<UILabel>( transBtns, "null_btnSkip/Label_SkipInfo" );
			_labelSkip = WidgetUtil.FindChildByPath<UILabel>( transBtns, "null_btnSkip/btnSkip/null_btn/Label" );
			_btnSkip = WidgetUtil.FindTransform( transBtns, "null_btnSkip" ).gameObject;
			// trans_ still refers to the skip button found above, so the colour component is read
			// from that button.
			_btnColor = trans_.GetComponent<NGUIButtonColorRecursive>();
		}
		
		Transform transEvaluation = WidgetUtil.FindTransform( transPanelInfo, "null_evaluation" );
		if( transEvaluation != null )
		{
			_labelBattleBonusConditions = new UILabel[3];
			for( int i=0; i<3; ++i )
			{
				// Builds the paths "evaluation_01/Label" to "evaluation_03/Label", giving the
				// three labels SetBonusCondition requires.
				string szN = "evaluation_0" + ( i + 1 ) + "/Label";
				_labelBattleBonusConditions[i] = WidgetUtil.FindChildByPath<UILabel>( transEvaluation, szN );
			}
		}
		
		Transform transHelper = WidgetUtil.FindTransform( transPanelInfo, "null_Helper" );
		if( transHelper != null )
		{
			_textureHelperRevenant = WidgetUtil.FindChildByPath<TextureController>( transHelper, "Texture_heroicon" );
			_labelHelperLevel = WidgetUtil.FindChildByPath<UILabel>( transHelper, "Label_num" );
			_labelHelperType = WidgetUtil.FindChildByPath<UILabel>( transHelper, "Label" );
			_nullHelper = transHelper.gameObject;
		}
	}
	#endregion // EDITOR
	
	#region INNER_ELEMENT
	/// <summary>
	/// One carousel entry: the party's members, one special-effect flag per member in the same
	/// order, and the party slot they came from.
	/// </summary>
	class ElemInfo
	{
		public PartyManager.MemberData[] _members;
		public bool[] _spEffectFlgArr;
		public int _partyIdx;
	}
	#endregion
}
