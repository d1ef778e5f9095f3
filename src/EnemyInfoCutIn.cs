/*
 * Queues one-time introduction cut-ins for enemy types, plays them one after another, and stores
 * which enemy ids have already been introduced in PlayerPrefs. AddCutIn filters and queues an
 * entry with a one-second delay. UpdateEnemyInfo is polled each frame and counts down only the
 * oldest unfinished entry. SetCutIn pauses the battle and builds the display, and the close button
 * undoes that. _dispedList is loaded in Awake and saved in OnDestroy, so an id stays suppressed
 * across sessions.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class EnemyInfoCutIn : MonoBehaviour
{
	public UIViewport viewport;
	public UILabel message;
	public UIButton button;
	public TweenPosition tweener;

	class CutInWork
	{
		public enemyTextInfo _param;
		public CharaBehavior _chara;
		public float _time;
		public bool _isFinish;
	}

	private List<CutInWork> _cutIns = new List<CutInWork>();
	private List<int> _dispedList = new List<int>();

	private readonly Vector3 offsetPosition = new Vector3(0, -1, 13.5f);
	private readonly Vector3 offsetPositionAnimal = new Vector3(-0.3f, -1.2f, 13.5f);
	private readonly Quaternion offsetRotation = Quaternion.Euler(0, -210, 0);

	private void Awake()
	{
		string s = PlayerPrefs.GetString("EnemyIntro_", string.Empty);
		if (!s.IsNullOrEmpty())
		{
			//先にディスプレイされてるのを消しておく
			var list = s.Split(',');
			// Each comma-separated token must be an integer; a malformed token makes int.Parse
			// throw.
			_dispedList = list.Select(a => int.Parse(a)).ToList();
		}
	}

	private void OnDestroy()
	{
		//ディスプレイされた敵情報を保存
		foreach (var a in _cutIns)
		{
			// Every queued entry is recorded here, whether or not its timer reached zero, so it
			// will not be queued again next time.
			_dispedList.Add(a._param.cid);
		}
		string save = string.Join(",", _dispedList.Select(a => a.ToString()).ToArray());
		PlayerPrefs.SetString("EnemyIntro_", save);
	}

	public void AddCutIn(CharaBehavior chara)
	{
		var param = DataManager.enemy.getText(chara._param.cid);
		if (!IsNeedCutIn(param))
		{
			return;
		}
		var work = new CutInWork();
		work._param = param;
		work._chara = chara;
		// Delay in seconds before the cut-in appears, counted down by UpdateEnemyInfo.
		work._time = 1.0f;
		_cutIns.Add(work);
	}

	private bool IsNeedCutIn(enemyTextInfo param)
	{
		//can't search tutorial param
		if (param == null)
		{
			return false;
		}

		//まだなにも登録されてない
		if (param.text.IsNullOrEmpty())
		{
			return false;
		}

		//重複して登録しているか
		if (_cutIns.Any(a => a._param.cid == param.cid))
		{
			return false;
		}

		//チュートリアルバトル
		if (BattleTutorialManager.Instance.IsTutorial)
		{
			return false;
		}

		//既にディスプレイされている敵情報
		if (_dispedList.Contains(param.cid))
		{
			return false;
		}

		return true;
	}

	public void UpdateEnemyInfo()
	{
		// Only the first unfinished entry is handled per frame. With two queued entries, the
		// second starts its own one-second countdown only after the first has been shown.
		foreach (var i in _cutIns)
		{
			if (!i._isFinish)
			{
				i._time -= Time.deltaTime;
				if (i._time < 0f)
				{
					SetCutIn(i);
					i._isFinish = true;
				}
				//同時に表示されて欲しくないので一つ表示したら抜ける
				break;
			}
		}
	}

	void SetCutIn(CutInWork info)
	{
		BattleManager.Instance.PauseGame(true);

		gameObject.SetActive(true);

		//配置位置
		Vector3 pos = Vector3.zero;
		List<CharaBehavior> enemies = CharacterManager.Instance.GetEnemies();
		foreach (CharaBehavior chara in enemies)
		{
			//モンスター列挙
			if (chara.IsActive() && chara._param.cid == info._param.cid)
			{
				chara._statusGauge.SetCursor(true, false);//味方を選択しているカーソルのタイプを流用
				// Because pos starts at zero, an enemy with position z at or below zero never
				// replaces it, and pos then stays at the origin.
				if (pos.z < chara._transform.position.z)
				{
					//一番手前のキャラを指す
					pos = chara._transform.position;
				}
			}
		}
		// Lifts the point one unit above the enemy's feet, then turns it into a GUI position with
		// z flattened to 0 for the tween start.
		pos.y += 1;
		Vector3 posUi = CameraManager.Instance.GetPositionWorldToGui(pos);
		posUi.z = 0;
		tweener.cachedTransform.position = posUi;
		// The tween start is read back in local space after the world position is set, because the
		// tween works in local coordinates.
		tweener.from = tweener.cachedTransform.localPosition;
		tweener.ResetToBeginning();
		tweener.PlayForward();

		//ビューポートのカメラ
		viewport.sourceCamera = CameraManager.Instance.GetGuiCamera();

		//キャラの配置
		var mainCamera = CameraManager.Instance.GetCamera();
		// Matches the viewport to the battle camera's rotation, so the copied model faces the same
		// way as it does on the field.
		viewport.transform.rotation = mainCamera.transform.rotation;

		//ついで３Ｄキャラの作成
		var body = Instantiate(info._chara._bodyTransform.gameObject).transform;
		body.parent = viewport.gameObject.transform;
		if (info._chara._param.jobType == JobType.Animal)
		{
			body.localPosition = offsetPositionAnimal;
		}
		else
		{
			body.localPosition = offsetPosition;
			// For non-animal bodies, the height comes from the original radius. For example, a
			// radius of 1 gives a local y of -1.3.
			body.SetLocalPositionY(info._chara._liveWork._radiusOrg * -1.3f);
		}

		//アニメを一時停止して静止状態で見せたい
		var anim = body.GetComponent<Animation>();
		anim.Play("Wait");
		anim.Sample();

		body.localRotation = offsetRotation;
		body.localScale = info._chara._bodyTransform.localScale;

		// Moves the copy onto the BattleEvent layer so the viewport renders it.
		body.gameObject.SetLayerRecursively(LayerMask.NameToLayer(LayerNames.BattleEvent));

		//流れるメッセージ
		message.text = info._param.text;

		//閉じるボタン
		button.onClick.Clear();
		// The listeners were cleared just before, so only this close handler runs. It captures
		// this cut-in's body copy and enemy list, resumes the game, hides the panel, destroys the
		// copy and clears the cursors.
		button.onClick.Add(new EventDelegate(() =>
		{
			BattleManager.Instance.PauseGame(false);

			gameObject.SetActive(false);
			Destroy(body.gameObject);
			foreach (var a in enemies)
			{
				a._statusGauge.SetCursor(false);
			}
		}));
	}

	public void OnButtonClose()
	{
		// Closes like the button handler, but fetches the enemy list again and does not destroy a
		// body copy.
		BattleManager.Instance.PauseGame(false);

		//GUI抑止
		gameObject.SetActive(false);

		//通常カーソルに戻す
		var enemies = CharacterManager.Instance.GetEnemies();
		foreach (var a in enemies)
		{
			a._statusGauge.SetCursor(false);
		}
	}

	public bool IsCutInEnd()
	{
		// InterfaceManager treats an inactive panel as a finished cut-in.
		return !gameObject.activeInHierarchy;
	}
}
