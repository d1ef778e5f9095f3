/*
 * Toggles the party display between revenant and rewriter. The static _isRevenant keeps the state
 * across instances; Start redraws from it, and OnClick reports the new state to the player before
 * flipping it locally.
 */
using UnityEngine;
using GreatBattle;

/// <summary>
/// 大決戦のパーティ情報切替ボタン
/// </summary>
public class GreatBattlePartySwitchButtonView : BaseObject 
{
    [SerializeField] GameObject _objectRewriter;
    [SerializeField] GameObject _objectRevenant;

    Player _player;

    // status
    static bool _isRevenant = true;

    // init
    public void Initialize(Player player)
    {
        _player = player;
    }

    void Start()
    {
        if (_isRevenant)
            SwitchToRevenant();
        else
            SwitchToRewriter();
    }

    // button callback
    public void OnClick()
    {
        // The argument is the state being switched to, computed before the local flip below.
        _player.SwitchedPartyInfo(!_isRevenant);

        if (_isRevenant)
            SwitchToRewriter();
        else
            SwitchToRevenant();

        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    // functions
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // method for seq
    public void SwitchToRevenant()
    {
        _isRevenant = true;
        UpdateLabels();
    }

    public void SwitchToRewriter()
    {
        _isRevenant = false;
        UpdateLabels();
    }

    void UpdateLabels()
    {
        // Each label names the opposite mode: the rewriter object is visible while revenant is
        // active.
        _objectRewriter.SetActive(_isRevenant);
        _objectRevenant.SetActive(!_isRevenant);
    }
}
