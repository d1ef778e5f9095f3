// The host's part: the great battle's wiring (its briefing on the map, the board scene, the result scene).
using System;
using GreatBattle;
using UnityEngine;

public static partial class Conventions
{
	static partial void RegisterGreatBattle()
	{
		// The board scene holds the square parts' resource besides its sequence.
		Scenes["GreatBattle"] = new[] { typeof(SeqGreatBattle), typeof(GreatBattleSquareResource), typeof(global::ResourceManager) };
		Scenes["GreatBattleResult"] = new[] { typeof(SeqGreatBattleResult) };

		// Prefabs of the briefing and its dialogs, by the script each carries.
		PrefabTypes["Panel_GreatBattle"] = new[] { typeof(SeqGreatBattleBriefing) };
		PrefabTypes["Panel_GbtElem"] = new[] { typeof(GreatBattleDifficultElem) };
		PrefabTypes["Panel_Gbt_Quest_SelectInfo"] = new[] { typeof(PanelGreatBattleDetail) };
		PrefabTypes["Panel_Map_Gbt_PartySelect"] = new[] { typeof(SeqGreatBattlePartySelect) };
		PrefabTypes["Panel_Gbt_PartySelectElem"] = new[] { typeof(SeqGreatBattleRevenantElem) };
		PrefabTypes["Panel_Map_Gbt_PartyConfirmation"] = new[] { typeof(SeqGreatBattlePartyConfirm) };
		PrefabTypes["Panel_Map_Ticket_confirmation"] = new[] { typeof(GreatBattleTicketConfirmDialog) };
		PrefabTypes["Panel_Map_Gbt_Result"] = new[] { typeof(PanelGreatBattleResultList) };
		PrefabTypes["GreatBattle_Dialog_Resumption"] = new[] { typeof(PanelGreatBattleResumption) };
		PrefabTypes["GreatBattle_Item_Menu"] = new[] { typeof(GreatBattleItemSelectDialog) };
		// The board's prefabs (2D_WC/Prefab/GreatBattle/...) and effects.
		PrefabTypes["Panel_GreatBattle_Main"] = new[] { typeof(GreatBattleMainView) };
		PrefabTypes["GreatBattle_Piece"] = new[] { typeof(GreatBattlePieceView) };
		PrefabTypes["GreatBattle_CharaStatus"] = new[] { typeof(GreatBattlePartyStatusCharacterView) };
		PrefabTypes["GreatBattle_DiceRoll"] = new[] { typeof(DiceRollEffectView) };
		PrefabTypes["GreatBattle_GetItem"] = new[] { typeof(GreatBattleGetTokenRewardView) };
		PrefabTypes["GreatBattle_Start"] = new[] { typeof(StartEffectView) };
		PrefabTypes["GreatBattle_Goal"] = new[] { typeof(EffectView) };
		PrefabTypes["GreatBattle_LevelEffect"] = new[] { typeof(GreatBattleLevelEffectView) };
		PrefabTypes["gbt_square_baloon"] = new[] { typeof(GreatBattleInfoBaloonView) };
		PrefabTypes["Panel_TreasureBox2"] = new[] { typeof(ItemTreasureBox) };
		PrefabTypes["Panel_Remuneration"] = new[] { typeof(EffectView), typeof(GreatBattleTokenView) };
		foreach (string effect in new[] { "BeginBattle", "WinBattle", "LoseBattle", "Button", "Intro", "Recovery", "StatusUp", "StatusDown", "Treasure", "Clear", "GainBattleLevel" })
			PrefabTypes["GreatBattle_Effect_" + effect] = new[] { typeof(EffectView) };
		PrefabTypes["GreatBattle_Cutin_Win"] = new[] { typeof(EffectView) };
		PrefabTypes["GreatBattle_ShowEvent_HPUp"] = PrefabTypes["GreatBattle_ShowEvent_HPDown"] = new[] { typeof(GreatBattleShowEventHp) };
		PrefabTypes["GreatBattle_ShowEvent_Dice"] = new[] { typeof(GreatBattleShowEventRevenantParam) };
		foreach (string info in new[] { "gbt_squareinfo_pointtrout", "gbt_squareinfo_itemname", "gbt_squareinfo_diceget", "gbt_squareinfo_hprecovery" })
			PrefabTypes[info] = new[] { typeof(GreatBattleSquareInfoView) };

		// The briefing: its back button, the event's and the rewards' web pages, the special effects' list, and the
		// difficulty list's scroll bar.
		Wire<SeqGreatBattleBriefing>(briefing =>
		{
			Button(briefing.gameObject, "_btnBack", briefing, "OnClickBack");
			Button(briefing.gameObject, "_btnWebInfo", briefing, "OnWebInfoClicked");
			Button(briefing.gameObject, "_btnRewardInfo", briefing, "OnRewardInfoClicked");
			Button(briefing.gameObject, "_btnSpEffect", briefing, "OnClickSpEffect");
		});
		// The special effects' list of the briefing (2D_WC/Prefab/Common/SpEffectWindow, not the party's window of that
		// name) and its close button.
		AssetMakers.Add((path, type) =>
		{
			if (path != MapSpEffectWindow.kResPath)
				return null;
			GameObject prefab = EngineHost.CreatePrefab("SpEffectWindow");
			MapSpEffectWindow window = EngineHost.AddFilled<MapSpEffectWindow>(prefab);
			Button(prefab, "btn_Obj_Btn_Close", window, "OnClickClose");
			Wire(prefab);
			return prefab;
		});
		// A difficulty's detail: its close button and the battle level bonus rows.
		Wire<PanelGreatBattleDetail>(detail =>
		{
			Button(detail.gameObject, "null_BACK", detail, "OnClickClose");
			var titles = new UILabel[4];
			var values = new UILabel[4];
			for (int i = 0; i < titles.Length; i++)
			{
				GameObject row = Part(detail.gameObject, "_bonus" + i);
				titles[i] = Part(row, "Title").AddComponent<UILabel>();
				values[i] = Part(row, "Value").AddComponent<UILabel>();
			}
			SetField(detail, "_labelBonusTitles", titles);
			SetField(detail, "_labelBonusValues", values);
		});
		Wire<GreatBattleDifficultScrollView>(list => list.GetComponent<UIScrollView>().verticalScrollBar = Part(list.gameObject, "_scrollBar").AddComponent<UIScrollBar>());
		// A difficulty's row: a tap on it, and its info button.
		Wire<GreatBattleDifficultElem>(elem =>
		{
			elem.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(elem, "OnClicked"));
			Button(elem.gameObject, "_btnInfo", elem, "OnInfoButtonClicked");
		});
		// The party select: start, back, party edit and the party check; the party check's OK.
		Wire<SeqGreatBattlePartySelect>(select =>
		{
			Button(select.gameObject, "_btnStart", select, "OnStartClicked");
			Button(select.gameObject, "_btnExit", select, "OnExitClicked");
			Button(select.gameObject, "_btnParty", select, "OnPartyClicked");
			Button(select.gameObject, "_btnPartyCheck", select, "OnPartyCheckClicked");
		});
		Wire<SeqGreatBattlePartyConfirm>(confirm => Button(confirm.gameObject, "_btnOK", confirm, "OnOKClicked"));
		Wire<SeqGreatBattleRevenantElem>(elem => elem.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(elem, "OnClicked")));
		// The battle level dialog: the digits up and down, the maximum, yes and no.
		Wire<GreatBattleDialogLvChoice>(dialog =>
		{
			foreach (var method in new[] { "OnClickUpOneDigit", "OnClickDownOneDigit", "OnClickUpTenDigit", "OnClickDownTenDigit", "OnClickMaxDigit", "OnClickYes", "OnClickNo" })
				Button(dialog.gameObject, "_btn" + method.Substring("OnClick".Length), dialog, method);
			// The seven adjustment buttons' (one, ten, hundred up and down, max) sprites and labels.
			var sprites = new UISprite[7];
			var labels = new UILabel[7];
			for (int i = 0; i < sprites.Length; i++)
			{
				GameObject button = Part(dialog.gameObject, "_adjustment" + i);
				sprites[i] = button.AddComponent<UISprite>();
				button.AddComponent<NGUIButtonColorRecursive>();
				button.AddComponent<BoxCollider>();
				labels[i] = Part(button, "Label").AddComponent<UILabel>();
			}
			SetField(dialog, "_spriteAdjustmentButtons", sprites);
			SetField(dialog, "_labelAdjustmentButtons", labels);
		});
		// The board's screen: each part holds its view; the party's four places.
		Wire<GreatBattleMainView>(main =>
		{
			foreach (var part in new[] {
				Tuple.Create(Field<GameObject>(main, "_battleEncount"), typeof(GreatBattleEncountView)),
				Tuple.Create(Field<GameObject>(main, "_diceButton"), typeof(GreatBattleDiceButtonView)),
				Tuple.Create(Field<GameObject>(main, "_partyStatus"), typeof(GreatBattlePartyStatusView)),
				Tuple.Create(Field<GameObject>(main, "_battleLevel"), typeof(GreatBattleLevelView)),
				Tuple.Create(Field<GameObject>(main, "_rank"), typeof(GreatBattleDifficultyView)),
				Tuple.Create(Field<GameObject>(main, "_mapHints"), typeof(GreatBattleMapHintsView)),
				Tuple.Create(Field<GameObject>(main, "_retireButton"), typeof(GreatBattleRetireButtonView)),
				Tuple.Create(Field<GameObject>(main, "_itemButton"), typeof(GreatBattleItemButtonView)) })
				EngineHost.AddFilled(part.Item1, part.Item2);
		});
		Wire<GreatBattlePartyStatusView>(status =>
		{
			var places = new GameObject[4];
			for (int i = 0; i < places.Length; i++)
				places[i] = Part(status.gameObject, "_nullChara" + i);
			SetField(status, "_nullCharas", places);
		});
		// A tap on a member of the party opens the party's edit.
		Wire<GreatBattlePartyStatusCharacterView>(member => member.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(member, "OnClicked")));
		// The board's map view sits on the scene's map object, which holds the characters' light.
		Wire<SeqGreatBattle>(seq =>
		{
			var map = Field<GameObject>(seq, "_map");
			Part(map, "CharaLight").AddComponent<WCRimHelper>();
			EngineHost.AddFilled<GreatBattleMapView>(map);
			// The scene's main camera looks down on the board.
			var camera = Field<Camera>(seq, "_3dCamera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0f, 10f, 0f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		});

		// An effect's animation plays by itself and at its end tells the effect it finished; an event's
		// display stays until it is closed, the goal waits for its way out, the clear screen hands over.
		Wire<EffectView>(effect =>
		{
			var animation = effect.gameObject.AddComponent<Animation>();
			string name = effect.gameObject.name;
			bool stays = effect is GreatBattleShowEventView || name == "GreatBattle_Effect_Clear";
			animation.clip = EffectClip(name + "_in", name == "GreatBattle_Goal" ? null : stays ? "OnCallback" : "OnFinished");
			if (effect is GreatBattleShowEventView)
				animation.AddClip(EffectClip("GreatBattle_ShowEvent_Close", "OnCloseFinished"), "GreatBattle_ShowEvent_Close");
			if (name == "GreatBattle_Goal")
				animation.AddClip(EffectClip("gbt_greatbattle_goal_out", "OnFinished"), "gbt_greatbattle_goal_out");
		});
		// The square parts the scene holds: the enemy tile's extensions, the treasure chests (whose effect
		// plays the getting of each kind) and its star, the goal's boss aura and rings.
		Wire<GreatBattleSquareResource>(parts =>
		{
			foreach (string extension in new[] { "gbt_tile_extension_a", "gbt_tile_extension_b", "gbt_tile_extension_c" })
				Part(parts._enemy, extension);
			GameObject treasure = Part(parts._treasure, "treasure");
			foreach (string body in new[] { "gbt_treasure01_body", "gbt_treasure02_body", "gbt_treasure03_body" })
				Part(treasure, body);
			var chest = treasure.AddComponent<Animation>();
			foreach (string get in new[] { "gbt_get_treasure", "gbt_get_treasure_silver", "gbt_get_treasure_gold" })
				chest.AddClip(EffectClip(get, "OnSquareEffectFinished"), get);
			treasure.AddComponent<SquareEffectView>();
			Part(parts._treasure, "gbt_tile_treasure_star_a");
			Part(parts._goal, "gbt_tile_boss_aura_a");
			Part(parts._goal, "gbt_tile_boss_rings_a");
		});
		// A square's item vanishing (Effect_WC/Animation/GreatBattle/...) tells the square's effect it finished.
		AssetMakers.Add((path, type) =>
			type == typeof(AnimationClip) && path.StartsWith("Effect_WC/Animation/GreatBattle/")
				? EffectClip(path.Substring(path.LastIndexOf('/') + 1), "OnSquareEffectFinished")
				: null);

		// The piece's jump (the board's motion gbt_human_move_jump01) carries its action event at half way.
		Func<string, AnimationClip> clips = EngineHost.ClipMaker;
		EngineHost.ClipMaker = name =>
		{
			AnimationClip clip = clips != null ? clips(name) : new AnimationClip { name = name };
			if (name == CharacterMotionManager.GetInstance().GetHumanMotionFileName("move_jump01", false))
				clip.AddEvent(new AnimationEvent { functionName = "ExecActionEvent", time = clip.length / 2f });
			return clip;
		};

		// The board's dialogs and panels: a token reward (a tap closes it), the encounter's start and map
		// buttons, the menu (cancel, suspend, retire, the token rewards, the event's details), the items.
		Wire<GreatBattleGetTokenRewardView>(reward => reward.gameObject.AddComponent<UIButton>().onClick.Add(new EventDelegate(reward, "OnClicked")));
		Wire<GreatBattleEncountInfoView>(info => Button(info.gameObject, "_btnStart", info, "OnStartButtonClicked"));
		Wire<GreatBattleEncountView>(encount => Button(encount.gameObject, "_btnMap", encount, "OnMapButtonClicked"));
		Wire<GreatBattleDialogMenu>(menu =>
		{
			foreach (var method in new[] { "OnClick0", "OnClick1", "OnClick2", "OnClickTokenReward", "OnClickEventDetail" })
				Button(menu.gameObject, "_btn" + method.Substring("OnClick".Length), menu, method);
		});
		Wire<GreatBattleItemSelectDialog>(dialog =>
		{
			foreach (var method in new[] { "OnClickButton1", "OnClickButton2", "OnClickButton3", "OnClickButton4", "OnClickCancel", "OnClickOK" })
				Button(dialog.gameObject, "_btn" + method.Substring("OnClick".Length), dialog, method);
			// The layouts for one, two and three items held: each with a label and sprite per item.
			for (int count = 1; count <= 3; count++)
			{
				GameObject layout = Field<GameObject>(dialog, "_nullAbility" + count);
				var labels = new UILabel[count];
				var sprites = new UISprite[count];
				for (int i = 0; i < count; i++)
				{
					labels[i] = Part(layout, "Label" + i).AddComponent<UILabel>();
					sprites[i] = Part(layout, "Button" + i).AddComponent<UISprite>();
				}
				SetField(dialog, "_labelButton" + count, labels);
				SetField(dialog, "_sprButton" + count, sprites);
			}
		});
		Wire<GreatBattleItemDialog>(dialog =>
		{
			foreach (var method in new[] { "OnClickCancel", "OnClickOK", "OnClickClose" })
				Button(dialog.gameObject, "_btn" + method.Substring("OnClick".Length), dialog, method);
		});
		Wire<PanelGreatBattleResultList>(list => Button(list.gameObject, "_btnClose", list, "OnClickClose"));

		Wire<PanelGreatBattleResumption>(dialog =>
		{
			Button(dialog.gameObject, "_btnYes", dialog, "OnClickYes");
			Button(dialog.gameObject, "_btnNo", dialog, "OnClickNo");
		});
	}

	// A new child object of the prefab, named as the script's callers know it.
	static GameObject Part(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// A clip of the effect's art, with the event at its end (none when null).
	static AnimationClip EffectClip(string name, string atEnd)
	{
		var clip = new AnimationClip { name = name };
		if (atEnd != null)
			clip.AddEvent(new AnimationEvent { functionName = atEnd, time = clip.length });
		return clip;
	}

	static T Field<T>(object target, string name)
	{
		return (T)target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}

	// A button of the prefab whose click calls a method of the script.
	static void Button(GameObject parent, string name, MonoBehaviour target, string method)
	{
		Part(parent, name).AddComponent<UIButton>().onClick.Add(new EventDelegate(target, method));
	}
}
