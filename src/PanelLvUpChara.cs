/*
 * Shows a character's level-up result and, when a story quest has just been unlocked, a second
 * page that announces it, moving forward on taps. SetLevelUpInfo fills the labels from the prev
 * and now stats in a CharaResultInfo, sets up the limit-break marks and decides whether the quest
 * page applies. Update counts down a one-second tap lock, and the tap handler then walks the state
 * from LevelUp to NewQuest (or straight to Finish), and on to Info or Finish. The owner polls
 * IsDone to see when Finish is reached. The static _newQuestList is shared by every instance, so
 * each quest id is announced at most once per process.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PanelLvUpChara : MonoBehaviour {
	private enum eState {
		LevelUp,
		NewQuest,
		Info,
		Finish,
	}
	private eState _state;
    private CharaResultInfo _info;
    private float _jingleTime;
    /// <summary>
    /// Length of the tap lock in seconds; _touchTime is reset to this on every page change, and
    /// taps are ignored until it runs out.
    /// </summary>
    private float _touchTimeMax = 1.0f;
    private float _touchTime;
	private bool _showTouchIcon;
	/// <summary>
	/// Set only by SetLevelUpInfo; it picks which branch the first tap takes.
	/// </summary>
	private bool _isNewQuest;
	
	public static List<int> _newQuestList = new List<int>();
	
	public UITexture[] _revenantTex;
	/// <summary>
	/// Each label array holds the current value at [0] and the "(+n  )" increase at [1].
	/// </summary>
	public UILabel[] _textLevelNow;
	public UILabel[] _textLevelMax;
	public UILabel[] _textHp;
	public UILabel[] _textAtk;
	/// <summary>
	/// The three limit-break arrays are indexed in parallel by slot; the loop runs to
	/// _objGenkaiMark.Length, so the base and effect arrays must be at least that long.
	/// </summary>
	public GameObject[] _objGenkaiMark;
	public GameObject[] _objGenkaiEff;
	public GameObject[] _objGenkaiBase;
	public Animation _animGenkaiMax;
	public UILabel _textNewQuest;
	public GameObject _objBG;
	public GameObject _objInfoLvUp;
	public GameObject _objInfoNewQuest;
	public GameObject _nullLvUpLogo;
	public GameObject _nullBelt;
	public GameObject _nullEffectPos;
	public GameObject[] _nullBonus;
	
	public GameObject _objRevenantTex;
	public GameObject _objLiveStory;


	// Use this for initialization
	void Awake() {
		_state = eState.LevelUp;
		_touchTime = _touchTimeMax;
		_showTouchIcon = true;
		_objInfoNewQuest.SetActive(false);
	}

    void OnEnable()
    {
        // Removing a new delegate in OnDisable works because delegates with the same target and
        // method compare equal, so a disabled panel gets no taps.
        FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler(PanelLevelUp_OnFingerTap);
    }

    void OnDisable()
    {
        FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(PanelLevelUp_OnFingerTap);
    }
	
	void OnDestroy() {
		// Stops the LoadTexture polling coroutine so it does not outlive the panel.
		StopAllCoroutines();
	}

	// Use this for initialization
	void Start () {
		_jingleTime = 1.5f;
		Sound.SE.PlaySE("JINGLE_LEVEL_UP");
	}
	
	// Update is called once per frame
	void Update () {
		if( _jingleTime > 0.0f ) {
			_jingleTime -= Time.deltaTime;
			if( _jingleTime <= 0.0f ) {
			}
		}
		// When the countdown crosses zero the prompt is requested once; _touchTime then stays at
		// or below zero until it is reset.
		if( _touchTime > 0.0f ) {
			_touchTime -= Time.deltaTime;
			if( _showTouchIcon && _touchTime <= 0.0f ) {
				SequenceManager.ShowTouchPlease( true );
			}
		}
    }

	/// <summary>
	/// The early return during the countdown keeps the same tap that switched pages from also
	/// skipping the next one.
	/// </summary>
	private void PanelLevelUp_OnFingerTap( int fingerIndex, Vector2 fingerPos ) {
		if( _touchTime > 0 ){
			return;
		}
		
		switch( _state ){
			case eState.LevelUp:{
				if( _isNewQuest ){
					_nullBelt.SetActive( false );
					_nullLvUpLogo.SetActive( false );
					_objRevenantTex.SetActive( true );
					_objLiveStory.SetActive( true );
					
					_state = eState.NewQuest;
					// Restarts the lock so the quest page also waits one second before accepting a
					// tap.
					_touchTime = _touchTimeMax;
					SequenceManager.ShowTouchPlease( false );
					_objInfoLvUp.SetActive( false );
					_objInfoNewQuest.SetActive( true );
					// This is not null here, because _isNewQuest is set only when newOpenedQuest
					// is non-null.
					QuestDigest quest = _info.newOpenedQuest;
					string str = "列伝ストーリー\n「";
	                str += quest.name + "」\nが開放されました";
	                _textNewQuest.text = str;
					
					//ジングルも行う
		            Sound.SE.PlaySE("JINGLE_REVENENT_QUEST");
		            _jingleTime = 1.5f;
				}else{
					Finish();
					_state = eState.Finish;
				}
			}break;
			// While the explanation popup is open the state is Info, which has no case, so taps
			// are ignored; the popup's close callback moves to Finish.
			case eState.NewQuest:{
				if( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_LVUP_QUEST ) ){
					SetFirstLevelUpQuestInfo();
					_state = eState.Info;
				}else{
					Finish();
					_state = eState.Finish;
				}
			}break;
		}
	}
	
	private void Finish(){
		if( _jingleTime > 0.0f ) {
		}
		if( _showTouchIcon ) {
			SequenceManager.ShowTouchPlease(false);
		}
	}
	
    #region First Convert
    private void SetFirstLevelUpQuestInfo()
    {
		FirstDesc.ShowFirstDesc( () => {
			// Unity's overloaded equality makes this true once the component is destroyed, so the
			// callback leaves a destroyed panel alone.
			if( this == null ){
				return;
			}
			Finish();
			_state = eState.Finish;
		}, eFirstDescID.LVUP_QUEST, transform.parent.gameObject );
    }
	#endregion
	
	public bool IsDone(){
		return _state == eState.Finish;
	}
	
	/// <summary>
	/// Must run before the first tap, since the LevelUp branch reads _info; it also resets the
	/// state and lock so the panel can be reused.
	/// </summary>
	public void SetLevelUpInfo( CharaResultInfo info, bool bBG ){
		_info = info;
		
		_objBG.SetActive( bBG );
		
        CardInfo cardInfo = DataManager.user.player.GetCardInfoByIndex( info.cardIdx );
		// When the card is not found, pm is null and the loop below hides every limit-break slot.
		heroCharaParameter pm = cardInfo != null ? DataManager.hero.get( cardInfo.ID ) : null;
		
        NGUITools.AddChild( _nullEffectPos, Resources.Load("2D_WC/Prefab/Common/Effect_LevelUp") as GameObject );
		_nullLvUpLogo.SetActive(true);
		_nullBelt.SetActive(true);
		
		string aniKey = "Result_LvUpLogo_LvUp";
		if( _info.prev.maxlv != _info.now.maxlv ){
			if( _info.prev.lv != _info.now.lv ){
				aniKey = "Result_LvUpLogo_LvUpGenkai";
			}else{
				aniKey = "Result_LvUpLogo_LvUpGenkai";
			}
		}
		_nullLvUpLogo.GetComponent<Animation>().Play( aniKey );
		
        _objInfoLvUp.SetActive(true);
		
		//レベルの設定
		_textLevelNow[0].text = _info.now.lv.ToString();
		_textLevelMax[0].text = PartyLevelUtil.GetColoredString( _info.charaID, _info.now.limitBreak, _info.now.maxlv );
		
		if( _info.now.limitBreak == 0 ){
			_textLevelMax[0].effectColor = new Color(0, (float)163/(float)255, (float)109/(float)255);
		}else{
			_textLevelMax[0].effectColor = new Color( 1f, 1f, 1f );
		}
		
		//レベルの増加値
		_textLevelNow[1].gameObject.SetActive( _info.now.lv != _info.prev.lv );
		_textLevelNow[1].text = "(+" + (info.now.lv - _info.prev.lv) + "  )";
		_textLevelMax[1].gameObject.SetActive( _info.now.maxlv != _info.prev.maxlv );
		_textLevelMax[1].text = "(+" + (info.now.maxlv - _info.prev.maxlv) + "  )";
		
		//HP、攻撃力の増加値
		_textHp[0].text  = _info.now.hp.ToString();
		_textHp[1].gameObject.SetActive( _info.now.hp  != _info.prev.hp );
		_textHp[1].text  = "(+" + (info.now.hp  - _info.prev.hp) + "  )";
		
		_textAtk[0].text  = _info.now.atk.ToString();
		_textAtk[1].gameObject.SetActive( _info.now.atk  != _info.prev.atk );
		_textAtk[1].text  = "(+" + (info.now.atk  - _info.prev.atk) + "  )";
		
		//限界突破の設定
		for( int k = 0; k < _objGenkaiMark.Length; ++k ){
			// Example: hero limit 4, card limit 2, prev.limitBreak 1: slots 0 and 1 show marks,
			// slot 1 also scales and plays its effect as newly gained, slots 2 and 3 show only the
			// base, and any further slots are hidden.
			if( pm != null && cardInfo != null && k < pm.limit_break && k < cardInfo.limit_break ){
				_objGenkaiBase[k].SetActive( true );
				_objGenkaiMark[k].SetActive( true );
				_objGenkaiMark[k].GetComponent<TweenScale>().enabled = (k >= _info.prev.limitBreak);
				_objGenkaiEff[k].SetActive( k >= _info.prev.limitBreak );
			}else if( pm != null && cardInfo != null && k < pm.limit_break && k >=cardInfo.limit_break ){
				_objGenkaiBase[k].SetActive( true );
				_objGenkaiMark[k].SetActive( false );
				_objGenkaiEff[k].SetActive( false );
			}else{
				_objGenkaiMark[k].SetActive( false );
				_objGenkaiBase[k].SetActive( false );
			}
		}
		
		// The max animation plays only when limit break rose this time and the card has reached
		// the hero's limit.
		if( _info.prev.limitBreak != _info.now.limitBreak ){
			if( pm != null && cardInfo != null && pm.limit_break == cardInfo.limit_break ){
				//限界突破完了だね
				_animGenkaiMax.Play();
			}
		}
		
		//最初に、最大のレベルまで到達した際に物語を開放する
        _isNewQuest = false;
        // The quest page is used only for a quest not announced before in this process whose
        // progress is new and which is not yet cleared; its id is then recorded.
        if ( _info.newOpenedQuest != null && !_newQuestList.Contains( _info.newOpenedQuest.quest_id ) ){
			
			int quest_id = _info.newOpenedQuest.quest_id;
			QuestProgressInfo progress = QuestProgressInfo.Create( quest_id );
			bool isNew = progress.IsNew();
			
	        //再戦可能であるか
			if( isNew && !DataManager.quest.isCleared( quest_id ) ){
				_isNewQuest = true;
				_newQuestList.Add( quest_id );
			}
		}
        
        _state = eState.LevelUp;
        _touchTime = _touchTimeMax;
		_showTouchIcon = true;
		SequenceManager.ShowTouchPlease( false );
	}

	public void LoadCharaTexture(int cid){
		string texName = TextureManager.GetPartyCharaStandFileName( cid );
		TextureManager.LoadPartyCharaStand( texName );
		StartCoroutine( "LoadTexture", texName );
	}
	/// <summary>
	/// Polls ApplyTo on the first texture each frame until it succeeds, then applies the texture to
	/// the whole array; it keeps polling until the load succeeds or OnDestroy stops it.
	/// </summary>
	private IEnumerator LoadTexture( string texName ){
		bool bApply = false;
		while( !bApply ){
			bApply = TextureManager.ApplyTo( _revenantTex[0], texName, false );
			yield return null;
		}
		TextureManager.ApplyTo( _revenantTex, texName, false );
		
		yield return null;
	}
}
