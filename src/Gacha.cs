/*
 * Gacha modes, plus OBTAIN_TYPE values chosen as distinct powers of two.
 */
using UnityEngine;

public enum GACHAMODE
{
	NORMAL,
	STONE,
	PREMIUM,
	TUTORIAL_1,
	TUTORIAL_2,
	TUTORIAL_3,
};
 
public enum OBTAIN_TYPE {
	LOT_NORM = 1,
	LOT_STORY = 2,
	BOSS_BTL = 4,
	RAID = 8,
	EX_RAID = 16,
	EVENT = 32,
	TOWER = 64,
};
