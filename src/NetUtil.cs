/*
 * Lists the MAC addresses of the Wi-Fi interfaces only, each written as colon-separated uppercase
 * hex.
 */
using UnityEngine;

using System.Net.NetworkInformation;

/** ネットワーク関連のユーティリティクラス
 */
public class NetUtil
{
  /** 使用可能なMACアドレスのリストを要素数指定で返す
*/
    public static string[] ShowNetworkInterfaces()
    {
        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
        int count = 0;
        string[] macaddrs = new string[nics.Length];
        foreach (NetworkInterface adapter in nics)
        {
            PhysicalAddress address = adapter.GetPhysicalAddress();
            // MACアドレスを取得する
            byte[] straddr = address.GetAddressBytes();
            string sAddress = null;
            // Only Wireless80211 adapters are kept, so count can end below nics.Length.
            if (NetworkInterfaceType.Wireless80211 != adapter.NetworkInterfaceType)
                continue;
            for (int i = 0; i < straddr.Length; i++)
            {
                // Each byte becomes two uppercase hex digits, so the bytes 0x0A and 0x1B give
                // "0A:1B".
                sAddress = sAddress + string.Format("{0}", straddr[i].ToString("X2"));
                if (i != straddr.Length - 1)
                {
                    sAddress = sAddress + ":";
                }
            }
            macaddrs[count++] = sAddress;
        }
        // Trims the array to the adapters kept, giving an empty array when there are none; an
        // adapter with no address bytes leaves a null entry.
        System.Array.Resize(ref macaddrs, count);
        return macaddrs;
    }
}
