/*
 * Builds the player's battle party, spawns it and manages it during the battle. CreateBattleParam
 * fills four index-aligned lists from the saved party deck, pairing each hero BattleParam with a
 * live BattleParam built from it, and adds a helper hero from the selected helper.
 * RequestAssetBundle loads their models, textures and voices, and GenerateParty then creates the
 * characters, registers them with CharacterManager, applies party abilities and places them
 * through AppearBattleStart. When the GreatBattle transition reports a battle, slot data, hero
 * survival and HP come from its bridge. The remaining methods work on the spawned players held by
 * CharacterManager: auto-play, wave healing, cool-time resets, lane choice on re-entry and
 * experience bonus ranking.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerManager : SingletonMonoBehaviour<PlayerManager>
{
    private List<BattleParam> _lives = new List<BattleParam>();
    private List<BattleParam> _heros = new List<BattleParam>();
    private List<CharaInfo> _liveInfos = new List<CharaInfo>();
    private List<CardInfo> _heroInfos = new List<CardInfo>();

    /// <summary>
    /// Running counter that gives each spawned character a distinct _index; nothing in this class
    /// resets it, and GetExpBonus relies on those values being unique.
    /// </summary>
    private int _idx = 0;

    private BattleParam _helper = null;
    private FriendInfo _helperInfo = null;

    private bool _autoPlay = false;

    public CharaBehavior LastHit;

    /// <summary>
    /// Orders characters ascending by contribution: dead ones first, then lower _battlePoint, then
    /// later _battlePointTime, then higher _index, so the strongest contributor ends up last. Two
    /// dead characters compare as equal.
    /// </summary>
    private class CompareList : IComparer<CharaBehavior>
    {
        public int Compare( CharaBehavior x, CharaBehavior y )
        {
            if ( !x.IsAlive() || !y.IsAlive() )
            {
                return x.IsAlive().CompareTo( y.IsAlive() );
            }
            if ( x._battlePoint != y._battlePoint )
            {
                return x._battlePoint.CompareTo( y._battlePoint );
            }
            if ( x._battlePointTime != y._battlePointTime )
            {
                return y._battlePointTime.CompareTo( x._battlePointTime );
            }
            return y._index.CompareTo( x._index );
        }
    }

    /// <summary>
    /// Builds a new list on each call, in the order lives, heroes, helper.
    /// </summary>
    public List<BattleParam> PlayerParams
    {
        get {
            List<BattleParam> list = new List<BattleParam>();
            list.AddRange( _lives );
            list.AddRange( _heros );

            if ( _helper != null )
            {
                list.Add( _helper );
            }

            return list;
        }
    }

    public void CreateBattleParam()
    {
        // During a tutorial the lists are left as SetTutorialPlayer and SetTutorialHelper filled
        // them.
        if ( BattleTutorialManager.Instance.IsTutorial )
        {
            return;
        }

        _lives.Clear();
        _heros.Clear();

        _liveInfos.Clear();
        _heroInfos.Clear();
        _helper = null;
        _helperInfo = null;

        int index = MapLocalSave.GetBattlePartyIndex();

        PartyDeck.DeckStatus deckStatus = DataManager.user.player.deck.getDeckStatus( index );

        // If no deck status exists for the saved index, everything stays cleared, including the
        // helper.
        if ( deckStatus != null )
        {
            for ( int i = 0; i < deckStatus.party.Length; ++i )
            {
                if ( deckStatus.party[i] == null )
                {
                    continue;
                }

                long deckLiveIdx = deckStatus.party[i].live;
                long deckHeroIdx = deckStatus.party[i].hero;

                CharaInfo charaInfo = DataManager.user.player.GetCharaInfoByIndex( deckLiveIdx );
                CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex( deckHeroIdx );

                if ( GreatBattle.TransitionManager.GetInstance().isBattle )
                {
                    GreatBattle.BattleManagerBridge bridge = GreatBattle.BattleManagerBridge.GetInstance();

                    // In this mode the bridge's slot data replace the deck's, and a hero the
                    // bridge reports as dead drops the whole slot.
                    charaInfo = bridge.GetCharaInfoAt( i );
                    cardInfo = bridge.GetCardInfoAt( i );

                    if ( cardInfo != null )
                    {
                        // 死亡しているキャラは召喚できないため追加しない
                        if ( !bridge.IsHeroAlive( cardInfo.idx ) )
                        {
                            continue;
                        }
                    }
                }

                // A slot is kept only with both infos, so the four lists grow together.
                if ( charaInfo == null || cardInfo == null )
                {
                    continue;
                }

                // The hero is built first because CreateLive takes it as an argument.
                BattleParam heroParam = new BattleParam();
                heroParam.CreateHero( charaInfo, cardInfo, false );
                _heros.Add( heroParam );
                _heroInfos.Add( cardInfo );

                BattleParam livesParam = new BattleParam();
                livesParam.CreateLive( charaInfo, cardInfo, heroParam );
                _lives.Add( livesParam );
                _liveInfos.Add( charaInfo );
            }

            // The helper is read only when the deck exists, and its hero is built without
            // character info.
            _helperInfo = DataManager.battle.selectedHelper;

            if ( _helperInfo != null )
            {
                CardInfo heplerInfo = _helperInfo.hero;
                if ( heplerInfo != null )
                {
                    BattleParam heplerParam = new BattleParam();
                    heplerParam.CreateHero( null, heplerInfo, false );
                    _helper = heplerParam;
                }
            }
        }
    }

    public void RequestAssetBundle()
    {
        // These three prefabs are requested on every call, whatever the party holds.
        CharacterFactory.LoadObject( typeof( GameObject ), "Bundle/Prefab", "be_pike_h" );
        CharacterFactory.LoadObject( typeof( GameObject ), "Bundle/Prefab", "be_pike_b" );
        CharacterFactory.LoadObject( typeof( GameObject ), "Bundle/Prefab", "be_pike_k" );

        foreach ( BattleParam param in _lives )
        {
            CharacterFactory.LoadCharacter( param, CharaType.Player );
            TextureManager.LoadPartyCharaFace( TextureManager.GetPartyCharaFaceFileName( param.cid ) );
            TextureManager.LoadPartyCharaStand( TextureManager.GetPartyCharaStandFileName( param.cid ) );
        }

        foreach ( BattleParam param in _heros )
        {
            CharacterFactory.LoadCharacter( param, CharaType.Player );
            TextureManager.LoadPartyCharaFace( TextureManager.GetPartyCharaFaceFileName( param.cid ) );
            TextureManager.LoadPartyCharaStand( TextureManager.GetPartyCharaStandFileName( param.cid ) );
        }

        if ( _helper != null )
        {
            CharacterFactory.LoadCharacter( _helper, CharaType.Player );
            TextureManager.LoadPartyCharaFace( TextureManager.GetPartyCharaFaceFileName( _helper.cid ) );
            TextureManager.LoadPartyCharaStand( TextureManager.GetPartyCharaStandFileName( _helper.cid ) );
        }

        Sound.Voice.LoadVoice( 100 );
    }

    public bool IsAutoPlay()
    {
        return _autoPlay;
    }

    /// <summary>
    /// Pushes the flag to players already spawned; GenerateParty copies it to ones created later.
    /// </summary>
    public void SetAutoPlay( bool flag )
    {
        _autoPlay = flag;
        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
        foreach ( CharaBehavior player in players )
        {
            player._autoPlay = _autoPlay;
        }
    }

    public void GenerateParty()
    {
        int heroIdx = 0;

        // heroIdx counts created slots and picks the matching live and hero params; each character
        // is parented under the battle character group and numbered from _idx.
        for ( int i = 0; i < _lives.Count; ++i )
        {
            CharaInfo charaInfo = _liveInfos[i];
            CardInfo cardInfo = _heroInfos[i];
            if ( charaInfo == null || cardInfo == null )
            {
                continue;
            }

            BattleParam livesParam = _lives[heroIdx];
            BattleParam heroParam = _heros[heroIdx];
            heroIdx += 1;

            GameObject playerObj = CharacterFactory.CreateCharacter( CharaType.Player, livesParam, heroParam, "Live #" + _idx, 0, 0 );
            playerObj.transform.parent = BattleManager.Instance.Group_Chara;
            CharaBehavior player = playerObj.GetComponent<CharaBehavior>();
            player._index = _idx;
            player._autoPlay = _autoPlay;
            this._idx++;

            CharacterManager.Instance.AddPlayer( player );
        }

        //ヘルパー分のオブジェクト生成
        if ( _helper != null )
        {
            // The helper has no live param, its body collider is disabled and it starts at its
            // default position. It is registered and then set inactive, and AppearBattleStart
            // skips players that are not active.
            GameObject helperObj = CharacterFactory.CreateCharacter( CharaType.Player, null, _helper, "Helper", 0, 0 );
            helperObj.transform.parent = BattleManager.Instance.Group_Chara;
            CharaBehavior helper = helperObj.GetComponent<CharaBehavior>();
            helper._index = _idx;
            helper._autoPlay = _autoPlay;
            helper._bodyTransform.GetComponent<Collider>().enabled = false;

            Vector3 pos = helper.GetHelperDefaultPos();
            helper._startPos = pos;
            helper._transform.position = pos;
            helper.RequestMoveTarget( pos, MoveReqType.Target );
            helper._material.InitDirection( CharaType.Player, true );

            this._idx++;

            CharacterManager.Instance.AddPlayer( helper );
            helper.SetActive( false );
        }

        // CalcPartyAbility runs after every player, helper included, is registered, and it refills
        // HP.
        CalcPartyAbility();

        // Bridge HP is applied after CalcPartyAbility so it overrides the refill to full HP.
        if( GreatBattle.TransitionManager.GetInstance().isBattle )
        {
            GreatBattle.BattleManagerBridge bridge = GreatBattle.BattleManagerBridge.GetInstance();

            List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

            for( int i = 0, iend = players.Count; i < iend; ++i )
            {
                // HP設定
                bridge.SetHeroHp( players[i] );
            }
        }
        AppearBattleStart();
    }

    public CharaBehavior GetHelper()
    {
        if ( _helper != null )
        {
            // Looks the helper up by its summon flag rather than by param reference as IsHelper
            // does.
            return CharacterManager.Instance.GetPlayers().FirstOrDefault( player => player.IsHelperSummon );
        }

        return null;
    }
    public bool IsHelper( CharaBehavior chara )
    {
        // Reference comparison with the helper param built in CreateBattleParam or
        // SetTutorialHelper.
        return chara._param == _helper;
    }

    public bool IsFriend()
    {
        return _helperInfo != null && _helperInfo.helperType == FriendInfo.HelperType.Friend;
    }
    
    private void CalcPartyAbility()
    {
        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();
        foreach ( CharaBehavior player in players )
        {
            // Each player's state is reset and HP set to maximum before the party-wide abilities
            // are calculated.
            player.ResetState( true );
            player._param.hp = player._param.hpMax;
        }

        abSummonMax.CalcParty();
        abSummonAdd.CalcParty();
        abSummonTimeBoost.CalcParty();
        abSummonTimeAdd.CalcParty();
        abSummonCostDown.CalcParty();
        abRouletteSpeed.CalcParty();
    }

    public void Continue()
    {
        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

        foreach ( CharaBehavior player in players )
        {
            player.ContinuePlayer();

            // The helper is set inactive again and its summon state reinitialised after a
            // continue.
            if ( player.IsHelperSummon )
            {
                player.SetActive( false );
                player.InitializeSummon();
            }
        }
    }

    public void AppearBattleStart( bool isBack = false, bool isCheckEnemy = false )
    {
        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

        List<int> usedLineL = new List<int>();
        List<int> usedLineR = new List<int>();

        for ( int i = 0; i < players.Count; i++ )
        {
            CharaBehavior player = players[i];

            if ( !player.IsActive() )
            {
                continue;
            }
            
            // Shooters stand in column 7, everyone else in column 6.
            int charaX;

            if ( player._param.jobType == JobType.Shooter )
            {
                charaX = 7;
            }
            else
            {
                charaX = 6;
            }

            // The first four list positions take rows 3 down to 0; the row is recorded in
            // usedLineR for column 6 and usedLineL for shooters. Position i counts inactive
            // players too.
            int charaZ;

            // 立ち位置
            if ( i < 4 )
            {
                charaZ = 3 - i;

                if ( charaX == 6 )
                {
                    usedLineR.Add( charaZ );
                }
                else
                {
                    usedLineL.Add( charaZ );
                }
            }
            else
            {
                // Later players share a row with an earlier one of the other type: a non-shooter
                // takes the first shooter's row in column 6, or without shooters goes to column 7
                // on the first non-shooter's row; a shooter takes the first non-shooter's row in
                // column 7, or else column 6 on the first shooter's row. With four non-shooters in
                // rows 3 to 0, a fifth player who is a shooter stands at column 7, row 3.
                if ( charaX == 6 && usedLineL.Count > 0 )
                {
                    charaZ = usedLineL[0];
                }
                else if ( charaX == 6 )
                {
                    charaX += 1;
                    charaZ = usedLineR[0];
                }
                else if ( usedLineR.Count > 0 )
                {
                    charaZ = usedLineR[0];
                }
                else
                {
                    charaX -= 1;
                    charaZ = usedLineL[0];
                }
            }
            
            Vector3 pos = GroundManager.GetPos( charaX, charaZ );

            SetCharaAppear( player, pos, isBack, isCheckEnemy );
        }
    }

    public void AppearRight( CharaBehavior chara, bool isResurrect )
    {
        Vector3 pos = GetEmptyLine( chara );
        SetCharaAppear( chara, pos, false, false, isResurrect );
    }

    /// <summary>
    /// Lane array index 0 is row 3 and index 3 is row 0, so rows are tried from 3 downwards. Rows
    /// held by any other player who can act are marked taken, with the row clamped into 0..3. The
    /// first free row is returned in column 7; if all four are taken the result stays column 7, row
    /// 0. Example: acting players on rows 3 and 2 leave row 1 as the answer.
    /// </summary>
    private Vector3 GetEmptyLine( CharaBehavior chara )
    {
        //足軽後衛が配置するレーンを優先度順に並べる
        bool[] distributionLine = new bool[] { true, true, true, true };

        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

        //現在足軽後衛以外のプレイヤーが立っているポジションをfalse、それ以外の空いているポジションはtrueの状態にする
        for ( int i = 0; i < players.Count; ++i )
        {
            CharaBehavior player = players[i];

            if ( chara == player )
            {
                continue;
            }

            if ( player.CanAction() )
            {
                int pz = Mathf.Clamp( 3 - player.GroundZ(), 0, 3 );

                distributionLine[pz] = false;
            }
        }

        int px = 7;
        Vector3 pos = GroundManager.GetPos( px, 0 );

        for ( int i = 0; i < distributionLine.Length; ++i )
        {
            if ( distributionLine[i] )
            {
                int pz = 3 - i;

                pos = GroundManager.GetPos( px, pz );
                break;
            }
        }

        return pos;
    }

    /// <summary>
    /// Dead characters are not placed. Start position, current position and move target are all set
    /// to the same point before the exAppear state is set; that state is initialised only if the
    /// cast succeeds.
    /// </summary>
    private void SetCharaAppear( CharaBehavior chara, Vector3 pos, bool isBack = false, bool isCheckEnemy = false, bool isResurrect = false )
    {
        if ( !chara.IsAlive() )
        {
            return;
        }

        chara._startPos = pos;
        chara._transform.position = pos;
        chara.RequestMoveTarget( pos, MoveReqType.Target );
        chara._material.InitDirection( CharaType.Player, true );

        exAppear exApp = chara.SetExBehaviorState( BehaviorState.exAppear ) as exAppear;

        if ( exApp != null )
        {
            exApp.Initialize( isBack, isCheckEnemy, isResurrect );
        }

        chara.UpdateStatusGauge();
    }

    /// <summary>
    /// Base heal is 20% of max HP when the WaveHeal setting is on, else 0. Every acting player's
    /// WaveHealUp values are summed into one bonus, scaled by HealRate and added for the whole
    /// party. Example: two players with 0.1 each, HealRate 1 and WaveHeal on give 0.4, so hpMax
    /// 1000 heals 400, or 200 for a player whose ChangeHealRate third value is 0.5.
    /// </summary>
    public void ExecWaveBonus()
    {
        float healRate = 0.2f;

        float bonus = 0.0f;

        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

        foreach ( CharaBehavior player in players )
        {
            if ( player.CanAction() )
            {
                List<AbilityEffect> waveHealUp = player._ability.GetAbilityList( AbilitySkillType.WaveHealUp );

                if ( waveHealUp != null )
                {
                    foreach ( AbilityEffect effect in waveHealUp )
                    {
                        bonus += effect._param.GetFloat( 0 );
                    }
                }
            }
        }

        if ( !BattleSettingManager.Instance.WaveHeal )
        {
            healRate = 0.0f;
        }

        bonus *= BattleSettingManager.Instance.HealRate;
        healRate += bonus;

        if ( healRate > 0.0f )
        {
            foreach ( CharaBehavior player in players )
            {
                if ( player.CanAction() )
                {
                    int healValue = Mathf.FloorToInt( player._param.hpMax * healRate );

                    AbilityEffect changeHealRate = player._ability.GetAbility( AbilitySkillType.ChangeHealRate );

                    if ( changeHealRate != null )
                    {
                        healValue = Mathf.FloorToInt( healValue * changeHealRate._param.GetFloat( 2 ) );
                    }

                    player.Heal( healValue, 0, null, 0 );

                    // The heal status text is shown only when the floored amount is positive.
                    if ( healValue > 0 )
                    {
                        player._statusGauge.SetStatusText( CharaStatus.StatusType.Heal, CharaStatus.StatusType.None );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Zeroes each player's next attack time and the cool time of every attack-type ability backed
    /// by abAttack.
    /// </summary>
    public void ClearCoolTime()
    {
        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

        foreach ( CharaBehavior player in players )
        {
            player._nextAttackTime = 0.0f;

            foreach( AbilityEffect effect in player._ability.Effects )
            {
                if( effect._param.ability_effect_type.IsAttack() )
                {
                    abAttack attack = effect._ability as abAttack;
                    if ( attack != null )
                    {
                        attack.CoolTime = 0.0f;
                    }
                }
            }
        }
    }

    public CharaBehavior GetMVP()
    {
        // LastHit is a public field that nothing in this class assigns.
        return LastHit;
    }

    /// <summary>
    /// Excludes the helper, ranks a sorted copy with CompareList and gives sorted position j the
    /// value j + 6 - count, then maps values back to CharacterManager's order by matching _index.
    /// With four players the ranks give 2, 3, 4 and 5, the top contributor getting 5.
    /// </summary>
    public int[] GetExpBonus()
    {
        List<CharaBehavior> players = CharacterManager.Instance.GetPlayers();

        // ヘルパー除外
        List<CharaBehavior> userCharaBehaviors = players.Where( a => !a.IsHelperSummon ).ToList();

        // 戦った順番にCharaBehaviorを並び変えて先頭から経験値を与える
        List<CharaBehavior> sortCharaBehaviors = new List<CharaBehavior>( userCharaBehaviors );
        CompareList compareList = new CompareList();
        sortCharaBehaviors.Sort( compareList );

        int num = sortCharaBehaviors.Count;
        int[] aadd = new int[num];
        int add = 6 - num;
        for ( int i = 0; i < num; ++i )
        {
            aadd[i] = i + add;
        }

        int[] aret = new int[num];
        for ( int i = 0; i < num; ++i )
        {
            for ( int j = 0; j < num; j++ )
            {
                if ( userCharaBehaviors[i]._index == sortCharaBehaviors[j]._index )
                {
                    aret[i] = aadd[j];
                }
            }
        }

        return aret;
    }

    /// <summary>
    /// Sums base attack of party heroes only; lives and the helper are not counted.
    /// </summary>
    public int GetPartyAttack()
    {
        int atk = 0;

        foreach( BattleParam param in _heros )
        {
            atk += param.baseAtk;
        }

        return atk;
    }

    /// <summary>
    /// Appends one slot in the same order as CreateBattleParam and clears nothing, so repeated
    /// calls build up the tutorial party.
    /// </summary>
    public void SetTutorialPlayer( CharaInfo chara, CardInfo card )
    {
        if ( chara == null || card == null )
        {
            return;
        }

        BattleParam heroParam = new BattleParam();
        heroParam.CreateHero( chara, card, false );
        _heros.Add( heroParam );
        _heroInfos.Add( card );

        BattleParam livesParam = new BattleParam();
        livesParam.CreateLive( chara, card, heroParam );
        _lives.Add( livesParam );
        _liveInfos.Add( chara );
    }

    /// <summary>
    /// A null helper or one without a hero replaces the info but leaves any previous _helper param
    /// in place.
    /// </summary>
    public void SetTutorialHelper( FriendInfo helper )
    {
        _helperInfo = helper;
        if ( _helperInfo != null )
        {
            CardInfo heplerInfo = _helperInfo.hero;
            if ( heplerInfo != null )
            {
                BattleParam heplerParam = new BattleParam();
                heplerParam.CreateHero( null, heplerInfo, false );
                _helper = heplerParam;
            }
        }
    }
}
