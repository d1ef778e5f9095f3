/*
 * Fills a popup from a MaterialIcon: name and owned count come from the icon, its texture is
 * copied across, and the profile text is looked up in weaponMaterial master data by the icon's Id.
 * The window is then opened with the owner and the close callback.
 */
using System;
using UnityEngine;

public class MaterialInfoWindow : PartyBasePopupWindow
{
	public UITexture _iconTex;
	public UILabel _nameTxt;
	public UILabel _ownedNumTxt;
	public UILabel _locateTxt;

	public MaterialInfoWindow()
	{
	}

	private void Awake()
	{
	}

	public void SetInfo( GameObject owner, MaterialIcon icon, Action onClickCloseCB )
	{
		_nameTxt.text = icon.Name;
		_ownedNumTxt.text = icon.OwnedNum.ToString();
		PartyTextureUtil.Copy( icon._iconTexture, _iconTex );
		weaponMaterial material = DataManager.weaponMaterial.get( icon.Id );
		_locateTxt.text = material.profile;

		InitWindow( owner, onClickCloseCB );
	}
}
