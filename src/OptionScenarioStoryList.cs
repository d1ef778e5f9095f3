using System;
using UnityEngine;

/// <summary>
/// 話全体一覧
/// </summary>
public class OptionScenarioStoryList : CommonScrollViewBase<OptionScenarioStoryElem> 
{
	/// <summary>
	/// エピソード情報
	/// </summary>
	EpisodeInfo _cachedEpisodeInfo;

	/// <summary>
	/// 初期化されるデータ
	/// </summary>
	InitDesc _initdesc;

	#region UNITY_CALLBACK
	protected override void AwakeImpl()
    {
		base.AwakeImpl();
	}
	#endregion UNITY_CALLBACK

	#region GET
	/// <summary>
	/// index->quest_id変換
	/// </summary>
	public int GetQuestIDByIndex(int idx) {
		var questarr = _cachedEpisodeInfo.quest;
		return questarr[idx];
	}
	#endregion GET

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
	/// すべてのボタン有効設定
	/// </summary> 
	public void EnableButtonAll(bool b){
		if (b) {
			_elemList.ForEach( p => {
				// Enabling re-enables only cleared elements, so locked episodes stay untappable.
				var check = p.IsCleared();
				p.EnableBtn(check);
			});

		} else {
			_elemList.ForEach( p => {
				p.EnableBtn(false);
			});
		}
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
	/// <param name="episodeInfo">話一覧情報</param>
	/// <param name="nTotal">全エピソード数</param>
	public void Refresh(EpisodeInfo episodeInfo, int nTotal, int nClearTotal) {
		//エピソード情報キャッシュ
		_cachedEpisodeInfo = episodeInfo;

		// Element count comes from nTotal rather than the title array, so nTotal must not exceed
		// title.Length or InitElem indexes past it.
		CreateScrollView(nTotal);
	}

	#region OVERRIDE
	/// <summary>
	/// リソースパス
	/// </summary>
	protected override string GetResPath() {
		return OptionScenarioStoryElem.kResPath;
	}

	/// <summary>
	/// ListSetting
	/// </summary>
	protected override void InitElem(int idx) {
		base.InitElem(idx);
		var elem = _elemList[idx];
		var elemInitDesc = new CommonScViewElemBase.InitDesc();
		elemInitDesc._index = idx;
		elemInitDesc._onClickCallback = OnClickElem;

		
		//Elemを初期化
		elem.Init(elemInitDesc);
		//各要素基準に情報を取得
		var contentInfo = new OptionScenarioStoryElem.ContentInfo();
		contentInfo._storyIdx       = idx + 1;
		contentInfo._storyTitle = _cachedEpisodeInfo.title[idx];
		// ContentInfo's mode is left at its default, Deactive, so these elements show greyed and
		// ignore taps.
		elem.Refresh(contentInfo, contentInfo._storyIdx, -1);
	}

	/// <summary>
	/// 要素クリック
	/// </summary>
	void OnClickElem(int idx) {
		if (_initdesc._onClickElem != null) {
			_initdesc._onClickElem.Invoke(idx);
		}
	}
	#endregion OVERRIDE

	/// <summary>
	/// 初期化データ
	/// </summary>
	public struct InitDesc {
		/// <summary> 要素クリック　引数にページIndexが入る </summary>
		public Action<int> _onClickElem;
	}
}
