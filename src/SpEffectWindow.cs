/*
 * Popup listing the special effects valid for one hero. Create instantiates the window prefab
 * under a parent, Awake loads the row prefab, and SetInfo fills the header from the hero's data,
 * loads the face icon, rebuilds one SpEffectListItem per effect and hands the owner and close
 * callback to InitWindow. The face icon is loaded by a coroutine that polls every frame, and
 * _bRevTexLoadDone with _coLoadRevTex lets a repeated SetInfo for the same icon start that
 * unfinished load again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class SpEffectWindow : PartyBasePopupWindow
{
	private const string kResPath = "2D_WC/Prefab/Party/SpEffectWindow";

	public class InitDesc
	{
		public int cid = 0;
		public GameObject owner = null;
		public Action onClickCloseCB;
	}

	public UIScrollView _scView;
	public UITable _uiTable;

	public UILabel _revName;
	public UILabel _revTitleName;
	public UITexture _revFace;

	private bool _bRevTexLoadDone;
	private IEnumerator _coLoadRevTex;
	private GameObject _objPrefab;
	private string _revTexName = string.Empty;
	private List<SpEffectListItem> _listItems = new List<SpEffectListItem>();

	/// Create
	public static SpEffectWindow Create( GameObject objParent )
	{
		GameObject obj = NGUITools.AddChild( objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject );
		return obj.GetComponent<SpEffectWindow>();
	}

	/// Awake
	private void Awake()
	{
		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/SpEffectListItem02") as GameObject;
	}

	/// OnDestroy
	private void OnDestory()
	{
		_objPrefab = null;
	}

	//======================================================================//
	// Public
	//======================================================================//

	/// Set
	public void SetInfo(InitDesc desc)
	{
		if (_scView != null)
		{
			// Shifts the scroll view by minus its local position, undoing earlier scrolling before
			// the list is rebuilt.
			Vector3 pos = _scView.transform.localPosition;
			pos *= -1f;
			_scView.MoveRelative(pos);
		}
		
		heroCharaParameter rdHero = DataManager.hero.get(desc.cid);
		_revName.text = rdHero.name;
		_revTitleName.text = "【"+rdHero.title+"】";
		
		
		string faceTexName = TextureManager.GetHeroIconFileName(desc.cid);
		// A different icon resets the face to the default texture, requests the load when needed
		// and starts a new polling coroutine.
		if (!_revTexName.Equals(faceTexName))
		{
			_revTexName = faceTexName;
			_bRevTexLoadDone = false;
			PartyTextureUtil.Default(_revFace);
			if( !TextureManager.Exists( faceTexName ) )
			{
				TextureManager.LoadHeroIconTexture(faceTexName);
			}
			_coLoadRevTex = LoadRevIcon();
			StartCoroutine(_coLoadRevTex);
		}
		else if (!_bRevTexLoadDone)
		{
			// Same icon still loading: the stored coroutine is started again after checking the
			// texture is requested.
			if (_revTexName.Length > 0)
			{
				if( !TextureManager.Exists( faceTexName ) )
				{
					TextureManager.LoadHeroIconTexture(faceTexName);
				}
				StartCoroutine(_coLoadRevTex);
			}
		}
		
		// 設定を初期化
		if (_listItems.Count > 0)
		{
			// Rows from the previous call are destroyed so that only this hero's effects are
			// shown.
			foreach (var item in _listItems)
			{
				NGUITools.Destroy(item.gameObject);
			}
			_listItems.Clear();
		}
		
		// クリエイト
		GameObject clone = null;
		SpEffectListItem temp = null;

		battleSpecialEffect[] spEffect= DataManager.ability.GetValidSpecialEffectFromCid( desc.cid );
		if( spEffect != null )
		{
			for (int i = 0; i < spEffect.Length; i++)
			{
				clone = NGUITools.AddChild(_uiTable.gameObject, _objPrefab) as GameObject;
				// Zero-padded names, e.g. index 3 gives "03", keep name order equal to list order
				// up to 99 rows.
				clone.name = string.Format("{0:D2}", i);
				
				temp = clone.GetComponent<SpEffectListItem>();
				temp.SetInfo(spEffect[i]);
				_listItems.Add(temp);
			}
		}
		
		// Laid out after all rows exist, then the scroll view is reset to fit the new content.
		_uiTable.Reposition();
		_scView.ResetPosition();
		
		InitWindow(desc.owner, desc.onClickCloseCB);
	}

	// リーダー画像ロード
	private IEnumerator LoadRevIcon()
	{
		bool exists = false;
		while (exists == false)
		{
			exists = PartyTextureUtil.ApplyTo(_revFace, _revTexName);
			yield return null;
		}
		// Marks the load done so that a later SetInfo for the same icon does not start it again.
		_bRevTexLoadDone = true;
		yield return null;
	}
}
