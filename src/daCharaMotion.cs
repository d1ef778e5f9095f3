/*
 * Holds character motion sets and skill motion entries parsed from JSON arrays, and finds entries
 * by linear search. ToObjectChara and ToObjectSkill fill the arrays that Get and GetSkill read, so
 * they must run first.
 */
using UnityEngine;
using MiniJSON;


/// <summary>
/// キャラクタ用モーションリストクラス
/// </summary>
public class CharaMotionList
{
	public int	_motionID;

	public string _charaType;
	public string _boneType;

	public string _wait;
	public string _waitWarn;
	public string _walk;
	public string _walkWarn;
	public string _atk;
	public string _shot;
	public string _guard;
	public string _stun;
	public string _collision;
	public string _dmg_s;
	public string _dmg_m;
	public string _dmg_l;
	public string _death;

	public string _win_male;
	public string _win_female;

	public string _ex1;
	public string _ex2;
	public string _ex3;
	public string _ex4;
	public string _ex5;

	public string _appear;
	public string _boss_appear;

    public string _blow_away;                   // 吹き飛ばされ
    public string _rise;                        // 起き上がり
    public string _fall;                        // 倒れ
    public string _knockout;                    // ダウンループ
}

public class SkillMotionList
{
	public int	id;
	public int		type;

	public string	name;

	public JobType		job_type;
	public WeaponType	weapon_type;

	public string[]	motion;

	public string[]	effect;
	public float[]	effect_time;

	public string	charge_effect;
	public string	bullet_effect;

	public string[]	logic_effect;
}


/// <summary>
/// キャラクタモーションパラメーターデータ
/// </summary>
public class daCharaMotion
{
	public CharaMotionList[]	charaMotion;
	public SkillMotionList[]	skillMotion;


	/// <summary>
	/// JSONから抜き出したデータをObject（このクラス）に変換
	/// </summary>
	public void ToObjectChara(object data)
	{
		charaMotion = Json.ToObjectArray<CharaMotionList[]>(data);
	}

	/// <summary>
	/// ミニJSONから抜き出したデータをObject（このクラス）に変換
	/// </summary>
	public void ToObjectSkill(object data)
	{
		skillMotion = Json.ToObjectArray<SkillMotionList[]>(data);
	}

	/// <summary>
	/// モーションIDに合致したデータ
	/// </summary>
	public CharaMotionList Get(int motionID)
	{
		// Returns the first entry whose _motionID matches, or null when none does.
		foreach(CharaMotionList chara in charaMotion)
		{
			if (chara._motionID == motionID)
				return chara;
		}

		return null;
	}

	/// <summary>
	/// モーションIDから抜き出したデータ
	/// </summary>
	public SkillMotionList GetSkill(int motionID, JobType job, WeaponType weapon)
	{
		// The id must match exactly. In an entry, JobType.All accepts any job and WeaponType.None
		// accepts any weapon. The first entry in array order that passes wins, so an entry for a
		// specific job placed after a wildcard entry with the same id is never returned.
		foreach(SkillMotionList chara in skillMotion)
		{
			if(chara.id == motionID) {

				if(chara.job_type == JobType.All || chara.job_type == job)
				{
					if(chara.weapon_type == WeaponType.None || chara.weapon_type == weapon)
					{
						return chara;
					}
				}
			}
		}

		return null;
	}




}
