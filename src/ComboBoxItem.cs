/*
 * Shows one option's text in a combo box and, when its OnSelect runs, reports itself to the
 * PanelComboBox given by Initialize, which must be called first.
 */
using UnityEngine;

/// <summary>
/// コンボボックスパネルのアイテム
/// </summary>
public class ComboBoxItem : MonoBehaviour {

    // ボックスアイテムのテキスト
    public UILabel _label;

    private PanelComboBox _parent;	// 親にコールバック


    void Awake()
    {
    }


    public void Initialize(PanelComboBox parent, string text)
    {
        _parent = parent;


        _label.text = text;

    }
    void OnSelect()
    {
        _parent.OnSelect(this);
    }



}
