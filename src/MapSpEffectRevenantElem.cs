/*
 * Fills one list row for a special effect: the hero's face icon and name, plus an effect label
 * taken from the HP rate, the attack rate or the ability, checked in that order. The scroll view
 * instantiates each row from one of the two prefab paths, then calls Init and Refresh.
 */
using UnityEngine;

public class MapSpEffectRevenantElem : BaseObject
{
	public struct InitDesc
	{
		public int _index;
	}

	public const string kResPath = "2D_WC/Prefab/Common/SpEffectListItem";

	/// <summary>
	/// The scroll view uses this prefab for effects whose ability is active, and kResPath for all
	/// others.
	/// </summary>
	public const string kResPathAbility = "2D_WC/Prefab/Common/SpEffectListItem02";

	/// <summary>
	/// Indexed directly by rarity, so only rarity 0 (the 255,94,94 colour) and rarity 1 (white) are
	/// valid.
	/// </summary>
	private static readonly Color[] s_rarityColorArr = new Color[2]
	{
		MapUtil.GetFloatColor(255, 94, 94),
		Color.white
	};

	[SerializeField]
	private TextureController _texCtrFace;

	[SerializeField]
	private UILabel _labelName;

	[SerializeField]
	private UILabel _labelAbilityName;

	[SerializeField]
	private UILabel _labelAbilityExplanation;

	private InitDesc _initdesc;

	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	public void Refresh(battleSpecialEffect spEffect)
	{
		if (_texCtrFace != null)
		{
			// Starts loading the icon, then lets the controller set it once loading has finished.
			string heroIconFileName = TextureManager.GetHeroIconFileName(spEffect.cid);
			TextureManager.LoadHeroIconTexture(heroIconFileName);
			_texCtrFace.LoadWaitAndSet(heroIconFileName);
		}
		heroCharaParameter heroCharaParameter = DataManager.hero.get(spEffect.cid);
		WidgetUtil.SafeSetLabel(_labelName, heroCharaParameter.name);
		string abilityName = null;
		string abilityText = null;
		// Only the first active kind is shown. Only ability effects get explanation text;
		// otherwise the label is set with null.
		if (spEffect.IsActiveHpRate())
		{
			abilityName = spEffect.GetStrHp();
		}
		else if (spEffect.IsActiveAtkRate())
		{
			abilityName = spEffect.GetStrAtk();
		}
		else if (spEffect.IsActiveAbility())
		{
			abilityParameter ability = DataManager.ability.GetAbility(spEffect.ability_id);
			abilityName = ability.name;
			abilityText = ability.text;
		}
		Color color = s_rarityColorArr[spEffect.rarity];
		WidgetUtil.SafeSetColorWidget(_labelAbilityName, color);
		WidgetUtil.SafeSetLabel(_labelAbilityName, abilityName);
		WidgetUtil.SafeSetLabel(_labelAbilityExplanation, abilityText);
	}

	private void Reset()
	{
		// Editor-time wiring that finds each widget by its child name.
		_texCtrFace = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Texture_HeroIcon");
		_labelName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Name");
		_labelAbilityName = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "EffectInst");
		_labelAbilityExplanation = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "Label_Explanation");
	}
}
