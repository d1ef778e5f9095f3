/*
 * Drives a tank HP bar and a damage bar by setting each transform's x scale from a 0–100 value.
 * SetHPGage clamps its input and skips unchanged values; _currentHP starts at -1, so the first
 * call always draws.
 */
using UnityEngine;
using GreatBattle;

/// <summary>
/// 大決戦のパーティステータス（タンクゲージ）
/// </summary>
public class GreatBattlePartyStatusGaugeView : BaseObject 
{
    [SerializeField] Transform _damageGauge;
    [SerializeField] Transform _hpGauge;

    float _currentDamage = 0.0f;
    float _currentHP = -1.0f;
	
    void Awake()
    {

    }
    
	void Update () 
    {
	}

    public void SetHPGage(float hp)
    {
        hp = WcMath.Clamp(hp, 0.0f, 100.0f);

        if (_currentHP == hp)
            return;

        SetHPScale(hp);
        SetDamageScale(_currentDamage);

        _currentHP = hp;
    }

    void SetHPScale(float val)
    {
        // Converts percent to scale, e.g. 45 gives 0.45; values above 100 are capped at 1.
        float scale = 0.01f * val;

        if (scale > 1.0f)
            scale = 1.0f;
        
        Vector3 temp = _hpGauge.localScale;
        temp.x = scale;
        _hpGauge.localScale = temp;
    }

    void SetDamageScale(float val)
    {
        float scale = 0.01f * val;

        if (scale > 1.0f)
            scale = 1.0f;
        
        Vector3 temp = _damageGauge.localScale;
        temp.x = scale;
        _damageGauge.localScale = temp;
    }
}
