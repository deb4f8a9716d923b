using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorlenia.Common
{
  public static class IEnumerableExtensions
  {
    public static int FindIndex<T>(this IEnumerable<T> sequence, Predicate<T> finder)
    {
      int num = sequence.TakeWhile<T>((Func<T, bool>) (item => !finder(item))).Count<T>();
      // No match makes TakeWhile consume all items, so the count equals the length.
      if (num == sequence.Count<T>())
        return -1;
      else
        return num;
    }

    public static int FindIndex<T>(this IEnumerable<T> sequence, int startIndex, Predicate<T> finder)
    {
      int c = 0;
      // The first startIndex items are passed over without calling finder.
      int num = sequence.TakeWhile<T>((Func<T, bool>) (item =>
      {
        if (c < startIndex)
        {
          ++c;
          return true;
        }
        else
          return !finder(item);
      })).Count<T>();
      if (num == sequence.Count<T>())
        return -1;
      else
        return num;
    }

    public static int FindLastIndex<T>(this IEnumerable<T> sequence, Predicate<T> finder)
    {
      // Counts unmatched items from the end. With 5 items and no match this gives 5 - 1 - 5 = -1.
      // A match at index 3 gives 5 - 1 - 1 = 3.
      int num = sequence.Count<T>() - 1 - sequence.Reverse<T>().TakeWhile<T>((Func<T, bool>) (item => !finder(item))).Count<T>();
      if (num == sequence.Count<T>())
        return -1;
      else
        return num;
    }

    public static int FindLastIndex<T>(this IEnumerable<T> sequence, int startIndex, Predicate<T> finder)
    {
      int num1 = sequence.Count<T>() - 1;
      // num1 tracks the index of the item being visited from the end. Items above startIndex pass
      // untested, so the search starts at startIndex.
      int num2 = sequence.Count<T>() - 1 - sequence.Reverse<T>().TakeWhile<T>((Func<T, bool>) (item =>
      {
        if (num1 > startIndex)
        {
          --num1;
          return true;
        }
        else
          return !finder(item);
      })).Count<T>();
      if (num2 == sequence.Count<T>())
        return -1;
      else
        return num2;
    }
  }
}
