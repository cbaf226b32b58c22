// Stand-in for the studio framework's enum listing helper (Scaffold.EnumHelper), written from this project's callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Scaffold
{
    public static class EnumHelper
    {
        public enum SortModes
        {
            /// <summary>Every declared name, in declaration order.</summary>
            UsingEnumOrder,
            /// <summary>Each distinct value once (names sharing a value grouped together), in declaration order.</summary>
            AsGroup,
            /// <summary>Each distinct value once, by ascending value.</summary>
            Ascending,
            /// <summary>Every declared name, ordered by name.</summary>
            Alphabetical,
        }

        public static IEnumerable<T> GetValues<T>(SortModes sortMode = SortModes.UsingEnumOrder) where T : struct, Enum
        {
            var fields = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static);

            switch (sortMode)
            {
                case SortModes.AsGroup:
                    return fields.Select(field => (T)field.GetValue(null)).Distinct().ToArray();
                case SortModes.Ascending:
                    return fields.Select(field => (T)field.GetValue(null)).Distinct().OrderBy(value => value).ToArray();
                case SortModes.Alphabetical:
                    return fields.OrderBy(field => field.Name, StringComparer.Ordinal).Select(field => (T)field.GetValue(null)).ToArray();
                default:
                    return fields.Select(field => (T)field.GetValue(null)).ToArray();
            }
        }
    }
}
