/*
 * One cell of the revenant list. SetData stores the card, the event id and the click callback, and
 * Start then draws the hero icon, the special-effect marker and the level from that card. SetData
 * must therefore run before Start, as the list builder does right after instantiating.
 */
using System;
using UnityEngine;

public class SeqGreatBattleRevenantElem : BaseObject
{
    public const string kResPath = "2D_WC/Prefab/Map/GreatBattle/Panel_Gbt_PartySelectElem";

    [SerializeField] private UILabel _levelLabel = null;
    [SerializeField] private UITexture _heroIcon = null;
    [SerializeField] private GameObject _objSpEffect = null;

    private CardInfo _data;
    private int _eventId;
    private Action<long> _callback;

    public void SetData(CardInfo data, int eventId, Action<long> callback)
    {
        // Only the first SetData takes effect; later calls are ignored once a card is stored.
        if (_data != null)
        {
            return;
        }

        _data = data;
        _eventId = eventId;
        _callback = callback;
    }

    private void Start()
    {
        BoxCollider box = gameObject.GetComponent<BoxCollider>();
        box.center = new Vector3(-380, 0.0f, 0.0f);

        SetRevenantIcon();
        SetAbilityIcon();
        SetLevel();
    }

    public void OnClicked()
    {
        if (_callback != null)
        {
            // The card's idx is passed on, and the list panel forwards it to its hero detail
            // callback.
            _callback(_data.idx);
        }
    }

    private void SetRevenantIcon()
    {
        string iconFileName = TextureManager.GetHeroIconFileName(_data.ID);
        UnityEngine.Texture tex;
        UnityEngine.Material mat;
        // Both the texture and the material returned by TextureManager are assigned to the icon as
        // given.
        TextureManager.GetMaterialOrTexture(iconFileName, out mat, out tex);
        _heroIcon.mainTexture = tex;
        _heroIcon.material = mat;
    }

    private void SetAbilityIcon()
    {
        // The marker is shown only when the card has a special effect for this great battle event.
        bool isSpecialAbility = DataManager.ability.FindSpecialEffectInDispTime(DispTDEventInfo.EventType.GreatBattle, _eventId, _data.ID);
        _objSpEffect.SetActive(isSpecialAbility);
    }

    private void SetLevel()
    {
        _levelLabel.text = PartyLevelUtil.GetColoredStringLvNow(_data);
    }
}
