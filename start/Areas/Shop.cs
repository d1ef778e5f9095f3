// The host's part: the shop, option and friend scenes' wiring (the objects their scripts look up by name).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static partial class Conventions
{
	static partial void RegisterShop()
	{
		Scenes["Friend"] = new[] { typeof(SeqFriend), typeof(Option.FriendCommonInterface), typeof(Option.FriendTopBtns), typeof(ResourceManager) };

		// The friend scene: the three tabs (each a trigger, its collider and its background), back, sort, the info switch,
		// the detail camera; each list panel's endless grid.
		Wire<SeqFriend>(friend =>
		{
			GameObject root = friend.gameObject;
			string[] tabs = { "btnManage", "btnNotice", "btnSearch" };
			string[] handlers = { "OnClickFriendManage", "OnClickFriendNotice", "OnClickFriendSearch" };
			NGUIButtonColorRecursive[] buttons = new NGUIButtonColorRecursive[3];
			BoxCollider[] colliders = new BoxCollider[3];
			UISprite[] backgrounds = new UISprite[3];
			for (int i = 0; i < tabs.Length; i++)
			{
				ShopParts(root, tabs[i]);
				GameObject tab = root.transform.Find(tabs[i]).gameObject;
				buttons[i] = tab.AddComponent<NGUIButtonColorRecursive>();
				colliders[i] = tab.AddComponent<BoxCollider>();
				backgrounds[i] = tab.AddComponent<UISprite>();
				ShopClick(tab.AddComponent<UIEventTrigger>().onClick, friend, handlers[i]);
			}
			ShopSet(friend, "_tabButtonArr", buttons);
			ShopSet(friend, "_btnColArr", colliders);
			ShopSet(friend, "_tabBGArr", backgrounds);
			ShopParts(root, "btnBack", "btnSort", "btnChange", "DetailCard_Camera");
			ShopClick(root.transform.Find("btnBack").gameObject.AddComponent<UIEventTrigger>().onClick, friend, "OnClickBack");
			ShopClick(root.transform.Find("btnSort").gameObject.AddComponent<UIEventTrigger>().onClick, friend, "OnClickSort");
			ShopClick(root.transform.Find("btnChange").gameObject.AddComponent<UIEventTrigger>().onClick, friend, "OnClickSwitchInfo");
			ShopAdd(root, "DetailCard_Camera", typeof(Camera));
		});
		// Friend search: the ID field shows what is typed; the search button (a collider it switches) calls OnClickSearchButton.
		Wire<Option.PanelFriendSearch>(panel =>
		{
			ShopParts(panel.gameObject, "_uiInputFriendID/Label");
			UIInput input = panel.transform.Find("_uiInputFriendID").GetComponent<UIInput>();
			input.label = panel.transform.Find("_uiInputFriendID/Label").GetComponent<UILabel>();
			GameObject search = ((Component)ShopGet(panel, "_searchButton")).gameObject;
			search.AddComponent<BoxCollider>();
			ShopClick(search.AddComponent<UIEventTrigger>().onClick, panel, "OnClickSearchButton");
		});
		// The register confirmation: OK and Cancel, each a collider and a trigger.
		Wire<FriendConfirmRegister>(dialog =>
		{
			string[] buttons = { "PostWindow01/Null_Buttons/Button_OK", "PostWindow01/Null_Buttons/Button_Cancel" };
			string[] handlers = { "OnClickYes", "OnClickNo" };
			BoxCollider[] colliders = new BoxCollider[2];
			for (int i = 0; i < 2; i++)
			{
				ShopParts(dialog.gameObject, buttons[i]);
				GameObject button = dialog.transform.Find(buttons[i]).gameObject;
				colliders[i] = button.AddComponent<BoxCollider>();
				ShopClick(button.AddComponent<UIEventTrigger>().onClick, dialog, handlers[i]);
			}
			ShopSet(dialog, "_btnColArr", colliders);
		});
		// A helper row (friend lists, register confirmation): its display parameters, a plain class its initializer sets,
		// nested as the script reads them: the ability page's parts in its root (each ability's icon and name in the
		// slot's parent, which hides an empty slot), the status page's in its own; the info switch shows one root; the
		// coins and the last played time in their holders, which the list shows by its kind.
		// Its buttons: select and accept call OnClickElem, reject and remove OnClickNo, the face OnClickFace; the select
		// button's collider is what the tutorial's pointer frames.
		Wire<HelperInfoElem>(elem =>
		{
			object display = ShopGet(elem, "_displayParameters");
			ShopFillPlain((GameObject)ShopGet(elem, "_infoAbilityRoot"), ShopGet(display, "_page00"));
			ShopFillPlain((GameObject)ShopGet(elem, "_infoStatusRoot"), ShopGet(display, "_page01"));
			foreach (object ability in (Array)ShopGet(ShopGet(display, "_page00"), "_abilities"))
				foreach (string part in new[] { "_spriteIcon", "_labelName" })
					((Component)ShopGet(ability, part)).transform.SetParent(((GameObject)ShopGet(ability, "_parent")).transform, false);
			((Component)ShopGet(elem, "_labelGachaPt")).transform.SetParent(((GameObject)ShopGet(elem, "_goNullGachaPt")).transform, false);
			((Component)ShopGet(elem, "_labelLastPlayedTime")).transform.SetParent(((GameObject)ShopGet(elem, "_goNullLastPlayedTime")).transform, false);
			string[] buttons = { "_goBtnSelectHelper", "_goBtnFriendAccept", "_goBtnFriendReject", "_goBtnFriendRemove" };
			string[] handlers = { "OnClickElem", "OnClickElem", "OnClickNo", "OnClickNo" };
			for (int i = 0; i < buttons.Length; i++)
				ShopClick(((GameObject)ShopGet(elem, buttons[i])).AddComponent<UIEventTrigger>().onClick, elem, handlers[i]);
			ShopClick(((Component)ShopGet(elem, "_texCtrFace")).gameObject.AddComponent<UIEventTrigger>().onClick, elem, "OnClickFace");
			((GameObject)ShopGet(elem, "_goBtnSelectHelper")).AddComponent<BoxCollider>();
		});
		Wire<Option.PanelFriendListBase>(list =>
		{
			ShopParts(list.gameObject, "Grid");
			ShopAdd(list.gameObject, "Grid", typeof(UIEndlessGrid));
		});
		Scenes["Option"] = new[] { typeof(SeqOption), typeof(OptionCommonInterface), typeof(OptionEffectIn), typeof(ResourceManager) };

		// The option scene: the panels' parent and the thirteen top buttons, each a trigger calling OnClickElem.
		Wire<SeqOption>(option => ShopParts(option.gameObject, "null_panel", "_panelFooter/null_RevenantAllLevel"));
		Wire<OptionTopButtonList>(list =>
		{
			OptionMainButton[] buttons = new OptionMainButton[13];
			for (int i = 0; i < buttons.Length; i++)
			{
				ShopParts(list.gameObject, "btn" + i.ToString("D2"));
				buttons[i] = (OptionMainButton)EngineHost.AddFilled(list.transform.Find("btn" + i.ToString("D2")).gameObject, typeof(OptionMainButton));
				ShopClick(buttons[i].gameObject.AddComponent<UIEventTrigger>().onClick, buttons[i], "OnClickElem");
			}
			ShopSet(list, "_btnArr", buttons);
		});
		// Config: the three volume sliders, each on its bar (300 pixels, along which a drag sets the volume), the two push
		// switches (toggles) with their ON/OFF labels, in a window that scales in.
		Wire<PanelOptionConfig>(panel =>
		{
			foreach (string slider in new[] { "_sliderBGM", "_sliderSE", "_sliderVoice" })
				((Component)ShopGet(ShopGet(panel, slider), "_uiSlider")).gameObject.AddComponent<UISprite>().width = 300;
			ShopParts(panel.gameObject, "null_Config/null_push/pushAPCure/LabelON", "null_Config/null_push/pushAPCure/LabelOFF",
				"null_Config/null_push/pushInfo/LabelON", "null_Config/null_push/pushInfo/LabelOFF");
			foreach (string push in new[] { "pushAPCure", "pushInfo" })
			{
				ShopParts(panel.gameObject, "null_Config/null_push/" + push + "/btn/Sprite");
				ShopAdd(panel.gameObject, "null_Config/null_push/" + push + "/btn", typeof(UIToggle));
			}
			ShopAdd(panel.gameObject, "null_Config", typeof(TweenScale));
		});
		// Scenario replay: the category list's close button, the category rows.
		Wire<OptionScenarioTopCategoryList>(list =>
		{
			ShopParts(list.gameObject, "Button_Close");
			ShopClick(list.transform.Find("Button_Close").gameObject.AddComponent<UIEventTrigger>().onClick, list, "OnClickScreen");
		});
		Wire<OptionScenarioTopCategoryElem>(elem => ShopParts(elem.gameObject, "Label", "btnBg/opt_gui_btn_00"));
		// Revenant list: the centre anchor (with the hero quest panel), the sort panel (wired as the other sort panels,
		// with its buttons), the switch between stories and fragments; the character list's endless grid (its rows, apart
		// from the list's labels) and its sort button; the character rows, their fragment counts in the fragment part
		// (which the list's mode shows or hides).
		Wire<PanelOptionRevenant>(panel =>
		{
			ShopParts(panel.gameObject, "anchor_center/Panel_heroquest", "Panel_SortCard_opt");
			ShopAdd(panel.gameObject, "Panel_SortCard_opt", typeof(PanelSortCard));
			Wire(panel.transform.Find("Panel_SortCard_opt").gameObject);
			ShopClick(((GameObject)ShopGet(panel, "_switch")).AddComponent<UIEventTrigger>().onClick, panel, "OnClickSwitch");
		});
		Wire<OptionRevenantCharList>(list =>
		{
			ShopParts(list.gameObject, "Grid", "btnSort");
			ShopAdd(list.gameObject, "Grid", typeof(UIEndlessGrid));
			ShopClick(list.transform.Find("btnSort").gameObject.AddComponent<UIEventTrigger>().onClick, list, "OnClickSort");
		});
		Wire<OptionRevenantCharElem>(elem =>
		{
			ShopParts(elem.gameObject, "SpriteBg");
			foreach (string label in new[] { "_fragmentNow", "_fragmentMax" })
				((Component)ShopGet(elem, label)).transform.SetParent(((GameObject)ShopGet(elem, "_fragment")).transform, false);
		});
		// Item list: the list under its sliding root, each row with its use button and its icon for the explanation.
		Wire<PanelOptionItem>(panel =>
		{
			ShopParts(panel.gameObject, "null_scrollviewItem/ItemList");
			ShopAdd(panel.gameObject, "null_scrollviewItem", typeof(TweenPosition));
			ShopAdd(panel.gameObject, "null_scrollviewItem", typeof(OptionListRoot));
			ShopAdd(panel.gameObject, "null_scrollviewItem/ItemList", typeof(OptionItemList));
		});
		Wire<OptionItemElem>(elem =>
		{
			ShopParts(elem.gameObject, "null_Limit/LabelLimit", "null_info/LabelName", "null_info/LabelOwnTotal", "btn_blue/Sprite/Label",
				"null_icon/SpriteItemIcon", "null_icon/Texture");
			ShopClick(elem.transform.Find("btn_blue").gameObject.AddComponent<UIEventTrigger>().onClick, elem, "OnClickUse");
			ShopClick(elem.transform.Find("null_icon").gameObject.AddComponent<UIEventTrigger>().onClick, elem, "OnClickExplanation");
		});
		// Download-all: the gauge with its rate, the start/stop button.
		Wire<PanelOptionDownloadAll>(panel =>
		{
			ShopParts(panel.gameObject, "null_DownloadAll/null_gauge/LabelInfo", "null_DownloadAll/btn/com_btn_blue/LabelName");
			ShopAdd(panel.gameObject, "null_DownloadAll/null_gauge", typeof(UISlider));
			ShopAdd(panel.gameObject, "null_DownloadAll/btn/com_btn_blue", typeof(UISprite));
		});
		// Transfer ID: the account ID with its copy button, the two password fields and the send button.
		Wire<PanelOptionTransferID>(panel =>
		{
			ShopParts(panel.gameObject, "null_TransferID/null_transferID/inputForm/LabelID", "null_TransferID/null_transferID/btnCopy",
				"null_TransferID/null_PasswordLimit/LabelPasswordLimit", "null_TransferID/btnSend");
			ShopAdd(panel.gameObject, "null_TransferID/btnSend", typeof(BoxCollider));
			foreach (string field in new[] { "null_TransferID/null_pass", "null_TransferID/null_passRe" })
				ShopInput(panel.gameObject, field, "inputForm/LabelID");
			ShopAdd(panel.gameObject, "null_TransferID/null_passRe", typeof(BoxCollider));
		});
		// The title's account transfer: its slide (whose end the panel hears), the ID and password fields (each showing
		// what is typed); the start and cancel triggers sit on their buttons, whose colliders go off as the buttons do.
		PrefabTypes["Panel_TransAccount"] = new[] { typeof(PanelTransAccount) };
		Wire<PanelTransAccount>(panel =>
		{
			panel._tweenPanel = Tween(panel.gameObject, panel);
			ShopInput(panel.gameObject, "_inputID", "Label");
			ShopInput(panel.gameObject, "_inputPassword", "Label");
			foreach (UIButton button in new[] { panel._btnGameStart, panel._btnCancel })
				button.gameObject.AddComponent<BoxCollider>();
			MapShare(panel, "_evTriggerStart", panel._btnGameStart.gameObject.AddComponent<UIEventTrigger>());
			MapShare(panel, "_evTriggerCancel", panel._btnCancel.gameObject.AddComponent<UIEventTrigger>());
		});
		// Name edit: the two name fields and the send button, in a window that scales in.
		Wire<PanelOptionEditName>(panel =>
		{
			ShopParts(panel.gameObject, "null_Edit/btnSend");
			ShopAdd(panel.gameObject, "null_Edit", typeof(TweenScale));
			ShopAdd(panel.gameObject, "null_Edit/btnSend", typeof(BoxCollider));
			ShopInput(panel.gameObject, "null_Edit/null_playerName", "Label");
			ShopInput(panel.gameObject, "null_Edit/null_heroName", "Label");
		});

		// The shop scene: the banner list, the owned counts, the RM and VIP lists, the tabs and buttons.
		Wire<SeqShop>(shop =>
		{
			GameObject root = shop.gameObject;
			ShopParts(root, "shop/PanelScrollView/Grid", "shop/PanelArrow", "PanelOwnRevenant/LabelValue", "PanelOwnRM/LabelValue",
				"PanelOwnVip/LabelValue", "PanelOwnECube/LabelValue", "btnExit", "btnGetRM", "anchor_buyEcubeList", "anchor_firstTips", "PanelItemDetail");
			ShopAdd(root, "shop", typeof(ShopBannerScrollList));
			ShopAdd(root, "shop/PanelScrollView/Grid", typeof(UIGrid));
			ShopAdd(root, "shop/PanelArrow", typeof(GuideArrow));
			ShopAdd(root, "shop/PanelScrollView", typeof(UIScrollView));
			// Each list's rows in its scroll view's window: the banners are centred on their grid's cells and 100 wide (their
			// parts'); the RM and VIP rows lie from their table's corner.
			RowsInView(root.transform.Find("shop/PanelScrollView").GetComponent<UIScrollView>(), root.transform.Find("shop/PanelScrollView/Grid"), 50f);
			ShopAdd(root, "PanelOwnRevenant", typeof(ShopOwnRevenant));
			ShopAdd(root, "PanelOwnRM", typeof(ShopOwnRM));
			ShopAdd(root, "PanelOwnVip", typeof(ShopOwnVip));
			ShopAdd(root, "PanelOwnECube", typeof(ShopOwnECube));
			foreach (string list in new[] { "rm", "vip" })
			{
				ShopParts(root, list + "/Table");
				ShopAdd(root, list + "/Table", typeof(UITable));
				ShopAdd(root, list, typeof(ShopScrollViewRM));
				RowsInView((UIScrollView)ShopGet(root.transform.Find(list).GetComponent<ShopScrollViewRM>(), "_scrollView"), root.transform.Find(list + "/Table"), 0f);
			}
			ShopParts(root, "_shopTab/tabShop", "_shopTab/tabRM", "_shopTab/tabVip");
		});
		// The exchange dialogs: a window that slides in, with its buttons.
		Wire<ShopConfirmExchange>(dialog => ShopWindow(dialog.gameObject, "Null_Buttons/Button_yes", "Null_Buttons/Button_no",
			"Null_Price/Sprite_Icon", "Null_Price/Label_Price00", "Null_Price/Label_Price", "Null_Message/Label_Message"));
		Wire<ShopResultExchange>(dialog => ShopWindow(dialog.gameObject, "Null_Buttons/Button_ok"));
		PrefabTypes["ShopBannerScrollElem_00"] = new[] { typeof(ShopBannerScrollElem) };
		Wire<ShopBannerScrollElem>(elem => ShopParts(elem.gameObject, "btnPrice/btn/LabelPrice", "btnInfo", "SpriteBg", "SpriteItem01", "SpriteBadge",
			"param/Sprite_line", "param/LabelName", "param/bought_num", "LabelMessage"));
		// An RM or VIP row: its trigger is its price button's (the row's own script looks on the row first, and the row
		// carries none, nor anything else not put on it), the item's texture beside its sprite.
		Wire<ShopElemItem>(elem =>
		{
			ShopSet(elem.gameObject, "m_placeholder", false);
			ShopParts(elem.gameObject, "btnPrice/RM/LabelPrice", "btnPrice/RM/LabelPrice_00", "btnPrice/RM/Sprite_icon", "btnPrice/State",
				"LabelMessage", "category/LabelCategory", "param/LabelName", "param/bought_num/Label_01", "SpriteItem00", "TextureItem00", "SpriteBadge", "btnInfo");
			ShopAdd(elem.gameObject, "TextureItem00", typeof(TextureController));
		});
		PrefabTypes["ShopItemDetail"] = new[] { typeof(ShopItemDetail) };
		Wire<ShopItemDetail>(detail => ShopParts(detail.gameObject, "null_col", "SpriteClose", "null_/LabelMessage", "null_/LabelName",
			"null_/null_icon/Obj_Sprite/SpriteIcon01", "null_/null_icon/Obj_Sprite/SpriteIcon02", "null_/null_icon/Obj_Texture/TextureIcon"));

		// The web page dialog: its slide, the close, back and reload buttons.
		PrefabTypes["Panel_Web"] = new[] { typeof(PanelWebDialog) };
		Wire<PanelWebDialog>(dialog =>
		{
			ShopSet(dialog, "_panelTweener", dialog.transform.GetChild(0).gameObject.AddComponent<TweenScale>());
			ShopClick(((GameObject)ShopGet(dialog, "_objClose")).AddComponent<UIEventTrigger>().onClick, dialog, "OnClickClose");
			ShopClick(((UIButton)ShopGet(dialog, "_btnBack")).onClick, dialog, "OnClickBack");
			ShopClick(((UIButton)ShopGet(dialog, "_btnReload")).onClick, dialog, "OnClickReload");
		});

		// The stone store: age confirmation, birthday drums, the pack list and its rows.
		PrefabTypes["PanelShopAgeConfirmation_info"] = new[] { typeof(PanelShopConfirmAge) };
		Wire<PanelShopConfirmAge>(panel =>
		{
			ShopParts(panel.gameObject, "PostWindow01/Null_Items/Null_Birthday_00/Input", "PostWindow01/Null_Items/Null_Buttons/Button_OK",
				"PostWindow01/Null_Items/Null_Buttons/Button_Cancel");
			ShopAdd(panel.gameObject, "PostWindow01", typeof(TweenScale));
		});
		PrefabTypes["PanelShopInputBirthday"] = new[] { typeof(PanelShopInputBirthday), typeof(CommonWindowAnimator) };
		// The birthday's drums: each a column of rows that scrolls up and down, five rows in its clipped view with the
		// chosen one in the middle (the panel moves the drum by whole rows from the top and centres on the row there).
		// The column is a plain object, so the centring looks up the drum's scroll view, not one made on the column.
		Wire<PanelShopInputBirthday>(panel =>
		{
			ShopParts(panel.gameObject, "Null/PostWindow01/Null_Items/Null_Buttons/Button_OK", "Null/PanelDrumYear", "Null/PanelDrumMonth");
			foreach (string drum in new[] { "Null/PanelDrumYear", "Null/PanelDrumMonth" })
			{
				GameObject column = new GameObject("Grid");
				column.transform.SetParent(panel.transform.Find(drum), false);
				UIGrid grid = column.AddComponent<UIGrid>();
				grid.arrangement = UIGrid.Arrangement.Vertical;
				grid.cellHeight = 60f;
				column.AddComponent<UICenterOnChild>();
				ShopAdd(panel.gameObject, drum, typeof(UIScrollView));
				UIScrollView view = panel.transform.Find(drum).GetComponent<UIScrollView>();
				view.movement = UIScrollView.Movement.Vertical;
				view.panel.clipping = UIDrawCall.Clipping.SoftClip;
				view.panel.baseClipRegion = new Vector4(0f, -2f * grid.cellHeight, 300f, 5f * grid.cellHeight);
			}
		});
		Wire<CommonWindowAnimator>(animator => ShopSet(animator, "_tweener", animator.gameObject.AddComponent<TweenScale>()));
		Wire<PanelShopECubeList>(panel =>
		{
			ShopParts(panel.gameObject, "LabelValue", "null_window/PanelScrollViewBg/btnClose/SpriteClose", "null_window/PanelScrollViewBg/btnLaw",
				"PanelBg/btnSpriteCol");
			ShopAdd(panel.gameObject, "LabelValue", typeof(UILabel));
			ShopAdd(panel.gameObject, "null_window", typeof(TweenScale));
		});
		Wire<ShopECubeElem>(elem => ShopParts(elem.gameObject, "Normal/LabelName", "Normal/null_extraInfo/LabelMessage", "Normal/null_Limit/Label_Limit",
			"Normal/Label_TimeLimit", "Premium/LabelName", "Premium/null_extraInfo/LabelMessage", "Premium/null_condition/LabeInfo", "Premium/info_btn",
			"Sprite_icon", "LabelPrice", "LabelBonus", "SpriteBadge", "Sprite_BadgeBG"));
	}

	// Named children (paths "a/b/c") that a scene or prefab holds; each is a placeholder that gets the components asked of it.
	static void ShopParts(GameObject root, params string[] paths)
	{
		foreach (string path in paths)
		{
			Transform parent = root.transform;
			foreach (string name in path.Split('/'))
			{
				Transform child = parent.Find(name);
				if (child == null)
				{
					child = EngineHost.CreatePrefab(name).transform;
					child.SetParent(parent, false);
				}
				parent = child;
			}
		}
	}

	// A text field at path whose label (a child path) shows what is typed.
	static void ShopInput(GameObject root, string path, string label)
	{
		ShopParts(root, path + "/" + label);
		root.transform.Find(path).GetComponent<UIInput>().label = root.transform.Find(path + "/" + label).GetComponent<UILabel>();
	}

	static void ShopAdd(GameObject root, string path, Type component)
	{
		EngineHost.AddFilled(root.transform.Find(path).gameObject, component);
	}

	// An exchange dialog's "Window", which tweens in and out, with the item's view and the buttons.
	static void ShopWindow(GameObject dialog, params string[] buttons)
	{
		ShopParts(dialog, "Window/Null_Item");
		ShopAdd(dialog, "Window", typeof(TweenScale));
		ShopAdd(dialog, "Window/Null_Item", typeof(ShopCommonItemView));
		ShopParts(dialog.transform.Find("Window").gameObject, buttons);
	}

	// The slots of a plain serializable object (and of the plain objects and arrays in it) get children, as the prefab holds them.
	static void ShopFillPlain(GameObject go, object plain)
	{
		foreach (FieldInfo f in plain.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			Type t = f.FieldType;
			object value = f.GetValue(plain);
			if (t.IsArray && value != null)
			{
				Array slots = (Array)value;
				for (int i = 0; i < slots.Length; i++)
					if (slots.GetValue(i) == null)
						slots.SetValue(ShopSlot(go, t.GetElementType(), f.Name + i), i);
			}
			else if (value == null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)))
				f.SetValue(plain, ShopSlot(go, t, f.Name));
			else if (value != null && t.IsClass && t != typeof(string) && !typeof(UnityEngine.Object).IsAssignableFrom(t))
				ShopFillPlain(go, value);
		}
	}

	static object ShopSlot(GameObject go, Type type, string name)
	{
		if (type != typeof(GameObject) && typeof(UnityEngine.Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			return null;
		ShopParts(go, name);
		GameObject child = go.transform.Find(name).gameObject;
		if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
		{
			object plain = Activator.CreateInstance(type, true);
			ShopFillPlain(child, plain);
			return plain;
		}
		return type == typeof(GameObject) ? child : child.GetComponent(type) ?? EngineHost.AddFilled(child, type);
	}

	static object ShopGet(object target, string field)
	{
		return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
	}

	// A click that calls a method of the script, as the prefab's button or trigger would.
	static void ShopClick(List<EventDelegate> onClick, MonoBehaviour target, string method)
	{
		onClick.Add(new EventDelegate(target, method));
	}

	static void ShopSet(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
