/*
 * Returns the elements found in only one of two lists.
 */
using System.Collections.Generic;
using System.Linq;

public static class ListExtensions
{
    public static List<T> OuterIntersect<T>(this List<T> listA, List<T> listB)
    {
        // A null list returns the other list itself, not a copy.
        if (listA == null)
            return listB ?? new List<T>();

        if (listB == null)
            return listA ?? new List<T>();

        // Union drops duplicates: [1,2,2,3] and [3,4] give [1,2,4].
        return listA.Except(listB).Union(listB.Except(listA)).ToList();
    }
}
