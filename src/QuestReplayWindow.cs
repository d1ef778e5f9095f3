/*
 * Builds a scrollable list of replayable quests for one character, either a hero card (Revenant
 * mode) or a relater character. A caller creates the window with Create, picks the mode and
 * character with SetCardInfo or SetCharaInfo, then calls CreateList to fill the table or grid. Row
 * GameObjects are cached in the replay lists. They are rebuilt only while a refresh flag is set,
 * which happens on first use or when the character id changes. RecvMsgClickReplay passes a clicked
 * row on to the owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestReplayWindow : PartyBasePopupWindow
{
	/// <summary>
	/// Resources path of the window prefab that Create instantiates under the given parent.
	/// </summary>
	private const string kResPath = "2D_WC/Prefab/Party/QuestReplayWindow";

	public UIScrollView _dragPanelQuest;
	public UIScrollView _dragPanelChain;

	public UITable _uiTableQuest;
	public UIGrid _uiGridQuest;
	public UIGrid _uiGridChain;

	public UILabel _titleTxt;

	/// <summary>
	/// Row prefab loaded once in Awake and cloned for every row by both list builders.
	/// </summary>
	private GameObject _objPrefab;
	/// <summary>
	/// Placeholder shown at the start of each rebuild and hidden as soon as one row is created, so
	/// it stays visible when no digest survives filtering.
	/// </summary>
	public GameObject _objEmpty;

	public GameObject _objCharaTitle;
	public GameObject _objRevenantTitle;

	private enum InfoType
	{
		Revenant,
		Relater,
	}
	/// <summary>
	/// Mode set by the public setter; it decides the title, which episode source feeds the quest
	/// list and the QuestType handed to each row.
	/// </summary>
	private InfoType _infoType;
	/// <summary>
	/// Read only in relater mode, where QuestType.Chain switches CreateList to the chain grid.
	/// </summary>
	private QuestType _active;

	private List<QuestDigest> _digestQuestList;
	private List<QuestDigest> _digestChainList;

	/// <summary>
	/// Counts are recorded right after gathering, before the playability filter, so they can exceed
	/// the number of rows built.
	/// </summary>
	private int _digestQuestNum;
	private int _digestChainNum;

	private List<QuestReplayListItem> _replayQuestList;
	private List<QuestReplayListItem> _replayChainList;

	/// <summary>
	/// Starts at -1 so the first Initialize with a real id counts as a change; compared on every
	/// Initialize to decide whether cached rows must be rebuilt.
	/// </summary>
	private int _charaId = -1;

	/// <summary>
	/// Both flags start true so the first CreateList builds rows; a builder clears its flag after
	/// rebuilding, and a character change sets both again.
	/// </summary>
	private bool _bRefreshQuest = true;
	private bool _bRefreshChain = true;

	/// <summary>
	/// Instantiates the prefab as an NGUI child of objParent and returns its component; one of the
	/// Set…Info methods still has to run before CreateList.
	/// </summary>
	public static QuestReplayWindow Create(GameObject objParent)
	{
		var go = NGUITools.AddChild (objParent, LoadUtil.ResourcesLoad(kResPath) as GameObject);
		return go.GetComponent<QuestReplayWindow> ();
	}


	private void Awake()
	{
		_objPrefab = LoadUtil.ResourcesLoad("2D_WC/Prefab/Party/QuestReplayListItem") as GameObject;
	}


	private void OnDestory()
	{
		_objPrefab = null;
	}


	/// <summary>
	/// Hero card mode: the revenant header is shown and rows are tagged HeroChara.
	/// </summary>
	public void SetCardInfo(GameObject owner, int charaId, System.Action onClickCloseCB)
	{
		_infoType = InfoType.Revenant;
		_active = QuestType.HeroChara;
		Initialize (owner, charaId, _infoType, onClickCloseCB);
	}

	/// <summary>
	/// Relater mode counterpart of SetCardInfo; rows are tagged LiveChara.
	/// </summary>
	public void SetCharaInfo(GameObject owner, int charaId, System.Action onClickCloseCB)
	{
		_infoType = InfoType.Relater;
		_active = QuestType.LiveChara;
		Initialize (owner, charaId, _infoType, onClickCloseCB);
	}

	
	/// <summary>
	/// Shared setup for both modes; it must run before CreateList, because it allocates the four
	/// lists the builders use.
	/// </summary>
	private void Initialize(GameObject owner, int charaId, InfoType type, System.Action onClickCloseCB)
	{
		// OR-ing keeps an already pending refresh; with _charaId 10 and charaId 12 both flags
		// become true, with the same id they keep their previous value.
		_bRefreshQuest |= (_charaId != charaId);
		_bRefreshChain |= (_charaId != charaId);
		_charaId = charaId;

		if (_digestQuestList == null) {
			_digestQuestList = new List<QuestDigest> ();
		}

		if (_digestChainList == null) {
			_digestChainList = new List<QuestDigest> ();
		}

		if (_replayQuestList == null) {
			_replayQuestList = new List<QuestReplayListItem> ();
		}

		if (_replayChainList == null) {
			_replayChainList = new List<QuestReplayListItem> ();
		}

		SetTitle();

		InitWindow(owner, onClickCloseCB);

	}

	
	/// <summary>
	/// Gathers digests for a hero. The digest of the hero's first_quest goes in first with no
	/// cleared check, then every cleared quest from the hero's episodes. No step removes
	/// duplicates, so a first quest that is also a cleared episode quest yields two entries.
	/// </summary>
	private void GetRevenantBondsEpisode(int heroId)
	{
		heroCharaParameter param = DataManager.hero.get(heroId);
		if (param != null) {
			QuestDigest digest = DataManager.quest.findDigest(param.first_quest);
			if (digest != null) {
				_digestQuestList.Add(digest);
			}
		}
		
		
		EpisodeInfo[] episodes = DataManager.episode.getCharaEpisode(heroId);
		if (episodes != null) {
			foreach (EpisodeInfo episode in episodes) {
				if (episode.quest != null) {
					foreach (int questID in episode.quest) {
						if (DataManager.quest.isCleared(questID)) {
							// findDigest may return null here and such entries are skipped; the
							// later sort and loop read quest_id from every entry.
							QuestDigest questDigest = DataManager.quest.findDigest(questID);
							if (questDigest != null) {
								_digestQuestList.Add(questDigest);
							}
						}
					}
				}
			}
		}
	}


	/// <summary>
	/// Relater counterpart of GetRevenantBondsEpisode with no first-quest entry: only cleared
	/// quests from the character's relater episodes are added.
	/// </summary>
	private void GetRelaterBondsEpisode(int charaId)
	{
		EpisodeInfo[] episodes = DataManager.episode.getRelaterEpisode(charaId);
		if (episodes != null) {
			foreach (EpisodeInfo episode in episodes) {
				if (episode.quest != null) {
					foreach (int questID in episode.quest) {
						if (DataManager.quest.isCleared(questID)) {
							QuestDigest questDigest = DataManager.quest.findDigest(questID);
							if (questDigest != null) {
								_digestQuestList.Add(questDigest);
							}
						}
					}
				}
			}
		}
	}


	private void GetChainEpisode(int charaId)
	{
	}


	/// <summary>
	/// Picks which list to build for the current mode. Inside the builders rebuilding is skipped
	/// when nothing changed, but the layer, layout and scroll reset still run on every call.
	/// </summary>
	public void CreateList()
	{
		switch(_infoType)
		{
		case InfoType.Revenant:
			CreateQuestList();
			break;
		case InfoType.Relater:
			if (_active == QuestType.Chain) {
				CreateChainList ();
			} else {
				CreateQuestList ();
			}
			break;
		}
	}


	void CreateQuestList()
	{
		if (_bRefreshQuest) {
			_objEmpty.SetActive (true);
			
			// Old rows are destroyed before regathering so the table never mixes rows from a
			// previous character.
			if (_replayQuestList.Count > 0) {
				foreach (var item in _replayQuestList) {
					NGUITools.Destroy(item.gameObject);
				}
				_replayQuestList.Clear();
			}
			
			_digestQuestList.Clear ();
			if (_infoType == InfoType.Relater) {
				GetRelaterBondsEpisode (_charaId);
			} else {
				GetRevenantBondsEpisode (_charaId);
			}
			
			_digestQuestNum = _digestQuestList.Count;
			
			// Revenant items are tagged HeroChara and relater items LiveChara.
			var questType = (_infoType == InfoType.Revenant) ? QuestType.HeroChara : QuestType.LiveChara;
			
			// クリア済みのクエストIDからプレイ可能なものだけをプレハブ化する
			GameObject obj = null;
			QuestReplayListItem item2 = null;
			QuestDigest digest = null;
			int prevPlaceId = -1;
			// Ascending quest id, which is also the row order used by the place-name grouping
			// below.
			_digestQuestList.Sort(delegate(QuestDigest a, QuestDigest b) {
				return a.quest_id - b.quest_id;
			});
			for (int i = 0; i < _digestQuestList.Count; i++) {
				digest = _digestQuestList[i];

				// A digest gets a row if any one of three checks passes: playable, cleared per
				// PartyQuestUtil, or this character's first quest. Only entries failing all three
				// are skipped.
				var isPlayable = DataManager.quest.isPlayable(digest.quest_id);
				var isCleared = PartyQuestUtil.IsCleared(digest.quest_id);
				if (!isPlayable && !isCleared && !digest.IsFirstQuest(_charaId)) {
					continue;
				}
				
				int regidx = 0;		// 出撃人数分
				
				// 生成
				obj = NGUITools.AddChild(_uiTableQuest.gameObject, _objPrefab);
				// The name uses the digest index i, so skipped digests leave gaps; i 3 gives
				// QuestRepayListItem_03_00.
				obj.name = string.Format("QuestRepayListItem_{0:D2}_{1:D2}", i, regidx);
				item2 = obj.GetComponent<QuestReplayListItem>();
				
				_replayQuestList.Add(item2);
				
				// The place name is shown only on the first row of each run of equal place_id;
				// with place ids 4, 4, 7 in row order, rows one and three get it.
				bool bPlaceName = false;
				if (prevPlaceId != digest.place_id) {
					bPlaceName = true;
					prevPlaceId = digest.place_id;
				}
				
				// 情報設定
				item2.Initialize(base.gameObject, digest, regidx, questType, bPlaceName, _charaId);
				if (_objEmpty.activeSelf) {
					_objEmpty.SetActive (false);
				}
			}
			_bRefreshQuest = false;
		}
		
		// リストアイテムを再配置する
		int layerDetailCard = LayerMask.NameToLayer("DetailCard");
		_uiTableQuest.gameObject.SetLayerRecursively(layerDetailCard);
		
		_dragPanelQuest.DisableSpring();
		_uiTableQuest.Reposition();
		ResetQuestListPosition ();
	}


	void CreateChainList()
	{
		// Same cache-and-rebuild pattern as CreateQuestList, but rows follow CompareIsCleared
		// order, are all tagged Chain, get no place names and receive character id -1.
		if (_bRefreshChain) {
			_objEmpty.SetActive (true);
			
			if (_replayChainList.Count > 0) {
				foreach (var item in _replayChainList) {
					NGUITools.Destroy(item.gameObject);
				}
				_replayChainList.Clear();
			}
			
			
			_digestChainList.Clear ();
			GetChainEpisode (_charaId);
			_digestChainNum = _digestChainList.Count;
			
			
			// クリア済みのクエストIDからプレイ可能なものだけをプレハブ化する
			_digestChainList.Sort(CompareIsCleared);

			GameObject obj = null;
			QuestReplayListItem item2 = null;

			for (int i = 0; i < _digestChainList.Count; i++) {
				
				// 生成
				obj = NGUITools.AddChild(_uiGridChain.gameObject, _objPrefab);
				obj.name = string.Format("QuestRepayListItem_{0:D2}", i);
				item2 = obj.GetComponent<QuestReplayListItem>();
				
				_replayChainList.Add(item2);
				
				// 情報設定
				item2.Initialize(base.gameObject, _digestChainList[i], 0, QuestType.Chain, false, -1);
				if (_objEmpty.activeSelf) {
					_objEmpty.SetActive (false);
				}
			}
			_bRefreshChain = false;
		}
		
		// リストアイテムを再配置する
		int layerDetailCard = LayerMask.NameToLayer("DetailCard");

		_uiGridChain.gameObject.SetLayerRecursively(layerDetailCard);
		
		_dragPanelChain.DisableSpring();
		_uiGridChain.Reposition();
		ResetChainListPosition ();
	}
	
	
	// クエストIDで比較する
	int CompareId(QuestDigest a, QuestDigest b)
	{
		return a.quest_id.CompareTo (b.quest_id);
	}
	
	// 完了済みか比較する
	int CompareIsCleared(QuestDigest a, QuestDigest b)
	{
		// Chain ordering: cleared quests come first, ordered by id, then playable ones by id, then
		// opened ones by progress, then the rest by open character count. Each tie passes to the
		// next comparer and finally to quest id.
		bool clearA = DataManager.quest.isCleared (a.quest_id);
		bool clearB = DataManager.quest.isCleared (b.quest_id);
		
		if (clearA && clearB) {
			return CompareId (a, b);
		} else if (!clearA && !clearB) {
			return CompareIsPlayable(a, b);
		} else if (clearA) {
			// Exactly one side is cleared, and the cleared one sorts first.
			return -1;
		} else {
			return 1;
		}
	}
	
	// プレイ可能か比較する
	int CompareIsPlayable(QuestDigest a, QuestDigest b)
	{
		bool playA = DataManager.quest.isPlayable (a.quest_id);
		bool playB = DataManager.quest.isPlayable (b.quest_id);
		
		if (playA && playB) {
			return CompareId (a, b);
		} else if (!playA && !playB) {
			return CompareIsOpened (a, b);
		} else if (playA) {
			return -1;
		} else {
			return 1;
		}
	}
	
	// オープン済みか比較する
	int CompareIsOpened(QuestDigest a, QuestDigest b)
	{
		bool openedA = IsQuestOpened (a);
		bool openedB = IsQuestOpened (b);
		
		if (openedA && openedB) {
			return CompareProgress(a, b);
		} else if (!openedA && !openedB) {
			return CompareCharaNum(a, b);
		} else if (openedA) {
			return -1;
		} else {
			return 1;
		}
	}
	
	// クエスト進行度を比較する
	int CompareProgress(QuestDigest a, QuestDigest b)
	{
		int progressA = GetQuestOpenProgress (a);
		int progressB = GetQuestOpenProgress (b);
		
		if (progressA == progressB) {
			return CompareId (a, b);
		} else {
			// Arguments are swapped so higher values sort first; progress 5 against 2 returns -1,
			// placing a before b.
			return progressB.CompareTo (progressA);
		}
	}
	
	// 登場キャラ数を比較する
	int CompareCharaNum(QuestDigest a, QuestDigest b)
	{
		int progressA = GetQuestOpenCharanum (a);
		int progressB = GetQuestOpenCharanum (b);
		
		if (progressA == progressB) {
			return CompareId (a, b);
		} else {
			return progressB.CompareTo (progressA);
		}
	}
	
	// クエストがオープン状態かを判定する
	bool IsQuestOpened(QuestDigest digest)
	{
		bool result = false;

		if (GetQuestOpenCharanum(digest) == 3) {
			result = true;
		}

		return result;
	}
	
	// クエスト進行度を取得する
	int GetQuestOpenProgress(QuestDigest digest)
	{
		return 0;
	}

	// クエスト開放人数を獲得する
	int GetQuestOpenCharanum(QuestDigest digest)
	{
		int openCharaNum = 0;
		
		return openCharaNum;
	}


	/// <summary>
	/// Moves the panel by the negative of its local offset, returning it to its origin; a
	/// localPosition of (0, 240, 0) is moved by (0, -240, 0).
	/// </summary>
	void ResetQuestListPosition()
	{
		_dragPanelQuest.DisableSpring ();
		Vector3 pos = _dragPanelQuest.transform.localPosition;
		pos *= -1.0f;
		_dragPanelQuest.MoveRelative(pos);
	}

	void ResetChainListPosition()
	{
		_dragPanelChain.DisableSpring ();
		Vector3 pos = _dragPanelChain.transform.localPosition;
		pos *= -1.0f;
		_dragPanelChain.MoveRelative(pos);
	}

	/// <summary>
	/// Exactly one of the two header objects is left active for the current mode.
	/// </summary>
	void SetTitle()
	{
		switch (_infoType) {
		case InfoType.Revenant:
			_objRevenantTitle.SetActive(true);
			_objCharaTitle.SetActive(false);
			break;
		case InfoType.Relater:
			_objRevenantTitle.SetActive(false);
			_objCharaTitle.SetActive(true);
			break;
		}


	}

	/// <summary>
	/// Forwards a row click to Owner with Unity SendMessage as RecvMsgClickQuestReplay; nothing is
	/// sent when Owner is null.
	/// </summary>
	void RecvMsgClickReplay(QuestReplayListItem item)
	{
		if (Owner != null) {
			Owner.SendMessage ("RecvMsgClickQuestReplay", item);
		}
	}
}
