/*
 * Popup listing a weapon's fixed ability and the pool of abilities it can draw from. SetInfo
 * destroys rows from any earlier call, fills the header texts and spawns one AbilityListItem per
 * pool id under the grid. It then calls InitWindow, moves the grid to the DetailCard layer, sorts
 * the rows with SortByNumericName and scrolls back to the start. Each row is named after its
 * ability id, and that name is what the sort reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbilityListWindow : PartyBasePopupWindow
{
	public UIScrollView	_dragPanel;
	public UIGrid		_uiGrid;
	public GameObject	_objFixedAbility;
	public GameObject	_objLotteryAbility;
	public Transform	_transTop;
	public UILabel		_fixedAbilityName;
	public UILabel		_lotteryTxt;


	private GameObject					_objPrefab;
	private List<AbilityListItem>		_listItems;
	private int							_weaponId;


	void Awake()
	{
		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/AbilityListItem") as GameObject;
		_listItems = new List< AbilityListItem >();
	}

	void OnDestroy()
	{
		_objPrefab = null;
	}

	
	public void SetInfo( GameObject owner, int weaponId, System.Action onClickCloseCB )
	{
		_weaponId = weaponId;
		weaponParameter weapon = DataManager.weapon.get( _weaponId );

		GameObject			child = null;
		AbilityListItem		item = null;

		// Rows from a previous SetInfo are destroyed so that repeated calls do not stack entries.
		if( _listItems.Count > 0 )
		{
			foreach( AbilityListItem tmp in _listItems )
			{
				NGUITools.Destroy( tmp.gameObject );
			}
			_listItems.Clear();
		}

		// The number of abilities drawn is the weapon's rarity cast to int.
		_lotteryTxt.text = "この中から" + (( int )weapon.rarity).ToString() + "つのアビリティが抽選されます";
		abilityParameter abl = DataManager.ability.GetAbility( weapon.fixed_ability );
		if( abl != null )
		{
			_fixedAbilityName.text = abl.name;
		}
		else
		{
			// With no fixed ability, its block is hidden and the lottery block moves up to the
			// _transTop position.
			_objFixedAbility.SetActive( false );
			_objLotteryAbility.transform.localPosition = _transTop.localPosition;
		}

		weaponLotteryAbility l_weaponAbilities = DataManager.weapon.getLotteryAbility( weapon.ability_table_id );
		if( l_weaponAbilities == null || l_weaponAbilities.ability_ary == null )
		{
			_objLotteryAbility.SetActive( false );
		}
		else
		{
			_objLotteryAbility.SetActive( true );
			for( int i = 0, max = l_weaponAbilities.ability_ary.Length; i < max; i++ )
			{
				child = NGUITools.AddChild( _uiGrid.gameObject, _objPrefab );
				// Naming the row by its id lets SortByNumericName order the rows numerically.
				child.name = l_weaponAbilities.ability_ary[ i ].ToString();
				item = child.GetComponent< AbilityListItem >();
				item.Initialize( l_weaponAbilities.ability_ary[ i ] );
				_listItems.Add( item );
			}
		}

		InitWindow( owner, onClickCloseCB );

		int layer = LayerMask.NameToLayer( "DetailCard" );
		this._uiGrid.gameObject.SetLayerRecursively( layer );


		// モーダルレイヤバグの回避.
		_dragPanel.DisableSpring();
		_uiGrid.onCustomSort = SortByNumericName;
		_uiGrid.Reposition();
		ResetListPosition();
	}

	/// <summary>
	/// Numeric names are ordered by id / 100 ascending, then by id descending within the same
	/// hundred; for example 1305, 1203, 1207 sort as 1207, 1203, 1305. Any pair that is not both
	/// numeric falls back to reverse string order.
	/// </summary>
	public int SortByNumericName( Transform a, Transform b )
	{
		int iA, iB;
		if (int.TryParse( a.name, out iA ) && int.TryParse( b.name, out iB ))
		{ // is numeric order
            // 十の位以下を切り捨て
            int tempA = iA / 100;
            int tempB = iB / 100;
            
            if( tempA == tempB )
            {
                // id比較
                return iB.CompareTo( iA );
            }
            else
            {
                return tempA.CompareTo(tempB);
            }
		}
		else
		{ // standard string order
		  return System.String.Compare( b.name, a.name );
		}
	}



	/// <summary>
	/// ResetPosition snaps the view, then moving by the negated local position returns the panel to
	/// its local origin.
	/// </summary>
	private void ResetListPosition()
	{
		_dragPanel.DisableSpring();
		_dragPanel.ResetPosition();
		Vector3 pos = _dragPanel.transform.localPosition;
		pos *= -1.0f;
		_dragPanel.MoveRelative( pos );
	}
}
