/*
 * Decides from a WWW response's headers whether to return its body as gzip data. A gzip content
 * encoding qualifies the body directly. Otherwise, a bundle header of exec qualifies it after the
 * bytes go through NativePlugin.breakData, with a flag for URLs containing /data/.
 */
using UnityEngine;

using System;
using System.Linq;

public class GZip {
	// WWWがGzip圧縮ファイルだったら自動で読み込む
	public static byte[] check(WWW www){
		byte[] ret = null;
		
		bool isNoBundleGZip = false;
		string encodeData = string.Empty;
		if ( www.responseHeaders.TryGetValue( "CONTENT-ENCODING", out encodeData ) )
		{
			isNoBundleGZip = encodeData.Equals("gzip");
		}

		bool isExecGzip = false;
		string bundleMode = string.Empty;
		if (!isNoBundleGZip)
		{
			if( www.responseHeaders.TryGetValue( "CONTENT-BUNDLE", out bundleMode ) )
			{
				isExecGzip = bundleMode.Equals("exec");
			}

			isNoBundleGZip = isExecGzip;

		}

		if (isNoBundleGZip)
		{
			byte[] bytes = www.bytes;
			if (isExecGzip)
			{
				NativePlugin.breakData(bytes, www.url.Contains("/data/"));
			}

			// These are the two gzip header bytes, and any other start yields null.
			if (bytes[0] == 0x1f && bytes[1] == 0x8b)
			{
				ret = bytes;
			}
		}

		return ret;
	}

	private struct BreakParam {
		public int idx;
		public byte val;

		public BreakParam(int idx, byte val) {
			this.idx = idx;
			this.val = val;
		}
	}
}
