/*
 * Static forwarders to the System.Linq extension methods, so callers can write MiniLinq.Any(items)
 * instead of items.Any(). Each method passes its arguments straight through, so null handling,
 * laziness and exceptions are those of Enumerable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenritro.ZENLELIX.Business.Helpers
{
    /// <summary>
    /// Sequence queries called as static methods.
    /// </summary>
    public static class MiniLinq
    {
        public static bool Contains<T>(IEnumerable<T> source, T value)
        {
            return source.Contains(value);
        }

        public static bool Any<T>(IEnumerable<T> source)
        {
            return source.Any();
        }

        public static bool Any<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Any(predicate);
        }

        public static bool All<T>(IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.All(predicate);
        }

        /// <summary>
        /// Deferred like Enumerable.Select: the selector runs only when the result is enumerated,
        /// and again on every enumeration.
        /// </summary>
        public static IEnumerable<TResult> Select<T, TResult>(IEnumerable<T> source, Func<T, TResult> selector)
        {
            return source.Select(selector);
        }

        /// <summary>
        /// Enumerates the source once into a new array or list, so later changes to the source are
        /// not seen in the result.
        /// </summary>
        public static T[] ToArray<T>(IEnumerable<T> source)
        {
            return source.ToArray();
        }

        public static List<T> ToList<T>(IEnumerable<T> source)
        {
            return source.ToList();
        }
    }
}
