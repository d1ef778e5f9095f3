/*
 * Draws one row of the option item list. Create instantiates the row prefab from kResPath, Awake
 * finds the labels, icons and blue button by child path, and Init stores the click callbacks.
 * Refresh fills the row from an ItemDetail: it builds an ItemDetailParam, picks a sprite or a
 * loaded texture icon by item kind, and shows the blue button only for kinds that can be used or
 * inspected. Both click handlers play a sound and pass that ItemDetailParam to the matching
 * callback, if one was set.
 */
using System;
using UnityEngine;

public class OptionItemElem : BaseObject
{
	//==============================================================================
	// 変数(static)
	//==============================================================================
	// プレハブパス
	public const string	kResPath = "2D_WC/Prefab/Option/Item/OptionItemElem";

	//==============================================================================
	// 変数
	//==============================================================================
	// 名前ラベル
	private UILabel				_labelName			= null;
	// 所持ラベル
	private UILabel				_labelOwn			= null;
	// 所持上限
	private UILabel				_labelLimit			= null;
	// 使うボタン(青)
	private UILabel				_labelBtn			= null;

	// アイテムアイコン
	private UISprite			_spriteItemIcon		= null;
	/// <summary>
	/// Used instead of the sprite for fragment and core items, which hide the sprite once the
	/// texture is requested.
	/// </summary>
	private TextureController	_texCtrIcon 		= null;

	// 上限0の表示
	private GameObject			_goNullLimit		= null;
	//青ボタン
	private GameObject			_goNullBtn			= null;

	// コリジョン制御
	private NGUIButtonColorRecursive	_btnUse		= null;

	/// 初期化情報
	private InitDesc					_initdesc	= new InitDesc();

	/// <summary>
	/// Rebuilt on every Refresh and handed to the click callbacks; it stays null until the first
	/// Refresh.
	/// </summary>
	private ItemDetailParam				_itemDetailParam = null;

	//==============================================================================
	// 構造体
	//==============================================================================
	public struct InitDesc
	{
		public Action<ItemDetailParam>		_onClickUseCallback;
		public Action<ItemDetailParam>		_onClickExplanation;
	}

	//==============================================================================
	// 関数
	//==============================================================================

	// 生成
	public static OptionItemElem Create()
	{
		UnityEngine.Object res        = WidgetUtil.ResLoad(kResPath);
		GameObject         new_obj    = (GameObject)UnityEngine.Object.Instantiate(res);
		
		// Returns the component on the instantiated prefab root, or null if the root lacks one.
		return new_obj.GetComponent<OptionItemElem>();
	}

	// 初期化
	public void Init( InitDesc desc )
	{
		_initdesc  = desc;
	}

	// リフレッシュ
	public void Refresh(ItemDetail desc)
	{
		_itemDetailParam = new ItemDetailParam();
		_itemDetailParam.Refresh(desc);
		
		// 名前セット
		SetLimit(false);
		SetName(_itemDetailParam._itemName);
		// Fragments and cores load a texture chosen by id; every other kind uses the category
		// sprite name from ItemDetailParam.
		switch(desc.type)
		{
		case TreasureKind.fragment_item:
			//	破片データ
			SetFragmentIcon(desc.id);
			break;
		case TreasureKind.potential_item:
			//	コアデータ
			SetCoreIcon(desc.id);
			break;
		default:
			// アイテムアイコン
			SetItemIcon(_itemDetailParam._categoryIconLarge);
			break;
		}
		// 所持数
		SetOwn(desc.val);

		// IsUsable also sets the button label, so it must run before the button is shown.
		bool isUsable = IsUsable(desc);
		// 使うボタン有効/無効
		_goNullBtn.SetActive(isUsable);
	}

	//使用可能かどうかバトンの制御
	private bool IsUsable(ItemDetail desc)
	{
		switch(desc.type)
		{
		case TreasureKind.item:
			// Only these four item codes get a "使う" button; other plain items, such as a gacha
			// ticket, leave the button hidden.
			if(desc.id == (int)ItemCode.STAMINA_DRINK ||
			   desc.id == (int)ItemCode.STAMINA_DRINK10 ||
			   desc.id == (int)ItemCode.SEARCH_TICKET||
			   desc.id == (int)ItemCode.RAID_SKIP)
				{
					SetBtn("使う");
					return true;
				}
			break;
		// Stones always show a "内訳" button instead of a use button.
		case TreasureKind.stone:
			SetBtn("内訳");
			return true;
		case TreasureKind.potential_item:
			SetBtn("使う");
			return true;
		}

		return false;
	}

	// 上限表示のセット
	private void SetLimit(bool b)
	{
		if(_goNullLimit != null)
		{
			_goNullLimit.SetActive(b);	
		}
	}

	// 名前セット
	private void SetName(string sz)
	{
		if(_labelName != null)
		{
			_labelName.text = sz;
		}
	}
	// 所持数セット
	private void SetOwn(int n)
	{
		if(_labelOwn != null)
		{
			// A count of 5 is shown as "×5".
			_labelOwn.text = string.Format("×{0}", n);
		}
	}

	//「使う」セット
	private void SetBtn(string sz)
	{
		if(_labelBtn != null)
		{
			_labelBtn.text = sz;
		}
	}

	// 所持上限セット
	private void SetLimit(int val)
	{
		if(_labelLimit != null)
		{
		}
	}

	private void EnableUse(bool b)
	{
		if(_btnUse != null)
		{
			_btnUse.isEnabled = b;
		}
	}

	// アイテムアイコンセット
	private void SetItemIcon(string sz)
	{
		if(_spriteItemIcon != null)
		{
			_spriteItemIcon.spriteName = sz;
		}
	}

	private void SetFragmentIcon(int id)
	{
		if(_texCtrIcon != null)
		{
			// The file name comes from the fragment id, the load is requested, and the
			// TextureController waits for the load and then sets the texture.
			string fileName = TextureManager.GetHeroFragmentFileNameFromFragmentID(id);
			TextureManager.LoadHeroFragmentTexture(fileName);
			
			_texCtrIcon.LoadWaitAndSet(fileName, null);
			
			_spriteItemIcon.gameObject.SetActive(false);
		}
	}

	private void SetCoreIcon(int id)
	{
		if(_texCtrIcon != null)
		{
			string fileName = TextureManager.GetCoreFileName(id);
			TextureManager.LoadCoreTexture(fileName);
			
			_texCtrIcon.LoadWaitAndSet(fileName, null);
			
			_spriteItemIcon.gameObject.SetActive(false);
		}
	}

	//----
	// 以下メッセージ
	//----
	private void Awake()
	{
		// 取得
		_labelLimit   = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_Limit/LabelLimit");
		_labelName    = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_info/LabelName");
		_labelOwn     = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_info/LabelOwnTotal");
		_labelBtn     = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "btn_blue/Sprite/Label");

		// アイテムアイコン
		_spriteItemIcon = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_icon/SpriteItemIcon");
		_texCtrIcon = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "null_icon/Texture");

		// コリジョン制御
		var evt = WidgetUtil.FindChildByPath<UIEventTrigger>(cachedTransform, "btn_blue");
		// Awake expects a btn_blue child with both a UIEventTrigger and a
		// NGUIButtonColorRecursive.
		_btnUse = evt.GetComponent<NGUIButtonColorRecursive>();
		_btnUse.UseCollisionControl(true);

		_goNullLimit = WidgetUtil.FindChildGameObject(cachedGameObject, "null_Limit");
		// This is the same btn_blue object, toggled by Refresh through IsUsable.
		_goNullBtn = WidgetUtil.FindChildGameObject(cachedGameObject, "btn_blue");
	}


	// 使う
	public void OnClickUse()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		// The callback is read at click time, so Init may come after Awake or Refresh.
		if( _initdesc._onClickUseCallback != null )
		{
			_initdesc._onClickUseCallback(_itemDetailParam);
		}
	}
	
	// 説明
	public void OnClickExplanation()
	{
		Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");

		if( _initdesc._onClickExplanation != null )
		{
			_initdesc._onClickExplanation(_itemDetailParam);
		}
	}
}
