using System.Collections.Generic;

namespace ThermoFisher.Xcalibur.Framework.Extensions
{
    internal static class EnumeratorExtensions
    {
        /// <summary>
        /// Yields the items that the enumerator has left, moving it as it goes.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerator<T> enumerator)
        {
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }
        }
    }
}
