/*
 * Shows a battle cut-in that presents a character's abilities one at a time. StartCutIn builds a
 * queue of closures, one per ability, and each closure fills the plate and records the targets and
 * matching ability ids. The state machine then runs PlateIn and Ability, which takes one closure.
 * AbilityNext returns to Ability while closures remain, then PlateOut plays and End follows. While
 * an ability is shown, ExecEffectChara widens a radius around the caster as time passes and starts
 * status messages on the characters it reaches. If disp is false, every closure runs at once and
 * the machine goes straight to End.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class AbilityCutIn : MonoBehaviour
{
    public Animation _cutInAnim;
    public Texture2D _backTexPlayer;
    public Texture2D _backTexEnemy;
    public UITexture _abilityBackTex;
    public UISprite _abilityPlate;
    public UISprite _abilityIcon;
    public UILabel _abilityName;
    public UILabel _abilityText;
    public Color _abilityColorAction;
    public Color _abilityColorAttack;
    public Color _abilityColorField;

    /// <summary>
    /// Speed at which the reach radius in ExecEffectChara grows: radius = 30 * time, so at time 0.5
    /// a target must be closer than 15 to be reached.
    /// </summary>
    private const float kFlowTargetSpeed = 30f;

    private StateMachine<State> _stateMachine;
    /// <summary>
    /// One timer shared by whichever phase is running. Each Enter method clears and restarts it
    /// with its clip length, and field abilities also add particles to it.
    /// </summary>
    private PauseUpdater _pauseUpdater = new PauseUpdater();
    /// <summary>
    /// Holds one closure per ability that can be shown. EnterAbility dequeues without checking, so
    /// Ability is only entered while an entry remains; StartCutIn and EnterAbilityNext check this
    /// first.
    /// </summary>
    private Queue<System.Action> _abilityFunc = new Queue<System.Action>();
    /// <summary>
    /// Characters the effect radius has not yet reached for the current ability. ExecEffectChara
    /// removes each one once it is reached, hit or not.
    /// </summary>
    private List<CharaBehavior> _effectChara = new List<CharaBehavior>();
    private CharaBehavior _chara;
    /// <summary>
    /// Set by SetAbilityTarget. An effect matches if its info is this object, or if its ability id
    /// is among _currentDerives (null means no derived ids).
    /// </summary>
    private AbilityInfo _currentInfo;
    private List<int> _currentDerives;
    
    void Awake()
    {
        _stateMachine = new StateMachine<State>(State.End, ToString());
        SetupState();
    }

    private void SetupState()
    {
        _stateMachine.Add(State.PlateIn, EnterPlateIn, UpdatePlateIn);
        _stateMachine.Add(State.Ability, EnterAbility, UpdateAbility, ExitAbility);
        _stateMachine.Add(State.AbilityNext, EnterAbilityNext);
        _stateMachine.Add(State.PlateOut, EnterPlateOut, UpdatePlateOut, ExitPlateOut);
        // Entering End also deactivates this GameObject, so Update and the state machine stop
        // until StartCutIn reactivates it.
        _stateMachine.Add(State.End, () =>
        {
            SingletonMonoBehaviour<BattleManager>.Instance.PauseGame(false, true);
            SingletonMonoBehaviour<InterfaceManager>.Instance.GetBattleGUI().SetCutInGUI(false, true, true); gameObject.SetActive(false);
        });
    }


    private void Update()
    {
        _stateMachine.Update();
    }

    /// <summary>
    /// Callers poll this to learn when the sequence, or the instant run when disp is false, has
    /// finished.
    /// </summary>
    public  bool IsCutInEnd() { return _stateMachine.CurrentState == State.End; }

    /// <summary>
    /// Standby has no handlers added in SetupState, so the machine idles there and IsCutInEnd stays
    /// false until StartCutIn moves it on.
    /// </summary>
    public void StandbyCutIn()
    {
        _effectChara.Clear();
        _currentInfo = null;
        _currentDerives = null;
        _stateMachine.SetNextStateImmediate(State.Standby);
    }
    
    /// <summary>
    /// Resets the queue and targets, enqueues the character's abilities, and either runs them all
    /// instantly when disp is false or starts the animated sequence.
    /// </summary>
    public void StartCutIn(CharaBehavior chara, bool disp = true)
    {
        if (disp)
        {
            gameObject.SetActive(true);
        }

        _chara = chara;
        _pauseUpdater.Clear();

        if (_chara._param.IsPlayer())
        {
            Sound.Voice.PlayVoice(_chara._heroWork._battleParam.cid, "btl_skill");
        }

        if (_chara._param.IsPlayer())
        {
            _abilityBackTex.mainTexture = _backTexPlayer;
        }
        else
        {
            _abilityBackTex.mainTexture = _backTexEnemy;
        }

        _abilityFunc.Clear(); _effectChara.Clear(); _currentInfo = null; _currentDerives = null;

        // Players read abilities from their hero work's battle parameters and skip disabled ones;
        // other characters enqueue every ability.
        BattleParam param = _chara._param;
        if (_chara._param.IsPlayer())
        {
            param = _chara._heroWork._battleParam;
        }
        foreach (AbilityInfo info in param.AbilityInfos)
        {
            if (_chara._param.IsPlayer() && !info.Enable)
            {
                continue;
            }
            AddAbilityInfo(info);
        }

        // Runs before any closure, so every character that can act has its abilities updated
        // before targets are gathered.
        ActivateAbility();

        // アビリティカットインの順位で処理を行う為、演出をスキップする　
        if (!disp)
        {
            // With time 1000 the radius is 30 * 1000 = 30000, so targets within that distance get
            // their status messages in the same call as their ability.
            while (_abilityFunc.Count > 0)
            {
                _abilityFunc.Dequeue()();
                ExecEffectChara(1000f);
            }
            _stateMachine.SetNextStateImmediate(State.End);
            return;
        }
        // If no ability matched action, attack or field, nothing is shown and the cut-in ends at
        // once.
        if (_abilityFunc.Count > 0)
        {
            _stateMachine.SetNextStateImmediate(State.PlateIn);
        }
        else
        {
            _stateMachine.SetNextStateImmediate(State.End);
        }
    }

    /// <summary>
    /// The three branches differ only in plate colour, except that field effects also start effects
    /// on all actable characters, a shockwave particle and a sound. Abilities of any other kind
    /// enqueue nothing.
    /// </summary>
    private void AddAbilityInfo(AbilityInfo info)
    {
        // The closures run later, so they capture this local and param rather than reading shared
        // state at run time.
        AbilityInfo tempInfo = info;
        abilityParameter param = info.Param;
        if (param.IsAction())
        {
            _abilityFunc.Enqueue(() =>
            {
                _abilityPlate.color = _abilityColorAction;
                _abilityIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(param, true, false, false);
                _abilityName.text = param.name;
                _abilityText.text = param.text;
                SetAbilityTarget(tempInfo);
            });
        }
        else if (info.Param.IsAttack())
        {
            _abilityFunc.Enqueue(() =>
            {
                _abilityPlate.color = _abilityColorAttack;
                _abilityIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(param, true, false, false);
                _abilityName.text = param.name;
                _abilityText.text = param.text;
                SetAbilityTarget(tempInfo);
            });
        }
        else if (info.Param.IsFieldEffect())
        {
            _abilityFunc.Enqueue(() =>
            {
                _abilityPlate.color = _abilityColorField;
                _abilityIcon.spriteName = GlobalUtil.GetAbilityTypeSpName(param, true, false, false);
                _abilityName.text = param.name;
                _abilityText.text = param.text;
                SetAbilityTarget(tempInfo);
                StartEffectAbility();

                // パーティクルの演出
                var effectParticle = _chara._effect.StartEffect("be_shockwave_a", true);
                _pauseUpdater.AddParticles(effectParticle);
                Sound.SE.PlaySE("SE_ABILITY_EFFECT");
            });
        }
    }

    /// <summary>
    /// Uses as targets every character that can act at the moment the closure runs, including the
    /// caster if it qualifies. It then records the ability and its derived ability ids for
    /// matching.
    /// </summary>
    private void SetAbilityTarget(AbilityInfo info)
    {
        var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();
        _effectChara.Clear();
        foreach (var chara in charas)
        {
            if (chara.CanAction())
            {
                _effectChara.Add(chara);
            }
        }

        _currentInfo = info;
        var derives = _chara._ability.GetDerive(info);
        if (derives != null)
        {
            _currentDerives = new List<int>();
            foreach (var derive in derives)
            {
                _currentDerives.Add(derive.Param.ability_id);
            }
        }
        else
        {
            _currentDerives = null;
        }
    }

    /// <summary>
    /// The timer length is the clip length, so UpdatePlateIn moves on when the plate-in animation
    /// would have finished.
    /// </summary>
    private void EnterPlateIn()
    {
        const string kPlayName = "Btl_Ability_Plate_In";

        _cutInAnim.Play(kPlayName);
        _pauseUpdater.Clear();
        _pauseUpdater.AddAnime(_cutInAnim[kPlayName]);
        _pauseUpdater.Start(_cutInAnim[kPlayName].length);
    }

    private void UpdatePlateIn()
    {
        _pauseUpdater.Update();
        if (_pauseUpdater.IsFinished())
        {
            _stateMachine.SetNextState(State.Ability);
        }
    }

    /// <summary>
    /// Rewind makes the clip restart for each ability in turn. The tap handler added here is
    /// removed in ExitAbility, so a tap can only skip while an ability is showing.
    /// </summary>
    private void EnterAbility()
    {
        _pauseUpdater.Clear();

        string playName = "Btl_Ability_Skill_Boss";
        if (_chara._param.IsPlayer())
        {
            playName = "Btl_Ability_Skill_Rev";
        }

        _cutInAnim.Rewind();
        _cutInAnim.Play(playName);
        _pauseUpdater.AddAnime(_cutInAnim[playName]);
        _pauseUpdater.Start(_cutInAnim[playName].length);

        FingerGestures.OnFingerTap += SkipAbility;
        // Fills the plate and the targets for this ability, replacing those of the previous one.
        _abilityFunc.Dequeue()();
        Sound.SE.PlaySE("SE_ABILITY_NAME");
    }

    private void UpdateAbility()
    {
        _pauseUpdater.Update();
        // Elapsed time of this ability's timer sets the current reach radius.
        ExecEffectChara(_pauseUpdater.Elapsed());

        if (_pauseUpdater.IsFinished())
        {
            _stateMachine.SetNextStateImmediate(State.AbilityNext);
        }
    }


    /// <summary>
    /// Jumps to the next ability. Targets not yet reached stay in _effectChara and are cleared by
    /// the next SetAbilityTarget without getting a status message from this pass.
    /// </summary>
    void SkipAbility(int fingerIndex, Vector2 fingerPos)
    {
        _stateMachine.SetNextStateImmediate(State.AbilityNext);
    }
    void ExitAbility()
    {
        FingerGestures.OnFingerTap -= SkipAbility;
    }

    /// <summary>
    /// Chooses between another ability and the plate-out animation, so Ability is never entered
    /// with an empty queue.
    /// </summary>
    private void EnterAbilityNext()
    {
        if (_abilityFunc.Count > 0)
        {
            _stateMachine.SetNextStateImmediate(State.Ability);
        }
        else
        {
            _stateMachine.SetNextStateImmediate(State.PlateOut);
        }
    }

    private void EnterPlateOut()
    {
        const string kPlayName = "Btl_Ability_Plate_Out";

        _cutInAnim.Play(kPlayName);
        _pauseUpdater.Clear();
        _pauseUpdater.AddAnime(_cutInAnim[kPlayName]);
        _pauseUpdater.Start(_cutInAnim[kPlayName].length);
    }

    private void UpdatePlateOut()
    {
        _pauseUpdater.Update();

        if (_pauseUpdater.IsFinished())
        {
            _stateMachine.SetNextStateImmediate(State.End);
        }
    }

    private void ExitPlateOut()
    {
        _chara._effect.HeroPauseUpdate(false);
    }

    /// <summary>
    /// Calls _ability.Update(false) on each character that can act right now.
    /// </summary>
    private void ActivateAbility()
    {
        var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();
        var enableCharas = charas.Where(a => a.CanAction()).ToList();

        foreach (var chara in enableCharas)
        {
            chara._ability.Update(false);
        }
    }

    private void StartEffectAbility()
    {
        var charas = SingletonMonoBehaviour<CharacterManager>.Instance.GetCharas();
        var enableCharas = charas.Where(a => a.CanAction()).ToList();

        foreach (var chara in enableCharas)
        {
            chara._ability.UpdateEffect();
        }
    }

    /// <summary>
    /// Walks the list backwards so RemoveAt(i) does not skip entries. At time 0.4 the radius is 12,
    /// so a target 10 away is handled now and one 15 away waits for a later frame.
    /// </summary>
    private void ExecEffectChara(float time)
    {
        var pos = _chara._transform.position;

        for (int i = _effectChara.Count - 1; i >= 0; --i)
        {
            var chara = _effectChara[i];
            var subpos = (pos - chara._transform.position);

            if (subpos.magnitude >= (kFlowTargetSpeed * time))
            {
                continue;
            }

            var hit = false;

            foreach (var effect in chara._ability.Effects)
            {
                // Only effects applied by this cut-in's caster count.
                if (effect._parent != _chara)
                {
                    continue;
                }

                if (effect._info == _currentInfo || (_currentDerives != null && _currentDerives.IndexOf(effect._info.Param.ability_id) >= 0))
                {
                    chara._ability.StartStatusMessage(effect);
                    hit = true;
                }
            }

            // The flash appears only on targets that actually matched, and only for field-type
            // abilities. Its particles join the timer like the shockwave does.
            if (hit && _currentInfo.Param.ability_type == AbilityType.Field)
            {
                // パーティクルの演出
                var effectParticle = chara._effect.StartEffect("be_post_flash_a", true);
                _pauseUpdater.AddParticles(effectParticle);
            }

            _effectChara.RemoveAt(i);
        }
    }

    private enum State
    {
        Standby,
        PlateIn,
        Ability,
        AbilityNext,
        PlateOut,
        End,
    }
}
