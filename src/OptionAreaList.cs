/*
 * Builds a horizontally scrolling row of area buttons and shows progress labels next to it.
 * Initialize instantiates one OptionAreaBtn prefab per daAreaInfo under the grid, then calls
 * Refresh with index 0 and lays out the grid. Refresh writes the current and maximum progress and
 * tells each button whether it matches the chosen index. Initialize also decides whether scroll
 * arrows are needed at all, and Update then shows or hides them each frame from the scroll bar
 * position. Bringin and Dismiss only toggle the object's active state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エリア一覧
/// </summary>
public class OptionAreaList : BaseObject 
{
	/// <summary>
	/// リソースパス
	/// </summary>
	public const string kResPath = "2D_WC/Prefab/Option/Scenario/OptionAreaBtn";

	/// <summary>
	/// スクロールする量の判定
	/// </summary>
	const float ScrollRate = 0.01f;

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
	/// 現在の進捗
	/// </summary>
	[SerializeField]
	UILabel _nowProgress;

	/// <summary>
	/// 最大の進捗
	/// </summary>
	[SerializeField]
	UILabel _maxProgress;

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
	/// OptionAreaBtn一覧
	/// </summary>
	List<OptionAreaBtn> _areaButtons = new List<OptionAreaBtn>();

	/// <summary>
	/// 矢印の表示判定
	/// </summary>
	bool _arrowFlag = true;

	/// <summary>
	/// Update
	/// </summary>
	void Update()
    {
        // This runs only while Initialize found the content wider than the view; otherwise the
        // arrows stay hidden. The left arrow hides at a scroll value of 0.01 or below and the
        // right one at 0.99 or above, so a value of 0.5 shows both.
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
    /// 表示開始
    /// </summary>
    public void Bringin() {
		cachedGameObject.SetActive(true);
	}

	/// <summary>
	/// 表示終了
	/// </summary>
	public void Dismiss() {
		cachedGameObject.SetActive(false);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="desc">データ</param>
	/// <param name="areaInfo">エリア一覧</param>
    /// <param name="nTotal">マスター話数</param>
    /// <param name="nClearTotal">話数</param>
	public void Initialize(OptionAreaBtn.InitDesc desc, List<daAreaInfo> areaInfo, int nTotal, int nClearTotal) {
		int idx = 0;
        // One prefab instance is made per area and given its position in the list as idx; buttons
        // are appended to _areaButtons, and nothing here removes earlier ones.
        foreach (daAreaInfo item in areaInfo)
        {
			UnityEngine.Object obj = WidgetUtil.ResLoad(kResPath);
			GameObject go = UnityEngine.Object.Instantiate(obj) as GameObject;
			WidgetUtil.Parent(go.GetComponent<Transform>(), _uiGrid.transform);
            go.GetComponent<OptionAreaBtn>().Initialize(desc, item, idx);
            _areaButtons.Add(go.GetComponent<OptionAreaBtn>());
            idx++;
        }
		// Index 0 is the initial selection, so the first button gets the highlight.
		Refresh(0, nTotal, nClearTotal);
        _uiGrid.Reposition();
        _scrollView.ResetPosition();
        // This compares the panel's visible width with the laid-out content width, which is why
        // Reposition and ResetPosition come first. When everything fits, both arrows are hidden
        // and _arrowFlag keeps Update from showing them again.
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
	/// 更新
	/// </summary>
	/// <param name="index">ボタンが押された場所</param>
    /// <param name="nTotal">マスター話数</param>
    /// <param name="nClearTotal">話数</param>
	public void Refresh(int index, int nTotal, int nClearTotal) {
		//現在のクエストの話数を進捗の現在地に設定
		_nowProgress.text = nClearTotal.ToString();

		//現在のクエストが持つ話数を進捗の最大値に設定
		if (index == DataManager.quest.questMainLast.episodeId) {
			// When the chosen index equals the last main quest's episode id, the maximum comes
			// from that quest's episodeMax instead of nTotal.
			_maxProgress.text = DataManager.quest.questMainLast.episodeMax.ToString();
		} else {
			_maxProgress.text = nTotal.ToString();
		}

        foreach (OptionAreaBtn areaBtn in _areaButtons)
        {
            // Each button is told through its own IsIndexOf check whether it matches index, and it
            // animates or not accordingly.
            areaBtn.SetAnimation(areaBtn.IsIndexOf(index));
        }

    }
}
