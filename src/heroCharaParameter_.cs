/*
 * Flat hero record that ToObject copies field by field onto a heroCharaParameter, covering every
 * field declared here. Numbers, enums and strings are assigned directly. The two arrays are copied
 * into fresh arrays only when they have entries, so a null or empty source leaves the target's
 * existing array in place rather than clearing it.
 */
using UnityEngine;

public class heroCharaParameter_
{
    public int cid;     // キャラクターID
    public string name; // 名前
    public string name_kana; // 名前のかな
    public JobType job_type; // 職種
    public GenderType sex;           // 性別
    public int inihp;   //スタートの体力
    public int iniap;   // スタートの攻撃力
    public int maxhp;   //最大体力
    public int maxap;   //最大攻撃力
    public int weapon_type;    // 武器タイプ
    public float summon_time;  // 召喚にかかる時間
    public int summon_cost;    // 消費コスト
    public int[] ability_id;    //固有スキル技能 
	public potentialData[] potentialDataList;   //潜在能力のデータ
	public int main_weapon_id; //召喚時の主武器
    public int sub_weapon_id;      //クラス武器
    public int horse_id;           //送還後の馬
    public int motion_id;      //移動モーションのid
    public int rarity; //レア度
    public int cost; //召喚リング
    public int limit_break; //リミットブレイクレベル
    public int maxlv; //最大レベル
    public string illustrator; //イラスト
    public string voice_actor; //声優
    public string profile; //プロフィール
    public string title; //タイトル情報
    public string win_msg; //勝利メッセージ
    public string role_text; //役割
    public string birth; //誕生日
    public int sell_ring;           //幻晶環換算
    public int sell_item_val;       //売却概算値の設定値
    public MapConstants.AreaID area_id; //エリアID
    public int first_quest;         //最初のクエスト
    public int exp_type;            //成長タイプ

    public int role_id; //役割
    public int option_flag; //召喚キャラフラグ

    public int release_time;    //配信時間

    public int growth_id;   //成長テーブルID

    public int limithp;         // HP限界値
    public int limitap;         // 攻撃力限界値

    public int limit_break_bonus_hp;     //リミットブレイク時のHP上昇量
    public int limit_break_bonus_atk;     //リミットブレイク時のATK上昇量

    public int obtain_type;    // 入手手段

    //  ダミー情報値渡し用の関数
    public void ToObject(heroCharaParameter obj)
    {
        // cid is the key that daHero sorts heroinfo by and that get searches for.
        obj.cid = cid;
        obj.name = name;
        obj.name_kana = name_kana;
        obj.job_type = job_type;
        obj.sex = sex;
        obj.inihp = inihp;
        obj.iniap = iniap;
        obj.maxhp = maxhp;
        obj.maxap = maxap;
        obj.weapon_type = weapon_type;
        // A new int array is built, so later changes to the source ability_id do not reach the
        // target.
        if (ability_id != null && ability_id.Length > 0)
        {
            obj.ability_id = new int[ability_id.Length];
            for (int i = 0; i < ability_id.Length; ++i)
            {
                obj.ability_id[i] = ability_id[i];
            }
        }
        // A fresh array is allocated and each element is assigned as is; whether the entries
        // themselves end up shared depends on whether potentialData is a class or a struct.
        if(potentialDataList != null && potentialDataList.Length > 0)
        {
            obj.potentialDataList = new potentialData[potentialDataList.Length];
            for(int i = 0; i < potentialDataList.Length; ++i)
            {
                obj.potentialDataList[i] = potentialDataList[i];
            }
        }
        obj.summon_time = summon_time;
        obj.summon_cost = summon_cost;
        obj.main_weapon_id = main_weapon_id;
        obj.sub_weapon_id = sub_weapon_id;
        obj.horse_id = horse_id;
        obj.motion_id = motion_id;
        obj.rarity = rarity;
        obj.cost = cost;
        obj.limit_break = limit_break;
        obj.maxlv = maxlv;
        obj.illustrator = illustrator;
        obj.voice_actor = voice_actor;
        obj.profile = profile;
        obj.title = title;
        obj.win_msg = win_msg;
        obj.birth = birth;
        obj.role_text = role_text;
        obj.role_id = role_id;
        obj.option_flag = option_flag;
        obj.sell_ring = sell_ring;
        obj.sell_item_val = sell_item_val;
        // area_id is assigned as the MapConstants.AreaID enum value itself, with no conversion.
        obj.area_id = area_id;
        obj.exp_type = exp_type;
        obj.first_quest = first_quest;
        obj.release_time = release_time;
        obj.growth_id = growth_id;
        obj.limithp = limithp;
        obj.limitap = limitap;
        obj.limit_break_bonus_hp = limit_break_bonus_hp;
        obj.limit_break_bonus_atk = limit_break_bonus_atk;
        obj.obtain_type = obtain_type;
    }
}
