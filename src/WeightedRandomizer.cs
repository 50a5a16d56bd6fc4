/*
 * Makes random picks with one shared System.Random. TakeOne returns an index chosen in proportion
 * to integer weights, while TakeRandom and TakeRandomAndRemove pick a list element uniformly, the
 * latter also removing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


#region WeightedRandomizer

public static class WeightedRandomizer
{
    static readonly System.Random random = new System.Random();

    //Returns Index of Weight List
    public static int TakeOne(List<int> list)
    {
        int totalWeight = 0;
        int i;
        for (i = 0; i < list.Count; i++)
            totalWeight += list[i];

        // Next excludes its upper bound, so the draw falls from 0 to totalWeight − 1.
        int randomweight = random.Next(0, totalWeight);

        // Stays 0 if no entry is reached. An empty list gives a total of 0, Next(0, 0) returns 0,
        // and the result is 0.
        int itemindex = 0;

        for (i = 0; i < list.Count; i++)
        {
            // For weights [1, 3] and a draw of 2: 2 < 1 fails, leaving 1, then 1 < 3 picks index
            // 1. A zero weight can never be picked.
            if (randomweight < list[i])
            {
                itemindex = i;
                break;
            }

            randomweight -= list[i];
        }

        return itemindex;
    }

    public static T TakeRandom<T>(this List<T> o)
    {
        // On an empty list k is 0, and o[0] throws ArgumentOutOfRangeException.
        var k = random.Next(0, o.Count);
        return o[k];
    }

    public static T TakeRandomAndRemove<T>(this List<T> o)
    {
        var k = random.Next(0, o.Count);
        var item = o[k];
        o.RemoveAt(k);
        return item;
    }
}

#endregion
