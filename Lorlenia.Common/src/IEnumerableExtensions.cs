/*
 * Finds the zero-based position of the first or last item matching a predicate in any sequence, or
 * -1 when none matches, by counting the items that TakeWhile passes before a match; the sequence
 * is enumerated more than once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorlenia.Common
{
  public static class IEnumerableExtensions
  {
    public static int FindIndex<T>(this IEnumerable<T> sequence, Predicate<T> finder)
    {
      // For [a, b, c] with b matching, TakeWhile yields a, so the result is 1; with no match the
      // count equals the length, giving -1.
      int index = sequence.TakeWhile<T>(item => !finder(item)).Count<T>();
      if (index == sequence.Count<T>())
        return -1;
      else
        return index;
    }

    public static int FindIndex<T>(this IEnumerable<T> sequence, int startIndex, Predicate<T> finder)
    {
      int c = 0;
      // The first startIndex items are counted untested, so the search begins at startIndex.
      int index = sequence.TakeWhile<T>(item =>
      {
        if (c < startIndex)
        {
          ++c;
          return true;
        }
        else
          return !finder(item);
      }).Count<T>();
      if (index == sequence.Count<T>())
        return -1;
      else
        return index;
    }

    public static int FindLastIndex<T>(this IEnumerable<T> sequence, Predicate<T> finder)
    {
      // Counting non-matches from the end gives the position: [a, b, c] with a matching gives 3 -
      // 1 - 2 = 0, and no match gives -1.
      int index = sequence.Count<T>() - 1 - sequence.Reverse<T>().TakeWhile<T>(item => !finder(item)).Count<T>();
      if (index == sequence.Count<T>())
        return -1;
      else
        return index;
    }

    public static int FindLastIndex<T>(this IEnumerable<T> sequence, int startIndex, Predicate<T> finder)
    {
      int itemIndex = sequence.Count<T>() - 1;
      // itemIndex tracks the index of the item being visited from the end. Items above startIndex pass
      // untested, so the search starts at startIndex.
      int index = sequence.Count<T>() - 1 - sequence.Reverse<T>().TakeWhile<T>(item =>
      {
        if (itemIndex > startIndex)
        {
          --itemIndex;
          return true;
        }
        else
          return !finder(item);
      }).Count<T>();
      if (index == sequence.Count<T>())
        return -1;
      else
        return index;
    }
  }
}
