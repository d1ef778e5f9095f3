/// <summary>
/// While the character can act, fills an empty ability BGM name by integer parameter 0, any value
/// but 1 taking the default; Finish clears it.
/// </summary>
public class abBgmChange : abBase {
	public abBgmChange( CharaBehavior chr, AbilityEffect ability ) : base( chr, ability ) {
	}

	public override void Update() {
		if ( !_chara.CanAction() ) {
			return;
		}

		if ( BattleManager.Instance.AbilityBGMName.IsNullOrEmpty() ) {
			int id = Param.GetInt( 0 );
			switch ( id ) {
			case 1:
				BattleManager.Instance.AbilityBGMName = "BGM_EVENT_NEWYEAR";
				break;
			default:
				BattleManager.Instance.AbilityBGMName = "BGM_EVENT_XMAS_01";
				break;
			}
		}
	}

	public override void Finish() {
		BattleManager.Instance.AbilityBGMName = null;
	}
}
