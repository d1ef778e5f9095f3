/*
 * Drives the chain story main screen. RefershUI fills the summary, guide, banner and title
 * textures, time limit, progress counts, background and special-effect state from master data for
 * a given clear count. The two Play...CrossFade methods then animate the change from that count to
 * the next. Background textures go through SetTexBG, which keeps the ID shown on each of the two
 * background controllers in _bgOldID and _bgNewID so repeated requests skip reloading. Summary
 * text comes from FindSummaryMsg. RefershUI hides the old summary label and old background, and
 * the cross fades turn them back on before tweening.
 */
using System;
using UnityEngine;


public class ChainStoryMainView : BaseObject
{
	[SerializeField]
	UILabel _labelSummaryOld;
	[SerializeField]
	UILabel _labelSummaryNew;
	[SerializeField]
	UILabel _labelTimeLimit;
	[SerializeField]
	UIWidget _widgetGuideRoot;
	[SerializeField]
	GameObject _goNullTimeLimit;
	[SerializeField]
	TextureController _texCtrInfo;
	[SerializeField]
	TextureController _texCtrGadget;
	[SerializeField]
	TextureController _texCtrBGOld;
	[SerializeField]
	TextureController _texCtrBGNew;
	[SerializeField]
	TextureController _texCtrFilter;
	[SerializeField]
	TweenColor _twColorBG;
	[SerializeField]
	UIWidget _widgetChainCompleteReward;
	[SerializeField]
	UIWidget _widgetChainComplete;
	[SerializeField]
	UILabel _labelProgress;
	[SerializeField]
	GameObject _goBtnSpEffect;
	[SerializeField]
	UIPanel _panelRepeatInfo;
	[SerializeField]
	UITweenerGroup _twColorSummary;

	/// <summary>
	/// Filter texture name, loaded in RefershUI whenever background info is passed.
	/// </summary>
	const string kFilterTexName = "Chain_BG_Filter_00";

	/// <summary>
	/// Background IDs currently assigned to the old and new background controllers; SetTexBG
	/// compares against and updates these so the same file is not requested twice in a row.
	/// </summary>
	int	 _bgOldID;
	int	 _bgNewID;


	#region public
	/// <summary>
	/// Shows the background for oldClearCnt on the old layer and for oldClearCnt + 1 on the new
	/// layer, then plays the background tween from its start. Nothing happens when both counts map
	/// to the same background ID, for example counts 3 and 4 falling in one background range, or
	/// when any needed component is missing.
	/// </summary>
	public void PlayBGCrossFade(int oldClearCnt, MstChainStoryBGInfo mstChainBGInfo)
	{
		if (mstChainBGInfo == null)
		{
			return;
		}

		int oldBGID = mstChainBGInfo.FindAppropriateBGID(oldClearCnt);
		int newBGID = mstChainBGInfo.FindAppropriateBGID(oldClearCnt + 1);
		if (oldBGID == newBGID)
		{
			return;
		}

		if (_twColorBG == null)
		{
			return;
		}
		if (_texCtrBGNew == null)
		{
			return;
		}
		if (_texCtrBGOld == null)
		{
			return;
		}

		// RefershUI hides the old background, so it has to be shown again before the fade.
		_texCtrBGOld.EnableUITexture(true);	// 念のため表示を有効化しておく
		SetTexBG(_texCtrBGOld, oldBGID, ref _bgOldID);

		_texCtrBGNew.EnableUITexture(true);	// 念のため表示を有効化しておく
		SetTexBG(_texCtrBGNew, newBGID, ref _bgNewID);

		// Resetting the factor makes each call restart the tween from the beginning, not continue
		// from where an earlier play stopped.
		_twColorBG.tweenFactor = 0.0f;	// アルファ率0で初期化してから
		_twColorBG.PlayForward();	// 進行開始
	}

	/// <summary>
	/// Puts the summary for oldClearCnt into the old label and the summary for oldClearCnt + 1 into
	/// the new label. It re-enables both because RefershUI disables the old one, then plays the
	/// summary tween group from its transparent start.
	/// </summary>
	public void PlaySummaryCrossFade(int oldClearCnt, MstChainStoryInfo mstChainInfo)
	{
		if (mstChainInfo == null)
		{
			return;
		}
		if (_twColorSummary == null)
		{
			return;
		}

		string oldText = FindSummaryMsg(oldClearCnt, mstChainInfo);
		WidgetUtil.SafeEnableWidget(_labelSummaryOld, true);
		WidgetUtil.SafeSetLabel(_labelSummaryOld, oldText);

		string newText = FindSummaryMsg(oldClearCnt + 1, mstChainInfo);
		WidgetUtil.SafeEnableWidget(_labelSummaryNew, true);
		WidgetUtil.SafeSetLabel(_labelSummaryNew, newText);

		_twColorSummary.Sample(0.0f);	// 透明にしてから
		_twColorSummary.PlayForward();	// 進行開始
	}


	/// <summary>
	/// Sets up the whole screen for clearCnt cleared quests out of questTotal. It returns without
	/// changes when mstChainInfo is null; a null mstChainBGInfo only skips the background and
	/// filter.
	/// </summary>
	public void RefershUI(int clearCnt, int questTotal, MstChainStoryInfo mstChainInfo, MstChainStoryBGInfo mstChainBGInfo, bool enableBtnSpEffect)
	{
		if (mstChainInfo == null)
		{
			return;
		}

		string text = FindSummaryMsg(clearCnt, mstChainInfo);
		WidgetUtil.SafeEnableWidget(_labelSummaryNew, true);
		WidgetUtil.SafeSetLabel(_labelSummaryNew, text);
		// Only the new label shows at rest; PlaySummaryCrossFade turns the old one back on.
		WidgetUtil.SafeEnableWidget(_labelSummaryOld, false);

		WidgetUtil.SafeSetAlphaWidget(_widgetGuideRoot, mstChainInfo.category == MstChainStoryInfo.Category.Story);

		// ガジェット画像
		if (_texCtrGadget != null)
		{
			// ToString("D6") pads the story ID to six digits, so story 42 gives chain_000042_top.
			string fname = "chain_" + mstChainInfo.story_id.ToString("D6") + "_top";
			// The load is requested through TextureManager before the controller is told which
			// file to show; the title texture below follows the same order.
			TextureManager.LoadChainStoryTexture(fname);
			_texCtrGadget.LoadWaitAndSet(fname);
		}

		// 説明テクスチャ
		if (_texCtrInfo != null)
		{
			string fname = TextureManager.GetChainStoryTitleFileName(mstChainInfo.story_id);
			TextureManager.LoadChainStoryTexture(fname);
			_texCtrInfo.LoadWaitAndSet(fname);
		}


		// 制限時間
		if (mstChainInfo.type != QuestType.Chain)
		{
			// リミットあり
			WidgetUtil.SafeSetActive(_goNullTimeLimit, true);
			// The end time is computed from the current server time, and the label shows the
			// remaining difference.
			int endTime = mstChainInfo.CalcEndTimeStampForDisplay(DataManager.getServerTime());
			WidgetUtil.SafeSetLabel(_labelTimeLimit, DataManager.getDiffTime(endTime, true));
		}
		else
		{
			// リミットなし
			WidgetUtil.SafeSetActive(_goNullTimeLimit, false);

		}

		SetProgress(clearCnt, questTotal, mstChainInfo);

		// BG
		if (mstChainBGInfo != null)
		{
			// Both layers get the background for the current count, and the old one is then
			// hidden. This leaves the new layer as the visible background until PlayBGCrossFade
			// sets the old layer again.
			int bgID = mstChainBGInfo.FindAppropriateBGID(clearCnt);

			SetTexBG(_texCtrBGOld, bgID, ref _bgOldID);
			SetTexBG(_texCtrBGNew, bgID, ref _bgNewID);

			if ( _texCtrBGOld != null)
			{
				_texCtrBGOld.EnableUITexture(false);
			}
			

			if (_texCtrFilter != null)
			{
				TextureManager.LoadChainStoryTexture(kFilterTexName);
				_texCtrFilter.LoadWaitAndSet(kFilterTexName);
			}
		}

		WidgetUtil.SafeSetActive(_goBtnSpEffect, enableBtnSpEffect);
		
		// The repeat info panel is shown only for stories whose quests can be replayed.
		_panelRepeatInfo.enabled = mstChainInfo.quest_repeat;
	}
	#endregion


	#region private
	/// <summary>
	/// Writes the progress label and the completion and reward marks. When the story has an
	/// opening, that entry is left out of both numbers: clearCnt 3 and questTotal 5 display as 2/4.
	/// The complete mark uses the raw counts, so it appears once clearCnt reaches questTotal.
	/// </summary>
	void SetProgress(int clearCnt, int questTotal, MstChainStoryInfo mstChainInfo)
	{
		int clearDisp = clearCnt;
		int totalDisp = questTotal;
		if (mstChainInfo.DoExistOpening())
		{
			clearDisp--;
			totalDisp--;
		}
		WidgetUtil.SafeSetLabel(_labelProgress, String.Format("{0}/{1}", clearDisp, totalDisp));

		bool isComplete = clearCnt >= questTotal;
		WidgetUtil.SafeSetAlphaWidget(_widgetChainComplete, isComplete ? 1.0f : 0.0f);

		// The reward mark depends only on what IsCompleteSpecialReward returns for clearCnt.
		bool isIgnore = mstChainInfo.IsCompleteSpecialReward(clearCnt);
		WidgetUtil.SafeSetAlphaWidget(_widgetChainCompleteReward, isIgnore ? 1.0f : 0.0f);
	}


	/// <summary>
	/// Loads eventBGID into texCtr unless curBGID already holds it. curBGID is updated before the
	/// null check, so the remembered ID changes even when texCtr is null.
	/// </summary>
	void SetTexBG(TextureController texCtr, int eventBGID, ref int curBGID)
	{
		if (eventBGID == curBGID)
		{
			return;
		}
		curBGID = eventBGID;

		if (texCtr != null)
		{
			string fname = TextureManager.GetEventBGFileName(eventBGID);
			TextureManager.LoadEventBGTexture(fname);
			texCtr.LoadWaitAndSet(fname);
		}
	}

	/// <summary>
	/// Returns the summary for clearCnt. Inside the episode's quest list it is the disp_text of the
	/// quest at that index; once clearCnt reaches the list length it is a completion message built
	/// from the story name. With four quests, clearCnt 2 gives the third quest's text and clearCnt
	/// 4 the completion message. Missing data or a negative count yields null.
	/// </summary>
	string FindSummaryMsg(int clearCnt, MstChainStoryInfo mstChainInfo)
	{
		if (mstChainInfo == null)
		{
			return null;
		}

		EpisodeInfo epi = DataManager.episode.FindChainStoryEpisodeInfo(mstChainInfo.story_id, mstChainInfo.type);
		if (epi == null)
		{
			return null;
		}

		int[]	qidArr = epi.quest;
		if (qidArr == null)
		{
			return null;
		}

		string	disp = null;

		if (clearCnt >= qidArr.Length)
		{
			string storyName = mstChainInfo.name;
			// The completion text differs depending on whether the story has an opening.
			if (mstChainInfo.DoExistOpening())
			{
				disp = String.Format("「{0}」　CLEAR！\r\nオプションの「シナリオ一覧」から\r\nストーリーを見直すことができます。", storyName);
			}
			else
			{
				disp = String.Format("「{0}」コンプリート！！\r\n[ffff00]高難易度の襲来[-]に挑戦しよう！", storyName);
			}

			return disp;
		}
		else if ((0 <= clearCnt) && (clearCnt < qidArr.Length))
		{
			int qid = qidArr[clearCnt];
			QuestDigest quest = DataManager.quest.findDigest(qid);
			if (quest == null)
			{
				return null;
			}
			
			return quest.disp_text;
		}

		return null;
	}
	#endregion


	#region bronze
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset. It fills every
	/// serialized reference by its child path under this object, taking _twColorBG from the same
	/// object as the old background texture.
	/// </summary>
	void Reset()
	{
		_labelSummaryOld = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_L/PanelDetail/null_digest/LabelDigest");
		_labelSummaryNew = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_L/PanelDetail/null_digest/LabelDigest_1");
		_labelTimeLimit = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_R/PanelChainQuestBG/null_LeftTime/LabelEventLimit");
		_widgetGuideRoot = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "anchor_TL/PanelTitle/null_guide");
		_goNullTimeLimit = WidgetUtil.FindChildGameObject(cachedGameObject, "null_LeftTime");
		_texCtrInfo = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "anchor_TL/PanelTitle/TextureTitle");
		_texCtrGadget = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "anchor_L/PanelDetail/TextureBanner");
		_texCtrBGOld = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Panel_BG/Texture_BG_00");
		_texCtrBGNew = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Panel_BG/Texture_BG_01");
		_texCtrFilter = WidgetUtil.FindChildByPath<TextureController>(cachedTransform, "Panel_BG/Texture_Filter");
		_twColorBG = WidgetUtil.FindChildByPath<TweenColor>(cachedTransform, "Panel_BG/Texture_BG_00");
		_twColorSummary = WidgetUtil.FindChildByPath<UITweenerGroup>(cachedTransform, "anchor_L/PanelDetail/null_digest");
		_widgetChainCompleteReward = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "anchor_L/PanelDetail/GET");
		_widgetChainComplete = WidgetUtil.FindChildByPath<UIWidget>(cachedTransform, "anchor_R/PanelProgress/Complete");
		_labelProgress = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "anchor_R/PanelProgress/Label_count");
		_goBtnSpEffect = WidgetUtil.FindChildGameObject(cachedGameObject, "null_Speffect");
		_panelRepeatInfo = WidgetUtil.FindChildByPath<UIPanel>(cachedTransform, "anchor_R/Panel_info");
	}
	#endregion
}
