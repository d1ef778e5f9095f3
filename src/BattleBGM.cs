/*
 * Holds the BGM ID and the main and boss loop names.
 */
using UnityEngine;

public struct BattleBGM
{
	public int _bgmID;
	public string _mainLoop;
	public string _bossLoop;
}
