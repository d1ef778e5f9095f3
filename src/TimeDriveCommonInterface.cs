/*
 * Static entry points to the shared Time Drive UI held by a singleton. Each method returns quietly
 * when the singleton or its serialized field is missing, then drives the event quest counter, the
 * scroll page counter or a group of UI objects. RefreshEventCount adds the user's available
 * non-raid events to the number of running chain-event and chain-collabo stories that still have
 * uncleared episodes.
 */
using UnityEngine;

public class TimeDriveCommonInterface : SingletonMonoBehaviour<TimeDriveCommonInterface>
{
	// Unity セットアップ項目ここから
	[SerializeField] private TDScrollCounter _scrollCounter = null;
	[SerializeField] private PanelQuestCounter _questCnt4Event = null;
	[SerializeField] private GameObject[] _goUIArr = null;
	// Unity セットアップ項目ここまで

	public static void ClearEventCount()
	{
		if (!SingletonMonoBehaviour<TimeDriveCommonInterface>.Exists())
		{
			return;
		}

		PanelQuestCounter cnt = TimeDriveCommonInterface.Instance._questCnt4Event;
		if (cnt == null)
		{
			return;
		}

		// Sets the counter to 0 without reading any data.
		cnt.SetNum(0);
	}

	public static void RefreshEventCount()
	{
		if (!SingletonMonoBehaviour<TimeDriveCommonInterface>.Exists())
		{
			return;
		}

		PanelQuestCounter cnt = TimeDriveCommonInterface.Instance._questCnt4Event;
		if (cnt == null)
		{
			return;
		}

		int all = DataManager.user.GetAvailableEventTotalWithoutRaid();

		// For example, 3 available events plus 2 chain stories with work left shows 5.
		all += CalcChainSeasonAndChainEventTotal();

		cnt.SetNum(all);
	}


	// チェインシーズンとチェイングループのイベントのチャレンジ可能数集計
	private static int CalcChainSeasonAndChainEventTotal()
	{
		// 開催中のチェインストーリーを取得。
		// 各チェインストーリーのエピソードで、クリア済みのものを除外する
		int count = 0;

		daChainStory DaChainStory  = DataManager.chainStory;
		// The array itself must be non-null for the loop; null entries inside it are skipped.
		MstChainStoryInfo[] array = DataManager.chainStory.chainstoryinfo;
		foreach(MstChainStoryInfo info in array)
		{
			if (info == null)
			{
				continue;
			}

			// EVENTかCOLLABOのGROUPで絞り込み
			if(info.type != QuestType.ChainCollabo && info.type != QuestType.ChainEvent)
			{
				continue;
			}

			// 開催中に絞り込み
			if(!info.IsHolding())
			{
				continue;
			}

			// クリア数取得
			int clearCnt = DaChainStory.FindClearCnt(info.story_id);

			// エピソード数取得
			EpisodeInfo epiInfo = DataManager.episode.FindChainStoryEpisodeInfo(info.story_id, info.type);
			if(epiInfo == null)
			{
				continue;
			}

			if(epiInfo.quest == null)
			{
				continue;
			}

			// エピソード数 - クリア数 = 未クリアのエピソード -> 0より大きければ +1
			if(clearCnt >= epiInfo.quest.Length)
			{
				continue;
			}

			count += 1;
		}
		return count;
	}

	public static void SetScrollCounterIdx(int idx)
	{
		if (!SingletonMonoBehaviour<TimeDriveCommonInterface>.Exists())
		{
			return;
		}

		TDScrollCounter counter = TimeDriveCommonInterface.Instance._scrollCounter;
		if (counter == null)
		{
			return;
		}

		counter.SetIndex(idx);
	}

	/// <summary>
	/// スクロールカウンターを初期化し、カウントを出す
	/// </summary>
	public static void ActivateAndInitScrollCounter(int idx, int max)
	{
		if (!SingletonMonoBehaviour<TimeDriveCommonInterface>.Exists())
		{
			return;
		}
		
		TDScrollCounter counter = TimeDriveCommonInterface.Instance._scrollCounter;
		if (counter == null)
		{
			return;
		}

		// スクロールカウンターを活性化
		counter.GetComponent<UIPanel>().enabled = true;

		// フレーム作成
		counter.SetMax(max);

		// 現在位置のセットアップ
		counter.SetIndex(idx);
	}
	
	public static void SetActiveScrollCounter(bool b)
	{
		if (!SingletonMonoBehaviour<TimeDriveCommonInterface>.Exists())
		{
			return;
		}
		
		TDScrollCounter counter = TimeDriveCommonInterface.Instance._scrollCounter;
		if (counter == null)
		{
			return;
		}
		
		// スクロールカウンターを活性化
		counter.GetComponent<UIPanel>().enabled = b;
	}

	public static void SetActiveUIAll(bool b)
	{
		if(!SingletonMonoBehaviour<TimeDriveCommonInterface>.Exists())
		{
			return;
		}

		GameObject[] uiArr = TimeDriveCommonInterface.Instance._goUIArr;
		if(uiArr == null)
		{
			return;
		}

		foreach (GameObject obj in uiArr)
		{
			WidgetUtil.SafeSetActive(obj, b);
		}
	}

}
