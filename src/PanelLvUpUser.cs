/*
 * Shows the player-rank level-up panel. SetLevelUpInfo writes the old and new rank and the cost,
 * AP and friend-limit gains from a daBattleEarning. After a one-second tap lock, a tap either
 * finishes the panel or, while READ_USER_LVUP is unset, opens an explanation popup whose close
 * callback finishes it. The owner polls IsDone for Finish.
 */
using UnityEngine;

public class PanelLvUpUser : MonoBehaviour {
	private enum eState {
		Display,
		Info,
		Finish,
	}
	private eState _state;
    private float _jingleTime;
    /// <summary>
    /// Taps are ignored until _touchTime counts down from this value.
    /// </summary>
    private float _touchTimeMax = 1.0f;
    private float _touchTime;

	public UILabel _textLevel;
	public UILabel _textCenter;
	public GameObject _nullEffectPos;
	
	
	// Use this for initialization
	void Awake () {
		_state = eState.Display;
		_touchTime = _touchTimeMax;
	}

    void OnEnable()
    {
        FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler(PanelLevelUp_OnFingerTap);
    }

    void OnDisable()
    {
        FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(PanelLevelUp_OnFingerTap);
    }

	// Use this for initialization
	void Start () {
		_jingleTime = 4.0f;
	}
	
	// Update is called once per frame
	void Update () {
		if( _jingleTime > 0.0f ) {
			_jingleTime -= Time.deltaTime;
			if( _jingleTime <= 0.0f ) {
			}
		}
		if( _touchTime > 0.0f ) {
			_touchTime -= Time.deltaTime;
			// This panel shows the prompt as soon as the lock ends, with no flag to suppress it.
			if( _touchTime <= 0.0f ) {
				SequenceManager.ShowTouchPlease( true );
			}
		}
    }

	private void PanelLevelUp_OnFingerTap( int fingerIndex, Vector2 fingerPos ) {
		if( _touchTime > 0 ){
			return;
		}
		
		// Taps in Info hit no case, so they are ignored while the popup is open.
		switch( _state ){
			case eState.Display:{
				if( !DataManager.user.player.CheckClientFlag( USER_FLAGS.READ_USER_LVUP ) ){
					SetFirstUserLevelUpInfo();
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
		SequenceManager.ShowTouchPlease( false );
	}
	
    #region First Convert
    private void SetFirstUserLevelUpInfo()
    {
		FirstDesc.ShowFirstDesc( () => {
			// This is true once the component is destroyed, so the callback does not touch a dead
			// panel.
			if( this == null ){
				return;
			}
			Finish();
			_state = eState.Finish;
		}, eFirstDescID.USER_LVUP, transform.parent.gameObject );
    }
	#endregion
	
	public bool IsDone(){
		return _state == eState.Finish;
	}
	
	public void SetLevelUpInfo( daBattleEarning earning ){
		//レベルが上がったぜ
		_textLevel.text = "RANK " + earning.prevLv + " → " + NGUIFontColorTag.green + earning.nowLv + "[-]";
		//パーティコスト、AP、フレンドの上がり幅
		int costBonus = earning.nowCost - earning.prevCost;
		int apBonus = earning.nowStamina - earning.prevStamina;
		int friendBonus = earning.nowFriendMax - earning.prevFriendMax;
		
		string str = string.Empty;
		if( costBonus > 0 ){
			str += "パーティコストが" + NGUIFontColorTag.green + costBonus + "[-]上がった！\n";
		}
		if( apBonus > 0 ){
			str += "最大APが" + NGUIFontColorTag.green + apBonus + "[-]上がった！\n";
		}
		if( friendBonus > 0 ){
			str += "最大フレンド数が" + NGUIFontColorTag.green + friendBonus + "[-]上がった！\n";
		}
		str += "APが" + NGUIFontColorTag.green + "全回復[-]した！"; 
		_textCenter.text = str;
		
        NGUITools.AddChild( _nullEffectPos, Resources.Load("2D_WC/Prefab/Common/Effect_LevelUp") as GameObject );
        
        // Restarts the tap lock from the moment the info is set.
        _touchTime = _touchTimeMax;
		SequenceManager.ShowTouchPlease( false );
	}
}
