/*
 * Shows how many gold, silver and wooden treasures the player has, in three labels.
 * UpdateTreasures recounts and plays a treasure effect over the label whose count changed. Counts
 * cached from the previous refresh are how a change is spotted. The registered callback runs when
 * that effect finishes, or at once when no count changed.
 */
using System;

using UnityEngine;

public class GreatBattleObtainedTreasuresView : BaseObject
{
  [SerializeField]
  private UILabel _goldTreasureAmount;
  [SerializeField]
  private UILabel _silverTreasureAmount;
  [SerializeField]
  private UILabel _woodenTreasureAmount;
  private GreatBattle.Player _player;
  private int _goldTreasureCache;
  private int _silverTreasureCache;
  private int _woodenTreasureCache;
  private Action _onEffectFinished;

  public void Initialize(GreatBattle.Player player)
  {
    this._player = player;
    // Refreshes without an effect, so the labels and caches are seeded and the first real update
    // compares against them.
    this.OnTreasureObtained(false);
  }

  /// <summary>
  /// Refreshes again on Start only if Initialize already supplied a player.
  /// </summary>
  private void Start()
  {
    if (this._player == null)
      return;
    this.OnTreasureObtained(false);
  }

  public void RegisterEffectFinishedCallback(Action onEffectFinished)
  {
    this._onEffectFinished = onEffectFinished;
  }

  public void UpdateTreasures()
  {
    this.OnTreasureObtained(true);
  }

  private void OnTreasureObtained(bool isChange)
  {
    // If any label is missing, nothing is counted and the caches stay as they were.
    if ((UnityEngine.Object) this._goldTreasureAmount == (UnityEngine.Object) null || (UnityEngine.Object) this._silverTreasureAmount == (UnityEngine.Object) null || (UnityEngine.Object) this._woodenTreasureAmount == (UnityEngine.Object) null)
      return;
    int num1 = 0;
    int num2 = 0;
    int num3 = 0;
    foreach (GreatBattle.Treasure obtainedTreasure in this._player.GetObtainedTreasures())
    {
      if (obtainedTreasure.IsGold())
        ++num1;
      if (obtainedTreasure.IsSilver())
        ++num2;
      if (obtainedTreasure.IsWooden())
        ++num3;
    }
    this._goldTreasureAmount.text = num1.ToString();
    this._silverTreasureAmount.text = num2.ToString();
    this._woodenTreasureAmount.text = num3.ToString();
    if (isChange)
    {
      // Only one effect plays per update, checked gold first, then silver, then wooden. Example:
      // gold 1→2 together with silver 0→1 shows the effect only on the gold label.
      if (this._goldTreasureCache != num1)
        this.ShowObtainEffect(this._goldTreasureAmount.cachedGameObject);
      else if (this._silverTreasureCache != num2)
        this.ShowObtainEffect(this._silverTreasureAmount.cachedGameObject);
      else if (this._woodenTreasureCache != num3)
        this.ShowObtainEffect(this._woodenTreasureAmount.cachedGameObject);
      else if (this._onEffectFinished != null)
        this._onEffectFinished();
    }
    // The caches are updated on every refresh, so the next update sees only changes made after
    // this one.
    this._goldTreasureCache = num1;
    this._silverTreasureCache = num2;
    this._woodenTreasureCache = num3;
  }

  private void ShowObtainEffect(GameObject parent)
  {
    GreatBattle.ChildEffectView.PlayEffect(GreatBattle.ResourceManager.Prefab.EffectTreasure, parent, (Action) (() =>
    {
      if (this._onEffectFinished == null)
        return;
      this._onEffectFinished();
    }), string.Empty);
  }
}
