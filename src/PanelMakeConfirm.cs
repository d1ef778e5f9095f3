/*
 * Shows the confirmation dialog for making or remaking a weapon. The owner calls Initialize once
 * with the object that receives its button messages, then calls SetNormalRecipeInfo or
 * SetRecycleRecipeInfo with an id. Each setup cancels the pending texture coroutine and fills the
 * labels from DataManager. It rebuilds the material icons, checks money, materials and, for normal
 * recipes, free inventory space, and then shows either Yes/No or only Close. Button clicks reach
 * the owner through SendMessage, and the ability and material buttons open child windows that are
 * created on first use and reused after that.
 */
using System.Collections;
using UnityEngine;

public class PanelMakeConfirm : MonoBehaviour {

	#region Enums

	#endregion // Enums



	#region Constants

	/// <summary>
	/// Resources paths loaded through LoadUtil.ResourcesLoad; each of the two window prefabs is
	/// instantiated at most once per panel, because the created component is cached in a field.
	/// </summary>
	private const string kPathAbilityListWindow		= "2D_WC/Prefab/Party/AbilityListWindow";
	private const string kPathMaterialInfoWindow	= "2D_WC/Prefab/Party/MaterialInfoWindow";
	private const string kPrefabPath_MaterialIcon	= "2D_WC/Prefab/Party/MaterialIcon";
	
	#endregion // Constants
	
	
	
	#region Serialize members

	public UITexture	_weaponTex;
	public UILabel		_titleTxt;
	public UILabel		_weaponNameTxt;
	public UILabel		_needMoneyTxt;
	public UILabel		_ownedMoneyTxt;
	public UILabel		_confirmTxt;
	public UILabel		_recipeLvTxt;
	public UILabel		_productNumTxt;

	/// <summary>
	/// Parallel arrays indexed by material slot: SetMaterialInfo loops over _objMaterialInfo.Length
	/// and uses the same index in the other three, so each needs at least that many entries.
	/// </summary>
	public UILabel[]		_materialNumTxt		= null;
	public UILabel[]		_materialIDTxt		= null;
	public GameObject[]	_objMaterialInfo	= null;
	public GameObject[]	_nullMaterial		= null;

	public GameObject	_nullAbilityList	= null;
	public GameObject	_nullMeterialInfo	= null;

	public GameObject	_btnYes;
	public GameObject	_btnNo;
	public GameObject	_btnClose;
	public GameObject	_btnAbility;
	public Transform	_transCover;

	#endregion // Serialize members



	#region Public methods

	#endregion // Public methods



	#region Private methods

	#endregion // Private methods



	#region Protected methods

	
	#endregion // Protected methods



	#region Member variables

	/// <summary>
	/// Receives the SendMessage calls from the button handlers; while it is null because Initialize
	/// has not run, clicks on Yes, No and Close do nothing.
	/// </summary>
	private GameObject			_owner;

	private AbilityListWindow	_abilityListWindow;
	private MaterialInfoWindow	_materialInfoWindow;
	/// <summary>
	/// Kept so StopCoroutines can cancel the texture wait before another recipe is shown; it is
	/// never cleared after stopping.
	/// </summary>
	private IEnumerator			_coLoadTexture;
	/// <summary>
	/// Name of the card texture last requested; LoadWeapon compares against it to skip reloading
	/// the same card.
	/// </summary>
	private string				_weaponTexName;
	/// <summary>
	/// Used by the ability window; only the two setup methods assign it, and only on success, so
	/// after SetEmptyInfo it still holds the previous weapon's id.
	/// </summary>
	private int					_weaponId;

	#endregion // Member variables

	
	
	#region MonoBehaviour methods

	//-------------------------------------------------------------------------
	// 初期化
	//-------------------------------------------------------------------------
	private void Awake() {
		_weaponTexName		= string.Empty;
		_abilityListWindow	= null;
		_materialInfoWindow	= null;

		// Handlers are bound in Awake, before Initialize supplies the owner, which is why each
		// handler checks _owner for null.
		RegisterEventTrigger.SetClick(_btnYes,     new EventDelegate(EventClickYes));
		RegisterEventTrigger.SetClick(_btnNo,     new EventDelegate(EventClickNo));
		RegisterEventTrigger.SetClick(_btnClose,    new EventDelegate(EventClickClose));
		RegisterEventTrigger.SetClick(_btnAbility,  new EventDelegate(EventClickAbility));
	} // Awake()
	
	#endregion // MonoBehaviour methods
	
	
	
	#region MonoBehaviour messages
	
	public void Initialize(GameObject owner) {
		_owner = owner;
	}
	
	//----------------------------------------------------
	// 素材の所持数を設定
	//---------------------------------------------------- 
	private void SetMaterialInfo(NeedMaterial[] materialArray) {
		// Icons are added under _nullMaterial[i] on every call, and the icons from an earlier call
		// in that slot are destroyed first.
		GameObject prefab = LoadUtil.ResourcesLoad(kPrefabPath_MaterialIcon) as GameObject;

		// A slot is hidden when the array has no entry for it or its id or count is not positive;
		// e.g. with four slots and a two-entry array, slots 2 and 3 are hidden.
		for(int i=0; i<_objMaterialInfo.Length; i++) {
			if(materialArray.Length <= i) {
				_objMaterialInfo[i].SetActive(false);
				continue;
			}
			int		materialId = materialArray[i].id;	
			int		needNum    = materialArray[i].num;	
			if(materialId <= 0 || needNum <= 0) {
				_objMaterialInfo[i].SetActive(false);
				continue;				
			}
			_objMaterialInfo[i].SetActive(true);

			// Only children carrying MaterialIcon are removed, so any other decoration under the
			// slot stays; Unity's Destroy takes effect at the end of the frame, so the old icon
			// briefly coexists with the new one.
			foreach(Transform child in _nullMaterial[i].transform) {
				if(child.GetComponent<MaterialIcon>() != null) {
					Destroy(child.gameObject);
				}
			}
			GameObject	icon = NGUITools.AddChild(_nullMaterial[i],  prefab);
			icon.name        = "Material_" + i;
			MaterialIcon	material = icon.GetComponent<MaterialIcon>();
			material.Initialize(null, materialId, OnClickMaterialIcon, true);

			int		ownedNum = DataManager.user.player.GetWeaponMaterialNum(materialId);
			int		need     = needNum;
			// NGUI color markup: red when short, white otherwise, and "[-]" ends the color before
			// the slash; e.g. 3 owned of 5 needed gives "[ff0000]3[-]/5".
			_materialNumTxt[i].text = (ownedNum < need) ? "[ff0000]" : "[ffffff]";
			_materialNumTxt[i].text += ownedNum + "[-]/" + need;

			// The display name comes from the master weaponMaterial record for the id, not from
			// the player's owned data.
			weaponMaterial	weaponMaterialParam = DataManager.weaponMaterial.get(materialId);
			_materialIDTxt[i].gameObject.SetActive(true);
			_materialIDTxt[i].text = weaponMaterialParam.name;
		}
	} // SetMaterialInfo()

	/// <summary>
	/// Here the same id is used for both the recycle record and the weapon record, unlike
	/// SetNormalRecipeInfo, which maps a recipe id to a weapon through wid.
	/// </summary>
	public void SetRecycleRecipeInfo(int id) {
		// Cancelled before the early returns, so a slow texture from the previous selection cannot
		// land on this one.
		StopCoroutines();

		weaponRecycleParameter	recycleData = DataManager.weapon.getRecycle(id);
		if(recycleData == null) {
			SetEmptyInfo();		
			return;
		}

		weaponParameter weaponData = DataManager.weapon.get(id);
		if(weaponData == null) {
			SetEmptyInfo();		
			return;
		}

		_weaponId = weaponData.id;
		_weaponNameTxt.text = weaponData.name;
		// "#,0" prints whole numbers with group separators, e.g. 1234567 becomes "1,234,567" in
		// cultures that use commas.
		_needMoneyTxt.text  = recycleData.cost.ToString("#,0");
		
		// Reset to white first, because an earlier failed money check may have left it red.
		_ownedMoneyTxt.color = PartyConstants.kColorWhite;
		_ownedMoneyTxt.text  = DataManager.user.player.money.ToString("#,0");
		_titleTxt.text = "武器アビリティ変更";

		// Labels, texture, material slots and owned counts are filled before the checks, so they
		// show even when the action is refused.
		LoadWeapon(id);
		SetMaterialInfo(recycleData.material_ary);		
		SetOwnedData(_weaponId);		

		bool bCheckMaterial = CheckMaterial(recycleData.material_ary);
		bool bCheckMoney    = CheckMoney(recycleData.cost);

		// Only when every check passes does the user get Yes/No; otherwise only Close is offered.
		if(bCheckMaterial && bCheckMoney) {
			_confirmTxt.text = "この武器を再製作します。よろしいですか？";
			_btnYes.SetActive(true);
			_btnNo.SetActive(true);
			_btnClose.SetActive(false);
		}
		else {
			_btnYes.SetActive(false);
			_btnNo.SetActive(false);
			_btnClose.SetActive(true);			
			// When both checks fail, the material message assigned afterwards replaces the money
			// message, but the owned money stays red.
			if(bCheckMoney == false) {
				_confirmTxt.text = "所持金が足りません";
				_ownedMoneyTxt.color = PartyConstants.kColorRed;
			}
			if(bCheckMaterial == false) {
				_confirmTxt.text = "素材が足りません";
			}
		}

		// Both assignments run; the world-space assignment is the one that fixes the final
		// placement.
		_transCover.localPosition = Vector3.zero;
		_transCover.position      = Vector3.zero;
	} // SetRecycleRecipeInfo()
	
	public void SetNormalRecipeInfo(int id) {
		StopCoroutines();

		// Recipe id leads to the recipe record, whose wid selects the weapon shown, textured and
		// checked.
		weaponRecipeParameter	recipeData = DataManager.weapon.getRecipe(id);
		if(recipeData == null) {
			SetEmptyInfo();		
			return;
		}

		weaponParameter weaponData = DataManager.weapon.get(recipeData.wid);
		if(weaponData == null) {
			SetEmptyInfo();		
			return;
		}

		_weaponNameTxt.text = weaponData.name;
		_weaponId			= weaponData.id;
		_needMoneyTxt.text  = recipeData.cost.ToString("#,0");
		
		_ownedMoneyTxt.color = PartyConstants.kColorWhite;
		_ownedMoneyTxt.text  = DataManager.user.player.money.ToString("#,0");
		_titleTxt.text = "武器製作確認";

		LoadWeapon(recipeData.wid);
		SetMaterialInfo(recipeData.material_ary);		
		SetOwnedData(_weaponId);		

		// Adds the inventory-space check; with several failures the later assignment wins, so
		// space beats materials, which beats money.
		bool bCheckOwned    = CheckOwned();
		bool bCheckMaterial = CheckMaterial(recipeData.material_ary);
		bool bCheckMoney    = CheckMoney(recipeData.cost);

		if(bCheckMaterial && bCheckMoney && bCheckOwned) {
			_confirmTxt.text = "この武器を製作します。よろしいですか？";
			_btnYes.SetActive(true);
			_btnNo.SetActive(true);
			_btnClose.SetActive(false);
		}
		else {
			_btnYes.SetActive(false);
			_btnNo.SetActive(false);
			_btnClose.SetActive(true);			
			if(bCheckMoney == false) {
				_confirmTxt.text = "所持金が足りません";
				_ownedMoneyTxt.color = PartyConstants.kColorRed;
			}
			if(bCheckMaterial == false) {
				_confirmTxt.text = "素材が足りません";
			}
			if(bCheckOwned == false) {
				_confirmTxt.text = "所持枠に空きがありません";
			}
		}

		_transCover.localPosition = Vector3.zero;
		_transCover.position      = Vector3.zero;
	} // SetNormalRecipeInfo()

	/// <summary>
	/// Shows placeholders and hides every material slot; the title, recipe level, craft count,
	/// _weaponId and _weaponTexName are left as they were.
	/// </summary>
	private void SetEmptyInfo() {
		_confirmTxt.text = "データがありません";
		_btnYes.SetActive(false);
		_btnNo.SetActive(false);
		_btnClose.SetActive(true);
		_weaponNameTxt.text = string.Empty;
		_needMoneyTxt.text	= "---";

		_ownedMoneyTxt.text = "---";

		PartyTextureUtil.Default(_weaponTex, null);

		for(int i=0; i<_objMaterialInfo.Length; i++) {
			_objMaterialInfo[i].SetActive(false);
		}
	} // SetEmptyInfo()

	/// <summary>
	/// A new request and coroutine start only when the card file name differs from the last one;
	/// selecting the same weapon again keeps the texture already applied.
	/// </summary>
	private void LoadWeapon(int id) {
		string weaponCardFileName = TextureManager.GetWeaponCardFileName(id);
		if(weaponCardFileName.Equals(_weaponTexName) == false) {
			_weaponTexName = weaponCardFileName;
			// The load is requested only when TextureManager does not have the texture yet; either
			// way the coroutine then polls for it.
			if(TextureManager.Exists(_weaponTexName) == false) {
				TextureManager.LoadWeaponCardTexture(_weaponTexName);
			}
			_coLoadTexture = LoadWeaponTexture();
			StartCoroutine(_coLoadTexture);

		}
	} // LoadWeapon() 

	/// <summary>
	/// Retries ApplyTo once per frame while it returns false, then waits one more frame before
	/// finishing.
	/// </summary>
	private IEnumerator LoadWeaponTexture() {
		bool	exists = false;
		while(exists == false) {
			exists = PartyTextureUtil.	ApplyTo(_weaponTex, _weaponTexName);
			yield return null;
		}
		yield return null;
	} // LoadWeaponTexture()
	
	//----------------------------------------------------
	//  コルーチン停止
	//---------------------------------------------------- 
	private void StopCoroutines() {
		// StopCoroutine is given the same enumerator that StartCoroutine received, which is what
		// lets it find the running coroutine.
		if(_coLoadTexture != null) {
			StopCoroutine(_coLoadTexture);
		}
	} // StopCoroutines()

	//----------------------------------------------------
	//  所持数オーバーチェック
	//---------------------------------------------------- 
	private bool CheckOwned() {
		// Strict comparison: 99 weapons with a limit of 100 passes, 100 of 100 fails, since making
		// one more would exceed the limit.
		int				needNum = SingletonMonoBehaviour<WeaponManager>.Instance.GetTotalWeaponNum();
		int				ownedMax     = DataManager.user.player.weaponMax;

		return (needNum < ownedMax);
	} // CheckOwned()
	
	//----------------------------------------------------
	//  所持金チェック
	//---------------------------------------------------- 
	private bool CheckMoney(int cost) {
		bool	bCheck = true;
		
		// Equal amounts pass: cost 500 with 500 money returns true.
		if(cost > DataManager.user.player.money) {
			return false;
		}
		return bCheck;
	} // CheckMoney()

	//----------------------------------------------------
	//  素材チェック
	//---------------------------------------------------- 
	private bool CheckMaterial(NeedMaterial[] mat_array) {
		// Ids of zero or less are skipped, a material with no owned record counts as missing, and
		// an empty array passes.
		foreach(NeedMaterial needMaterial in mat_array) {
			if(needMaterial.id <= 0) {
				continue;
			}
			WeaponMaterialInfo	materialInfo = DataManager.user.player.GetWeaponMaterialInfo(needMaterial.id);
			if(materialInfo == null || needMaterial.num > materialInfo.NUM) {
				return false;
			}
		}
		return true;
	} // CheckMaterial()

	/// <summary>
	/// A weapon never owned shows a craft count of 0 and a recipe level of 1.
	/// </summary>
	private void SetOwnedData(int wid) {
		OwnedWeaponData	weaponData = DataManager.user.player.GetOwnedWeaponData(wid);

		if(weaponData == null) {
			_productNumTxt.text	= "0";
			_recipeLvTxt.text	= "1";
		}
		else {
			_productNumTxt.text	= weaponData.CREATECOUNT.ToString();
			_recipeLvTxt.text	= weaponData.LV.ToString();
		}
	} // SetOwnedData()

	//----------------------------------------------------
	// ボタンクリック通知
	//---------------------------------------------------- 
	private void EventClickYes() {
		// The message names must match receiver methods on the owner, such as PanelRecipeList's
		// RecvMsgMakeConfirmYes.
		if(_owner != null) {
			_owner.SendMessage("RecvMsgMakeConfirmYes");
		}
	} // EventClickYes()

	private void EventClickNo() {
		if(_owner != null) {
			_owner.SendMessage("RecvMsgMakeConfirmNo");
		}
	} // EventClickNo()

	private void EventClickClose() {
		if(_owner != null) {
			_owner.SendMessage("RecvMsgCloseWindow");
		}
	} // EventClickClose()

	/// <summary>
	/// Created under _nullAbilityList on the first click and reused afterwards; a click while it is
	/// showing is ignored.
	/// </summary>
	private void EventClickAbility() {
		// ウインドウ出ていたら抜ける
		if(_abilityListWindow != null &&
		   _abilityListWindow.gameObject.activeSelf == true) {
			return;
		}
		
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if(_abilityListWindow == null) {
			GameObject obj = NGUITools.AddChild(_nullAbilityList,  LoadUtil.ResourcesLoad(kPathAbilityListWindow) as GameObject);
			_abilityListWindow = obj.GetComponent<AbilityListWindow>();
		}
		
		_abilityListWindow.gameObject.SetActive(true);
		_abilityListWindow.SetInfo(gameObject, _weaponId, OnClickCloseAbilityWindow);
		_abilityListWindow.BringIn();
		
		// Moves the whole holder subtree to the "DetailCard" layer on every open, so the window
		// and its children share that layer.
		int toLay = LayerMask.NameToLayer("DetailCard");
		_nullAbilityList.SetLayerRecursively (toLay);
	} // EventClickAbility()

	/// <summary>
	/// Passed to the window as its close callback; Dismiss is called only while the window is
	/// active.
	/// </summary>
	private void OnClickCloseAbilityWindow() {
		if(_abilityListWindow != null &&
		   _abilityListWindow.gameObject.activeSelf == true) {
			Sound.SE.PlaySE("SE_CANCEL");
			_abilityListWindow.Dismiss();
		}		
	}// OnClickCloseAbilityWindow()

	/// <summary>
	/// Same create-once pattern as the ability window; the clicked icon is handed over so the
	/// window can describe that material.
	/// </summary>
	private void OnClickMaterialIcon(MaterialIcon icon) {
		// ウインドウ出ていたら抜ける
		if(_materialInfoWindow != null &&
		   _materialInfoWindow.gameObject.activeSelf == true) {
			return;
		}
		
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		if(_materialInfoWindow == null) {
			GameObject obj = NGUITools.AddChild(_nullMeterialInfo,  LoadUtil.ResourcesLoad(kPathMaterialInfoWindow) as GameObject);
			_materialInfoWindow = obj.GetComponent<MaterialInfoWindow>();
		}
		
		_materialInfoWindow.gameObject.SetActive(true);
		_materialInfoWindow.SetInfo(gameObject, icon, OnClickCloseMaterialWindow);
		_materialInfoWindow.BringIn();
	} // OnClickMaterialIcon()

	private void OnClickCloseMaterialWindow() {
		if(_materialInfoWindow != null &&
		   _materialInfoWindow.gameObject.activeSelf == true) {
			Sound.SE.PlaySE("SE_CANCEL");
			_materialInfoWindow.Dismiss();
		}		
	} // OnClickCloseMaterialWindow()

	/// <summary>
	/// Gives outside code the Yes button, for example PanelRecipeList.GetCreateWeaponOKBtn.
	/// </summary>
	public GameObject GetOKBtn() {
		return _btnYes;
	} // GetOKBtn()
	#endregion // MonoBehaviour messages

}
