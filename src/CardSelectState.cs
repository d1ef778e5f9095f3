/*
 * Draws a selection-state overlay on a card: a state tag with text, a remove-style variant and a
 * knocked-out overlay. SetState picks which is shown, and GetSelectState reads the current state
 * back.
 */
using UnityEngine;

public class CardSelectState : MonoBehaviour
{
	public enum State
    {
		None,
		Removable,
		Selecting,
		SortByHero,
		SortByLive,
		PartyMember,
		MainLeader,
		CostOver,
		DuplicateId,
		NoSelect,
		Locked,
		Dead,
		Max
    }
	public GameObject 	_objState;
	public GameObject 	_objRemove;
	public GameObject 	_objDead;

	public UISprite		_stateBase;
	public UILabel		_stateTxt;
	public UILabel		_stateRemoveTxt;

    State	_curState;
    
    /// <summary>
    /// Indexed by the integer value of State, so entries must stay in the enum's order from None to
    /// Dead.
    /// </summary>
    readonly string[]	_stateInfoTxt = 
	{
		string.Empty,
		"はずす",
		"選択中",
		"\nセット中",
		"順番入替",
		"使用中",
		"リーダーに\nセット中",
		"コストオーバー",
		"同キャラ\n登録不可",
		"選択不可",
		string.Empty,
		"戦闘不能"
    };

    void Awake()
    {
		_curState = State.None;
		_objState.SetActive(false);
        _objRemove.SetActive(false);
        _objDead.SetActive(false);
    }

    public void SetState(State state, bool bRemove, string addMsg=null)
    {
        _curState = state;

		if( _curState == State.None )
        {
            _objState.SetActive(false);
            _objRemove.SetActive(false);
            _objDead.SetActive(false);
            return;
        }
        _objState.SetActive(!bRemove);
        _objRemove.SetActive(bRemove);
        
        // The tag base is reset to blue on every call; the blocking states below recolour it red.
        _stateBase.color = new Color( 0/255f, 171/255f, 255/255f );

		// addMsg is prefixed to the state text; a null addMsg adds nothing.
		string txt = addMsg + _stateInfoTxt[(int)state];
		_stateTxt.text = txt;
		_stateRemoveTxt.text = txt;
        // States without a case leave the dead overlay as it was.
        switch( state )
        {
        case State.SortByHero:
        {
            _objDead.SetActive(false);
        }
        break;
        case State.Dead:
        {
            _objDead.SetActive(true);
			_objRemove.SetActive(false);
        }
        break;
        case State.PartyMember:
        case State.MainLeader:
        case State.CostOver:
        case State.DuplicateId:
        case State.NoSelect:
        {
            _stateBase.color = new Color( 255/255f, 84/255f, 84/255f );
            _objDead.SetActive(false);
        }
        break;
        }
    }

	public State GetSelectState()
	{
		return _curState;
	}
}
