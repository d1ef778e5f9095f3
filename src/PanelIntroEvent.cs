/*
 * Steps a tutorial animation through fixed time marks. Update moves the index forward once the
 * clip passes the next mark. A tap made at least one second after the current mark jumps the clip
 * to the next mark. Both stop at the last mark.
 */
using UnityEngine;


/// <summary>
/// 師匠演出パネルのイベント処理用.
/// </summary>
public class PanelIntroEvent : MonoBehaviour
{
	private AnimationState		_animState;		// アニメーション制御用変数.
	private int					_curTimeIdx;			// 現在のタイムインデックス.

	// タイムライン.
	private readonly float[]	_timeline = { 2.0f, 5.5f, 10.0f, 15.0f, 21.5f, 28.0f, 35.5f, 43.0f, 49.5f };


	// Use this for initialization
	void Start ()
	{
		// アニメーションステートの取得.
		Animation animation = GetComponent<Animation>();
		// Needs an Animation component on this object that holds this clip.
		_animState = animation["Tutorial_A1_01"];

		_curTimeIdx = 0;
	}

	void OnEnable()
	{
		FingerGestures.OnFingerTap += IntroEvent_OnFingerTap;
	}
	
	void OnDisable()
	{
		FingerGestures.OnFingerTap -= IntroEvent_OnFingerTap;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_curTimeIdx >= _timeline.Length-1){
			return;
		}
		float time = _timeline[_curTimeIdx+1];

		if(_animState.time >= time)
		{
			_curTimeIdx += 1;
		}
	}

	/// <summary>
	/// 指でタップしたイベントハンドラ.
	/// </summary>
	void IntroEvent_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
		if(_curTimeIdx >= _timeline.Length-1){
			return;
		}
		// For example, at index 0 a tap is accepted once the clip time reaches 3.0, and it jumps
		// the clip to 5.5.
		float time = _timeline[_curTimeIdx]+1;

		if(_animState.time >= time)
		{
			// 時間の再設定.
			_curTimeIdx += 1;
			_animState.time = _timeline[_curTimeIdx];
		}
	}
}
