/// <summary>
/// 文字列の変換
/// </summary>
public static class StringExt
{
	// 16進文字列をバイト列にする("0aff" -> {0x0a, 0xff})
	public static byte[] HexToBytes(this string hex)
	{
		// An odd length drops the last character, so "0af" gives one byte.
		byte[] bytes = new byte[hex.Length / 2];
		for (int i = 0; i < bytes.Length; i++)
		{
			// A pair that is not hex throws a FormatException.
			bytes[i] = System.Convert.ToByte(hex.Substring(i * 2, 2), 16);
		}
		return bytes;
	}
}
