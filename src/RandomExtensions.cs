/*
 * Picks a random enum member by ordering all members on random keys and counts an enum's names. It
 * also shuffles arrays or lists in place with a Fisher–Yates pass driven by the caller's Random.
 */
using System.Collections.Generic;
using System;
using System.Linq;

public static class EnumUtil
{
	private static readonly System.Random _random = new System.Random();

	public static T Random<T>()
	{
		return System.Enum.GetValues( typeof( T ) )
			.Cast<T>()
			.OrderBy( c=> _random.Next() )
			.FirstOrDefault();
	}
}

public static class EnumExtension
{
	public static int Length<T>()
	{
		var type = typeof( T );
		if( !type.IsEnum)
		{
			throw new System.Exception( "error: T is not enum" );
		}
		return System.Enum.GetNames( type ).Length;
	}
}

static class RandomExtensions
{
    public static void Shuffle<T>(this Random rng, T[] array)
    {
        int n = array.Length;
        while (n > 1)
        {
            // Next(n--) draws k from 0 to n-1 using the old n, then n becomes the slot to fill.
            // With 3 items, k is drawn from 0 to 2 and swapped into index 2, then from 0 to 1 into
            // index 1.
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }

    public static void Shuffle<T>(this Random rng, List<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            int k = rng.Next(n--);
            T temp = list[n];
            list[n] = list[k];
            list[k] = temp;
        }        
    }
}
