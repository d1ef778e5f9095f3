/*
 * Flat reinforce record; ToObject copies all eight of its fields onto a heroCharaReinParam.
 */
using UnityEngine;

public class heroCharaReinParam_
{
    public int exp; // 経験値
    public int id; // キャラクターID
    public JobType jobtype; // 職種
    public string name; // 名前
	public string name_kana; // 名前のかな
	public string profile; //プロフィール
    public int rarity; //レア度
    public int sell_ring; //幻晶環換算

    //  ダミー情報値渡し用の関数
    public void ToObject(heroCharaReinParam obj)
    {
        obj.exp = exp;
        // id is the key that daHero sorts chararein by and that getReinforce searches for.
        obj.id = id;
        obj.jobtype = jobtype;
        obj.name = name;
		obj.name_kana = name_kana;
		obj.profile = profile;
        obj.rarity = rarity;
        obj.sell_ring = sell_ring;
    }
}
