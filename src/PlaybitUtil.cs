/*
 * Handles a reward link that opened the Android app. CheckScheme reads the launching intent, saves
 * a matching URI in PlayerPrefs under the scheme key, and blanks the intent's action so later
 * calls skip it. CheckReward then takes the saved URI, sends the ID that follows the header to the
 * server, and shows a result dialog; closing that dialog deletes the key and passes the button
 * result to the caller. If CheckScheme has saved nothing, CheckReward goes straight to the error
 * dialog.
 */
using UnityEngine;

public class PlaybitUtil : MonoBehaviour {

	public static bool CheckScheme() {

		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");

		if (intent != null) {
			string act = intent.Call<string>("getAction");
			if (act == "android.intent.action.VIEW") {
				AndroidJavaObject uri = intent.Call<AndroidJavaObject>("getData");
				if (uri != null) {
					string scheme = uri.Call<string>("toString");
					if (scheme.Contains("playbit://")) {
						PlayerPrefs.SetString("PlaybitScheme", scheme);
						intent.Call<AndroidJavaObject>("setAction", new object[]{ string.Empty });
					}
				}
			}
		}

		// Returns true whenever a saved URI has not yet been deleted, including one kept from an
		// earlier launch, not only when this intent carried one.
		return PlayerPrefs.HasKey ("PlaybitScheme");
	}

	public static void CheckReward( System.Action<bool> callback ) {

		InfoWindow.InitParam iParam = new InfoWindow.InitParam ();
		{
			iParam.type = PanelCommonDialog.TitleType.TextOnly;
			iParam.title = "リワード情報の確認";
			iParam.message = "新しいリワード情報があります。\nデータを確認しています。しばらくお待ちください。";
		}
		InfoWindow.Show (iParam);

		string rewardError = "リワード情報が正しく取得できませんでした。\nもう一度試してみてください";

		string scheme = PlayerPrefs.GetString ("PlaybitScheme");

		string headerString = "worldchain.playbit://";
		if (!scheme.Contains (headerString)) {
			SequenceManager.ShowProgressIcon (false);
			showDialog (callback, rewardError);
			return;
		}
		// The reward ID is whatever follows the header's length; for example, the header followed
		// by 42 gives "42".
		string id = scheme.Substring (headerString.Length);

		// The reply arrives later through this lambda, so CheckReward returns at once while the
		// waiting window stays up, and the caller's callback runs only after the user closes the
		// result dialog.
		DataManager.accessor.checkPlaybitReward (( DP_RESULT res, string msg ) => {
			
			SequenceManager.ShowProgressIcon (false);
			if( res == DP_RESULT.OK ) {
				msg = "ポイント交換でアイテムを獲得しました。\nプレゼントボックスを確認してください";
			} else if ( res == DP_RESULT.ERR_PLAYBIT_ORDER_CANCEL ){
				msg = "ポイント交換はキャンセルされました";
			} else if ( res == DP_RESULT.ERR_PLAYBIT_ALREADY_RECEIVED ){
				msg = "すでにポイント交換済みです";
			} else {
				msg = rewardError;
			}
			showDialog(callback, msg);
			return;

		},id);
		return;
	}

	static void showDialog( System.Action<bool> callback, string msg ) {
		InfoWindow.InitParam iParam = new InfoWindow.InitParam ();
		{
			iParam.type = PanelCommonDialog.TitleType.TextOnly;
			iParam.title = "リワード情報の確認";
			iParam.message = msg;
			iParam.okButton = "OK";
			iParam.callback = (bool ret)=>{
				// The saved URI is removed whatever the outcome, so a retry needs a new link.
				PlayerPrefs.DeleteKey ("PlaybitScheme");
				callback.Invoke (ret);
				return;
			};
		}
		InfoWindow.Show (iParam);
	}
}
