/*
 * Carries id, flag and name, and ToObject copies all three onto a heroCharaLBObtain.
 */
using UnityEngine;

public class heroCharaLBObtain_
{
	public int id;
	public int flag;
	public string name;

	//  ダミー情報値渡し用の関数
	public void ToObject(heroCharaLBObtain obj)
	{
		obj.id = id;
		obj.flag = flag;
		obj.name = name;
	}
}
