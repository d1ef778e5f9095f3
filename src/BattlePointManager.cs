using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Spawns point markers, adds earned points, and staggers each marker's flight start.
/// </summary>
public class BattlePointManager : SingletonMonoBehaviour<BattlePointManager>
{
	/// <summary>
	/// ポイントの配列.
	/// </summary>
	List<BattlePoint> _points = new List<BattlePoint>();

	/// <summary>
	/// ポイントの配列.
	/// </summary>
	public List<BattlePoint> Points{get{return _points;}}

	/// <summary>
	/// 獲得したポイント.
	/// </summary>
	int _totalPoint = 0;

	/// <summary>
	/// 獲得したポイント.
	/// </summary>
	public int TotalPoint{get{return _totalPoint;} set{_totalPoint = value;}}
	/// <summary>
	/// 表示で獲得したポイント.
	/// </summary>
	int _dispTotalPoint = 0;
	public int DispTotalPoint{get{return _dispTotalPoint;} set{_dispTotalPoint = value;}}
	/// <summary>
	/// ポイントの倍率.
	/// </summary>
	int _count = 1;
	public int Count{set{_count = value;}}

	/// <summary>
	/// ポイントを増やす.
	/// </summary>
	/// <param name="point">ポイント.</param>
	/// <param name="chara">攻撃者.</param>
	/// <param name="target">討伐した物.</param>
	public void CreatePoint(int point, CharaBehavior chara, CharaBehavior target)
	{
		if(!SingletonMonoBehaviour<BattleSettingManager>.Instance.BattlePoint)
		{
			return;
		}

		// _count multiplies points; 2 points with a count of 3 gives 6 markers and 6 points.
		point *= _count;

		for(int cnt = 0; cnt < point; ++cnt)
		{
			// chara is passed as null, so the marker always uses the target's position, or the
			// fixed ground cell (4, 2) when the target is null.
			CreateEffect(null, target, cnt);
		}

		// TotalPoint rises at once, while DispTotalPoint only rises as each marker arrives, so the
		// two differ until every flight has finished.
		AddPoint(point, chara);
	}

	/// <summary>
	/// ポイントを増やす.
	/// </summary>
	/// <param name="point">ポイント.</param>
	/// <param name="chara">攻撃者.</param>
	void AddPoint(int point, CharaBehavior chara)
	{
		if(chara != null)
		{
			chara._battlePoint += point;
			chara._battlePointTime = SingletonMonoBehaviour<BattleManager>.Instance.GetBattleTime();
		}
		//スコアを増やす(エネルギー変換).
		TotalPoint += point;
	}

	/// <summary>
	/// エフェクトを作成.
	/// </summary>
	/// <param name="chara">出現位置のキャラクター.</param>
	/// <param name="target">討伐した物.</param>
	void CreateEffect(CharaBehavior chara, CharaBehavior target, int offset)
	{
		//エフェクト表示.
		Transform trans = SingletonMonoBehaviour<BattleEffectManager>.Instance.StartEffect("be_battle_point_special", null, true, false);
		if(trans != null)
		{
			//座標を決める.
			Vector3 pos = Vector3.zero;
			if(target != null)
			{
				pos = target._transform.position;
			}
			else
			{
				pos = GroundManager.GetPos(4, 2);
			}
			trans.position = pos;

			BattlePoint bPoint = trans.gameObject.AddComponent<BattlePoint>();
			if(bPoint != null)
			{
				bPoint.Initialize(chara, target, offset);

				//保持しておく.
				_points.Add(bPoint);
			}
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		bool isStarted = false;
		float startTime = 0f;
		// Walks backwards so RemoveAt does not skip entries. Each marker ready to fly gets a delay
		// 0.15 seconds longer than the previous one.
		for(int cnt = _points.Count - 1; cnt >= 0; --cnt)
		{
			BattlePoint bPoint = _points[cnt];

			if(bPoint.IsFinished)
			{
				Destroy(bPoint.gameObject);
				_points.RemoveAt(cnt);
				continue;
			}

			if(!isStarted && bPoint.IsStartWait())
			{
				bPoint.StartMove(startTime);
				startTime += 0.15f;
			}
		}
	}

	/// <summary>
	/// 処理を抜けていいか.
	/// </summary>
	/// <returns><c>true</c>, if finished was ised, <c>false</c> otherwise.</returns>
	public bool IsFinished()
	{
		// Battle flow may move on only after every marker has arrived and been destroyed.
		return (_points.Count == 0);
	}
}
