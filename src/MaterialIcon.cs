/*
 * Shows one weapon material as a tappable party icon. Initialize stores the click callback, the
 * owned-count record and the id, then SetInfo clears the cached values and refills owned count,
 * name and rarity from the weaponMaterial master table before it optionally requests the icon
 * texture. Awake routes the trigger's click to EventClickMaterial, which hands this icon to the
 * stored callback. An id of zero or less is a blank slot: it gets the blank texture and no load
 * request.
 */
using System;
using UnityEngine;

public class MaterialIcon : PartyBaseIcon
{
	public UIEventTrigger _evTrigger;
	public UILabel _ownedNumTxt;

	private WeaponMaterialInfo _info;
	private int _id;
	private int _rarity;
	private int _ownedNum;
	private string _nameKana;
	private string _name;
	private Action<MaterialIcon> _onClickIconCallBack;

	public MaterialIcon()
	{
	}
	public WeaponMaterialInfo WepMaterialInfo {
		get {
			return _info;
		}
	}

	public int Id {
		get {
			return _id;
		}
	}

	public int Rarity {
		get {
			return _rarity;
		}
	}

	public int OwnedNum {
		get {
			return _ownedNum;
		}
	}

	public string NameKana {
		get {
			return _nameKana;
		}
	}

	public string Name {
		get {
			return _name;
		}
	}

	private void Awake()
	{
		_texName = string.Empty;
		_evTrigger.onClick.Add(new EventDelegate(new EventDelegate.Callback(EventClickMaterial)));
	}

	/// <summary>
	/// Passing bLoadTex as false defers the texture; LoadTexture can be called later for the same
	/// id.
	/// </summary>
	public void Initialize( WeaponMaterialInfo info, int id, Action<MaterialIcon> onClickIconCB, bool bLoadTex = true)
	{
		_onClickIconCallBack = onClickIconCB;
		_info = info;
		_id = id;
		SetInfo( _id, _info, bLoadTex );
	}

	private void SetInfo( int id, WeaponMaterialInfo info, bool bLoadTex )
	{
		StopCoroutines();
		_ownedNum = 0;
		_nameKana = string.Empty;
		_rarity = 0;
		// 空の場合はブランク用のアイコンを表示する
		if( id <= 0 ){
			PartyTextureUtil.Default( _iconTexture, TextureManager.GetBlankIconTex(), null );
		} else {
			// A null info leaves the owned count at 0, while name and rarity still come from
			// master data.
			if( info != null ){
				_ownedNum = info.NUM;
			}
			weaponMaterial materialData = DataManager.weaponMaterial.get( id );
			if( materialData != null ){
				_nameKana = materialData.name_kana;
				_name     = materialData.name;
				_rarity   = materialData.rarity;
			}
			// テクスチャを読み込む
			if( bLoadTex ){
				LoadTexture();
			}
		}
	}

	public void LoadTexture()
	{
		if( gameObject.activeSelf == false )return;

		// 空データは除く
		if( _id <= 0 )return;
		RequestLoadTexture( _id, IconType.Material );
	}

	public float GetLocalPositionX()
	{
		return cachedTransform.localPosition.x;
	}

	public void DispOwnedNum()
	{
		if( _ownedNumTxt != null ){
			_ownedNumTxt.gameObject.SetActive( true );
			_ownedNumTxt.text = _ownedNum.ToString();
		}
	}

	private void EventClickMaterial()
	{
		if( _onClickIconCallBack != null ){
			_onClickIconCallBack( this );
		}
	}
}
