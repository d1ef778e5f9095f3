/*
 * Holds one tab's base sprite and name sprite; each setter changes a sprite name and does nothing
 * when that sprite is not assigned.
 */
using UnityEngine;

public class ShopTabElem : BaseObject
{
    /// <summary>タブの土台スプライトに指定したスプライト</summary>
    public UISprite _spriteTab;

    /// <summary> タブの名前スプライトに設定したスプライト</summary>
    public UISprite _spriteName;

    public void SetTab(string sz)
    {
        if (_spriteTab != null)
        {
            _spriteTab.spriteName = sz;
        }
    }

    public void SetSpriteName(string sz)
    {
        if (_spriteName != null)
        {
            _spriteName.spriteName = sz;
        }
    }
};
