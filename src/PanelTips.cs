/*
 * Picks one loading tip from the tips master data for the quest or battle mode that was last
 * played, and shows it while the battle loads. A tip without a frame is shown as text in an info
 * dialog. A tip with a frame has its comic texture loaded in Show and applied later by ShowComic.
 * Hide starts the panel's animation and shows the start logo, and IsHide reports when that
 * animation has ended. Both ShowComic and Hide are called from Animation events, so the prefab's
 * clips set when they run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PanelTips : MonoBehaviour
{
	public GameObject _startLogo;
	public GameObject _comicRoot;
	public UITexture _comicTex;

	string comicName;

	/// <summary>
	/// Adds the tips prefab as a child of goParent, renames the instance and returns its PanelTips
	/// component.
	/// </summary>
	public static PanelTips Create(GameObject goParent)
	{
		const string PREFAB_PANEL_TIPS = "2D_WC/Prefab/Battle/Panel_Tips";
		GameObject goTipsPanel = NGUITools.AddChild(goParent, ResourceManager.Instance.Load(PREFAB_PANEL_TIPS) as GameObject);
		goTipsPanel.name = "PanelTips";
		return goTipsPanel.GetComponent<PanelTips>();
	}

	public void Show()
	{
		gameObject.SetActive(true);

		var tips = GetTips();

		// A tip with no frame is text only, so it goes to an info dialog and the comic area is
		// hidden. Clearing comicName makes a later ShowComic do nothing.
		if (tips.frame == null)
		{
			var param = new InfoWindow.InitParam();
			param.type = PanelCommonDialog.TitleType.Texture;
			param.title = "com_gui_Caption_Tips";
			param.message = MapUtil.ParseDramaStr(tips.text);
			InfoWindow.Show(param);

			_comicRoot.SetActive(false);
			this.comicName = null;
		}
		else
		{
			_comicRoot.SetActive(true);
			this.comicName = tips.frame;
			TextureManager.LoadTexture("Bundle/Tips", this.comicName);
		}

		SequenceManager.ShowLoadingChara(true);
	}

	// 直接呼ぶのでは無く Show()のタイミング指定のため Animationから呼ぶ
	public void ShowComic()
	{
		// comicName is only set when Show picked a tip with a frame and queued that texture to
		// load.
		if (comicName != null)
		{
			TextureManager.ApplyTo(_comicTex, comicName);
		}
	}

	/// <summary>
	/// 戦闘開始瞬間を指定するため Animation イベントから呼ぶ
	/// </summary>
	public void Hide()
	{
		GetComponent<Animation>().Play();

		_startLogo.SetActive(true);
		_comicRoot.SetActive(false);

		// 戦闘開始SE
		Sound.SE.PlaySE("SE_BATTLE_START");

		// ダイアログ削除
		InfoWindow.Hide();

		// ランダム立ちキャラ一旦隠す
		SequenceManager.ShowLoadingChara(false);
	}

	/// <summary>
	/// Returns true once the Animation that Hide started has stopped, and also when no clip is
	/// playing at all.
	/// </summary>
	public bool IsHide()
	{
		if (!GetComponent<Animation>().isPlaying)
		{
			return true;
		}
		return false;
	}

	public MstTipsInfo GetTips()
	{
		var type = QuestType.None;
		int quest_id = 0;
		int quest_chapter = 0;

		// With no last-played quest, or no quest data, the search uses QuestType.None, quest id 0
		// and chapter 0.
		var quest = DataManager.quest.lastPlayedQuest;
		if (quest != null)
		{
			if (quest._qd != null)
			{
				quest_id = quest._qd.quest_id;
				type = quest._qd.type;

				var cur = quest._qc;

				if (cur != null)
				{
					quest_chapter = cur.current_chapter;
				}
			}
		}

		// マスタからクエスト情報が一致するTipsを返す
		// 優先度1: QuestID,Chapterが一致するもの
		// 優先度2: クエストタイプ -> バトルタイプ
		// 優先度3: 指定無しのTips
		var priority1List = new List<MstTipsInfo>();
		var priority2List = new List<MstTipsInfo>();
		var priority3List = new List<MstTipsInfo>();

		foreach (var t in DataManager.tips.tipsinfo)
		{
			// A tip with quest_info is only tested against the quest id and chapter and never
			// joins priority 2. A chapter_id below zero matches every chapter of that quest. Such
			// a tip can still reach priority 3 through the battle_type check further down.
			if (t.quest_info != null)
			{
				// 優先度1
				bool frag = t.quest_info.Any(x =>
				{
					if (x.quest_id == quest_id)
					{
						if (x.chapter_id < 0)
						{
							return true;
						}
						else if (x.chapter_id == quest_chapter)
						{
							return true;
						}
					}
					return false;
				});

				if (frag)
				{
					priority1List.Add(t);
				}
			}
			else if (t.battle_type == 0)
			{
				// クエスト
				if (t.quest_type == null)
				{
					// エラーデータ
					var error_data = new MstTipsInfo();
					error_data.text = "[ff0000]無効なTipsがありました(" + t.id + ")[-]\n" + t.text;
					return error_data;
				}

				if (t.quest_type.Contains((int)type))
				{
					bool no_add_tips = false;
					if (type == QuestType.Main)
					{
						// 出現条件Condが設定されていればその章をプレイするまで抽選対象外とする
						var episode = DataManager.episode.getEpisodeDesc(quest_id);
						// An index of -1 means there is no limit. For example, with start index 3
						// and quest index 2, a player at episode 3, step 1 has not reached the tip
						// yet, so it is left out.
						if (t.start_episode_idx != -1 &&
							(t.start_episode_idx > episode.index ||
							 t.start_episode_idx == episode.index && t.start_episode_quest_idx > episode.step))
						{
							// cond_idx で指定した章に到達していない場合は除外
							no_add_tips = true;
						}

						if (t.end_episode_idx != -1 &&
							(t.end_episode_idx < episode.index ||
							 t.end_episode_idx == episode.index && episode.step > t.end_episode_quest_idx))
						{
							// 次章以降に進んでいる場合は除外
							no_add_tips = true;
						}
					}

					if (!no_add_tips)
					{
						priority2List.Add(t);
					}
				}
			}
			else if (t.battle_type == (int)DataManager.battle.getBattleMode())
			{
				priority2List.Add(t);
			}

			// This check runs for every tip whatever branch it took above, so a battle_type of -1
			// always lands in priority 3.
			if (t.battle_type == -1)
			{
				priority3List.Add(t);
			}
		}

		// 対象が無ければ最後の指定なしを返す
		if (priority2List.Count <= 0 && priority1List.Count <= 0)
		{
			if (priority3List.Count > 0)
			{
				// Random.Range with int arguments excludes the upper bound, so every index in the
				// list is equally likely.
				var rand3 = UnityEngine.Random.Range(0, priority3List.Count);
				return priority3List[rand3];
			}
			else
			{
				var error_data = new MstTipsInfo();
				error_data.text = "[ff0000]有効なTipsがありませんでした[-]";
				return error_data;
			}
		}

		// クエストで指定したTipsが優先
		if (priority1List.Count > 0)
		{
			var rand = UnityEngine.Random.Range(0, priority1List.Count);
			return priority1List[rand];
		}

		// クエストで指定したクエストが無い場合はバトルで指定されたTipsから
		var rand2 = UnityEngine.Random.Range(0, priority2List.Count);
		return priority2List[rand2];
	}
}
