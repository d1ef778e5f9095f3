/*
 * Shows nine four-slot parties as a horizontally scrolling deck list and passes taps on its slots
 * to callbacks supplied by the owner. A state machine drives setup: Initialize enters CreateItem,
 * whose coroutine builds the slot items over several frames. CreateList then fills them from the
 * PartyManager and lays out the decks, and the flow moves to either a guide or the List state.
 * Each frame, List tracks which deck is centered and keeps only that deck and its neighbours
 * active. The centered deck index is written back into the shared InitDesc and drives page
 * markers, total power and change targets. An auto-edit panel rebuilds the focused party by
 * greedily pairing characters with the strongest affordable unlocked cards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// フロントエンド
public class PanelPartyList : MonoBehaviour
{
	/// <summary>
	/// Cost caps that AutoEdit tries in turn for the second and third picks (12, then 16, then the
	/// whole remaining cost); GetCostLimit returns them only when the pick number is 1 or 2.
	/// </summary>
	const	int			_costBorder1		= 12;
	const	int			_costBorder2		= 16;

	/// <summary>
	/// Horizontal spacing between decks, used both to place decks around the centered one and to
	/// offset the scroll view to the starting deck.
	/// </summary>
	const	float		deckWidth			= 1059f;

	static readonly Color _focusPageColor	= new Color(1.0f, 0.972549f, 0.0f, 1.0f);
	static readonly Color _otherPageColor	= new Color(0.41568628f, 0.41568628f, 0.41568628f, 1.0f);

	/// <summary>
	/// _mainPartyIdx is overwritten whenever another deck becomes centered, so after setup it holds
	/// the focused deck rather than the starting one.
	/// </summary>
	public	class InitDesc
	{
		public int				_mainPartyIdx;
		public PartyManager		_partyMgr;
		public Action<long>		_onClickRecoverHeroCB;
		public Action<long>		_onClickHeroCB;
		public Action<long>		_onLongTouchHeroCB;
		public Action<long>		_onClickCharaCB;
		public Action<long>		_onLongTouchCharaCB;
		public Action<int>		_changeFocusDeckCB;
	}

	public UITable				_uiTable;
	public UIScrollView			_scView;
	public UILabel				_totalPowerNum;
	public UILabel				_lifeItemNum;
	public UISprite				_arrowR;
	public UISprite				_arrowL;

	public UISprite[]			_pageActive;
	/// <summary>
	/// Parents for the slot items, indexed deck * 4 + slot, so at least 36 entries are needed;
	/// _deck is indexed by deck number.
	/// </summary>
	public GameObject[]			_nullPartyItem;
	public GameObject[]			_deck;
	public GameObject			_objLeader;
	public GameObject			_objAutoEditBtn;
	public GameObject           _objLifeInfo;
	public UIEventTrigger		_evTrigger;
	public PanelAutoEdit		_panelAutoEdit;

	enum AutoEditType {
		HP,
		ATK,
	}

	/// <summary>
	/// Flat list of slot items in the order deck * 4 + slot; for example, index 9 is deck 2, slot
	/// 1.
	/// </summary>
	List<PartyListItem>		_listItems;
	PartyListItem			_selectedItem;

	/// <summary>
	/// False while the panel is hidden; every tap and long-touch handler returns early in that
	/// case.
	/// </summary>
	bool					_updatePanel;
	/// <summary>
	/// True until the first CreateList pass, which centers on the starting deck and offsets the
	/// scroll view just once.
	/// </summary>
	bool					_first;
	/// <summary>
	/// Set by the auto-edit button and consumed by ST_List when it opens the auto-edit panel.
	/// </summary>
	bool					_onClickAutoEdit;
	/// <summary>
	/// Deck most recently handled by CheckCenterObject; it is reset to null so the next check
	/// treats the centered deck as new.
	/// </summary>
	GameObject				_oldCenterObj;
	UICenterOnChild			_center;

	// State
	enum State
	{
		None,
		CreateItem,
		CreateList,
		List,
		GBTutorial,
		End
	}

	StateMachine<State> _stateMachine;
	IEnumerator _coCreateItem;

	//==============================================================
	// 内部データ

	Dictionary<int, List<int>> _ancestorDict;

	//==============================================================
	InitDesc _initDesc;

	private void Awake()
	{
		_updatePanel = true;
		_selectedItem = null;
		_center = null;
		_oldCenterObj = null;
		_first = true;

		// Awake registers the states, so they exist before Initialize switches into CreateItem.
		_evTrigger.onClick.Add( new EventDelegate( EventClickAutoEdit ) );

		_stateMachine = new StateMachine<State>( State.None, ToString() );

		PanelAutoEdit.InitDesc desc = new PanelAutoEdit.InitDesc();
		desc._onClickReturnCB		= AutoEditCloseCB;
		desc._onClickEditPartyHpCB	= AutoEditHpCB;
		desc._onClickEditPartyAtkCB	= AutoEditAtkCB;
		_panelAutoEdit.Initialize( desc );
		_panelAutoEdit.gameObject.SetActive( false );

		_objLeader.SetActive( false );
		_objLifeInfo.SetActive( false );
		SetupState();
	}

	///////////////////////////////////////////////////////////////
	/// State
	void SetupState()
	{
		_stateMachine.Add( State.None      , null                     , null  );
		_stateMachine.Add( State.CreateItem, ST_CreateItem_Enter      , null  );
		_stateMachine.Add( State.CreateList, ST_CreateList_Enter      , null  );
		_stateMachine.Add( State.List      , ST_List_Enter             , ST_List );
		_stateMachine.Add( State.GBTutorial, ST_GBTutorial_Enter       , null  );
		_stateMachine.Add( State.End       , null                     , null  );
	}

	///////////////////////////////////////////////////////////////
	/// Initialize
	public void Initialize( InitDesc desc )
	{
		_initDesc = desc;
		_listItems = new List<PartyListItem>();
		// The immediate switch runs ST_CreateItem_Enter now, so item creation starts inside
		// Initialize.
		_stateMachine.SetNextStateImmediate( State.CreateItem );
	}

	///////////////////////////////////////////////////////////////
	/// BackKey
	public bool CheckAndroidBackKey()
	{
		if ( SequenceManager.IsAndroidBack( false ) == false ) {
			return false;
		}

		if ( _panelAutoEdit.gameObject.activeSelf ) {
			_panelAutoEdit.Dismiss();
			return true;
		}

		return false;
	}

	///////////////////////////////////////////////////////////////
	/// CreateItem
	void ST_CreateItem_Enter()
	{
		// Destroying earlier items lets Initialize run again without leaving duplicate children
		// under the slot parents.
		if ( _listItems.Count > 0 )
		{
			foreach ( var item in _listItems )
			{
				NGUITools.Destroy( item.gameObject );
			}
			_listItems.Clear();
		}

		_coCreateItem = CreatePartyListItem();
		StartCoroutine( _coCreateItem );
	}

	IEnumerator CreatePartyListItem()
	{
		int no = 0;
		PartyListItem item = null;
		GameObject		obj = null;

		GameObject itemPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/PartyListItem") as GameObject;

		// Builds 9 decks × 4 slots = 36 items; the yield after each odd slot limits creation to
		// two items per frame, 18 frames in all.
		while ( no < 9 )
		{
			for ( int ii = 0 ; ii < 4 ; ii++ )
			{
				int idx = no * 4 + ii;
				obj = NGUITools.AddChild( _nullPartyItem[idx].gameObject, itemPrefab );
				item = obj.GetComponent<PartyListItem>();
				_listItems.Add(item);

				PartyListItem.InitDesc desc = new PartyListItem.InitDesc();
				desc._deckNo			= no;
				desc._orderNo			= ii;
				desc._partyMgr			= _initDesc._partyMgr;
				desc._onClickLiveCB		= RecvMsgClickLive;
				desc._onClickRevCB		= RecvMsgClickRevenant;
				desc._onLongTouchLiveCB	= RecvMsgLongTouchLive;
				desc._onLongTouchRevCB	= RecvMsgLongTouchRevenant;
				desc._onClickRecoverCB	= OnClickRecoverCB;
				item.Initialize( desc );

				if ( ii % 2 != 0 )
				{
					// fps chekcの為処理バラす o(TヘTo)
					yield return null;
				}
			}
			no++;
		}

		// CreateList is entered only after every item exists, because it indexes all 36 entries of
		// _listItems.
		_stateMachine.SetNextStateImmediate( State.CreateList );

		yield return null;
	}

	///////////////////////////////////////////////////////////////
	/// CreateList
	void ST_CreateList_Enter()
	{
		CreatePartyList();

		SetArrow( _initDesc._mainPartyIdx );
		SetPageActive();
		SetTotalPower();

		// On the first pass only, the table is laid out, the scroll view is offset and the view is
		// centered on the starting deck.
		if ( _first )
		{
			_uiTable.Reposition();
			ResetListPosition();

			_center = _uiTable.GetComponent<UICenterOnChild>();
			_center.CenterOn( _deck[_initDesc._mainPartyIdx].transform );
			// Clearing this makes the next UpdateCenterObject see the centered deck as a change,
			// so focus, page markers and power are refreshed.
			_oldCenterObj = null;

			_first = false;
		}

		AdjustPosition();

		// In the great-battle party edit, auto-edit is replaced by the recovery item count, and
		// scrolling is locked onto the current deck.
		if ( GreatBattle.TransitionManager.GetInstance().isEditParty )
		{
			_objAutoEditBtn.SetActive( false );
			_objLifeInfo.SetActive( true );
			_lifeItemNum.text = GreatBattle.MetaDataManager.GetInstance().GetLifeRecover().ToString();
			DisableScrollList(true);
		}
		else
		{
			_objLifeInfo.SetActive( false );
			_objAutoEditBtn.SetActive( true );
		}

		UpdateDeck();

		// The guide state comes before List only when IsNeedGBTutorial asks for it; its dismissal
		// callback then moves on to List.
		if ( IsNeedGBTutorial() )
		{
			_stateMachine.SetNextStateImmediate( State.GBTutorial );
		}
		else
		{
			_stateMachine.SetNextStateImmediate( State.List );
		}
	}

	///////////////////////////////////////////////////////////////
	/// List
	void ST_List_Enter()
	{
		SequenceManager.FinishTransition();
	}
	/// <summary>
	/// Runs every frame while browsing, opening the auto-edit panel on request and following the
	/// centered deck.
	/// </summary>
	void ST_List()
	{
		if ( _onClickAutoEdit && !_panelAutoEdit.gameObject.activeSelf )
		{
			Sound.SE.PlaySE( PartyConstants.kSeTouch );
			_onClickAutoEdit = false;
			// The request flag is cleared only here, when the panel is actually opened.
			_panelAutoEdit.BringIn();
		}

		UpdateCenterObject();
		UpdateDeck();
	}

	///////////////////////////////////////////////////////////////
	/// GBTutorial
	void ST_GBTutorial_Enter()
	{
		UpdateCenterObject();
		SequenceManager.FinishTransition();

		FirstDesc.ShowFirstDesc( () =>
					 {
						 // Unity reports a destroyed component as equal to null, so a guide closed
						 // after this panel is gone does nothing.
						 if ( this == null )
						 {
							 return;
						 }
						 _stateMachine.SetNextStateImmediate( State.List );
					 },
					 eFirstDescID.GREAT_BATTLE_GUIDE7 );
	}
	/// <summary>
	/// True only in party-edit mode, when at least one item reports Dead and the user flag for this
	/// guide is not yet set.
	/// </summary>
	private bool IsNeedGBTutorial()
	{

		if ( GreatBattle.TransitionManager.GetInstance().isEditParty )
		{
			bool isAbleCard = _listItems.Exists( p => ( p != null ) && p.Dead );
			if ( isAbleCard )
			{

				if ( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_GREATBATTLE_GUIDE7 ) )
				{
					return true;
				}
			}
		}


		return false;
	}

	///////////////////////////////////////////////////////////////
	/// Update
	void Update()
	{
		_stateMachine.Update();
	}

	/// <summary>
	/// _center stays null until the first CreateList, and CheckCenterObject runs only when the
	/// centered object differs from the last one handled.
	/// </summary>
	void UpdateCenterObject()
	{
		if ( _center != null )
		{
			GameObject obj = _center.centeredObject;
			if ( _oldCenterObj != obj )
			{
				CheckCenterObject( obj );
			}
		}
	}

	/// <summary>
	/// Activates the focused deck and its two neighbours with wraparound and deactivates the rest;
	/// SetCardTex receives the same flag. With 9 decks and focus 0, decks 0, 1 and 8 are set, and
	/// with focus 8, decks 7, 8 and 0.
	/// </summary>
	void UpdateDeck()
	{
		bool	set	= false;
		int		l = _initDesc._mainPartyIdx - 1;
		int		r = _initDesc._mainPartyIdx + 1;
		int		max = _deck.Length;
		for ( int ii = 0 ; ii < max ; ii++ )
		{
			if ( l <= ii && ii <= r )
			{
				set = true;
			}
			else if ( l < 0 && l + max <= ii )
			{
				set = true;
			}
			else if ( r >= max && r - max >= ii )
			{
				set = true;
			}
			else
			{
				set = false;
			}
			for ( int jj = 0 ; jj < 4 ; jj++ )
			{
				int idx = ii * 4 + jj;
				_listItems[idx].gameObject.SetActive( set );
				_listItems[idx].SetCardTex( set );
				_listItems[idx].UpdateOutside();
			}
		}
	}

	/// <summary>
	/// Places each deck at its signed distance from the focused deck, wrapping the far side round.
	/// With 9 decks and focus 1, deck 7 has dist 6 &gt; 4, so it becomes -3. With focus 7, topNo is
	/// 11 &gt; 9 and deck 0 has dist -7, so it becomes 2.
	/// </summary>
	void AdjustPosition()
	{
		int numDeck = _deck.Length;
		int buttomNo = _initDesc._mainPartyIdx - numDeck / 2;
		int topNo = _initDesc._mainPartyIdx + numDeck / 2;

		var mainPos = _deck[_initDesc._mainPartyIdx].transform.localPosition;

		for ( int ii = 0 ; ii < numDeck ; ii++ )
		{
			if ( ii == _initDesc._mainPartyIdx )
			{
				continue;
			}

			var dist = ii - _initDesc._mainPartyIdx;
			if ( buttomNo < 0 )
			{
				if ( dist > numDeck / 2 )
				{
					dist -= numDeck;
				}
			}
			else
			{
				if ( ( topNo > numDeck ) && ( -dist > numDeck / 2 ) )
				{
					dist = numDeck + dist;
				}
			}

			// For example, a dist of -3 puts the deck 3 × 1059 = 3177 units left of the focused
			// deck.
			_deck[ii].transform.localPosition = new Vector3( mainPos.x + dist * deckWidth, mainPos.y, mainPos.z );
		}
	}

	/// <summary>
	/// If obj is not one of the decks, for example null, nothing changes and _oldCenterObj keeps
	/// its value, so the check repeats on the next frame.
	/// </summary>
	void CheckCenterObject( GameObject obj )
	{
		for ( int ii = 0 ; ii < _deck.Length ; ii++ )
		{
			if ( obj == _deck[ii] )
			{
				_initDesc._mainPartyIdx = ii;
				if ( _initDesc != null && _initDesc._changeFocusDeckCB != null ) {
					_initDesc._changeFocusDeckCB( ii );
				}
				SetArrow( ii );
				SetPageActive();
				SetTotalPower();

				_oldCenterObj = obj;
				AdjustPosition();
				break;
			}
		}
	}

	/// <summary>
	/// Refills existing items for a given deck by re-entering CreateList; no items are recreated.
	/// </summary>
	public void CreatePartyList( int partyIdx )
	{
		_initDesc._mainPartyIdx = partyIdx;
		_stateMachine.SetNextStateImmediate( State.CreateList );
	}
	void CreatePartyList()
	{
		TextureManager.UnloadResources( 0, true );
		_selectedItem = null;

		_objLeader.SetActive( true );

		PartyListItem item = null;
		PartyManager.MemberData memberData = null;

		for ( int ii = 0 ; ii < 9 ; ii++ )
		{
			// The leader marker follows the PartyManager's main party, not the deck currently
			// focused in this list.
			bool flg = ( ii == _initDesc._partyMgr.MainPartyIdx );

			var members = _initDesc._partyMgr.GetPartyMember( ii );
			for ( int j = 0 ; j < 4 ; j++ )
			{
				// A slot with no member data gets a placeholder of type None with index -1, so the
				// item still receives SetInfo.
				memberData = members.Find( data => data._idx == j );
				if ( memberData == null )
				{// データ上存在しない場合
					memberData = new PartyManager.MemberData( null, null, PartyManager.CharacterType.None, -1 );
				}

				int idx = ii * 4 + j;
				item = _listItems[idx];
				item.SetInfo( memberData, true );
				item.SetPartyTag( j );
				if ( flg && j == 0 ) {
					SetLeaderTag( _listItems[idx]._transLeader );
				}

				if ( item != null ) {
					item.EnableCollider( true );
				}
			}
		}
	}

	void DispPageInfo( bool flag )
	{
		_arrowL.gameObject.SetActive( flag );
		_arrowR.gameObject.SetActive( flag );
	}

	/// <summary>
	/// Negating the current local position makes MoveRelative return the view to its origin. On the
	/// first pass it also shifts left by one deck width per starting index; for example, deck 2
	/// moves 2118 units.
	/// </summary>
	void ResetListPosition()
	{
		_scView.DisableSpring();
		_scView.ResetPosition();
		var pos = _scView.transform.localPosition;
		pos *= -1;
		if ( _first )
		{
			pos.x -= deckWidth * _initDesc._mainPartyIdx;
			_first = false;
		}

		_scView.MoveRelative( pos );
	}

	public void BringIn()
    {
	}

	public void Dismiss()
    {
	}

	/// <summary>
	/// Hiding also blocks the tap handlers via _updatePanel, and showing again calls
	/// SetCardTex(true) on every item.
	/// </summary>
	public void Hide( bool hide )
	{
		gameObject.SetActive( !hide );
		_updatePanel = !hide;
		if ( !hide )
		{
			SetAllCardTex( true );
		}

	}

	/// <summary>
	/// Sums TotalPower over the four items of the focused deck; for example, focus 3 reads items 12
	/// to 15.
	/// </summary>
	void SetTotalPower()
	{
		int idx = _initDesc._mainPartyIdx * 4;
		int num = 0;

		for ( int ii = idx ; ii < idx + 4 ; ii++ )
		{
			num += _listItems[ii].TotalPower;
		}
		_totalPowerNum.text = num.ToString();
		_initDesc._partyMgr.CurTotalPower = num;//部隊の総攻撃力を保持しておく
	}

	void SetPageActive()
	{
		for ( int ii = 0 ; ii < _pageActive.Length ; ii++ )
		{
			_pageActive[ii].color = ( _initDesc._mainPartyIdx == ii ) ? _focusPageColor : _otherPageColor;
		}
	}

	void SetArrow( int focusIdx )
	{
	}

	/// <summary>
	/// Re-enabling reads _center, which is set only after the first CreateList, and re-runs focus
	/// handling for the centered deck.
	/// </summary>
	public void DisableScrollList( bool disable )
	{
		_scView.enabled = !disable;

		if ( disable )
		{
			_arrowR.enabled = false;
			_arrowL.enabled = false;
		}
		else
		{
			GameObject obj = _center.centeredObject;
			CheckCenterObject( obj );
		}

	}

	/// <summary>
	/// Records the slot as the change target in the PartyManager under the focused deck, then
	/// reports the item's HeroIdx.
	/// </summary>
	public void SelectRevenant( PartyListItem listItem )
	{
		_selectedItem = listItem;
		SetChangeTarget();
		_initDesc._onClickHeroCB( listItem.HeroIdx );
	}
	/// <summary>
	/// index is the flat position deck * 4 + slot.
	/// </summary>
	public void SelectRevenant( int index )
	{
		SelectRevenant( _listItems[index] );
	}
	public void SelectRewriter( PartyListItem listItem )
	{
		_selectedItem = listItem;
		SetChangeTarget();
		_initDesc._onClickCharaCB( listItem.LiveIdx );
	}
	public void SelectRewriter( int index )
	{
		SelectRewriter( _listItems[index] );
	}

	public void RecvMsgClickRevenant( PartyListItem listItem )
	{
		if ( !_updatePanel )
		{
			return;
		}
		if ( _initDesc != null && _initDesc._onClickHeroCB != null )
		{
			TextureManager.UnloadResources( 0, true );

			// A slot that holds neither info is handled as a character tap, so an empty slot opens
			// character selection.
			if ( listItem.GetRevInfo() == null && listItem.GetLiveInfo() == null )
			{
				RecvMsgClickLive( listItem );
			}
			else
			{
				TutorialManager.PartyTapGUI();
				SelectRevenant( listItem );
			}
		}
	}

	public void RecvMsgLongTouchRevenant( PartyListItem listItem )
	{
		if ( !_updatePanel )
		{
			return;
		}
		// Long touches are ignored during the tutorial and on slots without the matching info.
		if ( SequenceManager.IsTutorial() )
		{
			return;
		}
		if ( _initDesc != null && _initDesc._onLongTouchHeroCB != null && listItem.GetRevInfo() != null )
		{
			TextureManager.UnloadResources( 0, true );
			_selectedItem = listItem;
			_initDesc._onLongTouchHeroCB( listItem.HeroIdx );
		}
	}

	public void RecvMsgClickLive( PartyListItem listItem )
	{
		if ( !_updatePanel )
		{
			return;
		}
		if ( _initDesc != null && _initDesc._onClickCharaCB != null )
		{
			TutorialManager.PartyTapGUI();
			TextureManager.UnloadResources( 0, true );
			SelectRewriter( listItem );
		}
	}

	public void RecvMsgLongTouchLive( PartyListItem listItem )
	{
		if ( !_updatePanel )
		{
			return;
		}
		if ( SequenceManager.IsTutorial() )
		{
			return;
		}
		if ( _initDesc != null && _initDesc._onLongTouchCharaCB != null && listItem.GetLiveInfo() != null )
		{
			TextureManager.UnloadResources( 0, true );
			_selectedItem = listItem;
			_initDesc._onLongTouchCharaCB( listItem.LiveIdx );
		}
	}

	/// <summary>
	/// Asks for confirmation before reviving a member; it works only in party-edit mode while no
	/// info window is shown. With no recovery items, a notice is shown instead. The item count is
	/// not changed here; the owner's callback receives the HeroIdx after confirmation.
	/// </summary>
	private void OnClickRecoverCB( PartyListItem listItem )
	{
		if ( listItem == null )
		{
			return;
		}

		if ( !GreatBattle.TransitionManager.GetInstance().isEditParty ) {
			return;
		}

		//info中もshow以外は効く
		if ( InfoWindow.IsShow() ) {
			return;
		}

		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		int lifeRecoverItemNum = GreatBattle.MetaDataManager.GetInstance().GetLifeRecover();

		if ( lifeRecoverItemNum <= 0 ) {
			InfoWindow.Show( (_)=>{},
				PanelCommonDialog.TitleType.None, string.Empty, Message.Get( Message.GameInfo.GBBattleNoRecoverItem ), "OK", string.Empty, true, true, winType:PanelCommonDialog.WindowType.Type04  );
			return;
		}

		// The dialog shows the item count before and after, for example 3 then 2.
		string message = listItem.GetMemberData()._cardName +"を\n復活させます。" +
						 "\n\nよろしいですか？\n\n復活アイテム\n" +
						 lifeRecoverItemNum + "　⇒　" + ( lifeRecoverItemNum - 1 );

		InfoWindow.Show( ( result )=> {
						if ( result && _initDesc != null && _initDesc._onClickRecoverHeroCB != null ) {
							_initDesc._onClickRecoverHeroCB( listItem.HeroIdx );
						}
					 },
					 PanelCommonDialog.TitleType.None, string.Empty, message, "はい", "いいえ", true, true, winType:PanelCommonDialog.WindowType.Type04  );
	}

	public void SetChangeTarget()
	{
		_initDesc._partyMgr.SetChangeTarget( _selectedItem.GetMemberData(), _initDesc._mainPartyIdx, _selectedItem.MemberIdx );
	}

	void SetAllCardTex( bool set )
	{
		if ( _listItems != null )
		{
			foreach ( PartyListItem listItem in _listItems )
			{
				listItem.SetCardTex( set );
			}
		}
	}

	public void ChangeMainParty( int no )
	{
		int count = _listItems.Count;
		// The tag is applied per item, and the leader check compares the deck of each item with no;
		// with no = 1 that is slot 0 of deck 1.
		for ( int ii = 0 ; ii < count ; ii++ )
		{
			int j = ii % 4;
			bool flg = ( ii / 4 == no );
			_listItems[ii].SetPartyTag( j );
			if ( flg && j == 0 ) {
				SetLeaderTag( _listItems[ii]._transLeader );
			}
		}
	}

	/// <summary>
	/// Moves the single leader marker under the given slot and resets its local transform. Turning
	/// it off and on again makes Unity re-run its disable and enable handling under the new parent.
	/// </summary>
	void SetLeaderTag( Transform trans )
	{
		if ( _objLeader != null )
		{
			Transform t = _objLeader.transform;
			t.parent = trans;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			_objLeader.SetActive( false );
			_objLeader.SetActive( true );
		}
	}

	void EventClickAutoEdit()
	{
		// The click only sets a flag; ST_List opens the panel on its next update.
		if ( !SequenceManager.IsTutorial() )
		{
			_onClickAutoEdit = true;
		}
	}

	void AutoEditCloseCB()
	{
	}

	void AutoEditHpCB()
	{
		AutoEdit( AutoEditType.HP );
	}

	void AutoEditAtkCB()
	{
		AutoEdit( AutoEditType.ATK );
	}

	/// <summary>
	/// Builds up to four pairs greedily. Each round gets a cost cap from GetCostLimit and finds the
	/// best affordable card for every remaining character, keeping the pair with the highest value.
	/// It then subtracts that pair's cost and removes the chosen character and every card sharing
	/// the chosen card ID. The result is written to the focused deck, and the list is refilled.
	/// </summary>
	void AutoEdit( AutoEditType editType )
	{
		PartyManager.SortType sortType = (editType == AutoEditType.HP) ? PartyManager.SortType.HP_Desc : PartyManager.SortType.Atk_Desc;
		// Bit flags sized by SortLockType.MAX with only the UN_LOCKED bit set, so locked cards are
		// left out of the candidates.
		int[] sortLockFlag = new int[( int )PartyManager.SortLockType.MAX];
		//Lockされたキャラ以外を対象にする
		GlobalUtil.SetArrayBitFlagOn( ref sortLockFlag, (int)PartyManager.SortLockType.UN_LOCKED );
		List<PartyManager.MemberData> cardList = _initDesc._partyMgr.GetAllCards( sortType, sortLockFlag );
		List<PartyManager.MemberData> charaList = _initDesc._partyMgr.GetAllCharas();
		List<PartyManager.AutoEditParty> editedPartyList = new List<PartyManager.AutoEditParty>();
		int limitCost = DataManager.user.player.costMax;

		int cardKind = GetCardKindNum( cardList );
		// For example, 6 characters and cards with 3 distinct IDs give at most 3 pairs.
		int maxNum = Math.Min( Math.Min( charaList.Count, cardKind ), 4 );
		while ( editedPartyList.Count < maxNum
				&& charaList.Count != 0
				&& cardList.Count != 0 )
		{
			PartyManager.AutoEditParty maxComb = null;
			// まだコスト上限値を超えていない
			int curLimit = GetCostLimit( editedPartyList.Count, maxNum - editedPartyList.Count, limitCost );
			bool isFinish = false;
			while ( !isFinish )
			{
				foreach ( PartyManager.MemberData data in charaList )
				{
					PartyManager.AutoEditParty data2 = GetPartnerIdx( editType, data._charaInfo, cardList, curLimit );
					// The comparison is strict, so on equal values the character found earlier is
					// kept.
					if ( maxComb == null
						|| maxComb.value < data2.value )
					{
						maxComb = data2;
					}
				}

				// The cap is raised only when nothing fit under 12 or 16 and the cap is not
				// already the full remaining cost; otherwise the search ends with the current
				// best.
				if ( !maxComb.valid
					&& curLimit != limitCost
					&& ( curLimit == _costBorder1
						|| curLimit == _costBorder2 ) )
				{
					// まだ上限値がある場合は上限値を上げて再挑戦
					if ( curLimit == _costBorder1 )
					{
						curLimit = _costBorder2;
					}
					else
					{
						curLimit = limitCost;
					}
				}
				else
				{
					isFinish = true;
				}
			}

			// 検索結果からコストを減らす
			limitCost -= maxComb.cost;
			// 候補結果から決定された選択肢は消す
			charaList.RemoveAll( p => maxComb.liveIdx == p._charaInfo.idx );
			cardList.RemoveAll( p => maxComb.heroID == p._cardInfo.ID );
			editedPartyList.Add( maxComb );
		}

		_initDesc._partyMgr.SetAutoEditParty( _initDesc._mainPartyIdx, editedPartyList );
		CreatePartyList( _initDesc._mainPartyIdx );
		if ( _initDesc != null && _initDesc._changeFocusDeckCB != null ) {
			_initDesc._changeFocusDeckCB( _initDesc._mainPartyIdx );
		}
	}

	/// <summary>
	/// remainNum is at least 1 because AutoEdit loops only while fewer than maxNum pairs exist. For
	/// example, 30 cost over 3 picks averages 10, so pick 1 or 2 gets the cap 12. With an average
	/// of 16 or more, or any other pick number, the whole remaining cost is returned.
	/// </summary>
	int GetCostLimit( int no, int remainNum, int remainCost )
	{
		int avCost = remainCost / remainNum;
		switch ( no )
		{
			case 1:
			case 2:
				if ( avCost < _costBorder1 )
				{
					return _costBorder1;
				}
				else if ( avCost < _costBorder2 )
				{
					return _costBorder2;
				}
				break;
		}

		return remainCost;
	}

	/// <summary>
	/// Scores each card as HP or ATK, per editType, multiplied by its job matching with the
	/// character, and keeps the highest score whose cost fits the limit. The best score starts at
	/// 0, so cards scoring 0 or less are never chosen. With no choice, valid is false and the other
	/// fields stay zero.
	/// </summary>
	PartyManager.AutoEditParty GetPartnerIdx( AutoEditType editType, CharaInfo chara, List<PartyManager.MemberData> cardList, int limitCost )
	{
		long cardIdx = 0;
		bool valid = false;
		int heroID = 0;
		int cost = 0;
		int heroPower = 0;
		foreach ( var card in cardList )
		{
			int hp = 0;
			int atk = 0;
			card.GetHeroHPATK( ref hp, ref atk );

			int power = ( editType == AutoEditType.HP ) ? hp : atk;
			int matching = BattleParam.GetJobMatching( chara, card.GetCardJob() );

			power *= matching;
			if ( heroPower < power
				&& limitCost >= card.GetCardCost() )
			{
				heroPower = power;
				cardIdx = card._cardInfo.idx;
				heroID = card._cardInfo.ID;
				cost = card.GetCardCost();
				valid = true;
			}
		}

		return new PartyManager.AutoEditParty()
				{
					valid = valid,
					liveIdx = valid ? chara.idx : 0,
					heroIdx = cardIdx,
					heroID = heroID,
					cost = cost,
					value = heroPower
				};
	}

	/// <summary>
	/// Counts distinct card IDs; for example, cards with IDs 5, 5 and 7 give 2.
	/// </summary>
	int GetCardKindNum( List<PartyManager.MemberData> cardList )
	{
		List<int> idList = new List<int>();
		foreach ( PartyManager.MemberData data in cardList )
		{
			idList.Add( data.GetCardID() );
		}

		return idList.Distinct().Count();
	}

	public PartyListItem GetCardListItem( int index )
	{
		if ( _listItems != null
			&& _listItems.Count > index )
		{
			return _listItems[index];
		}

		return null;
	}

	public void SetCharaTouchEnable( bool flag )
	{
	}

	/// <summary>
	/// Becomes true once List is reached, which is after the fill and after any guide has been
	/// closed.
	/// </summary>
	public bool IsEndFadeIn()
	{
		return _stateMachine.CurrentState == State.List;
	}

}
