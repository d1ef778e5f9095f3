/*
 * Runs a slot-style roulette that always comes to rest on a preselected random event. PlayEffect
 * spawns the view as a modal, stores the events and the chosen index, and stacks one panel per
 * event. OnReady starts a RollStep. Update ticks whichever step is current with the frame time,
 * and OnTouched forwards taps to that step. Each step's callback builds the next one (roll, then
 * decided, then end), so taps only choose when the highlight starts slowing down; _selectedIndex
 * alone decides where it stops.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GreatBattle
{
  public class RandomEventSlotView : EffectView
  {
    /// <summary>
    /// Base number of extra highlights after a stop. StopRoulette rounds it down to a multiple of 6
    /// before aligning it to the selected panel.
    /// </summary>
    [SerializeField]
    private int _rollCount = 30;
    /// <summary>
    /// If the highlight has advanced more than this many times with no tap, the roll stops itself
    /// as if tapped.
    /// </summary>
    [SerializeField]
    private int _autoStopRollCount = 50;
    /// <summary>
    /// Base multiplier on RollStep's 0.02 s interval between highlight moves.
    /// </summary>
    [SerializeField]
    private float _intervalOdds = 1f;
    /// <summary>
    /// Largest extra multiplier added while the roll speeds up at the start or slows down near the
    /// end.
    /// </summary>
    [SerializeField]
    private float _slowDownOdds = 3f;
    [SerializeField]
    private int _slowBeginCount = 10;
    [SerializeField]
    private int _slowFinishCount = 12;
    [SerializeField]
    private GameObject _panelRoot;
    [SerializeField]
    private Animation _animation;
    /// <summary>
    /// Panels in event order; panel i sits at local y = 100 * i.
    /// </summary>
    private List<GameObject> _panels = new List<GameObject>();
    private List<RandomEvent> _events;
    private int _selectedIndex;
    /// <summary>
    /// Total highlight moves so far; modulo the panel count, it gives the currently lit panel.
    /// </summary>
    private int _indicatedCount;
    /// <summary>
    /// int.MaxValue means no stop has been requested yet. After StopRoulette it counts down the
    /// moves left before EndRoulette.
    /// </summary>
    private int _remainingIndicateCount;
    private RandomEventSlotView.Step _currentStep;

    /// <summary>
    /// SetRandomEvent has to run before CreatePanels, because CreatePanels reads _events.
    /// </summary>
    public static UnityEngine.GameObject PlayEffect(List<RandomEvent> events, int selectedIndex, System.Action callback = null)
    {
      UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(ResourceManager.GetInstance().GetEffect(ResourceManager.Effect.RandomEventSlot));
      RandomEventSlotView componentInChildren = gameObject.GetComponentInChildren<RandomEventSlotView>();
      componentInChildren.root = gameObject;
      if (callback != null)
        componentInChildren.SetCalback(callback);
      ViewManager.GetInstance().AddModalView(gameObject);
      componentInChildren.SetRandomEvent(events, selectedIndex);
      componentInChildren.CreatePanels();
      return gameObject;
    }

    /// <summary>
    /// Only stores the values. The list is read by CreatePanels, and the index is read when
    /// stopping and ending.
    /// </summary>
    public void SetRandomEvent(List<RandomEvent> events, int selectedIndex)
    {
      this._events = events;
      this._selectedIndex = selectedIndex;
    }

    public void CreatePanels()
    {
      int count = this._events.Count;
      for (int index = 0; index < count; ++index)
      {
        GameObject panel = this.AddPanel(this._panelRoot, this._events[index]);
        panel.transform.localPosition = new UnityEngine.Vector3(0.0f, (float) (100 * index), 0.0f);
        this._panels.Add(panel);
      }
    }

    /// <summary>
    /// The panel shows the event text in the good or the bad style, depending on IsGoodEvent.
    /// </summary>
    public GameObject AddPanel(GameObject parent, RandomEvent randomEvent)
    {
      GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(ResourceManager.GetInstance().GetEffect(ResourceManager.Effect.RandomEventSlotPanel));
      gameObject.transform.parent = parent.transform;
      gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
      RandomEventSlotPanelView componentInChildren = gameObject.GetComponentInChildren<RandomEventSlotPanelView>();
      if (randomEvent.IsGoodEvent())
        componentInChildren.SetGoodText(randomEvent.GetText());
      else
        componentInChildren.SetBadText(randomEvent.GetText());
      return gameObject;
    }

    public void OnReady()
    {
      this.StartRoulette();
    }

    /// <summary>
    /// Ignored while no step is active, that is before OnReady and after End.
    /// </summary>
    public void OnTouched()
    {
      if (this._currentStep == null)
        return;
      this._currentStep.OnClicked();
    }

    /// <summary>
    /// Resets the counters to the not-stopped state and installs a RollStep, whose Tick calls the
    /// panel-changed callback once per interval.
    /// </summary>
    public void StartRoulette()
    {
      this._remainingIndicateCount = int.MaxValue;
      this._indicatedCount = 0;
      RandomEventSlotView.RollStep rollStep = new RandomEventSlotView.RollStep();
      rollStep.RegisterOnPanelChangedCallBack((System.Action) (() =>
      {
        // Turns off the currently lit panel first; the branches below then either light the next
        // panel or hand over to EndRoulette.
        int index1 = this._indicatedCount % this._panels.Count;
        this._panels[index1].GetComponentInChildren<RandomEventSlotPanelView>().HideSelectFrame();
        // Auto-stop. OnClicked runs the tap callback once only, and after that
        // _remainingIndicateCount is no longer the sentinel, so this branch cannot fire again.
        if (this._remainingIndicateCount == int.MaxValue && this._indicatedCount > this._autoStopRollCount)
        {
          rollStep.OnClicked();
        }
        else
        {
          if (this._remainingIndicateCount != int.MaxValue && this._remainingIndicateCount <= 0)
          {
            this.EndRoulette();
          }
          else
          {
            // Advances the highlight. Once a stop is pending, each move also uses up one of the
            // remaining moves.
            ++this._indicatedCount;
            if (this._remainingIndicateCount != int.MaxValue)
              --this._remainingIndicateCount;
            int index2 = this._indicatedCount % this._panels.Count;
            this._panels[index2].GetComponentInChildren<RandomEventSlotPanelView>().ShowSelectFrame();
            // The new interval is taken after this move's counter changes, so the slow-down
            // follows the updated counts.
            rollStep.SetIntervalOdds(this.GetIntervalOdds());
          }
        }
      }));
      rollStep.RegisterOnClickedCallback((System.Action) (() =>
      {
        this._animation.Stop();
        this._animation.PlayQueued("gbt_roulette_tap");
        this.StopRoulette();
      }));
      this._currentStep = (RandomEventSlotView.Step) rollStep;
    }

    /// <summary>
    /// Sets how many more moves land the highlight on _selectedIndex. Example with 6 panels: a roll
    /// count of 30 stays 30; with 37 moves done the lit panel is 37 % 6 = 1, so for selected index
    /// 4 the count becomes 30 + 3 = 33. After 33 moves the count is 70, and 70 % 6 = 4.
    /// </summary>
    public void StopRoulette()
    {
      this._remainingIndicateCount = this._rollCount;
      this._remainingIndicateCount -= this._remainingIndicateCount % 6;
      int num = this._indicatedCount % this._panels.Count;
      this._remainingIndicateCount += this._selectedIndex - num;
      // Keeps at least 6 moves, so a negative adjustment still leaves a visible run before the
      // end.
      while (this._remainingIndicateCount < 6)
        this._remainingIndicateCount += 6;
      ViewManager.GetInstance().PlayPlayerMotion(CharacterMotionManager.MotionName.RAISE_ITEM_END, null);
    }

    /// <summary>
    /// Returns the base odds plus a linear ramp. Example: odds 1, slow-down 3, slow-begin 10. At
    /// move 0 this gives 1 + 3 * 10 / 10 = 4, an interval of 0.08 s; at move 5 it gives 2.5. The
    /// second branch applies only after a stop, because until then the remaining count is
    /// int.MaxValue.
    /// </summary>
    public float GetIntervalOdds()
    {
      float intervalOdds = this._intervalOdds;
      if (this._indicatedCount < this._slowBeginCount)
        intervalOdds += this._slowDownOdds * (float) (this._slowBeginCount - this._indicatedCount) / (float) this._slowBeginCount;
      else if (this._remainingIndicateCount < this._slowFinishCount)
        intervalOdds += this._slowDownOdds * (float) (this._slowFinishCount - this._remainingIndicateCount) / (float) this._slowFinishCount;
      return intervalOdds;
    }

    /// <summary>
    /// Lights the selected panel and plays its decision effect. A DecidedStep then waits for the
    /// length of that effect; taps do nothing meanwhile, since no click callback is registered.
    /// </summary>
    public void EndRoulette()
    {
      this._panels[this._selectedIndex].GetComponentInChildren<RandomEventSlotPanelView>().ShowSelectFrame();
      RandomEventSlotPanelView panel = this._panels[this._selectedIndex].GetComponentInChildren<RandomEventSlotPanelView>();
      panel.ShowDecisionEffect();
      RandomEventSlotView.DecidedStep decidedStep = new RandomEventSlotView.DecidedStep();
      decidedStep.SetDuration(panel.GetDecisionEffectDuration());
      // The callback replaces _currentStep, so the DecidedStep is no longer ticked and this runs
      // only once.
      decidedStep.RegisterOnFinishedCallBack((System.Action) (() =>
      {
        this._animation.Stop();
        this._animation.PlayQueued("gbt_roulette_loop_01");
        foreach (GameObject panel1 in this._panels)
          panel1.GetComponentInChildren<RandomEventSlotPanelView>().PlayAnimation("gbt_rouletteelem_loop_01");
        this.EndDecisionEffect(panel);
      }));
      this._currentStep = (RandomEventSlotView.Step) decidedStep;
    }

    /// <summary>
    /// Waits for one tap to hide the decision effect and play the out animation.
    /// </summary>
    public void EndDecisionEffect(RandomEventSlotPanelView panel)
    {
      RandomEventSlotView.EndStep endStep = new RandomEventSlotView.EndStep();
      endStep.RegisterOnClickedCallback((System.Action) (() =>
      {
        panel.HideDecisionEffect();
        this.End();
      }));
      this._currentStep = (RandomEventSlotView.Step) endStep;
    }

    public void End()
    {
      // Clearing the step makes Update and OnTouched do nothing from now on.
      this._currentStep = (RandomEventSlotView.Step) null;
      this._animation.Stop();
      this._animation.PlayQueued("gbt_roulette_out");
    }

    private void Update()
    {
      if (this._currentStep == null)
        return;
      this._currentStep.Tick(UnityEngine.Time.deltaTime);
    }

    /// <summary>
    /// Base for the roulette phases. Tick and Init do nothing by default, and OnClicked runs the
    /// registered callback if there is one.
    /// </summary>
    private class Step
    {
      private System.Action _onClickedCallback;

      public virtual void Init()
      {
      }

      public virtual void Tick(float delta)
      {
      }

      public virtual void RegisterOnClickedCallback(System.Action callback)
      {
        this._onClickedCallback = callback;
      }

      public virtual void OnClicked()
      {
        if (this._onClickedCallback == null)
          return;
        this._onClickedCallback();
      }

      public virtual bool IsRollStep()
      {
        return false;
      }
    }

    private class PrepareStep : RandomEventSlotView.Step
    {
    }

    private class RollStep : RandomEventSlotView.Step
    {
      /// <summary>
      /// The effective wait between moves is _interval * _intervalOdds seconds.
      /// </summary>
      private float _interval = 0.02f;
      private float _intervalOdds = 1f;
      /// <summary>
      /// Starts at 0, so the first Tick fires at once.
      /// </summary>
      private float _remainingInterval;
      private System.Action _onPanelChanged;
      private bool _isTouched;

      public override void Tick(float delta)
      {
        // Once the time runs out, the next wait starts from the current odds before the callback
        // runs. Odds set by the callback therefore take effect one interval later.
        this._remainingInterval -= delta;
        if ((double) this._remainingInterval > 0.0)
          return;
        this._remainingInterval = this._interval * this._intervalOdds;
        if (this._onPanelChanged == null)
          return;
        this._onPanelChanged();
      }

      /// <summary>
      /// The first tap is the only one that counts, whether it comes from the user or from
      /// auto-stop.
      /// </summary>
      public override void OnClicked()
      {
        if (this._isTouched)
          return;
        this._isTouched = true;
        base.OnClicked();
      }

      public override bool IsRollStep()
      {
        return true;
      }

      public void RegisterOnPanelChangedCallBack(System.Action onPanelChanged)
      {
        this._onPanelChanged = onPanelChanged;
      }

      public void SetIntervalOdds(float odds)
      {
        this._intervalOdds = odds;
      }
    }

    private class DecidedStep : RandomEventSlotView.Step
    {
      private float _duration;
      private float _elaspedTime;
      private System.Action _onFinishedCallback;

      /// <summary>
      /// Fires the callback on each tick once the duration has passed. The callback here swaps out
      /// the step, which ends the repeats.
      /// </summary>
      public override void Tick(float delta)
      {
        this._elaspedTime += delta;
        if ((double) this._elaspedTime < (double) this._duration || this._onFinishedCallback == null)
          return;
        this._onFinishedCallback();
      }

      public void SetDuration(float duration)
      {
        this._duration = duration;
      }

      public void RegisterOnFinishedCallBack(System.Action onFinishedCallback)
      {
        this._onFinishedCallback = onFinishedCallback;
      }
    }

    private class EndStep : RandomEventSlotView.Step
    {
      private bool _isTouched;

      /// <summary>
      /// Lets the end callback run only once, however many taps arrive.
      /// </summary>
      public override void OnClicked()
      {
        if (this._isTouched)
          return;
        this._isTouched = true;
        base.OnClicked();
      }
    }
  }
}
