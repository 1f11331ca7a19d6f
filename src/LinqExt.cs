using System;
using System.Collections.Generic;
using UnityEngine;

namespace LinqExt
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The vector sum of the selected values; zero for an empty sequence.
        /// </summary>
        public static Vector2 Sum<T>(this IEnumerable<T> source, Func<T, Vector2> selector)
        {
            Vector2 sum = Vector2.zero;
            foreach (T item in source)
            {
                sum += selector(item);
            }
            return sum;
        }
    }
}
