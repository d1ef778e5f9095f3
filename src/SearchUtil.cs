/*
 * Helpers for the search map: cost label colouring, place-unlock checks against quest progress,
 * friendship heart sprites, random voice keys, the limited-event icon name and the fortune-telling
 * gate.
 */
using System;
using UnityEngine;

public static class SearchUtil
{
    //条件は固定にしてある
    private static readonly int[] s_placeReleaseConditionTable = new int[]{
        //0石橋
        int.MaxValue,
        //1市場
        int.MaxValue,
        //2カフェ
        10020201,
        //3アイドル
        10023501,
        //4その他
        -1,
        //5ライブ会場
        10030201,
        //6その他
        -1,
        //7その他
        -1,
        //8モブ(未使用)
        int.MaxValue,
        //9モブ(未使用)
        int.MaxValue,
        //10モブ(隠しモブ用)
        int.MaxValue,
    };

	private static readonly string[] s_voiceTypeSelectPlayer = new string[]{"city_main1", "city_main2", "city_main3", "city_main4"};
	private static readonly string[] s_voiceTypeSelectLive = new string[]{"city_select1", "city_select2"};

	private const string kHeartSpriteNameGreen = "map_result_heart_01";
	private const string kHeartSpriteNameYellow = "map_result_heart_02";
	private const string kHeartSpriteNamePink = "map_result_heart_03";
	private const string kSmallHeartSpriteNameGreen = "map_icon_friendship_01";
	private const string kSmallHeartSpriteNameYellow = "map_icon_friendship_02";
	private const string kSmallHeartSpriteNamePink = "map_icon_friendship_03";

	public enum OptionFriendship {
		Large,
		Small,
	}

	public static void SetSearchCost(UILabel label, int defaultCost, int discountedCost)
	{
		if (label == null) {
			return;
		}

		// A lower discounted cost is shown in the highlight colour; an equal or higher one falls
		// back to the default cost in white.
		if (discountedCost < defaultCost) {
			label.color = MapUtil.GetFloatColor(255, 156, 0);
			label.text = discountedCost.ToString();
		} else {
			label.color = Color.white;
			label.text = defaultCost.ToString();
		}
	}

	public static bool IsPlaceOpen(daPlaceInfo info)
	{
		if (info == null) {
			return false;
		}
		return SearchUtil.IsPlaceOpen(info.placeId);
	}


	// とりあえず線形ルートでクリアしている前提で、一番新しいクエストが何処で起きているかで判定してみた。
	public static bool IsPlaceOpen(int placeID)
	{
		daQuest da = DataManager.quest;
		QuestCurrent limitedQc = MapUtil.FindActiveLimitedQuest();
		if (limitedQc != null) {
			QuestDigest qd = da.findDigest(limitedQc.id);
			if (qd.place_id == placeID) {
				return true;
			}
		}

		// A limited quest active at the place opens it first, then a main quest in area 1 at the
		// place. Otherwise the current main quest id, or questMainLast.questId plus 1, is compared
		// with the table.
		int newQuestID = int.MaxValue;
		if (da.DoExistMainQuest()) {
			if (da.GetMainQuestAreaID() == 1 && da.GetMainQuestPlaceID() == placeID) {
				return true;
			}
			newQuestID = da.GetMainQuestID();
		} else {
			newQuestID = DataManager.quest.questMainLast.questId + 1;
		}

		// The comparison is strict: with an entry of 10020201, id 10020202 opens the place and
		// 10020201 does not. int.MaxValue entries never pass, and -1 entries pass for any id of 0
		// or more. placeID indexes the table directly, so it must be within its 11 entries.
		return newQuestID > SearchUtil.	s_placeReleaseConditionTable[placeID];
	}
	
	public static void SetFriendship(UISprite[] spriteArr, int lv, int dispExp, int nextExp, OptionFriendship e)
	{
		if(spriteArr != null) {
			for(int i = 0; i < spriteArr.Length; i ++) {
				UISprite uiSprite = spriteArr[i];
				if (uiSprite == null) {
					continue;
				}
				
				// Hearts before lv-1 are full pink, the heart at lv-1 shows progress, and later
				// ones are hidden. With lv 3 and dispExp 5 of nextExp 10, hearts 0 and 1 are pink
				// and heart 2 is yellow, since 0.5 reaches the threshold; in Large mode it scales
				// to 0.65.
				if(i < lv-1) {
					// クリアしているハート（つまり、今カウントしているのはハートは１つ少ない）
					uiSprite.enabled = true;
					uiSprite.cachedTransform.localScale = Vector3.one;
					uiSprite.spriteName = (e == OptionFriendship.Large) ? kHeartSpriteNamePink : kSmallHeartSpriteNamePink;
				} else if( i == lv-1) {//現在か
					uiSprite.enabled = dispExp>=1? true :false;
					// nextExp 0 gives 0 progress instead of dividing by zero.
					float percent = (nextExp != 0) ? (float)dispExp / (float)nextExp : 0f;
					if (e == OptionFriendship.Large) {
						float scl = 0.7f * percent + 0.3f;
						uiSprite.cachedTransform.localScale = new Vector3(scl, scl, scl);
					}
					
					bool b = percent >= 0.5f;
					string spriteName = null;
					if (e == OptionFriendship.Large) {
						spriteName = b ? kHeartSpriteNameYellow : kHeartSpriteNameGreen;
					} else {
						spriteName = b ? kSmallHeartSpriteNameYellow : kSmallHeartSpriteNameGreen;
					}
					uiSprite.spriteName = spriteName;
				} else {
					uiSprite.enabled = false;
				}
			}
		}
	}

	public static string GetSelectVoiceStr(int cid)
	{
		// Character id 1 draws from the player voice set, every other id from the live set.
		if (cid == 1)
		{
			return GetSelectVoiceStrImpl(cid, s_voiceTypeSelectPlayer);
		}
		else {
			return GetSelectVoiceStrImpl(cid, s_voiceTypeSelectLive);
		}
	}

	private static string GetSelectVoiceStrImpl(int cid, string[] arr)
	{
		// Random.Range with ints excludes the upper bound, so the index stays within the array.
		int index = UnityEngine.Random.Range(0, arr.Length);
		return arr[index];
	}

	public static string FindTexNameLimitedIcon()
	{
		// Always yields map_btn_Event_000000, since the id is formatted to six digits.
		return string.Format("map_btn_Event_{0:D6}", 0);
	}
	
	public static bool IsPlayableFortuneTelling()
	{
		// True once searchNow is 3 or more; 2 gives false.
		return DataManager.user.player.searchNow >= 3;
	}
}
