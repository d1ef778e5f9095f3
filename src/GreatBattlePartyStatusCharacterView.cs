/*
 * Shows one party slot of the great battle status panel: face, HP gauge, rarity frame, job icon,
 * musou icon, dead sign and special-effect marker for the character at a given party index. Create
 * instantiates the prefab under a parent, and Initialize binds it to the player and index, draws
 * everything once, then subscribes to the character's life events and the player's party-info
 * switch. Those events redraw parts of the view while the object lives, and OnDestroy
 * unsubscribes. The display mode is a static field, so one switch affects every slot view,
 * including views created afterwards.
 */
using UnityEngine;
using GreatBattle;

/// <summary>
/// 大決戦のパーティステータス（キャラ情報）
/// </summary>
public class GreatBattlePartyStatusCharacterView : BaseObject 
{
    [SerializeField] UITexture _faceTex;
    [SerializeField] GameObject _objSpEffect;

    // gauge
    [SerializeField] GameObject _hpGaugeGreen;
    [SerializeField] GameObject _hpGaugeRed;
    [SerializeField] GameObject _hpGaugeBase;

    // badges
    [SerializeField] GameObject _deadSign;
    [SerializeField] GameObject _badSign;

    // frames
    [SerializeField] GameObject _frameB;
    [SerializeField] GameObject _frameN;
    [SerializeField] GameObject _frameR;
    [SerializeField] GameObject _frameSR;
    [SerializeField] GameObject _frameUR;

    // rarities
    [SerializeField] GameObject _iconBaseB;
    [SerializeField] GameObject _iconBaseN;
    [SerializeField] GameObject _iconBaseR;
    [SerializeField] GameObject _iconBaseSR;
    [SerializeField] GameObject _iconBaseUR;

    // jobs
    [SerializeField] GameObject _iconShooter;
    [SerializeField] GameObject _iconRider;
    [SerializeField] GameObject _iconAttacker;

    // musou
    [SerializeField] GameObject _iconMusou;
    [SerializeField] GameObject _iconMusouEnable;
    [SerializeField] GameObject _iconMusouDisable;

    // buff
    [SerializeField] GameObject _buff;

    // actual tearms
    private int _index;
    private PlayerPartyCharacter _model;
    private Player _player;

    /// <summary>
    /// Shared by all instances: it picks which face file name is loaded and which edit call a click
    /// makes, and it keeps its value for views created later.
    /// </summary>
    private static Mode _mode = Mode.Revenant;

    // create
    public static GreatBattlePartyStatusCharacterView Create(Player player, int index, GameObject parent)
    {
        // AddChild places the new CharacterUI instance under parent, and the view is returned
        // already initialized.
        var obj = NGUITools.AddChild(parent, GreatBattle.ResourceManager.GetInstance().GetPrefabFromResouces(GreatBattle.ResourceManager.Prefab.CharacterUI));
        return obj.GetComponent<GreatBattlePartyStatusCharacterView>().Initialize(player, index);
    }

    public GreatBattlePartyStatusCharacterView Initialize(Player player, int index)
    {
        // A null result marks an unfilled slot: SetUpTexture then blanks the view, and SetUpEvent
        // subscribes nothing.
        _model = player.GetParty().GetCharacter(index);
        _player = player;
        _index = index;

        SetUpTexture(_mode);
        SetUpEvent();

        return this;
    }

    public void OnClicked()
    {
        // When editing is disabled the click is ignored entirely, including the sound.
        if (!_player.partyEditEnabled)
            return;

        if (_player != null)
        {
            // The edit call follows the shared mode: the revenant editor in Revenant mode, the
            // rewriter editor in Rewriter mode.
            if (_mode == Mode.Revenant)
                _player.EditParty(_index);
            else if (_mode == Mode.Rewriter)
                _player.EditPartyRewriter(_index);
        }

        Sound.SE.PlaySE("SE_HANYOU_TOUCH_04");
    }

    /// <summary>
    /// Runs on the first frame, after the Initialize call made inside Create, and reapplies rarity
    /// and job; both methods handle a null or empty model.
    /// </summary>
    void Start()
    {
        SetRarity();
        SetJob();
    }

    /// <summary>
    /// Rarity, job, special effect and gauge are set before the face, so an empty face file name
    /// still leaves them shown.
    /// </summary>
    private void SetUpTexture(Mode mode)
    {
        if (_model == null)
        {
            SetEmpty();
            return;
        }

        SetRarity();
        SetJob();
        SetSpEffect();
        UpdateGauge();

        // The mode chooses between the revenant face and the rewriter face of the same character.
        var tName = (mode == Mode.Revenant)
            ? _model.GetFaceFileName() : _model.GetRewriterFaceFileName();

        // An empty name clears the face texture and material instead of loading anything.
        if (tName.Length == 0)
        {
            SetFaceEmpty();
            return;
        }

        Texture texture; Material material;
        TextureManager.GetMaterialOrTexture(tName, out material, out texture);
        _faceTex.mainTexture = texture;
        _faceTex.material = material;
    }

    private void SetSpEffect()
    {
        var eventId = MetaDataManager.GetInstance().GetCurrentGreatBattleId();
        // The marker follows the lookup for the current great battle event and this character's
        // RevenantId.
        var specialEffect = DataManager.ability.FindSpecialEffectInDispTime
            (DispTDEventInfo.EventType.GreatBattle, eventId, _model.RevenantId);
        _objSpEffect.SetActive(specialEffect);
    }

    private void SetUpEvent()
    {
        if (_model == null)
            return;

        // Handlers are added on every Initialize and removed only on destroy, so initializing the
        // same view twice runs each handler twice.
        _model.OnLifeUpdated += OnLifeUpdated;
        _model.OnLifeGained += OnLifeGained;
        _player.OnSwitchedPartyInfo += OnSwitchedPartyInfo;
    }

    /// <summary>
    /// Each removal is guarded because an empty slot never subscribed to model events and the
    /// player may never have been set.
    /// </summary>
    void OnDestroy()
    {
        if (_model != null)
        {
            _model.OnLifeUpdated -= OnLifeUpdated;
            _model.OnLifeGained -= OnLifeGained;
        }
        if (_player != null)
            _player.OnSwitchedPartyInfo -= OnSwitchedPartyInfo;
    }

    // ライフ変化
    private void OnLifeUpdated()
    {
        // Empty slot: the gauge is zeroed and then hidden, and the musou icon is turned off; the
        // other redraws are skipped.
        if (_model == null || _model.isEmpty)
        {
            SetGauge(0);
            SetHPGaugeEmpty();
            _iconMusou.gameObject.SetActive(false);
            return;
        }

        // UpdateGauge runs again inside SetUpTexture; alive state and musou are refreshed only
        // here, and alive state also on a mode switch.
        UpdateGauge();
        SetUpTexture(_mode);
        UpdateAlive();
        UpdateMusou();
    }
    
    // ライフ回復
    private void OnLifeGained()
    {
        // The recovery effect plays only for a live, non-empty character whose heroIndex is zero
        // or more.
        if (_model == null || _model.isDead || _model.heroIndex < 0 || _model.isEmpty)
            return;
        ChildEffectView.PlayEffect(GreatBattle.ResourceManager.Prefab.EffectRecovery, cachedGameObject);
    }

    // 情報切替
    private void OnSwitchedPartyInfo(bool isToRevenant)
    {
        // Writes the static mode, so every slot that receives this event redraws with the same
        // face set.
        _mode = isToRevenant ? Mode.Revenant : Mode.Rewriter;
        SetUpTexture(_mode);
        UpdateAlive();
    }

    // 全部空状態
    private void SetEmpty()
    {
        SetFaceEmpty();
        SetHPGaugeEmpty();
        SetRarityIconEmpty();
        SetJobIconEmpty();
        _objSpEffect.SetActive(false);
    }

    // 顔画像空状態
    private void SetFaceEmpty()
    {
        _faceTex.mainTexture = null;
        _faceTex.material = null;
    }

    // ゲージ空状態
    private void SetHPGaugeEmpty()
    {
        _hpGaugeBase.SetActive(false);
        _hpGaugeGreen.SetActive(false);
        _hpGaugeRed.SetActive(false);
    }

    // レアリティ空状態
    private void SetRarityIconEmpty()
    {
        // Empty slots show the B icon base and frame, with every rarity-specific variant hidden.
        _iconBaseB.SetActive(true);
        _iconBaseN.SetActive(false);
        _iconBaseR.SetActive(false);
        _iconBaseSR.SetActive(false);
        _iconBaseUR.SetActive(false);

        _frameB.SetActive(true);
        _frameN.SetActive(false);
        _frameR.SetActive(false);
        _frameSR.SetActive(false);
        _frameUR.SetActive(false);
    }

    // 職種空状態
    private void SetJobIconEmpty()
    {
        _iconShooter.SetActive(false);
        _iconRider.SetActive(false);
        _iconAttacker.SetActive(false);
    }

    // ゲージ更新
    private void UpdateGauge()
    {
        // The empty branch calls SetGauge(0) first and hides the gauge afterwards, because
        // SetGauge always reactivates the base.
        if (_model == null || _model.isEmpty)
        {
            SetGauge(0);
            SetHPGaugeEmpty();
            return;
        }

        var life = (float)_model.life;
        var maxLife = (float)_model.maxLife;

        // The fill ratio is life over maxLife, e.g. 20 of 80 gives 0.25; a maxLife of 0 gives 0
        // instead of dividing by zero.
        if (maxLife != 0.0f)
            SetGauge(life / maxLife);
        else
            SetGauge(0);
    }

    // ゲージ値セット
    private void SetGauge(float percentage)
    {
        _hpGaugeBase.SetActive(true);

        // Both bars get the same x scale, so the colour check below only changes which one is
        // visible.
        _hpGaugeGreen.transform.SetLocalScaleX(percentage);
        _hpGaugeRed.transform.SetLocalScaleX(percentage);

        // Below 30% the red bar shows, otherwise green: 0.25 shows red, 0.3 shows green.
        if (percentage < 0.3f)
        {
            _hpGaugeGreen.SetActive(false);
            _hpGaugeRed.SetActive(true);
        }
        else
        {
            _hpGaugeGreen.SetActive(true);
            _hpGaugeRed.SetActive(false);
        }
    }

    // 生死
    private void UpdateAlive()
    {
        // A dead character gets the dead sign and a face tinted to half brightness; the bad sign
        // is hidden in both branches.
        if (_model.isDead)
        {
            _deadSign.SetActive(true);
            _badSign.SetActive(false);
            _faceTex.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            _deadSign.SetActive(false);
            _badSign.SetActive(false);
            _faceTex.color = new Color(1.0f, 1.0f, 1.0f);
        }
    }
    
    // 無双
    private void UpdateMusou()
    {
        // The musou icon appears only with the ability, and its enable and disable children are
        // mutually exclusive on canAwakening.
        _iconMusou.SetActive(_model.HasMusouAbility());

        if (_model.canAwakening)
        {
            _iconMusouEnable.SetActive(true);
            _iconMusouDisable.SetActive(false);
        }
        else
        {
            _iconMusouEnable.SetActive(false);
            _iconMusouDisable.SetActive(true);
        }
    }

    // レアリティ更新
    private void SetRarity()
    {
        if (_model == null || _model.isEmpty)
        {
            SetRarityIconEmpty();
            return;
        }

        _iconBaseB.SetActive(false);
        _iconBaseN.SetActive(_model.isNormalRarity);
        _iconBaseR.SetActive(_model.isRare);
        // SR and SSR share the SR icon and frame; the B variants are kept for empty slots.
        _iconBaseSR.SetActive(_model.isSR || _model.isSSR);
        _iconBaseUR.SetActive(_model.isUR);

        _frameB.SetActive(false);
        _frameN.SetActive(_model.isNormalRarity);
        _frameR.SetActive(_model.isRare);
        _frameSR.SetActive(_model.isSR || _model.isSSR);
        _frameUR.SetActive(_model.isUR);
    }

    // 職種更新
    private void SetJob()
    {
        if (_model == null || _model.isEmpty)
        {
            SetJobIconEmpty();
            return;
        }

        _iconShooter.SetActive(_model.isShooter);
        _iconRider.SetActive(_model.isRider);
        _iconAttacker.SetActive(_model.isAttacker);
    }

    public enum Mode
    {
        Revenant = 0,
        Rewriter = 1,
    }
}
