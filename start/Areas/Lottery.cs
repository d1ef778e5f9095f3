// The host's part: the lottery, reward and present scenes' wiring (what the scenes and prefabs hold).
using System;
using System.Reflection;
using UnityEngine;

public static partial class Conventions
{
	static partial void RegisterLottery()
	{
		Scenes["Lottery"] = new[] { typeof(SeqLottery), typeof(SeqLotteryTutorial), typeof(LotteryCommonInterface), typeof(ResourceManager) };
		Scenes["Reward"] = new[] { typeof(SeqReward), typeof(SeqRewardTutorial), typeof(RewardCommonInterface), typeof(ResourceManager) };
		Scenes["Present"] = new[] { typeof(SeqPresent), typeof(SeqPresentTutorial), typeof(ResourceManager) };

		// The draw buttons, top icons and era rows are common buttons: a trigger that calls OnClickElem.
		foreach (Type button in new[] { typeof(LotteryBtnNormal), typeof(LotteryBtnStoneTicket), typeof(LotteryBtnEditor), typeof(LotteryTopIconElem), typeof(LotteryEraElem) })
			PrefabTypes[button.Name] = new[] { button, typeof(MapCommonButton) };
		// The tutorial's draw button carries the collider the guide frames.
		PrefabTypes["LotteryBtnTutorial"] = new[] { typeof(MapCommonButton), typeof(BoxCollider) };
		Wire<MapCommonButton>(button => EventDelegate.Add(button.GetComponent<UIEventTrigger>().onClick, new EventDelegate(button, "OnClickElem")));

		// The draw buttons' places for three, two or one button.
		Wire<LotteryGachaButtonManager>(manager =>
		{
			LotterySet(manager, "_trBtnPosArr3", LotteryParts<Transform>(LotteryChild(manager.gameObject, "null_btn3"), "btn", 3));
			LotterySet(manager, "_trBtnPosArr2", LotteryParts<Transform>(LotteryChild(manager.gameObject, "null_btn2"), "btn", 2));
			LotterySet(manager, "_trBtnPos1", LotteryChild(LotteryChild(manager.gameObject, "null_btn1"), "btn0").transform);
		});
		// The lottery scene: the home button and the buttons its editor wiring names (cube purchase, rates, contents).
		Wire<SeqLottery>(lottery =>
		{
			LotteryCommonInterface ui = lottery.GetComponent<LotteryCommonInterface>();
			LotteryClick(LotteryChild(lottery.gameObject, "btnHome"), lottery, "OnClickGotoHome");
			LotteryClick((GameObject)LotteryField(ui, "mGoBtnBuyEcube"), lottery, "OnClickBuyECube");
			LotteryClick((GameObject)LotteryField(ui, "mGoBtnRate"), lottery, "OnClickLotteryRate");
			LotteryClick((GameObject)LotteryField(ui, "mGoBtnContents"), lottery, "OnClickLotteryContents");
			// The scene's UI camera, which places an event gacha's web view buttons.
			LotteryChild(lottery.gameObject, "UI_Camera").AddComponent<Camera>();
			// The era list sits in the era select's null, shown only there.
			((Component)LotteryField(ui, "mEraScrollView")).transform.SetParent(((GameObject)LotteryField(ui, "mGoNullEraSelect")).transform);
		});
		// The confirm dialogs sit in the slots PostWindow01..07 (ECube ones in 1 and 2, the others in 6 and 7).
		Wire<LotteryCommonDialog>(dialog =>
		{
			GameObject[] slots = new GameObject[7];
			for (int i = 0; i < slots.Length; i++)
				slots[i] = LotteryChild(dialog.gameObject, string.Format("PostWindow{0:D2}", i + 1));
			string[] dialogs = { "_dialogConfirmECube", "_dialogConfirmECubeWithWarn", "_dialogConfirmNormal", "_dialogConfirmWithWarn" };
			int[] at = { 0, 1, 5, 6 };
			for (int i = 0; i < dialogs.Length; i++)
				slots[at[i]] = ((Component)LotteryField(dialog, dialogs[i])).gameObject;
			LotterySet(dialog, "_goNullArr", slots);
		});
		// The rate list's close button (its editor wiring finds it by name).
		Wire<LotteryRateScrollView>(view => LotteryClick(LotteryChild(view.gameObject, "btnClose"), view, "OnClickCancel"));
		Wire<LotteryDialogConfirm>(dialog => LotteryYesNo(dialog));
		Wire<LotteryDialogConfirmECube>(dialog => LotteryYesNo(dialog));
		Wire<LotteryDialogLackOf>(dialog => LotteryYesNo(dialog));
		Wire<LotteryChoosePack>(pack =>
		{
			LotteryYesNo(pack);
			LotteryClick(LotteryChild(pack.gameObject, "Button_Shuffle"), pack, "OnClickShuffle");
		});
		Wire<LotteryPromotionElemEra>(promo => LotteryClick(LotteryChild(promo.gameObject, "Btn_Reset"), promo, "OnClickReset"));
		// The era box's contents: a row for each of its four SSR kinds.
		Wire<LotteryPromotionEraBoxContents>(contents => LotterySet(contents, "_ssrElemArr", LotteryParts<LotteryPromotionEraBoxElem>(contents.gameObject, "null_ssr", 4)));
		// An event gacha's promotion: a stand picture and a name plate for each of its three pickup slots.
		Wire<LotteryPromotionElemEvent>(promo =>
		{
			LotterySet(promo, "_texCtrCardArr", LotteryParts<TextureController>(LotteryChild(promo.gameObject, "Chara illust"), "Texture_Chara", 3));
			LotterySet(promo, "_viewRevenantSimpleArr", LotteryParts<LotteryPromoViewEventRevenantSimple>(promo.gameObject, "Chara name_", 3));
		});
		// The first-time guide picture (era and step-up guides) fades its window in with a tween.
		Wire<PanelFirstDescTexture>(panel => panel._tween = panel._objTween.AddComponent<TweenAlpha>());

		// The reward scene: its screen and skip buttons; each effect's animation is on its own object.
		PrefabTypes["Null_CardGet"] = new[] { typeof(RewardEffectCardGet) };
		Wire<RewardCommonInterface>(ui =>
		{
			SeqReward reward = ui.GetComponent<SeqReward>();
			LotteryClick((GameObject)LotteryField(ui, "mGoScreenButton"), reward, "OnClickScreen");
			LotteryClick((GameObject)LotteryField(ui, "mGoSkipButton"), reward, "OnClickSkip");
		});
		Wire<RewardEffectCardGet>(effect =>
		{
			RewardCommonAnim anim = effect.gameObject.AddComponent<RewardCommonAnim>();
			LotterySet(anim, "mAnimCtr", effect.gameObject.AddComponent<Animation>());
			LotterySet(effect, "_animCtrGachaEffect", anim);
		});
		Wire<PanelGetCardList>(list => LotteryClick(LotteryChild(list.gameObject, "Button_OK"), list, "OnTapOK"));
		// A drawn card's record: its back button carries the collider the guide frames.
		Wire<PanelRevenantInfo>(info => info._objBtnExit.AddComponent<BoxCollider>());

		// The login bonus on the map: its title, the days' icons and the OK button.
		Wire<PanelMapLoginBonus>(panel =>
		{
			GameObject title = LotteryChild(panel.gameObject, "null_title");
			GameObject banner = LotteryChild(title, "Event_loginbanner");
			banner.AddComponent<UITexture>();
			banner.AddComponent<TextureController>();
			LotteryChild(title, "SpriteTitle").AddComponent<UISprite>();
			LotteryChild(title, "LabelMessage").AddComponent<UILabel>();
			LotteryChild(panel.gameObject, "null_iconRoot");
			LotteryClick(LotteryChild(panel.gameObject, "btnOK"), panel, "OnClickOK");
		});

		// The present scene: its buttons, and the list, a vertical scroll view whose endless grid holds the plates.
		Wire<SeqPresent>(present =>
		{
			LotteryClick((GameObject)LotteryField(present, "_goBtnExit"), present, "OnClickExit");
			LotteryClick((GameObject)LotteryField(present, "_goBtnSelectAll"), present, "OnClickRecvAll");
			LotteryClick((GameObject)LotteryField(present, "_goBtnRecvSelected"), present, "OnClickRecvSelected");
			UIButtonColor withoutCards = (UIButtonColor)LotteryField(present, "_btnSelectAllWithoutReve");
			LotteryClick(withoutCards.gameObject, present, "OnClickRecvAllWithoutReve");
			LotterySet(present, "_colSelectAllWithoutReve", withoutCards.gameObject.AddComponent<BoxCollider>());
		});
		// What the user owns (revenants, weapons, gold, cubes, gacha coins, memories) and the box's count, as labels.
		Wire<PresentUserOwnInfo>(own =>
		{
			foreach (string part in new[] { "null_reve", "null_weapon", "null_money", "null_stone", "null_ring", "null_memory" })
				LotteryChild(LotteryChild(own.gameObject, part), "Label").AddComponent<UILabel>();
		});
		Wire<PresentInfoTotal>(total => LotteryChild(total.gameObject, "LabelTotal").AddComponent<UILabel>());
		Wire<PresentInfoList>(list =>
		{
			list.gameObject.AddComponent<UIPanel>();
			list.gameObject.AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
			LotteryChild(list.gameObject, "Grid").AddComponent<UIEndlessGrid>();
		});
		// The received-items window (AlignWindow) puts its rows under the common dialog's items, beside its message
		// label; a row is a left label and a centre holding two labels.
		Wirings.Add(built =>
		{
			if (built.name != "InfoWindow" || built.transform.FindChild("Camera/Panel_Common/PostWindow01/Null_Items") != null)
				return;
			GameObject items = built;
			foreach (string part in new[] { "Camera", "Panel_Common", "PostWindow01", "Null_Items" })
				items = LotteryChild(items, part);
			LotteryChild(items, "TxtMessage").AddComponent<UILabel>();
		});
		Wirings.Add(built =>
		{
			if (built.name != "Align")
				return;
			LotteryChild(built, "Label_Left").AddComponent<UILabel>();
			GameObject centre = LotteryChild(built, "Null_Center");
			LotteryChild(centre, "Label_Center").AddComponent<UILabel>();
			LotteryChild(centre, "Label_Right").AddComponent<UILabel>();
		});
		// A plate: name, where it came from, icon, check marks, the plate itself (select) and its receive button.
		PrefabTypes["PresentElem"] = new[] { typeof(PresentInfoItem) };
		Wire<PresentInfoItem>(item =>
		{
			LotteryChild(item.gameObject, "LabelName").AddComponent<UILabel>();
			LotteryChild(item.gameObject, "LabelGetPlace").AddComponent<UILabel>();
			GameObject icon = LotteryChild(item.gameObject, "null_icon");
			foreach (string sprite in new[] { "SpriteIcon", "SpriteCheck", "SpriteIcon_Check_active" })
				LotteryChild(icon, sprite).AddComponent<UISprite>();
			GameObject texture = LotteryChild(icon, "Texture");
			texture.AddComponent<UITexture>();
			texture.AddComponent<TextureController>();
			LotteryChild(item.gameObject, "SpriteBg").AddComponent<UIEventTrigger>();
			GameObject receive = LotteryChild(item.gameObject, "btn_green");
			receive.AddComponent<UIEventTrigger>();
			receive.AddComponent<UIButtonColor>();
			receive.AddComponent<BoxCollider>();
		});
	}

	// A dialog's OK and cancel buttons, which call its OnClickYes and OnClickNo.
	static void LotteryYesNo(MonoBehaviour dialog)
	{
		LotteryClick(LotteryChild(dialog.gameObject, "Button_OK"), dialog, "OnClickYes");
		LotteryClick(LotteryChild(dialog.gameObject, "Button_Cancel"), dialog, "OnClickNo");
	}

	// count children each carrying a T (filled), as the prefab's array holds them.
	static T[] LotteryParts<T>(GameObject parent, string name, int count) where T : Component
	{
		T[] parts = new T[count];
		for (int i = 0; i < count; i++)
		{
			GameObject part = LotteryChild(parent, name + i);
			parts[i] = typeof(T) == typeof(Transform) ? (T)(Component)part.transform : (T)EngineHost.AddFilled(part, typeof(T));
		}
		return parts;
	}

	static GameObject LotteryChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	// A button whose click calls a method of the script, as the prefab's button would.
	static void LotteryClick(GameObject button, MonoBehaviour target, string method)
	{
		EventDelegate.Add((button.GetComponent<UIButton>() ?? button.AddComponent<UIButton>()).onClick, new EventDelegate(target, method));
	}

	static object LotteryField(object target, string name)
	{
		return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	static void LotterySet(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
