/// <summary>
/// Drives a loading sequence one Update call at a time: it queues two texture downloads, fetches
/// twenty master-data sets through DataManager.accessor with at most two in flight, waits until the
/// asset bundle queue is empty, then reports Done. Each GetMasterClass entry wraps one fetch: it is
/// started once, records the result and worker thread its callback hands back, and counts as
/// finished once that thread has ended. After all entries finish, any nonzero result opens an error
/// dialog and parks the machine in ShowError; the dialog's retry button calls Init, which rewinds
/// to the first state.
/// </summary>
public class SettingFiles
{
	public enum State
	{
		/// <summary>
		/// Negative so StateProgress can tell the error state apart and keep reporting its last
		/// value.
		/// </summary>
		ShowError = -1,
		GetTutorialBundle = 0,
		GetMasterData = 1,
		CheckNewGame = 2,
		WaitFileDownload = 3,
		Done = 4
	}

	/// <summary>
	/// The callback given to call() must set result and worker. Finish() returns true only once
	/// worker is set and that thread is no longer alive, and it clears worker, so each request is
	/// counted as finished once.
	/// </summary>
	private class GetMasterClass
	{
		private bool _called;

		private System.Threading.Thread _worker;

		private GetMasterDelegate _getDelegate;

		private ConditionDelegate _condDelegate;

		private PostDelegate _postDelegate;

		/// <summary>
		/// reset() restores this starting value, so a retry keeps no result from the earlier
		/// attempt.
		/// </summary>
		private DP_RESULT _result = DP_RESULT.ERR_UNKNOWN;

		public DP_RESULT result
		{
			get
			{
				return _result;
			}
			set
			{
				_result = value;
			}
		}

		public System.Threading.Thread worker
		{
			set
			{
				_worker = value;
			}
		}

		public GetMasterClass(System.Action<System.Action<DP_RESULT, System.Threading.Thread>> getMethod, System.Func<SettingFiles, bool> condMedhod = null, System.Action<SettingFiles> postMedhod = null)
		{
			// Wraps the Action and Func arguments in the private delegate types; an omitted
			// condition or post step stays null, which callable and postFunc treat as always
			// allowed and nothing to do.
			_getDelegate = getMethod.Invoke;
			_condDelegate = ((condMedhod == null) ? ((ConditionDelegate)null) : new ConditionDelegate(condMedhod.Invoke));
			_postDelegate = ((postMedhod == null) ? ((PostDelegate)null) : new PostDelegate(postMedhod.Invoke));
		}

		/// <summary>
		/// A request starts at most once until reset(). After call() this returns false even if the
		/// condition still holds.
		/// </summary>
		public bool callable(SettingFiles self)
		{
			if (!_called)
			{
				if (_condDelegate != null)
				{
					return _condDelegate(self);
				}
				return true;
			}
			return false;
		}

		public void call(System.Action<DP_RESULT, System.Threading.Thread> resultCallBack)
		{
			_called = true;
			_getDelegate(resultCallBack);
		}

		public bool Finish()
		{
			bool result = false;
			if (_worker != null && !_worker.IsAlive)
			{
				_worker = null;
				result = true;
			}
			return result;
		}

		public void postFunc(SettingFiles self)
		{
			if (_postDelegate != null)
			{
				_postDelegate(self);
			}
		}

		public void reset()
		{
			_called = false;
			_worker = null;
			_result = DP_RESULT.ERR_UNKNOWN;
		}
	}

	private delegate void GetMasterDelegate(System.Action<DP_RESULT, System.Threading.Thread> resultCallBack);

	private delegate bool ConditionDelegate(SettingFiles self);

	private delegate void PostDelegate(SettingFiles self);

	private const int REQ_MASTER_MAX = 2;

	private State _state;

	private float _prevStateProgress;

	private bool _isNewGame;

	private bool finishEpisode;

	private int _callMasterCount;

	private int _finMasterCount;

	private int _recvMasterCount;

	/// <summary>
	/// Order matters through the conditions: the episode entry's post step sets finishEpisode, and
	/// the quest entry becomes callable only then, so quest data is requested in a later Update
	/// after episode data has finished.
	/// </summary>
	private GetMasterClass[] _getMasterList = new GetMasterClass[20]
	{
		new GetMasterClass(DataManager.accessor.getConstConfig),
		new GetMasterClass(DataManager.accessor.getMasterCharaInfo),
		new GetMasterClass(DataManager.accessor.getMasterMotionList),
		new GetMasterClass(DataManager.accessor.getMasterWeaponList),
		new GetMasterClass(DataManager.accessor.getMasterAbilityList),
		new GetMasterClass(DataManager.accessor.getMasterItemList),
		new GetMasterClass(DataManager.accessor.getMasterPlaceInfo),
		new GetMasterClass(DataManager.accessor.getMasterEpisodeData, null, delegate(SettingFiles self)
		{
			self.finishEpisode = true;
		}),
		new GetMasterClass(DataManager.accessor.getMasterQuestData, (SettingFiles self) => self.finishEpisode),
		new GetMasterClass(DataManager.accessor.getMasterRaidInfoList),
		new GetMasterClass(DataManager.accessor.getMasterBossInfo),
		new GetMasterClass(DataManager.accessor.getMasterMissionInfo),
		new GetMasterClass(DataManager.accessor.getMasterMonthlyPurchaseItem),
		new GetMasterClass(DataManager.accessor.getMasterTipsInfo),
		new GetMasterClass(DataManager.accessor.getMasterGachaInfo),
		new GetMasterClass(DataManager.accessor.getMasterChainStoryInfo),
		new GetMasterClass(DataManager.accessor.getMasterSubjugationInfo),
		new GetMasterClass(DataManager.accessor.getMasterGreatBattleInfo),
		new GetMasterClass(DataManager.accessor.getMasterChainStoryBGInfo),
		new GetMasterClass(DataManager.accessor.getMasterRegulationInfo)
	};

	public float StateProgress
	{
		get
		{
			// Adds the finished-fetch count to the state number and divides by 4 + 20 - 2 = 22. In
			// GetMasterData with 10 done, (1 + 10) / 22 = 0.5; CheckNewGame with all 20 done gives
			// 22 / 22 = 1, and later states clamp to 1. In ShowError the sum is negative, so the
			// last progress is returned.
			float num = (int)_state;
			if (num >= 0f)
			{
				float num2 = (float)(4 + _getMasterList.Length - 2);
				num += (float)_finMasterCount;
				_prevStateProgress = UnityEngine.Mathf.Min(1f, num / num2);
			}
			return _prevStateProgress;
		}
	}

	public string SequenceText => _state.ToString();

	public SettingFiles(bool isNewGame)
	{
		Init(isNewGame);
	}

	/// <summary>
	/// Also the retry path from the error dialog. It resets the counters and every request.
	/// </summary>
	private void Init(bool isNewGame)
	{
		_isNewGame = isNewGame;
		_state = State.GetTutorialBundle;
		_finMasterCount = 0;
		_recvMasterCount = 0;
		_callMasterCount = 0;
		finishEpisode = false;
		for (int i = 0; i < _getMasterList.Length; i++)
		{
			_getMasterList[i].reset();
		}
	}

	/// <summary>
	/// Call once per frame; each call advances at most one state and returns the state after the
	/// step. ShowError matches no case, so nothing happens until the dialog callback runs Init.
	/// </summary>
	public State Update()
	{
		switch (_state)
		{
		case State.GetTutorialBundle:
			AssetBundleManager.Instance.DownloadRequest(typeof(UnityEngine.Texture2D), "Bundle/Trimmed_Whole", "cha_2d_whole_00001", AssetBundleManager.ePriority.Normal, alwaysReLoad: false);
			AssetBundleManager.Instance.DownloadRequest(typeof(UnityEngine.Texture2D), "Bundle/Trimmed_Whole", "cha_2d_whole_00100", AssetBundleManager.ePriority.Normal, alwaysReLoad: false);
			_state = State.GetMasterData;
			break;
		case State.GetMasterData:
			UpdateGetMasterData();
			break;
		case State.CheckNewGame:
			_state = State.WaitFileDownload;
			break;
		case State.WaitFileDownload:
			// Waits until the manager's outstanding load request count, which includes the two
			// texture requests queued earlier, drops to zero.
			if (AssetBundleManager.Instance.GetLoadRequestNum() == 0)
			{
				_state = State.Done;
			}
			break;
		}
		return _state;
	}

	private void UpdateGetMasterData()
	{
		// All entries have finished; the first nonzero result in list order decides which error
		// dialog appears.
		if (_finMasterCount >= _getMasterList.Length)
		{
			for (int i = 0; i < _getMasterList.Length; i++)
			{
				DP_RESULT result = _getMasterList[i].result;
				if (result != 0)
				{
					retryCheckCallBack(result);
					return;
				}
			}
			_state = State.CheckNewGame;
			return;
		}
		for (int j = 0; j < _getMasterList.Length; j++)
		{
			// Keeps at most two fetches started but not yet finished; with 5 started and 3
			// finished, nothing new starts this frame. The loop scans past entries whose condition
			// is false, so a waiting quest entry does not block later ones.
			if (_callMasterCount - _finMasterCount >= 2)
			{
				break;
			}
			GetMasterClass getMasterClass = _getMasterList[j];
			if (getMasterClass.callable(this))
			{
				CallGetMaster(getMasterClass);
				_callMasterCount++;
			}
		}
		// Finishes are counted after the starts, so a slot freed here is refilled on the next
		// Update.
		for (int k = 0; k < _getMasterList.Length; k++)
		{
			GetMasterClass getMasterClass2 = _getMasterList[k];
			if (getMasterClass2.Finish())
			{
				getMasterClass2.postFunc(this);
				_finMasterCount++;
			}
		}
	}

	private void CallGetMaster(GetMasterClass getMaster)
	{
		// The closure captures this entry, so with two fetches in flight each callback stores its
		// result and worker on the request that issued it.
		getMaster.call(delegate(DP_RESULT res, System.Threading.Thread wk)
		{
			getMaster.result = res;
			getMaster.worker = wk;
			_recvMasterCount++;
		});
	}

	private void retryCheckCallBack(DP_RESULT res)
	{
		// An invalid version and maintenance each get their own dialog with
		// AppInit.serverErrorMsg. The version dialog's button opens AppInit.StoreURL and offers no
		// retry, while every other case retries by calling Init with the same new-game flag.
		if (WebClient.isServerError(res))
		{
			if (res == DP_RESULT.ERR_API_INVALID_VERSION)
			{
				SystemWindow.SetErrorWindow(delegate
				{
					UnityEngine.Application.OpenURL(AppInit.StoreURL);
				}, AppInit.serverErrorMsg, AppInit.StoreName + "へ", null);
				_state = State.ShowError;
				return;
			}
			if (res == DP_RESULT.ERR_API_MAINTENANCE)
			{
				SystemWindow.SetErrorWindow(delegate
				{
					Init(_isNewGame);
				}, AppInit.serverErrorMsg, "リトライ", null);
				_state = State.ShowError;
				return;
			}
		}
		SystemWindow.SetErrorWindow(delegate
		{
			Init(_isNewGame);
		}, "【データ取得エラー】\nデータ更新出来ません。\nしばらくしてリトライしてください", "リトライ", null);
		_state = State.ShowError;
	}
}
