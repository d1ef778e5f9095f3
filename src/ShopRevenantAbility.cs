/*
 * Serves as an ability list element. Init stores an index and a click callback. SetAbility caches
 * the ability and shows the element only when the ability is non-null. Clicking the element's own
 * object passes the cached ability to the callback.
 */
using System;
using UnityEngine;


public class ShopRevenantAbility : BaseObject
{
    public struct InitDesc
    {
        public int _index;
        public System.Action<abilityParameter>    _onClickCallback;
    }

    private abilityParameter    _cachedAbilityParam;
    private TextureController   _texCtrAbilityIcon;
    private InitDesc            _initdesc;


    public void Init(InitDesc desc)
    {
        _initdesc = desc;
    }

    public void SetAbility(abilityParameter param)
    {
        _cachedAbilityParam = param;
        if (param != null)
        {
            cachedGameObject.SetActive(true);

            // Clears any previous icon before the element is reused for another ability.
            if (_texCtrAbilityIcon != null) _texCtrAbilityIcon.SetMainTexture(null);
        }
        else
        {
            cachedGameObject.SetActive(false);
        }
    }


    void SetTex(string texName)
    {
        if (_texCtrAbilityIcon != null)
        {
            TextureManager.LoadAbilityIconTexture(texName);

            _texCtrAbilityIcon.LoadWaitAndSet(texName);
        }
    }

    void Awake()
    {
        RegisterEventTrigger.SetClick(cachedGameObject, new EventDelegate(this.OnClickElem));
    }

    void OnClickElem()
    {
        // With no callback set, clicks are ignored.
        if (_initdesc._onClickCallback != null)
        {
            _initdesc._onClickCallback(_cachedAbilityParam);
        }
    }
};
