/*
 * Destroys a Unity object, or a component's whole GameObject, and nulls the caller's reference
 * through ref. It also re-wraps an NGUI label's text to its width using InsertNewline and
 * ReProcessText.
 */
using UnityEngine;

/**
*	ユーティリティ定義
*	staticで関数のみ定義。定数はつくらない
*/
public class WcUtil
{
	//================================================================================
	// Grobalなユーティリティ
	//================================================================================

	//
	// release loaded data
	//
	public static void SafeDestroy<T>( ref T obj ) where T: Object
	{
		//ローダー解放
		if( obj != null ){
			//オブジェクト削除
			UnityEngine.Object.Destroy( obj );
		}
		// The reference is cleared even after Destroy, since Destroy only removes the object at
		// the end of the frame.
		obj = null;
	}
	public static void SafeDestroyGameObject<T>( ref T obj ) where T: Component
	{
		//ローダー解放
		if( obj != null ){
			//オブジェクト削除
			UnityEngine.Object.Destroy( obj.gameObject );
		}
		obj = null;
	}

	//
	// TEXTを加工して再設定する
	//
	public static void ProcessText(UILabel label, string text)
	{
		label.text = text;
		int size = label.finalFontSize;
		// Characters per line: a width of 300 at font size 20 gives 15, and integer division drops
		// any remainder.
		int labelWidth = label.width / size;
		label.fontSize = size;

		label.text = text.InsertNewline(labelWidth);

		var processedText = label.processedText;
		processedText = processedText.ReProcessText();

		// If reprocessing changed the text, the label is widened by one font size before the
		// processed text is set.
		if(label.text != processedText )
		{
			label.width += label.finalFontSize;
			label.text = processedText;
		}
	}
}
