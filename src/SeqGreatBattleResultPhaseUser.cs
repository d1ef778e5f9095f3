/*
 * Drives the user result screen through a state machine. It waits for reward assets, plays the
 * intro, counts up the battle level and then the step value with sounds and light effects, whites
 * out, shows up to five rewards with staggered delays, waits for a tap, plays the outro and calls
 * Finish on the model. Screen taps only set _isSkip, and each state reads that flag in its own
 * way. Update pumps the machine every frame, and each state's update calls SetNextState when its
 * wait is over.
 */
using System.Linq;
using UnityEngine;

public class SeqGreatBattleResultPhaseUser : SeqGreatBattleResultPhase
{
  [SerializeField]
  private GameObject _rootObject;
  [SerializeField]
  private Animation _mainAnimation;
  [SerializeField]
  private GameObject _nullReward;
  [SerializeField]
  private UILabel _battleLevelLabel;
  [SerializeField]
  private UILabel _disruptRateLabel;
  [SerializeField]
  private UISprite _difficultyRank;
  [SerializeField]
  private GameObject _battleLevelMax;
  [SerializeField]
  private GameObject _resultItemNone;
  [SerializeField]
  private UILabel _moneyLabel;
  [SerializeField]
  private UILabel _moneyTotalLabel;
  [SerializeField]
  private UILabel _gachaPointLabel;
  [SerializeField]
  private UILabel _gachaPointTotalLabel;
  private StateMachine<SeqGreatBattleResultPhaseUser.State> _stateMachine;
  private bool _isSkip;
  /// <summary>
  /// Shared countdown; each state that waits resets it on entry.
  /// </summary>
  private float _counter;
  private float _curLv;
  private float _tgtLv;
  /// <summary>
  /// Count rate per second, equal to the target, so a count-up takes about one second. Example:
  /// target 25 gains 25 per second.
  /// </summary>
  private float _addLv;
  private bool _isMax;
  private float _curStep;
  private float _tgtStep;
  private float _addStep;
  /// <summary>
  /// Together with _sePreTime, this limits the tick sound to changes of the integer value at most
  /// once per SE_COUNT_DELTA seconds of state-machine time.
  /// </summary>
  private int _sePreValue;
  private float _sePreTime;
  private GreatBattleResultItem[] _resultItem;
  /// <summary>
  /// Light spawned when a count reaches its target. Its Animation is polled, and once it stops, the
  /// follow-up glow appears.
  /// </summary>
  private GameObject _flyEffect;
  private Animation _flyAnim;
  /// <summary>
  /// Looping glow sound started after the level count; EnterWhiteOut stops it.
  /// </summary>
  private CriAtomPlayValue _seLoop;
  /// <summary>
  /// Never assigned here, so it holds 0 and UpdateIn moves on one frame after the animation stops.
  /// </summary>
  private readonly float WAIT_IN;
  private readonly float WAIT_WHITEOUT;
  private readonly float WAIT_WHITEIN;
  [SerializeField]
  private float _reward_delay = 0.2f;
  [SerializeField]
  private float _reward_delay_diff = 0.2f;
  /// <summary>
  /// Glow and whiteout effects, kept so that EnterWhiteIn can destroy them together.
  /// </summary>
  private System.Collections.Generic.List<GameObject> _effects = new System.Collections.Generic.List<GameObject>();
  private readonly float WAIT_COUNTLV = 3f;
  private readonly float WAIT_COUNTSTEP = 3f;
  private readonly float SE_COUNT_DELTA = 0.05f;

  public SeqGreatBattleResultPhaseUser()
  {
  }

  private void Start()
  {
    // Starts in Done and then jumps straight to LoadWait, which builds the reward slots.
    this._stateMachine = new StateMachine<SeqGreatBattleResultPhaseUser.State>(SeqGreatBattleResultPhaseUser.State.Done, "No Name");
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.LoadWait, new System.Action(this.EnterLoadWait), new System.Action(this.UpdateLoadWait), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.In, new System.Action(this.EnterIn), new System.Action(this.UpdateIn), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.CountUpLv, new System.Action(this.EnterCountUpLv), new System.Action(this.UpdateCountUpLv), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.CountUpStep, new System.Action(this.EnterCountUpStep), new System.Action(this.UpdateCountUpStep), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.WhiteOut, new System.Action(this.EnterWhiteOut), new System.Action(this.UpdateWhiteOut), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.WhiteIn, new System.Action(this.EnterWhiteIn), new System.Action(this.UpdateWhiteIn), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.TapWait, new System.Action(this.EnterTapWait), new System.Action(this.UpdateTapWait), (System.Action) null);
    this._stateMachine.Add(SeqGreatBattleResultPhaseUser.State.Out, new System.Action(this.EnterOut), new System.Action(this.UpdateOut), (System.Action) null);
    this._stateMachine.SetNextStateImmediate(SeqGreatBattleResultPhaseUser.State.LoadWait);
  }

  /// <summary>
  /// Runs once the reward assets have loaded. It zeroes the counting labels and fills in the static
  /// text. Example: difficulty 0 gives sprite gbt_text_rank_01, and "#,0" formats 12345 as 12,345.
  /// </summary>
  private void SetUp()
  {
    GreatBattle.Result.Data data = this.GetModel().GetData();
    PlayerInfo player = DataManager.user.player;
    this._battleLevelLabel.text = "0";
    this._disruptRateLabel.text = "0";
    this._difficultyRank.spriteName = "gbt_text_rank_" + (object) (data.preInfo.difficulty + 1).ToString("00");
    this._battleLevelMax.SetActive(false);
    this._moneyLabel.text = "+" + (object) data.gold;
    this._moneyTotalLabel.text = player.money.ToString("#,0") + "マネー";
    this._gachaPointLabel.text = "＋" + (object) data.point;
    this._gachaPointTotalLabel.text = player.gachaPt.ToString("#,0") + "pts";
  }

  private void Update()
  {
    this._stateMachine.Update();
  }

  private void EnterLoadWait()
  {
    GreatBattle.Result.Data data = this.GetModel().GetData();
    // At most 5 rewards are shown. Their slots are the children named 1..n under Null_n, for
    // example Null_3/1, Null_3/2 and Null_3/3.
    int length = System.Math.Min(data.greatbattle_reward.Length, 5);
    this._resultItem = new GreatBattleResultItem[length];
    if (length > 0)
    {
      Transform child = this._nullReward.transform.FindChild("Null_" + (object) length);
      for (int index = 0; index < length; ++index)
      {
        Transform transform = child.FindChild((index + 1).ToString());
        GreatBattleResultItem result = GreatBattleResultItem.Create(((Component) transform).gameObject);
        result.Initialize(data.greatbattle_reward[index]);
        this._resultItem[index] = result;
      }
    }
    // Keeps the screen hidden until every reward item reports it has loaded.
    this._rootObject.SetActive(false);
  }

  private void UpdateLoadWait()
  {
    // All returns true on an empty array, so a result with no rewards moves on immediately.
    if (!((System.Collections.Generic.IEnumerable<GreatBattleResultItem>) this._resultItem).All<GreatBattleResultItem>((System.Func<GreatBattleResultItem, bool>) (x => x.IsLoadDone())))
      return;
    this.SetUp();
    this._isSkip = false;
    this._rootObject.SetActive(true);
    this._stateMachine.SetNextStateImmediate();
  }

  private void EnterIn()
  {
    this._mainAnimation.Play("gbt_res_UserResult_in_2");
    this._counter = this.WAIT_IN;
  }

  private void UpdateIn()
  {
    if (this._mainAnimation.isPlaying)
      return;
    this._counter -= Time.deltaTime;
    if ((double) this._counter > 0.0)
      return;
    this._stateMachine.SetNextState();
  }

  private void EnterCountUpLv()
  {
    GreatBattle.Result.Data data = this.GetModel().GetData();
    PlayerInfo player = DataManager.user.player;
    GreatBattle.Result.PreInfo preInfo = this.GetModel().GetData().preInfo;
    GreatBattle.MasterData.Difficulty difficulty = DataManager.greatBattle.GetSetting(preInfo.greatbattle_id).difficulty_list[preInfo.difficulty];
    this._curLv = 0.0f;
    this._tgtLv = (float) data.battle_lv;
    this._addLv = (float) data.battle_lv;
    // Max is shown when the gained level reaches or passes the difficulty's battle_lv_max.
    this._isMax = difficulty.battle_lv_max <= data.battle_lv;
    this._counter = this.WAIT_COUNTLV;
    this._isSkip = false;
    this._sePreValue = 0;
    // Setting the time back by one delta lets the first tick sound play at state-machine time 0.
    this._sePreTime = -this.SE_COUNT_DELTA;
  }

  /// <summary>
  /// Runs in three phases: count to the target, then swap the light for a glow once its animation
  /// ends, then wait WAIT_COUNTLV seconds. A tap at any point shows the final value and moves on.
  /// </summary>
  private void UpdateCountUpLv()
  {
    if ((double) this._curLv < (double) this._tgtLv)
    {
      this._curLv += this._addLv * Time.deltaTime;
      if ((int) this._curLv != this._sePreValue && (double) this._sePreTime + (double) this.SE_COUNT_DELTA <= (double) this._stateMachine.Time)
      {
        this._sePreValue = (int) this._curLv;
        this._sePreTime = this._stateMachine.Time;
        Sound.SE.PlaySE("SE_GBT_RESULT_LVUP", (CriAtomPlaybackParameters) null);
      }
      // Overshoot from the frame step is clamped, so the label never passes the target.
      if ((double) this._curLv >= (double) this._tgtLv)
      {
        this._curLv = this._tgtLv;
        this._flyEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Effect_WC/Prefab/GreatBattle/gbt_res_light_a")) as GameObject;
        this._flyAnim = this._flyEffect.GetComponentInChildren<Animation>();
        this._battleLevelMax.SetActive(this._isMax);
        Sound.SE.PlaySE("SE_GBT_RESULT_SHINE_01", (CriAtomPlaybackParameters) null);
      }
      this._battleLevelLabel.text = ((int) this._curLv).ToString();
    }
    else if ((UnityEngine.Object) this._flyEffect != (UnityEngine.Object) null && !this._flyAnim.isPlaying)
    {
      // The glow prefab depends on the level: under 10 uses c, under 30 uses d, otherwise e.
      // Example: level 25 gives gbt_res_light_d.
      UnityEngine.Object.Destroy((UnityEngine.Object) this._flyEffect, 3f);
      this._flyEffect = (GameObject) null;
      string str = "gbt_res_light_e";
      if ((double) this._curLv < 10.0)
        str = "gbt_res_light_c";
      else if ((double) this._curLv < 30.0)
        str = "gbt_res_light_d";
      GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Effect_WC/Prefab/GreatBattle/" + str)) as GameObject;
      this._effects.Add(gameObject);
      this._seLoop = Sound.SE.PlaySE("SE_GBT_RESULT_SHINE_GROW", 1f, true);
    }
    else
    {
      this._counter -= Time.deltaTime;
      if ((double) this._counter <= 0.0)
        this._stateMachine.SetNextState();
    }
    // _isSkip is not cleared here. A tap that skips this count also skips the step count, and it
    // is then used up by the whiteout.
    if (this._isSkip)
    {
      this._battleLevelLabel.text = ((int) this._tgtLv).ToString();
      this._battleLevelMax.SetActive(this._isMax);
      this._stateMachine.SetNextState();
    }
  }

  private void EnterCountUpStep()
  {
    GreatBattle.Result.Data data = this.GetModel().GetData();
    PlayerInfo player = DataManager.user.player;
    this._curStep = 0.0f;
    this._tgtStep = (float) data.step;
    this._addStep = (float) data.step;
    this._counter = this.WAIT_COUNTSTEP;
    this._sePreValue = 0;
    // Starting at -1 lets the first tick sound play at once.
    this._sePreTime = -1f;
  }

  private void UpdateCountUpStep()
  {
    if ((double) this._curStep < (double) this._tgtStep)
    {
      this._curStep += this._addStep * Time.deltaTime;
      if ((int) this._curStep != this._sePreValue && (double) this._sePreTime + (double) this.SE_COUNT_DELTA <= (double) this._stateMachine.Time)
      {
        this._sePreValue = (int) this._curStep;
        this._sePreTime = this._stateMachine.Time;
        Sound.SE.PlaySE("SE_GBT_RESULT_LVUP", (CriAtomPlaybackParameters) null);
      }
      if ((double) this._curStep >= (double) this._tgtStep)
      {
        this._curStep = this._tgtStep;
        this._flyEffect = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Effect_WC/Prefab/GreatBattle/gbt_res_light_b")) as GameObject;
        this._flyAnim = this._flyEffect.GetComponentInChildren<Animation>();
        Sound.SE.PlaySE("SE_GBT_RESULT_SHINE_01", (CriAtomPlaybackParameters) null);
      }
      this._disruptRateLabel.text = ((int) this._curStep).ToString();
    }
    else if ((UnityEngine.Object) this._flyEffect != (UnityEngine.Object) null && !this._flyAnim.isPlaying)
    {
      UnityEngine.Object.Destroy((UnityEngine.Object) this._flyEffect, 3f);
      this._flyEffect = (GameObject) null;
      // Thresholds for the step value: under 33 uses c, under 66 uses d, otherwise e. Example: 50
      // gives gbt_res_light_d. No looping sound starts here.
      string str = "gbt_res_light_e";
      if ((double) this._curStep < 33.0)
        str = "gbt_res_light_c";
      else if ((double) this._curStep < 66.0)
        str = "gbt_res_light_d";
      GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Effect_WC/Prefab/GreatBattle/" + str)) as GameObject;
      this._effects.Add(gameObject);
    }
    else
    {
      this._counter -= Time.deltaTime;
      if ((double) this._counter <= 0.0)
        this._stateMachine.SetNextState();
    }
    if (this._isSkip)
    {
      this._disruptRateLabel.text = ((int) this._tgtStep).ToString();
      this._stateMachine.SetNextState();
    }
  }

  private void EnterWhiteOut()
  {
    this._mainAnimation.Play("gbt_res_UserResult_whiteout");
    if (this._seLoop != null)
    {
      this._seLoop.Stop();
      this._seLoop = (CriAtomPlayValue) null;
    }
    GameObject gameObject = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Effect_WC/Prefab/GreatBattle/gbt_res_whiteout_a")) as GameObject;
    this._effects.Add(gameObject);
    Sound.SE.PlaySE("SE_GBT_RESULT_WHITEOUT", (CriAtomPlaybackParameters) null);
    this._counter = this.WAIT_WHITEOUT;
  }

  private void UpdateWhiteOut()
  {
    // The countdown starts only after the whiteout animation has finished.
    if (!this._mainAnimation.isPlaying)
    {
      this._counter -= Time.deltaTime;
      if ((double) this._counter <= 0.0)
        this._stateMachine.SetNextState();
    }
    // A pending tap cuts the whiteout short and is cleared here, so it cannot also end the tap
    // wait.
    if (!this._isSkip)
      return;
    this._isSkip = false;
    this._stateMachine.SetNextState();
  }

  private void EnterWhiteIn()
  {
    // Removes every glow and whiteout effect gathered so far before the rewards are revealed.
    foreach (UnityEngine.Object effect in this._effects)
      UnityEngine.Object.Destroy(effect);
    this._effects.Clear();
    this._mainAnimation.Play("gbt_res_UserResult_whitein");
    for (int index = 0; index < this._resultItem.Length; ++index)
      this._resultItem[index].Show(this._reward_delay + (float) index * this._reward_delay_diff);
    // The "no rewards" indicator is shown only when no reward slots were built.
    this._resultItemNone.SetActive(this._resultItem.Length <= 0);
    this._counter = this.WAIT_WHITEIN;
  }

  private void UpdateWhiteIn()
  {
    if (this._mainAnimation.isPlaying)
      return;
    this._stateMachine.SetNextState();
  }

  /// <summary>
  /// Clears any earlier tap, so leaving this state needs a new one.
  /// </summary>
  private void EnterTapWait()
  {
    this._isSkip = false;
  }

  private void UpdateTapWait()
  {
    if (!this._isSkip)
      return;
    this._stateMachine.SetNextState();
  }

  private void EnterOut()
  {
    this._mainAnimation.Play("gbt_res_UserResult_out_2");
  }

  /// <summary>
  /// After the outro animation, moves the machine on and tells the model this phase is done.
  /// </summary>
  private void UpdateOut()
  {
    if (this._mainAnimation.isPlaying)
      return;
    this._stateMachine.SetNextState();
    this.GetModel().Finish();
  }

  /// <summary>
  /// Only raises the flag; the current state's update decides what a tap does.
  /// </summary>
  public override void OnScreenClicked()
  {
    this._isSkip = true;
  }

  private enum State
  {
    LoadWait,
    In,
    CountUpLv,
    CountUpStep,
    WhiteOut,
    WhiteIn,
    TapWait,
    Out,
    /// <summary>
    /// Initial state and the one entered after Out; no handlers are registered for it, so the
    /// machine stays idle there.
    /// </summary>
    Done,
  }
}
