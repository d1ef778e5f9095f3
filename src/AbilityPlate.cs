/*
 * Sets up one ability row. It shows one of three variants (disabled, enabled or active) based on
 * the character and the enable flag, writes the icon and name, and places the row by its index.
 */
using UnityEngine;
using System.Linq;

public class AbilityPlate : MonoBehaviour
{
    [SerializeField]
    private GameObject _nullDisable;
    [SerializeField]
    private GameObject _nullEnable;
    [SerializeField]
    private GameObject _nullActive;
    [SerializeField]
    private UISprite _disableIcon;
    [SerializeField]
    private UISprite _enableIcon;
    [SerializeField]
    private UISprite _activeIcon;
    [SerializeField]
    private UILabel _disablLabel;
    [SerializeField]
    private UILabel _enableLabel;
    [SerializeField]
    private UILabel _activeLabel;
    [SerializeField]
    private UISprite _disablPlate;
    [SerializeField]
    private UISprite _enablePlate;
    [SerializeField]
    private UISprite _activePlate;


    /// <summary>
    /// Starts as disabled. With enable set, characters that can summon or helper-summon get the
    /// enabled variant. Otherwise summons get the active variant only if at least one non-null
    /// effect is not one-time; all other cases stay disabled.
    /// </summary>
    public void Initialize(CharaBehavior chara, AbilityInfo info, int count, bool enable)
    {
        if (chara == null || info == null)
        {
            return;
        }

        _nullDisable.SetActive(true);
        _nullEnable.SetActive(false);
        _nullActive.SetActive(false);

        UISprite iconTarget = _disableIcon;
        UILabel labelTarget = _disablLabel;

        if (enable)
        {
            if (chara.CanSummon() || chara.CanHelperSummon)
            {
                _nullEnable.SetActive(true);
                _nullDisable.SetActive(false);
                iconTarget = _enableIcon;
                labelTarget = _enableLabel;
            }
            else if (chara.IsSummon())
            {
                var exist = info.Param.Effects.Any(a => a != null && !a.ability_effect_type.IsOnetime());
                if (exist)
                {
                    _nullActive.SetActive(true);
                    _nullDisable.SetActive(false);
                    iconTarget = _activeIcon;
                    labelTarget = _activeLabel;
                }
            }
        }

        var spriteName = GlobalUtil.GetAbilityTypeSpName(info.Param, true, false, false);
        // A null sprite name leaves both the icon and the name label unchanged.
        if (spriteName != null)
        {
            iconTarget.spriteName = spriteName;
            labelTarget.text = info.Param.name;
        }

        // Rows step down 72 units from 238: count 0 gives y 238, count 2 gives 94.
        transform.SetLocalPositionY(238 - 72 * count);
    }
}
