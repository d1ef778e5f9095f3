/*
 * Shows one line of text in an event popup. SetText only stores the string, and Start copies it to
 * the label once, so later SetText calls do not change the label.
 */
using UnityEngine;

namespace GreatBattle
{
public class GreatBattleShowEventRevenantParam : GreatBattleShowEventView {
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

    void Update() {
    }

};

} // namespace GreatBattle {
