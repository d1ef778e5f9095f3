// The host's part: the party and weapon scenes' wiring (party edit, cards, characters, weapons).
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static partial class Conventions
{
	static partial void RegisterParty()
	{
		// Both scenes hold the prefab cache and the weapon manager beside their sequence.
		Scenes["Party"] = new[] { typeof(SeqParty), typeof(SeqPartyTutorial), typeof(ResourceManager), typeof(WeaponManager) };
		Scenes["Weapon"] = new[] { typeof(SeqWeapon), typeof(SeqWeaponTutorial), typeof(ResourceManager), typeof(WeaponManager) };
		// Prefabs named apart from their class.
		PrefabTypes["CardSelectStatus"] = new[] { typeof(CardSelectState) };
		PrefabTypes["SaleInformation"] = new[] { typeof(CardSaleInformation) };
		PrefabTypes["Panel_PotentialAbilityList"] = new[] { typeof(PanelPotentialSelect) };
		PrefabTypes["PotentialAbilityCardItem"] = new[] { typeof(CardPotentialInformation) };
		PrefabTypes["Null_Rev_PotentialityAbility"] = new[] { typeof(PanelPotentialRelease) };
		PrefabTypes["Null_ExpGauge"] = new[] { typeof(CardComposeGauge) };
		PrefabTypes["Null_Rev_Compose"] = new[] { typeof(CardComposeEffect) };
		PrefabTypes["PotentialAbilityReleaseWindow"] = new[] { typeof(PotentialReleaseWindow) };
		PrefabTypes["RevenantChangeWindow"] = new[] { typeof(RevenantConfirmWindow) };
		PrefabTypes["Null_Wep_products02"] = new[] { typeof(WeaponMakeEffect) };
		PrefabTypes["Null_Wep_Ability_Slot_normal"] = new[] { typeof(WeaponMakeAbilitySlot) };
		PrefabTypes["Null_Wep_Ability_Slot_rare"] = new[] { typeof(WeaponMakeAbilitySlot) };
		PrefabTypes["LevelUpWindow"] = new[] { typeof(PanelLvUpChara) };
		// The party scene's four menu buttons.
		Wire<SeqParty>(seq =>
		{
			seq._btnMenu = PartyMade<PartyMenuItem>(seq.gameObject, "_btnMenu", 4);
			seq._fade = EngineHost.AddFilled<TweenAlpha>(seq._objFade);
		});
		Wire<SeqWeapon>(seq =>
		{
			seq._btnMenu = PartyMade<PartyMenuItem>(seq.gameObject, "_btnMenu", 4);
			seq._fade = EngineHost.AddFilled<TweenAlpha>(seq._objFade);
		});
		// The weapon sort panel: five sorts with a place each, two orders, and the kind, rarity and era filters.
		Wire<PanelSortWeapon>(panel =>
		{
			PartySlots(panel, nameof(panel._sortTypeBtn), 5);
			PartySlots(panel, nameof(panel._sortTypeTrans), 5);
			PartySlots(panel, nameof(panel._sortOrderBtn), 2);
			PartySlots(panel, nameof(panel._filterWeaponBtn), 6);
			PartySlots(panel, nameof(panel._filterRarityBtn), 5);
			PartySlots(panel, nameof(panel._filterAgeBtn), 7);
		});
		// The panels' own tweens: fades and slides.
		Wire<PanelAutoEdit>(panel => panel._tweener = EngineHost.AddFilled<TweenScale>(panel.gameObject));
		Wire<PanelCardCompose>(panel => panel._tween = EngineHost.AddFilled<TweenAlpha>(panel.gameObject));
		Wire<PanelPotentialRelease>(panel => panel._tween = EngineHost.AddFilled<TweenAlpha>(panel.gameObject));
		Wire<PanelWeaponMake>(panel => panel._tween = EngineHost.AddFilled<TweenPosition>(panel.gameObject));
		Wire<RecipeListItem>(item => item._twAlpha = EngineHost.AddFilled<TweenAlpha>(item.gameObject));
		Wire<CardDetail>(detail => detail._tweenPos = EngineHost.AddFilled<TweenPosition>(detail.gameObject));
		// Nine decks of four places in the list's centred table (the places side by side), with a page mark for each.
		Wire<PanelPartyList>(list =>
		{
			list._uiTable.transform.SetParent(list._scView.transform, false);
			list._deck = new GameObject[9];
			list._nullPartyItem = new GameObject[36];
			for (int i = 0; i < 9; i++)
			{
				list._deck[i] = PartyChild(list._uiTable.gameObject, "_deck" + i);
				for (int j = 0; j < 4; j++)
				{
					list._nullPartyItem[i * 4 + j] = PartyChild(list._deck[i], "_nullPartyItem" + j);
					list._nullPartyItem[i * 4 + j].transform.localPosition = new Vector3(200 * j - 300, 0, 0);
				}
			}
			list._pageActive = PartyMade<UISprite>(list.gameObject, "_pageActive", 9);
		});
		// The lists' rows scroll inside their windows between the arrows the game puts (x and size): the party edit's
		// characters (PanelPartyCharaSelect.CreateSelectableCharaList), the rewriters (PanelCharaList.CreateList).
		Wire<PanelPartyCharaSelect>(list => RowsInView(list._scView, list._uiTable.transform, 0f, -247f, 530f, 88f));
		Wire<PanelCharaList>(list => RowsInView(list._scView, list._uiTable.transform, 0f, -452f, 324f, 48f));
		// A card's ability rows: one for each kind (attack, field, action, musou) and the special one.
		Wire<CardAbilityListBox>(box =>
		{
			PartySlots(box, nameof(box._abilityInfo), 4);
			PartySlots(box, nameof(box._abilityInfoSP), 1);
		});
		// A character's two unique abilities and its matching with the three jobs.
		Wire<CharaItem>(item =>
		{
			PartySlots(item, nameof(item._uniqueAbility), 2);
			PartySlots(item, nameof(item._matchParam), 3);
		});
		// A rewriter's ability row: the two conditions an empty slot names (open from the start, or with the host slots).
		Wire<RewriterAbilityListItem>(item => PartySlots(item, nameof(item._objCondition), 2));
		// The card before and after a change, each with its four ability kinds.
		Wire<RevenantConfirmWindow>(window =>
		{
			PartySlots(window, nameof(window._heroInfo), 2);
			foreach (var hero in window._heroInfo)
				PartySlots(hero, window.gameObject, nameof(hero._ability), 4);
		});
		// A button for each sort, order and filter value the panel's table lists.
		Wire<PanelSortCard>(panel =>
		{
			PartySlots(panel, nameof(panel._sortTypeBtn), 11);
			PartySlots(panel, nameof(panel._sortOrderBtn), 2);
			PartySlots(panel, nameof(panel._filterKindBtn), 3);
			PartySlots(panel, nameof(panel._filterTypeBtn), 3);
			PartySlots(panel, nameof(panel._filterRarityBtn), 6);
			PartySlots(panel, nameof(panel._filterRoleBtn), 7);
			PartySlots(panel, nameof(panel._filterAbilityBtn), 5);
			PartySlots(panel, nameof(panel._filterAgeBtn), 8);
			PartySlots(panel, nameof(panel._filterWeaponBtn), 6);
			PartySlots(panel, nameof(panel._filterCoreBtn), 8);
			PartySlots(panel, nameof(panel._filterBtlAbiBtn), 16);
			PartySlots(panel, nameof(panel._filterBtlOtherBtn), 16);
		});
		// A card's three weapon slots.
		Wire<PanelRevenantInfo>(panel =>
		{
			PartySlots(panel, nameof(panel._slotTxt), 3);
			PartySlots(panel, nameof(panel._evTriggerSlot), 3);
		});
		// The compose effect shows up to ten materials and the time in two-digit hours and minutes.
		Wire<CardComposeEffect>(effect =>
		{
			PartySlots(effect, nameof(effect._resourceIcon), 10);
			PartySlots(effect, nameof(effect._timeMinSpr), 2);
			PartySlots(effect, nameof(effect._timeHourSpr), 2);
		});
		// The level-up window: the card, each value and its gain, and a mark for each of four limit breaks.
		Wire<PanelLvUpChara>(panel =>
		{
			PartySlots(panel, nameof(panel._revenantTex), 1);
			PartySlots(panel, nameof(panel._textLevelNow), 2);
			PartySlots(panel, nameof(panel._textLevelMax), 2);
			PartySlots(panel, nameof(panel._textHp), 2);
			PartySlots(panel, nameof(panel._textAtk), 2);
			PartySlots(panel, nameof(panel._objGenkaiMark), 4);
			PartySlots(panel, nameof(panel._objGenkaiEff), 4);
			PartySlots(panel, nameof(panel._objGenkaiBase), 4);
			foreach (var mark in panel._objGenkaiMark)
				EngineHost.AddFilled<TweenScale>(mark);
		});
		// Weapon equip: the card's three weapon slots and its four ability kinds.
		Wire<PanelWeaponEquip>(panel =>
		{
			PartySlots(panel, nameof(panel._equipWeapon), 3);
			PartySlots(panel, nameof(panel._heroAbility), 4);
		});
		// The owned cores shown by kind.
		Wire<SimpleOwnedCoreList>(list => PartySlots(list, nameof(list._cores), 8));
		// Potentials: a card's three slots, the release window's ability before and after and its
		// needed, colour and almighty cores (its Yes, No and Close buttons hold their triggers, as
		// the game hides the buttons), and the release effect's two modes.
		Wire<CardPotentialInformation>(info => PartySlots(info, nameof(info._potentials), 3));
		Wire<CardPotentialListBox>(box => PartySlots(box, nameof(box._potentialInfo), 3));
		Wire<PotentialReleaseWindow>(window =>
		{
			PartySlots(window, nameof(window._abilities), 2);
			PartySlots(window, nameof(window._cores), 3);
			window._evTriggerYes.transform.SetParent(window._objBtnYes.transform, false);
			window._evTriggerNo.transform.SetParent(window._objBtnNo.transform, false);
			window._evTriggerClose.transform.SetParent(window._objBtnClose.transform, false);
		});
		Wire<PanelPotentialRelease>(panel => PartySlots(panel, nameof(panel._abilityInfo), 2));
		// A material's state shows on its locked cover; a card's on its tag or its remove tag; a character's on its status tag.
		Wire<CardComposeIcon>(icon => icon._stateTxt.transform.SetParent(icon._objLocked.transform, false));
		Wire<CardSelectState>(state =>
		{
			state._stateTxt.transform.SetParent(state._objState.transform, false);
			state._stateRemoveTxt.transform.SetParent(state._objRemove.transform, false);
		});
		// The growth materials' row (icons 100 wide, centred on their cells) between its arrows (PanelRevenantCompose.CreateList).
		Wire<PanelRevenantCompose>(panel => RowsInView(panel._scView, panel._uiGrid.transform, 50f, -198f, 544f, 48f));
		Wire<CharaItem>(item =>
		{
			item._statusTag.transform.SetParent(item._objStatusTag.transform, false);
			item._statusTagTxt.transform.SetParent(item._objStatusTag.transform, false);
		});
		// What the game hides holds its trigger or label: a potential's button (hidden at its top level), the weapon
		// list's no-match message, a card's revival (a fallen card's) and its lives left.
		Wire<PotentialAbilityListItem>(item => item._evTriggerBtn.transform.SetParent(item._objBtn.transform, false));
		Wire<PanelWeaponList>(list => list._messageTxt.transform.SetParent(list._objNoItemMsg.transform, false));
		Wire<CardListItem>(item =>
		{
			item._evTriggerRecover.transform.SetParent(item._objLifeRecover.transform, false);
			item._lifeTxt.transform.SetParent(item._objLife.transform, false);
		});
		// The colliders the prefabs carry where a touch is taken (the party tutorial opens its frame on the first
		// collider under each place it points at): a party member's character and partner, a character and a card
		// in the lists, the change window's OK button and the back button. What lies beside them lies apart, as on a
		// device: the partner below the character, No beside OK (Yes), the back button off the menu's tabs.
		Wire<PartyListItem>(item =>
		{
			item._liveCollider = item._objLive.AddComponent<BoxCollider>();
			item._revCollider = item._objRev.AddComponent<BoxCollider>();
			item._objRev.transform.localPosition = item._evTriggerRev.transform.localPosition = new Vector3(0, -100, 0);
		});
		Wire<CharaItem>(item => item._collider = item._evTrigger.gameObject.AddComponent<BoxCollider>());
		Wire<CardListItem>(item => item._revenantCollider = item._objRevenantList.AddComponent<BoxCollider>());
		Wire<RevenantConfirmWindow>(window =>
		{
			window._objBtnOK.AddComponent<BoxCollider>();
			window._evTriggerNo.transform.localPosition = new Vector3(200, 0, 0);
		});
		Wire<SeqParty>(seq =>
		{
			seq._btnBack.AddComponent<BoxCollider>();
			seq._btnBack.transform.localPosition = new Vector3(-400, 300, 0);
		});
		// The tutorials drive the sequence and the party list their scene holds.
		Wire<SeqPartyTutorial>(tutorial =>
		{
			var seq = tutorial.GetComponent<SeqParty>();
			Object.DestroyImmediate(tutorial._seqParty.gameObject);
			Object.DestroyImmediate(tutorial._panelPartyList.gameObject);
			tutorial._seqParty = seq;
			tutorial._panelPartyList = seq._panelPartyList;
		});
		Wire<SeqWeaponTutorial>(tutorial =>
		{
			Object.DestroyImmediate(tutorial._seqWeapon.gameObject);
			tutorial._seqWeapon = tutorial.GetComponent<SeqWeapon>();
		});
	}

	// A child object, made under a parent that is not yet active.
	static GameObject PartyChild(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// The array field of owner gets count entries as the prefab holds them: each a child object, the
	// component it names on a child, or a plain slot whose components and objects are children.
	static void PartySlots(Component owner, string field, int count)
	{
		PartySlots(owner, owner.gameObject, field, count);
	}

	static void PartySlots(object owner, GameObject parent, string field, int count)
	{
		var info = owner.GetType().GetField(field);
		var type = info.FieldType.GetElementType();
		var slots = Array.CreateInstance(type, count);
		for (int i = 0; i < count; i++)
			slots.SetValue(PartySlot(parent, field + i, type), i);
		info.SetValue(owner, slots);
	}

	static object PartySlot(GameObject parent, string name, Type type)
	{
		if (type == typeof(GameObject))
			return PartyChild(parent, name);
		if (type == typeof(Transform))
			return PartyChild(parent, name).transform;
		if (typeof(Component).IsAssignableFrom(type))
			return EngineHost.AddFilled(PartyChild(parent, name), type);
		var slot = Activator.CreateInstance(type);
		foreach (var each in type.GetFields())
		{
			if (each.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(each.FieldType))
				each.SetValue(slot, PartySlot(parent, name + each.Name, each.FieldType));
			else if (each.FieldType == typeof(string))
				each.SetValue(slot, "");
		}
		return slot;
	}

	// A list's rows in its scroll view, the first row's left edge (half a row left of its place for rows centred on it)
	// at the window's left edge, where the game's arrows count the scroll from; given the arrows' x places and size, the
	// window is the room between them, with no soft edge (the arrows count none).
	static void RowsInView(UIScrollView view, Transform rows, float half, float left = 0f, float right = 0f, float size = 0f)
	{
		rows.SetParent(view.transform, false);
		if (size > 0f)
			view.panel.baseClipRegion = new Vector4((left + right) / 2f, 0f, right - left - size, 200f);
		Vector4 window = view.panel.baseClipRegion;
		rows.localPosition = new Vector3(window.x - window.z / 2f + half, 0f, 0f);
	}

	// count children carrying a T each, as the prefab's array holds them.
	static T[] PartyMade<T>(GameObject parent, string name, int count) where T : Component
	{
		var made = new T[count];
		for (int i = 0; i < count; i++)
			made[i] = EngineHost.AddFilled<T>(PartyChild(parent, name + i));
		return made;
	}
}
