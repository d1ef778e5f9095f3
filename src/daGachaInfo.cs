/*
 * Looks up gacha master entries by gacha id and lottery type; FindSSRCardListForBox returns card
 * list index 0 of the match, and a missing entry or an out-of-range index yields null.
 */
using UnityEngine;

public class daGachaInfo {
	
	public MstGachaInfo[]  gachainfo;
	
	public daGachaInfo() {
	}
	
	public MstGachaCardList FindSSRCardListForBox(int gachaID,GachaInfo.LotteryType type){
		return FindCardListForBoxByByIdx(gachaID,type,0);
	}
	//for　超激レア確定ボックスガチャ
	public MstGachaCardList FindCardListForBoxByByIdx(int gachaID,GachaInfo.LotteryType type,int idx){
		MstGachaInfo	info = FindMstGachaInfo(gachaID,type);
		if(info!=null && info.list!=null && 0<=idx && idx<info.list.Length){
			return	info.list[idx];
		}
		return	null;
	}
	
	public MstGachaInfo FindMstGachaInfo(int gachaID,GachaInfo.LotteryType type){
		MstGachaInfo	info = System.Array.Find(gachainfo,(p)=>p.gacha_id==gachaID && p.type==type);
		return	info;
	}
}
