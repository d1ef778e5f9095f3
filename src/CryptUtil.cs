/*
 * Declares an empty class with only a public constructor, and it holds no state.
 */
using System.Security.Cryptography;

public class CryptUtil
{
    public CryptUtil()
    {
    }
}
