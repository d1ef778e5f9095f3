using UnityEngine;
using System.Diagnostics;

/// <summary>
/// FOXサポートクラス
/// </summary>
public class FoxSupport
{
	/// <summary>
	/// These strings are sent as event names, so changing one changes how the event is reported.
	/// </summary>
	private static string EventGameStart			= "GameStart";              // ゲームスタート
	private static string EventTutorialClear		= "TutorialClear";          // チュートリアルクリア
	private static string EventPurchaseStone		= "PurchaseStone";          // 課金ガチャ
    /// <summary>
    /// These values are passed as-is as sendLtv conversion IDs.
    /// </summary>
    private enum FoxCVID
    {
        TutorialClear		= 8178,
        PurchaseStone		= 8179
    }

	/// <summary>
	/// 起動報告
	/// </summary>
	[Conditional( "_USE_FOX_" )]
	public static void Start()
	{
        // Calls to these methods, including evaluation of their arguments, are removed when
        // _USE_FOX_ is not defined.
        FoxPlugin.sendStartSession();	// アプリケーション起動を記録
        FoxPlugin.sendConversion("default");	// MMPの「case:起動」レポート
    }



	/// <summary>
	/// 一時停止報告
	/// </summary>
	/// <param name="pause"></param>
	[Conditional( "_USE_FOX_" )]
	public static void OnPause( bool pause )
	{
        // Pausing ends the session and resuming starts a new one.
        if (pause)
        {
			FoxPlugin.sendEndSession();		// アプリケーション停止を記録
		}
		else
        {
			FoxPlugin.sendStartSession();   // アプリケーション起動を記録
		}
	}



	/// <summary>
	/// チュートリアルクリア報告
	/// </summary>
	[Conditional( "_USE_FOX_" )]
	public static void TutorialClear()
	{

		// The session uid is sent as the user identifier.
		FoxPlugin.sendLtv((int)FoxCVID.TutorialClear, DataManager.session.uid.ToString());      // Unique User ID. 例  UserId=aaabc1234(ユニークIDであれば長さは問わず)
        FoxPlugin.sendEvent(EventTutorialClear, null, null, 0);                   // 任意のイベント名(100文字まで)

    }



	/// <summary>
	/// 課金報告
	/// $はくっついているので除く
	/// </summary>
	[Conditional( "_USE_FOX_" )]
	public static void PurchaseStone( int type, string price )
	{
		// レポート直前に正規表現で変換
		System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex( "[^0-9]" );
		// Every non-digit is removed, including any decimal point. "$1.99" becomes "199" and
		// "¥120" becomes "120".
		price = regex.Replace(price, string.Empty);

		// FOX
		FoxPlugin.addParameter("_sku", type.ToString());    //商品    
        FoxPlugin.addParameter("_price", price);           //お値段

		FoxPlugin.sendLtv((int)FoxCVID.PurchaseStone, DataManager.session.uid.ToString());      // Unique User ID. 例  UserId=aaabc1234(ユニークIDであれば長さは問わず)



        double price_temp = 0;
        // If parsing fails, price_temp stays 0. For example, a price with no digits becomes "" and
        // reports 0.
        double.TryParse( price, out price_temp );


        FoxPlugin.sendEventPurchase( EventPurchaseStone,
                                      null,         // Transaction ID
                                      null,         // Affiliation
                                      null,         // Item Name
                                      type.ToString(),// Item SKU
                                      null,         // Item Category
                                      price_temp,   // ItemPrice
                                      1,            // Quantity
                                      null );       // Currency

	}

}
