/*
 * Runs a scripted tutorial drama over the party screen. StartTutorial creates the tutorial dialog
 * once, loads drama text for the current part and chapter, and enters WaitLoad, which Update polls
 * until the dialog's textures are ready. While the drama runs, keyword strings name targets:
 * SetPointerIcon turns a keyword into a pointer position and direction, and DisableInputExcept
 * hands one collider to the touch block. HoldTutorialDrama pauses the drama until Update sees a
 * fade-in or window finish, or OnTapGUI sees a tap. CheckStepEnd then either saves the party deck
 * and advances the tutorial sequence, or hides the dialog and unlocks scrolling.
 */
using System;
using UnityEngine;

public class SeqPartyTutorial : MonoBehaviour
{
	/// <summary>
	/// Both party-list keywords use this index, so the character pointer, the revenant pointer and
	/// their touch openings all look up the same party list item.
	/// </summary>
	private const int _partyListIndex_01 = 2;           // チュートリアルのためにキャラを置いている部隊位置
	private const int _charaSelectId_01 = 2;            // キャラ選択リストのindex
	private const int _heroSelectId_01 = 2002;          // リデナントID
	private const int _arousalIdx = 4;                  // 覚醒：色違い表示を選択しているか

	private const int _recipeIndex = 0;                 // 強化：タブの選択番号
	private const int _menuItemRevenantIndex = 1;       // メニューアイテム番号：リデナント
	private const int _menuItemCharaIndex = 2;          // メニューアイテム番号：キャラ
	private const int _menuItemCreateIndex = 0;         // メニューアイテム番号：生成
	private const int _menuItemEquipIndex = 2;          // メニューアイテム番号：装備
	private const int _menuItemReinforceIndex = 3;      // メニューアイテム番号：強化
	private const int _reinforceCharaIdx = 1;           // 強化：キャラリストのindex
	private const int _equipRevenantIdx = 2;            // 装備：リデナントリストのindex
	private const int _equipWeaponIdx = 0;              // 装備：武器リストのindex
	private const int _equipSlotIdx = 1;                // 選択している武器スロットのindex
	private const int _distributeHpIdx = 0;             // ステータス：割り振りの番号

	/// <summary>
	/// Member names are the keyword strings that SetPointerIcon and DisableInputExcept parse, so
	/// renaming a member changes which keyword matches; Max equals the count of real members, 0
	/// through 13.
	/// </summary>
	private enum PointCommand
	{
		Error = -1,
		PartyListChara01 = 0,   // キャラダイアログ表示：パーティリスト_キャラアイコン
		PartyListHero01,        // リデナントダイアログ表示：パーティリスト_リデナントアイコン
		CharaList01,            // キャラダイアログ表示：キャラリスト_アイコン
		HeroList01,             // リデナントダイアログ表示：リデナントリスト_アイコン
		BtnOK,                  // 差し替えの確認ウインドウの決定ボタン
		MenuChara,              // メニューのキャラ選択ボタン
		MenuRevenant,           // メニューのリデナント選択ボタン
		MenuCreate,             // メニューの生成選択ボタン
		MenuReinforce,          // メニューの強化選択ボタン
		RevenantAbility,        // リデナントのアビリティ割り当て
		ReinforceChara,         // 強化：キャラリスト_1番目
		CharaListExit,          // 終了ボタン：キャラリスト
		RevenantListExit,       // 終了ボタン：リデナントリスト
		PartyListExit,          // 終了ボタン：パーティリスト
		Max = 14
	}

	/// <summary>
	/// Its member names are matched against the string that SequenceCommand parses; only HidePanel
	/// has an action.
	/// </summary>
	private enum TutorialCommand
	{
		Error = -1,
		HidePanel = 0,
		Max
	}
	
	/// <summary>
	/// Order matters: Update returns early for every state at or above DramaEnd, so both None and
	/// DramaEnd leave it idle.
	/// </summary>
	public enum TutorialSeqState
	{
		WaitLoad = 0,
		Tutorial,
		DramaEnd,
		None,
		Max
	}
	
	public Transform _uiRoot;
	public SeqParty _seqParty;
	public PanelPartyList _panelPartyList;
	public GameObject _nullTutorial;
	
	private PanelTutorialDialog _panelTutorial;
	/// <summary>
	/// Together with _holdCommand this pauses the drama: HoldTutorialDrama sets both, and only
	/// HoldResetAndResume or a tap during a "UserInput" hold clears them.
	/// </summary>
	private bool _isHolding;
	/// <summary>
	/// Becomes true in StartTutorial and goes false only at a drama end outside the tutorial flow;
	/// the tutorial-flow end leaves it true.
	/// </summary>
	private bool _isEnabled;
	private string _holdCommand = string.Empty;
	private TutorialSeqState _state;
	
	public bool IsEnabled {
		get {
			return _isEnabled;
		}
	}
	
	private void Awake()
	{
		_panelTutorial = null;
		_isEnabled = false;
		_isHolding = false;
		_holdCommand = string.Empty;
		// Starting in None keeps Update away from _panelTutorial, which stays null until
		// StartTutorial creates it.
		_state = TutorialSeqState.None;
	}
	
	private void Update()
	{
		// This covers both DramaEnd and None, so nothing runs before StartTutorial, and the end is
		// handled only once.
		if( _state >= TutorialSeqState.DramaEnd ) return;
		
		switch( _state ) {
		case TutorialSeqState.WaitLoad:
			// Polled every frame until ready; StartEvent receives this GameObject, and the state
			// advances only after that call.
			if( _panelTutorial.IsTextureReady() ) {
				_panelTutorial.StartEvent( gameObject, null );
				_state = TutorialSeqState.Tutorial;
			}
			break;
			
		case TutorialSeqState.Tutorial:
			if( !_isHolding ) break;
			
			// A "UserInput" hold is released only by OnTapGUI, never by polling here.
			if( _isHolding && _holdCommand == "UserInput" ) break;
			
			// Each wait command below checks one readiness condition per frame and resumes the
			// drama on the first frame it passes; Update never releases a hold with any other
			// command string.
			if( _holdCommand == "LoadPartyList" ) {
				if( _panelPartyList.IsEndFadeIn() ) {
					HoldResetAndResume();
				}
			}
			else if( _holdCommand == "CharaSelectListIn" ) {
				if( _seqParty.IsEndCharaSelectFadeIn() ) {
					HoldResetAndResume();
				}
			}
			else if( _holdCommand == "HeroSelectListIn" ) {
				if( _seqParty.IsEndRevenantSelectFadeIn() ) {
					HoldResetAndResume();
				}
			}
			else if( _holdCommand == "WaitConfirmOpen" ) {
				// The window may not exist yet, so null counts as not opened and the hold
				// continues.
				RevenantConfirmWindow win = _seqParty.GetRevenantChangeConfirmWindow();
				if( win != null && win.IsOpened() ) {
					HoldResetAndResume();
				}
			}
			break;
		}
		
		// After loading, this runs on every frame in the Tutorial state, including a frame that
		// has just released a hold.
		if( _state != TutorialSeqState.WaitLoad ) {
			CheckStepEnd();
		}
	}
	
	
	/// <summary>
	/// Shared by every polled wait in Update. The hold fields are cleared before the resume, so a
	/// new hold set during ResumeTutorialEvent survives.
	/// </summary>
	private void HoldResetAndResume()
	{
		_holdCommand = string.Empty;
		_isHolding = false;
		_panelTutorial.ResumeTutorialEvent();
	}
	
	public void StartTutorial()
	{
		// The dialog is created only once and then reused, so a second StartTutorial call only
		// reloads the drama and restarts WaitLoad.
		if( _panelTutorial == null ) {
			_panelTutorial = PanelTutorialDialog.Create( _nullTutorial );
		}
		
		LoadEventData();

		_isEnabled = true;
	}

	public void LoadEventData()
	{
		// With a part name "A", for example, the path is "Data/Drama/main0-Av01"; the asset must
		// load as a TextAsset because its text is read directly.
		string path = "Data/Drama/main0-" + TutorialManager.GetCurrentPartName() + "v01";
		TextAsset txt = Resources.Load( path ) as TextAsset;
		// The chapter number goes to the dialog as its decimal string, so chapter 3 becomes "3".
		int stage = TutorialManager.GetCurrentChapterNo();
		_panelTutorial.LoadDramaData( txt.text, stage.ToString() );
		_panelTutorial.EnableTouchBlock( true );
		// Scrolling stays locked for the whole drama; only the non-tutorial branch of CheckStepEnd
		// unlocks it.
		_panelPartyList.DisableScrollList( true );

		// Setting WaitLoad last makes Update wait for textures before StartEvent. It also restarts
		// Update after an earlier run reached DramaEnd.
		_state = TutorialSeqState.WaitLoad;
	}
	
	private void CheckStepEnd()
	{
		// Polled every frame; if the drama is over while a tap is awaited, the end waits until
		// OnTapGUI clears that hold.
		if( _panelTutorial.IsEnd() ) {
			if( _isHolding && _holdCommand == "UserInput" ) return;
			
			// Setting DramaEnd first makes Update return early from the next frame on, so this
			// branch runs once per run.
			_state = TutorialSeqState.DramaEnd;
			
			// While the tutorial flow is active, hand over to the next sequence; outside it, hide
			// the dialog, unlock the party list scroll and mark this helper disabled.
			if( TutorialManager.IsTutorial() ) {
				// The deck as arranged on screen is written into the player data before the next
				// tutorial sequence starts.
				DataManager.user.player.deck = _seqParty.GetPartyDeck();
				TutorialManager.NextTutorialSequence( true );
			}
			else {
				_isEnabled = false;
				_panelPartyList.DisableScrollList( false );
				_panelTutorial.gameObject.SetActive( false );
			}
		}
	}
	
	private void SequenceCommand( object param )
	{
		// The parameter must be a string, because any other type throws InvalidCastException at
		// this cast.
		string str = (string)param;
		TutorialCommand cmd;
		try {
			cmd = (TutorialCommand)Enum.Parse( typeof( TutorialCommand ), str );
		}
		catch( ArgumentException ) {
			cmd = TutorialCommand.Error;
		}
		
		switch( cmd ) {
		case TutorialCommand.HidePanel:
			_panelTutorial.HidePanel();
			break;
		}
	}
	
	//タッチした時
	public void OnTapGUI()
	{
		// The non-tutorial end deactivates the dialog object, so taps after it are ignored.
		if( _panelTutorial == null || !_panelTutorial.gameObject.activeSelf ) return;
		
		// Every tap hides the text, finger and pointer and turns the touch block back on, so the
		// next drama step has to place them again.
		_panelTutorial.EnableTouchBlock( true );
		_panelTutorial.HidePanel();
		_panelTutorial.HideFinger();
		_panelTutorial.HidePointer();

		//ユーザー操作で待ち合わせだった場合は解除する
		if( _isHolding && _holdCommand == "UserInput" ) {
			_isHolding = false;
			_holdCommand = string.Empty;
			_panelTutorial.ResumeTutorialEvent();
		}
	}

	private void SetPointerIcon( string keyword )
	{
		Vector2 offset = Vector2.zero;
		// World positions are multiplied by this inverse of the UI root's y scale. With
		// localScale.y 0.0025, scale is 400, and a party character icon at world (0.5, 0.2) gives
		// (200-80, 80-130) = (120, -50).
		float scale = 1f / _uiRoot.localScale.y;
		PanelTutorialDialog.PointDir dir = PanelTutorialDialog.PointDir.BottomRight;
		PointCommand pc;
		try {
			// Enum.Parse also accepts numeric text, so "5" selects MenuChara, and an unnamed
			// number such as "99" falls to the default case.
			pc = (PointCommand)Enum.Parse( typeof( PointCommand ), keyword );
		}
		catch( ArgumentException ) {
			pc = PointCommand.Error;
		}
		
		bool isJumping = true;
		switch( pc ) {
		case PointCommand.PartyListChara01:
			offset = GetPointerPosCardListChara( _partyListIndex_01, scale );
			dir = PanelTutorialDialog.PointDir.BottomLeft;
			break;

		case PointCommand.PartyListHero01:
			offset = GetPointerPosCardListHero( _partyListIndex_01, scale );
			dir = PanelTutorialDialog.PointDir.BottomLeft;
			break;
		
		case PointCommand.CharaList01:
			offset = GetPointerPosCharaSelect( _charaSelectId_01, scale );
			dir = PanelTutorialDialog.PointDir.Right;
			break;

		case PointCommand.HeroList01:
			offset = GetPointerPosHeroSelect( _heroSelectId_01, scale );
			dir = PanelTutorialDialog.PointDir.Left;
			break;

		case PointCommand.BtnOK:
		{
			RevenantConfirmWindow win = _seqParty.GetRevenantChangeConfirmWindow();
			if( win != null ) {
				offset = GetPointerPosBtnOK( win.GetBtnOK(), scale );
				dir = PanelTutorialDialog.PointDir.BottomLeft;
			}
		}
			break;

		// Menu buttons keep the default BottomRight direction; only their offset changes.
		case PointCommand.MenuChara:
			offset = GetPointerPosMenuItem( _menuItemCharaIndex, scale );
			break;
		
		case PointCommand.MenuRevenant:
			offset = GetPointerPosMenuItem( _menuItemRevenantIndex, scale );
			break;
		
		case PointCommand.MenuCreate:
			offset = GetPointerPosMenuItem( _menuItemCreateIndex, scale );
			break;
		
		case PointCommand.MenuReinforce:
			offset = GetPointerPosMenuItem( _menuItemReinforceIndex, scale );
			break;

		case PointCommand.ReinforceChara:
			offset = GetPointerPosCharaList( _reinforceCharaIdx, scale );
			break;

		case PointCommand.CharaListExit:
		case PointCommand.RevenantListExit:
		case PointCommand.PartyListExit:
		{
			//戻るボタン
			GameObject objExit = _seqParty.GetExitBtn();
			if( objExit != null ) {
				Vector3 pos = objExit.transform.position;
				pos *= scale;
				// With scale 400, an exit button at world (1.0, 1.0) puts the pointer at (350,
				// 370).
				offset.x = pos.x - 50f;
				offset.y = pos.y - 30f;
				dir = PanelTutorialDialog.PointDir.TopRight;
			}
		}
			break;
			
		// No offset or direction is set here, so this keyword leaves the pointer at zero with
		// BottomRight, as unknown keywords do.
		case PointCommand.RevenantAbility:
			break;

		default:
			break;
		}
		
		_panelTutorial.SetPointer( offset, false, dir, isJumping );
	}

	private void DisableInputExcept( string keyword )
	{
		PointCommand cmd;
		try {
			cmd = (PointCommand)Enum.Parse( typeof( PointCommand ), keyword );
		}
		catch( ArgumentException ) {
			cmd = PointCommand.Error;
		}
		
		// For the keyword's target, each case takes the first BoxCollider from
		// GetComponentsInChildren(true) and passes it to EnableTouchBlocks. That is the object's
		// own collider if it has one, otherwise the first one in its hierarchy, inactive ones
		// included.
		PartyListItem        item      = null;
		CardListItem         cardItem  = null;
		CharaItem            charaItem = null;
		switch( cmd ) {
		case PointCommand.PartyListChara01:
			item = _panelPartyList.GetCardListItem( _partyListIndex_01 );
			BoxCollider[] box1 = item._objLive.transform.GetComponentsInChildren<BoxCollider>( true );
			if( box1 != null ) {
				_panelTutorial.EnableTouchBlocks( true, box1[0], true );
			}

			// The character slot turns party-character touch on and the revenant slot turns it
			// off, so the order of these steps sets the final state.
			_seqParty.SetPartyCharaTouchEnable( true );
			break;

		case PointCommand.PartyListHero01:
			item = _panelPartyList.GetCardListItem( _partyListIndex_01 );
			BoxCollider[] box1_rev = item._objRev.transform.GetComponentsInChildren<BoxCollider>( true );
			if( box1_rev != null ) {
				_panelTutorial.EnableTouchBlocks( true, box1_rev[0], true );
			}
			
			_seqParty.SetPartyCharaTouchEnable( false );
			break;

		case PointCommand.CharaList01:
			charaItem = GetCharaSelectItem( _charaSelectId_01 );
			BoxCollider[] box2 = charaItem.gameObject.transform.GetComponentsInChildren<BoxCollider>( true );
			if( box2 != null ) {
				_panelTutorial.EnableTouchBlocks( true, box2[0], true );
			}
			break;

		case PointCommand.HeroList01:
			cardItem = GetRevenantSelectItem( _heroSelectId_01 );
			BoxCollider[] box3 = cardItem._objRevenantList.transform.GetComponentsInChildren<BoxCollider>( true );
			if( box3 != null ) {
				_panelTutorial.EnableTouchBlocks( true, box3[0], true );
			}
			break;

		// Menu buttons use the same index constants as SetPointerIcon, so the pointer and the
		// opened button stay on the same menu item.
		case PointCommand.MenuChara:
			SetTouchBlockMenuBtn( _menuItemCharaIndex );
			break;

		case PointCommand.MenuReinforce:
			SetTouchBlockMenuBtn( _menuItemReinforceIndex );
			break;

		case PointCommand.MenuRevenant:
			SetTouchBlockMenuBtn( _menuItemRevenantIndex );
			break;
		
		case PointCommand.MenuCreate:
			SetTouchBlockMenuBtn( _menuItemCreateIndex );
			break;

		case PointCommand.ReinforceChara:
			charaItem = GetCharaListItem( _reinforceCharaIdx );
			BoxCollider[] box4 = charaItem.gameObject.transform.GetComponentsInChildren<BoxCollider>( true );
			if( box4 != null ) {
				_panelTutorial.EnableTouchBlocks( true, box4[0], true );
			}
			break;

		case PointCommand.BtnOK:
		{
			RevenantConfirmWindow win = _seqParty.GetRevenantChangeConfirmWindow();
			if( win != null ) {
				GameObject btn = win.GetBtnOK();
				BoxCollider[] boxOK = btn.transform.GetComponentsInChildren<BoxCollider>(true);
				if( boxOK != null ) {
					_panelTutorial.EnableTouchBlocks( true, boxOK[0], true );
				}
			}
		}
			break;
			
		case PointCommand.CharaListExit:
		case PointCommand.RevenantListExit:
		case PointCommand.PartyListExit:
		{
			//戻るボタン
			GameObject objBtn = _seqParty.GetExitBtn();
			BoxCollider[] boxExit = objBtn.transform.GetComponentsInChildren<BoxCollider>(true);
			if( boxExit != null ) {
				_panelTutorial.EnableTouchBlocks( true, boxExit[0], true );
			}
		}
			break;
		}
	}
	
	/// <summary>
	/// Every GetPointerPos helper follows this pattern: look up the item, scale its world position,
	/// add a fixed shift, and return zero when the item is null.
	/// </summary>
	private Vector2 GetPointerPosCardListChara( int index, float scale )
	{
		PartyListItem item = _panelPartyList.GetCardListItem( index );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item._objLive.transform.position;
			pos *= scale;
			offset.x = pos.x - 80f;
			offset.y = pos.y - 130f;
		}
		
		return offset;
	}
	
	private Vector2 GetPointerPosCardListHero( int index, float scale )
	{
		PartyListItem item = _panelPartyList.GetCardListItem( index );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item._objRev.transform.position;
			pos *= scale;
			offset.x = pos.x - 60f;
			// Unlike the character icon (-130), this shift moves y upward by 50.
			offset.y = pos.y + 50f;
		}
		
		return offset;
	}

	private Vector2 GetPointerPosCharaSelect( int index, float scale )
	{
		CharaItem item = GetCharaSelectItem( index );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item.gameObject.transform.position;
			pos *= scale;
			offset.x = pos.x - 45f;
			offset.y = pos.y + 100f;
		}
		
		return offset;
	}
	
	private Vector2 GetPointerPosCharaList( int index, float scale )
	{
		CharaItem item = GetCharaListItem( index );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item.gameObject.transform.position;
			pos *= scale;
			offset.x = pos.x - 105f;
			// This is the largest upward shift; at scale 400, an item at world y 0 gets y 240.
			offset.y = pos.y + 240f;
		}
		
		return offset;
	}
	
	private Vector2 GetPointerPosHeroSelect( int index, float scale )
	{
		CardListItem item = GetRevenantSelectItem( index );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item._objRevenantList.transform.position;
			pos *= scale;
			offset.x = pos.x - 60f;
			offset.y = pos.y + 100f;
		}
		
		return offset;
	}
	
	private Vector2 GetPointerPosBtnOK( GameObject objBtn, float scale )
	{
		Vector2 offset = Vector2.zero;
		if( objBtn != null ) {
			Vector3 pos = objBtn.transform.position;
			pos *= scale;
			offset.x = pos.x - 60f;
			offset.y = pos.y + 100f;
		}
		
		return offset;
	}

	private Vector2 GetPointerPosRevenantList( int index, float scale )
	{
		CardListItem item = GetRevenantListItem( index );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item._objRevenantList.gameObject.transform.position;
			pos *= scale;
			offset.x = pos.x - 45f;
			offset.y = pos.y + 100f;
		}
		
		return offset;
	}

	private Vector2 GetPointerPosMenuItem( int idx, float scale )
	{
		PartyMenuItem item = _seqParty.GetMenuItem( idx );
		Vector2 offset = Vector2.zero;
		if( item != null ) {
			Vector3 pos = item.gameObject.transform.position;
			pos *= scale;
			offset.x = pos.x - 40f;
			// Menu items use a small shift: an item at scaled (300, 100) gets (260, 120).
			offset.y = pos.y + 20f;
		}
		
		return offset;
	}
	
	private void SetTouchBlockMenuBtn( int id )
	{
		PartyMenuItem item = _seqParty.GetMenuItem( id );

		// The menu item must exist, because its GameObject is read without a check.
		BoxCollider[] collider = item.gameObject.transform.GetComponentsInChildren<BoxCollider>(true);
		if( collider != null ) {
			_panelTutorial.EnableTouchBlocks( true, collider[0], true );
		}
	}
	
	private CardListItem GetRevenantSelectItem( int id )
	{
		return _seqParty.GetSelectCardListItem( id );
	}
	
	private CharaItem GetCharaSelectItem( int id )
	{
		return _seqParty.GetSelectCharaItem( id );
	}
	
	private CharaItem GetCharaListItem( int index )
	{
		return _seqParty.GetCharaListItem( index );
	}
	
	private CardListItem GetRevenantListItem( int index )
	{
		return _seqParty.GetRevenantListItem( index );
	}
	
	// 装備時のリデナント位置を返す
	private int GetEquipRevenantIndex()
	{
		// Stays 0 when no list item matches, so the first position is the fallback.
		int ret = 0;
		long weaponIndex = SingletonMonoBehaviour<WeaponManager>.Instance.GetLatestWeaponIdx();
		CardListItem item = null;
		// Steps through as many list positions as the player has cards. A position is skipped when
		// its hero, the weapon from GetLatestWeaponIdx, that weapon's data, or the hero's
		// equip-type entry cannot be found.
		for( int idx = 0; idx < DataManager.user.player.card.Length; ++idx ) {
			item = GetRevenantListItem( idx );
			heroCharaParameter hero = DataManager.hero.get( item.HeroID );
			if( hero == null ) {
				continue;
			}
			
			WeaponInfo uWeapon = DataManager.user.player.GetWeapon( weaponIndex );
			if( uWeapon == null ) {
				continue;
			}
			weaponParameter weapon = DataManager.weapon.get(uWeapon.ID);
			if( weapon == null ) {
				continue;
			}
			weaponEquipParameter wep = DataManager.weapon.getEquipType( hero.weapon_type );
			if( wep == null ) {
				continue;
			}
			if( wep.type_list != null ) {
				foreach( int type in wep.type_list ) {
					if( type == (int)weapon.type ) {
						ret = idx;
						// This break leaves only the type loop, so later matching positions
						// overwrite earlier ones.
						break;
					}
				}
			}
		}
		
		// The result is capped at 3; matches at positions 1 and 5 give 5, which becomes 3.
		return ret > 3 ? 3 : ret;
	}

	/// <summary>
	/// Update releases "LoadPartyList", "CharaSelectListIn", "HeroSelectListIn" and
	/// "WaitConfirmOpen" holds. OnTapGUI releases "UserInput", and CheckStepEnd will not end the
	/// run during a "UserInput" hold.
	/// </summary>
	private void HoldTutorialDrama( string cmd )
	{
		_isHolding = true;
		_holdCommand = cmd;
	}
}
