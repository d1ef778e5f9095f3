/*
 * Step marker shown on a quest row. Awake caches its Animation and sprites, SetType picks the lit
 * arrow sprite for a quest index, PlayAnim starts the entry clip, and IsEndPlayAnim polls for its
 * end.
 */
using UnityEngine;

public class MapQuestProgress : BaseObject 
{
    public const string kResPath = "2D_WC/Prefab/Map/Quest/MapQuestProgress";
    const string kAnimIn = "map_progress_in";
    const string kAnimLoop = "map_progress_loop";

    Animation _animCtr;
    UISprite _spriteArrow;
    UISprite[] _spriteArr;


    /// <summary>
    /// Shows or hides its sprites without deactivating the GameObject.
    /// </summary>
    public void SetActiveImpl(bool b)
    {
        if (_spriteArr != null)
        {
            foreach (var s in _spriteArr)
            {
                if (s != null) s.enabled = b;
            }
        }
    }
    public void PlayAnim()
    {
        if (_animCtr != null) _animCtr.Play(kAnimIn);
    }
    public bool IsEndPlayAnim()
    {
        if (_animCtr != null) return _animCtr.isPlaying == false;
        return true;
    }
    public void SetType(int questIdx)
    {
        if (_spriteArrow != null) _spriteArrow.spriteName = MapQuestListElem.GetSpriteNameProgressOn(questIdx);
    }

    private void Awake()
    {
        _animCtr = this.GetComponent<Animation>();
        _spriteArrow = WidgetUtil.FindChildByPath<UISprite>(cachedTransform, "Sprite_questpro_on");
        // Passing true includes inactive children, so SetActiveImpl reaches them too.
        _spriteArr = this.GetComponentsInChildren<UISprite>(true);
    }
}
