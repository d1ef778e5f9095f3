// Stand-in for the ad / offer SDK (namespace NoahUnity): offline, it has no ID, no offer and no banner to show, and
// sends no callbacks.
using System;
using System.Collections;

namespace NoahUnity
{
	/// <summary>
	/// Marks the object that would receive the SDK's callbacks; the offline SDK sends none.
	/// </summary>
	public interface NoahHandlerInterface
	{
	}

	public class Noah
	{
		public enum ResultState
		{
			SUCCESS,
			PARAM_ERR,
			SERVER_ERR,
			REACH_LIMIT,
			NOT_POINT_USER,
			NOT_ENOUGH_POINT,
			BANNER_SIZE_NG,
			BANNER_NO_FILL,
			REVIEW_NG,
			REVIEW_NO_FILL,
			OFFER_LOAD_ERR,
			SHOP_LOAD_ERR,
		}

		public enum BannerSize
		{
			BannerSize_640x128,
			BannerSize_1024x64,
		}

		public enum BannerEffect
		{
			SlideDown,
		}

		public enum Orientation
		{
			PORTRAIT,
		}

		public static readonly Noah Instance = new Noah();

		public Action<Hashtable> widgetCallback;

		public static ResultState ConvertResultState(int result)
		{
			return (ResultState)result;
		}

		public void SetDebugMode(bool debug)
		{
		}

		/// <summary>
		/// No server answers, so the SDK stays without an ID.
		/// </summary>
		public void Connect(string consumerKey, string secretKey, string actionId, object arg1, object arg2)
		{
		}

		public void Suspend()
		{
		}

		public void Resume()
		{
		}

		public void Close()
		{
		}

		public string GetNoahID()
		{
			return null;
		}

		public void SetGUID(string guid, object arg = null)
		{
		}

		/// <summary>
		/// Offline there is no offer to show.
		/// </summary>
		public bool GetOfferFlag()
		{
			return false;
		}

		public void Offer(string guid, Orientation orientation, object arg)
		{
		}

		public void OfferFromBanner()
		{
		}

		public void WidgetView()
		{
		}

		public void SetBannerEffect(BannerEffect effect)
		{
		}

		public void GetBannerView(BannerSize size, int x, int y)
		{
		}

		public void CloseBanner()
		{
		}
	}

	/// <summary>
	/// The SDK's JSON reader: objects as Hashtable, arrays as ArrayList.
	/// </summary>
	public static class NewJSON
	{
		public static object JsonDecode(string json)
		{
			return Convert(MiniJSON.Json.Deserialize(json));
		}

		private static object Convert(object value)
		{
			IDictionary dict = value as IDictionary;
			if (dict != null) {
				Hashtable table = new Hashtable();
				foreach (DictionaryEntry entry in dict) {
					table[entry.Key] = Convert(entry.Value);
				}
				return table;
			}
			IList list = value as IList;
			if (list != null) {
				ArrayList array = new ArrayList();
				foreach (object item in list) {
					array.Add(Convert(item));
				}
				return array;
			}
			return value;
		}
	}
}
