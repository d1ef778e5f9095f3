/*
 * At each interval given by float parameter 1, heals every same-type character within the ability
 * range while this character is alive.
 */
using UnityEngine;

/// <summary>
/// キャラアビリティ.回復(常時)
/// </summary>
public class abAlwaysHeal : abBase
{
    /// <summary>
    /// Starts at 0, so the first update while alive heals at once.
    /// </summary>
    float _timer = 0;

    public abAlwaysHeal(CharaBehavior chr, AbilityEffect ability) : base(chr, ability) { }

    public override void Update()
    {
        if (!_chara.IsAlive())
        {
            return;
        }

        _timer -= Time.deltaTime;
        if (_timer > 0f)
        {
            return;
        }
        // Adding rather than assigning keeps the cadence when a frame overshoots, e.g. -0.02 plus
        // 2 gives 1.98.
        _timer += Param.GetFloat(1);

        var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas(_chara._type);
        foreach (CharaBehavior chr in charas)
        {
            if (_chara._range.IsRangeIn(Param.Range, chr))
            {
                chr._ability.AbilityHeal(Param, _chara);
            }
        }
    }
}
