/*
 * Flies one battle point marker from a defeated character up to the score display and credits it
 * on arrival. BattlePointManager adds one component per point, calls StartMove with delays growing
 * by 0.15 s, and destroys the object once IsFinished is set. Update works in a fixed order:
 * delayed appear sound, an optional hidden phase, waiting for animations, a start delay, then the
 * curved flight.
 */
using UnityEngine;

public class BattlePoint : BaseObject
{
	Animation _anime = null;
	float _deltaTime = 0f;
	Vector3 _startPos;
	Vector3 _targetPos;
	CharaBehavior _target = null;
	Transform _child = null;

	/// <summary>
	/// Seconds the child stays hidden for a target flagged by IsGPThief. Initialize sets it to 0.7.
	/// </summary>
	float _treasureTime = 0f;
	float _appearSeTime = 0f;
	bool _isStarted = false;
	bool _isFinished = false;
	float _startTime = 0f;
	public bool IsStarted{get{return _isStarted;}}
	public bool IsFinished{get{return _isFinished;}}

	/// <summary>
	/// 表示座標のオフセット値.
	/// </summary>
	static readonly Vector3 Offset = new Vector3(0f, 2f, -2f);

	/// <summary>
	/// 初期化.
	/// </summary>
	void Awake()
	{
		_anime = cachedTransform.GetChild(0).GetComponent<Animation>();
	}

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Initialize(CharaBehavior chara, CharaBehavior target, int offset)
	{
		_target = target;
		SetTarget();

		_child = cachedTransform.GetChild(0);
		if(target != null && target._param.IsGPThief())
		{
			if(_child != null)
			{
				_child.gameObject.SetActive(false);
			}

			_treasureTime = 0.7f;
		}

		// Staggers the appear sound by creation index: offset 3 plays it after 0.3 s.
		_appearSeTime = 0.1f * offset;

		//キャラクターの頭上に移動する.
		cachedTransform.position += Offset;
	}

	/// <summary>
	/// 移動目的地を更新.
	/// </summary>
	public void SetTarget()
	{
		//ターゲットの座標を取得.
		_targetPos = SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().GetScorePosition() + Offset;
		_targetPos.x += 2f;	//他のスコアと被らないようにする.
	}

	/// <summary>
	/// 移動開始待ち.
	/// </summary>
	public bool IsStartWait()
	{
		// True only after the appear animation has stopped and before StartMove. The manager uses
		// this to choose which markers to launch.
		return (!_anime.isPlaying && !_isStarted);
	}

	/// <summary>
	/// 移動を開始.
	/// </summary>
	public void StartMove(float time)
	{
		if(!_isStarted)
		{
			_startTime = time;
			_isStarted = true;
			// While the out animation plays, Update keeps refreshing _startPos. The _startTime
			// delay only counts down after the animation ends.
			_anime.Play("be_battle_point_special_out");
		}
	}

	/// <summary>
	/// 座標を取得.
	/// </summary>
	public Vector3 GetPosition()
	{
		if(_child != null)
		{
			return _child.transform.position;
		}
	
		return cachedTransform.position;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	void Update()
	{
		if(_isFinished)
		{
			return;
		}

		if(_appearSeTime >= 0f)
		{
			_appearSeTime -= Time.deltaTime;
			// The sound fires once, on the frame the countdown first drops below zero. After that
			// the value stays negative and the block is skipped.
			if(_appearSeTime < 0f)
			{
				Sound.SE.PlaySE("SE_BATTLE_ENERGY_APPEAR");
			}
		}

		if(SingletonMonoBehaviour<CameraManager>.Instance.IsZoom())
		{
			SetTarget();
		}

		if(_target != null && _target._param.IsGPThief())
		{
			//宝を持っている場合は、到着するまでカオマークを表示しない.
			float check = _treasureTime;
			_treasureTime -= Time.deltaTime;
			if(_treasureTime > 0f)
			{
				return;
			}
			else if(check >= 0f)
			{
				// check holds the value before this frame's decrement, so this branch runs only on
				// the frame the timer crosses zero. On that frame the marker jumps to the horse's
				// first child and the child is shown.
				Transform effect = _target._horseTransform.GetChild(0);
				if(effect != null)
				{
					cachedTransform.position = effect.position;
				}
				if(_child != null)
				{
					_child.gameObject.SetActive(true);

				}
			}
		}

		//子オブジェクトが接触しないように位置を調整.
		if(_child != null)
		{
			Vector3 pos = _child.position;
			if(pos.x < 0f)
			{
				// Shifts the whole object right by the child's overshoot, so a child at x = -0.5
				// ends at x = 0.
				TransformExtension.SetPositionX(cachedTransform, cachedTransform.position.x + -pos.x);
			}
		}

		//出し終わるまで止める.
		if(_anime.isPlaying)
		{
			Vector3 pos = cachedTransform.position;
			// The flight starts from wherever the animation left the object.
			_startPos = pos;
			return;
		}

		//開始してない場合はリターン.
		if(!_isStarted)
		{
			return;
		}

		//開始を遅らせる.
		if(_startTime >= 0f)
		{
			_startTime -= Time.deltaTime;
			if(_startTime < 0f)
			{
				Sound.SE.PlaySE("SE_BATTLE_ENERGY_TO_REVIVE");
			}
			else
			{
				return;
			}
		}

		// Doubling the elapsed time makes the flight last 0.5 s.
		_deltaTime += Time.deltaTime * 2f;
		Vector3 point = WcMath.Hermite(_startPos, _targetPos, _deltaTime, 0f, 0f);
		// x is recomputed with 2f instead of 0f as the fourth argument, so horizontal motion
		// follows a different curve from y and z.
		point.x = WcMath.Hermite(_startPos.x, _targetPos.x, _deltaTime, 2f, 0f);
		cachedTransform.position = point;

		if(_deltaTime > 1f)
		{
			//到着.
			SingletonMonoBehaviour<BattlePointManager>.Instance.DispTotalPoint++;
			// Each marker adds one to the shown score, and the manager creates one marker per
			// point.
			SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().AddScore(1);
			_isFinished = true;
		}
	}
}
