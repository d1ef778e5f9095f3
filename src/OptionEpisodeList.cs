/*
 * Shows the main-story episode list as a scroll view of OptionScenarioStoryElem rows. Init stores
 * the click callback, and Refresh caches the EpisodeInfo, clamps the clear count and calls
 * CreateScrollView with the title count plus one; the extra row is the Complete entry.
 * CreateScrollView grows or shrinks the row pool to that count and then runs InitElem on each row.
 * InitElem builds the row's ContentInfo through GetContentInfoByIndex from the cached info,
 * _clearTotal and the main quest progress. Row clicks travel through OnClickElem to the InitDesc
 * callback, and Update drives the scroll arrows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// エピソード一覧
/// </summary>
public class OptionEpisodeList : BaseObject 
{
	/// <summary>
	/// スクロールする量の判定
	/// </summary>
	const float ScrollRate = 0.01f;
	
	/// <summary>
	/// メインストーリーのパート番号
	/// </summary>
	const int PartContemporary = 0;

	/// <summary>
	/// grid
	/// </summary>
	[SerializeField]
	UIGrid _uiGrid;

	/// <summary>
	/// ScrollView
	/// </summary>
	[SerializeField]
	UIScrollView _scrollView;

	/// <summary>
	/// ScrollBar
	/// </summary>
	[SerializeField]
	UIScrollBar _scrollBar;

	/// <summary>
	/// 左矢印
	/// </summary>
	[SerializeField]
	Transform _arrowL;

	/// <summary>
	/// 右矢印
	/// </summary>
	[SerializeField]
	Transform _arrowR;

	/// <summary>
	/// 初期化されているかどうか
	/// </summary>
	bool _isInit;

	/// <summary>
	/// クリア数
	/// </summary>
	int _clearTotal;

	/// <summary>
	/// 初期化データ
	/// </summary>
	InitDesc _initdesc;

	/// <summary>
	/// エピソード情報
	/// </summary>
	EpisodeInfo _cachedEpisodeInfo;

	/// <summary>
	/// OptionScenarioStoryElem一覧
	/// </summary>
	List<OptionScenarioStoryElem> _elemList = null;

	/// <summary>
	/// 矢印の表示判定
	/// </summary>
	bool _arrowFlag = true;

	#region UNITY_CALLBACK
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
    {
		
	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		// The arrow rule is the same as in the area list: the left arrow hides at 0.01 or below
		// and the right at 0.99 or above. The whole check is skipped when CreateScrollView found
		// that no scrolling is needed.
		if(_arrowFlag)
        {
			//下限にきていたら左矢印を非表示にする
			if (_scrollBar.value <= ScrollRate)
			{
				_arrowL.gameObject.SetActive(false);
			}
			else
			{
				_arrowL.gameObject.SetActive(true);
			}
			//上限にきていたら右矢印を非表示にする
			if (_scrollBar.value >= 0.99f)
			{
				_arrowR.gameObject.SetActive(false);
			}
			else
			{
				_arrowR.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Initialize() {
		// This is a lazy one-time setup, called from CreateScrollView because Awake does nothing.
		// Until it runs, _elemList is null, so EnableButtonAll needs an earlier Refresh.
		if(_isInit) {
			return;
		}
		_isInit = true;
		_elemList = new List<OptionScenarioStoryElem>();
	}
	#endregion UNITY_CALLBACK


	/// <summary>
	/// ScrollView作る
	/// </summary>
	void CreateScrollView(int nTotal) {
		Initialize();
		bool bRepositionNeeded = false;
		// Resizes the row pool to nTotal: extra rows are instantiated and parented to the grid,
		// and surplus rows are taken from the front and destroyed. Every remaining row is
		// re-initialized below with its new index, so it does not matter which physical rows
		// survive.
		if (nTotal > _elemList.Count)
        {
			bRepositionNeeded = true;
			int count = nTotal - _elemList.Count;
			for (int i = 0; i < count; i++)
			{
				UnityEngine.Object prefab = WidgetUtil.ResLoad("2D_WC/Prefab/Option/Scenario/OptionScenarioStoryElem");
				GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				OptionScenarioStoryElem elem = go.GetComponent<OptionScenarioStoryElem>();
				WidgetUtil.Parent(elem.GetComponent<Transform>(), _uiGrid.transform);
				_elemList.Add(elem);
			}
		}
		else if (nTotal < _elemList.Count)
        {
			bRepositionNeeded = true;
			int count = _elemList.Count - nTotal;
			for (int i = 0; i < count; i++)
			{
				OptionScenarioStoryElem removetarget = _elemList[0];
				_elemList.RemoveAt(0);
				NGUITools.Destroy(removetarget.gameObject);
			}
		}
		//リストを初期化
		int elemcount = _elemList.Count;
		// Every row is re-initialized with its index, so rows reused from an earlier Refresh get
		// fresh content.
		for (int i = 0; i < elemcount; i++)
		{
			InitElem(i, DataManager.quest.GetMainQuestProgressInfo());
		}
		_uiGrid.Reposition();
		//スクロールビューリセット
		_scrollView.ResetPosition();
		// Arrows are needed only when the content is wider than the panel, which is measured after
		// Reposition and ResetPosition.
		if(_scrollView.GetComponent<UIPanel>().GetViewSize().x >= _scrollView.bounds.size.x)
        {
			_arrowFlag = false;
			_arrowL.gameObject.SetActive(false);
			_arrowR.gameObject.SetActive(false);
		}
        else
        {
			_arrowFlag = true;
		}
	}

	/// <summary>
	/// ListSetting
	/// </summary>
	void InitElem(int idx, QuestProgressInfo mainQuestProgress) {
		// The current main quest id is passed on so that the row, in Complete mode, can compare it
		// with the last main quest.
		var elem = _elemList[idx];
		var elemInitDesc = new CommonScViewElemBase.InitDesc();
		elemInitDesc._index = idx;
		// Row clicks come back with the row index and are forwarded through OnClickElem.
		elemInitDesc._onClickCallback = OnClickElem;


		//Elemを初期化
		elem.Init(elemInitDesc);
		//各要素基準に情報を取得
		elem.Refresh(GetContentInfoByIndex(idx, mainQuestProgress), elemInitDesc._index, mainQuestProgress.quest_id);

	}

	/// <summary>
	/// indexを基準にコンテンツ情報を生成取得
	/// </summary>
	OptionScenarioStoryElem.ContentInfo GetContentInfoByIndex(int idx, QuestProgressInfo mainQuestProgress)
    {
		var contentInfo = new OptionScenarioStoryElem.ContentInfo();

		// Rows below the title count are episodes, and the one extra row (index equal to
		// title.Length) becomes the Complete row. For example, with 5 titles and _clearTotal 2,
		// rows 0 and 1 are Active, rows 2 to 4 are Deactive and row 5 is Complete, unless a row
		// holds the current quest.
		if (idx < _cachedEpisodeInfo.title.Length)
		{
			//話数
			contentInfo._storyIdx       = idx + 1;
			//放送年次と歴史的称号
			contentInfo._storyDispYear = GetStoryDisplayYear(idx) + " " + GetStoryDisplayHistoricTitle(idx);
			//話サブタイトル
			contentInfo._storyTitle = GetStoryTitle(idx);
			// The current quest takes priority over clear state: it is New when IsNew reports so,
			// and Next otherwise.
			if (mainQuestProgress.quest_id == _cachedEpisodeInfo.quest[idx])
			{
				if (mainQuestProgress.IsNew())
					contentInfo._mode = OptionScenarioStoryElem.Mode.New;
				else
					contentInfo._mode = OptionScenarioStoryElem.Mode.Next;
			}
			else if (idx < _clearTotal)
			{
				contentInfo._mode = OptionScenarioStoryElem.Mode.Active;
			}
			else
			{
				contentInfo._mode = OptionScenarioStoryElem.Mode.Deactive;
			}
		}
		else
		{
			//追加情報
			contentInfo._mode = OptionScenarioStoryElem.Mode.Complete;
		}

		return contentInfo;
	}

	/// <summary>
	/// indexを基準に話サブタイトルを取得
	/// </summary>
	string GetStoryTitle(int idx) {
		// Titles up to and including index _clearTotal are shown, so the first uncleared episode
		// is readable and later ones are masked. With _clearTotal 2, indices 0 to 2 show titles
		// and 3 onward show the masked text.
		return idx <= _clearTotal ? _cachedEpisodeInfo.title[idx] : "？？？？";
	}

	/// <summary>
	/// indexを基準に放送年次を取得
	/// </summary>
	string GetStoryDisplayYear(int idx) {
		// Contemporary-part episodes get no year; with an empty historic title as well,
		// _storyDispYear is left holding only the separating space.
		if (_cachedEpisodeInfo.part[idx] == PartContemporary)
			return string.Empty;
		else
			return _cachedEpisodeInfo.disp_year[idx];
	}

	/// <summary>
	/// indexを基準に歴史的称号を取得
	/// </summary>
	string GetStoryDisplayHistoricTitle(int idx) {
		// Uses the same masking rule as GetStoryTitle, applied only to non-contemporary parts.
		if (_cachedEpisodeInfo.part[idx] == PartContemporary)
			return string.Empty;
		else
			return idx <= _clearTotal ? _cachedEpisodeInfo.disp_historic_title[idx] : "？？？？";
	}

	/// <summary>
	/// 要素クリック
	/// </summary>
	void OnClickElem(int idx) {
		// Forwards the row index; callers convert it with GetQuestIDByIndex if they need the
		// quest.
		if (_initdesc._onClickElem != null) {
			_initdesc._onClickElem.Invoke(idx);
		}
	}

	/// <summary>
	/// ボタン有効設定
	/// </summary> 
	public void EnableButtonAll(bool b){
		// Every row gets the same state, whatever its mode.
		if (b) {
			_elemList.ForEach( p => {
				p.EnableBtn(true);
			});

		} else {
			_elemList.ForEach( p => {
				p.EnableBtn(false);
			});
		}
	}

	/// <summary>
	/// index->quest_id変換
	/// </summary>
	public int GetQuestIDByIndex(int idx) {
		// Indexes the cached quest array directly, so a Refresh must have run first.
		var questarr = _cachedEpisodeInfo.quest;
		return questarr[idx];
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(InitDesc desc) {
		_initdesc = desc;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh(EpisodeInfo episodeInfo, int nClearTotal) {
		//エピソード情報キャッシュ
		_cachedEpisodeInfo = episodeInfo;

		//全体数
		int nTotal = _cachedEpisodeInfo.title.Length;

		//クリア数
		_clearTotal = (nClearTotal >= nTotal) ?  nTotal + 1 : nClearTotal;

		// When everything is cleared, _clearTotal becomes nTotal + 1 so that every episode index
		// passes both the Active test and title masking; 5 titles and 7 clears give 6. One row
		// more than the title count is built for the Complete entry.
		CreateScrollView(_cachedEpisodeInfo.title.Length + 1);
	}

	/// <summary>
	/// 初期化データ
	/// </summary>
	public struct InitDesc {
		/// <summary> 要素クリック　引数にページIndexが入る </summary>
		public Action<int> _onClickElem;
	}
}
