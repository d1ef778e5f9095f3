/*
 * Builds and drives a vertical NGUI list for a chain story. Refresh rebuilds one ChainQuestElem
 * per display info and one ChainSpecialRewardElem per reward under the UITable, and gives every
 * child a two-digit order number so that quests and their rewards interleave. It then lays the
 * table out again. Callers then address elements by index to play, poll and destroy per-element
 * effects. They can also scroll a chosen quest into view, either at once or through a dummy
 * TweenPosition that UpdateAutoScroll follows each frame. Element clicks come back as indices and
 * are turned into DispChainQuestInfo for the callbacks stored by Init.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChainQuestScrollView : BaseObject
{
	/// <summary>
	/// Placeholder name for reward elements that have no order number yet; the last naming pass in
	/// Refresh renames every element still carrying it.
	/// </summary>
	const string kUnInitialzedName = "uninit";

	#region
	[SerializeField]
	UIScrollView _scrollView;

	[SerializeField]
	Transform _trScrollView;

	[SerializeField]
	UITable _table;

	[SerializeField]
	float _offsetY;

	/// <summary>
	/// Moves nothing itself; it only interpolates a position that UpdateAutoScroll copies onto the
	/// scroll view.
	/// </summary>
	[SerializeField]
	TweenPosition _twDummy;
	#endregion // serialize

	#region
	InitDesc _initdesc;

	List<DispChainQuestInfo> _diInfoList;

	List<ChainQuestElem> _chainQuestElemList = new List<ChainQuestElem>();

	List<ChainSpecialRewardElem> _chainSpecialRewardElemList = new List<ChainSpecialRewardElem>();

	public struct InitDesc
	{
		public Action<DispChainQuestInfo> _onClickElem;
		public Action<DispChainQuestInfo> _onClickDetail;
		public Action<DispChainQuestInfo> _onClickCondition;
	}
	#endregion // variable

	#region
	/// <summary>
	/// Returns the scroll view local y that brings quest element idx to the top, plus _offsetY. An
	/// element at local y -300 with offset 20 gives 320. Elements at or above y 0 give 0, and so do
	/// an out-of-range index and a missing element.
	/// </summary>
	float CalcDstY(UIScrollView scrollview, List<ChainQuestElem> list, int idx, float offsetY)
	{
		if (_scrollView == null)
			return 0f;

		if (idx < 0 || (_chainQuestElemList.Count <= idx))
			return 0f;

		ChainQuestElem inElem = list[idx];
		if (inElem == null)
			return 0f;

		float dstY = 0f;

		float localY = inElem.cachedTransform.localPosition.y;
		if (localY > 0f)
		{
			dstY = 0f;
		}
		else if (localY < 0f)
		{
			dstY = -localY + offsetY;
		}

		return dstY;
	}

	/// <summary>
	/// Jumps at once: the relative move is the gap between the target y and the scroll view's
	/// current local y.
	/// </summary>
	public void FocusQuestElemImmidiately(int idx)
	{
		float dstY = CalcDstY(_scrollView, _chainQuestElemList, idx, _offsetY);
		float diffY = dstY - _scrollView.transform.localPosition.y;
		_scrollView.MoveRelative(new Vector3(0f, diffY, 0f));
	}

	/// <summary>
	/// Sets up the dummy tween from the current position to the target y; callers then call
	/// UpdateAutoScroll each frame until IsDoneAutoScroll. With a duration of zero or less it jumps
	/// straight there and forces the tween factor to 1, so IsDoneAutoScroll reports done at once.
	/// </summary>
	public void StartAutoScroll(int idx, float duration)
	{
		float dstY = CalcDstY(_scrollView, _chainQuestElemList, idx, _offsetY);

		if (duration > 0f)
		{
			_twDummy.duration = duration;
			_twDummy.from = _trScrollView.localPosition;
			var to = _trScrollView.localPosition;
			to.y = dstY;
			_twDummy.to = to;
			_twDummy.tweenFactor = 0f;
			_twDummy.PlayForward();
		}
		else
		{
			_twDummy.tweenFactor = 1f;

			float diffY = dstY - _trScrollView.localPosition.y;
			_scrollView.MoveRelative(new Vector3(0f, diffY, 0f));
		}
	}

	/// <summary>
	/// Moves the scroll view by the difference between the tween's current value and the view's own
	/// position, so the view follows the tween instead of being set directly.
	/// </summary>
	public void UpdateAutoScroll(float dt)
	{
		float diffY = _twDummy.value.y - _trScrollView.localPosition.y;
		_scrollView.MoveRelative(new Vector3(0f, diffY, 0f));
	}

	public bool IsDoneAutoScroll()
	{
		return (_twDummy.tweenFactor >= 1f);
	}

	/// <summary>
	/// Each effect has a Play, IsDone and Destroy method keyed by quest index. For a missing
	/// element, Play and Destroy do nothing and IsDone reports true, so a polling loop still ends.
	/// </summary>
	public void PlayEffectStepStory(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return;

		elem.PlayEffectStepStory();
	}

	public bool IsDoneEffectStepStory(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return true;

		return elem.IsDoneEffectStepStory();
	}

	public void DestroyEffectStepStory(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return;

		elem.DestroyEffectStepStory();
	}

	/// <summary>
	/// Shows one step more than the stored _stepNow on the element. The DispChainQuestInfo itself
	/// is left unchanged, so calling this twice still shows _stepNow + 1.
	/// </summary>
	public void IncrementChainProgress(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return;

		if (idx < 0 || (_diInfoList.Count <= idx))
			return;

		DispChainQuestInfo diInfo = _diInfoList[idx];
		if (diInfo == null)
			return;

		elem.SetProgressForChain(diInfo._stepNow + 1);
	}

	public void PlayEffectQuestClear(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return;

		// The next-arrow part of the clear effect is hidden only for the last quest in the list.
		bool bVisibleArrow = false;
		if (idx != _chainQuestElemList.Count - 1)
		{
			bVisibleArrow = true;
		}

		elem.PlayEffectQuestClear(bVisibleArrow);
	}

	public bool IsDoneEffectQuestClear(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return true;

		return elem.IsDoneEffectQuestClear();
	}

	public void DestroyEffectQuestClear(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return;

		elem.DestroyEffectQuestClear();
	}

	public void PlayEffectOpen(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return;

		elem.PlayEffectQuestOpen();
	}

	public bool IsDoneEffectOpen(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return true;

		return elem.IsDoneEffectQuestOpen();
	}

	public Vector3 GetElemWorldPosition(int idx)
	{
		ChainQuestElem elem = GetQuestElem(idx);
		if (elem == null)
			return Vector3.zero;

		return elem.cachedTransform.position;
	}

	/// <summary>
	/// Bounds-checked lookup shared by the effect and position methods; returns null for a negative
	/// or too-large index.
	/// </summary>
	ChainQuestElem GetQuestElem(int idx)
	{
		if (_chainQuestElemList == null)
			return null;

		if (idx < 0 || (_chainQuestElemList.Count <= idx))
			return null;

		return _chainQuestElemList[idx];
	}

	public void PlayEffectGotSpecialReward(int idx)
	{
		ChainSpecialRewardElem elem = GetSpecialRewardElem(idx);
		if (elem == null)
			return;

		// Same last-element rule as for quest clears, but counted over the reward list, not over
		// the display order.
		bool bVisibleArrow = false;
		if (idx != _chainSpecialRewardElemList.Count - 1)
		{
			bVisibleArrow = true;
		}

		elem.PlayEffectGotSpecialReward(bVisibleArrow);
	}

	public bool IsDoneEffectGotSpecialReward(int idx)
	{
		ChainSpecialRewardElem elem = GetSpecialRewardElem(idx);
		if (elem == null)
			return true;

		return elem.IsDoneEffectGotSpecialReward();
	}

	public void DestroyEffectGotSpecialReward(int idx)
	{
		ChainSpecialRewardElem elem = GetSpecialRewardElem(idx);
		if (elem == null)
			return;

		elem.DestroyEffectGotSpecialReward();
	}

	ChainSpecialRewardElem GetSpecialRewardElem(int idx)
	{
		if (_chainSpecialRewardElemList == null)
			return null;

		if (idx < 0 || (_chainSpecialRewardElemList.Count <= idx))
			return null;

		return _chainSpecialRewardElemList[idx];
	}

	public void RefeshClearQuestElem(int idx)
	{
		if (idx < 0 || (_chainQuestElemList.Count <= idx))
			return;

		ChainQuestElem elem = _chainQuestElemList[idx];
		if (elem == null)
			return;

		elem.RefreshClear();
	}

	/// <summary>
	/// Applies the got tint to the reward icon without touching the clear marker.
	/// </summary>
	public void RefreshIconDarkInSpRewardElem(int idx)
	{
		if (idx < 0 || (_chainSpecialRewardElemList.Count <= idx))
			return;

		ChainSpecialRewardElem elem = _chainSpecialRewardElemList[idx];
		if (elem == null)
			return;

		elem.RefreshRewardIconDark();
	}

	public void RefeshClearSpecialRewardElem(int idx)
	{
		if (idx < 0 || (_chainSpecialRewardElemList.Count <= idx))
			return;

		ChainSpecialRewardElem elem = _chainSpecialRewardElemList[idx];
		if (elem == null)
			return;

		elem.RefreshClear();
	}

	/// <summary>
	/// Stores the click callbacks; OnClickElem and the other handlers read them when an element
	/// reports a click.
	/// </summary>
	public void Init(InitDesc desc)
	{
		_initdesc = desc;
	}

	/// <summary>
	/// Rebuilds the whole list; a null diInfoList leaves the current children as they are. A reward
	/// shows as got once clearCnt reaches its clear_cnt.
	/// </summary>
	public void Refresh(List<DispChainQuestInfo> diInfoList, MstChainStorySpecialReward[] rewardArr, int clearCnt, bool isExistOP)
	{
		if (diInfoList == null)
			return;

		_diInfoList = diInfoList;

		NGUITools.DestroyChildren(_table.transform);

		#region クエストクロニクル
		_chainQuestElemList.Clear();
		for (int i = 0; i < _diInfoList.Count; i++)
		{
			// Each element gets its list index so its clicks can be mapped back to _diInfoList. An
			// element whose info is null is not refreshed but still takes a slot.
			ChainQuestElem elem = WidgetUtil.Create<ChainQuestElem>("2D_WC/Prefab/Map/ChainStory/ChainQuestElem", _table.gameObject);

			_chainQuestElemList.Add(elem);

			var elemDesc = new ChainQuestElem.InitDesc();
			elemDesc._index = i;
			elemDesc._onClickDetail = OnClickDetail;
			elemDesc._onClickElem = OnClickElem;
			elemDesc._onClickCondition = OnClickCondition;
			elem.Init(elemDesc);

			DispChainQuestInfo diInfo = _diInfoList[i];
			if (diInfo == null)
				continue;

			elem.Refresh(diInfo);
		}
		#endregion // クエストクロニクル

		#region 特別ボーナス
		_chainSpecialRewardElemList.Clear();
		if (rewardArr != null)
		{
			for (int i = 0; i < rewardArr.Length; i++)
			{
				ChainSpecialRewardElem elem = WidgetUtil.Create<ChainSpecialRewardElem>(ChainSpecialRewardElem.kResPath, _table.gameObject);

				// Rewards start under the placeholder name, so any not placed by the ordering
				// passes below can be found afterwards.
				elem.name = kUnInitialzedName;

				_chainSpecialRewardElemList.Add(elem);

				MstChainStorySpecialReward reward = rewardArr[i];
				if (reward == null)
					continue;

				bool bGot = clearCnt >= reward.clear_cnt;
				elem.Refresh(reward.id, reward.type, reward.val, bGot);
				
			}
		}
		#endregion // 特別ボーナス

		// cnt is the next two-digit order number. Example with isExistOP, two quests and rewards
		// at clear_cnt 1 and 3: the reward at 1 gets 00, quest 0 gets 01, quest 1 gets 02 and the
		// reward at 3 gets 03.
		var cnt = 0;

		#region プロローグ特別ボーナス
		// With a prologue, the reward for clear count 1 is placed before every quest.
		if (isExistOP && rewardArr != null)
		{
			// あるかもしれない
			int idx = Array.FindIndex(rewardArr, delegate(MstChainStorySpecialReward p) { return (p != null && p.clear_cnt == 1); });
			if (idx != -1)
			{
				var elem = _chainSpecialRewardElemList[idx];
				elem.name = cnt.ToString("D2");
				++cnt;
			}
		}
		#endregion // プロローグ特別ボーナス


		for (int i = 0; i < _chainQuestElemList.Count; i++)
		{
			{
				var elem = _chainQuestElemList[i];
				elem.name = cnt.ToString("D2");
				++cnt;
			}

			if (rewardArr == null)
				continue;

			DispChainQuestInfo diInfo = _diInfoList[i];

			// The reward following quest i is the one whose clear_cnt is i + 1, or i + 2 when a
			// prologue takes clear count 1. Only the first reward matching a count is placed here;
			// any duplicate waits for the final pass.
			int clearIdx = isExistOP ? (i + 2) : (i + 1);

			int idx = Array.FindIndex(rewardArr, delegate(MstChainStorySpecialReward p) { return (p != null && p.clear_cnt == clearIdx); });
			if (idx != -1)
			{
				var elem = _chainSpecialRewardElemList[idx];
				elem.name = cnt.ToString("D2");
				++cnt;
			}

		}// クエストクロニクル

		// Rewards with a null master entry, or with a clear_cnt that no quest matched, are
		// numbered last in array order.
		foreach(var e in _chainSpecialRewardElemList)
		{
			if (e.name == kUnInitialzedName)
			{
				e.name = cnt.ToString("D2");
				++cnt;
			}
		}


		#region
		// cnt - 1 is the last number handed out, so the element bearing it loses its next arrow,
		// whether it is a quest or a reward.
		var tr = _table.transform.FindChild(string.Format("{0:D2}", (cnt-1)));
		if (tr != null)
		{
			ChainQuestElem chainQuestE = tr.GetComponent<ChainQuestElem>();
			if (chainQuestE != null)
			{
				chainQuestE.EnableNextArrow(false);
			}
			else
			{
				ChainSpecialRewardElem chainSpreE = tr.GetComponent<ChainSpecialRewardElem>();
				if (chainSpreE != null)
				{
					chainSpreE.EnableNextArrow(false);
				}
			}
		}
		#endregion // 最後の矢印非表示


		if (_table != null)
		{
			// The table is laid out again only after every name is set, and then the scroll view
			// position is reset.
			_table.Reposition();
		}

		if (_scrollView != null)
		{
			_scrollView.ResetPosition();
		}
	}

	/// <summary>
	/// Maps the clicked element's index back to its DispChainQuestInfo; nothing happens when no
	/// callback was registered.
	/// </summary>
	void OnClickElem(int idx)
	{
		if (_initdesc._onClickElem != null)
		{
			DispChainQuestInfo info = _diInfoList[idx];
			_initdesc._onClickElem(info);
		}
	}

	void OnClickDetail(int idx)
	{
		if (_initdesc._onClickDetail != null)
		{
			DispChainQuestInfo info = _diInfoList[idx];
			_initdesc._onClickDetail(info);
		}
	}

	void OnClickCondition(int idx)
	{
		if (_initdesc._onClickCondition != null)
		{
			DispChainQuestInfo info = _diInfoList[idx];
			_initdesc._onClickCondition(info);
		}
	}
	#endregion

	#region インスペクタ：呼び出しコールバック登録
	/// <summary>
	/// Unity calls Reset in the editor when the component is added or reset; it fills the scroll
	/// view and table references from this object and its children.
	/// </summary>
	void Reset()
	{
		_scrollView = GetComponent<UIScrollView>();
		_table = GetComponentInChildren<UITable>();
	}
	#endregion
}
