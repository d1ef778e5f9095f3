/*
 * Keeps a character's list of buff and debuff entries, each holding multipliers for attack,
 * defense, movement and attack delay. The getters multiply every entry together and clamp the
 * result at 0.1. Update counts timed entries down and drops them at zero. It drops permanent
 * entries when their source can no longer act, or when a summon-only entry's source is no longer a
 * summon. Every change to the list ends in SupportParamsUpdate, which refreshes the move rate and
 * marks the status dirty so the totals are read again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// サポート効果管理
/// </summary>
public class CharaSupport
{
	class SupportData
	{
		public CharaBehavior _chara;
		public int _abilityId;
		public float _attackRate;
		public float _defenseRate;
		public float _moveRate;
		public float _attackSpeed;
		public float _time;

		/// <summary>
		/// 対象がSummonの場合のみ参照される。
		/// </summary>
		public bool isSummonOnly;
		public bool isPermanent;

		/// <summary>
		/// Every multiplier starts at 1, so a field a setter leaves alone has no effect on the
		/// product.
		/// </summary>
		public SupportData()
		{
			_attackRate = 1.0f;
			_defenseRate = 1.0f;
			_moveRate = 1.0f;
			_attackSpeed = 1.0f;
		}
	}

	CharaBehavior _myBehavior;
	List<SupportData> _supports = new List<SupportData>();

	public CharaSupport(CharaBehavior parent)
	{
		_myBehavior = parent;
	}

	/// <summary>
	/// 更新
	/// </summary>
	public void Update()
	{
		// PVP待機中は動かない
		if (BattleSettingManager.Instance.PVP &&
			EnemyManager.Instance.IsWaveInterval())
		{
			// No timers run and no entries expire while a PVP wave interval is in progress.
			return;
		}

		float dt = Time.deltaTime;

		bool recalc = false;
		// The loop runs backwards, so removing the current entry does not shift entries that are
		// still to be visited.
		for (int i = _supports.Count - 1; i >= 0; i--)
		{
			// 通常バフ
			if (_supports[i].isPermanent)
			{
				if (_supports[i]._chara != null &&
					(!_supports[i]._chara.CanAction() ||
					(_supports[i].isSummonOnly && !_supports[i]._chara.IsSummon())))
				{
					_supports.Remove(_supports[i]);
					recalc = true;
				}
				continue;
			}
			// SPバフ
			if (0 < _supports[i]._time)
			{
				_supports[i]._time -= dt;
				if (0 < _supports[i]._time)
				{
					continue;
				}

				_supports.Remove(_supports[i]);
				recalc = true;
				continue;
			}
			if (_supports[i]._chara == null)
			{
				_supports.Remove(_supports[i]);
				recalc = true;
				continue;
			}
			// Summon以外の場合は時間経過で移動速度はもとに戻る
			if (!_supports[i]._chara.CanAction() || !_supports[i]._chara.IsSummon())
			{
				_supports.Remove(_supports[i]);
				recalc = true;
			}
		}

		if (recalc)
		{
			SupportParamsUpdate();
		}
	}

	/// <summary>
	/// 削除
	/// </summary>
	public void RemoveSupport(CharaBehavior chara, int abilityId)
	{
		bool changed = false;
		for (int i = _supports.Count - 1; i >= 0; i--)
		{
			if (_supports[i]._chara == chara && _supports[i]._abilityId == abilityId)
			{
				_supports.Remove(_supports[i]);
				changed = true;
			}
		}

		if (changed)
		{
			SupportParamsUpdate();
		}
	}

	/// <summary>
	/// 一時的な倍率設定
	/// </summary>
	/// <param name="attackRate">攻撃力変化率</param>
	/// <param name="defenseRate">防御力変化率</param>
	/// <param name="moveRate">移動速度変化率</param>
	/// <param name="time">効果時間</param>
	/// <param name="chara">バフ追加者</param>
	/// <param name="abilityId">バフ効果id</param>
	/// <param name="showMessage">メッセージ表示するか</param>
	public void SetSupport(float attackRate, float defenseRate, float moveRate, float time, CharaBehavior chara, int abilityId, bool showMessage = true)
	{
		// 既存中身と一致していたら時間だけ差し替える
		if (chara != null)
		{
			// A repeat from the same source and ability only resets the remaining time. The new
			// rates are ignored, and no message or recalculation follows. A null source always
			// adds a fresh entry.
			var father = _supports.Find(a => (a._chara == chara && a._abilityId == abilityId));
			if (father != null)
			{
				father._time = time;

				return;
			}
		}

		var data = new SupportData();
		data._attackRate = 1 + attackRate;
		// Defense is stored as 1 minus the rate, so a positive rate such as 0.2 gives 0.8, which
		// ShowMessage reports as DefenseUp.
		data._defenseRate = 1 - defenseRate;
		data._moveRate = 1 + moveRate;
		data._attackSpeed = 1;
		data._time = time;
		data.isPermanent = false;
		data.isSummonOnly = false;
		data._chara = chara;
		data._abilityId = abilityId;

		_supports.Add(data);

		// 表示
		if (showMessage)
		{
			ShowMessage(data);
		}

		SupportParamsUpdate();
	}

	/// <summary>
	/// 永続的な倍率設定
	/// </summary>
	public void SetSupportPermanent(float attackRate, float defenseRate, float moveRate, float attackSpeed,
		float atkMax, float defMax, float movMax, float atkSpeedMax,
		bool isSummonOnly, CharaBehavior chara, int abilityId, bool showMessage = true)
	{
		// 同じ人の場合加算する。上限値が0の場合は上限なし
		if (chara != null)
		{
			var father = _supports.Find(a => (a._chara == chara && a._abilityId == abilityId));
			if (father != null)
			{
				// Stacking multiplies the stored values, e.g. attack 1.2 with attackRate 0.2
				// becomes 1.44. The isSummonOnly flag of the existing entry is not changed.
				father._attackRate *= (1 + attackRate);
				father._defenseRate *= (1 - defenseRate);
				father._moveRate *= (1 + moveRate);
				father._attackSpeed *= (1 - attackSpeed);

				// Attack and move caps bound from above, while defense and attack-delay caps bound
				// from below. With atkMax 1.3, the 1.44 above becomes 1.3, and a cap of 0 leaves
				// the value unbounded.
				if (atkMax != 0 && atkMax < father._attackRate) father._attackRate = atkMax;
				if (defMax != 0 && father._defenseRate < defMax) father._defenseRate = defMax;
				if (movMax != 0 && movMax < father._moveRate) father._moveRate = movMax;
				if (atkSpeedMax != 0 && father._attackSpeed < atkSpeedMax) father._attackSpeed = atkSpeedMax;

				if (showMessage)
				{
					// The message reflects only this increment, not the accumulated entry.
					ShowMessage(1 + attackRate, 1 - defenseRate, 1 + moveRate);
				}

				SupportParamsUpdate();
				return;
			}
		}

		var data = new SupportData();
		data._attackRate = 1 + attackRate;
		data._defenseRate = 1 - defenseRate;
		data._moveRate = 1 + moveRate;
		// A positive attackSpeed lowers this multiplier, which the getter treats as attack delay.
		data._attackSpeed = 1 - attackSpeed;
		data.isPermanent = true;
		data.isSummonOnly = isSummonOnly;
		data._chara = chara;
		data._abilityId = abilityId;

		_supports.Add(data);

		// 表示
		if (showMessage)
		{
			ShowMessage(data);
		}

		SupportParamsUpdate();
	}

	/// <summary>
	/// 表示
	/// </summary>
	private void ShowMessage(SupportData data)
	{
		if (data == null)
		{
			return;
		}

		ShowMessage(data._attackRate, data._defenseRate, data._moveRate);
	}

	private void ShowMessage(float attackRate, float defenseRate, float moveRate)
	{
		if (attackRate < 1)
		{
			// Each stat can show at most one text, since its up and down conditions exclude each
			// other. A value of exactly 1 shows nothing.
			_myBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.AttackDown, CharaStatus.StatusType.None);
		}

		if (1 < attackRate)
		{
			_myBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.AttackUp, CharaStatus.StatusType.None);
		}

		if (1 < defenseRate)
		{
			_myBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.DefenseDown, CharaStatus.StatusType.None);
		}

		if (defenseRate < 1)
		{
			_myBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.DefenseUp, CharaStatus.StatusType.None);
		}

		if (moveRate < 1)
		{
			_myBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.SpeedDown, CharaStatus.StatusType.None);
		}

		if (1 < moveRate)
		{
			_myBehavior._statusGauge.SetStatusText(CharaStatus.StatusType.SpeedUp, CharaStatus.StatusType.None);
		}
	}

	/// <summary>
	/// リセット
	/// </summary>
	public void ResetParam()
	{
		_supports.Clear();
		SupportParamsUpdate();
	}

	/// <summary>
	/// 攻撃力倍率
	/// </summary>
	public float GetSupportAttackRate()
	{
		float rate = 1.0f;
		for (int i = 0; i < _supports.Count; ++i)
		{
			rate *= _supports[i]._attackRate;
		}
		// The floor keeps the total from reaching zero or below, e.g. two entries of 0.3 give
		// 0.09, which is raised to 0.1.
		rate = Mathf.Max(rate, 0.1f);

		return rate;
	}

	/// <summary>
	/// 防御力倍率
	/// </summary>
	public float GetSupportDefenseRate()
	{
		float rate = 1.0f;
		for (int i = 0; i < _supports.Count; ++i)
		{
			rate *= _supports[i]._defenseRate;
		}
		rate = Mathf.Max(rate, 0.1f);

		return rate;
	}

	/// <summary>
	/// 移動速度倍率
	/// </summary>
	public float GetSupportMoveRate()
	{
		float rate = 1.0f;
		for (int i = 0; i < _supports.Count; ++i)
		{
			rate *= _supports[i]._moveRate;
		}
		rate = Mathf.Max(rate, 0.1f);

		return rate;
	}

	/// <summary>
	/// 攻撃遅延時間倍率
	/// </summary>
	public float GetSupportAttackSpeed()
	{
		float rate = 1.0f;
		for (int i = 0; i < _supports.Count; ++i)
		{
			rate *= _supports[i]._attackSpeed;
		}
		rate = Mathf.Max(rate, 0.1f);

		return rate;
	}

	/// <summary>
	/// 現在のサポート効果状態からパラメータを反映する
	/// </summary>
	private void SupportParamsUpdate()
	{
		_myBehavior._move.UpdateMoveRate();
		_myBehavior._status.Dirty = true;
	}
}
