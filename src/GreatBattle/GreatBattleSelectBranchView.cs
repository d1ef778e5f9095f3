/*
 * Offers a player up to three branch choices. SetPlayer hides the third button when fewer than
 * three next squares exist. Each button handler passes its zero-based index to SelectBranch and
 * then destroys the view, so the choice is made once.
 */
using UnityEngine;

namespace GreatBattle
{
public class GreatBattleSelectBranchView : BaseObject {
    [SerializeField]
    GameObject _select1Button = null;

    [SerializeField]
    GameObject _select2Button = null;

    [SerializeField]
    GameObject _select3Button = null;

    Player _player = null;

    public void SetPlayer(Player player) {
        _player = player;
        if (_player.GetNextCount() < 3) {
            _select3Button.SetActive(false);
        }
    }

    public void Select1() {
        // Clicks that arrive before SetPlayer has been called are ignored.
        if (_player == null) return;
        _player.SelectBranch(0);
        TearDown();
    }

    public void Select2() {
        if (_player == null) return;
        _player.SelectBranch(1);
        TearDown();
    }

    public void Select3() {
        if (_player == null) return;
        _player.SelectBranch(2);
        TearDown();
    }

    void TearDown() {
        Destroy(gameObject);
    }
};

} // namespace GreatBattle {
