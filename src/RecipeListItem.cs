/*
 * Shows one recipe in a list: the name, attack, range, interval, a banner texture, and a tag
 * saying whether the recipe can be crafted. Initialize resets the state, then SetInfo fills the
 * row from the recipe entry and the recipe master data, and CheckMakeEnable checks materials
 * before money. The texture is applied by a polling coroutine, and SetTexture can be called
 * repeatedly because it only starts or resumes loading when needed. A click sends the recipe ID to
 * the owner through SendMessage.
 */
using UnityEngine;
using System.Collections;

public class RecipeListItem : MonoBehaviour
{
	public UITexture	_recipeTex;
	public UILabel		_recipeName;
	public UILabel		_weaponAtk;
	public UILabel		_atkRange;
	public UILabel		_atkInterval;
	public UILabel		_tagState;
	public GameObject	_objTagPossible;
	public GameObject	_objTagImossible;
	public UIEventTrigger	_evTrigger;
	public UITweener		_twAlpha;

	private GameObject _owner;
	private Transform	_myTrans;

	private int			_id;
	private int			_wid;
	private string		_name;
	private bool		_bDisable;
	private bool		_bLoadDone;
	/// <summary>
	/// Craft status from CheckMakeEnable, which decides which tag is shown and its text.
	/// </summary>
	private MakeFlag	_makeFlag;

	private string		_texName;
	private IEnumerator	_coLoadRecipe;

	private enum MakeFlag
	{
		Enable,			// 作成可能
		MaterialShort,	// 素材が足りない
		MoneyShort,		// お金が足りない
		Unknown,		// 作成不可能(作成レシピの登録がない)
	}

	public int	ID			{ get { return _id; } }
	public int	Wid			{ get { return _wid; } }
	public string Name		{ get { return _name; } }
	public bool	IsDisable	{ get { return _bDisable; } }

	private void Awake()
	{
		_myTrans = this.transform;
		_texName	= string.Empty;

		_evTrigger.onClick.Add( new EventDelegate(EventClickRecipe) );
	}

	public void Initialize(GameObject owner, WeaponManager.RecipeMember member, bool bLoadTex)
	{
		_owner = owner;
		_id	= 0;
		_wid = 0;
		_name = string.Empty;
		_bDisable = false;
		_makeFlag = MakeFlag.Enable;
		_objTagPossible.SetActive(false);
		_objTagImossible.SetActive(false);

		// With a null member, the row keeps the reset values: ID 0 and both tags hidden.
		SetInfo(member, bLoadTex);
	}

	private void SetInfo(WeaponManager.RecipeMember member, bool bLoadTex)
	{
		StopCoroutines();

		if (member == null)
		{
			return;
		}

		_id	= member._id;
		_wid = member._wid;
		_name = member._name;

		_recipeName.text	= member._name;
		_weaponAtk.text		= member._atk.ToString();
		PartyTextureUtil.Default(_recipeTex);
		_atkRange.text	= WeaponManager.GetAtkRangeText( _wid );
		_atkInterval.text = WeaponManager.GetAtkIntervalText( _wid );

		weaponRecipeParameter param = DataManager.weapon.getRecipe(_id);

		// Without recipe master data, the texture and craft tag are skipped and the row shows only
		// text.
		if (param == null)
		{
			return;
		}

		// When bLoadTex is false, the texture is left for a later SetTexture call.
		if (bLoadTex)
		{
			SetTexture();
		}

		_makeFlag	= CheckMakeEnable(param);

		switch (_makeFlag)
		{
			case MakeFlag.Enable:
				_objTagPossible.SetActive(true);
				_objTagImossible.SetActive(false);
				break;
			case MakeFlag.MaterialShort:
				_objTagPossible.SetActive(false);
				_objTagImossible.SetActive(true);
				_tagState.text = "素材不足";
				break;
			case MakeFlag.MoneyShort:
				_objTagPossible.SetActive(false);
				_objTagImossible.SetActive(true);
				_tagState.text = "マネー不足";
				break;
			case MakeFlag.Unknown:
				_objTagPossible.SetActive(false);
				_objTagImossible.SetActive(true);
				_tagState.text = "製作不可能";
				break;
		}
	}
	
	/// <summary>
	/// Retries ApplyTo every frame until it succeeds, then sets _bLoadDone so SetTexture stops
	/// resuming it.
	/// </summary>
	private IEnumerator LoadRecipeTexture()
	{
		bool exists = false;
		while (!exists)
		{
			exists = PartyTextureUtil.ApplyTo(_recipeTex, _texName);
			yield return null;
		}
		
		_bLoadDone	= true;
		yield return null;
	}

	private void StopCoroutines()
	{
		if (_coLoadRecipe != null)
		{
			StopCoroutine(_coLoadRecipe);
		}
	}

	public void SetTexture()
	{
		// Returns early for a hidden row or an ID of 0 or less, so disabled or empty rows never
		// load textures.
		if (gameObject.activeSelf == false)
		{
			return;
		}

		if( _id <= 0 )
		{
			return;
		}

		string texName = TextureManager.GetRecipeLongFileName(_id);
		if (!texName.Equals(_texName))
		{
			_bLoadDone	= false;
			_texName	= texName;

			// すでに読み込み済みかチェック
			if (TextureManager.Exists(_texName) == false)
			{
				TextureManager.LoadRecipeLongTexture(_texName);
			}

			_coLoadRecipe	= LoadRecipeTexture();
			StartCoroutine( _coLoadRecipe );
		}
		else if (!_bLoadDone && _texName.Length > 0)
		{
			// すでに読み込み済みかチェック
			if (TextureManager.Exists(_texName) == false)
			{
				TextureManager.LoadRecipeLongTexture(_texName);
			}

			StartCoroutine( _coLoadRecipe );
		}
	}

	/// <summary>
	/// Disabling also deactivates the object, which makes SetTexture return early for this row.
	/// </summary>
	public void SetDisable(bool flag)
	{
		_bDisable = flag;
		gameObject.SetActive(!flag);
	}


	/// <summary>
	/// Checks in a fixed order: no material list gives Unknown, then the first missing or short
	/// material gives MaterialShort, then cost above money gives MoneyShort. For example, needing 3
	/// of a material while owning 2 returns MaterialShort even if money is also short.
	/// </summary>
	private MakeFlag CheckMakeEnable(weaponRecipeParameter recipe) 
	{
		//素材アイテム、クラフトで消費するゴールド所持量でクラフト可否を判別する必要がある。
		if (recipe.material_ary == null)
		{
			return MakeFlag.Unknown;
		}

		if (recipe.material_ary != null)
		{
			foreach (NeedMaterial material in recipe.material_ary)
			{
				// Entries with an ID of 0 or less are treated as empty slots and skipped.
				if( material.id <= 0 )
				{
					continue;
				}

				WeaponMaterialInfo info = DataManager.user.player.GetWeaponMaterialInfo( material.id );

				if (info == null || material.num > info.NUM)
				{
					return MakeFlag.MaterialShort;
				}
			}
		}

		// メインで持っているゴールドと比較する必要がある。
		if (recipe.cost > DataManager.user.player.money)
		{
			return MakeFlag.MoneyShort;
		}

		return MakeFlag.Enable;
	}

	public float GetLocalPositionX()
	{
		return _myTrans.localPosition.x;
	}

	private void EventClickRecipe()
	{
		// The owner must have a RecvMsgClickRecipe method that takes an int.
		_owner.SendMessage("RecvMsgClickRecipe", _id);
	}
}
