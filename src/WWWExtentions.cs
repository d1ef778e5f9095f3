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
}
