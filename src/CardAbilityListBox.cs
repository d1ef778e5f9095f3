/*
 * A box that lists either a weapon's abilities as rows or a card's abilities as type slots, and
 * shows a balloon with details while an icon is held. InitializeWeapon spawns one
 * CardAbilityListItem per positive id and resizes the background, frame and collider to fit the
 * rows. InitializeCard resets the type slots and fills each one through SetAbilityIcon, which also
 * wires its press and release triggers. The balloon is created in Awake, hidden whenever the box
 * is disabled and destroyed with it; CheckScroll hides it once the box has moved.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CardAbilityListBox : BaseObject
{
	/// <summary>
	/// Input for both initializers: weapon info for InitializeWeapon, or card info and the helper
	/// flag for InitializeCard.
	/// </summary>
	public class InitDesc
	{
		public WeaponInfo	_weaponInfo;
		public CardInfo		_cardInfo;
		public Boolean		_bHelper;
	}


	/// <summary>
	/// One ability slot; its hidden fields record which ability it shows, so OpenWindow can build
	/// the balloon from _param.
	/// </summary>
	[System.Serializable]
	public class _AbilityInfo
	{
		[HideInInspector]
		public int _id;
	
		[HideInInspector]
		public abilityParameter _param;

		[HideInInspector]
		public bool _unlocked;

		public UILabel _name;
		public UISprite _icon;
		public BoxCollider _collider;
		public UIEventTrigger _trigger;
	}

	
	public UITable				_uiTable;
	public UISprite				_spriteBg;
	public UISprite				_spriteFrame;
	public GameObject			_objCardInfo;
	public GameObject			_objNormal;
	public GameObject			_objSP;
	public BoxCollider			_collider;

	public _AbilityInfo[]	_abilityInfo;
	public _AbilityInfo[]	_abilityInfoSP;

	public InitDesc			_initDesc;

	private List< CardAbilityListItem >		_abilityItemList;
	private GameObject						_objPrefab;

	private const string kResPath = "2D_WC/Prefab/Party/CardAbilityListBox";

	/// <summary>
	/// A single balloon shared by all slots.
	/// </summary>
	private AbilityBalloonWindow			_balloon;

	/// <summary>
	/// World position of the box when the balloon was opened, compared against in CheckScroll.
	/// </summary>
	private Vector3	_tmpPos;
	
	public static CardAbilityListBox Create( GameObject objParent )
	{
		GameObject child = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad( kResPath ) as GameObject);
		return child.GetComponent< CardAbilityListBox >();
	}

	void Awake()
	{
		_abilityItemList = new List< CardAbilityListItem >();
		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/CardAbilityListItem") as GameObject;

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
		_objPrefab = null;
		if( _balloon != null )
		{
			_balloon.Destroy();
			_balloon = null;
		}
	}



	public void InitializeWeapon( InitDesc desc )
	{
		// Null weapon info leaves the box and _initDesc untouched.
		if( desc._weaponInfo != null )
		{
			_initDesc = desc;
			InitializeWeapon( _initDesc._weaponInfo.abilities );
		}
	}


	private void InitializeWeapon( int[] ability )
	{
		_objCardInfo.SetActive( false );
		_objSP.SetActive( false );

		Transform transLast = null;

		if( ability != null )
		{
			GameObject child = null;
			CardAbilityListItem item = null;
			for( int i = 0; i < ability.Length; i++ )
			{
				// Ids of zero or below are skipped.
				if( ability[ i ] > 0 )
				{
					child = NGUITools.AddChild( _uiTable.gameObject, _objPrefab );
					item = child.GetComponent< CardAbilityListItem >();
					_abilityItemList.Add( item );
					
					item.Initialize( ability[ i ], i, null, true );
					transLast = child.transform;
				}
			}
		}
		
		_uiTable.Reposition();

		// Sizes come from the last row's y after Reposition. With the last row at y = -200, the
		// height is 108 + 200 = 308, the collider height is 326 and the collider center y is 90 -
		// 163 = -73.
		if( transLast != null )
		{
			int ww = _spriteBg.width;
			int hh = ( int )( 108.0f
							  - transLast.localPosition.y );
			_spriteBg.SetDimensions( ww, hh );
			_spriteFrame.SetDimensions( ww,  hh );
			
			Vector3 sizeCollider = _collider.size;
			_collider.size = new Vector3( sizeCollider.x, hh + 18.0f, sizeCollider.z );

			Vector3 centerCollider = _collider.center;
			_collider.center = new Vector3( centerCollider.x, 90.0f - _collider.size.y / 2.0f, centerCollider.z );
		}
	}


	public void InitializeCard( InitDesc desc )
	{
		if( desc._cardInfo != null )
		{
			heroCharaParameter hero = DataManager.hero.get( desc._cardInfo.ID );

			// A card whose ID has no hero entry is ignored.
			if( hero != null )
			{
				_initDesc = desc;
				InitializeCard( hero.ability_id, _initDesc._cardInfo, _initDesc._bHelper );
			}
		}
	}

	private void InitializeCard( int[] ability, CardInfo info, bool isHelper )
	{
		_objCardInfo.SetActive( true );
		_objSP.SetActive( false );

		// Each slot starts empty and hidden, with id -1 and the placeholder icon for type i + 1,
		// so types the card lacks stay hidden.
		for( int i = 0; i < _abilityInfo.Length; i++ )
		{
			_abilityInfo[ i ]._name.text = string.Empty;
			_abilityInfo[ i ]._id = -1;
			_abilityInfo[ i ]._icon.spriteName = GlobalUtil.GetAbilityTypeSpName((AbilityType)( i + 1), true, true, 0);
			_abilityInfo[ i ]._icon.gameObject.SetActive( false );
		}

		Transform transLast = null;

		if( ability != null )
		{
			for( int i = 0; i < ability.Length; i++ )
			{
				SetAbilityIcon( info, ability[ i ] );
			}
		}

		_uiTable.Reposition();


		if( transLast != null )
		{
			int ww = _spriteBg.width;
			int hh = ( int )( 90.0f
							  - transLast.localPosition.y );
			_spriteBg.SetDimensions( ww, hh );
			_spriteFrame.SetDimensions( ww,  hh );
			
			Vector3 sizeCollider = _collider.size;
			_collider.size = new Vector3( sizeCollider.x, hh - 2.0f + 64.0f, sizeCollider.z );

			Vector3 centerCollider = _collider.center;
			_collider.center = new Vector3( centerCollider.x, 108.0f - hh / 2.0f, centerCollider.z );
		}
	}

	private void SetAbilityIcon( CardInfo info, int id )
	{
		// Negative ids are ignored.
		if( id < 0 )
		{
			return;
		}

		abilityParameter param = DataManager.ability.GetAbility( id );
		if( param != null )
		{
			// The slot index is the type value minus one, which the fixed indices in the
			// OnClickIcon handlers rely on.
			int idx = ( int )param.ability_type - 1;

			EventDelegate delegateOpenWindow = null;
			_AbilityInfo abilityInfo = null;

			switch( param.ability_type )
			{
			case AbilityType.Attack:
				abilityInfo = _abilityInfo[ idx ];
				delegateOpenWindow = new EventDelegate( OnClickIconAttack );
				break;
			// Always abilities have no slot and are not shown.
			case AbilityType.Always:
				break;
			case AbilityType.Action:
				abilityInfo = _abilityInfo[ idx ];
				delegateOpenWindow = new EventDelegate( OnClickIconAction );
				break;
			case AbilityType.Field:
				abilityInfo = _abilityInfo[ idx ];
				delegateOpenWindow = new EventDelegate( OnClickIconField );
				break;
			case AbilityType.Musou:
				abilityInfo = _abilityInfo[ idx ];
				delegateOpenWindow = new EventDelegate( OnClickIconMusou );
				break;
			// Special abilities use the separate SP slot and make its group visible.
			case AbilityType.Special:
				_objSP.SetActive( true );
				abilityInfo = _abilityInfoSP[ 0 ];
				delegateOpenWindow = new EventDelegate( OnClickIconSpecial );
				break;
			}

			if( delegateOpenWindow != null && abilityInfo != null )
			{
				// Locked abilities keep the placeholder icon. Unlocked ones get their type icon,
				// which also depends on whether the card can awaken.
				bool unlocked = info.idx.IsUnlocked( info.ID, id );

				if( unlocked )
				{
					abilityInfo._icon.spriteName = GlobalUtil.GetAbilityTypeSpName(info.CanAwakening(),
										DataManager.ability.GetAbility( id ), true, false, true);
				}

				// Pressing the icon opens the balloon for this slot, and releasing it hides the
				// balloon.
				abilityInfo._trigger.onPress.Add( delegateOpenWindow );
				abilityInfo._trigger.onRelease.Add( new EventDelegate( () => {
					_balloon.Disable();
				} ) );
				abilityInfo._name.text = param.name;
				abilityInfo._id = id;

				abilityInfo._unlocked = unlocked;

				abilityInfo._icon.gameObject.SetActive( true );
				abilityInfo._param = param;
			}
		}
	}
	
	private bool IsAbilityValid( int id, CardInfo info, bool isHelper )
	{
		bool bValidAbility = false;
		
		if( info == null || isHelper == true )
		{
			bValidAbility = true;
		}
		else if( info.skillid != null )
		{
			foreach( int skillid in info.skillid )
			{
				if( skillid == id )
				{
					bValidAbility = true;
					break;
				}
			}
		}

		return bValidAbility;
	}

	/// <summary>
	/// These fixed indices must equal ability_type - 1 of the slot SetAbilityIcon filled; otherwise
	/// the balloon describes a different slot.
	/// </summary>
	void OnClickIconAttack()
	{
		int idx = 0;
		OpenWindow( _abilityInfo[ idx ] );
	}

	void OnClickIconAlways()
	{
		int idx = 4;
		OpenWindow( _abilityInfo[ idx ] );
	}

	void OnClickIconAction()
	{
		int idx = 2;
		OpenWindow( _abilityInfo[ idx ] );
	}

	void OnClickIconField()
	{
		int idx = 1;
		OpenWindow( _abilityInfo[ idx ] );
	}

	void OnClickIconMusou()
	{
		int idx = 3;
		OpenWindow( _abilityInfo[ idx ] );
	}

	void OnClickIconSpecial()
	{
		OpenWindow( _abilityInfoSP[ 0 ] );
	}

	/// <summary>
	/// The balloon is built from the slot's stored parameter as a potential ability and placed at
	/// the icon. The box position is saved so CheckScroll can tell when the list has scrolled.
	/// </summary>
	void OpenWindow( _AbilityInfo info )
	{
		AbilityInfo ability = new AbilityInfo();
		ability.Initialize(info._param, AbilityAddType.Potential, null);
		_balloon.DisplayInfo( ability, info._icon.cachedTransform.position, false );

		_tmpPos = cachedTransform.position;
	}


	/// <summary>
	/// Hides an open balloon once the box has moved more than 0.15 units vertically since it
	/// opened, so the balloon does not drift away from its icon.
	/// </summary>
	public void CheckScroll()
	{
		if( _balloon != null && _balloon.gameObject.activeSelf )
		{
			if( Math.Abs( ( cachedTransform.position - _tmpPos ).y) > 0.15f )
			{
				_balloon.Disable();
			}
		}
	}
}
