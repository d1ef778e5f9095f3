/*
 * Sets up a lock button whose key icon and lock sprite depend on the key item passed in.
 */
using UnityEngine;

public class RaidLockIcon : BaseObject {
	[SerializeField] NGUIButtonColorRecursive	_btnLock;
	[SerializeField] UISprite					_spriteKey;
	[SerializeField] UISprite					_spriteLock;

	static readonly string[] s_spriteNameArrLock = {
		"RaidEve_icon_lock_CO_01",
		"RaidEve_icon_lock_SI_01",
		"RaidEve_icon_lock_GO_01"
	};

	// -------------------------------------------------
	/// <summary>金鍵の種類 enableBtn:ボタン有効 </summary>
	public void Refresh(ItemCode keyType, bool enableBtn)
	{
		if(_btnLock != null) {
			_btnLock.isEnabled = enableBtn;
		}

		// Subtracting the offset makes item code 200001 select the first lock sprite and 200003
		// the third.
		int keyIndex = (int)keyType - 200001;
		string iconName = ItemDetailParam.GetCategoryIconName(TreasureKind.item, keyType, ItemDetailParam.IconType.Large);
		WidgetUtil.SafeSetSpriteName(_spriteKey, iconName);

		string lockIconName = s_spriteNameArrLock[keyIndex];
		WidgetUtil.SafeSetSpriteName(_spriteLock, lockIconName);
	}

	void Reset()
	{
		// Unity calls Reset in the editor when the component is added or reset, and this fills the
		// serialized fields from fixed child paths.
		_btnLock	= GetComponentInChildren<NGUIButtonColorRecursive>();
		_spriteKey	= WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Btn_Lock/keyIcon");
		_spriteLock = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Btn_Lock/lockIcon");
	}
}
