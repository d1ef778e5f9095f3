/*
 * Shows an event's episode list on top of CommonScrollViewBase. Init stores the click callback.
 * Refresh sizes the element pool to the array length through CreateScrollView, refreshes each
 * element with its data and position index, and then updates the scrollbars. InitElem names each
 * element and routes its clicks back out through the stored callback.
 */
using System;
using UnityEngine;


/// <summary>
///　イベントでの、話一覧
/// </summary>
public class OptionScenarioEventQuestList : CommonScrollViewBase<OptionScenarioEventQuestElem> 
{
	/// <summary>
	/// クリック
	/// </summary>
	System.Action<DispOptionScenarioQuest> _onClickCallback;
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(System.Action<DispOptionScenarioQuest> onClickCallback) {
		_onClickCallback = onClickCallback;
	}
	
	/// <summary>
	/// 更新
	/// </summary>
	public void Refresh(DispOptionScenarioQuest[] diQuestArr) {		
		int num = diQuestArr.Length;
		CreateScrollView(num);
		for (int i = 0; i < num; i++) {
			var elem = _elemList[i];
			DispOptionScenarioQuest dispInfo = diQuestArr[i];
			// Passing i as num gives the rows their alternating up and down offset.
			elem.Refresh(dispInfo, i);
		}

		_scrollView.UpdateScrollbars();
	}

	/// <summary>
	/// リソースパス
	/// </summary>
	protected override string GetResPath() {
		return OptionScenarioEventQuestElem.kResPath;
	}

	/// <summary>
	/// ListSetting
	/// </summary>
	protected override void InitElem(int idx) {
		var elem = _elemList[idx];
		// Elements get two-digit names, so index 7 becomes 07.
		elem.name = idx.ToString("D2");
		elem.Init(idx, OnClickElem);
	}

	/// <summary>
	/// 要素クリック
	/// </summary>
	void OnClickElem(DispOptionScenarioQuest diQuest) {
		if (_onClickCallback != null) {
			_onClickCallback.Invoke(diQuest);
		}
	}
	
}
