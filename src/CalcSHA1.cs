using System.Security.Cryptography;
using System.Text;

/// <summary>
/// SHA-1 of a block of bytes as 40 lowercase hex digits, the form the server's file lists use.
/// </summary>
public static class CalcSHA1
{
	public static string CheckData(byte[] data)
	{
		using (SHA1 sha1 = SHA1.Create())
		{
			byte[] hash = sha1.ComputeHash(data);
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}
}
