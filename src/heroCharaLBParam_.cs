/*
 * Flat limit-break record; ToObject copies each of its ten fields one to one onto a
 * heroCharaLBParam.
 */
using UnityEngine;

public class heroCharaLBParam_
{
	public int id; // キャラクターID
	public JobType jobtype; // 職種
	public string name; // 名前
	public string name_kana; // 名前のかな
	public string profile; //プロフィール
	public int rarity; //レア度
	public int sell_ring; //幻晶環換算
	public int target_area; // 指定箇所フィルタリング
	public int target_obtain_type; // 指定入手方法フィルタリング
	public int target_cid_list; // 指定キャラIDフィルター

	//  ダミー情報値渡し用の関数
	public void ToObject(heroCharaLBParam obj)
	{
		// id is the key that daHero sorts charalb by and that getLimitBreak searches for.
		obj.id = id;
		obj.jobtype = jobtype;
		obj.name = name;
		obj.name_kana = name_kana;
		obj.profile = profile;
		obj.rarity = rarity;
		obj.sell_ring = sell_ring;
		obj.target_area = target_area;
		obj.target_obtain_type = target_obtain_type;
		obj.target_cid_list = target_cid_list;
	}
}
