/*
 * Declares the shared base of the login bonus panels: a per-frame update called by the owner, and
 * a completion check.
 */
using UnityEngine;

//======================================================================
/// <summary>
/// ログインボーナス
/// </summary>
//======================================================================
public abstract class BasePanelLoginBonus : BaseObject
{
	public abstract void UpdateOutside();
	public abstract bool IsDone();
}
