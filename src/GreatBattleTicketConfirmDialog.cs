/*
 * Confirms a ticket before entering a great battle. SetData supplies the briefing and the
 * difficulty index. OK hands that index to GoToGreatBattle. NO sets a flag, after which Update
 * reverses the tween each frame and destroys the dialog once the tween reaches 0.
 */
using UnityEngine;

public class GreatBattleTicketConfirmDialog : BaseObject {

	public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Map_Ticket_confirmation";

	[SerializeField]
	UILabel _label;

	[SerializeField]
	UITweener _tw;

	GreatBattleBriefing _model;

	int _difficultyIndex;

	bool _end = false;

	public void SetData(GreatBattleBriefing model, int difficultyIndex) {
		_model = model;
		_difficultyIndex = difficultyIndex;
	}

	void Update() {
		if (_end) {
			// PlayReverse is called on every frame while closing, and the object is destroyed once
			// tweenFactor is 0 or less.
			_tw.PlayReverse();
			if (_tw.tweenFactor <= 0) {
				Destroy(this.gameObject);
			}
		}
	}

	public void OnClickedOK() {
		_model.GoToGreatBattle(_difficultyIndex);

		// OK
		Sound.SE.PlaySE("SE_FIX");
	}

	public void OnClickedNO() {
		_end = true;

		// cancel
		Sound.SE.PlaySE("SE_CANCEL");
	}
}
