/*
 * Plays battle drama events tied to a boss enemy and a wave. Initialize copies the drama table
 * into a list of entries that each carry a finished flag. StartBossDrama opens the event for each
 * unfinished entry that matches the enemy and the current wave. Update then polls the window until
 * it is done, hides it and sets IsFinished back to true. If Initialize finds no drama data the
 * list stays null, and StartBossDrama and Update do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleDramaManager : SingletonMonoBehaviour<BattleDramaManager>
{
	class DramaInfo
	{
		public bool _isFinish = false;
		public BattleDrama _drama;
	}

	List<DramaInfo> _infos;
	int _chapter;
	/// <summary>
	/// Starts true, so IsFinished reports that no drama is in progress before any has played.
	/// </summary>
	bool _isFinished = true;
	public bool IsFinished { get { return _isFinished; } }

	public void Initialize()
	{
		if (DataManager.drama == null)
		{
			return;
		}
		var drama = DataManager.drama.battleDrama;
		if (drama == null || drama.Length <= 0)
		{
			return;
		}
		_infos = new List<DramaInfo>(drama.Length);
		for (int i = 0; i < drama.Length; i++)
		{
			var info = new DramaInfo();
			info._drama = drama[i];
			_infos.Add(info);
		}
		_chapter = DataManager.drama.chapter;
	}

	public void StartBossDrama(int enemyId)
	{
		if (_infos == null)
		{
			return;
		}
		int wave = EnemyManager.Instance.GetCurrentWave();
		foreach (var info in _infos)
		{
			if (info._isFinish == false && info._drama.enemyId == enemyId
				&& info._drama.wave == wave)
			{
				StartDrama(info._drama);
				// Marked so each entry plays only once. The loop does not break, so several
				// entries that match the same enemy and wave are all started in one call.
				info._isFinish = true;
			}
		}
	}

	private void StartDrama(BattleDrama drama)
	{
		string name = EventParser.GetBattleDramaEventName(_chapter, drama);
		DramaWindow.Create(name);
		DramaWindow.StartEvent(false, false, true);
		SetPauseDrama();
		_isFinished = false;
	}

	/// <summary>
	/// Adds PauseAnimation to every Animation under the event player, inactive ones included, and
	/// makes every UITweener ignore Time.timeScale.
	/// </summary>
	public static void SetPauseDrama()
	{
		EventPlayer player = DramaWindow.GetEventPlayer();
		if (player != null)
		{
			var anies = player.GetComponentsInChildren<Animation>(true);
			foreach (var ani in anies)
			{
				ani.gameObject.AddComponent<PauseAnimation>();
			}
			var tweens = player.GetComponentsInChildren<UITweener>(true);
			foreach (var tween in tweens)
			{
				tween.ignoreTimeScale = true;
			}
		}
	}

	private bool WaitDrama()
	{
		if (DramaWindow.IsDone())
		{
			DramaWindow.Hide();
			return true;
		}
		return false;
	}

	void Update()
	{
		if (_infos == null)
		{
			return;
		}
		if (_isFinished == false)
		{
			if (WaitDrama())
			{
				_isFinished = true;
			}
		}
	}
}
