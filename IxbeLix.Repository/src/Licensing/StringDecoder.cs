/*
 * Builds a string by casting each integer to a char, keeping the argument order.
 */
using System.Linq;
using IxbeLix.Annotations;

namespace IxbeLix.Repository.Licensing
{
    internal static class StringDecoder
    {
        [NotNull]
        public static string Decode([NotNull] params int[] ints)
        {
            return new string(ints.Select(i => (char)i).ToArray());
        }
    }
}
