/*
 * Holds character data from the server: CharaInfo for a unit and CharaGrowthInfo for a growth
 * entry. Each receives some values in raw public fields, and update() copies them into private
 * ParamS_int holders that code then uses through the upper-case properties. update() zeroes the
 * raw fields, so it moves the values only once. DeepCopy builds a separate CharaInfo from the
 * property values.
 */
using UnityEngine;

using System;
using static MemShuffle;

[System.Serializable]
public class CharaInfo
{
	public long idx;                     // キャラ固有ID
	[ObsoleteAttribute("直接使っちゃダメです", false)]public int id;                      // 個別キャラマスターテーブルのID
	[ObsoleteAttribute("直接使っちゃダメです", false)]public int hp;                      // HP
	[ObsoleteAttribute("直接使っちゃダメです", false)]public int atk;                     // ATK
	/// <summary>
	/// Unlike id, hp and atk, the level and the fields after it stay plain and are read directly.
	/// </summary>
	public int lv;                       // レベル
	public string degree = null;          // 限界突破度数
	public int[] ability_lv;             // 特性開放レベル
	public int mvpCount;                 // quest_mvp用クエストMVP回数 無ければ0
	public int discount_place;           // 割引のやつ
	public int exp;                      // exp 
	public int disp_exp;                      // disp_exp 
	public int next_exp;                      // next_exp
	public int rider_param;				// rider系キャラの能力値
	public int attacker_param;			// attacker系キャラの能力値
	public int shooter_param;			// shooter系キャラの能力値

	//戦闘マップでのみ利用(ステータス)　備考：直接変更することを防ぐためにprivateにしたよ☆
	private ParamS_int _Atk = new ParamS_int();
	private ParamS_int _Hp = new ParamS_int();
	private ParamS_int _ID = new ParamS_int();
	
	/// <summary>
	/// ATK
	/// </summary>
	/// <value>The ATK.</value>
	public int ATK
	{
		get	{ return _Atk.Value; }
		set { _Atk.Value = value; }
	}
	/// <summary>
	/// HP
	/// </summary>
	/// <value>The HP.</value>
	public int HP
	{
		get	{ return _Hp.Value; }
		set { _Hp.Value = value; }
	}

	/// <summary>
	/// Reads the holder filled by update() or DeepCopy, not the raw id field.
	/// </summary>
	public int ID
	{
		get	{ return _ID.Value; }
		set { _ID.Value = value; }
	}

	public CharaInfo DeepCopy() {
		CharaInfo tmpCopy = new CharaInfo();

		// それぞれの変数をコピーする
		tmpCopy.idx		= this.idx;
		
		// The copy gets ID, HP and ATK through the properties, so its raw id, hp and atk stay 0,
		// and update() on the copy does nothing.
		tmpCopy.ID		= this.ID;
		tmpCopy.HP		= this.HP;
		tmpCopy.ATK		= this.ATK;

		tmpCopy.lv		= this.lv;
		// degree is a string, so sharing the reference is enough.
		tmpCopy.degree	= this.degree;
		
		if (this.ability_lv != null) {
			// A new array lets the copy's ability levels change without touching the original; a
			// null array stays null.
			tmpCopy.ability_lv = new int[this.ability_lv.Length];
			for (int i = 0; i < this.ability_lv.Length; ++i) {
				tmpCopy.ability_lv[i] = this.ability_lv[i];
			}
		} else {
			tmpCopy.ability_lv = null;
		}
		
		tmpCopy.mvpCount= this.mvpCount;
		tmpCopy.discount_place = this.discount_place;
		tmpCopy.exp = this.exp;
		tmpCopy.disp_exp = this.disp_exp;
		tmpCopy.next_exp = this.next_exp;
		tmpCopy.rider_param = this.rider_param;
		tmpCopy.attacker_param = this.attacker_param;
		tmpCopy.shooter_param = this.shooter_param;

		return tmpCopy;
	}

	// 安全なメンバ変数代入
	public void update() {
		// リストチェック
		if(this.id==0) return;
		
		// UpdateListupするリスト読み込み
		int[] updateList = {
			this.id,
			this.hp,
			this.atk
		};
		
		// UpdateListupする際のリセットリスト書き込み
		int[] resetList = {
			this.id = 0,
			this.hp = 0,
			this.atk = 0
		};
		
		// Indexes follow updateList, so ATK takes index 2 and HP index 1, even though they are
		// assigned in a different order.
		ID = updateList[0];
		ATK = updateList[2];
		HP = updateList[1];
	}
	
	/// <summary>
	/// Gets the weapon.
	/// 装備している武器を返します
	/// </summary>
	/// <returns>The weapon.</returns>
	private WeaponInfo GetWeapon()
	{
		return null;
	}
	
	/// <summary>
	/// Gets the hero.
	/// </summary>
	/// <returns>The hero.</returns>
	private CardInfo GetHero()
	{
		return null;
	}
}

[System.Serializable]
public class CharaGrowthInfo {
	[Obsolete("直接使っちゃダメです", false)]
	public int cid;
	[Obsolete("直接使っちゃダメです", false)]
	public int ability_id;
	[Obsolete("直接使っちゃダメです", false)]
	public int param0;
	[Obsolete("直接使っちゃダメです", false)]
	public int param1;
	[Obsolete("直接使っちゃダメです", false)]
	public int lv;
	[Obsolete("直接使っちゃダメです", false)]
	public int type;
	
	//戦闘マップでのみ利用(ステータス)　備考：直接変更することを防ぐためにprivateにしたよ☆
	private ParamS_int _Cid = new ParamS_int();
	private ParamS_int _AbilityId = new ParamS_int();
	private ParamS_int _Param0 = new ParamS_int();
	private ParamS_int _Param1 = new ParamS_int();
	private ParamS_int _Lv = new ParamS_int();
	private ParamS_int _GrowthType = new ParamS_int();
	
	/// <summary>
	/// CID
	/// </summary>
	/// <value>CID</value>
	public int CID
	{
		get	{ return _Cid.Value; }
		set { _Cid.Value = value; }
	}
	/// <summary>
	/// abilityId
	/// </summary>
	/// <value>AbilityId</value>
	public int AbilityId
	{
		get	{ return _AbilityId.Value; }
		set { _AbilityId.Value = value; }
	}
	/// <summary>
	/// Param0
	/// </summary>
	/// <value>Param0</value>
	public int Param0
	{
		get	{ return _Param0.Value; }
		set { _Param0.Value = value; }
	}
	/// <summary>
	/// Param1
	/// </summary>
	/// <value>Param1</value>
	public int Param1
	{
		get	{ return _Param1.Value; }
		set { _Param1.Value = value; }
	}
	/// <summary>
	/// Lv
	/// </summary>
	/// <value>Lv</value>
	public int LV
	{
		get	{ return _Lv.Value; }
		set { _Lv.Value = value; }
	}
	/// <summary>
	/// GrowthType
	/// </summary>
	/// <value>GrowthType</value>
	public int GrowthType
	{
		get	{ return _GrowthType.Value; }
		set { _GrowthType.Value = value; }
	}
	
	// 安全なメンバ変数代入
	public void update() {
		// リストチェック
		if(this.cid==0) return;
		
		// UpdateListupするリスト読み込み
		int[] updateList = {
			this.cid,
			this.ability_id,
			this.param0,
			this.param1,
			this.lv,
			this.type
		};
		
		// UpdateListupする際のリセットリスト書き込み
		int[] resetList = {
			this.cid = 0,
			this.ability_id = 0,
			this.param0 = 0,
			this.param1 = 0,
			this.lv = 0,
			this.type = 0
		};
		
		// All raw fields were zeroed above, so only the first update() after the server fills cid
		// moves values. A cid of 0 leaves all six holders untouched.
		CID = updateList[0];
		AbilityId = updateList[1];
		Param0 = updateList[2];
		Param1 = updateList[3];
		LV = updateList[4];
		GrowthType = updateList[5];
	}
}
