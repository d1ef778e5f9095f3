using UnityEngine;

static class WWWExtentions
{
    public static bool hasError(this WWW www) {
        // An empty error string counts as success as well as null.
        if (www.error != null && www.error != string.Empty) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The body's bytes when they are gzip'd (they start with the gzip magic 1F 8B), to be
    /// unpacked; null for a body sent as plain text.
    /// </summary>
    public static byte[] check(this WWW www) {
        byte[] bytes = www.bytes;
        if (bytes != null && bytes.Length >= 2 && bytes[0] == 0x1F && bytes[1] == 0x8B) {
            return bytes;
        }

        return null;
    }
}
