/*
 * Extension helpers: a string null-or-empty check and dictionary lookups that return a fallback
 * instead of throwing when the key is absent.
 */
using System.Collections.Generic;

public static class MWStringExtensions
{
    public static bool IsNullOrEmpty(this string s)
    {
        return string.IsNullOrEmpty(s);
    }
}

public static class MWDictionaryExtensions
{
    public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key)
    {
        TValue value;
        if(dic.TryGetValue(key,out value))
        {
            return value;
        }
        
        // A missing key yields default(TValue), such as null or zero, which cannot be told apart
        // from a stored default.
        return default(TValue);
    }

    public static TValue GetValue<TKey, TValue>(this Dictionary<TKey, TValue> dic, TKey key, TValue defualtValue)
    {
        TValue value;
        if (dic.TryGetValue(key, out value))
        {
            return value;
        }

        return defualtValue;
    }
}
