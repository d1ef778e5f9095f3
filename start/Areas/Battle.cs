// The host's part: the battle scene's wiring (its managers, camera, battle prefabs and what they hold).
using System;
using System.Linq;
using UnityEngine;

public static partial class Conventions
{
	static partial void RegisterBattle()
	{
		// The talk window (the lessons' guide) is a UI prefab: on the UI layer, which the battle's rays into the field
		// pass by, so a touch on an enemy below the talk reaches the enemy.
		Wire<EventPlayer>(player => player.gameObject.SetLayerRecursively(LayerMask.NameToLayer("UI")));
		Scenes["Battle"] = new[] { typeof(BattleManager), typeof(SeqBattleTutorial), typeof(EnemyManager), typeof(PlayerManager),
			typeof(InterfaceManager), typeof(GroundManager), typeof(CharacterManager), typeof(SummonManager), typeof(MusouManager),
			typeof(RecordManager), typeof(BattleDramaManager), typeof(BattleSettingManager), typeof(BulletManager),
			typeof(BattleTutorialManager), typeof(BattlePointManager), typeof(BattleEffectManager), typeof(ResourceManager), typeof(HitStop) };

		// The battle prefabs whose names are not their class's.
		PrefabTypes["Panel_SummonCutin_0"] = new[] { typeof(SummonCutIn) };
		PrefabTypes["Panel_BossCutin"] = new[] { typeof(BossCutIn) };
		PrefabTypes["Panel_AbilityCutin"] = new[] { typeof(AbilityCutIn) };
		PrefabTypes["DeadCutin"] = new[] { typeof(DeadCutIn) };
		PrefabTypes["Panel_EnemyInfoCutin"] = new[] { typeof(EnemyInfoCutIn) };
		PrefabTypes["Panel_Roulette"] = new[] { typeof(Roulette) };
		foreach (string gauge in new[] { "Rew", "Rev", "Enemy", "Boss", "Friend" })
			PrefabTypes["StatusGauge_" + gauge] = new[] { typeof(StatusGauge) };

		// Motion clips, and a character's model with its parts: its bones under one root child (which the shadow
		// follows), with the hands' weapon nodes, and its skinned mesh with the bounds of a body (the game sizes
		// an enemy's capsule from their height); the battle point's effect: its animation on its first child
		// (which BattlePoint plays).
		AssetMakers.Add((path, type) =>
		{
			if (type == typeof(AnimationClip) && path.StartsWith(CharacterFactory.MotionPath))
				return LoadMotionClip(path);
			bool model = path.StartsWith(CharacterFactory.CharaPath), point = path.EndsWith("/be_battle_point_special");
			if (!model && !point)
				return null;
			UnityEngine.Object asset = DefaultAsset(path, type);
			if (asset is GameObject && model)
			{
				GameObject bones = BattleChild((GameObject)asset, "root");
				BattleChild(bones, "r_weapon_pos");
				BattleChild(bones, "l_weapon_pos");
				BattleChild((GameObject)asset, "mesh").AddComponent<SkinnedMeshRenderer>().bounds = new Bounds(new Vector3(0f, 0.85f, 0f), new Vector3(0.8f, 1.7f, 0.8f));
			}
			if (asset is GameObject && point)
				BattleChild((GameObject)asset, "point").AddComponent<Animation>();
			return asset;
		});

		// The scene's camera is an object of its own, the scene's main camera; the last hit is nobody until a hit lands.
		Wire<BattleManager>(battle =>
		{
			var camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			camera.transform.SetParent(battle.transform);
			camera.AddComponent<Camera>();
			EngineHost.AddFilled<CameraManager>(camera);
		});
		Wire<PlayerManager>(players =>
		{
			UnityEngine.Object.DestroyImmediate(players.LastHit.gameObject);
			players.LastHit = null;
		});

		// A character's prefab carries its shadow.
		Wire<CharacterManager>(characters => BattleChild(characters.CharaPrefab, "shadow_chara"));

		// The prefabs the interface instantiates for each gauge, and the slots the scene holds.
		Wire<InterfaceManager>(ui =>
		{
			ui._objBalloon = BattlePrefab("Balloon", typeof(StatusBalloon));
			ui._objTextDamage = BattlePrefab("TxtDamage", typeof(TxtDamage));
			ui._objStatusMessage = BattlePrefab("StatusMessage", typeof(StatusMessage));
			ui._objChainMessage = BattlePrefab("ChainMessage", typeof(ChainMessage));
			BattleChild(ui._objExtraDescription, "Sprite").AddComponent<UISprite>();
			BattleSet(ui, "_abilityPlates", BattleParts<AbilityPlate>(ui.gameObject, "AbilityPlate", 3));
		});
		Wire<PanelSummon>(panel => BattleSet(panel, "_nullCharas", BattleParts<Transform>(panel.gameObject, "Chara", 4).Select(t => t.gameObject).ToArray()));
		Wire<SummonGauge>(gauge =>
		{
			BattleSet(gauge, "fullIcons", BattleParts<UISprite>(gauge.gameObject, "Full", 10));
			UITexture[] faces = BattleParts<UITexture>(gauge.gameObject, "Chara", 10);
			foreach (UITexture face in faces)
				face.material = new Material((Shader)null);
			BattleSet(gauge, "charaIcons", faces);
			BattleSet(gauge, "effectIcons", BattleParts<UISprite>(gauge.gameObject, "Effect", 10));
			BattleSet(gauge, "back", BattleParts<Transform>(gauge.gameObject, "Back", 10).Select(t => t.gameObject).ToArray());
		});
		// The result's three bonus slots (on, off, title, tween, rank) and a place per party member for its exp.
		Wire<PanelResult>(result =>
		{
			result._bonusObjectOn = BattleParts<Transform>(result.gameObject, "BonusOn", 3).Select(t => t.gameObject).ToArray();
			result._bonusObjectOff = BattleParts<Transform>(result.gameObject, "BonusOff", 3).Select(t => t.gameObject).ToArray();
			result._bonusTitle = BattleParts<UILabel>(result.gameObject, "BonusTitle", 3);
			result._bonusTweener = BattleParts<TweenScale>(result.gameObject, "BonusTween", 3);
			result._bonusRank = BattleParts<UISprite>(result.gameObject, "BonusRank", 3);
			result._nullCardListItem = BattleParts<Transform>(result.gameObject, "CardListItem", 4).Select(t => t.gameObject).ToArray();
			result._nullCardExp = BattleParts<Transform>(result.gameObject, "CardExp", 4).Select(t => t.gameObject).ToArray();
		});
		// A hero's exp on the result: the digits of the exp it gained.
		Wire<PanelResultExp>(exp => exp._numSpr = BattleParts<UISprite>(exp.gameObject, "Num", 4));
		// A quest list's row: a tap on it (and on its info button) calls the row's handlers, as the prefab's triggers
		// do; its chapter progress pips. The row's collider is what the tutorial's pointer frames.
		Wire<MapQuestListElem>(elem =>
		{
			elem.gameObject.AddComponent<BoxCollider>();
			BattleClick(elem.gameObject, elem, "OnClickElem");
			BattleClick(BattleChild(elem.gameObject, "info_btn"), elem, "OnClickDetail");
			BattleSet(elem, "_progress", BattleParts<UISprite>(elem.gameObject, "Sprite_quest_progress_", 5));
		});
		// The battle's auto, speed and pause buttons; the pause window's resume and give-up buttons.
		Wire<PanelBattleGUI>(gui =>
		{
			BattleClick(gui._autoButton, gui, "OnAutoPlayButton");
			BattleClick(gui._fastButton, gui, "OnFastPlayButton");
			BattleClick(gui._pauseButton, gui, "OnPauseButton");
		});
		// The pause menu's slots (the party's four and the helper's, under its root), its switch between status and
		// abilities, its option and bonus buttons; the bonus window's condition rows.
		Wire<PauseInfo>(pause =>
		{
			BattleClick(BattleChild(pause.gameObject, "btnResume"), pause, "OnResume");
			BattleClick(BattleChild(pause.gameObject, "btnRetire"), pause, "OnRetire");
			pause._playerInfo = Enumerable.Range(0, 4).Select(i => PauseSlot(BattleChild(pause.gameObject, "PlayerInfo" + i))).ToArray();
			pause._helperInfo = PauseSlot(BattleChild((GameObject)BattleField(pause, "_helperInfoRoot"), "HelperInfo"));
			BattleClick(BattleChild(pause.gameObject, "btnSwitch"), pause, "OnSwitch");
			BattleClick((GameObject)BattleField(pause, "_buttonOption"), pause, "OnOption");
			var bonus = (BonusBalloonWindow)BattleField(pause, "_bonus");
			BattleClick((GameObject)BattleField(pause, "_buttonBonus"), bonus, "SetBonusInfo");
			BattleSet(bonus, "_bonusTitle", BattleParts<UILabel>(bonus.gameObject, "BonusTitle", 3));
			bonus._conditionInfo = Enumerable.Range(0, 3).Select(i => (BonusBalloonWindow.ConditionInfo)BattlePlain(BattleChild(bonus.gameObject, "Condition" + i),
				new BonusBalloonWindow.ConditionInfo())).ToArray();
		});
		// The battle option window (the pause menu's option): its OK (saves and closes it) and default buttons.
		Wire<BattleOption>(option =>
		{
			BattleClick(BattleChild(option.gameObject, "btnOK"), option, "OnOK");
			BattleClick(BattleChild(option.gameObject, "btnDefault"), option, "OnDefault");
		});
		// Too little AP: a recovery row's parts (name, owned, needed, icon, use button, mask) found by its own editor
		// set-up (Reset), which also binds the use button; the list's close button.
		Wire<MapQuestCureAPElem>(elem =>
		{
			GameObject row = elem.gameObject;
			BattleChild(row, "LabelName").AddComponent<UILabel>();
			BattleChild(row, "LabelOwn").AddComponent<UILabel>();
			BattleChild(BattleChild(row, "null_need"), "LabelNeed").AddComponent<UILabel>();
			BattleChild(BattleChild(row, "null_icon"), "SpriteItem").AddComponent<UISprite>();
			GameObject use = BattleChild(row, "btnUse");
			use.AddComponent<BoxCollider>();
			use.AddComponent<UIEventTrigger>();
			BattleChild(row, "null_mask");
			elem.GetType().GetMethod("Reset", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(elem, null);
		});
		Wire<MapQuestCureAPScrollView>(list => BattleClick(BattleChild(list.gameObject, "btnClose"), list, "OnClickClose"));
		// A full card or weapon box (and the present box's limit): the three-button warning, its window (tween,
		// backdrop, table of message and buttons) found by its own editor set-up, which binds Button0-2 too; the
		// fade behind it.
		Wire<MapQuestInvalidDialog>(dialog =>
		{
			BattleChild(dialog.gameObject, "Fade").AddComponent<UISprite>();
			GameObject window = BattleChild(dialog.gameObject, "PostWindow01");
			window.AddComponent<TweenScale>();
			BattleChild(window, "Base").AddComponent<UISprite>();
			GameObject table = BattleChild(window, "table");
			table.AddComponent<UITable>();
			BattleChild(table, "TxtMessage").AddComponent<UILabel>();
			GameObject buttons = BattleChild(table, "Null_Buttons");
			for (int i = 0; i < 3; i++)
			{
				GameObject button = BattleChild(buttons, "Button" + i);
				button.AddComponent<BoxCollider>();
				button.AddComponent<UIEventTrigger>();
				BattleChild(button, "Label").AddComponent<UILabel>();
			}
			dialog.GetType().GetMethod("Reset", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(dialog, null);
		});
		// A quest's detail (its prefab named apart from its class): the close button; the recommend button in the
		// recommended heroes' group, which with the abilities' group shows only for a quest that recommends abilities.
		PrefabTypes["Panel_Quest_SelectInfo"] = new[] { typeof(MapQuestDetail) };
		Wire<MapQuestDetail>(detail =>
		{
			BattleClick(BattleChild(detail.gameObject, "btnClose"), detail, "OnClickClose");
			GameObject heroes = BattleChild(detail.gameObject, "null_Revenant");
			BattleClick(BattleChild(heroes, "btnRecommend"), detail, "OnClickRecommend");
			BattleSet(detail, "_goNullRecommendAbiArr", new[] { heroes, BattleChild(detail.gameObject, "null_Ability") });
		});
		// The recommended heroes' window: its close, party and lottery buttons; a title row of its list (a plate and
		// the label the window writes, its second child).
		Wire<RecommendWindow>(window =>
		{
			BattleClick(BattleChild(window.gameObject, "btnClose"), window, "OnTapClose");
			BattleClick(BattleChild(window.gameObject, "btnParty"), window, "OnTapPartyBtn");
			BattleClick(BattleChild(window.gameObject, "btnGacha"), window, "OnTapGachaBtn");
		});
		Wirings.Add(title =>
		{
			if (title.name != "RecommendTitle")
				return;
			BattleChild(title, "Sprite").AddComponent<UISprite>();
			BattleChild(title, "Label").AddComponent<UILabel>();
		});
		// Short of stones: the three windows (use, buy, too few), of which the dialog shows one.
		Wire<MapCommonDialog>(dialog => BattleSet(dialog, "_goNullArr", new[] { "_dialogUseECube", "_dialogBuyECube", "_dialogShortECube" }
			.Select(f => ((Component)BattleField(dialog, f)).gameObject).ToArray()));
		// The helper select's sort, status/ability switch and exit buttons.
		Wire<PanelHelperSelect>(panel =>
		{
			BattleClick(BattleChild(panel.gameObject, "btnSort"), panel, "OnClickSort");
			BattleClick(BattleChild(panel.gameObject, "ChangeButton"), panel, "OnClickSwitchInfo");
			BattleClick(BattleChild(panel.gameObject, "btnExit"), panel, "OnClickExit");
		});
		// The three bonus condition labels a quest's detail and party select show.
		Wire<MapQuestBonusCondition>(bonus => BattleSet(bonus, "_labelSRankConditionArr", BattleParts<UILabel>(bonus.gameObject, "Condition", 3)));
		// The party select's decide, back and party edit buttons, its arrows to the other parties, its three bonus
		// condition labels.
		Wire<PanelMapPartySelect>(panel =>
		{
			BattleClick(((Component)BattleField(panel, "_spriteArrowL")).gameObject, panel, "OnClickL");
			BattleClick(((Component)BattleField(panel, "_spriteArrowR")).gameObject, panel, "OnClickR");
			BattleClick(BattleChild(panel.gameObject, "btnDecide"), panel, "OnClickDecide");
			BattleClick(BattleChild(panel.gameObject, "btnExit"), panel, "OnClickExit");
			BattleClick(BattleChild(panel.gameObject, "btnPartyConfig"), panel, "OnClickPartyConfig");
			BattleSet(panel, "_labelBattleBonusConditions", BattleParts<UILabel>(panel.gameObject, "BonusCondition", 3));
		});
		// The quest list's scroll view carries its helper that moves it to the chosen row.
		Wire<PastMapQuestScrollView>(view =>
		{
			var helper = EngineHost.AddFilled<MapScrollViewAuxilary>(view.gameObject);
			BattleSet(helper, "_scrollView", view.GetComponents<UIScrollView>().First());
		});
		// The team special's cut-in: its effect (a camera, the main and the members' animations, for a team of N each
		// member's portrait, effect and name under cutin_N) and its panel's name and face.
		Wirings.Add(cutIn =>
		{
			if (cutIn.name == "Panel_MusouCutin_0")
			{
				BattleChild(cutIn, "MusouName_Chara").AddComponent<UITexture>();
				BattleChild(cutIn, "MusouName").AddComponent<UITexture>();
			}
			if (cutIn.name != "ee_hero_awakening_a")
				return;
			BattleChild(cutIn, "Main Camera").AddComponent<Camera>();
			BattleChild(cutIn, "top").AddComponent<Animation>();
			GameObject members = BattleChild(cutIn, "cutin_top");
			members.AddComponent<Animation>();
			for (int team = 1; team <= 5; team++)
			{
				GameObject slots = BattleChild(members, "cutin_" + team);
				for (char id = 'a'; id < 'a' + team; id++)
				{
					GameObject slot = BattleChild(slots, "cutin_" + id);
					foreach (string part in new[] { "eff_cutin_" + team + "_" + id, "eff_cutin_effect_" + team + "_" + id, "eff_cutin_ougitext_" + id })
						BattleChild(slot, part).AddComponent<MeshRenderer>();
				}
			}
		});
		// A summon cut-in's additive layer has its material, which the cut-in copies.
		Wire<SummonCutIn>(cutIn => cutIn._charaTexAdd.material = new Material((Shader)null));
		// A lost battle's continue panel: its tween, its yes (continue for E cubes) and no buttons.
		Wire<PanelResultLose>(lose =>
		{
			GameObject panel = (GameObject)BattleField(lose, "_nullContinuePanel");
			BattleSet(lose, "_tweenerContinuePanel", panel.AddComponent<TweenScale>());
			BattleClick(BattleChild(panel, "btnOK"), lose, "OnContinueOK");
			BattleClick(BattleChild(panel, "btnCancel"), lose, "OnContinueCancel");
		});
		// A summon icon's face copies its texture's material.
		Wire<SummonIcon>(icon => icon._iconTexture.material = new Material((Shader)null));
		// The roulette's twelve slots, 01 to 12, each with its icon and face.
		Wire<Roulette>(roulette =>
		{
			Transform root = (Transform)BattleField(roulette, "iconRoot");
			for (int i = 1; i <= 12; i++)
			{
				GameObject slot = BattleChild(root.gameObject, i.ToString("00"));
				BattleChild(slot, "Icon").AddComponent<UISprite>();
				BattleChild(slot, "Tex").AddComponent<UITexture>().material = new Material((Shader)null);
			}
		});
	}

	// Motion clips are blank art; the game's motion list names its attack clips (attack, shot, the extra
	// ones: combos, rush hit, bite) and its skill clips, and those carry the hit, ExecActionEvent, at
	// half their length, as the art would.
	static UnityEngine.Object LoadMotionClip(string path)
	{
		string file = path.Substring(path.LastIndexOf('/') + 1);
		string motion = file.Substring(file.IndexOf('-') + 3);
		var clip = new AnimationClip { name = file };
		daCharaMotion motions = DataManager.motionlist;
		bool hit = motions != null && ((motions.charaMotion ?? new CharaMotionList[0]).Any(m => new[] { m._atk, m._shot, m._ex1, m._ex2, m._ex3 }.Contains(motion))
			|| (motions.skillMotion ?? new SkillMotionList[0]).Any(m => m.motion != null && m.motion.Contains(motion)));
		if (hit)
			clip.AddEvent(new AnimationEvent { functionName = "ExecActionEvent", time = clip.length / 2f });
		return clip;
	}

	// A prefab of one component, filled and wired as a loaded one.
	static GameObject BattlePrefab(string name, Type component)
	{
		var prefab = EngineHost.CreatePrefab(name);
		EngineHost.AddFilled(prefab, component);
		Wire(prefab);
		return prefab;
	}

	// A character's slot of the pause menu: its parts, five summon cost icons (two points each), three cover abilities;
	// the name, job and model lie in the common panel, the status rows in the first panel, the abilities and musou in
	// the second (the menu's switch shows one of the two).
	static PauseInfo.CharacterInfo PauseSlot(GameObject slot)
	{
		var info = (PauseInfo.CharacterInfo)BattlePlain(slot, new PauseInfo.CharacterInfo
		{
			sprSummonCost = BattleParts<UISprite>(slot, "SummonCost", 5),
			sprAbilityIcon = BattleParts<UISprite>(slot, "AbilityIcon", 3),
			labelAbilityText = BattleParts<UILabel>(slot, "AbilityText", 3),
		});
		foreach (Component part in new Component[] { info.sprJob, info.labelNameRew, info.labelNameRev, info.viewModel })
			part.transform.SetParent(info.objCommon.transform, false);
		foreach (Component part in new Component[] { info.labelHp, info.sprHpGauge, info.sprHpOverGauge, info.labelAtk, info.labelTime, info.transStatusRoot }.Concat(info.sprSummonCost))
			part.transform.SetParent(info.objPanel1.transform, false);
		foreach (Component part in new Component[] { info.sprMusouIcon, info.labelMusouText, info.sprMusouPlate }.Concat(info.sprAbilityIcon).Concat(info.labelAbilityText))
			part.transform.SetParent(info.objPanel2.transform, false);
		return info;
	}

	// A plain part of a prefab: its empty serialized objects become children of the slot, each named as its field.
	static object BattlePlain(GameObject slot, object plain)
	{
		foreach (System.Reflection.FieldInfo f in plain.GetType().GetFields())
		{
			if (f.IsNotSerialized || f.GetValue(plain) != null)
				continue;
			GameObject part = BattleChild(slot, f.Name);
			f.SetValue(plain, f.FieldType == typeof(GameObject) ? part : f.FieldType == typeof(Transform) ? part.transform : (object)EngineHost.AddFilled(part, f.FieldType));
		}
		return plain;
	}

	static GameObject BattleChild(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	// count child objects carrying T (filled), as a scene's array of parts.
	static T[] BattleParts<T>(GameObject parent, string name, int count) where T : Component
	{
		var parts = new T[count];
		for (int i = 0; i < count; i++)
		{
			var child = BattleChild(parent, name + i);
			parts[i] = typeof(T) == typeof(Transform) ? (T)(Component)child.transform : EngineHost.AddFilled<T>(child);
		}
		return parts;
	}

	static void BattleClick(GameObject button, MonoBehaviour target, string method)
	{
		UIEventTrigger trigger = button.GetComponents<UIEventTrigger>().FirstOrDefault() ?? button.AddComponent<UIEventTrigger>();
		trigger.onClick.Add(new EventDelegate(target, method));
	}

	static object BattleField(object target, string field)
	{
		return target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
	}

	static void BattleSet(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}
}
