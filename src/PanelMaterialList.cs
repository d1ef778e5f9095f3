/*
 * Shows a scrollable list of the player's owned weapon materials with a detail area on the right.
 * After Initialize, CreateList rebuilds one icon per owned material, applies the sort pattern
 * saved in WeaponManager, renames and repositions the grid and resets the scroll. Update runs
 * every frame: it turns off icons far outside the view, loads textures for the rest, and keeps the
 * selection cursor aligned with the scroll offset. The sort button cycles through three patterns,
 * and the choice is written back only when the owner calls SaveSortPattern.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelMaterialList : MonoBehaviour {

    #region Types

	/// <summary>
	/// Owner callbacks; only _setArrowParamCB is read, and CreateList skips it when the descriptor
	/// or the callback is null.
	/// </summary>
	public class InitDesc
	{
		public System.Action<ArrowParameter>	_setArrowParamCB;

		public InitDesc()
		{
			_setArrowParamCB = null;
		}
	}

	#endregion // Types


	#region Enums

	/// <summary>
	/// The saved sort index is cast to this enum, so its values must follow the same order; Max
	/// only marks the end of the cycle.
	/// </summary>
	private enum SortPtn {
		RarityDesc,
		NumDesc,
		NameAsc,

		Max,
	}

	#endregion // Enums



	#region Constants

	private const string kPrefabPath_MaterialIcon	= "2D_WC/Prefab/Party/MaterialIcon";

	#endregion // Constants



	#region Serialize members

	public UIScrollView		_scView;
	public UIGrid			_uiGrid;
	public GameObject		_selectedInfo;
	public GameObject		_objNoItemMsg;
	public GameObject		_objCursor;

	public MaterialIcon 	_selectedIcon;
	public UILabel			_selectedName;
	public UILabel			_selectedNum;
	public UILabel			_selectedLocale;

	public UILabel			_sortBtnTxt;
	public UIEventTrigger	_evTrigger;

	#endregion // Serialize members



	#region Public methods



	#endregion // Public methods



	#region Private methods

	#endregion // Private methods



	#region Protected methods

	
	#endregion // Protected methods



	#region Member variables

	/// <summary>
	/// Cursor position in grid space, captured on click; SetCursorPos adds the current scroll
	/// offset to it every frame.
	/// </summary>
	private Vector3						_cursorPosBase;
	/// <summary>
	/// Created in Initialize, which must run before CreateList or Update, since both walk this
	/// list.
	/// </summary>
	private List<MaterialIcon>			_materialListIcons;
	private SortPtn						_sortPtn;
	private InitDesc					_initDesc;			// コールバックデータ

	#endregion // Member variables



	#region MonoBehaviour methods

	//-------------------------------------------------------------------------
	// 初期化
	//-------------------------------------------------------------------------
	void Awake() {
		_evTrigger.onClick.Add(new EventDelegate(EventClickSort));
	} // Awake()
	
	#endregion // MonoBehaviour methods



	#region MonoBehaviour messages
	
	public void Initialize(InitDesc desc)
	{
		_initDesc = desc;
		
		// リスト退避用
		_materialListIcons = new List<MaterialIcon>();	
	}

	//----------------------------------------------------
	//  リスト作成
	//---------------------------------------------------- 
	public void CreateList() {
		WeaponMaterialInfo[]	weaponMaterials = DataManager.user.player.weaponMaterial;
		GameObject				obj             = null;
		MaterialIcon			icon            = null;

		_selectedInfo.SetActive(false);
		_objCursor.SetActive(false);
		
		if(_materialListIcons.Count > 0) {
			foreach (MaterialIcon item in _materialListIcons) {
				NGUITools.Destroy(item.gameObject);
			}
			_materialListIcons.Clear();
		}
		
		// A null array shows the no-item message; an empty array hides it and produces no icons.
		if(weaponMaterials == null) {
			_objNoItemMsg.SetActive(true);
		}
		else {
			_objNoItemMsg.SetActive(false);

			GameObject prefab = LoadUtil.ResourcesLoad(kPrefabPath_MaterialIcon) as GameObject;

			for(int i=0; i<weaponMaterials.Length; i++) {
				obj  = NGUITools.AddChild(_uiGrid.gameObject,  prefab);
				icon = obj.GetComponent<MaterialIcon>();
				_materialListIcons.Add(icon);
				icon.Initialize(weaponMaterials[i], weaponMaterials[i].ID, OnClickMaterialIcon, true);
				icon.DispOwnedNum();
			}
		}
		
		// A stored index outside 0..2 matches no case in SortMaterialListItem, leaving the order
		// and the button label unchanged.
		_sortPtn = (SortPtn)WeaponManager.GetWeaponSortIndex(WeaponManager.ListType.Material_List);

        SortMaterialListItem(ref _materialListIcons, _sortPtn);

		// NGUIの仕様で、ソートやフィルタ後にアイテムのオブジェクト名を変更しないと
		// 表示に不整合が出たのでここで名前を付け直します。
		for(int i=0; i<_materialListIcons.Count; i++) {
			// "D3" pads to three digits, e.g. index 7 becomes "Material_007".
			_materialListIcons[i].gameObject.name = string.Format ("Material_{0:D3}",  i);
		}

		// Stops spring motion before the grid is laid out again and the view is moved back to the
		// start.
		_scView.DisableSpring();
		_uiGrid.Reposition();

		ResetListPosition();

		if(_initDesc != null && _initDesc._setArrowParamCB != null)
		{
			// The arrow settings are sent only after the new list is laid out.
			ArrowParameter param = new ArrowParameter(_scView, 48, new Vector3(-468, 250, 0), new Vector3(+344, 250, 0));
			_initDesc._setArrowParamCB(param);
		}

		// 右側枠のリセット
        _selectedIcon.Initialize(null, 0, null, true);
		// The right pane is reset to placeholders because the rebuilt list has no selection.
		_selectedInfo.SetActive(true);
		_selectedName.text		= "------";
		_selectedNum.text		= "---";
		_selectedLocale.text	= string.Empty;
	} // CreateList()

	//----------------------------------------------------
	//  リストの位置リセット
	//---------------------------------------------------- 
	private void ResetListPosition() {
		_scView.DisableSpring();

		// NGUIのソートとScrollViewの位置リセットを同時に行うと、
		// リセットがかからないので、ScrollViewのリセット⇒相対移動の形に変更
		_scView.ResetPosition();
		// Negating the view's local position and moving by it brings that position to zero; e.g. a
		// local x of 120 gives MoveRelative(-120, …).
		Vector3	moveValue = _scView.transform.localPosition;
		moveValue *= -1f;
		_scView.MoveRelative(moveValue);
	} // ResetListPosition()

	//----------------------------------------------------
	// テクスチャの読み込み
	//---------------------------------------------------- 
	void Update () {

		// An icon stays active only while its x plus the scroll offset lies within [-800, 1800];
		// e.g. icon x 2000 with offset -300 gives 1700, so it is shown and its texture is loaded.
		float				pos = _scView.transform.localPosition.x;
		foreach(MaterialIcon item in _materialListIcons) {
			if(item.GetLocalPositionX() + pos < -800 || 1800 < item.GetLocalPositionX() + pos) {
				item.gameObject.SetActive(false);
			}
			else {
				item.gameObject.SetActive(true);
				item.LoadTexture();
			}
		}
	
		SetCursorPos();
	} // Update()
	
	//----------------------------------------------------
	//  リストをソートする
	//---------------------------------------------------- 
	private void SortMaterialListItem(ref List<MaterialIcon> org, SortPtn sortPtn) {
		// Sets the button label and sorts the list in place.
		switch(sortPtn) {
		case SortPtn.RarityDesc:
			_sortBtnTxt.text = "レア順";
			org.Sort(CompareRarityDescending);
			break;
		case SortPtn.NumDesc:
			_sortBtnTxt.text = "所持数順";
			org.Sort(CompareOwnedNumDescending);
			break;
		case SortPtn.NameAsc:
			_sortBtnTxt.text = "五十音順";
			org.Sort(CompareNameAscending);
			break;
		}
	} // SortMaterialListItem()

    /// <summary>
    /// 昇順ソートに使う比較関数(レア度が小さい順)
    /// </summary>
    private int CompareRarityAscending(MaterialIcon a, MaterialIcon b)
    {
        // レアリティで比較
        if(a.Rarity == b.Rarity)
        {
            // Equal rarity falls back to the larger owned count first, then to NameKana ascending;
            // string.CompareTo uses the current culture's ordering.
            if(a.OwnedNum == b.OwnedNum)
            {
                // 名称で比較
                return a.NameKana.CompareTo(b.NameKana);
            }
            else
            {
                // 所持数で比較
                return b.OwnedNum.CompareTo(a.OwnedNum);
            }
        }
        else
        {
            // Different rarities put the lower one first.
            return a.Rarity.CompareTo(b.Rarity);
        }
    }

    /// <summary>
    /// 降順ソートに使う比較関数(レア度が高い順)
    /// </summary>
    private int CompareRarityDescending(MaterialIcon a, MaterialIcon b)
    {
        // レアリティで比較
        if(a.Rarity == b.Rarity)
        {
            // Same tie-breaking as the ascending comparer: the larger owned count first, then
            // NameKana.
            if(a.OwnedNum == b.OwnedNum)
            {
                // 名称で比較
                return a.NameKana.CompareTo(b.NameKana);
            }
            else
            {
                // 所持数で比較
                return b.OwnedNum.CompareTo(a.OwnedNum);
            }
        }
        else
        {
            // Operands are swapped, so higher rarity sorts first.
            return b.Rarity.CompareTo(a.Rarity);
        }
    }

    /// <summary>
    /// 降順ソートに使う比較関数(所持数が多い順)
    /// </summary>
    private int CompareOwnedNumDescending(MaterialIcon a, MaterialIcon b)
    {
        // 所持数で比較
        if(a.OwnedNum == b.OwnedNum)
        {
            // Equal counts fall back to higher rarity, then to NameKana ascending.
            if(a.Rarity == b.Rarity)
            {
                // 名称で比較
                return a.NameKana.CompareTo(b.NameKana);
            }
            else
            {
                // レアリティで比較
                return b.Rarity.CompareTo(a.Rarity);
            }
        }
        else
        {
            // Swapped operands put larger owned counts first.
            return b.OwnedNum.CompareTo(a.OwnedNum);
        }
    }

    /// <summary>
    /// 昇順ソートに使う比較関数(名称が五十音順)
    /// </summary>
    private int CompareNameAscending(MaterialIcon a, MaterialIcon b)
    {
        // 名称で比較
        if(a.NameKana == b.NameKana)
        {
            // ID で比較
            return a.Id.CompareTo(b.Id);
        }
        else
        {
            // Equal kana names are ordered by Id instead, so icons with the same kana keep a
            // stable relative order.
            return a.NameKana.CompareTo(b.NameKana);
        }
    } // CompareNameAscending()

	/// <summary>
	/// The clicked icon's owned info supplies the count, and the master record supplies the name
	/// and profile text.
	/// </summary>
	private void OnClickMaterialIcon(MaterialIcon icon) {
		WeaponMaterialInfo weapomMaterial = icon.WepMaterialInfo;
		_selectedInfo.SetActive(true);
		_selectedIcon.Initialize(weapomMaterial, weapomMaterial.ID, null, true);
		//素材IDから名前を取る
		weaponMaterial target = DataManager.weaponMaterial.get(weapomMaterial.ID);
		_selectedName.text	= target.name;
		_selectedNum.text	= weapomMaterial.NUM.ToString();
		_selectedLocale.text	= target.profile;

		_objCursor.SetActive(true);
		Vector3		parentPos  = _uiGrid.gameObject.transform.localPosition;
		Vector3		iconPos    = icon.cachedTransform.localPosition;
		// Stored without the scroll offset so SetCursorPos can follow later scrolling.
		_cursorPosBase = parentPos + iconPos;
		SetCursorPos();
		
		Sound.SE.PlaySE(PartyConstants.kSeTouch);
	} // OnClickMaterialIcon()

	//----------------------------------------------------
	//  カーソルの位置を設定
	//---------------------------------------------------- 
	private void SetCursorPos() {
		// Returns early while the cursor is hidden, so Update can call this every frame without
		// moving a hidden object.
		if(_objCursor.activeSelf == false) {
			return;
		}
		_objCursor.transform.localPosition = _cursorPosBase + _scView.transform.localPosition;
	} // SetCursorPos()
	
	//----------------------------------------------------
	// ボタンクリック通知
	//---------------------------------------------------- 
	private void EventClickSort() {
		// Cycles RarityDesc to NumDesc to NameAsc and back to RarityDesc.
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
        //ソードパターンを1段階変える
        ++_sortPtn;
        //ソート最後の場合、最初に戻す
        if((int)_sortPtn >= (int)SortPtn.Max)
        {
            _sortPtn = SortPtn.RarityDesc;
        }
		SortMaterialListItem(ref _materialListIcons, _sortPtn);

		// NGUIの仕様で、ソートやフィルタ後にアイテムのオブジェクト名を変更しないと
		// 表示に不整合が出たのでここで名前を付け直します。
		for(int i=0; i<_materialListIcons.Count; i++) {
			_materialListIcons[i].gameObject.name = string.Format ("Material_{0:D3}",  i);
		}

		// The cursor is hidden because reordering moves the selected icon; the detail pane keeps
		// showing the last selection.
		_objCursor.SetActive(false);

		_scView.DisableSpring();
		_uiGrid.Reposition();

		ResetListPosition();
	} // EventClickSort()

	/// <summary>
	/// Stores the current pattern so the next CreateList starts from it.
	/// </summary>
	public void SaveSortPattern() {
		WeaponManager.SetWeaponSortIndex(WeaponManager.ListType.Material_List, (int)_sortPtn);
	} // SaveSortPattern()

	#endregion // MonoBehaviour messages
}
