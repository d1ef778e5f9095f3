/*
 * Shows one ability's name, description and type icon in a popup built from a prefab under a given
 * parent. SetInfo fills the labels and picks a locked or unlocked icon, then passes the owner and
 * close callback to InitWindow.
 */
using UnityEngine;

public class AbilityInfoWindow : PartyBasePopupWindow
{
	private const string kResPath = "2D_WC/Prefab/Party/AbilityInfoWindow";

	public UILabel _nameTxt;
	public UILabel _instTxt;
	public UISprite _icon;

	private int	_abilityId;


	public static AbilityInfoWindow Create( GameObject objParent )
	{
		GameObject child = NGUITools.AddChild(objParent, LoadUtil.ResourcesLoad( kResPath ) as GameObject);
		return child.GetComponent< AbilityInfoWindow >();
	}
	
	
	public void SetInfo( GameObject owner, int abilityId, bool unlocked, System.Action onClickCloseCB )
	{
		_abilityId = abilityId;
		string inst = string.Empty;
		string name = string.Empty;

		abilityParameter param = DataManager.ability.GetAbility( _abilityId );
		// An ability id with no entry clears both labels and leaves the icon's current sprite.
		if( param != null )
		{
			name = param.name;
			inst = param.text;

			_icon.spriteName = GlobalUtil.GetAbilityTypeSpName(param, true, !unlocked, false);
		}
		_instTxt.text = inst;
		_nameTxt.text = name;

		InitWindow( owner, onClickCloseCB );
	}
}
