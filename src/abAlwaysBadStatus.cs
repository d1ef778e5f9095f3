/// <summary>
/// キャラアビリティ.状態異常付与(常時)
/// </summary>
public class abAlwaysBadStatus : abBase
{
    public abAlwaysBadStatus(CharaBehavior chr, AbilityEffect ability) : base(chr, ability) { }

    public override void Update()
    {
        if (!_chara.IsAlive()) 
        {
            return;
        }
        // Each effect index that the ability flags, that the character does not guard against and
        // does not already suffer is applied; checking on every update reapplies an effect once it
        // has gone.
        int param = Param.attack_flag;
        int guardFlags = _chara.GetGuardFlag();
        for (int i = 0; i < CharaStatus.EffectMax; ++i)
        {
            // A flag set holding only effect i, the form IsBad and AddBadStatus take.
            var attackFlag = Constants.AddAttackFlag(0, (AttackFlag)i);
            if (Constants.GetAttackFlag(param, (AttackFlag)i) &&           // アビリティ付与フラグ
                Constants.GetGuardFlag(guardFlags, (GuardFlag)i) == false &&              // ガードフラグ
                _chara._status.IsBad(attackFlag) == false                  // 状態異常を受けていない
            )
            {
                // The 9999-second duration keeps it on, while the IsBad check keeps it from being
                // added twice.
                _chara._status.AddBadStatus(attackFlag, Ability._parent, 9999f);
            }
        }
	}
}
