/*
 * Runs one character cell in a party list: a portrait with a translucent black shadow copy, a
 * name, two unique abilities, three job-match gauges and a status tag. It also detects press,
 * click and long press and reports them to the owner through SendMessage. SetCharaInfo fills the
 * cell only when Initialize was given a PartyManager. The LoadCharaTanz poll loads the portrait,
 * and _relaterTexName with _bLoadDone let a cell reassigned to the same character skip reloading.
 * While the press is held, a long press fires only through UpdateOutside, which the owner calls
 * each frame; otherwise it is reported on release.
 */
using UnityEngine;
using System.Collections;

public class CharaItem : MonoBehaviour
{
	[System.Serializable]
	public class _MatchParam
	{
		public UISprite _gauge;
		public UISprite _gaugeBase;
	}

    public UITexture _relaterTexture;
    public UITexture _relaterTextureS;
	public UISprite _statusTag;
	public UILabel	_relaterName;
	public UILabel	_statusTagTxt;
	public UILabel[] _uniqueAbility;
	public GameObject _objStatusTag;
	public GameObject _objName;
	public GameObject _objAbility;
	public GameObject _objMatching;
	public GameObject _objNoSelect;
	public _MatchParam[] _matchParam;
	public Collider	_collider;
    public UIEventTrigger _evTrigger;

    bool			_bTapEnable;
    bool			_bPress;
    int 			_id;
    long 			_idx;
	string			_relaterTexName;
    GameObject		_owner;
    PartyManager	_partyManager;
    CharaInfo		_charaInfo;
    SelectStatus	_state;
    Vector3			_pressStartPos;
	/// <summary>
	/// The running portrait poll, kept so it can be stopped and later resumed for the same file.
	/// </summary>
	IEnumerator		_coLoadChara = null;
	float 			_tapCounter;
	bool			_bLoadDone = false;

    public int ID { get { return _id; } }
    public long Idx { get { return _idx; } }
    void Awake()
    {
        _evTrigger.onPress.Add(new EventDelegate(EventPressChara));
        _evTrigger.onRelease.Add(new EventDelegate(EventReleaseChara));
        _evTrigger.onDragOut.Add(new EventDelegate(EventDragOutChara));
		_relaterTexName = string.Empty;
    }

    public void Initialize(PartyManager partyManager, GameObject owner, CharaInfo info)
    {
        _owner = owner;
        _partyManager = partyManager;
        _charaInfo = info;
        _id = -1;
        _idx = 0;
        SetCharaInfo(info);
    }

	public void SetCharaInfo(CharaInfo info)
    {
		// Stopping first keeps a load for the previous character from landing in this cell.
		StopCoroutines();
		
		_charaInfo = info;
        _state = SelectStatus.None;
        _objStatusTag.SetActive(false);
		_objName.SetActive(false);
        _idx = 0;
        _tapCounter = 0f;
        _bTapEnable = true;
        _bPress = false;
		
        if (_partyManager != null)
        {
            if (_charaInfo == null)
            {
                _relaterName.text = "------";
                _relaterTexture.gameObject.SetActive(false);
                _relaterTextureS.gameObject.SetActive(false);
                _objAbility.SetActive(false);
                _objMatching.SetActive(false);
                _objNoSelect.SetActive(true);
            }
            else
            {
                _objNoSelect.SetActive(false);
				_objName.SetActive(true);
                _id = _charaInfo.ID;
                _idx = _charaInfo.idx;
                var liveCharaParam = DataManager.live.get(_id);
                // A placeholder token in the name is replaced with the player's hero name; a
                // missing entry leaves the name empty.
                _relaterName.text = liveCharaParam != null ? liveCharaParam.name.Replace("※※※※※※※", DataManager.user.player.heroName) : string.Empty;
				
				string fileName = TextureManager.GetLiveLongFileName(_id);
				// A new file resets the loaded flag and both textures to the default before
				// polling again.
				if(_relaterTexName != fileName)
                {
					_bLoadDone = false;
					_relaterTexName = fileName;

					PartyTextureUtil.Default(_relaterTexture, null);
					PartyTextureUtil.Default(_relaterTextureS, null, _relaterTextureS.material);

					if( !TextureManager.Exists(fileName) )
					{
						TextureManager.LoadLiveLongTexture(fileName);
					}

					_coLoadChara = LoadCharaTanz();
					StartCoroutine(_coLoadChara);
				}
				else if(!_bLoadDone && _relaterTexName.Length > 0)
                {

					if( !TextureManager.Exists(fileName) )
					{
						TextureManager.LoadLiveLongTexture(fileName);
					}
					// Restarts the enumerator that StopCoroutines halted for the same file, so a
					// poll that never finished carries on.
					StartCoroutine(_coLoadChara);
                }

                _relaterTexture.gameObject.SetActive(true);
                
                _relaterTextureS.gameObject.SetActive(true);
				_relaterTextureS.color = new Color(0f,0f,0f,0.5f);
                SetAbility(info);
                SetMatching(info);
            }
        }
    }

    void SetAbility(CharaInfo info)
    {
		int index = 0;
		// Ability slot 0 is looked up at the level stored in ability_lv[0]. With no ability, the
		// label says none and names the intimacy level that grants it: two hearts for ID 1, one
		// heart for every other ID.
		int abilityId = DataManager.liveAbility.GetAbilityId( info.ID, index, info.ability_lv[index] );

		abilityParameter ap = DataManager.ability.GetAbility(abilityId);

		_objAbility.SetActive(true);
        if (ap == null)
        {
            if (info.ID == 1)
            {
                _uniqueAbility[0].text = "なし（親密度♡♡で獲得）";
            }
            else
            {
                _uniqueAbility[0].text = "なし（親密度♡で獲得）";
            }
        }
        else
        {
            _uniqueAbility[0].text = ap.name;
        }
        // IDs 1 and 2 show dashes for the second slot without reading ability_lv[1]. Other IDs
        // look up slot 1 and show the two-heart hint when there is no ability.
        if (info.ID == 1 || info.ID == 2)
        {
            _uniqueAbility[1].text = "---";
        }
        else
        {
			index = 1;
			abilityId = DataManager.liveAbility.GetAbilityId( info.ID, index, info.ability_lv[index] );
			ap = DataManager.ability.GetAbility(abilityId);
			if (ap == null)
            {
				_uniqueAbility[1].text = "なし（親密度♡♡で獲得）";
			}
			else
			{
				_uniqueAbility[1].text = ap.name;
			}
        }
    }

    void SetMatching(CharaInfo info)
    {
        if (info != null)
        {
            _objMatching.SetActive(true);
            int matching1 = BattleParam.GetJobMatching(info, JobType.Attacker);
            int matching2 = BattleParam.GetJobMatching(info, JobType.Rider);
            int matching3 = BattleParam.GetJobMatching(info, JobType.Shooter);
            SetMatchParam(0, matching1);
            SetMatchParam(1, matching2);
            SetMatchParam(2, matching3);
        }
    }

    void SetMatchParam(int index, int matchRate)
    {
        // Indices past the gauge array are ignored.
        if (index < _matchParam.Length )
        {
			// Gauge width is the match rate out of 150 times the base width, truncated. A rate of
			// 75 on a 300-wide base gives 0.5 × 300 = 150, and rates above 150 run past the base.
			float rate = matchRate / 150f;
			int offsetWidth = _matchParam[index]._gaugeBase.width;
			int offsetHeight = _matchParam[index]._gauge.height;
			_matchParam[index]._gauge.SetDimensions((int)(offsetWidth * rate), offsetHeight);
        }
    }

    //========================
    // ステータスの設定
    public void SetCardStatus(SelectStatus status, int no)
    {
        _state = status;
		
		string strDeck = string.Empty;
		// A non-negative deck number prefixes the tag with that deck's label and a line break.
		if(no >= 0)
        {
			strDeck = PartyConstants.kDeckNoStrLong[no] + "\n";
        }
        
		// Tap is re-enabled on every call; only MainLeader and PartyMember turn it off. That
		// blocks the click message but not a long press.
		_bTapEnable = true;

        switch (_state)
        {
        case SelectStatus.None:
        {
            _objStatusTag.SetActive(false);
            _relaterTexture.color = PartyConstants.kColorWhite;
        }
        break;
        case SelectStatus.SortBy:
        {
            _objStatusTag.SetActive(true);
            _statusTag.color = new Color(0 / 255F, 171 / 255F, 255 / 255F);
			_statusTagTxt.text = strDeck + "順番入替";
            _relaterTexture.color = PartyConstants.kColorWhite;
        }
        break;
        case SelectStatus.Selecting:
        {
            _objStatusTag.SetActive(true);
            _statusTag.color = new Color(255 / 255F, 84 / 255F, 84 / 255F);
			_statusTagTxt.text = strDeck + "はずす";
            _relaterTexture.color = PartyConstants.kColorGray30;
        }
        break;
        case SelectStatus.MainLeader:
        {
            _objStatusTag.SetActive(true);
            _statusTag.color = new Color(255 / 255F, 84 / 255F, 84 / 255F);
			_statusTagTxt.text = "リーダーは\nはずせません";
            _bTapEnable = false;
            _relaterTexture.color = PartyConstants.kColorGray30;
        }
        break;
        case SelectStatus.PartyMember:
        {
            _objStatusTag.SetActive(true);
            _statusTag.color = new Color(255 / 255F, 84 / 255F, 84 / 255F);
			_statusTagTxt.text = strDeck + "パーティメンバー";
            _bTapEnable = false;
			_relaterTexture.color = PartyConstants.kColorGray30;
        }
        break;
        case SelectStatus.Reinforce:
        {
            // Reinforce leaves the portrait colour as it was.
            _objStatusTag.SetActive(true);
            _statusTag.color = new Color(255 / 255F, 84 / 255F, 84 / 255F);
            _statusTagTxt.text = "強化可能";
        }
        break;
        }
    }

	#region 画面外ロード制御
	IEnumerator LoadCharaTanz()
	{
		bool exists = false;
		// Polls each frame until ApplyTo reports the texture applied; the shadow copy is applied
		// once afterwards.
		while( !exists )
		{
			exists = PartyTextureUtil.ApplyTo(_relaterTexture, _relaterTexName);
			yield return null;
		}

		_bLoadDone = true;
		PartyTextureUtil.ApplyTo(_relaterTextureS, _relaterTexName);
		yield return null;
	}

	private void StopCoroutines()
	{
		if( _coLoadChara != null ) StopCoroutine( _coLoadChara );
	}
	#endregion

	public void SetTouchEnable(bool flag)
    {
		_collider.enabled = flag;
    }

    #region Touch Controll
    public void UpdateOutside()
    {
		// The counter is checked before it grows, so a press must last past 0.5 seconds of frames.
		// Clearing _bPress after sending stops the release from sending a second message.
		if(_bPress)
        {
			// A cell that has moved, such as during list scrolling, cancels the press.
			if(!IsTapValid())
			{
				_tapCounter = 0f;
				_bPress = false;
				return;
			}
			if(_tapCounter > 0.5f)
            {
				_owner.SendMessage("RecvMsgLongTapChara", this);
				_bPress = false;
            }
			_tapCounter += Time.deltaTime;
        }
    }

	private bool IsTapValid()
	{
		bool bRet = true;

		// Compares the cell's own world position with its position at press time. Moving the cell
		// by more than 0.1 units, not moving the finger, makes the tap invalid.
		Vector3 offset = this.transform.position;
		float diff = (offset - _pressStartPos).magnitude;
		if(diff > 0.1f)
        {
			bRet= false;
        }
		return bRet;
	}

    void EventPressChara()
    {
        if(!_bPress)
        {
            _pressStartPos = this.transform.position;
            _tapCounter = 0f;
            _bPress = true;
        }
    }

    void EventReleaseChara()
    {
        if(_bPress)
        {
            if( IsTapValid() )
            {
				// If UpdateOutside did not fire the long press while the press was held, it is
				// reported here instead of a click.
				if(_tapCounter > 0.5f)
                {
					_owner.SendMessage("RecvMsgLongTapChara", this);
				}
                else if(_bTapEnable)
                {
					_owner.SendMessage("RecvMsgClickChara", this);
				}
            }
            _bPress = false;
        }
    }

    void EventDragOutChara()
    {
        // Dragging out cancels the press without sending anything.
        _bPress = false;
		_tapCounter = 0f;
    }
    #endregion
}
