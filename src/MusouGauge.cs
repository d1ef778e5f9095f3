/*
 * Drives the special-move gauge button. Each frame, Update mirrors MusouManager's state onto the
 * ready and disabled button looks. Pressing through OnMusou starts a drag, and after 0.3 s the
 * ability overlay lifts the gauge and highlights the eligible characters' panels. Dragging the
 * plate up to the 100-unit limit and releasing fires the move. Any touch count other than one ends
 * the drag. ForbidMusou replaces the gauge with another prefab and freezes this one.
 */
using UnityEngine;

public class MusouGauge : MonoBehaviour {

	#region 定数

	#endregion

	#region メンバー変数

	// 必殺技使用可能な見た目
	[SerializeField]
	GameObject _buttonFull;
	// 不可能な見た目
	[SerializeField]
	GameObject _buttonDisable;

	// 使用可能になった演出
	[SerializeField]
	Animation _animFull;

	[SerializeField]
	GameObject _tapEffect;

	[SerializeField]
	GameObject _startEffect;

	[SerializeField]
	GameObject _okEffect;

	// ドラッグ中か
	bool _isDrag;
	// ドラッグ時に移動させる箇所
	Transform _dragPlate;
	// ドラッグの初期位置
	Vector3 _defaultPosition;
	// もともとの親
	Transform _parent;

	bool _showAbility;

	bool _showAbilityWait;
	float _showAbilityTimer;

	// 禁止メッセージの最中
	bool _forbidden;

	#endregion

	#region cctor

	void Awake () {
		_dragPlate = _buttonFull.transform;
		// The starting local position is kept so OnDragEnd can snap the plate back.
		_defaultPosition = _dragPlate.localPosition;

		// ShowAbility moves the gauge under the ability root, and HideAbility returns it to this
		// parent.
		_parent = transform.parent;

		GameObject tap_star_p = Resources.Load("Effect_WC/Prefab/Event/ue_lightning_flash_a") as GameObject;
		NGUITools.AddChild(_tapEffect, tap_star_p);
    }

	void OnDestroy(){
		FingerGestures.OnFingerMove -= OnDragMove;
	}

	void Update () {
		if (_forbidden){
			return;
		}
		
		var manager = SingletonMonoBehaviour<MusouManager>.Instance;

		bool disable = manager.IsFinished || !manager.IsEnableMusou();
		bool full = manager.CanMusou();

		// The old active state is read before the update, so the "on" animation plays only when
		// the button turns from inactive to active.
		var act = _buttonFull.activeInHierarchy;
		_buttonFull.SetActive(!disable && full);
		_okEffect.SetActive(!disable && full);
		_buttonDisable.SetActive(disable);
		if(!act && _buttonFull.activeInHierarchy){
			_animFull.Play("Btl_EireikakuseiOn");
		}

		if (_showAbilityWait) {
			// The delay counts down using PauseManager's delta time. ShowAbility runs on the first
			// frame the timer drops below zero.
			_showAbilityTimer -= PauseManager.GetDeltaTime();
			if (_showAbilityTimer < 0) {
				ShowAbility();
				_showAbilityWait = false;
			}
		}

		if (_isDrag || _showAbility) {
			// Lifting the finger, or adding a second finger, ends the drag and hides the overlay.
			if (FingerGestures.Touches.Count != 1) {
				OnDragEnd();
			}
		}
	}

	#endregion

	#region publicメソッド

	/// <summary>
	/// Each check silently rejects the press: tutorial touch lock, a cut-in not yet finished, a
	/// non-Battle state, a wave interval, or a forbidden gauge.
	/// </summary>
	public void OnMusou(){
		if (SingletonMonoBehaviour<BattleTutorialManager>.Instance.IsTouchDisable)
		{
			return;
		}

		var instance = SingletonMonoBehaviour<InterfaceManager>.Instance;
		if (!instance.IsPauseCutInEnd())
		{
			return;
		}

		var man = SingletonMonoBehaviour<BattleManager>.Instance;
		if (man.GetState() != BattleManager.State.Battle)
		{
			return;
		}

		if(SingletonMonoBehaviour<EnemyManager>.Instance.IsWaveInterval()){
			// WAVE間は使えなくする
			return;
		}

		if (_forbidden) {
			return;
		}

		OnDragStart();
	}

	#endregion

	#region privateメソッド

	void OnDragStart () {
		// Ignores repeated presses during a drag, so OnDragMove is subscribed at most once.
		if (_isDrag) {
			return;
		}
		_isDrag = true;

		FingerGestures.OnFingerMove += OnDragMove;

		_showAbilityTimer = 0.3f;
		_showAbilityWait = true;

		_tapEffect.SetActive(true);

		Sound.SE.PlaySE("SE_SECRET_PRESS");
	}

	void OnDragMove (int fingerIndex, Vector2 fingerPos) {
		if (!_isDrag) {
			return;
		}

		var gui_camera = SingletonMonoBehaviour<CameraManager>.Instance.GetGuiCamera();
		var pos3 = new Vector3(fingerPos.x, fingerPos.y, 0);
		var ray = gui_camera.ScreenToWorldPoint(pos3);
		// The plate follows the finger in world space, then its local position is locked to x = 0
		// and y from 0 to 100.
		_dragPlate.position = ray;

		var lp = _dragPlate.localPosition;
		lp.x = 0;
		lp.y = Mathf.Clamp(lp.y, 0f, 100f);
		_dragPlate.localPosition = lp;
	}

	void OnDragEnd () {
		// The overlay is hidden and the press effect stopped even when no drag was active.
		HideAbility();
		_tapEffect.SetActive(false);
		Sound.SE.Stop();

		// ドラッグされていなければ抜ける
		if (!_isDrag) {
			return;
		}
		_isDrag = false;

		FingerGestures.OnFingerMove -= OnDragMove;

		// The move fires only when the plate reached the clamp's upper bound of 100.
		if (_dragPlate.localPosition.y >= 100) {
			var man = SingletonMonoBehaviour<InterfaceManager>.Instance;

			_startEffect.SetActive(false);
			_startEffect.SetActive(true);

			// A new parent placed at the gauge's position keeps the start effect under the ability
			// root.
			var parent = new GameObject("MusouEffectParent");
			var tra = parent.transform;
			tra.SetParent(man.GetBattleGUI()._abilityRoot.transform, false);
			tra.position = gameObject.transform.position;

			man.GetBattleGUI().SetAbilityFade(true);
			man.ChangeParent(_startEffect, tra, man.AbilityLayer);

			SingletonMonoBehaviour<MusouManager>.Instance.UseMusou();

			Sound.SE.PlaySE("SE_SECRET_FLICK");
		}
		// The plate always returns to its starting position, whether the move fired or not.
		_dragPlate.localPosition = _defaultPosition;
	}

	void ShowAbility () {
		_showAbility = true;

		var man = SingletonMonoBehaviour<InterfaceManager>.Instance;
		var gui = man.GetBattleGUI();
		
		gui.SetAbilityFade(true);
		
		// The gauge moves to the ability layer so it stays visible above the fade.
		man.ChangeParent(gameObject, gui._abilityRoot.transform, man.AbilityLayer);
		
		var players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();

		var musouPlayers = SingletonMonoBehaviour<MusouManager>.Instance.GetMusouPlayers();

		foreach (var player in players) {
			var panel = man.GetSummon().GetCharaPanel(player);
			if (panel != null) {

				if (musouPlayers.Contains(player)) {
					man.GetSummon().SetPanelAbove(player);

					// 必殺発動可能キャラに「奥義斬り」オーラを付ける
					panel.DispMusou(true);
				}

				// Full marks are hidden on every panel while the overlay shows, not only on musou
				// players' panels.
				panel.SetEnableFullMark(false);
			}
		}
	}

	void HideAbility () {
		// Clears the pending wait first, so a release within 0.3 s cancels ShowAbility even when
		// nothing is shown yet.
		_showAbilityWait = false;

		if (!_showAbility) {
			return;
		}
		_showAbility = false;

		var man = SingletonMonoBehaviour<InterfaceManager>.Instance;
		var gui = man.GetBattleGUI();

		gui.SetAbilityFade(false);

		man.ChangeParent(gameObject, _parent, man.GuiLayer);

		// Passing null clears the panel raised by ShowAbility.
		man.GetSummon().SetPanelAbove(null);

		var players = SingletonMonoBehaviour<CharacterManager>.Instance.GetPlayers();
		foreach (var player in players) {
			var panel = man.GetSummon().GetCharaPanel(player);
			if (panel != null) {
				// 必殺発動可能キャラに「奥義斬り」オーラを外す
				panel.DispMusou(false);

				panel.SetEnableFullMark(true);
			}
		}
	}

	public void ForbidMusou () {
		gameObject.SetActive(false);
		// The replacement gauge goes under the original parent at this gauge's world position.
		// _forbidden then blocks both Update and OnMusou.
		var ga1 = NGUITools.AddChild(_parent.gameObject, Resources.Load("2D_WC/Prefab/Battle/MusouGauge3") as GameObject);
		ga1.transform.position = transform.position;
		_forbidden = true;
	}

	#endregion
}
