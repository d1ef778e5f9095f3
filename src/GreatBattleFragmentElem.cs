/*
 * Fills one hero fragment row with the hero's name, the owned/needed fragment count and the
 * fragment face texture. Reset looks up the three widgets by child path.
 */
using UnityEngine;

public class GreatBattleFragmentElem : BaseObject {

	[SerializeField]
	UILabel _labelName;

	[SerializeField]
	UILabel _labelOwn;

	[SerializeField]
	TextureController _texCtrFace;

	public void Refresh(int heroID, int fragID, int fragOwn, int fragNeed) {
		heroCharaParameter hero = DataManager.hero.get(heroID);

		// The hero's fields are read without a null check, so heroID must exist in
		// DataManager.hero.
		WidgetUtil.SafeSetLabel(_labelName, hero.name);
		WidgetUtil.SafeSetLabel(_labelOwn, string.Format("フラグメント{0}/{1}", fragOwn, fragNeed));

		if (_texCtrFace != null) {
			string fileName = ItemDetailParam.GetAssetbundleName(TreasureKind.fragment_item, fragID);
			TextureManager.LoadHeroFragmentTexture(fileName);
			_texCtrFace.LoadWaitAndSet(fileName);
		}
	}

	void Reset() {
		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label_name");
		_labelOwn = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label_num");
		_texCtrFace = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "HeroFragment");
	}
}
