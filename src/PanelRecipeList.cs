/*
 * Shows the recipe list screen on top of PartyBaseScrollView: recipe items from WeaponManager plus
 * money, recipe and weapon counts. After Initialize, CreateRecipeList builds or refreshes the
 * items. A RecvMsgClickRecipe message with an id opens a PanelMakeConfirm, which answers through
 * the RecvMsg methods by SendMessage. Yes passes the selected id to _reqMakeWeaponCB, and _bMake
 * then blocks further requests until CreateRecipeList or Reset clears it. Dragging is off while
 * the confirm panel is open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelRecipeList : PartyBaseScrollView {

	#region Types
	/// <summary>
	/// Owner callbacks; each one is checked for null before it is called.
	/// </summary>
	public class InitDesc
	{
		public System.Action<ArrowParameter> _setArrowParamCB;
		public System.Action<WeaponManager.ListType> _onClickSortCB;
		public System.Action<int>		_reqMakeWeaponCB;

		public InitDesc()
		{
		}
	}

	#endregion // Types


	#region Constants

	private const string kPrefabPath_RecipeListItem		= "2D_WC/Prefab/Party/RecipeListItem";
	private const string kPrefabPath_ButtonSort			= "2D_WC/Prefab/Party/ButtonSort";
	private const string kPrefabPath_PanelMakeConfirm	= "2D_WC/Prefab/Party/Panel_MakeConfirm";

	#endregion // Constants



	#region Serialize members

	public UILabel			_ownedMoney;			// 所持金
	public UILabel			_ownedRecipeNum;		// 現在のレシピ数
	public UILabel			_ownedWeaponNum;		// 現在の武器数
	public UILabel			_weaponNumMax;			// 所持武器の上限
	
	public GameObject		_nullPanelConfirm;
	public GameObject		_nullPanelResult;
	public GameObject		_nullSortBtn;

	#endregion // Serialize members



	#region Public methods



	#endregion // Public methods



	#region Private methods

	#endregion // Private methods



	#region Protected methods

	
	#endregion // Protected methods



	#region Member variables
	
	/// <summary>
	/// The item prefab is loaded in Awake and released in OnDestroy; CreateRecipeList instantiates
	/// it for recipes not yet listed.
	/// </summary>
	private GameObject							_objPrefab;
	private PanelMakeConfirm					_panelMakeConfirm;
	private PanelMakeResult						_panelMakeResult;
	private ButtonSort							_buttonSort;

	private List<RecipeListItem>				_recipeList;
	/// <summary>
	/// Recipe id from the last click, passed on when Yes is pressed.
	/// </summary>
	private int									_selectedId;
	/// <summary>
	/// Set on Yes when a make callback exists, so repeated Yes presses send only one request.
	/// </summary>
	private bool								_bMake;
	
	private InitDesc							_initDesc;			// コールバックデータ
	
	#endregion // Member variables



	#region MonoBehaviour methods

	//-------------------------------------------------------------------------
	// 初期化
	//-------------------------------------------------------------------------
	private void Awake() {
		_objPrefab = LoadUtil.ResourcesLoad(kPrefabPath_RecipeListItem) as GameObject;
	} // Awake()

	private void OnDestroy() {
		_objPrefab = null;
	} // OnDestroy()
	
	#endregion // MonoBehaviour methods


	#region MonoBehaviour messages
	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
		
		_panelMakeConfirm	= null;
		_panelMakeResult	= null;
		_buttonSort			= null;
		
		_recipeList		= new List<RecipeListItem>();
	}
	
	//----------------------------------------------------
	//  レシピリスト作成
	//---------------------------------------------------- 
	public void CreateRecipeList(bool listReset, bool posReset) {
		GameObject				obj      = null;
		RecipeListItem			item     = null;
		RecipeListItem			oldItem  = null;

		// Cleared here so a new request becomes possible once the list has been refreshed after
		// making.
		_bMake = false;

		// With listReset every item is destroyed; otherwise all are disabled and only those
		// returned again are re-enabled, so leftover items stay disabled and Update skips them.
		if(listReset) {
			if(_recipeList.Count > 0) {
				foreach (RecipeListItem wep in _recipeList) {
					NGUITools.Destroy(wep.gameObject);
				}
				_recipeList.Clear();
			}
		}
		else {
			foreach(RecipeListItem wep in _recipeList) {
				wep.SetDisable(true);
			}
		}

		// レシピリスト
		int		type = WeaponManager.GetWeaponSortIndex(WeaponManager.ListType.Recipe_List);
		int		bit  = WeaponManager.GetWeaponFilterFlag(WeaponManager.ListType.Recipe_List);
		List<WeaponManager.RecipeMember>	members = SingletonMonoBehaviour<WeaponManager>.Instance.GetAllRecipes((WeaponUtil.SortType)type, bit);

		// The sort button is created once and reused; only its label is updated on later calls.
		if(_buttonSort == null) {
			obj               = NGUITools.AddChild(_nullSortBtn,  LoadUtil.ResourcesLoad(kPrefabPath_ButtonSort) as GameObject);
			_buttonSort       = obj.GetComponent<ButtonSort>();
			_buttonSort.Initialize(gameObject);
		}
		
		_buttonSort.SetWeaponSortName((WeaponUtil.SortType)type);

		if(members != null) {
            for(int j=0; j<members.Count; j++) {
                // Existing items are matched by recipe ID and reused, which keeps their objects
                // instead of creating new ones.
                oldItem = _recipeList.Find(data=> {return data.ID==members[j]._id;});
				if(oldItem == null) {
					obj  = NGUITools.AddChild(_uiTable.gameObject,  _objPrefab);
					item = obj.GetComponent<RecipeListItem>();
					_recipeList.Add(item);
					item.Initialize(gameObject, members[j], false);
				}
				else {
					item = oldItem;
					item.SetDisable(false);
				}
				
				if(item != null) {
					// Names follow the new list order, e.g. position 4 gives "RecipeListItem_004".
					item.gameObject.name = string.Format ("RecipeListItem_{0:D3}",  j);
				}
			}
		}

		RefreshMoney();
		_ownedRecipeNum.text = SingletonMonoBehaviour<WeaponManager>.Instance.GetTotalRecipeNum().ToString();
		_ownedWeaponNum.text = SingletonMonoBehaviour<WeaponManager>.Instance.GetOwnedWeaponNumString();

		// Scroll position and slide-in are reset only on request, so refreshing after making can
		// keep the user's place.
		if(posReset) {
			ListSlideIn(0);
			ResetListPosition();
		}
		
		if(_initDesc != null && _initDesc._setArrowParamCB != null)
		{
			ArrowParameter param = new ArrowParameter(_scView, 48, new Vector3(-452, 250, 0), new Vector3(+324, 250, 0));
			_initDesc._setArrowParamCB(param);
		}
		
		// Running Update directly applies culling and textures in the same frame as the rebuild.
		Update();
	} // CreateRecipeList()
	
	//----------------------------------------------------
	// 所持金の更新
	//---------------------------------------------------- 
	public void RefreshMoney() {
		_ownedMoney.text = DataManager.user.player.money.ToString("#,0");
	} // RefreshMoney()

	//----------------------------------------------------
	// テクスチャの読み込み
	//---------------------------------------------------- 
	private void Update () {
		float		pos = _dragPanel.transform.localPosition.x;
		foreach(RecipeListItem item in _recipeList) {
			if(item.IsDisable == false) {
				// Same visible band as the material list: an item stays active only while its x
				// plus the drag offset lies within [-800, 1800].
				if(item.GetLocalPositionX() + pos < -800 || 1800 < item.GetLocalPositionX() + pos) {
					item.gameObject.SetActive(false);
				}
				else {
					item.gameObject.SetActive(true);
					item.SetTexture();
				}
			}
		}
	} // Update()
	#endregion // MonoBehaviour messages

	/// <summary>
	/// Child panels are hidden when this panel is disabled, so they do not reappear open on the
	/// next enable.
	/// </summary>
	private void OnDisable() {
		if(_panelMakeConfirm != null) {
			_panelMakeConfirm.gameObject.SetActive(false);
		}
		if(_panelMakeResult != null) {
			_panelMakeResult.gameObject.SetActive(false);
		}
	} // OnDisable()

	//----------------------------------------------------
	// 状態のリセット
	//----------------------------------------------------
	public void Reset() {
		// Clears the make guard, re-enables dragging and hides both child panels.
		_bMake = false;
		_dragPanel.enabled = true;
		if(_panelMakeConfirm != null) {
			_panelMakeConfirm.gameObject.SetActive(false);
		}
		if(_panelMakeResult != null) {
			_panelMakeResult.gameObject.SetActive(false);
		}
	} // Reset()

	//----------------------------------------------------
	// ボタンクリック通知
	//---------------------------------------------------- 
	private void EventClickSort() {
		if(_initDesc != null && _initDesc._onClickSortCB != null)
		{
			// Sorting itself is left to the owner, which is told which list asked.
			_initDesc._onClickSortCB(WeaponManager.ListType.Recipe_List);
		}
	} // EventClickSort()
	
	/// <summary>
	/// レシピがクリックされた時
	/// </summary>
	private void RecvMsgClickRecipe(int id) {
		// ウインドウ出ていたら抜ける
		if(_panelMakeConfirm != null
		&& _panelMakeConfirm.gameObject.activeSelf == true) {
			// Clicks are ignored while the confirm panel is showing.
			return;
		}
		
		if(_panelMakeConfirm == null) {
			GameObject obj = NGUITools.AddChild(_nullPanelConfirm,  LoadUtil.ResourcesLoad(kPrefabPath_PanelMakeConfirm) as GameObject);
			obj.name = "ConfirmPanel";
			_panelMakeConfirm = obj.GetComponent<PanelMakeConfirm>();
			// The panel is initialized with this object, so its SendMessage calls reach the
			// RecvMsg methods below.
			_panelMakeConfirm.Initialize(gameObject);
		}
		
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
		_panelMakeConfirm.gameObject.SetActive(true);
		_panelMakeConfirm.SetNormalRecipeInfo(id);
		_selectedId = id;
		// Dragging stays off until No, Close or Reset turns it back on.
		_dragPanel.enabled = false;
		
		TutorialTapGUI();
	} // RecvMsgClickRecipe()

	private void RecvMsgMakeConfirmYes() {
		if(_bMake == true) {
			return;
		}
		
		if(_initDesc != null && _initDesc._reqMakeWeaponCB != null)
		{
			// The guard is set only when a callback exists, so without one, Yes does nothing and
			// can be pressed again.
			_bMake = true;
			Sound.SE.PlaySE("SE_FIX");
			_initDesc._reqMakeWeaponCB(_selectedId);
			TutorialTapGUI();
		}
	} // RecvMsgMakeConfirmYes()
	
	private void RecvMsgMakeConfirmNo() {
		// Checking activeSelf makes a repeated No or Close message silent once the panel is
		// hidden.
		if(_panelMakeConfirm.gameObject.activeSelf) {
			Sound.SE.PlaySE("SE_CANCEL");
			_dragPanel.enabled = true;
			_panelMakeConfirm.gameObject.SetActive(false);
		}
	} // RecvMsgMakeConfirmNo()

	private void RecvMsgCloseWindow() {
		// Close behaves exactly like No.
		RecvMsgMakeConfirmNo();
	} // RecvMsgCloseWindow()

	public RecipeListItem GetRecipeListItem(int id) {
		if(_recipeList != null) {
			// Returns the first item with a matching ID, or null when none matches or the list has
			// not been created.
			return _recipeList.Find(p => p.ID == id);
		}
		return null;
	} // GetRecipeListItem()
	
	public GameObject GetCreateWeaponOKBtn() {
		if(_panelMakeConfirm != null) {
			return _panelMakeConfirm.GetOKBtn();
		}
		return null;
	} // GetCreateWeaponOKBtn()

	public bool IsEndFadeIn() {
		// Reports the base class's slide-in state under this name.
		return IsEndSlideIn();
	} // IsEndFadeIn()

	public bool IsOpenConfirmWindow() {
		if(_panelMakeConfirm != null) {
			return _panelMakeConfirm.gameObject.activeSelf;
		}
		return false;
	} // IsOpenConfirmWindow()

	//----------------------------------------------------
	//  制作チュートリアル用
	//---------------------------------------------------- 
	private void TutorialTapGUI() {
		// Outside a tutorial this does nothing; otherwise a SeqWeaponTutorial in the scene is told
		// a GUI tap occurred.
		if (SequenceManager.IsTutorial()) {
			SeqWeaponTutorial	seq = FindObjectOfType<SeqWeaponTutorial>();
			if(seq != null) {
				seq.OnTapGUI();
			}
		}
	} // TutorialTapGUI()

}
