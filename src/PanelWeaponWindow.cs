/*
 * Fills a weapon detail window from either an owned WeaponInfo or a card's WeaponData. Both
 * SetInfo overloads stop any running texture load and write the speed and range text. They then
 * look the weapon up in DataManager and, if it is found, set the rarity-coloured name, attack,
 * type and skill rows before calling LoadTexture. LoadTexture and the polling coroutine share
 * _texName and _coLoadTexture: a load starts only for a new file name, and StopCoroutines clears
 * _texName when it cuts a load short.
 */
using UnityEngine;
using System.Collections;

public class PanelWeaponWindow : MonoBehaviour {
	
	public UITexture 	_weaponTex;

	public UILabel		_weaponNameTxt;

	public UILabel		_weaponAtkTxt;

	public UILabel		_weaponSpdTxt;

	public UILabel		_weaponRangeTxt;

	public UILabel		_weaponTypeTxt;

	public UILabel[]	_weaponSkillTxt;

	public UISprite[]	_weaponSkillIcon;

	public GameObject[]	_objSkill;

	/// <summary>
	/// Handle of the running texture poll, or null when none is running; _texName is the file
	/// currently shown or loading.
	/// </summary>
	private 	IEnumerator	_coLoadTexture;
	private 	WeaponInfo  _weaponInfo;
	private	CardInfo.WeaponData _weaponData;

	private		string	_texName;

	/// <summary>
	/// Starts the window empty for the panel that holds it, so the first SetInfo loads a picture.
	/// </summary>
	public void Initialize(GameObject owner){
		StopCoroutines();
		_texName = string.Empty;
	}

	public void SetInfo(WeaponInfo weaponInfo){
		StopCoroutines();
		_weaponInfo = weaponInfo;
		_weaponData = null;

		_weaponSpdTxt.text = WeaponManager.GetAtkIntervalText(_weaponInfo.ID);

		_weaponRangeTxt.text = WeaponManager.GetAtkRangeText(_weaponInfo.ID);

		weaponParameter	wp = DataManager.weapon.get(_weaponInfo.ID);

		// An unknown ID returns after the speed and range are written, so the name, attack, type,
		// skills and texture from the previous weapon stay on screen.
		if(wp == null){
			return;
		}
		int	max_rarity = WeaponManager.GetWeaponAbilityRarityMax(_weaponInfo.abilities);
		// [-] closes the colour opened by the rarity code, so only the name is tinted.
		_weaponNameTxt.text = AbilityRarityExt.GetColorCode(max_rarity) + wp.name + "[-]";

		_weaponAtkTxt.text = wp.ap.ToString();

		_weaponTypeTxt.text = WeaponTypeExt.GetTypeSting(wp.type);

		// Row i is hidden when abilities is null, has fewer than i+1 entries, or holds 0 or less
		// at i; e.g. abilities {12, 0} over three rows shows only the first row.
		for(int i = 0; i < _objSkill.Length; i++ ){
			if(_weaponInfo.abilities == null || (_weaponInfo.abilities.Length  <= i || _weaponInfo.abilities[i] <= 0)){
				_objSkill[i].SetActive(false);
			}
			else{
				_objSkill[i].SetActive(true);
				_weaponSkillTxt[i].text = WeaponManager.GetWeaponAbilityName(weaponInfo.abilities[i]);
			}
		}
		LoadTexture(_weaponInfo.ID);

	}

	public void SetInfo(CardInfo.WeaponData weaponData){
		StopCoroutines();
		_weaponData = weaponData;
		_weaponInfo = null;
		
		_weaponSpdTxt.text = WeaponManager.GetAtkIntervalText(weaponData.wid);
		
		_weaponRangeTxt.text = WeaponManager.GetAtkRangeText(weaponData.wid);
		
		weaponParameter	wp = DataManager.weapon.get(weaponData.wid);
		
		if(wp == null){
			return;
		}

		int		max_rarity = WeaponManager.GetWeaponAbilityRarityMax(weaponData.abilities);
		_weaponNameTxt.text = AbilityRarityExt.GetColorCode(max_rarity) + wp.name + "[-]";
		
		_weaponAtkTxt.text = wp.ap.ToString();
		
		_weaponTypeTxt.text = WeaponTypeExt.GetTypeSting(wp.type);
		
		for(int i = 0; i < _objSkill.Length; i++ ){
			if(_weaponData.abilities == null || (_weaponData.abilities.Length <= i || weaponData.abilities[i] <= 0)){
				_objSkill[i].SetActive(false);
			}
			else{
				_objSkill[i].SetActive(true);
				_weaponSkillTxt[i].text = WeaponManager.GetWeaponAbilityName(weaponData.abilities[i]);
			}
		}
		LoadTexture(weaponData.wid);
	}


	/// <summary>
	/// Starts a load only when the file name changes or an earlier load was stopped; showing the same weapon again keeps the
	/// current texture.
	/// </summary>
	private	void	LoadTexture(int id){
		string      texName     = TextureManager.GetWeaponCardFileName(id);
		if (!texName.Equals(_texName))
		{
			_texName = texName;
			if (!TextureManager.Exists(_texName))
			{
				TextureManager.LoadWeaponCardTexture(_texName);
			}
		
			_coLoadTexture = LoadWeaponTexture();
			StartCoroutine(_coLoadTexture);
		}
	}

	private	IEnumerator	LoadWeaponTexture()
	{
		// テクスチャ確保待ち
		bool exists = false;
		// Polls once per frame until ApplyTo reports that the texture was applied, then clears the
		// handle.
		while(!exists)
		{
			exists = PartyTextureUtil.ApplyTo(_weaponTex, _texName);
			yield return null;
		}
		_coLoadTexture = null;
		yield return null;
	}

	private	void	StopCoroutines(){
		if(_coLoadTexture != null){
			StopCoroutine(_coLoadTexture);
			_coLoadTexture = null;
			_texName = null;
		}
	}
}
