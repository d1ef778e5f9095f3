/*
 * Tracks one player on a board of squares: the current square, a stack of squares left behind, the
 * steps left from a dice roll, a four-slot party built from MetaDataManager ids, token and
 * battle-level values, and temporary buffs. Movement goes through GoTo, which pushes the old
 * square, marks the new one passed and raises OnMoved, then raises OnStopped once no steps remain
 * or the square forces a stop. Init must run first, because SetParty and every character lookup
 * search the character list that Init loads. Party editing and retiring are gated by flags, and
 * editing hands a snapshot of the party to PartyDataBridge before raising its event.
 */
namespace GreatBattle {

using System;
using System.Collections.Generic;

public class Player {

	public delegate void OnMovedHandler();
	public delegate void OnStoppedHandler();
	public delegate void OnTimeElaspedWithoutActionHandler();
	public delegate void OnStartedHandler();
	public delegate void OnDicedHandler();
	public delegate void OnDiceEndedHandler();
	public delegate void OnRetiredHandler();
	public delegate void OnSuspendedHandler();
	public delegate void OnWentToEditPartyHandler();
	public delegate void OnWentToEditPartyRewriterHandler();
	public delegate void OnSwitchedPartyInfoHandler(bool isToRevenant);
	public delegate void OnBattleLevelUpdatedHandler();
	public delegate void OnTokenUpdatedHandler();

	/// <summary>
	/// Each event is raised only after a null check, so with no subscribers the methods below only
	/// change state.
	/// </summary>
	public event OnMovedHandler OnMoved;
	public event OnStoppedHandler OnStopped;
	public event OnTimeElaspedWithoutActionHandler OnTimeElaspedWithoutAction;
	public event OnStartedHandler OnStarted;
	public event OnDicedHandler OnDiced;
	public event OnDiceEndedHandler OnDiceEnded;
	public event OnRetiredHandler OnRetired;
	public event OnSuspendedHandler OnSuspended;
	public event OnWentToEditPartyHandler OnWentToEditParty;
	public event OnWentToEditPartyRewriterHandler OnWentToEditPartyRewriter;
	public event OnSwitchedPartyInfoHandler OnSwitchedPartyInfo;
	public event OnBattleLevelUpdatedHandler OnBattleLevelUpdated;
	public event OnTokenUpdatedHandler OnTokenUpdated;

	/// <summary>
	/// Added to the negated square coordinates in InstantFocus and Focus; Zoom uses the negated
	/// coordinates without them.
	/// </summary>
	private const float FocusedPointOffsetX = 1.5f;
	private const float FocusedPointOffsetY = -0.7f;

	private Square _currentSquare;
	/// <summary>
	/// Squares the player has left, most recent on top: GoTo pushes, GoBack pops, prevX and prevY
	/// peek, and RestoreStoppedSquareStack rebuilds it.
	/// </summary>
	private Stack<Square> _stoppedSquareStack = new Stack<Square>();
	private int _playerId;
	private string _playerModelName;
	private int _playerWeaponId;
	/// <summary>
	/// Set by Dice or ForceMove, decremented by GoAhead and incremented by GoBack; the stop check
	/// in GoTo and GoBack fires when it reaches 0.
	/// </summary>
	private int _remainedMoveCount;
	private PlayerParty _party = new PlayerParty();
	/// <summary>
	/// Holds every loaded character, not only the four party slots; IsWipedOut, GetTokenSpecialRate
	/// and both lookups iterate this whole list.
	/// </summary>
	private List<PlayerPartyCharacter> _allCharacters = new List<PlayerPartyCharacter>();
	private int _battleLevel;
	private int _token;
	/// <summary>
	/// Kept apart from _token: SetToken raises OnTokenUpdated, while SetRealToken raises nothing.
	/// </summary>
	private int _realToken;

	// パーティ編集の禁止をするフラグ.
	private bool _partyEditEnabled = true;

	// リタイアの禁止をする制御
	private bool _retireEnabled = true;

	// ランダムイベントで付いた効果. ResetAllBuffで消える.
	private float _enemyParameterBuff;
	private bool _rushBuff;
	/// <summary>
	/// Additive: two calls of AddTreasureMultiplyBuff(2) leave 4.
	/// </summary>
	private int _treasureMultiplyBuff;
	/// <summary>
	/// ForbidCharacters checks Contains first, so an attribute appears at most once.
	/// </summary>
	private List<PlayerPartyCharacter.Attribute> _forbiddenAttributes = new List<PlayerPartyCharacter.Attribute>();
	private List<Treasure> _obtainedTreasures = new List<Treasure>();


	//--------------------------------------------------------------------
	// public methods.

	public void Init()
	{
		_playerId = 1;
		// The first rewriter id is zero-padded to five digits, so id 42 gives
		// "wac_char00042_body"; the rewriter id list must not be empty.
		_playerModelName = string.Format("wac_char{0:D5}_body", (int)MetaDataManager.GetInstance().GetPartyRewriterIds()[0]);
		_playerWeaponId = 12001;
		// Must precede SetParty, because GetCharacterByHeroIndex searches this list.
		_allCharacters = DataLoader.GetInstance().GetAllCharacters();

		SetParty(MetaDataManager.GetInstance().GetPartyRevenantIds());

		// The weapon asset name embeds _playerWeaponId, so the two stay in step.
		AssetRequestPool.GetInstance().Register("Bundle/Weapon", string.Format("wac_weapon{0}_body", _playerWeaponId));
		AssetRequestPool.GetInstance().Register("Bundle/Character", _playerModelName);
	}

	public void Start()
	{
		// The party starts before OnStarted, so subscribers see a started party.
		GetParty().Start();

		if (OnStarted != null) OnStarted();
	}

	//---------------------------------------------------------
	//movement control.

	/// <summary>
	/// 指定したSquareに移動します.
	/// </summary>
	/// <param name="to">移動先のSquare.</param>

	public void GoTo(Square to)
	{
		// On the first GoTo, from GoToStart, there is no current square, so nothing is pushed and
		// the stack holds only squares actually left.
		if (_currentSquare != null) _stoppedSquareStack.Push(_currentSquare);
		_currentSquare = to;

		Pass();

		if (OnMoved != null) OnMoved();
		// With Dice(3), three GoAhead calls take the count 3, 2, 1, 0, and only the third raises
		// OnStopped; a force-stop square raises it at any count.
		if (_remainedMoveCount == 0 || IsForceStop())
		{
			if (OnStopped != null) OnStopped();
		}
	}

	/// <summary>
	/// 次のマスへ進みます
	/// スタックに現在のマスを積み、現在マスを次のマスに置き換えます.
	/// </summary>

	public void GoAhead()
	{
		// Decremented before GoTo, so the stop check inside GoTo sees the new count.
		_remainedMoveCount--;
		GoTo(_currentSquare.GetNext());

		// Runs after the move, so it clears the branch choice on the square just reached.
		UnSelectBranch();
	}

	/// <summary>
	/// スタック積まれている上のマスを取り出し、現在のマスに置き換えます.
	/// </summary>

	public void GoBack()
	{
		// GoBack does not push the square it leaves or call Pass or Return; Stack.Pop throws
		// InvalidOperationException when the stack is empty.
		_remainedMoveCount++;
		_currentSquare = _stoppedSquareStack.Pop();
		if (OnMoved != null) OnMoved();
		if (_remainedMoveCount == 0 || IsForceStop())
		{
			if (OnStopped != null) OnStopped();
		}
	}

	public void ForceStop() 
	{
		// Raises no OnStopped; it only empties the step count.
		_remainedMoveCount = 0;
	}

	public void ForceMove(int move) 
	{
		_remainedMoveCount = move;
	}

	public void Dice(int pip)
	{
		// Sets the steps without moving; GoAhead spends them.
		_remainedMoveCount = pip;
		if (OnDiced != null) OnDiced();
	}

	public void NotifyTimeElaspedWithoutAction()
	{
		if (OnTimeElaspedWithoutAction != null) OnTimeElaspedWithoutAction();
	}

	public void DiceEnd()
	{
		if (OnDiceEnded != null) OnDiceEnded();
	}

	//---------------------------------------------------------------------------
	// Retire

	public void Retire()
	{
		// With retiring disabled the call does nothing and no event is raised.
		if(!this._retireEnabled) {
			return;
		}

		if (OnRetired != null) OnRetired();
	}

	public void Suspend()
	{
		// Gated by the same _retireEnabled flag as Retire.
		if(!this._retireEnabled) {
			return;
		}
		
		if (OnSuspended != null) OnSuspended();
	}

	//---------------------------------------------------------------------------
	// Party setup.

	/// <summary>
	/// パーティをセットアップします.
	/// </summary>

	public void SetParty(List<long> heroIndexes)
	{
		// Builds one rewriter per slot from the first four rewriter ids, so that list needs at
		// least four entries.
		var rewriterParams = new List<PlayerPartyRewriter>();
		rewriterParams.Add(PlayerPartyRewriter.Create().SetData(new PlayerPartyRewriter.Data {
			rewriterId = (int)MetaDataManager.GetInstance().GetPartyRewriterIds()[0]
		}));
		rewriterParams.Add(PlayerPartyRewriter.Create().SetData(new PlayerPartyRewriter.Data {
			rewriterId = (int)MetaDataManager.GetInstance().GetPartyRewriterIds()[1]
		}));
		rewriterParams.Add(PlayerPartyRewriter.Create().SetData(new PlayerPartyRewriter.Data {
			rewriterId = (int)MetaDataManager.GetInstance().GetPartyRewriterIds()[2]
		}));
		rewriterParams.Add(PlayerPartyRewriter.Create().SetData(new PlayerPartyRewriter.Data {
			rewriterId = (int)MetaDataManager.GetInstance().GetPartyRewriterIds()[3]
		}));

		var revenantParams = MetaDataManager.GetInstance().GetPartyRevenantIds();
		// The revenant ids used are read here from MetaDataManager; a negative id gives an empty
		// character, and an id missing from _allCharacters gives the null from
		// GetCharacterByHeroIndex.
		_party.Initialize(
			PlayerParty.Pair.Create(revenantParams[0] < 0 ? PlayerPartyCharacter.CreateEmpty() : GetCharacterByHeroIndex(revenantParams[0]), rewriterParams[0]),
			PlayerParty.Pair.Create(revenantParams[1] < 0 ? PlayerPartyCharacter.CreateEmpty() : GetCharacterByHeroIndex(revenantParams[1]), rewriterParams[1]),
			PlayerParty.Pair.Create(revenantParams[2] < 0 ? PlayerPartyCharacter.CreateEmpty() : GetCharacterByHeroIndex(revenantParams[2]), rewriterParams[2]),
			PlayerParty.Pair.Create(revenantParams[3] < 0 ? PlayerPartyCharacter.CreateEmpty() : GetCharacterByHeroIndex(revenantParams[3]), rewriterParams[3])
		);
	}

	//--------------------------------------------------------------------
	// Movement control.

	/// <summary>
	/// Gos to start.
	/// </summary>
	/// <param name="board">Board.</param>
	public void GoToStart(Board board)
	{
		// The start square is squares_current from MetaDataManager's last response.
		GoTo(board.FindSquare(MetaDataManager.GetInstance().lastResponse.squares_current));
	}

	public void SavePartyInfo() {
		
// Stores the same snapshot as the edit methods but selects no slot and raises no event.
PartyDataBridge.GetInstance().SetPartyInfo( _allCharacters , this);
		
		PartyDataBridge.GetInstance().SetPartyMembers(new List<long>
			{
				// 変更前の編成を保存
				_party.GetCharacter(0) != null ? _party.GetCharacter(0).heroIndex : 0,
				_party.GetCharacter(1) != null ? _party.GetCharacter(1).heroIndex : 0,
				_party.GetCharacter(2) != null ? _party.GetCharacter(2).heroIndex : 0,
				_party.GetCharacter(3) != null ? _party.GetCharacter(3).heroIndex : 0
			});
	}

	//--------------------------------------------------------------------
	// Party editting.

	/// <summary>
	/// Activates the party editor.
	/// </summary>
	/// <param name="index">Index.</param>
	public void EditParty(int index)
	{
		if(_partyEditEnabled == false) return;

		// A slot without a rewriter is sent to the rewriter editor; otherwise the snapshot is
		// stored, the slot selected and OnWentToEditParty raised.
		if (_party.GetRewriter(index) == null)
		{
			EditPartyRewriter(index);
		}
		else
		{
			PartyDataBridge.GetInstance().SetPartyInfo( _allCharacters , this);
		
			PartyDataBridge.GetInstance().SetPartyMembers(new List<long>
			{
				// 変更前の編成を保存
				_party.GetCharacter(0) != null ? _party.GetCharacter(0).heroIndex : 0,
				_party.GetCharacter(1) != null ? _party.GetCharacter(1).heroIndex : 0,
				_party.GetCharacter(2) != null ? _party.GetCharacter(2).heroIndex : 0,
				_party.GetCharacter(3) != null ? _party.GetCharacter(3).heroIndex : 0
			});
			PartyDataBridge.GetInstance().SelectCharacter(index);
			if (OnWentToEditParty != null) OnWentToEditParty();
		}
	}
	/// <summary>
	/// 魔書編成画面に遷移
	/// </summary>
	/// <param name="index">Index.</param>
	public void EditPartyRewriter(int index)
	{
		// Checked here too, because this method is also called directly.
		if(_partyEditEnabled == false) return;

			PartyDataBridge.GetInstance().SetPartyInfo( _allCharacters , this);
		
			PartyDataBridge.GetInstance().SetPartyMembers(new List<long>
			{
				// 変更前の編成を保存
				_party.GetCharacter(0) != null ? _party.GetCharacter(0).heroIndex : 0,
				_party.GetCharacter(1) != null ? _party.GetCharacter(1).heroIndex : 0,
				_party.GetCharacter(2) != null ? _party.GetCharacter(2).heroIndex : 0,
				_party.GetCharacter(3) != null ? _party.GetCharacter(3).heroIndex : 0
			});
			PartyDataBridge.GetInstance().SelectCharacter(index);
			if (OnWentToEditPartyRewriter != null) OnWentToEditPartyRewriter();

	}
	public void SwitchedPartyInfo(bool isToRevenant) {
				if (OnSwitchedPartyInfo != null) OnSwitchedPartyInfo(isToRevenant);
	}
	//---------------------------------------------------------------------------
	// check.

	public bool IsGameOver()
	{
		// Game over is decided only by wipe-out.
		if(IsWipedOut()) return true;
		
		return false;
	}


	/// <summary>
	/// ダイスを振るのに必要な残りのダイスがあるかのチェック
	/// </summary>
	public bool HasRemainingDiceRollNum() {

		// Reads the dice count from MetaDataManager for the current battle id, not from
		// _remainedMoveCount.
		var greatBattleId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
		var diceCount = MetaDataManager.GetInstance().GetDiceCount(greatBattleId);

		return diceCount > 0;
	}
	/// <summary>
	/// 現実勢力が全滅しているか
	/// </summary>
	/// <returns><c>true</c> if this instance is wiped out; otherwise, <c>false</c>.</returns>
	public bool IsWipedOut()
	{
		// Stays true only if every character has life and lifeCnt both at 0 or below; an empty
		// list returns true.
		var res = true;
		foreach(var ch in _allCharacters)
		{
			if(ch.life > 0 || ch.lifeCnt > 0)
			{
				res = false;
			}
		}
		return res;
	}
	
	public bool IsRewriterSetRevenant()
	{
		return _party.IsRewriterSetRevenant();
	}

	public bool IsRevenantSetRewriter()
	{
		return _party.IstRevenantSetRewriter();
	}

	public bool ExistLivingRevenant()
	{
		return _party.ExistLivingRevenant();
	}

	public void GainLife(float value)
	{
		_party.GainLifebyRate(value);
	}

	public void ReduceLife(float value)
	{
		_party.ReduceLifebyRate(value);
	}

	/// <summary>
	/// Revives up to count KO'd party characters, in slot order.
	/// </summary>
	public void Resurrection(int count)
	{
		// With count 1 and slots 1 and 3 dead, only slot 1 is revived; a count of 0 or less
		// revives nothing.
		for (int i = 0; i < 4 && count > 0; ++i)
		{
			var character = _party.GetCharacter(i);
			if (character != null && character.isDead)
			{
				character.Resurrection();
				--count;
			}
		}
	}

	//--------------------------------------------------------------------
	// buffs.

	public void ResetAllBuff()
	{
		// _obtainedTreasures is not cleared here.
		_enemyParameterBuff = 0f;
		_rushBuff = false;
		_treasureMultiplyBuff = 0;
		_forbiddenAttributes.Clear();
	}

	public void AddEnemyParameterBuff(float odds)
	{
		// Additive: 0.1 added twice gives 0.2.
		_enemyParameterBuff += odds;
	}

	public void AddRushBuff()
	{
		_rushBuff = true;
	}

	public void AddTreasureMultiplyBuff(int value)
	{
		_treasureMultiplyBuff += value;
	}

	public void ForbidCharacters(PlayerPartyCharacter.Attribute attribute)
	{
		if (!_forbiddenAttributes.Contains(attribute))
		{
			_forbiddenAttributes.Add(attribute);
		}
	}

	public List<Treasure> GetObtainedTreasures()
	{
		// Returns the field itself, so changes a caller makes to the list change the player's
		// list.
		return _obtainedTreasures;
	}

	//--------------------------------------------------------------------
	// actions.

	public void GainLifebyRate(float rate)
	{
		_party.GainLifebyRate(rate);
	}

	public void ReduceLifebyRate(float rate)
	{
		_party.ReduceLifebyRate(rate);
	}

	public void InstantFocus()
	{
		// Needs a current square, since x and y read it; duration 0 here against 3.5 in Focus.
		ViewManager.GetInstance().FocusPoint(new UnityEngine.Vector2(-x + FocusedPointOffsetX ,-y + FocusedPointOffsetY), 0);
	}

	public void Focus(Action callback = null)
	{
		ViewManager.GetInstance().FocusPoint(new UnityEngine.Vector2(-x + FocusedPointOffsetX, -y + FocusedPointOffsetY), 3.5f, callback);
	}

	public void Zoom()
	{
		ViewManager.GetInstance().ZoomPoint(new UnityEngine.Vector2(-x, -y), 0.4f);
	}

	//---------------------------------------------------------------------
	// getters.

	public int GetPlayerId()
	{
		return _playerId;
	}

	public int GetLeaderRewriterId()
	{
		// Read from MetaDataManager on each call, not stored.
		return (int)MetaDataManager.GetInstance().GetPartyRewriterIds()[0];
	}

	public int GetPlayerWeaponId()
	{
		return _playerWeaponId;
	}

	public string GetModelName()
	{
		return _playerModelName;
	}

	public PlayerParty GetParty() 
	{
		return _party;
	}

	/// <summary>
	/// Gets the character by id.
	/// </summary>
	/// <returns>The character by index.</returns>
	public PlayerPartyCharacter GetCharacterByHeroIndex(long heroIndex)
	{
		// The first match wins; null when none matches.
		foreach (var character in _allCharacters)
		{
			if (character.heroIndex == heroIndex) return character;
		}

		return null;
	}

	public PlayerPartyCharacter GetCharacterById(int id)
	{
		foreach (var character in _allCharacters)
		{
			if (character.id == id) return character;
		}

		return null;
	}

	//---------------------------------------------------------------------------
	// square ref.

	public bool HasBranch()
	{
		// A branch is pending only while the square has one that is not yet selected.
		return _currentSquare.HasBranch() && !_currentSquare.IsSelectedBranch();
	}

	public bool HasEnemy()
	{
		// Like HasTreasure, HasEvent and HasDice, reports false once the square has been stepped
		// on.
		return _currentSquare.enemyId != 0 && !_currentSquare.IsStepped();
	}

	public bool HasTreasure()
	{
		return _currentSquare.treasureId != 0 && !_currentSquare.IsStepped();
	}

	public bool HasEvent()
	{
		return _currentSquare.eventId != 0 && !_currentSquare.IsStepped();
	}

	public bool HasDice()
	{
		return _currentSquare.diceNum > 0 && !_currentSquare.IsStepped();
	}

	public bool IsGoal()
	{
		// The goal is the square with no next square.
		return !_currentSquare.HasNext();
	}

	public bool IsForceStop()
	{
		return _currentSquare.isForceStop;
	}

	public int GetNextCount()
	{
		return _currentSquare.GetNextAll().Count;
	}

	//--------------------------------------------------------------------
	// battle level.

	public int GetBattleLevel()
	{
		return _battleLevel;
	}

	public bool HasTokenEvent()
	{
		// Same condition as HasEvent, narrowed to events whose type is "TokenGrant".
		if(_currentSquare.eventId != 0 && !_currentSquare.IsStepped()) {
			var m = DataManager.greatBattle.GetEvent(_currentSquare.eventId);
			return m.type == "TokenGrant";
		} else {
			return false;
		}
	}

	public float GetTokenSpecialRate(bool isTreasure) {

		float rate = 0f;
	 	// Sums the token-up effect over all characters and, for treasures, adds the party rate;
	 	// 0.1 plus a party rate of 0.2 returns 1.3.
	 	foreach(var chara in this._allCharacters) {

			 rate += chara.GetSpecialEffectTokenUp(AbilitySkillType.GreateBattleTokenUp);
		 }

		 if(isTreasure) {
			 rate += _party.GetTokenSpecialRate();
		 }

		 return 1 + rate;
	}

	public void SetBattleLevel(int battleLevel)
	{
		_battleLevel = battleLevel;
		if (OnBattleLevelUpdated != null) OnBattleLevelUpdated();
	}

	//各マップの上限Lvになっているか.
	public bool IsMaxBattleLevel()
	{
		int diff = MetaDataManager.GetInstance().GetCurrentDifficulty();
		var difficulty = DataManager.greatBattle.GetDifficultyInfo(MetaDataManager.GetInstance().GetCurrentGreatBattleId(), diff);
		// Without difficulty data the level never counts as maxed.
		if (difficulty == null)
		{
			return false;
		}

		return (_battleLevel >= difficulty.battle_lv_max);
	}

	/// <summary>
	/// Sets the token.
	/// </summary>
	/// <param name="token">Token.</param>
	public void SetToken(int token) {

		this._token = token;
		if(this.OnTokenUpdated != null) {
			this.OnTokenUpdated();
		}
	}

	/// <summary>
	/// Gets the token.
	/// </summary>
	/// <returns>The token.</returns>
	public int GetToken() {

		return this._token;
	}

	/// <summary>
	/// Sets the real token.
	/// </summary>
	/// <param name="token">Token.</param>
	public void SetRealToken(int token) {

		this._realToken = token;
	}

	/// <summary>
	/// Gets the real token.
	/// </summary>
	/// <returns>本当のトークン</returns>
	public int GetRealToken() {

		return this._realToken;
	}

	//--------------------------------------------------------------------
	// square action.

	public void Pass()
	{
		// Pass, Return, SelectBranch and UnSelectBranch do nothing when no square is current.
		if (_currentSquare == null) return;
		_currentSquare.Pass();
	}

	public void Return()
	{
		if (_currentSquare == null) return;
		_currentSquare.Return();
	}

	public void SelectBranch(int index)
	{
		if (_currentSquare == null) return;
		_currentSquare.SelectBranch(index);
	}

	public void UnSelectBranch()
	{
		if (_currentSquare == null) return;
		_currentSquare.UnSelectBranch();
	}

	public bool IsSelectedBranch()
	{
		if (_currentSquare != null)
		{
			return _currentSquare.IsSelectedBranch();
		}
		return false ;
	}


	//--------------------------------------------------------------------
	// variable getters.

	public float x { get { return _currentSquare.x; } }

	public float y { get { return _currentSquare.y; } }

	public float nextX { get { return _currentSquare.GetNext().x; } }

	public float nextY { get { return _currentSquare.GetNext().y; } }

	/// <summary>
	/// Peek throws InvalidOperationException when the stack is empty.
	/// </summary>
	public float prevX { get { return _stoppedSquareStack.Peek().x; } }

	public float prevY { get { return _stoppedSquareStack.Peek().y; } }

	public int remainedMoveCount { get { return _remainedMoveCount; } }

	public Square square { get { return _currentSquare; } }

	// リタイアを禁止する制御
	public bool retireEnabled {
		get {
			return this._retireEnabled;
		}
		set {
			this._retireEnabled = value;
		}
	}

	// パーティ編集を禁止する制御
	public bool partyEditEnabled {		
		set {
			this._partyEditEnabled = value;
		}
		get {
			return this._partyEditEnabled;
		}
	}
	//-------------------------------------------------------------------
	// restore.

	/// <summary>
	/// Restore stopped square stack.
	/// </summary>
	/// <param name="passedSquares">Passed squares.</param>
	public void RestoreStoppedSquareStack(List<Square> passedSquares)
	{
		// Pushing in list order leaves the last element on top, so for [A, B, C] GoBack pops C
		// first.
		_stoppedSquareStack.Clear();
		for (int i = 0, n = passedSquares.Count; i < n; ++i)
		{
			_stoppedSquareStack.Push(passedSquares[i]);
		}
	}

}

}
