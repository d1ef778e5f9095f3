using UnityEngine;

// NGUIの埋め込みFontタグ
// 
// [?]色 [/-]色
//  ?の場合、直前の色を指定する
//  -の場合、ひとつ前の色を指定する
//  [ffffff]＝[?]、[-（or ?)]のイメージ
public class NGUIFontColorTag
{
	//魔女画像のDocになんちゃらカラーって書くようにしたので
	//魔女に描かれているはずの色。
	//できる限りちまちまソースコードに16進書き込んだりしないように
	//することを目的に作成

	public static string red       = "[DC143C]";
	/// <summary>
	/// These fields are static and not readonly, so any code can reassign the tags.
	/// </summary>
	public static string green     = "[32CD32]";
	public static string blue      = "[1E90FF]";

	public static string yellow    = "[DCA10C]";

}
