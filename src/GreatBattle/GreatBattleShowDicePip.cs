/*
 * Shows the player's remaining move count each frame and removes itself when the count reaches
 * zero; SetPlayer must run before the first Update.
 */
using UnityEngine;

namespace GreatBattle
{
public class GreatBattleShowDicePip : BaseObject {

    [SerializeField]
    UILabel _pip = null;

    Player _player = null;
    /// <summary>
    /// Starts at -1 so the first Update differs from any real count and writes the label.
    /// </summary>
    int _oldRemainedMoveCount = -1;

    public void SetPlayer(Player player) {
        _player = player;
    }

    // Update is called once per frame
    void Update () {

        if (_player.remainedMoveCount == _oldRemainedMoveCount) return;

        if (_player.remainedMoveCount == 0) {
            Destroy(gameObject);
            return;
        }

        _pip.text = _player.remainedMoveCount.ToString();

        _oldRemainedMoveCount = _player.remainedMoveCount;

    }
};

} // namespace GreatBattle {
