/*
 * Holds text set before Start and copies it to the serialized label once in Start, when a label is
 * assigned.
 */
using UnityEngine;

namespace GreatBattle
{
public class GreatBattleShowEventBattleLevel : GreatBattleShowEventView {
    [SerializeField]
    UILabel _label = null;

    string _text = string.Empty;

    public void SetText(string text) {
        _text = text;
    }

    void Start() {
        if (_label != null) {
            _label.text = _text;
        }
    }
};

} // namespace GreatBattle {
