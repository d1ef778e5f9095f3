/*
 * Raw live character record; ToObject writes each of its nine fields through the target's wrapped
 * properties.
 */
using UnityEngine;

public class liveCharaParameter_
{
	public int cid;					// キャラクターID
	public string name;				// 名前
	public string name_real;		// 本名
	public GenderType sex;          // 性別
	public string illustrator;		// イラスト
	public string voice_actor;		// 声優
	public string profile;			// プロフィール
	public string win_msg;			// 勝利メッセージ
	public int chain_driver;		// リンクドライバキャラ

	//  ダミー情報値渡し用の関数
	public void ToObject( liveCharaParameter obj )
	{
		// cid is the key that daLive sorts and searches by.
		obj.cid = cid;
		obj.name = name;
		obj.name_real = name_real;
		obj.sex = sex;
		obj.illustrator	= illustrator;
		obj.voice_actor	= voice_actor;
		obj.profile = profile;
		obj.win_msg = win_msg;
		// chain_driver decides between IsMainChara for 0 and IsSubChara for 1 or more.
		obj.chain_driver = chain_driver;
	}
}
