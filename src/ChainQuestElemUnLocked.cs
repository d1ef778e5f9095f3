/*
 * Fills the unlocked half of a quest cell. It shows either a battle layout with AP, level, reward
 * box, new mark and progress pips, or a drama-only layout with AP and reward box. Refresh stores
 * the DispChainQuestInfo, and the step-story effect and SetProgressForChain read it, so before
 * Refresh they do nothing. The step effect spawns a progress animation over one pip and keeps it
 * in a list that IsDone and Destroy walk.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チェーンストーリー画面で、依存する子インスタンス
/// 解放された状態のとき
/// </summary>
public class ChainQuestElemUnLocked : BaseObject
{
	[SerializeField] GameObject _goNullHasBattle;
	[SerializeField] GameObject _goNullDramaOnly;

	//戦闘あり
	[SerializeField] UILabel _labelHasBattleAP;
	[SerializeField] UILabel _labelHasBattleLV;
	[SerializeField] MapQuestRewardBox _hasBattleRewardBox;
	[SerializeField] UISprite _spriteNew;
	[SerializeField] UISprite[] _progress;

	//ドラマのみ
	[SerializeField] UILabel _labelDramaOnlyAP;
	[SerializeField] MapQuestRewardBox _dramaOnlyRewardBox;

	DispChainQuestInfo _dispInfo;
	/// <summary>
	/// Animations spawned by PlayEffectStepStory; it holds at most one, since each play clears the
	/// list before adding.
	/// </summary>
	List<MapQuestProgress> _progressCtrList = new List<MapQuestProgress>();

	//===================
	public void PlayEffectStepStory()
	{
		if ( _dispInfo == null ) return;

		// A negative _stepNow is clamped to 0, so the first pip is the one animated.
		int step = Mathf.Max(0, _dispInfo._stepNow);
		PlayEffectStepStory(step);
	}

	/// <summary>
	/// Runs only for an open, unlocked quest with battle. idx selects a pip and must be below the
	/// pip count, which is four after Reset.
	/// </summary>
	public void PlayEffectStepStory(int idx)
	{
		if ( _dispInfo == null ) return;
		if ( _dispInfo._state != DispChainQuestInfo.State.Open ) return;
		if ( _dispInfo._lock ) return;

		//戦闘あり
		if ( ! _dispInfo._hasBattle ) return;

		_progressCtrList.Clear();

		// The animation is parented beside the pips at the chosen pip's local position, so it
		// appears over that pip.
		Transform parent = _progress[0].cachedTransform.parent;

		MapQuestProgress progress = WidgetUtil.Create<MapQuestProgress>("2D_WC/Prefab/Map/Quest/MapQuestProgress");

		//開いた塗りつぶしを表示
		UISprite progressSprite = _progress[idx];
		Vector3 pos = progressSprite.cachedTransform.localPosition;

		WidgetUtil.Parent(progress.cachedTransform, parent, pos, Quaternion.identity);
		progress.SetType(0);
		progress.PlayAnim();

		_progressCtrList.Add(progress);
	}

	public bool IsDoneEffectStepStory()
	{
		// Null entries are skipped, so an empty list or one with destroyed entries reports done.
		foreach (MapQuestProgress progress in _progressCtrList)
		{
			if (progress == null ) continue;
			if ( ! progress.IsEndPlayAnim() ) return false;
		}

		return true;
	}

	public void DestroyEffectStepStory()
	{
		foreach (MapQuestProgress progress in _progressCtrList)
		{
			// Copied to a local because a foreach iteration variable cannot be passed by ref.
			MapQuestProgress tmp = progress;
			WcUtil.SafeDestroyGameObject(ref tmp);
		}

		_progressCtrList.Clear();
	}

	/// <summary>
	/// Redraws the pips with n filled and keeps the chapter total from the stored info.
	/// </summary>
	public void SetProgressForChain(int n)
	{
		if ( _dispInfo == null ) return;
		SetProgress(n, _dispInfo._chapterTotal);
	}

	//==========================
	public void Refresh(DispChainQuestInfo diInfo)
	{
		_dispInfo = diInfo;

		//===各モードによって情報が変わるやつ
		bool hasBattle = diInfo._hasBattle;

		WidgetUtil.SafeSetActive(_goNullHasBattle, hasBattle);
		WidgetUtil.SafeSetActive(_goNullDramaOnly, ! hasBattle);

		//===戦闘ありのとき
		if ( hasBattle )
		{
			//消費AP
			WidgetUtil.SafeSetLabel(_labelHasBattleAP, diInfo._stamina.ToString());

			//戻けのLv
			WidgetUtil.SafeSetLabel(_labelHasBattleLV, diInfo._score.ToString());

			//報酬
			if ( _hasBattleRewardBox != null )
			{
				_hasBattleRewardBox.Refresh(diInfo._rewardBoxData, null, diInfo.DidGetReward());
			}
		}
		//===ドラマのみのとき
		else
		{
			//消費AP
			WidgetUtil.SafeSetLabel(_labelDramaOnlyAP, diInfo._stamina.ToString());

			//報酬
			if ( _dramaOnlyRewardBox != null )
			{
				_dramaOnlyRewardBox.Refresh(diInfo._rewardBoxData, null, diInfo.DidGetReward());
			}
		}

		//新規
		WidgetUtil.SafeEnableWidget(_spriteNew, diInfo.IsNew());

		//進捗
		SetProgress(diInfo._stepNow, diInfo._chapterTotal);
	}

	/// <summary>
	/// Pips with an index below max are shown, and the first progress of those use the on sprite.
	/// For example, progress 2 and max 3 show pips 0 to 2, with 0 and 1 on and 2 off. max must not
	/// exceed the pip count.
	/// </summary>
	void SetProgress(int progress, int max)
	{
		//とりあえず枠表示
		int maxNum = _progress.Length;
		for ( int n=0; n<maxNum; ++n )
		{
			WidgetUtil.SafeEnableWidget(_progress[n], (n < max));
		}

		//進捗塗りを表示
		for ( int n=0; n<max; ++n )
		{
			bool b = (n < progress);
			string sprName = b ? "Chain_Gui_questprogress_on_00" : "Chain_Gui_questprogress_off_00";

			WidgetUtil.SafeSetSpriteName(_progress[n], sprName);
		}
	}

	/// <summary>
	/// The four pips are found under the battle layout's progress node, so progress appears only in
	/// the battle layout.
	/// </summary>
	void Reset()
	{
		_goNullHasBattle = WidgetUtil.FindChildGameObject(cachedGameObject, "null_hasBattle");
		_goNullDramaOnly = WidgetUtil.FindChildGameObject(cachedGameObject, "null_dramaOnly");

		//戦闘がある
		_labelHasBattleAP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_hasBattle/Null_Info_Ap/Label_UseAp");
		_labelHasBattleLV = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_hasBattle/null_enenmyLV/Label_Quest_Lv_num");
		_hasBattleRewardBox = WidgetUtil.FindChildByPath<MapQuestRewardBox>(cachedTransform, "null_hasBattle/Null_Treasure_icon");

		//ドラマのみ
		_labelDramaOnlyAP = WidgetUtil.FindChildByPath<UILabel>(cachedTransform, "null_dramaOnly/Null_Info_Ap/Label_UseAp");
		_dramaOnlyRewardBox = WidgetUtil.FindChildByPath<MapQuestRewardBox>(cachedTransform, "null_dramaOnly/Null_Treasure_icon");

		_spriteNew = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "null_hasBattle/SpriteNew");
		_progress = new UISprite[4];
		Transform trans = cachedTransform.FindChild("null_hasBattle/Null_quest_progress");
		_progress[0] = WidgetUtil.FindChildByPath<UISprite>(trans, "Sprite_quest_progress_00");
		_progress[1] = WidgetUtil.FindChildByPath<UISprite>(trans, "Sprite_quest_progress_01");
		_progress[2] = WidgetUtil.FindChildByPath<UISprite>(trans, "Sprite_quest_progress_02");
		_progress[3] = WidgetUtil.FindChildByPath<UISprite>(trans, "Sprite_quest_progress_03");
	}
}
