/*
 * Picks a random line for a character from the comment master by comment type and, for some types,
 * by an exact param value. Each Find call clears and refills one shared list and returns that same
 * list, so a result is only good until the next Find call. Callers that merge several types first
 * copy each result into a second shared list. FindRandomCommentInfo then picks one entry, or
 * returns a fixed greeting when nothing matched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// LIVEコメントマスター情報
/// </summary>
public class MstLiveCommentInfo
{
	/// <summary>
	/// キャラID
	/// </summary>
	public int cid;

	/// <summary>
	/// メッセージ
	/// </summary>
	public string message;

	/// <summary>
	/// パラメータ
	/// </summary>
	public int param;

	/// <summary>
	/// コメント種別
	/// </summary>
	public LiveCommentType type;

	/// <summary>
	/// ボイスファイル名
	/// </summary>
	public string voice;
}

/// <summary>
/// LIVEコメントマスター
/// </summary>
public class daLiveComment
{
	private enum AdditionalComment
	{
		None = 0,
		Search,					// 探索時メッセージ
	}

	/// <summary>
	/// Set only by SetLiveCharaComment, which stores the given array reference; while it is null
	/// every lookup finds nothing and the fixed greeting is returned.
	/// </summary>
	private MstLiveCommentInfo[] livecharacomment;

	/// <summary>
	/// ゲーム中リアクションのランダム表示用リスト
	/// </summary>
	private List<MstLiveCommentInfo> _tmpRandomMsgList = new List<MstLiveCommentInfo>();
	/// <summary>
	/// Collects the merged candidates for GetRandomHome and GetRandomSearch; each of those calls
	/// clears it first.
	/// </summary>
	private List<MstLiveCommentInfo> _tmpRandomMsgListBig = new List<MstLiveCommentInfo>();


	/// <summary>
	/// ゲーム中リアクションテーブルをリストに反映
	/// </summary>
	public void SetLiveCharaComment( MstLiveCommentInfo[] arr )
	{
		livecharacomment = arr;
	}

	/// <summary>
	/// ホームコメントをランダムに取得
	/// </summary>
	public DispLiveComment GetRandomHome( int cid, int friendshipLV, int invitePlaceID )
	{
		_tmpRandomMsgListBig.Clear();

		// 通常のものを取得
		List<MstLiveCommentInfo> normalCommentList = FindCommentInfoList( cid, LiveCommentType.Normal );
		// AddRange copies the entries out before the next Find call clears the shared list that
		// normalCommentList points to.
		_tmpRandomMsgListBig.AddRange( normalCommentList );

		// 絆レベルによるメッセージを取得
		if( friendshipLV >= 1 )
		{
			// param must equal friendshipLV exactly, so level 3 adds only the comments tagged 3,
			// not those for levels 1 and 2.
			List<MstLiveCommentInfo> friendshipCommentList = FindCommentInfoList( cid, LiveCommentType.Friendship, friendshipLV );
			_tmpRandomMsgListBig.AddRange( friendshipCommentList );
		}

		// メッセージをランダムに選択
		return FindRandomCommentInfo( _tmpRandomMsgListBig );
	}

	/// <summary>
	/// 探索メッセージをランダムに取得
	/// </summary>
	public DispLiveComment GetRandomSearch( int cid, int friendshipLV, int invitePlaceID )
	{
		_tmpRandomMsgListBig.Clear();

		// 通常のものを取得
		List<MstLiveCommentInfo> normalCommentList = FindCommentInfoList( cid, LiveCommentType.Normal );
		_tmpRandomMsgListBig.AddRange( normalCommentList );

		// 絆レベルによるメッセージを取得
		if( friendshipLV >= 1 )
		{
			List<MstLiveCommentInfo> friendshipCommentList = FindCommentInfoList( cid, LiveCommentType.Friendship, friendshipLV );
			_tmpRandomMsgListBig.AddRange( friendshipCommentList );
		}

		// 探索時の専用メッセージを取得
		List<MstLiveCommentInfo> addCommentList = FindCommentInfoList( cid, LiveCommentType.Search );
		// Search comments join the normal and friendship ones, so every entry in the merged list
		// has an equal chance of being picked.
		_tmpRandomMsgListBig.AddRange( addCommentList );

		// メッセージをランダムに選択
		return FindRandomCommentInfo( _tmpRandomMsgListBig );
	}

	//	Comment「再会」.
	public DispLiveComment GetMeets( int cid )
	{
		// メッセージを取得
		List<MstLiveCommentInfo> commentList = FindCommentInfoList(cid, LiveCommentType.Meet);

		// メッセージをランダムに選択
		return FindRandomCommentInfo( commentList );
	}

	//	Comment「リザルト」.
	public DispLiveComment GetResult( int cid )
	{
		// メッセージを取得
		List<MstLiveCommentInfo> commentList = FindCommentInfoList( cid, LiveCommentType.LiveResult );

		// メッセージをランダムに選択
		return FindRandomCommentInfo( commentList );
	}

	//	Comment「絆レベルアップ」.
	public DispLiveComment GetLVUP( int cid, int friendshipLV )
	{
		// メッセージを取得
		List<MstLiveCommentInfo> commentList = FindCommentInfoList( cid, LiveCommentType.LVUP, friendshipLV );

		// メッセージをランダムに選択
		return FindRandomCommentInfo( commentList );
	}

	//	Comment「勝利時」.
	public DispLiveComment GetWin( int cid )
	{
		// メッセージを取得
		List<MstLiveCommentInfo> commentList = FindCommentInfoList( cid, LiveCommentType.Win );

		// メッセージをランダムに選択
		return FindRandomCommentInfo( commentList );
	}

	/// <summary>
	/// リストの中からランダムに１つメッセージを取得
	/// </summary>
	/// <returns>ランダムメッセージ</returns>
	private DispLiveComment FindRandomCommentInfo( List<MstLiveCommentInfo> list )
	{
		// retVoice stays null when the list is empty, so the fallback greeting carries no voice
		// file.
		string retMsg = null;
		string retVoice = null;

		// メッセージをランダムに選択
		if( list.Count >= 1 )
		{
			// １つランダムに選ぶ
			int index = UnityEngine.Random.Range(0, list.Count);

			// メッセージを選択
			MstLiveCommentInfo resData = list[index];
			// Random.Range with int bounds excludes the maximum, so index runs from 0 to Count -
			// 1; with three entries it is 0, 1 or 2.
			retMsg = resData.message;
			retVoice = resData.voice;
		} else {
			// 万が一取得できなかったとき用に定数用意
			retMsg = "こんにちは";
		}

		// リアクション種別はデフォルトの吹き出し、取得してきた情報を詰めて返す
		DispLiveComment msgInfo = new DispLiveComment();
		msgInfo._msg = retMsg;
		// The bubble type is always Simple, whatever comment type was requested.
		msgInfo._type = DispLiveComment.Type.Simple;
		msgInfo._voiceFile = retVoice;
		return msgInfo;
	}
	/// <summary>
	/// メッセージリストから条件に合うものをリストに積む
	/// </summary>
	/// <param name="cid">キャラID</param>
	/// <param name="type">コメント種別</param>
	/// <returns>リスト</returns>
	private List<MstLiveCommentInfo> FindCommentInfoList( int cid, LiveCommentType type )
	{
		// リストを初期化
		_tmpRandomMsgList.Clear();

		if( livecharacomment == null )
		{
			return _tmpRandomMsgList;
		}

		// 指定条件のデータをリストに積む
		foreach( MstLiveCommentInfo live_commentinfo in livecharacomment )
		{
			// cid and type must both match; param is ignored in this overload.
			if( live_commentinfo.cid == cid && live_commentinfo.type == type )
			{
				_tmpRandomMsgList.Add( live_commentinfo );
			}
		}

		return _tmpRandomMsgList;
	}

	/// <summary>
	/// メッセージリストから条件に合うものをリストに積む
	/// </summary>
	/// <param name="cid">キャラID</param>
	/// <param name="type">コメント種別</param>
	/// <param name="param">コメント条件</param>
	/// <returns>リスト</returns>
	private List<MstLiveCommentInfo> FindCommentInfoList( int cid, LiveCommentType type, int param )
	{
		// リストを初期化
		_tmpRandomMsgList.Clear();

		if( livecharacomment == null )
		{
			return _tmpRandomMsgList;
		}

		// 指定条件のデータをリストに積む
		foreach( MstLiveCommentInfo live_commentinfo in livecharacomment )
		{
			// Exact param match, used for friendship-level and level-up comments.
			if( live_commentinfo.cid == cid && live_commentinfo.type == type && live_commentinfo.param == param )
			{
				_tmpRandomMsgList.Add( live_commentinfo );
			}
		}

		return _tmpRandomMsgList;
	}
}
