using UnityEngine;


// プレゼントの情報
//
// プレゼント一覧画面で利用します.
public class PresentInfo :
	IBodyTargetData	// ボディで受け取れるようにする.
{
	public long	idx;          // PresentもらったよSettingで使用するユニークID
	public string	title;      // プレゼントのタイトル
	public string	text;       // プレゼントの本文
	public ItemDetail data;     // プレゼント種類毎の詳細情報
	public string	name;       // プレゼントのタイプ

	/// <summary>
	/// idx doubles as the unique key for the present list.
	/// </summary>
	public long _uniqueKey {
		get { return idx; }
	}
}
