/*
 * Extension helpers that treat a Flags enum value as a bit set. IsFlagSet tests whether two values
 * share any bit. GetFlags yields each declared member that shares a bit with the value. Both
 * methods throw ArgumentException if the type is not an enum or lacks FlagsAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumUtil
{
    public static IEnumerable<T> GetFlags<T>(this T value) where T : struct
    {
        CheckIsEnum<T>(true);
        foreach (T @enum in System.Enum.GetValues(typeof(T)).Cast<T>())
        {
            if (value.IsFlagSet(@enum))
            {
                yield return @enum;
            }
        }
    }

    private static void CheckIsEnum<T>(bool withFlags)
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException(string.Format("Type '{0}' is not an enum", (object)typeof(T).FullName));
        }

        if (withFlags && !Attribute.IsDefined(typeof(T), typeof(FlagsAttribute)))
        {
            throw new ArgumentException(string.Format("Type '{0}' doesn't have the 'Flags' attribute", (object)typeof(T).FullName));
        }
    }

    public static bool IsFlagSet<T>(this T value, T flag) where T : struct
    {
        CheckIsEnum<T>(true);
        long valueBits = Convert.ToInt64(value);
        long flagBits = Convert.ToInt64(flag);
        // Any overlap counts, not full containment. For value 3, a member worth 6 tests true,
        // while a member worth 0 always tests false and is never yielded.
        return (valueBits & flagBits) != 0;
    }
}
