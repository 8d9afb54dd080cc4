/*
 * Turns LogicInfoArgument values into name strings by reading its literal fields once through
 * reflection and indexing the resulting array by the numeric value.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos
{
    internal static class FunctionArgumentExtensions
    {
        private static readonly StringComparer _ordinalComparer = StringComparer.Ordinal;

        private static readonly string[] _argumentNames = typeof(LogicInfoArgument)
            .GetFields()
            .Where(field => field.IsLiteral)
            .Select(field => field.GetValue(typeof(LogicInfoArgument)).ToString())
            .ToArray();


        public static string GetName(this LogicInfoArgument arg)
        {
            // A value whose int form falls outside the array, for example a number cast to the
            // type, throws IndexOutOfRangeException.
            return _argumentNames[(int)arg];
        }

         public static bool EqualsName(this LogicInfoArgument arg, string name)
        {
            // The comparison is ordinal, so case and culture matter.
            return _ordinalComparer.Compare(_argumentNames[(int)arg], name) == 0;
        }
    }
}
