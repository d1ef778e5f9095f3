/*
 * Keeps one Noah connection alive for the whole app and turns the JSON strings passed to its On…
 * methods into result states. It connects on Start and again on resume and after a successful
 * delete, each time with the static consumer_key, secret_key and action_id. It closes the banner
 * and suspends when the app pauses, and suspends and closes when the object is destroyed. Most
 * callbacks decode the string with NewJSON.JsonDecode, read "result" and map it with
 * Noah.ConvertResultState. Only a few results lead to action: a successful connect syncs the
 * session user with Noah, and successful banner-click and widget-open results open the offer or
 * widget view.
 */
using UnityEngine;
using System.Collections;
using NoahUnity;

/// <summary>
/// Noahを初期化するクラス
/// </summary>
public class NoahHandler : MonoBehaviour, NoahUnity.NoahHandlerInterface
{
    #region ライフサイクルを管理するメソッドをオーバーライドしたメソッド

    /// <summary>
    /// DontDestroyOnLoad keeps this GameObject through scene loads, so OnDestroy, with its Suspend
    /// and Close, does not run merely because a new scene was loaded.
    /// </summary>
    public void Awake()
    {
        //破棄しない
        DontDestroyOnLoad(gameObject);
    }

	/// <summary>
	/// Static, so the flag can be set before the handler exists; Start pushes the stored value to
	/// the SDK before its first Connect.
	/// </summary>
	static private bool noahDebug = false;
	static public bool NoahDebug
	{
		set {
			noahDebug = value;
			// The setter forwards the value at once, but the getter only returns the last value
			// set here and never asks the SDK.
			NoahUnity.Noah.Instance.SetDebugMode(noahDebug);
		}
		get { return noahDebug; }
	}
	
	public void Start ()
    {
		// Debug mode is applied before Connect so that the connection is made with the chosen
		// mode.
		NoahUnity.Noah.Instance.SetDebugMode(noahDebug);
		NoahUnity.Noah.Instance.Connect(consumer_key, secret_key, action_id,null,null);
	}
	
    /// <summary>
    /// flag is true when the app goes to the background. The banner is closed before suspending. On
    /// return, Resume comes first, then a Connect with the same arguments as Start.
    /// </summary>
    public void OnApplicationPause(bool flag)
    {
        if (flag == true)
        {
            NoahUnity.Noah.Instance.CloseBanner();
            NoahUnity.Noah.Instance.Suspend();
        }
        else
        {
            NoahUnity.Noah.Instance.Resume();
			NoahUnity.Noah.Instance.Connect(consumer_key, secret_key, action_id,null,null);
        }
    }
    #endregion

    /// <summary>
    /// Same Suspend-then-Close order as the pause path, ending the session when this persistent
    /// object is finally destroyed.
    /// </summary>
    public void OnDestroy()
    {
        NoahUnity.Noah.Instance.Suspend();
        NoahUnity.Noah.Instance.Close();
    }

    #region メソッド、コールバック

    public void On15minutes()
    {
    }

    /// <summary>
    /// Decode pattern shared by the callbacks: a string that does not decode to a JSON object is
    /// ignored. A missing "result" key makes ToString throw on null, and a non-integer result makes
    /// int.Parse throw.
    /// </summary>
    public void OnCommit( string arg )
    {
		Hashtable json = NewJSON.JsonDecode( arg ) as Hashtable;
		if( json == null ) return;
		string result = json[ "result" ].ToString();
		string actionId = json[ "action_id" ].ToString();
		
		switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
				break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
				break;
        }
    }

    /// <summary>
    /// On SUCCESS with a session whose sid is not "INVALID", the Noah ID is sent to the game server
    /// when the session has none. The user's uid is then set as the Noah GUID, which happens on
    /// every successful connect, including reconnects after resume or delete.
    /// </summary>
    public void OnConnect( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
                break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
				// SessionUser メモリ上のユーザ情報を取得
				if ( DataManager.session.sid != "INVALID" )
				{
					// The test is only against null, so any stored noahID, even an empty one,
					// skips the send.
					if ( DataManager.session.noahID == null )
					{
					    //noah IDセット
						DataManager.accessor.sendNoahID(
							( DP_RESULT res_arg ) =>
							{
							},Noah.Instance.GetNoahID()
						);
					}
					//noah にユーザ情報セット
					Noah.Instance.SetGUID( DataManager.session.uid.ToString(), null );
				}
				break;
        }
    }

    /// <summary>
    /// Only SUCCESS acts. It reconnects with the same static arguments used by Start and on resume.
    /// </summary>
    public void OnDelete( string arg )
    {
		Hashtable json = NewJSON.JsonDecode( arg ) as Hashtable;
		if( json == null ) return;
		string result = json[ "result" ].ToString();

        switch( Noah.ConvertResultState( int.Parse( result ) ) )
        {
            case Noah.ResultState.PARAM_ERR:
				break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
				// セッションの切断になるので接続し直す
				Noah.Instance.Connect( consumer_key, secret_key, action_id , null, null );
				break;
        }
    }


    /// <summary>
    /// point is read before result is checked, so every payload here must carry a "point" key,
    /// failed results included, or ToString on null throws.
    /// </summary>
    public void OnGetPoint( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();
        string point = json["point"].ToString();
    

        switch( Noah.ConvertResultState( int.Parse( result ) ) )
        {
            case Noah.ResultState.PARAM_ERR:
				break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
				break;
        }
    }

    public void OnGUID( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
                break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
                break;
        }
    }

    public void OnPurchased( string arg )
    {
        Hashtable json = NewJSON.JsonDecode( arg ) as Hashtable;
        if( json == null ) return;
        string result = json[ "result" ].ToString();

        switch ( Noah.ConvertResultState( int.Parse( result ) ) )
        {
            case Noah.ResultState.PARAM_ERR:
				break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
				break;
        }
    }

    public void OnUsedPoint( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
                break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            // Point use adds two more states to the common ones; any state not listed falls out of
            // the switch with no effect.
            case Noah.ResultState.NOT_POINT_USER:
				break;
			case Noah.ResultState.NOT_ENOUGH_POINT:
				break;
            case Noah.ResultState.SUCCESS:
                break;
        }
    }

    /// <summary>
    /// Unlike the other callbacks, nothing is checked here. The decoded Hashtable, which may be
    /// null, goes straight to Noah.Instance.widgetCallback, and if no callback is set a warning is
    /// logged.
    /// </summary>
    public void OnWidget( string arg )
    {
        Hashtable json = NewJSON.JsonDecode( arg ) as Hashtable;

        if (Noah.Instance.widgetCallback != null)
        {
            Noah.Instance.widgetCallback(json);
        }
        else
        {
            Debug.LogWarning("Undefined widgetCallback");
        }
    }

    public void OnBannerView( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
                break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.BANNER_SIZE_NG:
                break;
            case Noah.ResultState.BANNER_NO_FILL:
                break;
            case Noah.ResultState.SUCCESS:
                break;
        }
    }


    public void OnReview( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
                break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.REVIEW_NG:
                break;
            case Noah.ResultState.REVIEW_NO_FILL:
                break;
            case Noah.ResultState.SUCCESS:
                break;
        }
    }

    public void OnRewardView( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();
        
        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.PARAM_ERR:
                break;
            case Noah.ResultState.SERVER_ERR:
                break;
            case Noah.ResultState.REACH_LIMIT:
                break;
            case Noah.ResultState.SUCCESS:
				break;
        }
    }

    public void OnOffer( string arg )
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        switch ( Noah.ConvertResultState( int.Parse(result) ) )
        {
            case Noah.ResultState.OFFER_LOAD_ERR: //Android Only
                break;
            case Noah.ResultState.SUCCESS:
				break;
        }
    }

    /// <summary>
    /// Only a SUCCESS result reaches OfferFromBanner; any other result returns silently.
    /// </summary>
    public void OnBannerClickOfferUnity(string arg)
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        if (Noah.ConvertResultState(int.Parse(result)) != Noah.ResultState.SUCCESS) return;

        Noah.Instance.OfferFromBanner();
    }

    /// <summary>
    /// Same gate as the banner click: WidgetView opens only on SUCCESS.
    /// </summary>
    public void OnWidgetOpenUnity(string arg)
    {
        Hashtable json = NewJSON.JsonDecode(arg) as Hashtable;
        if (json == null) return;
        string result = json["result"].ToString();

        if (Noah.ConvertResultState(int.Parse(result)) != Noah.ResultState.SUCCESS) return;

        Noah.Instance.WidgetView();
    }

    public void OnShop( string arg )
    {
        Hashtable json = NewJSON.JsonDecode( arg ) as Hashtable;
        if( json == null ) return;
        string result = json[ "result" ].ToString();

        switch( Noah.ConvertResultState( int.Parse( result ) ) )
        {
            case Noah.ResultState.SHOP_LOAD_ERR: //Android Only
				break;
            case Noah.ResultState.SUCCESS:
                break;
        }
    }

    #endregion

    #region NoahBannerWallListener

    public void NoahBannerWallViewControllerDidFnish(string arg)
    {
    }

    #endregion
    #region NoahOfferListener
	
    public void NoahOfferViewControllerDidDisappear(string arg)
    {
    }
	
    #endregion

	#region define
	//コンソール https://console.noahapp.com/
	
    public static string consumer_key = "YOUR_CONSUMER_KEY";
    /// <summary>
    /// Like consumer_key above, these are read at each Connect call, in Start, on resume and in
    /// OnDelete, so a change made before one of those calls is used by the next connect.
    /// </summary>
    public static string secret_key = "YOUR_SECRET_KEY";
    public static string action_id = "YOUR_ACTION_ID";
	#endregion
}
