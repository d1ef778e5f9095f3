/*
 * Polls on a server-time schedule and asks DataManager to refresh temporary data. Awake builds a
 * two-state machine, and Update advances it every frame. Idle moves to Http once the server time
 * passes _nextTmpUpdateTime. Http sends the request, and its callback sets the next deadline and
 * returns to Idle.
 */
using UnityEngine;

/// <summary>
/// マップデータのと一時データ更新のためのモニタ実処理.
/// </summary>
public class MapTmpAPIObserver : BaseObject
{
	// 状態
	enum State
	{
		Idle = 0,
		Http,
	}
	private StateMachine<State> _statemachine;

	/// <summary>
	/// Starts at 0, so the first Idle tick requests a refresh as long as the server time is
	/// positive.
	/// </summary>
	private int _nextTmpUpdateTime;

	//==============================================
	// MonoBehaviour
	//==============================================

	void Awake()
	{
		this._statemachine = new StateMachine<State>(State.Idle, "MapTmpAPIObserver");

		this._statemachine.Add(State.Idle, this.ST_Idle_Enter, this.ST_Idle);
		this._statemachine.Add(State.Http, this.ST_Http_Enter);
	}

	void Start()
	{
		int tmpRefreshSec = DataManager.gameinfo.TmpDataRefreshInterval;
		if (tmpRefreshSec == 0)
		{
			// 無効.
			this.enabled = false;
			Destroy(this);
			return;
		}
	}

	void OnApplicationPause(bool pause)
	{
		// ポーズ復帰.
		if (DataManager.config.resume_update)
		{
			// 全取得の 7/10秒だけ後から更新をスタートさせる.
			int zenkaisi_ofsset = _nextTmpUpdateTime - (DataManager.gameinfo.TmpDataRefreshInterval / 10 * 7);
			// With a 600-second interval, 600 / 10 * 7 = 420, so the refresh is forced when the
			// next deadline is under 420 seconds away.
			if (zenkaisi_ofsset < DataManager.getServerTime())
			{
				_nextTmpUpdateTime = 0;
			}
		}
	}


	void Update()
	{
		this._statemachine.Update();
	}

	////////////////////////////////////
	// helper
	////////////////////////////////////

	// アイドル
	void ST_Idle_Enter()
	{
	}
	void ST_Idle()
	{
		int now = DataManager.getServerTime();
		if (_nextTmpUpdateTime < now)
		{
			this._statemachine.SetNextStateImmediate(State.Http);
		}
	}

	// 更新
	void ST_Http_Enter()
	{
		DataManager.accessor.refreshTmpData((DP_RESULT result) =>
		{
			// 一時情報を取る.
			_nextTmpUpdateTime = DataManager.getServerTime() + DataManager.gameinfo.TmpDataRefreshInterval;

			this._statemachine.SetNextState(State.Idle);
		});
	}
}
