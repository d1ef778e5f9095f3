/*
 * A plain holder of five integer arrays, with no logic of its own.
 */
using UnityEngine;

public class sellRingRate {
	public int[] chara;
	public int[] chara_rf;
	public int[] chara_lb;
	public int[] weapon_rf;
	public int[] weapon_ev;
}
