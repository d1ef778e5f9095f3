/*
 * Holds what one raid book banner or icon shows: schedule and key windows, unlock date, condition
 * text, hero and fragment counts and drops, with checks against server time. Unset times stay at
 * -1, other ints at 0.
 */
using UnityEngine;

public class DispRaidBookBannerInfo {

	public int _raidId = -1;
	public int _start = -1;
	public int _end = -1;
	public int _startByKey = -1;
	public int _endByKey = -1;
	public int _unlockDate = 0;
	public string _raidCondition;
	public int _startMonth = 0;
	public int _startDay = 0;
	public string _startTime;
	public string _endTime;
	public int _heroId = 0;
	public int _rarity = 0;
	public int _swapInfoLimit = 0;
	public int _swapCount = 0;
	public int _holdNumber = 0;
	public int _requireNumber = 0;
	public int _keyId = 0;
	public int _dropWeaponType = 0;
	public int[] _dropCoreIds;
	public int _raidType = 0;
	public OpenStatus _openStatus = OpenStatus.Closed;
	public int _openDate = 0;
	public JobType _jobType = 0;
	public GameObject _receiver;

	/// <summary>
	/// True only inside the half-open window [_start, _end); with no schedule both ends are -1, so
	/// it is false.
	/// </summary>
	public bool IsHolding() {
		int now = DataManager.getServerTime();
		if (_start <= now && now < _end) {
			return true;
		} else {
			return false;
		}
	}

	public bool IsClearedRaidCondition() {
		if (_raidCondition == null) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// A zero unlock date never counts as reached.
	/// </summary>
	public bool isSatisfiedUnlockDate() {
		return (_unlockDate != 0 && _unlockDate <= DataManager.getServerTime());
	}

	public enum OpenStatus {
		Closed	= 0,
		OpeningByRaidKey,
		OpeningBySchedule,
		WillOpenToday,
		WillOpenSoon,
	}
	public enum RaidType {
		Normal	= 0,	// ノーマル
		Restrict,		// プリズン
		Grow,			// グロウ
		Ultimate,		// アルティメット
	}
}
