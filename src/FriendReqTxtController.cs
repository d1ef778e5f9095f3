using UnityEngine;
using Utility;
using Effect;
using Network;

//-------------------------------------------------------------
// フレンド申請のモード
//-------------------------------------------------------------
public enum FRIENDREQ_MODE {
	ENCOUNT = 0,	//!< 出会ってから最初だけ
	SEARCH,			//!< 検索の結果から
	INVITE,			//!< 招待状から
}

//-------------------------------------------------------------
// フレンド申請結果
//-------------------------------------------------------------
public enum FRIEND_OPERATION {
	ACCEPT = 0,
	RELEASE,
	OFFER,
	REMOVE_OFFER,
}
