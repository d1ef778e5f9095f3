/*
 * Shows one obtained treasure as wooden, silver or gold. Each Set* call turns on one of three tier
 * objects and turns the other two off, so the last call made decides the look. Activate shows the
 * whole object, and Initialize stores a start and an end position.
 */
using UnityEngine;

public class GreatBattleObtainedTreasureView : BaseObject
{
  private GreatBattle.Treasure.Data _data;
  [SerializeField]
  private GameObject _wooden;
  [SerializeField]
  private GameObject _silver;
  [SerializeField]
  private GameObject _gold;
  private Vector2 _from;
  private Vector2 _to;

  public void Initialize(Vector2 from, Vector2 to)
  {
    this._from = from;
    this._to = to;
  }

  public void Activate()
  {
    this.gameObject.SetActive(true);
  }

  public void SetWooden()
  {
    this._wooden.SetActive(true);
    this._silver.SetActive(false);
    this._gold.SetActive(false);
  }

  public void SetSilver()
  {
    this._wooden.SetActive(false);
    this._silver.SetActive(true);
    this._gold.SetActive(false);
  }

  public void SetGold()
  {
    this._wooden.SetActive(false);
    this._silver.SetActive(false);
    this._gold.SetActive(true);
  }
}
