/*
 * Shows up to three potential-ability icons for a character card and opens a shared balloon with
 * ability details while an icon is pressed. Initialize resolves the hero data, clears every entry
 * and fills each slot from the hero's potential list. Presses go through OnClickIcon01-03 to
 * OpenWindow, and a release hides the balloon. The balloon is created in Awake, hidden on disable
 * and destroyed with this object. CheckScroll also hides it once the box scrolls away from where
 * it opened.
 */
using UnityEngine;

/// <summary>
/// キャラデータ表示
/// </summary>
public class CardPotentialListBox : BaseObject
{
	public class InitDesc
	{
		public CardInfo		_cardInfo;
		public bool 		_bHelper;
	}

	const string kResPath = "2D_WC/Prefab/Party/CardPotentialListBox";

	[System.Serializable]
	public class _PotentialInfo
	{
		[HideInInspector]
		public int				_id;
		[HideInInspector]
		public abilityParameter	_param;

		[HideInInspector]
		public UILabel			_name;

		public UILabel			_lv;
		public UISprite			_icon;
		public BoxCollider		_collider;
		public UIEventTrigger	_trigger;
	}

	public _PotentialInfo[]	_potentialInfo;
	/// <summary>
	/// Kept only after the hero lookup succeeds; OpenWindow reads its card info.
	/// </summary>
	public InitDesc			_initDesc;

	private AbilityBalloonWindow _balloon;
	/// <summary>
	/// World position of this box when the balloon last opened, compared by CheckScroll.
	/// </summary>
	private Vector3			_tmpPos;
		
	public static CardPotentialListBox Create(GameObject objParent)
	{
		// プレハブ取得
		var obj = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return obj.GetComponent<CardPotentialListBox>();
	}

	void Awake()
    {
		_balloon = AbilityBalloonWindow.Create();
		_balloon.Disable();
    }

    void OnDisable()
    {
        if( _balloon != null )
        {
            _balloon.Disable();
        }
    }

	void OnDestroy()
    {
        if( _balloon != null )
        {
            _balloon.Destroy();
            _balloon = null;
        }
    }

	public void Initialize(InitDesc desc)
	{
		if(desc._cardInfo == null )
        {
			return;
        }

		var charaParam = DataManager.hero.get(desc._cardInfo.ID);
		if(charaParam == null ) return;

		_initDesc = desc;
		Initialize(charaParam.potentialDataList, _initDesc._cardInfo, _initDesc._bHelper);
	}

	private void Initialize(potentialData[] potentialList, CardInfo info, bool isHelper)
	{
		for( int i = 0; i < _potentialInfo.Length; i++ )
		{
			_potentialInfo[i]._name.text = string.Empty;
			_potentialInfo[i]._lv.text = string.Empty;
			_potentialInfo[i]._id = -1;
			_potentialInfo[i]._icon.gameObject.SetActive(false);
		}

		if( potentialList != null )
		{
			for( int i = 0; i < potentialList.Length; i++ )
			{
				SetPotentialIcon(info, potentialList[i].ability_id, i);
			}
		}
	}
	private void SetPotentialIcon(CardInfo info, int id, int index)
    {
		// Only negative ids are skipped, so id 0 still goes to the ability lookup.
		if(id < 0 )
        {
			return;
        }
		
		var ability = DataManager.ability.GetAbility(id);
		var chara = DataManager.hero.get(info.ID);
		if(ability != null && chara != null)
        {
			EventDelegate ed = null;
            // Only slots 0 to 2 get a press handler; for any later index ed stays null and the
            // slot stays blank.
            if (index == 0)
            {
				ed = new EventDelegate(OnClickIcon01);
            }
            else if (index == 1)
            {
				ed = new EventDelegate(OnClickIcon02);
            }
            else if (index == 2)
            {
				ed = new EventDelegate(OnClickIcon03);
            }

            if (ed != null)
            {
				int lv = info.GetPotentialLv(index);
				if(lv > 0)
				{
                    // At or above the entry's max_lv the level label turns red (255,75,75); below
                    // it, the label is white.
                    if (lv >= chara.potentialDataList[index].max_lv)
                    {
						_potentialInfo[index]._lv.color = new Color(255/255f, 75/255f, 75/255f);
                    }
					else
					{
						_potentialInfo[index]._lv.color = new Color(255/255f, 255/255f, 255/255f);
					}
					_potentialInfo[index]._lv.enabled = true;
					_potentialInfo[index]._lv.text = "LV" + lv.ToString();
					_potentialInfo[index]._icon.spriteName = GlobalUtil.GetAbilityTypeSpName(info.CanAwakening(), DataManager.ability.GetAbility(id), true, false);
				}
				else
				{
					_potentialInfo[index]._lv.enabled = false;
					_potentialInfo[index]._icon.spriteName = GlobalUtil.GetAbilityTypeSpName(info.CanAwakening(), DataManager.ability.GetAbility(id), true, true);
				}
				// Handlers are appended to the trigger's lists, not replaced.
				_potentialInfo[index]._trigger.onPress.Add( ed );

				_potentialInfo[index]._trigger.onRelease.Add(new EventDelegate(()=>{
					_balloon.Disable();
				}));
				
				int abilityLv = info.GetPotentialLv( index );
				_potentialInfo[index]._name.text = info.GetPotentialAbilityName( index, abilityLv );
				_potentialInfo[index]._id = id;
				_potentialInfo[index]._icon.gameObject.SetActive(true);
				_potentialInfo[index]._param = ability;
            }
        }
    }

	/// <summary>
	/// Valid when there is no card or the card is a helper. Otherwise the id must appear in the
	/// card's skillid list, and the result is false when that list is null.
	/// </summary>
	private bool IsAbilityValid(int id, CardInfo info, bool isHelper)
	{
		bool bValid = false;
		if( info == null || isHelper )
		{
			bValid = true;
		}
		else if( info.skillid == null )
		{
			bValid = false;
		}
		else
		{
			foreach( int skillId in info.skillid )
			{
				if( skillId == id )
				{
					bValid = true;
					break;
				}
			}
		}
		return bValid;
	}

	private void OnClickIcon01()
	{
		OpenWindow(_potentialInfo[0], 0);
	}

	private void OnClickIcon02()
	{
		OpenWindow(_potentialInfo[1], 1);
	}

	private void OnClickIcon03()
	{
		OpenWindow(_potentialInfo[2], 2);
	}

	private void OpenWindow(_PotentialInfo info, int idx)
	{
		var data = new AbilityInfo();
		data.Initialize(info._param, AbilityAddType.Potential);

		// The balloon is anchored at the pressed icon's world position.
		_balloon.DisplayInfo(_initDesc._cardInfo, idx, data, info._icon.cachedTransform.position, false);

		_tmpPos = cachedTransform.position;
	}
	public void  CheckScroll()
    {
        if (_balloon != null)
        {
			if(_balloon.gameObject.activeSelf)
            {
				// Hides the balloon once the box has moved more than 0.15 world units vertically
				// since it opened. For example, opened at y 1.00 and now at 0.80 gives 0.20, so it
				// closes.
				if(Mathf.Abs((cachedTransform.position - _tmpPos).y) > 0.15f)
                {
					_balloon.Disable();
                }
            }
        }
    }
}
