using System;
using System.Text;

using UnityEngine;


public class ATOMUtil : MonoBehaviour
{
	public static bool CheckScheme()
	{
		#if UNITY_ANDROID && !UNITY_EDITOR
		AndroidJavaClass jcUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jCurrentActivity = jcUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject jIntent = jCurrentActivity.Call<AndroidJavaObject>("getIntent");
		if (jIntent != null)
		{
			string strAction = jIntent.Call<String>("getAction");
			if( strAction == "android.intent.action.VIEW"){	
				AndroidJavaObject jData = jIntent.Call<AndroidJavaObject>("getData");
				if( jData != null)
				{
					string data = jData.Call<String>("toString");
					if( data.Contains("atom://"))
					{
						PlayerPrefs.SetString("AtomScheme", data);
						jIntent.Call<AndroidJavaObject>("setAction", string.Empty);
					}
				}
			}
		}
		#endif
		return PlayerPrefs.HasKey("AtomScheme");
	}

	public static void CheckReward(Action<bool> callback)
	{
		InfoWindow.Show(new InfoWindow.InitParam { type = PanelCommonDialog.TitleType.TextOnly,
			title = "リワード情報の確認", 
			message = "新しいリワード情報があります。\nデータを確認しています。しばらくお待ちください。"});
		
		string rewardError = "リワード情報が正しく取得できませんでした。\nもう一度試してみてください";
		
		string atomurl = PlayerPrefs.GetString("AtomScheme");
		string pre = "worldchain.atom://";
		if( !atomurl.Contains( pre ) )
		{
			SequenceManager.ShowProgressIcon(false);
			showDialog(callback, rewardError);
			return;
		}
		string hash = atomurl.Substring(pre.Length);
		DataManager.accessor.checkATOMReward(
			delegate(DP_RESULT res, string msg)
			{
				SequenceManager.ShowProgressIcon(false);
				if( res != DP_RESULT.OK || msg == null){
					msg = rewardError;
				}
				showDialog(callback, msg);
			}
		, hash);
	}

	static private void showDialog(Action<bool> callback, string msg)
	{
		InfoWindow.Show (new InfoWindow.InitParam {type = PanelCommonDialog.TitleType.TextOnly,
			title = "リワード情報の確認",
			message = msg, 
			okButton = "OK", 
			callback = delegate(bool ret) {
				PlayerPrefs.DeleteKey("AtomScheme");
				callback(ret);
			}
		});
	}
}
