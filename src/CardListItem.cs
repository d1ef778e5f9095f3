/*
 * Drives one card cell in a card or party list. SetCardInfo, reached from Initialize or Refresh,
 * stores a member's data, resets the cell's overlays and fills in the frame, name, level, cost,
 * weapon, ability icons and HP/ATK, then starts a coroutine that retries each frame until the card
 * texture is applied. The owning list then layers display modes on top: matching rate, HP/ATK
 * differences, sale or potential panels, cover tweens, and selection states that also decide
 * whether a short click is reported. Awake registers UIEventTrigger callbacks that record the
 * press, the owner must call UpdateOutside every frame to advance the hold timer, and outcomes
 * reach the owner object through SendMessage as click, long-touch or recover messages. The weapon
 * icon, sale info and select-state widgets are created from Resources prefabs on first use, reused
 * for later cards, and destroyed in OnDestroy.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// リストに表示する１枚のカード用スクリプト
/// </summary>
public class CardListItem : MonoBehaviour
{
	/// <summary>
	/// SetCardTex loads the card texture only while this object is itself active.
	/// </summary>
	public  GameObject	_objRevenantList;
	public  GameObject	_objLevel;                  // Lv
	public  GameObject	_objStatus;                 // 状態表示
	public  GameObject	_objCost;
	public  GameObject	_objAbility;
	public  GameObject	_objCampaign;
	public  GameObject	_objMatch;
	public  GameObject	_objStory;
	/// <summary>
	/// Hidden while the potential panel is shown, because DispPotential toggles the two against
	/// each other.
	/// </summary>
	public  GameObject	_objHpAtk;
	public  GameObject	_objSpEffect;
	/// <summary>
	/// Parent objects under which prefabs are instantiated on first use: the select-state widget,
	/// the sale panel, the weapon icon and the potential panel.
	/// </summary>
	public  GameObject	_nullCardSelectState;
	public  GameObject	_nullSaleInfo;				// 売却価格情報
	public  GameObject	_nullDetail;				// 1枚での詳細情報
	public  GameObject	_nullAbilityInfo;
	public  GameObject	_nullWeapon;
	public  GameObject	_nullPotential;
	public  GameObject	_objLife;
	public  GameObject	_objLifeRecover;
	public  UnityEngine.Transform _transChara;

	/// <summary>
	/// Awake registers press, release and drag-out handlers on this trigger, and the click handler
	/// on the recover trigger.
	/// </summary>
	public UIEventTrigger _evTriggerRevenant;		// 赤枠の内部のイベントトリガー
	public UIEventTrigger _evTriggerRecover;		// 蘇生
	
	public  UITexture	_revenant;

	/// <summary>
	/// Initialize always re-enables this collider, and EnableCollider lets the list switch it off
	/// in between.
	/// </summary>
	public  Collider	_revenantCollider;
	public  UILabel		_revenantName;
	
	public  UILabel		_storyOpenLv;				// カード右上ストーリーの「LV解放」表示の数字
	
	public  UILabel		_levelNum;					// LV表示の数字
	public  UILabel		_deckNoTxt;					// 使っていない？
	public  UILabel		_costNumTxt;
	public  UILabel		_costStrTxt;
	public  UILabel		_hp;
	public  UILabel		_atk;
	public  UILabel		_matchRate;
	public  UILabel		_lifeTxt;
	
	public HpGauge		_hpGauge;
	
	/// <summary>
	/// Indexed by (int)AbilityType - 1, so slot 0 belongs to the AbilityType with value 1.
	/// AbilityIcon and GetAbilityIcon both rely on this mapping.
	/// </summary>
	public  UISprite[]	_ability;
	private WeaponIcon	_weaponIcon;
	public  UISprite	_frame;
	public  UISprite	_lockIcon;					// 鎖

	/// <summary>
	/// Each entry must carry a UITweener. SetCardNotActive drives all of them, while TweenFinished
	/// reads only the first.
	/// </summary>
	public  GameObject[] _objCover;					// 暗くするやつ
	
	private Transform		_myTrans;						// 自分自身の位置
	/// <summary>
	/// World position captured at press. IsTapValid compares the current position against it, so a
	/// list that scrolls under the finger cancels the tap.
	/// </summary>
	private Vector3			_startPos;
	
	/// <summary>
	/// Null when the cell is empty. Most getters and Disp methods check it before use.
	/// </summary>
	private PartyManager.MemberData	_memData;				// カードのパラメーター

	/// <summary>
	/// Name of the texture last requested. RevenantTexture compares against it so that refreshing
	/// the same card does not restart a load.
	/// </summary>
	private string		_revenantTexName;				// テクスチャ名

	/// <summary>
	/// Copied from the card info. It blocks multiple selection and decides whether DispLockStatus
	/// shows the chain icon.
	/// </summary>
	private bool		_bLocked;

	/// <summary>
	/// Handle of the running LoadHeroTanz loop; null when none is running. Only StopCoroutines
	/// clears it.
	/// </summary>
	private IEnumerator	_coLoadHero;

	private CardSaleInformation	_saleInfo;				// 売却ダイアログ
	private CardSelectState		_selectState;			// 選択ダイアログ
	private CardPotentialInformation	_potentialInfo;

	private int			_deckNo;						// 何個目の要素か
	private int			_memberIdx;						// パーティ内ポジション
	private long		_heroIdx;						// 遺物個別ID
	private int			_heroID;						// 遺物マスターデータのID
	/// <summary>
	/// Set to 99 when the hero master entry is missing or the card is not of type Chara.
	/// </summary>
	private int			_costVal;
	private bool		_bSelected;
	private bool		_bDisable;
	/// <summary>
	/// Base HP/ATK filled by GetHeroHPATK; the _final pair below holds the same values scaled by
	/// the matching rate.
	/// </summary>
	private int			_wepEffHp;
	private int			_wepEffAtk;
	private int			_finalHp;
	private int			_finalAtk;
	/// <summary>
	/// Owner that receives every SendMessage from this cell.
	/// </summary>
	private GameObject	_listPanel;

	private PartyManager _partyManager;

	/// <summary>
	/// Seconds since the press. Only UpdateOutside advances it, so without that per-frame call
	/// every release counts as a short click.
	/// </summary>
	private float		_tapCounter;
	private bool		_bTap;

	/// <summary>
	/// Gates only the short-click message. Long touch is sent regardless.
	/// </summary>
	private bool		_bClickEnable;					// 押下イベントの有効化フラグ
	/// <summary>
	/// SwitchSelected does nothing unless this is true.
	/// </summary>
	private bool		_bMultipleChoiceEnable;			// 複数選択モードへの遷移
	/// <summary>
	/// False when SalesDisable finds the card in a party. It stays true when no PartyManager is
	/// set.
	/// </summary>
	private bool		_bSellEnable;					// 売却可能

	public int DeckNo { get { return _deckNo; }}
	public int MemberIdx { get { return _memberIdx; }}
	public long HeroIdx { get { return _heroIdx; }}
	public int HeroID { get { return _heroID; }}
	public int CostVal	{ get { return _costVal; }}
	/// <summary>
	/// All three price values read 0 until DispItemForSale(true) has created the sale panel.
	/// </summary>
	public int RmVal { get { return _saleInfo == null ? 0 : _saleInfo.RmVal; } }
	public int PtVal { get { return _saleInfo == null ? 0 : _saleInfo.PtVal; } }
	public int PriceVal { get { return _saleInfo == null ? 0 : _saleInfo.PriceVal; } }
	/// <summary>
	/// JobType.Max is returned as the marker for an empty cell.
	/// </summary>
	public JobType Job { get { return _memData == null ? JobType.Max : _memData.GetCardJob(); }}
	public bool IsSelected { get { return _bSelected; }}
	public bool IsDisable { get { return _bDisable; }}
	public int WepEffHp { get { return _wepEffHp; }}
	public int WepEffAtk { get { return _wepEffAtk; }}
	public int FinalHp { get { return _finalHp; }}
	public int FinalAtk { get { return _finalAtk; }}

	void Awake()
	{
		// Transform is cached once; the position helpers read it instead of calling
		// this.transform.
		_myTrans = this.transform;
		_memData = null;

	    _selectState 	= null;
		_bTap = false;
		_bClickEnable = true;
		_bDisable = false;
		_tapCounter = 0f;
		_revenantTexName = string.Empty;

		// Covers start hidden; SetCardNotActive activates them before playing their tweens.
		foreach( GameObject obj in _objCover )
		{
			obj.SetActive( false );
		}

		// Press starts tap timing and release resolves it into a click or long touch. Drag-out
		// cancels a pending tap so that scrolling the list does not become a click.
		_evTriggerRevenant.onPress.Add( new EventDelegate( EventPressRevenant ) );
		_evTriggerRevenant.onRelease.Add( new EventDelegate( EventReleaseRevenant ) );

		_evTriggerRevenant.onDragOut.Add( new EventDelegate( EventDragOutItem ) );

		_evTriggerRecover.onClick.Add( new EventDelegate( EventClickRecover ) );
		
	}
	
	//-------------------------------------------------------------
	// 初期化
	//-------------------------------------------------------------
	public void Initialize(PartyManager partyManager, GameObject owner, PartyManager.MemberData memberData, int deckNo = -1, bool bLoadTex = true)
	{
		_partyManager = partyManager;
		_listPanel	= owner;
		// Cleared here and overwritten by SetCardInfo, which also handles a null memberData as an
		// empty cell.
		_memData	= null;
	
		// Defaults to -1 when the caller passes no index.
		_deckNo 	= deckNo;

		// -1 marks "no card" for the IDs. RevenantTexture ignores ids <= 0, so no texture load
		// starts for these.
		_heroID 	= -1;
		_memberIdx 	= -1;
		_costVal 	= 0;
		_heroIdx 	= -1;

		_tapCounter = 0f;
		_bTap = false;
		_bDisable = false;

		SetCardInfo( memberData, bLoadTex );
		// Re-enabled because a reused cell may have had EnableCollider(false) applied earlier.
		_revenantCollider.enabled = true;
	}

	public void Refresh( PartyManager partyMgr, int deckNo, PartyManager.MemberData memData )
	{
		// Unlike Initialize, keeps the owner panel and tap state, and always loads the texture.
		_partyManager	= partyMgr;

		_deckNo			= deckNo;

		SetCardInfo( memData, true );
	}

	public void SetDisable( bool flag )
	{
		// Deactivates the whole object; IsDisable lets the list tell such cells apart.
		_bDisable = flag;
		this.gameObject.SetActive( !flag );
	}

	public void UpdateOutside()
	{
		//----------------------------------------------
		// ロングタップ処理
		//----------------------------------------------
		if ( _bTap )
		{
			// Movement beyond 0.1 world units since the press cancels the pending tap.
			if ( !IsTapValid() )
			{
				_bTap = false;
				_tapCounter = 0f;
			}
			else
			{
				// The counter is tested before it grows, so the message goes out on the first
				// frame after more than 0.5 s have accumulated.
				if ( _tapCounter > 0.5f && _bTap )
				{
					_listPanel.SendMessage( "RecvMsgLongTouchRevenant", this, SendMessageOptions.DontRequireReceiver );

					// Clearing the flag makes the long touch fire once. The later release then
					// sends nothing, because EventReleaseRevenant checks _bTap.
					_bTap = false;
				}
				_tapCounter += Time.deltaTime;
			}
		}
	}

	//-------------------------------------------------------------
	//
	// カードデータの設定
	//
	//-------------------------------------------------------------
	public void SetCardInfo( PartyManager.MemberData memberData, bool bLoad )
	{
		// 処理停止
		StopCoroutines();

		// Per-card flags are reset before the new card is applied, so state from the previous card
		// in this reused cell does not carry over.
		_bMultipleChoiceEnable	= false;
		_bSellEnable			= true;
		_bSelected				= false;
		_bLocked				= false;

		// Optional overlays start hidden. Callers turn them on again through the Disp and Set
		// methods after each SetCardInfo.
		_objCost.SetActive( false );
		_objAbility.SetActive( false );
		_objMatch.SetActive( false );
		_objCampaign.SetActive( false );
		_objStory.SetActive( false );
		_objLife.SetActive( false );
		_objLifeRecover.SetActive( false );
		// Restores the tint that SetCardColor may have greyed out for the previous card.
		_revenant.color = PartyConstants.kColorWhite;
		_lockIcon.gameObject.SetActive( false );
		
		// コストを０に
		_costVal = 0;

		//------------------------------------------------
		// 描画データが求まらなかったら
		//------------------------------------------------
		if ( memberData == null )
		{
			// パーティデータを木っ端微塵
			_memData		= null;
			// Empty cell: IDs go to -1 and the texture name is cleared, so the next real card
			// always triggers a fresh load.
			_memberIdx		= -1;
			_revenantTexName	= string.Empty;
			_heroID			= -1;
			_heroIdx		= -1;
			_revenantName.text	= string.Empty;
			_frame.gameObject.SetActive(false);
			_objLevel.SetActive(false);
			// Shows the blank card texture in place of a card image.
			PartyTextureUtil.Default( _revenant, TextureManager.GetBlankCardListItemTex(), null );
		}
		//------------------------------------------------
		// 入力が来たら
		//------------------------------------------------
		else
		{
			// 与えられたパーティデータで更新
			// ポジ位置を-1に
			_memData		= memberData;
			_memberIdx		= -1;

			// During party editing, the member's _bParamCalc flag is cleared before
			// RevenantInformation calls GetHeroHPATK.
			if ( GreatBattle.TransitionManager.GetInstance().isEditParty )
			{
				_memData._bParamCalc = false;
			}

			// Needs _memData to be non-null, which this branch guarantees.
			RevenantInformation();
			
			// 表示
			if ( bLoad )
			{
                // With bLoad false, the caller is expected to call SetCardTex later to start the
                // texture.
                SetCardTex(true);
			}
		}
	}
	
	//-------------------------------------------------------------
	// 遺物情報の設定
	//-------------------------------------------------------------
	private void RevenantInformation()
	{
		//----------------------------------------------
		// カードの情報
		//----------------------------------------------
		if ( _memData._cardInfo != null )
		{
			// Lv表示をオン
			_objLevel.SetActive(true);

			// カードマスターテーブルの番号をともにリセット
			_heroIdx 		= _memData._cardInfo.idx;
			// Turns the frame on and picks its sprite from rarity; see SetFrame.
			SetFrame( _memData._cardInfo.rarity );
			_heroID 		= _memData._cardInfo.ID;

			_revenantName.text = _memData._cardName;

			_bClickEnable = true;
			_bLocked		= _memData._cardInfo.locked;
			
			// 遺物だったら
			if ( _memData._cardInfo.type == CardType.Chara )
			{
				// 武器の情報を入れる
				if ( _weaponIcon == null )
				{
					// The weapon icon is created once under _nullWeapon and reused for every later
					// card shown in this cell.
					GameObject weaponObj = NGUITools.AddChild( _nullWeapon, LoadUtil.ResourcesLoad( "2D_WC/Prefab/Party/WeaponIcon" ) as GameObject );
					_weaponIcon = weaponObj.GetComponent<WeaponIcon>();
				}

				_weaponIcon.gameObject.SetActive( true );
				_weaponIcon.Initialize( null, _memData._cardInfo.primary_widx, _memData._cardInfo.main_weapon, true, true );
				_weaponIcon.SetTouchEnable( false );
				_weaponIcon.SetWidgetParam( 128, 128, 21 );

				// The hero master entry supplies both the ability list and the cost. When it is
				// missing, the ability icons are left untouched and the cost becomes 99.
				heroCharaParameter hero = DataManager.hero.get( _heroID );
				if ( hero != null )
				{
					AbilityIcon( _memData._cardInfo, hero );
				}
				
				_costVal 		= hero == null? 99 : hero.cost;

				// Level text is only produced for Chara cards; other types show "--".
				_levelNum.text = PartyLevelUtil.GetColoredStringLvNow( _memData._cardInfo );
			}
			// 遺物じゃなかったら
			else
			{
				_costVal = 99;
				_levelNum.text = "--";
				if ( _weaponIcon != null )
				{
					_weaponIcon.gameObject.SetActive( false );
				}
			}
			
			// 遺物の左下のコスト数値を設定する
			_costNumTxt.text = _costVal.ToString();

			// Decides sellability from whether the card index is in a party.
			SalesDisable( _memData._cardInfo.idx );
		}
		//----------------------------------------------
		// 無しだったら
		//----------------------------------------------
		else
		{
			// Member data exists but has no card info: the cell is cleared like an empty one, but
			// _memData is kept.
			PartyTextureUtil.Default( _revenant, TextureManager.GetBlankCardListItemTex(), null );

			// 各要素をオフ
			_objLevel.SetActive(false);
			_frame.gameObject.SetActive(false);
			
			_revenantName.text 	= string.Empty;
			_revenantTexName 	= string.Empty;
			
			_heroID 			= -1;
			_heroIdx 			= -1;

			// トグルオフ
			_objLevel.SetActive(false);
			
			// 武器情報リセット
			if ( _weaponIcon != null )
			{
				// Hides the existing weapon icon instead of destroying it, so the next card can
				// reuse it.
				_weaponIcon.Hide( true );
			}
		}

		// Fills both values by ref. A result of 0 is shown as a dash string instead of a number.
		_memData.GetHeroHPATK(ref _wepEffHp, ref _wepEffAtk);
		
		// HP表示					
		if(_wepEffHp == 0)
		{
			_hp.text = "------";
		}
		else
		{
			_hp.text = _wepEffHp.ToString();
		}

		// ATK表示			
		if(_wepEffAtk == 0)
		{
			_atk.text = "------";
		}
		else
		{
			_atk.text = _wepEffAtk.ToString();
		}

		SetSpEffectIcon();

		// In party editing, the battle status keyed by _heroIdx (-1 without card info) drives the
		// HP gauge and life display.
		if (GreatBattle.TransitionManager.GetInstance().isEditParty)
		{
			GreatBattle.PartyDataBridge.Status status = GreatBattle.PartyDataBridge.GetInstance().GetCharacterStatus(_heroIdx);
			if (status == null)
			{
				// No battle status: the gauge and both life widgets are hidden.
				_hpGauge.Hide(true);
				_objLife.SetActive(false);
				_objLifeRecover.SetActive(false);
			}
			else
			{
				int maxHp 	= status.maxHp;
				int hp 		= status.hp;

				int lifeCnt 		= status.lifeCnt;
				int lifeCntMax 		= status.lifeCntMax;

				// HPの残量
				_hpGauge.Refresh( hp, maxHp );
				_hpGauge.Hide( false );

				// 残機表示
				if ( lifeCnt <= 0 )
				{
					// 死亡
					_objLifeRecover.SetActive(true);
				}
				else
				{
					// 残機の残量
					_objLife.SetActive( (lifeCntMax > 1) && (lifeCnt > 1) );
					// Shows the lives beyond the current one. For example, lifeCnt 3 gives "×2",
					// and lifeCnt 1 hides the widget even though the text is still written.
					_lifeTxt.text 		= "×" + (lifeCnt - 1).ToString();
				}
			}
		}
		else
		{
			_hpGauge.Hide(true);
			
			// 残機
			_objLife.SetActive(false);

			// 死亡
			_objLifeRecover.SetActive(false);
		}
	}
	
	private void SetSpEffectIcon()
	{
		// Looks up the special-effect flag by the party sequence's event type and ID together with
		// this hero ID.
		bool exists = DataManager.ability.FindSpecialEffectInDispTime(SeqParty._EventType, SeqParty._EventID, _heroID);
		_objSpEffect.SetActive( exists );
	}

	//-------------------------------------------------------------
	// ストーリー解放条件
	//-------------------------------------------------------------
	public void SetStoryOpenCondition( CardListType type = CardListType.None )
	{
		// Resolves the card by its individual index; only Chara cards can show a story unlock.
		CardInfo card = DataManager.user.player.GetCardInfoByIndex(_heroIdx);
		if (card == null || card.type != CardType.Chara)
		{
			return;
		}

		if ( type == CardListType.Base )
		{
			// The Base list layout moves the story badge to a different corner position.
			_objStory.transform.localPosition = new Vector3( -90, 46, 0 );
		}

		int charaId = card.ID;
		{
			OwnedCard oc = DataManager.user.player.GetOwnedCard(charaId);
			if (oc == null)
			{
				return;
			}

			// The current level comes from the owned-card record for the character ID, not from
			// the card's own lv field.
			int iCurrentLv = oc.Lv;

			// Walks episodes, then their quests, then each quest's conditions. The first chara
			// condition for this character whose required level is above the current one is shown.
			// For example, at Lv 20 a condition of 30 shows "LV30で解放" and stops. If none is found,
			// the badge stays hidden as SetCardInfo left it.
			EpisodeInfo[] infos = DataManager.episode.getCharaEpisode(charaId);
			if (infos != null)
			{
				foreach (EpisodeInfo ei in infos)
				{
					if (ei.quest != null)
					{
						foreach (int iQuest in ei.quest)
						{
							QuestDigest digest = DataManager.quest.findDigest(iQuest);
							if (digest != null && digest.conditions != null)
							{
								foreach (QDCondition con in digest.conditions)
								{
									if (con != null && con.type == QDCondition.Type.chara && con.id == charaId)
									{
										if (con.val > iCurrentLv)
										{
											_objStory.SetActive(true);
											_storyOpenLv.text = "LV" + con.val.ToString() + "で解放";
											return;			//全部確認するまでもない
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	public void SetMatchingRate( CharaInfo chara )
	{
		// Any missing input zeroes the final values and hides the rate badge, so SetDiffHPATK
		// later compares against 0.
		if ( _memData == null || chara == null || GetCardInfo() == null )
		{
			_finalAtk	= 0;
			_finalHp	= 0;
			_objMatch.SetActive( false );
			return;
		}
		
		_objMatch.SetActive( true );
		
		// Rate is a percentage used as an integer multiplier.
		int matchRate = BattleParam.GetMatching( chara, _memData.GetCardJob(), _memData.GetCardID() );
		
		_matchRate.text	= matchRate.ToString() + "%";
		
		// Integer division truncates. For example, HP 1234 at 85% gives 104890 / 100 = 1048.
		_finalHp	= _wepEffHp  * matchRate / 100;
		_finalAtk	= _wepEffAtk * matchRate / 100;

		// HP表示					
		if( _finalHp == 0)
		{
			_hp.text = "------";
		}
		else
		{
			_hp.text = _finalHp.ToString();
		}

		// ATK表示			
		if( _finalAtk == 0 )
		{
			_atk.text = "------";
		}
		else
		{
			_atk.text = _finalAtk.ToString();
		}

		if ( GreatBattle.TransitionManager.GetInstance().isEditParty )
		{
			GreatBattle.PartyDataBridge.Status status = GreatBattle.PartyDataBridge.GetInstance().GetCharacterStatus(_heroIdx);
			if ( status != null &&
				 _memData._cardInfo != null )
			{
				float ratio = (float)status.hp / (float)status.maxHp;
				// Same formula as _finalHp, but a unit with HP left never shows 0. For example,
				// base HP 1 at 50% truncates to 0 and is raised to 1. _finalHp itself keeps the
				// truncated value.
				int Val1 = _wepEffHp * matchRate / 100;
				if( status.hp > 0 && Val1 <= 0 )
				{
					Val1 = 1;
				}
				_hp.text = Val1.ToString();
			}
		}
	}
	
	public void SetDiffHPATK( int srcHp, int srcAtk )
	{
		// During party editing the plain values stay; no difference text is shown.
		if ( GreatBattle.TransitionManager.GetInstance().isEditParty )
		{
			return;
		}
		
		// HP
		int diffHp = _finalHp - srcHp;
		_hp.text 	= GetParamDiffStr( _finalHp, diffHp );

		int diffAtk = _finalAtk - srcAtk;
		_atk.text 	= GetParamDiffStr( _finalAtk, diffAtk );
	}
	
	private string GetParamDiffStr( int org, int diff )
	{
		string str = string.Empty;
		
		// Zero gives "(±0)" without color markup.
		if ( diff == 0 )
		{
			str = org + "(±" + "0" + ")";
		}
		else if ( diff > 0 )
		{
			// The prefix constants open an NGUI color tag and "[/c][-]" closes it. A negative diff
			// keeps its own minus sign, so -50 appears as "(-50)".
			str = org + PartyConstants.kColStrParamAdd + "(+" + diff + ")" + "[/c][-]";
		}
		else
		{
			str = org + PartyConstants.kColStrParamSub + "(" + diff + ")" + "[/c][-]";
		}
		
		return str;
	}


	//-------------------------------------------------------------
	// アビリティアイコンの表示
	//-------------------------------------------------------------
	private void AbilityIcon( CardInfo card, heroCharaParameter hero )
	{
		abilityParameter abilityData = null;

		// Every slot is first hidden and given the default sprite for AbilityType i+1. Slots not
		// touched below stay in that state.
		for ( int i = 0; i < _ability.Length; i++ )
		{
			_ability[i].gameObject.SetActive( false );
			_ability[i].spriteName	= GlobalUtil.GetAbilityTypeSpName( (AbilityType)(i+1), true, true, 0 );
		}
		
		// 遺物またはアビリティ情報無しだったらここまで
		if ( card == null )
		{
			// The caller already ensures hero is non-null; only the card is checked here.
			return;
		}

		// hero情報からアビリティのアイコンを表示
		for ( int i = 0; i < hero.ability_id.Length; i++ )
		{
			// Ability IDs beyond the number of icon slots are ignored.
			if ( _ability.Length > i )
			{
				abilityData = DataManager.ability.GetAbility( hero.ability_id[i] );

				if ( abilityData != null )
				{
					switch ( abilityData.ability_type )
					{
					case AbilityType.Attack:
					case AbilityType.Field:
					case AbilityType.Action:
					case AbilityType.Musou:
						// The slot is chosen by ability type, not by position in the hero's list,
						// so two abilities of one type share a slot.
						_ability[(int)abilityData.ability_type-1].gameObject.SetActive( true );
						// Without an unlock, the slot keeps the default sprite from the reset
						// loop.
						if ( PartyAbilityExt.IsUnlocked( _heroIdx, _heroID, abilityData.ability_id ))
						{
							_ability[(int)abilityData.ability_type-1].spriteName = GlobalUtil.GetAbilityTypeSpName(
								card.CanAwakening(), abilityData, true, false, false);
						}
					break;
					case AbilityType.Always:
						_ability[(int)AbilityType.Always-1].gameObject.SetActive( false );
					break;
					}
				}
			}
		}

		// カード別アビリティがあった場合はそこから表示(選択した遺物から)
		if ( card.potentialLv != null )
		{
			// Potentials with level above 0 override the sprite of their type's slot, without the
			// unlock check used above.
			for ( int i = 0; i < card.potentialLv.Length; i++ )
			{
				if ( card.potentialLv[i] > 0 )
				{
					abilityData = card.GetPotentialAbility(i);
					if ( abilityData != null )
					{
						switch ( abilityData.ability_type )
						{
						case AbilityType.Attack:
						case AbilityType.Field:
						case AbilityType.Action:
						case AbilityType.Musou:
							_ability[(int)abilityData.ability_type-1].gameObject.SetActive( true );
							_ability[(int)abilityData.ability_type-1].spriteName = GlobalUtil.GetAbilityTypeSpName(
								card.CanAwakening(), abilityData, true, false, false);
							break;
						default:
							break;
						}
					}
				}
			}

		}
	}

	private void RevenantTexture( int id )
	{
		// Covers the -1 "no card" ID, so empty cells never start a load.
		if ( id <= 0 )
		{
			return;
		}
		
		string heroName = TextureManager.GetHeroLongFileName( id );
		if ( _revenantTexName != heroName )
		{
			// New texture: the load is marked unfinished, the blank image is shown while waiting,
			// a load is requested if the texture is not present yet, and the polling coroutine is
			// started.
			_bRevenantLoadDone = false;

			_revenantTexName = heroName;

			// 待機している間はダミー画像を表示しておく
			PartyTextureUtil.Default( _revenant, TextureManager.GetBlankCardListItemTex(), null );

			if ( !TextureManager.Exists( _revenantTexName ) )
			{
				TextureManager.LoadHeroLongTexture( _revenantTexName );
			}
			
			_coLoadHero = LoadHeroTanz();
			StartCoroutine( _coLoadHero );
		}
		else
		{
			// Same texture name: a load is resumed only if the previous one never finished, for
			// example after OnDisable stopped it, and no loop is running.
			if ( !_bRevenantLoadDone && _revenantTexName.Length > 0 )
			{
				if ( !TextureManager.Exists( _revenantTexName ) )
				{
					TextureManager.LoadHeroLongTexture( _revenantTexName );
				}
				
				if ( _coLoadHero == null )
				{
					_coLoadHero = LoadHeroTanz();
					StartCoroutine( _coLoadHero );
				}
			}
		}
	}
	
	private bool _bRevenantLoadDone;

	private IEnumerator LoadHeroTanz()
	{
		bool exists = false;
		
		// Polls once per frame until ApplyTo reports success; there is no timeout.
		while( !exists )
		{
			exists = PartyTextureUtil.ApplyTo( _revenant, _revenantTexName );
			yield return null;
		}
		
		// Marks the load finished so that later RevenantTexture calls for the same name do
		// nothing.
		_bRevenantLoadDone = true;
		yield return null;
	}

	private void StopCoroutines()
	{
		if ( _coLoadHero != null )
		{
			// The handle is also set to null, which RevenantTexture treats as "no loop running".
			StopCoroutine( _coLoadHero );
			_coLoadHero = null;
		}
	}
	
	//-------------------------------------------------------------
	// 売却禁止判定
	//-------------------------------------------------------------
	private void SalesDisable( long idx )
	{
		// パーティ編成中
		if ( _partyManager != null )
		{
			// Without a PartyManager, the value set by SetCardInfo (true) stays.
			_bSellEnable = !_partyManager.ExistsInParty( idx );
		}
	}
	
	//-------------------------------------------------------------
	// カードを隠すための暗幕が閉じ終わったかどうかを
	//-------------------------------------------------------------
	public bool TweenFinished()
	{
		// Reads only the first cover; a factor at or below 0 means the tween is back at its start.
		UITweener	tweener		= _objCover[0].GetComponent<UITweener>();
		return ( tweener.tweenFactor <= 0 );
	}
	
	//-------------------------------------------------------------
	// カード暗幕を黒くするやつ
	//-------------------------------------------------------------
	public void SetCardNotActive( bool flag, int delayNo )
	{
		foreach( GameObject obj in _objCover )
		{
			// Covers are activated in both directions before their tweens play.
			obj.SetActive( true );
			UITweener	tweener		= obj.GetComponent<UITweener>();

			// 開く
			if ( !flag )
			{
				// Staggered start: for example, delayNo 2 gives 0.3 + 0.075 * 2 = 0.45 s of delay.
				tweener.delay	= 0.3f + ( 0.075f * delayNo );
				tweener.PlayForward();
			}
			// 閉じる
			else
			{
				tweener.delay	= 0;
				tweener.PlayReverse();
			}
		}
	}
	
	//-------------------------------------------------------------
	// 遺物情報を暗くする
	//-------------------------------------------------------------
	private void SetCardColor( Color color )
	{
		// White restores the card and gray30 dims it; the select-state widget is handled
		// separately.
		_levelNum.color		= color;
		_revenant.color		= color;
		_revenantName.color	= color;
		_costNumTxt.color	= color;
		_costStrTxt.color	= color;
		if ( _weaponIcon != null )
		{
			_weaponIcon.SetColor( color );
		}
	}

	//-------------------------------------------------------------
	// 遺物枠を選択状態にセットする
	//-------------------------------------------------------------
	public void SetCardStatus( CardSelectState.State status )
	{
		// パーティ編成時は状態を詳しく見てみる
		if ( GreatBattle.TransitionManager.GetInstance().isEditParty )
		{
			// The battle status is checked first and can override the requested state.
			GreatBattle.PartyDataBridge.Status st = GreatBattle.PartyDataBridge.GetInstance().GetCharacterStatus(_heroIdx);
			
			//------------------------------------------------------------------
			// 戦場のマスターデータと突き合わせて、データがない場合は編成不可能
			//------------------------------------------------------------------
			if (st == null)
			{
				// No battle data means the card cannot be used here, whatever state was requested.
				SetCardSelectStatus(CardSelectState.State.NoSelect, true);
				SetCardColor(PartyConstants.kColorGray30);
				_bClickEnable = false;
			}
			//------------------------------------------------------------------
			// 戦場のマスターデータから編成禁止されているなら、編成不可
			//------------------------------------------------------------------
			else if (st.forbidden && status != CardSelectState.State.Removable && status != CardSelectState.State.MainLeader)
			{
				SetCardSelectStatus(CardSelectState.State.NoSelect, true);
				SetCardColor(PartyConstants.kColorGray30);
				_bClickEnable = false;
			}
			//------------------------------------------------------------------
			// 戦場のマスターデータHPが0なら、
			//------------------------------------------------------------------
			else if (st.hp == 0 && status != CardSelectState.State.MainLeader && status != CardSelectState.State.Removable)
			{
				// Zero HP shows the Dead state unless the card is requested as MainLeader or
				// Removable.
				SetCardSelectStatus(CardSelectState.State.Dead, true);
				SetCardColor(PartyConstants.kColorGray30);
				_bClickEnable = status == CardSelectState.State.Removable;
			}
			else
			{
				// MainLeader, CostOver, DuplicateId, NoSelect and Dead disable clicks. The other
				// states leave _bClickEnable at its earlier value.
				switch ( status )
				{
				case CardSelectState.State.None:				SetCardSelectStatus( status, false );
					                                			SetCardColor( PartyConstants.kColorWhite );
					break;
				// SortByHero adds the name of the character that has this card equipped in the
				// party being changed.
				case CardSelectState.State.SortByHero:			SetCardSelectStatus( status, false, _partyManager.GetEquipCharaName( _partyManager.GetChangePartyNo(), _heroIdx ) );
					                                			SetCardColor( PartyConstants.kColorWhite );
					break;
				case CardSelectState.State.Selecting:			SetCardSelectStatus( status, true );
					                                			SetCardColor( PartyConstants.kColorGray30 );
					break;
				case CardSelectState.State.Removable:			SetCardSelectStatus( status, true );
					                                			SetCardColor( PartyConstants.kColorGray30 );
					break;
				case CardSelectState.State.MainLeader:			SetCardSelectStatus( status, false );
					                                			_bClickEnable = false;
					                                			SetCardColor( PartyConstants.kColorGray30 );
					break;
				case CardSelectState.State.CostOver:			SetCardSelectStatus( status, false);
					                                			_bClickEnable = false;
					                                			SetCardColor(PartyConstants.kColorGray30);
					break;
				case CardSelectState.State.DuplicateId:			SetCardSelectStatus(status, false);
					                                			_bClickEnable = false;
					                                			SetCardColor(PartyConstants.kColorGray30);
					break;
				case CardSelectState.State.NoSelect:			SetCardSelectStatus( status, false );
					                                			_bClickEnable = false;
					                                			SetCardColor(PartyConstants.kColorGray30);
					break;
				case CardSelectState.State.Dead:				SetCardSelectStatus( status, false );
					                                			_bClickEnable = false;
					                                			SetCardColor(PartyConstants.kColorGray30);
					break;
				case CardSelectState.State.PartyMember:			SetCardSelectStatus( status, false );
					                                			SetCardColor( PartyConstants.kColorGray30 );
					break;
				}
			}
		}
		// 編成画面ではないとき
		else
		{
			// Outside party editing, the same state-to-look mapping applies without battle checks.
			switch ( status )
			{
			case CardSelectState.State.None:				SetCardSelectStatus( status, false );
					                                		SetCardColor( PartyConstants.kColorWhite );
				break;
			case CardSelectState.State.SortByHero:			SetCardSelectStatus( status, false, _partyManager.GetEquipCharaName( _partyManager.GetChangePartyNo(), _heroIdx ) );
					                                		SetCardColor( PartyConstants.kColorWhite );
				break;
			case CardSelectState.State.Selecting:			SetCardSelectStatus( status, true );
					                                		SetCardColor( PartyConstants.kColorGray30 );
				break;
			case CardSelectState.State.Removable:			SetCardSelectStatus( status, true );
					                                		SetCardColor( PartyConstants.kColorGray30 );
				break;
			case CardSelectState.State.MainLeader:			SetCardSelectStatus( status, false );
					                                		_bClickEnable = false;
					                                		SetCardColor(PartyConstants.kColorGray30);
				break;
			case CardSelectState.State.CostOver:			SetCardSelectStatus( status, false);
					                                		_bClickEnable = false;
					                                		SetCardColor(PartyConstants.kColorGray30);
				break;
			case CardSelectState.State.DuplicateId:			SetCardSelectStatus(status, false);
					                                		_bClickEnable = false;
					                                		SetCardColor(PartyConstants.kColorGray30);
				break;
			case CardSelectState.State.NoSelect:			SetCardSelectStatus( status, false );
					                                		_bClickEnable = false;
					                                		SetCardColor(PartyConstants.kColorGray30);
				break;
			case CardSelectState.State.Dead:				SetCardSelectStatus( status, false );
					                                		_bClickEnable = false;
					                                		SetCardColor(PartyConstants.kColorGray30);
				break;
			case CardSelectState.State.PartyMember:			SetCardSelectStatus( status, false );
					                                		SetCardColor( PartyConstants.kColorGray30 );
				break;
			}
		}
	}

	//-------------------------------------------------------------
	// 有効化要素の精霊情報
	//-------------------------------------------------------------
	private void SetPotentialInformation( CardInfo info )
	{
		if ( _potentialInfo == null )
		{
			// Created once under _nullPotential and refreshed with the current frame sprite.
			_potentialInfo = CardPotentialInformation.Create( _nullPotential );
		}

		_potentialInfo.Refresh( info, _frame.spriteName );
	}

	//-------------------------------------------------------------
	// 売却要素の情報
	//-------------------------------------------------------------
	private void SetSaleInformation( CardInfo info )
	{
		if ( _saleInfo == null )
		{
			// The sale panel is instantiated on first use and re-initialized for each card.
			GameObject selInfo			= NGUITools.AddChild( _nullSaleInfo, LoadUtil.ResourcesLoad( "2D_WC/Prefab/Party/SaleInformation" ) as GameObject );
			_saleInfo	= selInfo.GetComponent<CardSaleInformation>();
		}

		_saleInfo.Initialize( info );
	}

	private void SetCardSelectStatus( CardSelectState.State state, bool bRemove, string addMsg = null )
	{
		if ( _selectState == null )
		{
			// A None state needs no widget, so it does not cause one to be created.
			if ( state == CardSelectState.State.None )
			{
				return;
			}
			
			GameObject selInfo	= NGUITools.AddChild( _nullCardSelectState, LoadUtil.ResourcesLoad( "2D_WC/Prefab/Party/CardSelectStatus" ) as GameObject );
			_selectState = selInfo.GetComponent<CardSelectState>();
		}
		
		_selectState.SetState( state, bRemove, addMsg );
	}
	

	//-------------------------------------------------------------
	// 位置を変える
	//-------------------------------------------------------------
	public float GetCurrentPosX()
	{
		// World x, which differs from the local x below whenever the parent is offset.
		return _myTrans.position.x;
	}

	public float GetLocalPositionX()
	{
		return _myTrans.localPosition.x;
	}
	
	public void SetLocalPositionX( float posX )
	{
		Vector3	pos	= _myTrans.localPosition;
		pos.x	= posX;
		_myTrans.localPosition	= pos;
	}

	/// <summary>
	/// 売却用情報
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void DispItemForSale( bool flag )
	{
		// The sale panel and the status panel are shown alternately. Sale data is built only when
		// the panel is shown.
		_nullSaleInfo.SetActive( flag );
		if ( flag )
		{
			SetSaleInformation( GetCardInfo() );
		}
		
		_objStatus.SetActive( !flag );
	}

	public void DispCardCost( bool flag )
	{
		// An empty cell never shows the cost badge.
		if ( GetCardInfo() != null )
		{
			_objCost.SetActive( flag );
		}
	}

	//-------------------------------------------------------------
	// 武器のアイコン
	//-------------------------------------------------------------
	public void DispWeaponIcon( bool flag )
	{
		if ( _weaponIcon != null )
		{
			_weaponIcon.gameObject.SetActive( flag );
		}
	}
	

	public void DispStatus( bool flag )
	{
		_objStatus.SetActive( flag );
	}

	//-------------------------------------------------------------
	// 有効化要素のアイコンを見る
	//-------------------------------------------------------------
	public void DispPotential( bool flag )
	{
		_nullPotential.SetActive( flag );
		
		// The potential panel takes the place of the HP/ATK block.
		_objHpAtk.SetActive( !flag );
		
		// 表示する場合は情報構築
		if ( flag )
		{
			SetPotentialInformation( GetCardInfo() );
			
			// A card without an owned potential becomes unselectable and greyed out in this view.
			if ( !_potentialInfo.IsOwnedPotential() )
			{
				_bClickEnable = false;
				SetCardSelectStatus( CardSelectState.State.NoSelect, false );
				SetCardColor(PartyConstants.kColorGray30);
			}
			
			_objStory.SetActive( false );
			
			_weaponIcon.gameObject.SetActive( false );
		}
	}
	
	public void SetDummyLevel( int level )
	{
		// Needs card info; the given level replaces the real one in the text.
		_levelNum.text = PartyLevelUtil.GetColoredString( _heroID, GetCardInfo().limit_break, level );
	}

	public void DispAbility( bool flag )
	{
		// Only a Chara card with data can show the ability block.
		if ( _memData == null )
		{
			return;
		}
		if ( _memData._cardInfo == null )
		{
			return;
		}
		if ( _memData._cardInfo.type != CardType.Chara )
		{
			return;
		}
		
		_objAbility.SetActive( flag );
	}
	
	//-------------------------------------------------------------
	// 各種更新可能判定
	//-------------------------------------------------------------
	public bool CheckLimitBreakEnable()
	{
		heroCharaParameter	heroCardData	= DataManager.hero.get( _heroID );
		CardInfo			cardInfo		= GetCardInfo();
		if ( heroCardData != null && cardInfo != null )
		{
			// 限界突破可能か
			if ( heroCardData.limit_break > cardInfo.limit_break )
			{
				return true;
			}
		}
		return false;
	}

	public bool CheckLvUpEnable()
	{
		heroCharaParameter	heroCardData	= DataManager.hero.get( _heroID );
		CardInfo			cardInfo		= GetCardInfo();
		
		if ( heroCardData != null && cardInfo != null )
		{
			// Lv. UP可能か
			if ( heroCardData.maxlv + cardInfo.limit_break * 5 > GetCardInfo().lv )
			{
				return true;
			}
		}
		return false;
	}

	public void SetCardTex( bool show = true )
	{
		// Skipped while inactive in the hierarchy, because Unity cannot start a coroutine on an
		// inactive object.
		if ( show &&	// 描画対象になっているか
		 	 gameObject.activeInHierarchy )
		{
			if ( _objRevenantList.activeSelf )
			{
				RevenantTexture( _heroID );
			}
			if ( _weaponIcon != null )
			{
				// Lets the weapon icon continue its own loading.
				_weaponIcon.LoadResume();
			}
		}
	}

	public void EnableCollider( bool enable )
	{
		_revenantCollider.enabled = enable;
	}
	//-------------------------------------------------------------
	// 削除要求によるリソース削除
	//-------------------------------------------------------------
	public void DeleteResource()
	{
		// Clearing the name makes the next RevenantTexture call treat any card as new.
		_memData		= null;
		
		PartyTextureUtil.Default( _revenant, null, null );
		
		_revenantTexName	= string.Empty;
	}
	
	//-------------------------------------------------------------
	// 現在のパーティデータを取る
	//-------------------------------------------------------------
	public PartyManager.MemberData GetMemberData()
	{
		return _memData;
	}
	
	//-------------------------------------------------------------
	// 現在のカードデータを取る
	//-------------------------------------------------------------
	public CardInfo GetCardInfo()
	{
		return _memData == null ? null : _memData._cardInfo;
	}

	//-------------------------------------------------------------
	// 現在の遺物データを取る
	//-------------------------------------------------------------
	public CharaInfo GetCharaInfo()
	{
		return _memData == null ? null : _memData._charaInfo;
	}

	//-------------------------------------------------------------
	// レア度に応じた枠
	//-------------------------------------------------------------
	private void SetFrame( int rarity )
	{
		_frame.gameObject.SetActive( true );

		// Rarity 3 maps to sprite 02, 4 and 5 to 01, 6 to 00, and every other value, including
		// below 3, to 03.
		switch ( rarity )
		{
		case 3:
			_frame.spriteName = "chara_rarity_02";
			break;
		case 4:
		case 5:
			_frame.spriteName = "chara_rarity_01";
			break;
		case 6:
			_frame.spriteName = "chara_rarity_00";
			break;
		default:
			_frame.spriteName = "chara_rarity_03";
			break;
		}
	}

	//-------------------------------------------------------------
	// どこのサイズを使いますか
	//-------------------------------------------------------------
	public void SetFrameSize( CardListType type )
	{
		// Width is fixed at 220. Types not listed keep the height of 147 and a status offset of 0.
		// For example, SellList gives 220x42 with the status at y 150.
		int sizeX			= 220;
		int sizeY			= 147;
		int statusOffsetY	= 0;
		
		switch ( type )
		{
		case CardListType.Helper:
			sizeY				= 112;
			statusOffsetY		= 0;
			break;
		case CardListType.NormList:
			sizeY				= 112;
			statusOffsetY		= 44;
			break;
		case CardListType.SellList:
			sizeY				= 42;
			statusOffsetY		= 150;
			break;
		case CardListType.Base:
			sizeY				= 42;
			statusOffsetY		= 112;
			break;
		case CardListType.PotentialList:
			sizeY				= 125;
			statusOffsetY		= 82;
			break;
		}
		
		_frame.SetDimensions( sizeX, sizeY );
		_objStatus.transform.localPosition	= new Vector3( 0, statusOffsetY, 0 );
	}
	
	void OnDisable()
	{
		// Clearing the handle here lets RevenantTexture start a new loop when the cell is shown
		// again.
		StopCoroutines();
	}

	//-------------------------------------------------------------
	// 破棄
	//-------------------------------------------------------------
	void OnDestroy()
	{
		_memData		= null;
		
		_listPanel		= null;

		// Destroys the widgets this cell created on first use.
		WcUtil.SafeDestroyGameObject<WeaponIcon>( ref _weaponIcon );
		WcUtil.SafeDestroyGameObject<CardSaleInformation>( ref _saleInfo );
		WcUtil.SafeDestroyGameObject<CardSelectState>( ref _selectState );
	}

	private bool IsTapValid()
	{
		bool	bValid	= true;
		
		// The cell's world position changes when the list scrolls, so distance here means drag,
		// not finger movement.
		Vector3	endPos	= this.transform.position;
		float	length	= ( endPos - _startPos ).magnitude;
		if ( length > 0.1f )
		{
			bValid = false;
		}
		
		return bValid;
	}

	//-------------------------------------------------------------
	// ドラッグアウト
	//-------------------------------------------------------------
	private void EventDragOutItem()
	{
		// Cancels the pending tap, so the release sends nothing.
		_bTap			= false;
		_tapCounter		= 0f;
	}

	//-------------------------------------------------------------
	// 押下イベント
	//-------------------------------------------------------------
	private void EventPressRevenant()
	{
		// A repeated press while a tap is pending keeps the original start time and position.
		if ( !_bTap )
		{
			_startPos		= this.transform.position;
			_tapCounter		= 0f;
			_bTap			= true;
		}
	}

	//-------------------------------------------------------------
	// 離した時
	//-------------------------------------------------------------
	private void EventReleaseRevenant()
	{
		if ( _bTap )
		{
			// An invalid tap sends nothing at all, but still clears the flag below.
			if ( IsTapValid() )
			{
				// Catches holds longer than 0.5 s that UpdateOutside has counted but not yet
				// reported.
				if( _tapCounter > 0.5f )
				{
					_listPanel.SendMessage( "RecvMsgLongTouchRevenant", this, SendMessageOptions.DontRequireReceiver );
				}
				else
				{
					if ( _bClickEnable )
					{
						_listPanel.SendMessage( "RecvMsgClickRevenant", this, SendMessageOptions.DontRequireReceiver );
					}
				}
			}
			
			_bTap			= false;
		}
	}

	//-------------------------------------------------------------
	// 蘇生押下時
	//-------------------------------------------------------------
	private void EventClickRecover()
	{
		// Sent without checking _bClickEnable or the tap state.
		_listPanel.SendMessage( "RecvMsgClickRecover", this, SendMessageOptions.DontRequireReceiver );
	}
	
	//-------------------------------------------------------------
	// 基礎ぱらむ選択モードの時に使う
	//-------------------------------------------------------------
	public void SetBaseChoiceEnable( bool flag )
	{
		if ( GetCardInfo() != null )
		{
			switch ( GetCardInfo().type )
			{
			case CardType.Chara:
				// Only cards that can neither level up nor limit break are affected; for others
				// this call changes nothing.
				if( !CheckLvUpEnable() && 		// Lv上限に達していないか？
					!CheckLimitBreakEnable() )  // 限界突破可能か
				{
					if( flag == false )
					{
						_bClickEnable = true;
						SetCardSelectStatus( CardSelectState.State.None, false );
						SetCardColor( PartyConstants.kColorWhite );
					}
					else
					{
						_bClickEnable	= false;
						SetCardSelectStatus( CardSelectState.State.NoSelect, false );
                        SetCardColor(PartyConstants.kColorGray30);
					}
				}
				break;
			}
		}
	}

	//-------------------------------------------------------------
	// 複数選択モードの時に使用
	//-------------------------------------------------------------
	public void SetMultipleChoiceEnable( bool flag )
	{
		_bMultipleChoiceEnable 	= flag;
		
		// Leaving the mode clears selection and lock display and restores the normal look.
		if ( !_bMultipleChoiceEnable )
		{
			_bSelected			= false;
			_bClickEnable		= true;
			_lockIcon.gameObject.SetActive( false );

			SetCardStatus( CardSelectState.State.None );
		}
		//------------------------------------------------
		// 売却対象はここで終わり
		//------------------------------------------------
		else if ( _memData._composeType == PartyManager.ComposeType.Sell )
		{
			_bSelected			= true;
			
			SetCardSelectStatus( CardSelectState.State.Selecting, false );
			SetCardColor( PartyConstants.kColorGray30 );
		}
		else
		{
			//------------------------------------------------
			// パーティ登録不可
			//------------------------------------------------
			if ( !_bSellEnable )
			{
				_bMultipleChoiceEnable	= false;
				_bClickEnable		= false;
				
				SetCardStatus( CardSelectState.State.PartyMember );
			}
			//------------------------------------------------
			// 選択不可
			//------------------------------------------------
			else if ( _bLocked )
			{
				_bMultipleChoiceEnable	= false;
				_bClickEnable		= false;
				
				SetCardStatus( CardSelectState.State.NoSelect );
			}
			else
			{
				_bClickEnable		= true;
				
				SetCardStatus( CardSelectState.State.None );
			}
		}
	}
	
	public bool SwitchSelected()
	{
		// Outside multiple-choice mode, the current value is returned unchanged.
		if ( _bMultipleChoiceEnable )
		{
			if ( _bSelected )
			{
				_bSelected		= false;
				
				SetCardSelectStatus( CardSelectState.State.None, false );
				SetCardColor( PartyConstants.kColorWhite );
			}
			else
			{
				_bSelected		= true;
				
				SetCardSelectStatus( CardSelectState.State.Selecting, false );
				SetCardColor( PartyConstants.kColorGray30 );
			}
		}
		return _bSelected;
	}

	public void DispLockStatus( bool flag )
	{
		if ( flag )
		{
			// 鎖付き
			if ( _bLocked )	
			{
				_lockIcon.gameObject.SetActive( true );
			}
			else
			{
				_lockIcon.gameObject.SetActive( false );
			}
		}
		else
		{
			_lockIcon.gameObject.SetActive( false );
		}
	}

	public void DispComposeCampaign( bool flag )
	{
		// フラグが立っているキャラかどうか
		if ( flag )
		{
			// Campaign membership is looked up by the hero master ID.
			if ( DataManager.gameinfo.IsComposeCampaignTarget( _heroID ) )
			{
				_objCampaign.SetActive( true );
			}
			else
			{
				_objCampaign.SetActive( false );
			}
		}
		// フラグが立っていない
		else
		{
			_objCampaign.SetActive( false );
		}
	}
	
	public UISprite GetAbilityIcon(int idx)
	{
		// The index follows the same AbilityType - 1 mapping as AbilityIcon.
		return _ability[idx];
	}
}
