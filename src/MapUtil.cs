/*
 * Static helpers for the map screens. They cover color conversion and past-map asset bundles keyed
 * by area ID. They pick texture names for jobs, quest types and ranks, format numbers, and check
 * whether a quest can be played. They also queue card rewards, run the fragment-compose effect
 * sequence, and check limited-event and raid conditions. Most read DataManager state at call time
 * and keep no state of their own beyond static lookup tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// MAP用システム関数.
/// </summary>
public static class MapUtil
{
	/// <summary>
	/// 色変換(float).
	/// </summary>
	public static Color GetFloatColor(int r, int g, int b)
	{
		// Each 0–255 component is divided by 255, so 255 gives 1.0 and 128 gives about 0.502.
		// Alpha is left at Color's default of 1.
		return new Color(r / 255.0f, g / 255.0f, b / 255.0f);
	}

	/// <summary>
	/// 色変換(float + Alpha).
	/// </summary>
	public static Color GetFloatColor(int r, int g, int b, int a)
	{
		return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
	}

	#region Bundle(ASSETB)
	//　過去マップBundleパス
	private const string kAssetBundlePastMapPath = "Bundle/Prefab";

	// 過去マップファイル名を取得(※拡張子抜き)
	// 例. "map_001", "map_002"...
	private static string GetFileNamePastMap(int areaID)
	{
		// D3 pads to three digits, so 7 gives "map_007" and 12 gives "map_012". IDs of 1000 or
		// more print with more digits.
		return string.Format("map_{0:D3}", areaID);
	}

	/// <summary>
	/// 抽象化したリクエスト.
	/// </summary>
	public static void LoadRequestAssetbundlePastMap(int areaID)
	{
		string assetbundleName = GetFileNamePastMap(areaID);
		// The request pairs the bundle directory constant with the file name. GetBundlePastMap
		// reads the object back with the same name and path constant.
		AssetBundleManager.Instance.LoadRequest(typeof(GameObject), kAssetBundlePastMapPath, assetbundleName);
	}

	/// <summary>
	/// Bundleが存在するかどうかの判定.
	/// </summary>
	public static bool IsBundleExistPastMap(int areaID)
	{
		string assetbundleName = GetFileNamePastMap(areaID);
		// The existence check builds its own relative path, for example "Prefab/map_011", and
		// passes the extension separately instead of using the directory constant.
		string checkPath = "Prefab/" + assetbundleName;	// 拡張子抜き

		return AssetBundleManager.Instance.DoesBundleExist(checkPath, ".bdl");
	}

	/// <summary>
	/// オブジェクト取得.
	/// </summary>
	public static Object GetBundlePastMap(int areaID)
	{
		string assetbundleName = GetFileNamePastMap(areaID);

		return AssetBundleManager.Instance.GetObject(typeof(GameObject), assetbundleName, kAssetBundlePastMapPath);
	}
	#endregion // Bundle

	#region ジョブ
	// Texture名(Icon)取得
	public static string GetJobIconName(JobType job, int weaponId = 0)
	{
		// The Attacker icon depends on the equipped weapon: a lance uses the _03 set, and an
		// unknown weapon ID (get returns null) falls back to _00. Any job not listed returns an
		// empty string.
		switch (job)
		{
		case JobType.Attacker:
			weaponParameter param = DataManager.weapon.get(weaponId);
			if (param != null && param.type == WeaponType.LANCE)
			{
				return "com_icon_job_03_00";
			}
			else
			{
				return "com_icon_job_00_00";
			}
		case JobType.Rider:
			return "com_icon_job_01_00";
		case JobType.Shooter:
			return "com_icon_job_02_00";
		}
		return string.Empty;
	}

	// Texture名(Icon・簡易)取得
	public static string GetJobIconSimpleName(JobType job, int weaponId = 0)
	{
		// Same job and weapon mapping as GetJobIconName, but with the _01 variant of each icon.
		switch (job)
		{
		case JobType.Attacker:
			weaponParameter param = DataManager.weapon.get(weaponId);
			if (param != null && param.type == WeaponType.LANCE)
			{
				return "com_icon_job_03_01";
			}
			else
			{
				return "com_icon_job_00_01";
			}

		case JobType.Rider:
			return "com_icon_job_01_01";
		case JobType.Shooter:
			return "com_icon_job_02_01";
		}
		return string.Empty;
	}
	#endregion // ジョブ

	#region Money
	/// <summary>
	/// 金額取得(String) カンマ付き.
	/// </summary>
	public static string GetPriceStrWithoutUnit(int val)
	{
		// "#,0" groups thousands with the current culture's separator and always shows at least
		// one digit. For example, 1234567 gives "1,234,567" and 0 gives "0".
		return string.Format("{0:#,0}", val);
	}

	/// <summary>
	/// 金額取得(String) カンマ付き.
	/// </summary>
	public static string GetItemNumStr(ItemCode itemCode, int val, bool useDivide = true)
	{
		// The item's unit string is appended directly after the number. With unit U, 1500 gives
		// "1,500U" when useDivide is true and "1500U" otherwise.
		string unit = DataManager.item.GetUnit((int)itemCode);
		if (useDivide)
		{
			return string.Format("{0:#,0}{1}", val, unit);
		}
		else
		{
			return string.Format("{0}{1}", val, unit);
		}
	}
	#endregion // Money

	/// <summary>
	/// 助っ人リストとフレンドリストの更新が必要かどうか.
	/// </summary>
	public static bool IsNeedRefreshHelperList()
	{
		// True when the helper list or the friend list has never been loaded, or when either one's
		// expiry time is earlier than the server time.
		int now = DataManager.getServerTime();
		return DataManager.battle.helper == null
			|| DataManager.battle.helperValidTime < now
			|| DataManager.user.friendList == null
			|| DataManager.user.FriendListExpire < now;
	}

	/// <summary>
	/// 過去マップのBGM名を取得.
	/// </summary>
	public static string GetPastMapBGMName(int areaID)
	{
		string bgmName = null;
		// Only areas 11–16 have a BGM name; any other area ID returns null.
		switch (areaID)
		{
		case 11: bgmName = "BGM_QUEST_01"; break;
		case 12: bgmName = "BGM_QUEST_02"; break;
		case 13: bgmName = "BGM_QUEST_03"; break;
		case 14: bgmName = "BGM_QUEST_04"; break;
		case 15: bgmName = "BGM_QUEST_05"; break;
		case 16: bgmName = "BGM_QUEST_06"; break;
		}
		return bgmName;
	}

	/// <summary>
	/// 指定エリアにメインクエストが含まれるかどうか.
	/// </summary>
	public static bool IsContainMainQuest(int areaID)
	{
		daQuest questDa = DataManager.quest;
		// False when no main quest exists; otherwise compares the main quest's area with the given
		// one.
		if (questDa.DoExistMainQuest())
		{
			return questDa.GetMainQuestAreaID() == areaID;
		}
		return false;
	}

	// 現在マップにメインクエストがあるかどうか.
	public static bool DoContainMainQuestInPresent()
	{
		// Area 1 is the present map. DoContainMainQuestInPast counts a main quest in any other
		// area as being in the past.
		return IsContainMainQuest(1);
	}

	// 過去マップにメインクエストがあるかどうか.
	public static bool DoContainMainQuestInPast()
	{
		daQuest questDa = DataManager.quest;
		return questDa.DoExistMainQuest() && questDa.GetMainQuestAreaID() != 1;
	}

	/// <summary>
	/// クエストを遊べるかどうか(スタミナ・所持数).
	/// </summary>
	public static bool CanPlayQuest(int useAP)
	{
		PlayerInfo player = DataManager.user.player;
		// A cost above max stamina can never be paid. A positive cost must also be covered by
		// current stamina, while zero or negative costs skip that check. Both the card and weapon
		// inventories need at least one free slot.
		if (useAP > player.staminaMax)
		{
			return false;
		}
		if (useAP > 0 && player.staminaNow < useAP)
		{
			return false;
		}
		if (!CanPlayQuestByCard())
		{
			return false;
		}
		if (!CanPlayQuestByWeapon())
		{
			return false;
		}
		return true;
	}

	// カード所持数に空きがあるかどうか.
	public static bool CanPlayQuestByCard()
	{
		PlayerInfo player = DataManager.user.player;
		// Strict less-than, so at 100 of 100 cards quests are blocked.
		return player.ownedCardTotal < player.cardMax;
	}

	// 武器所持数に空きがあるかどうか.
	public static bool CanPlayQuestByWeapon()
	{
		PlayerInfo player = DataManager.user.player;
		return player.ownedWeaponTotal < player.weaponMax;
	}

	/// <summary>
	/// クエスト種別アイコンを設定.
	/// </summary>
	public static void SetQuestTypeIcon(TextureController texCtr, QuestDigest quest)
	{
		if (texCtr == null)
		{
			return;
		}

		// Each branch loads its texture before LoadWaitAndSet. Free quests look up the display
		// info for the quest's place and pass the matching entry to SetQuestTypeIconForPast. If no
		// entry matches, or the quest type is not listed, the texture is left untouched.
		switch (quest.type)
		{
		case QuestType.Main:
			{
				string texname = "MAP_Gui_icon_main_01";
				TextureManager.LoadQuestTexture(texname);
				texCtr.LoadWaitAndSet(texname);
			}
			break;
		case QuestType.Free:
			{
				daAreaInfo area = DataManager.map.getArea(quest.area_id);
				DispQuestInfoCache cache = new DispQuestInfoCache(area);
				List<DispQuestInfo> infoList = cache.GetDiInfoList(quest.place_id);
				foreach (DispQuestInfo info in infoList)
				{
					if (quest.quest_id == info._questID)
					{
						SetQuestTypeIconForPast(texCtr, info._type, info._heroOrWeaponID, info._difficultyLevel);
						break;
					}
				}
			}
			break;
		case QuestType.HeroChara:
			{
				// The owning hero comes from episode data for this quest, and its ID builds the
				// hero icon file name.
				int ownerID = DataManager.episode.FindEpisodeOwnerID(quest.type, quest.quest_id);
				string texname = null;
				if (quest.type == QuestType.HeroChara)
				{
					texname = TextureManager.GetHeroIconFileName(ownerID);
					TextureManager.LoadHeroIconTexture(texname);
				}
				else
				{
					texname = TextureManager.GetLiveIconFileName(ownerID);
					TextureManager.LoadLiveIconTexture(texname);
				}
				texCtr.LoadWaitAndSet(texname);
			}
			break;
		case QuestType.Chain:
		case QuestType.ChainCollabo:
		case QuestType.ChainEvent:
			{
				string texname = "MAP_Gui_icon_chain_00";
				TextureManager.LoadQuestTexture(texname);
				texCtr.LoadWaitAndSet(texname);
			}
			break;
		}
	}

	/// <summary>
	/// 過去マップ用クエスト種別アイコンを設定.
	/// </summary>
	public static void SetQuestTypeIconForPast(TextureController texCtr, DispQuestInfo.Type type, int id, int difficultyLevel)
	{
		if (texCtr == null)
		{
			return;
		}

		// For boss quests the id argument is a hero ID and selects that hero's icon.
		if (type == DispQuestInfo.Type.Boss)
		{
			string texname = TextureManager.GetHeroIconFileName(id);
			TextureManager.LoadHeroIconTexture(texname);
			texCtr.LoadWaitAndSet(texname);
		}
		else if (type == DispQuestInfo.Type.Free)
		{
			// For free quests, a positive id is a weapon ID and shows that weapon's icon.
			// Otherwise the icon comes from difficultyLevel, and a negative level means the
			// generic free icon.
			if (id <= 0)
			{
				if (difficultyLevel >= 0)
				{
					Dictionary<int, string> difficultyTexDict = new Dictionary<int, string>()
					{
						{ 0, "MAP_Gui_icon_gbt_01" },
						{ 1, "MAP_Gui_icon_gbt_02" },
						{ 2, "MAP_Gui_icon_gbt_03" },
						{ 3, "MAP_Gui_icon_gbt_04" },
						{ 4, "MAP_Gui_icon_gbt_05" },
					};
					// difficultyLevel must be 0–4 here, since those are the only keys; any other
					// value makes the indexer throw KeyNotFoundException.
					string texname = difficultyTexDict[difficultyLevel];
					TextureManager.LoadQuestTexture(texname);
					texCtr.LoadWaitAndSet(texname);
				}
				else
				{
					string texname = "MAP_Gui_icon_free_01";
					TextureManager.LoadQuestTexture(texname);
					texCtr.LoadWaitAndSet(texname);
				}
			}
			else
			{
				string texname = TextureManager.GetWeaponIconFileName(id);
				TextureManager.LoadWeaponIconTexture(texname);
				texCtr.LoadWaitAndSet(texname);
			}
		}
		else if (type == DispQuestInfo.Type.Main)
		{
			string texname = "MAP_Gui_icon_main_01";
			TextureManager.LoadQuestTexture(texname);
			texCtr.LoadWaitAndSet(texname);
		}
	}

	/// <summary>
	/// 報酬画面への遷移処理.
	/// </summary>
	public static bool ProcGotoReward(ShopItemDesc item)
	{
		if (item == null || item.item_list == null)
		{
			return false;
		}
		// Only the first entry of item_list decides the result, so the list must hold at least one
		// entry.
		return ProcGotoRewardImpl(item.item_list[0].type, item.item_list[0].id);
	}

	// 報酬画面への遷移が必要かどうか.
	private static bool IsNeedGotoReward(TreasureKind kind)
	{
		// Only plain card rewards lead to the reward screen; every other kind returns false.
		if (kind == TreasureKind.card)
		{
			return true;
		}
		return false;
	}

	// 報酬画面への遷移処理(実処理).
	private static bool ProcGotoRewardImpl(TreasureKind kind, int id)
	{
		if (IsNeedGotoReward(kind))
		{
			// Clears the reward sequence's new-card list first, then adds one CardInfo for this
			// reward. Returns true only on this path.
			SeqReward.ClearNewCardList();

			CardType cardType = CardType.Chara;
			if (kind == TreasureKind.card)
			{
				cardType = CardType.Chara;
			}
			else if (kind == TreasureKind.card_rf)
			{
				cardType = CardType.CharaReinforce;
			}
			else if (kind == TreasureKind.card_lb)
			{
				cardType = CardType.CharaLimitBreak;
			}

			CardInfo card = new CardInfo(cardType, id);
			SeqReward.AddCardList(card);
			return true;
		}
		return false;
	}

	// ランク用スプライト名.
	private static readonly string[] s_spriteRankArr = new string[]
	{
		"com_icon_chainrank_03",
		"com_icon_chainrank_02",
		"com_icon_chainrank_01",
		"com_icon_chainrank_00",
	};

	// ランク用ラベル.
	private static readonly string[] s_labelRankArr = new string[]
	{
		"C",
		"B",
		"A",
		"S",
	};

	// ランク用文字列取得
	public static string GetResultRankName(QuestCurrent.Rank rank)
	{
		// ここで使う値は【クエスト開始時のランク】であることに注意.
		if (rank != QuestCurrent.Rank.None)
		{
			// (int)rank indexes both tables, so each non-None rank must cast to 0–3. 0 gives the
			// _03 sprite and "C", and 3 gives the _00 sprite and "S".
			return s_spriteRankArr[(int)rank];
		}
		return null;
	}

	// ランク用文字列取得
	public static string GetResultRankLalel(QuestCurrent.Rank rank)
	{
		if (rank != QuestCurrent.Rank.None)
		{
			return s_labelRankArr[(int)rank];
		}
		
		// None shows a dash here, whereas GetResultRankName returns null for it.
		return "-";
	}

	/// <summary>
	/// 略号のレアリティ文字列を取り出す.
	/// </summary>
	public static string GetShortRarityStr(TreasureKind kind, int id)
	{
		// -1 means no rarity was found, which happens for an unlisted kind or a missing master
		// entry; in that case null is returned.
		int rarity = -1;
		if (kind == TreasureKind.weapon)
		{
			weaponParameter w = DataManager.weapon.get(id);
			if (w != null)
			{
				// Weapon rarity is shifted by one, so a stored 2 shows as "★3". Card rarities are
				// shown as stored.
				rarity = (int)w.rarity + 1;
			}
		}
		else if (kind == TreasureKind.card)
		{
			heroCharaParameter c = DataManager.hero.get(id);
			if (c != null)
			{
				rarity = c.rarity;
			}
		}
		else if (kind == TreasureKind.card_rf)
		{
			heroCharaReinParam c = DataManager.hero.getReinforce(id);
			if (c != null)
			{
				rarity = c.rarity;
			}
		}
		else if (kind == TreasureKind.card_lb)
		{
			heroCharaLBParam c = DataManager.hero.getLimitBreak(id);
			if (c != null)
			{
				rarity = c.rarity;
			}
		}
		else if (kind == TreasureKind.fragment_item)
		{
			// A fragment shows the rarity of the hero it belongs to, looked up through its
			// hero_id.
			RaidFragment fragment = DataManager.raid.GetFragment(id);
			if (fragment != null)
			{
				heroCharaParameter c = DataManager.hero.get(fragment.hero_id);
				if (c != null)
				{
					rarity = c.rarity;
				}
			}
		}

		if (rarity != -1)
		{
			return string.Format("★{0}", rarity);
		}

		return null;
	}

	/// <summary>
	/// プレイヤー名の置き換え処理.
	/// プレイヤー名が設定されていなかった場合、None.
	/// </summary>
	public static string ParseDramaStr(string sz)
	{
		// Returns null, not the input, when IsNullOrEmpty holds.
		if (sz.IsNullOrEmpty())
		{
			return null;
		}

		if (DataManager.user != null && DataManager.user.player != null)
		{
			string name = DataManager.user.player.heroName;
			// The seven-mark placeholder is replaced first. Otherwise the six-mark replacement
			// would eat part of a seven-mark run and leave a stray mark after the name.
			sz = sz.Replace("※※※※※※※", name);
			sz = sz.Replace("※※※※※※", name);
		}

		return sz;
	}

	/// <summary>
	/// 疲労時のクリスタル消費量確認UI.
	/// </summary>
	public static IEnumerator CoConfirmBattleRetireCureAP(int stamina)
	{
		// Integer math truncates, so a stamina of 25 gives 175 / 10 = 17.
		int cureAP = stamina * 7 / 10;

		bool bDone = false;
		string msg = string.Format(Message.Get(Message.GameInfo.BattleLoseCureAP), cureAP);
		// The coroutine yields once per frame until the dialog callback fires; the selection value
		// is ignored.
		InfoWindow.Show((bool sel) =>
		{
			bDone = true;
		},
		PanelCommonDialog.TitleType.None,
		null,
		msg,
		"OK", null, true, true, PanelCommonDialog.WindowType.Type04);

		while (!bDone)
		{
			yield return null;
		}
	}

	
	// 挑発が挟まるメッセージを取得する.
	private static string[] s_eventMsgArr = new string[]
	{
		"強力な武器を手に入れて、レブナントをよりパワーアップさせよう！",	// 武器.
		"合成チップを獲得してレブナントを強化しよう",	// かけら.
		"マネーを集めて、レブナントを強化しよう",	// マネー
		" Eキューブざっくざくなのである！！",	// Eキューブ
	};

	/// <summary>
	/// 挑発が挟まるメッセージを取得する.
	/// </summary>
	public static string GetEventMessage(int subtype)
	{
		// subtype indexes the four-entry message table; values outside 0–3 return null.
		if (0 <= subtype && subtype < s_eventMsgArr.Length)
		{
			return s_eventMsgArr[subtype];
		}

		return null;
	}

	/// <summary>
	/// ドロップ演出ハンドメイド.
	/// </summary>
	public static GameObject PlayFragmentComposePre(GameObject parent, System.Action callback)
	{
		// The callback is registered on the created effect, and the effect's GameObject is
		// returned to the caller.
		MapCommonEffect e = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Raid/Panel_Productionstart", parent);
		e.RegisterCallback(callback);
		
		return e.cachedGameObject;
	}

	// カードのかけら合成演出
	public static List<GameObject> PlayFragmentComposee(ItemDetail itemCard, GameObject parent, System.Action callback)
	{
		Sound.SE.PlaySE("SE_BOSS_CHARA_GET");

		// The 3D effect is created without a parent. Both objects are returned so the caller can
		// destroy them.
		GameObject ef3D = WidgetUtil.Create("Effect_WC/Prefab/Event/ee_fragmentcompose_a");
		MapCommonEffect ef = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Raid/Panel_Raid_fragmentcompose", parent);

		ef.RegisterCallback(callback);
		SetCardTexForFragmentCompose(ef.cachedGameObject, itemCard);

		List<GameObject> efList = new List<GameObject>();
		efList.Add(ef3D);
		efList.Add(ef.cachedGameObject);

		return efList;
	}

	// カードかけら合成演出用カードテクスチャ設定
	public static void SetCardTexForFragmentCompose(GameObject goFragmentCompose, ItemDetail itemCard)
	{
		TextureController texCard = goFragmentCompose.GetComponentInChildren<TextureController>();
		if (texCard != null)
		{
			string texname = TextureManager.GetHeroCardFileName(itemCard.id);
			TextureManager.LoadHeroCardTexture(texname);
			texCard.LoadWaitAndSet(texname);
		}
	}

	// カードかけら合成演出
	public static IEnumerator CoEffectFragmentCompose(GameObject goParent, System.Action<bool> visibleUICallback, ItemDetail itemCard)
	{
		// かけら演出生成
		MapCommonEffect efPreCompose = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Raid/Panel_Productionstart", goParent);

		// Waits for the intro effect to finish and destroys it before hiding the UI and starting
		// the compose effect.
		if (efPreCompose != null)
		{
			while(!efPreCompose.IsDone())
			{
				yield return null;
			}

			WcUtil.SafeDestroyGameObject(ref efPreCompose);
		}
		
		// かけら演出生成前にUI可視設定呼び出す
		if (visibleUICallback != null)
		{
			// The UI is hidden only after the intro ends and shown again after both compose
			// effects are destroyed.
			visibleUICallback(false);		
		}

		Sound.SE.PlaySE("SE_BOSS_CHARA_GET");

		GameObject efCompose3D = WidgetUtil.Create("Effect_WC/Prefab/Event/ee_fragmentcompose_a");
		MapCommonEffect efCompose2D = WidgetUtil.Create<MapCommonEffect>("2D_WC/Prefab/Map/Raid/Panel_Raid_fragmentcompose", goParent);
		SetCardTexForFragmentCompose(efCompose2D.cachedGameObject, itemCard);

		while(!efCompose2D.IsDone())
		{
			yield return null;
		}

		WcUtil.SafeDestroy(ref efCompose3D);
		WcUtil.SafeDestroyGameObject(ref efCompose2D);

		// かけら演出再生後にUI可視設定呼び出す
		if (visibleUICallback != null)
		{
			visibleUICallback(true);		
		}
	}

	/// <summary>
	/// 挑戦期間内にあるかどうかを判定.
	/// </summary>
	public static bool CheckHoldingLimitedQuest(int qid)
	{
		daEpisode episode = DataManager.episode;
		// The challenge period runs from the start of the episode's first quest to the end of its
		// last quest.
		EpisodeInfo episodeInfo = episode.FindEpisodeInfo(qid, QuestType.Limited);
		if (episodeInfo == null)
		{
			return false;
		}

		int[] questArr = episodeInfo.quest;
		if (questArr == null)
		{
			return false;
		}
		if (questArr.Length <= 0)
		{
			return false;
		}

		int startId = questArr[0];
		int endId = questArr[questArr.Length - 1];

		daQuest questDa = DataManager.quest;
		QuestDigest start = questDa.findDigest(startId);
		QuestDigest end = questDa.findDigest(endId);
		// A missing digest for either end counts as outside the period.
		if (start == null || end == null)
		{
			return false;
		}

		// 期間内かどうか.
		return DataManager.IsOpen(start.start, end.end);
	}

	// 開催中の挑戦イベントクエストを取得する.
	// 開催中のものが無かったら null.
	public static QuestCurrent FindActiveLimitedQuest()
	{
		// クエスト情報リストを調査してみる.
		List<QuestCurrent> list = DataManager.quest._limitedQuestList;
		// Returns the first quest in list order whose period is open.
		foreach (QuestCurrent qc in list)
		{
			if (CheckHoldingLimitedQuest(qc.id))
			{
				return qc;
			}
		}

		return null;
	}

	// 開催中の挑戦イベントがあるかどうか.
	public static bool CheckHoldingLimitedEvent()
	{
		return (null != FindHoldingLimitedEvent());
	}

	// 挑戦期間開催中にあるアイコンを藻器む
	public static string FindTexNameLimitedIcon()
	{
		EpisodeList episodeList = FindHoldingLimitedEvent();
		if (episodeList == null) return null;

		// D6 zero-pads the ID, so 42 gives "map_btn_Event_000042".
		string texname = string.Format("map_btn_Event_{0:D6}", episodeList.id);
		return texname;
	}

	// 挑戦期間開催中にある挑戦イベントを返す.
	private static EpisodeList FindHoldingLimitedEvent()
	{
		// エピソードリストを取る
		daEpisode episode = DataManager.episode;
		List<EpisodeList> listEpisode = episode.getEpisodeListArr(QuestType.Limited);

		foreach (var episodeList in listEpisode)
		{
			if (episodeList == null)
			{
				continue;
			}

			EpisodeInfo[] episodeBox = episodeList.episode;
			if (episodeBox == null)
			{
				continue;
			}
			if (episodeBox.Length <= 0)
			{
				continue;
			}

			// 同じ挑戦イベントの場合、開始と終了時間が同じ.
			EpisodeInfo episodeInfo = episodeBox[0];
			if (episodeInfo == null)
			{
				continue;
			}

			int[] questArr = episodeInfo.quest;
			if (questArr == null)
			{
				continue;
			}
			if (questArr.Length <= 0)
			{
				continue;
			}

			// As in CheckHoldingLimitedQuest, the period spans from the first quest's start to the
			// last quest's end.
			int startId = questArr[0];
			int endId = questArr[questArr.Length - 1];

			daQuest questDa = DataManager.quest;
			QuestDigest start = questDa.findDigest(startId);
			QuestDigest end = questDa.findDigest(endId);
			if (start == null || end == null)
			{
				continue;
			}

			// メインクエストのクリアで開放状態になるものは除外する.
			bool bLockByMainQuestClear = false;
			// Skips any event whose first quest has a quest condition on 10045001, but only while
			// a main quest exists.
			if (start.conditions != null)
			{
				foreach (QDCondition qc in start.conditions)
				{
					if (qc.type == QDCondition.Type.quest
						&& qc.id == 10045001
						&& questDa.DoExistMainQuest())
					{
						bLockByMainQuestClear = true;
						break;
					}
				}
			}

			// 期間内かどうか.
			if (!bLockByMainQuestClear &&
				DataManager.IsOpen(start.start, end.end))
			{
				return episodeList;
			}
		}
		
		return null;
	}

	// レイドバトルが過去マップで遊べるかどうか
	public static bool IsRaidPlayableAsMain()
	{
		daQuest da = DataManager.quest;

		// The fallback ID is the last main quest's questId plus one, and GetMainQuestID replaces
		// it when a main quest exists. Raids count as playable once this ID exceeds 10012201.
		int mainQuestID = da.questMainLast.questId + 1;	// 予備検索
		if (da.DoExistMainQuest())
		{
			// 本ちゃん検索
			mainQuestID = da.GetMainQuestID();
		}

		return (mainQuestID > 10012201);
	}

	/// <summary>
	/// レイドバトルで侵攻バトルを遊べるかどうか(レイド受注条件はクリアしているかどうか).
	/// </summary>
	public static bool CheckClearedRaidCondition(int raidID)
	{
		// 過去マップを遊べるかどうかを確認
		if (!IsRaidPlayableAsMain())
		{
			return false;
		}

		// マスタに定義されているなら、そこに書かれているクエストをクリアしているかどうかの判定をする.
		RaidSettingSimple raidParam = DataManager.raid.FindRaidSettingSimple(raidID);
		if (raidParam == null)
		{
			// 無いなら問答無用でOK
			return true;
		}

		MstRaidSettingCondition condition = raidParam.condition_data;
		if (condition == null)
		{
			return true;
		}

		daQuest da = DataManager.quest;
		QuestDigest dg = da.findDigest(condition.quest_id);
		QuestType type = dg.type;
		if (type == QuestType.Main)
		{
			// メインクエストの指定がある場合.

			int mainQuestID = da.questMainLast.questId + 1;	// 予備検索
			if (da.DoExistMainQuest())
			{
				// 本ちゃん検索
				mainQuestID = da.GetMainQuestID();
			}

			// True when the current main quest ID is past the condition quest; for example,
			// condition 10012201 with current 10012202 passes.
			return (mainQuestID > condition.quest_id);
		}
		else if (type == QuestType.Chain || type == QuestType.ChainCollabo || type == QuestType.ChainEvent)
		{
			// チェインストーリーの指定がある場合.
			EpisodeDesc ed = DataManager.episode.getEpisodeDesc(condition.quest_id);
			// The chain clear count must exceed the episode's step, so a count equal to the step
			// fails.
			int step = DataManager.chainStory.FindClearCnt(ed.id);

			return (step > ed.step);
		}

		// Condition quests of any other type always fail.
		return false;
	}
}
