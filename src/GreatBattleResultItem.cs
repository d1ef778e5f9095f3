/*
 * Shows one reward icon on the great battle result screen. Create instantiates the prefab under a
 * parent. Initialize uses an asset-bundle texture when one exists, otherwise a category sprite,
 * and shows a count only above 1. The caller polls IsLoadDone until any texture is applied; Show
 * then reveals the root after a delay and plays a jingle 0.6 seconds later.
 */
using UnityEngine;

public class GreatBattleResultItem : BaseObject
{
	private const string kResPath = "2D_WC/Prefab/GreatBattle/GreatBattle_ResultItem";

	#region serialize
	[SerializeField] private GameObject _objRoot;

	[SerializeField] private GameObject _objItemNum;
	[SerializeField] private UILabel    _labelItemNum;

	[SerializeField] private UISprite   _spriteItem;
	[SerializeField] private UITexture  _textureItem;
	#endregion

	private ItemDetail _getItem;

	private string _loadTextureName;

	public static GreatBattleResultItem Create(GameObject goParent)
	{
		var preObj  = Resources.Load(kResPath) as GameObject;
		var chObj   = NGUITools.AddChild(goParent, preObj);

		return chObj.GetComponent<GreatBattleResultItem>();
	}

	void Awake()
	{
		// Stays hidden from creation until Show activates it.
		_objRoot.SetActive(false);
		_getItem = null;
	}

	public void Initialize(ItemDetail item)
	{
		_getItem = item;
		var param = new ItemDetailParam();
		param.Refresh(item);

		_textureItem.enabled    = false;
		_spriteItem.enabled     = false;

		if(param.IsExistAssetbundleTexture())
		{
			_textureItem.enabled = true;
			TextureManager.LoadTexture(param._assetbundlePath, param._assetbundleName);
			_loadTextureName = param._assetbundleName;
		}
		else
		{
			_spriteItem.enabled = true;
			_spriteItem.spriteName = param._categoryIconName;
		}

		if(item.val > 1)
		{
			_objItemNum.SetActive(true);
			_labelItemNum.text = item.val.ToString(); 
		}
		else
		{
			_objItemNum.SetActive(false);
		}
	}

	void Update()
	{
	
	}

	public void Show(float delay)
	{
		StartCoroutine(ShowFunc(delay));
	}

	private System.Collections.IEnumerator ShowFunc(float delay)
	{
		yield return new WaitForSeconds(delay);
		_objRoot.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		Sound.SE.PlaySE("JINGLE_GBT_RESULT_REWARD");
		yield break;
	}

	public bool IsLoadDone()
	{
		// ApplyTo is retried on each poll until it succeeds, which clears the pending name; sprite
		// items never set a name, so they report done at once.
		if(!string.IsNullOrEmpty(_loadTextureName) && TextureManager.ApplyTo(_textureItem, _loadTextureName))
		{
			_loadTextureName = null;
		}
		return string.IsNullOrEmpty(_loadTextureName);
	}
}
