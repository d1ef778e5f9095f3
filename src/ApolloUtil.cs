using System.Collections.Generic;

using UnityEngine;
using NoahUnity;

public class ApolloUtil
{
	// プラットフォームID
	public static int PlatformID { get { return 2; } }
	// NoahID
	public static string NoahID { get {
			string id = Noah.Instance.GetNoahID();
			// Falls back to "0" when the SDK has no ID yet, so callers never receive null.
			return ( id == null ? "0": id); }
	}
	public static int DeviceID
	{
		get {
			// Maps iOS model identifiers to this numeric device ID. Hardware variants of one model
			// share an ID, and iPad mini (15) sits between iPad 3 (14) and iPad 4 (16).
			switch (UnityEngine.SystemInfo.deviceModel)
			{
			case "iPhone1,1": return 1; /* iPhone  */
			case "iPhone1,2": return 2; /* iPhone 3G  */
			case "iPhone2,1": return 3; /* iPhone 3GS  */
			case "iPhone3,1": return 4; /* iPhone 4 GSM  */
			case "iPhone3,3": return 4; /* iPhone 4 CDMA  */
			case "iPhone4,1": return 5; /* iPhone 4S  */
			case "iPhone5,1": return 6; /* iPhone 5  */
			case "iPhone5,2": return 6; /* iPhone 5  */
				
			case "iPod1,1": return 7; /* iPod touch (1 Gen) */
			case "iPod2,1": return 8; /* iPod touch (2 Gen) */
			case "iPod3,1": return 9; /* iPod touch (3 Gen) */
			case "iPod4,1": return 10; /* iPod touch (4 Gen) */
			case "iPod5,1": return 11; /* iPod touch (5 Gen) */
				
			case "iPad1,1": return 12; /* iPad  */
			case "iPad2,1": return 13; /* iPad 2 Wifi  */
			case "iPad2,2": return 13; /* iPad 2 GSM  */
			case "iPad2,3": return 13; /* iPad 2 CDMA  */
			case "iPad2,4": return 13; /* iPad 2 (WiFi rev)  */
			case "iPad2,5": return 15; /* iPad Mini Wi-Fi  */
			case "iPad2,6": return 15; /* iPad Mini GSM  */
			case "iPad2,7": return 15; /* iPad Mini Wi-Fi GSM  */
			case "iPad3,1": return 14; /* iPad 3 Wi-Fi  */
			case "iPad3,2": return 14; /* iPad 3 Wi-Fi GSM  */
			case "iPad3,3": return 14; /* iPad 3 Wi-Fi CDMA  */
			case "iPad3,4": return 16; /* iPad 4 Wi-Fi  */
			case "iPad3,5": return 16; /* iPad 4 GSM  */
			case "iPad3,6": return 16; /* iPad 4 GSM CDMA  */
			}
			// Any model not listed, including every Android device, reports 0.
			return (0);
		}
	}

	private static Dictionary<string, int> bok = null;
}
